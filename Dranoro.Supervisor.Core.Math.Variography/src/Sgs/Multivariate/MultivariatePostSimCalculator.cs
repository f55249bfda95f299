/*
 * Turns point simulations into per-block results and post-simulation statistics, passing
 * everything through files under a base folder. PreCalculation maps each point to a block and
 * groups the points block by block. It then writes the point count, block count, domain name,
 * block centre records and block indices, averages every simulation into a per-block reblock file,
 * and derives per-block E-type and conditional variance files from those. The public result
 * methods read these files back in the same block order and pair each line with its block's
 * coordinate record. All state is static: basePath, the model and reblock helpers and the grid
 * values are shared by every call, so the dig-line code depends on PreCalculation having run in
 * the same process.
 */
using Dranoro.Supervisor.Core.Math.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Linq;

namespace Dranoro.Supervisor.Core.Math.Variography.Sgs.Multivariate
{
    /// <summary>
    /// This class contains a collection of public functions for calculating post
    /// sim calculations. Each function returns one post sim result such as Probability
    /// Above cut-off, Symmetrical interval, Etype, etc.
    /// 
    /// Typically you should invoke PreCalculation(...) method and then call any
    /// of the result methods.
    /// 
    /// The reason is that the PreCalculation mehtod creates coordinates files
    /// and also creates a collection of stores results on disk.
    /// 
    /// </summary>
    public class MultivariatePostSimCalculator
    {
        // Variables
        private static double unest = -99.0;
        static double[] average;
        static double[] variance;
        static double[] prob;
        static String[] Domain;
        static String Dom;
        static String[] Domaino;
        /// <summary>
        /// Numpoint is the point count from the validation input. NumBlock is the number of
        /// distinct blocks those points fall in; CalNumPointsInBlock sets it and AscciStoreNumblock
        /// writes it to disk.
        /// </summary>
        static int Numpoint, NumBlock;
        /// <summary>
        /// Distinct block indices in the order each first appears among the points. Every per-block
        /// array and file follows this order: averages, proportions, coordinate and IJK records,
        /// reblock lines, E-type and variance lines.
        /// </summary>
        static int[] KJIo;
        /// <summary>
        /// After CalBlockIJKo this holds each point's block index. CalNumPointsInBlock then
        /// replaces it with point indices listed block by block, so ReblockOneSimAllVariable can
        /// walk it in step with NumPointsInEachBlock.
        /// </summary>
        static int[] KJI;
        /// <summary>
        /// Number of points in each block, in KJIo order. Taken in sequence, these counts split the
        /// regrouped KJI into one run of points per block.
        /// </summary>
        static int[] NumPointsInEachBlock;
        static double[] Xc, Yc, Zc;
        /// <summary>
        /// Name stem 'Reblock_' plus the three block sizes joined by 'x', built in PreCalculation.
        /// It prefixes the per-simulation reblock files and is appended to the Numblock,
        /// BlockCoordinates, BlockIJK, BlockEtype and BlockConditionalVar file names.
        /// </summary>
        static String ReblockFileName;
        /// <summary>
        /// Numsim is set from the model in PreCalculation and later overwritten by
        /// PointDigLineHelper. Numvar fixes how many fields are parsed from each point record and
        /// written to each reblock line.
        /// </summary>
        static int Numsim, Numvar;
        public static double[] x, y, z;
        // Array which holds post sim info for each point
        // This is kind of data buffer
        public static double[] Mean, MeanAbobe, MeanBelow, ProbAbove, ThresholdProbabilities, RealtiveDensity;
        public static int[] I, J, K, DigLine;
        /// <summary>
        /// Both helpers are built in PreCalculation. When a bench level is given, the dig-line code
        /// reads model.zmn and model.zsiz and the reblock helper's grid, so PreCalculation must
        /// have run before OptimumDigLine.
        /// </summary>
        static MultivariateSgsModelHelper model = null;
        static MultivariateReblockHelper reblock = null;
        /// <summary>
        /// Point grid set by PointDigLineHelper: cell counts (each at least 1), nxy cells per layer
        /// and nxyz in total. IxyzPoint uses it to turn a point's grid index back into column, row
        /// and layer.
        /// </summary>
        static int nx, ny, nz, nxy, nxyz;
        /// <summary>
        /// Block grid derived by BlockDigLineHelper from the point grid and the requested block
        /// size; nxyo is the number of blocks per layer and is the divisor in IxyzBlock.
        /// </summary>
        static int nxo, nyo, nzo, nxyo, nxyzo;
        /// <summary>
        /// Centre of the first point cell, copied from the centroid passed to OptimumDigLine.
        /// </summary>
        static double xmn, ymn, zmn;
        /// <summary>
        /// Centre of the first block: the point origin shifted by half the number of point cells
        /// per block, less half a cell.
        /// </summary>
        static double xmno, ymno, zmno;
        static double xsiz, ysiz, zsiz;
        /// <summary>
        /// Block sizes exactly as passed to BlockDigLineHelper; XcYcZcBlock and the bench-level
        /// calculation in BlockDigLine step by them.
        /// </summary>
        static double xsizo, ysizo, zsizo;
        /// <summary>
        /// Sentinel bench level. A FirstBenchRL at or above it keeps every block or point in the
        /// dig-line output instead of cutting the list at a layer.
        /// </summary>
        static double DBL_MAX = 1.00e+20;
        /// <summary>
        /// Tolerance added to the bench elevation when testing whether a layer lies at or below it,
        /// so a layer centred exactly on the limit is still kept despite rounding.
        /// </summary>
        static double eps = 0.001;
        /// <summary>
        /// Root folder. It is joined to the SgsStorageFoder paths by plain string concatenation,
        /// not Path.Combine, so any separator between the two must come from one of the strings.
        /// </summary>
        static String basePath;

        /// <summary>
        /// Stores KJI,  xyz-Coordinates and Block domain information.
        /// This function should be invoked before invoking any other
        /// post sim functions. It does three things:
        /// (a) Creates coordinates file on disk
        /// (b) Creates IJK file on disk
        /// (c) Creates domain file on disk
        /// </summary>
        /// <param name="modelParams">Sgs model and reblock parameters</param>
        /// <param name="ppmt">SGS simulation validation class</param>
        /// <param name="reBlockparm">Reblock information</param>
        public static void PreCalculation(ModelParams modelParams, PpmtSimValidation ppmt,
            SimReblockParams reBlockparm)
        {
            // Complete initialisation
            model = new MultivariateSgsModelHelper(modelParams);
            reblock = new MultivariateReblockHelper(modelParams, reBlockparm);

            // Complete initialisation
            ReblockFileName = "Reblock_" + Convert.ToString(reblock.xsizo) + "x" +
                Convert.ToString(reblock.ysizo) + "x" + Convert.ToString(reblock.zsizo);
            // Numsim comes from the model; Numpoint, Numvar and the single domain name come from
            // the validation input. These values set the loop bounds of every step below.
            Numsim = model.Numsim;
            Numpoint = ppmt.NumPoint;
            Numvar = ppmt.Numfactors;
            Dom = ppmt.Domain;
            basePath = modelParams.BasePath;

            // Calculations
            CalBlockIJKo(ppmt);
            CalNumPointsInBlock();

            //Store intermediate results
            AscciStoreNumblock();
            AscciStoreNumPoint();
            // After the domain file come, in order: the block coordinate and IJK files in KJIo
            // order, one reblock file per simulation averaged in that same order, and the E-type
            // and variance files built from those reblock files. Each step reads what the previous
            // one wrote.
            AscciStoreDomain();

            // Calculations
            CalBlockXcYcZco();

            // Reblock simulation resutls and store to disk
            ReblockAllSimAndStore();

            // Calculations
            StoreConditionalVarianceAndEtypeWithCoordinates();
        }

        /// <summary>
        /// Gets post sim conditional variance, one result per variable of each block, in variable
        /// order.
        /// </summary>
        /// <param name="reBlockparm">Reblock information</param>
        /// <returns>Conditional variance result</returns>
        public static IEnumerable<ConditionalVarianceResult> ConditionalVariance(SimReblockParams reBlockparm)
        {
            // Results are built in memory and returned only after the whole file is read: one
            // entry per variance value, with blocks in file order and variables in order within
            // each block.
            List<ConditionalVarianceResult> conditionalvariance_result = new List<ConditionalVarianceResult>();

            // Complete initialisation
            String ReblockName = "Reblock_" + Convert.ToString(reBlockparm.ReblockSize.InX) +
                "x" + Convert.ToString(reBlockparm.ReblockSize.InY) + "x" +
                Convert.ToString(reBlockparm.ReblockSize.InZ);

            // Both names are rebuilt from the requested block size and must match what
            // PreCalculation wrote. A different size, or a different number format of the same
            // size, ends in the missing-file exceptions below.
            String varfilename = Path.Combine(basePath + SgsStorageFoder.ReblockFolderPath, "BlockConditionalVar" + ReblockName);
            String BlockCoorFileName = Path.Combine(basePath + SgsStorageFoder.TempCoordinatesFolderPath, "BlockCoordinates" + ReblockName);

            // Performs checks
            if (!File.Exists(BlockCoorFileName))
            {
                // Missing inputs are reported as ArgumentException, as in the other result
                // methods, so callers must catch that type rather than a file-not-found exception.
                throw new System.ArgumentException("Coordinates file does not exist!");
            }

            if (!File.Exists(varfilename))
            {
                throw new System.ArgumentException(varfilename + " file does not exist!");
            }

            // Declare temp variables
            double x, y, z;
            string[] tmp;

            // Coordinate records were written with BinaryWriter.Write(string) in CalBlockXcYcZco.
            // They are length-prefixed strings, so they must be read with ReadString and not line
            // by line.
            FileStream f1 = File.Open(BlockCoorFileName, FileMode.Open);
            BinaryReader coorReader = new BinaryReader(f1);

            FileStream f2 = File.Open(varfilename, FileMode.Open);
            using (StreamReader varReader = new StreamReader(f2))
            {
                // The loop is driven by the lines of the variance file while records are pulled
                // from the coordinate file in step, so both must list their blocks in the same
                // order.
                while (!varReader.EndOfStream)
                {
                    // A record is 'x,y,z,domain'. Each variance line starts with the same record
                    // text, so skipping tmp.Length fields stays aligned even if the domain itself
                    // contains a comma.
                    tmp = coorReader.ReadString().Split(',');

                    // A coordinate that does not parse is left at 0. Variance values of -99 mark a
                    // variable that was missing in some simulation and are returned as they are.
                    Double.TryParse(tmp[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x);
                    Double.TryParse(tmp[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y);
                    Double.TryParse(tmp[2], NumberStyles.Float, CultureInfo.InvariantCulture, out z);

                    // Each line repeats the coordinate record's fields, then holds one variance per
                    // variable; each gives a result, in variable order.
                    foreach (string value in varReader.ReadLine().Split(',').Skip(tmp.Length))
                        conditionalvariance_result.Add(new ConditionalVarianceResult(x, y, z, tmp[3].Trim(), Double.Parse(value, CultureInfo.InvariantCulture)));
                }

                // Close all streams
                varReader.Close();
                coorReader.Close();
            }

            return conditionalvariance_result;
        }

        /// <summary>
        /// Gives the Etype result, one per variable of each block, in variable order.
        /// </summary>
        /// <param name="reBlockparm">Reblock information</param>
        /// <returns>Etype result</returns>
        public static IEnumerable<EtypeResult> Etype(SimReblockParams reBlockparm)
        {
            // Complete initialisation
            String ReblockName = "Reblock_" + Convert.ToString(reBlockparm.ReblockSize.InX) +
                      "x" + Convert.ToString(reBlockparm.ReblockSize.InY) + "x" +
                      Convert.ToString(reBlockparm.ReblockSize.InZ);

            // Works like ConditionalVariance but reads the BlockEtype file. Each value there is a
            // variable's mean over all simulations for the block, or -99 if any draw was missing.
            List<EtypeResult> e_type_result = new List<EtypeResult>();

            // The E-type and variance files share the reblock folder and the name suffix; only the
            // leading 'BlockEtype' or 'BlockConditionalVar' differs.
            String etypefilename = Path.Combine(basePath + SgsStorageFoder.ReblockFolderPath, "BlockEtype" + ReblockName);
            String BlockCoorFileName = Path.Combine(basePath + SgsStorageFoder.TempCoordinatesFolderPath, "BlockCoordinates" + ReblockName);

            // Performs checks
            if (!File.Exists(BlockCoorFileName))
            {
                throw new System.ArgumentException("Coordinates file does not exist!");
            }

            if (!File.Exists(etypefilename))
            {
                throw new System.ArgumentException(etypefilename + " file does not exist!");
            }

            // Declare temp variables
            double x, y, z;
            string[] tmp;

            FileStream f1 = File.Open(BlockCoorFileName, FileMode.Open);
            BinaryReader coorReader = new BinaryReader(f1);

            FileStream f2 = File.Open(etypefilename, FileMode.Open);
            using (StreamReader eTypeReader = new StreamReader(f2))
            {
                // As in ConditionalVariance, the end of the E-type file controls the loop and
                // each line gives one coordinate record and a result per variable.
                while (!eTypeReader.EndOfStream)
                {

                    // Reblock-free lookup: the E-type line count drives the loop, so the
                    // coordinate file must hold at least as many records as the E-type file has
                    // lines.
                    tmp = coorReader.ReadString().Split(',');
                    Double.TryParse(tmp[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x);
                    Double.TryParse(tmp[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y);
                    Double.TryParse(tmp[2], NumberStyles.Float, CultureInfo.InvariantCulture, out z);

                    foreach (string value in eTypeReader.ReadLine().Split(',').Skip(tmp.Length))
                        e_type_result.Add(new EtypeResult(x, y, z, tmp[3].Trim(), Double.Parse(value, CultureInfo.InvariantCulture)));
                }

                // Close all streams
                eTypeReader.Close();
                coorReader.Close();
            }

            return e_type_result;
        }

        /// <summary>
        /// Retrives one corresponding variable in the reblock results in one sim, 
        /// </summary>
        /// <param name="isim">Simulation number</param>
        /// <param name="assayIndex">Assay index entered by user</param>
        /// <param name="reBlockparm">reblock information</param>
        /// <returns>Retrieves the reblock results per sim per variable</returns>
        public static IEnumerable<ReblockResult> GetReblockOneSimOfOneAssay(int isim,
            int assayIndex, SimReblockParams reBlockparm)
        {
            // Complete initialisation
            String ReblockName = "Reblock_" + Convert.ToString(reBlockparm.ReblockSize.InX) +
                "x" + Convert.ToString(reBlockparm.ReblockSize.InY) + "x" +
                Convert.ToString(reBlockparm.ReblockSize.InZ);

            // Performs checks
            String ReblockPath = basePath + SgsStorageFoder.ReblockFolderPath;
            String CoordinatesFullPath = Path.Combine(basePath + SgsStorageFoder.TempCoordinatesFolderPath, "BlockCoordinates" + ReblockName);
            if (!File.Exists(CoordinatesFullPath))
            {
                throw new System.ArgumentException("Coordinates file does not exist!");
            }

            // Reblock files are numbered from 0, so simulation isim is the file
            // '<ReblockName>_s<isim>'.
            String simfilewpath = Path.Combine(ReblockPath, ReblockName + "_s" + Convert.ToString(isim));

            if (!File.Exists(simfilewpath))
            {
                throw new System.ArgumentException("Reblock " + simfilewpath + " does not exist!");
            }

            // Declare temp variables
            int fieldIndex = assayIndex - 1;
            // assayIndex is 1-based. A reblock line holds one average per variable and then the
            // block proportion, so variable a is field a - 1 and the proportion is the last field.
            double[] datatmp = new double[1];
            double prob;
            string[] tmp;
            double x, y, z;

            // Complete calculation
            int numBlock = GetNumBlock(ReblockName);
            // numBlock comes from the Numblock file. Both the reblock file and the coordinate file
            // must hold at least that many entries; with fewer, ReadLine returns null or
            // ReadString hits end of stream and an exception follows.
            List<ReblockResult> reblock_result = new List<ReblockResult>();

            StreamReader simReader = new StreamReader(simfilewpath);
            FileStream f1 = File.Open(CoordinatesFullPath, FileMode.Open);
            using (BinaryReader coorReader = new BinaryReader(f1))
            {
                for (int i = 0; i < numBlock; i++)
                {
                    // Example: with three variables, the line '1.2,0.4,3.1,0.75' and assayIndex 2
                    // give a value of 0.4 and a proportion of 0.75.
                    tmp = simReader.ReadLine().Split(',');

                    Double.TryParse(tmp[fieldIndex], NumberStyles.Float, CultureInfo.InvariantCulture, out datatmp[0]);
                    // The last field is the proportion written by ReblockOneSimAllVariable: the
                    // share of the block's sub-cells that held a value in the first variable, or
                    // -99 if none did.
                    Double.TryParse(tmp[tmp.Length - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out prob);

                    // Reblock lines and coordinate records were both written in KJIo order, so the
                    // i-th line and the i-th record describe the same block.
                    tmp = coorReader.ReadString().Split(',');
                    Double.TryParse(tmp[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x);
                    Double.TryParse(tmp[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y);
                    Double.TryParse(tmp[2], NumberStyles.Float, CultureInfo.InvariantCulture, out z);

                    reblock_result.Add(new ReblockResult(x, y, z, tmp[3].Trim(), datatmp, prob));
                }

                // Close all streams
                simReader.Close();
                coorReader.Close();
            }

            return reblock_result;
        }

        /// <summary>
        /// Retrives all numvar corresponding variables in the reblock results for one sim
        /// </summary>
        /// <param name="isim">Simulation number</param>
        /// <param name="reBlockparm">Reblock information</param>
        /// <returns>All assays en-masse for a given simulation </returns>
        public static IEnumerable<ReblockResult> GetReblockOneSimOfAllAssays(int isim,
            int numvars, SimReblockParams reBlockparm)
        {
            // Complete initialisation
            String ReblockName = "Reblock_" + Convert.ToString(reBlockparm.ReblockSize.InX) +
                "x" + Convert.ToString(reBlockparm.ReblockSize.InY) + "x" +
                Convert.ToString(reBlockparm.ReblockSize.InZ);

            // Performs checks
            String ReblockPath = basePath + SgsStorageFoder.ReblockFolderPath;
            String CoordinatesFullPath = Path.Combine(basePath + SgsStorageFoder.TempCoordinatesFolderPath, "BlockCoordinates" + ReblockName);

            if (!File.Exists(CoordinatesFullPath))
            {
                throw new System.ArgumentException(CoordinatesFullPath + " does not exist!");
            }

            String simfilewpath = Path.Combine(ReblockPath, ReblockName + "_s" + Convert.ToString(isim));

            if (!File.Exists(simfilewpath))
            {
                throw new System.ArgumentException("Reblock " + simfilewpath + " does not exist!");
            }

            // Declare temp variables
            string[] tmp;
            double x, y, z, prob;

            // Complete calculation
            int numBlock = GetNumBlock(ReblockName);
            List<ReblockResult> reblock_result = new List<ReblockResult>();
            // numvars must equal the number of stored variables. Fields 0 to numvars - 1 are read
            // as averages and field numvars as the proportion, so a line 'a,b,c,p' yields p as the
            // proportion only when numvars is 3.
            int numvar = numvars;
            double[] datatmp = new double[numvar];


            StreamReader simReader = new StreamReader(simfilewpath);
            FileStream f1 = File.Open(CoordinatesFullPath, FileMode.Open);
            using (BinaryReader coorReader = new BinaryReader(f1))
            {
                for (int i = 0; i < numBlock; i++)
                {
                    tmp = simReader.ReadLine().Split(',');

                    for (int j = 0; j < numvar; j++)
                    {
                        // A field that does not parse is stored as 0.
                        Double.TryParse(tmp[j], NumberStyles.Float, CultureInfo.InvariantCulture, out datatmp[j]);
                    }
                    Double.TryParse(tmp[numvar], NumberStyles.Float, CultureInfo.InvariantCulture, out prob);

                    tmp = coorReader.ReadString().Split(',');
                    Double.TryParse(tmp[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x);
                    Double.TryParse(tmp[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y);
                    Double.TryParse(tmp[2], NumberStyles.Float, CultureInfo.InvariantCulture, out z);

                    reblock_result.Add(new ReblockResult(x, y, z, tmp[3].Trim(), datatmp, prob));
                }

                // Close all streams
                simReader.Close();
                coorReader.Close();
            }

            return reblock_result;
        }

        /// <summary>
        /// Sets the base path . Important to be changed before
        /// calling any methods in this library.
        /// </summary>
        /// <param name="_basePath">Base path for Simulation + Reblock or ForVisualisation
        /// + Coordinates folders</param>
        public static void SetBasePath(String _basePath)
        {
            // PreCalculation overwrites this with modelParams.BasePath. A later call here points
            // every result method at another folder, which must already hold the files
            // PreCalculation wrote.
            basePath = _basePath;
        }

        /// <summary>
        /// Retrieves the reblock results (all the sims) of one particular assay
        /// </summary>
        /// <param name="Numsim">Number of simulations in the project</param>
        /// <param name="assayIndex">Assay number specified by the user</param>
        /// <param name="reBlockparm">Reblock information</param>
        /// <returns>The reblock results per every assay</returns>
        public static IEnumerable<ReblockResult> GetReblockAllSimOfOneAssay(int Numsim, int assayIndex,
            SimReblockParams reBlockparm)
        {
            // Complete initialisation
            String ReblockName = "Reblock_" + Convert.ToString(reBlockparm.ReblockSize.InX) +
                "x" + Convert.ToString(reBlockparm.ReblockSize.InY) + "x" +
                Convert.ToString(reBlockparm.ReblockSize.InZ);

            // Performs checks
            String ReblockPath = basePath + SgsStorageFoder.ReblockFolderPath;

            // Every simulation file is checked before any is read, so a missing one throws before
            // any work is done.
            for (int isim = 0; isim < Numsim; isim++)
            {
                String simfilewpath = Path.Combine(ReblockPath, ReblockName + "_s" + Convert.ToString(isim));

                if (!File.Exists(simfilewpath))
                {
                    throw new System.ArgumentException("Reblock " + simfilewpath + " does not exist!");
                }
            }

            String CoordinatesFullPath = Path.Combine(basePath + SgsStorageFoder.TempCoordinatesFolderPath, "BlockCoordinates" + ReblockName);
            if (!File.Exists(CoordinatesFullPath))
            {
                throw new System.ArgumentException("Coordinates file does not exist!");
            }
            if (!File.Exists(CoordinatesFullPath))
            {
                throw new System.ArgumentException("Coordinates file does not exist!");
            }

            // Declare temp variables
            int fieldIndex = assayIndex - 1;
            string[] tmp;
            double x, y, z;

            // Complete calculation
            int numBlock = GetNumBlock(ReblockName);
            List<ReblockResult> reblock_result = new List<ReblockResult>();

            // One row per block, with a column per simulation plus a last column for the
            // proportion. Every file overwrites that last column, so the proportion returned is
            // the one from the last simulation read.
            double[,] alldata = new double[numBlock, Numsim + 1];



            double[] data = new double[Numsim];

            for (int isim = 0; isim < Numsim; isim++)
            {
                String simfilewpath = Path.Combine(ReblockPath, ReblockName + "_s" + Convert.ToString(isim));
                StreamReader simReader = new StreamReader(simfilewpath);

                for (int i = 0; i < numBlock; i++)
                {
                    // assayIndex is 1-based; a value that does not parse is stored as 0.
                    tmp = simReader.ReadLine().Split(',');
                    Double.TryParse(tmp[fieldIndex], NumberStyles.Float, CultureInfo.InvariantCulture, out alldata[i, isim]);
                    Double.TryParse(tmp[tmp.Length - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out alldata[i, Numsim]);
                }

                // Close all streams
                simReader.Close();
            }

            // Coordinates are read only after all simulations, in the same block order as the rows
            // of alldata.
            FileStream f1 = File.Open(CoordinatesFullPath, FileMode.Open);
            using (BinaryReader coorReader = new BinaryReader(f1))
            {
                for (int i = 0; i < numBlock; i++)
                {
                    tmp = coorReader.ReadString().Split(',');
                    Double.TryParse(tmp[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x);
                    Double.TryParse(tmp[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y);
                    Double.TryParse(tmp[2], NumberStyles.Float, CultureInfo.InvariantCulture, out z);

                    for (int isim = 0; isim < Numsim; isim++)
                    {
                        data[isim] = alldata[i, isim];
                    }

                    reblock_result.Add(new ReblockResult(x, y, z, tmp[3].Trim(), data, alldata[i, Numsim]));
                }

                // Close all streams
                coorReader.Close();
            }

            return reblock_result;
        }

        /// <summary>
        /// Calculates the probability above cut-off. This method must be called after PreCalculation(...) method.
        /// </summary>
        /// <param name="Nsim">Number of simulations in the project</param>
        /// <param name="assayIndex">Assay number specified by the user</param>
        /// <param name="reBlockparm">Reblock information</param>
        /// <param name="cutoff">Ore/waste cut-off specified by the user</param>
        /// <returns>Prob. above cut-off result</returns>
        public static IEnumerable<ProbAboveCutoffResult> ProbAboveCutoff(int Nsim, int assayIndex,
            SimReblockParams reBlockparm, double cutoff)
        {
            // Complete initialisation
            String ReblockName = "Reblock_" + Convert.ToString(reBlockparm.ReblockSize.InX) +
                "x" + Convert.ToString(reBlockparm.ReblockSize.InY) + "x" +
                Convert.ToString(reBlockparm.ReblockSize.InZ);

            // Performs checks
            String ReblockPath = basePath + SgsStorageFoder.ReblockFolderPath;
            String CoordinatesFullPath = Path.Combine(basePath + SgsStorageFoder.TempCoordinatesFolderPath, "BlockCoordinates" + ReblockName);

            int numsim = Nsim;
            int numBlock = GetNumBlock(ReblockName);

            if (!File.Exists(CoordinatesFullPath))
            {
                throw new System.ArgumentException("Coordinates file does not exist!");
            }

            for (int isim = 0; isim < numsim; isim++)
            {
                String simfilewpath = Path.Combine(ReblockPath, ReblockName + "_s" + Convert.ToString(isim));

                if (!File.Exists(simfilewpath))
                {
                    throw new System.ArgumentException("Reblock file" + simfilewpath + " does not exist!");
                }
            }


            // Per block: the number of draws at or above the cut-off, and the sums of the draws
            // above and below it. New arrays start at 0.
            double[] prob = new double[numBlock];
            double[] mean_above = new double[numBlock];
            double[] mean_below = new double[numBlock];
            double temp;

            for (int isim = 0; isim < numsim; isim++)
            {

                String simfilewpath = Path.Combine(ReblockPath, ReblockName + "_s" + Convert.ToString(isim));
                StreamReader simReader = new StreamReader(simfilewpath);

                for (int i = 0; i < numBlock; i++)
                {
                    // No draw is excluded here, so a -99 entry counts as a draw below any cut-off
                    // above -99.
                    Double.TryParse(simReader.ReadLine().Split(',')[assayIndex - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out temp);

                    // The test is inclusive: a draw equal to the cut-off counts as above.
                    if (temp >= cutoff)
                    {
                        prob[i] = prob[i] + 1.0;
                        mean_above[i] = mean_above[i] + temp;
                    }
                    else
                    {
                        mean_below[i] = mean_below[i] + temp;
                    }
                }

                simReader.Close();
            }

            List<ProbAboveCutoffResult> prob_cutoff_result = new List<ProbAboveCutoffResult>();

            // Declare temp array
            string[] tmp;
            double x, y, z;
            FileStream f1 = File.Open(CoordinatesFullPath, FileMode.Open);
            BinaryReader coorReader = new BinaryReader(f1);

            for (int i = 0; i < numBlock; i++)
            {
                tmp = coorReader.ReadString().Split(',');
                Double.TryParse(tmp[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x);
                Double.TryParse(tmp[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y);
                Double.TryParse(tmp[2], NumberStyles.Float, CultureInfo.InvariantCulture, out z);

                // Example: 4 simulations with draws 1.2, 0.8, 1.5 and 0.3 and a cut-off of 1.0
                // give a count of 2, a mean above of 1.35, a mean below of 0.55 and a probability
                // of 0.5. A block with no draw on one side gets -99 for that mean.
                if (prob[i] < 1.0)
                {
                    mean_above[i] = unest;
                }
                else
                {
                    mean_above[i] = mean_above[i] / prob[i];
                }

                // numsim minus the count is the number of draws below the cut-off.
                if ((Convert.ToDouble(numsim) - prob[i]) < 1.0)
                {
                    mean_below[i] = unest;
                }
                else
                {
                    mean_below[i] = mean_below[i] / (Convert.ToDouble(numsim) - prob[i]);
                }
                // With Nsim 0 this divides 0 by 0 and gives NaN, while both means have already
                // become -99.
                prob[i] = prob[i] / Convert.ToDouble(numsim);
                prob_cutoff_result.Add(new ProbAboveCutoffResult(x, y, z, tmp[3].Trim(),
                    prob[i], mean_above[i], mean_below[i]));
            }

            // Close all streams
            coorReader.Close();

            prob = null;
            mean_above = null;
            mean_below = null;

            return prob_cutoff_result;
        }

        /// <summary>
        /// Calculates the symmetrical interval. This method must be called after PreCalculation(...) method.
        /// </summary>
        /// <param name="Nsim">Number of simulations in the project</param>
        /// <param name="assayIndex">Assay number specified by the user</param>
        /// <param name="reBlockparm">Reblock information</param>
        /// <param name="prob">The probability of symmetrical interval</param>
        /// <returns>Symmetrical interval result</returns>
        public static IEnumerable<ZIntervalResult> SymmetricalInterval(int Nsim, int assayIndex,
            SimReblockParams reBlockparm, double prob)
        {
            // Complete initialisation
            String ReblockName = "Reblock_" + Convert.ToString(reBlockparm.ReblockSize.InX) +
                "x" + Convert.ToString(reBlockparm.ReblockSize.InY) + "x" +
                Convert.ToString(reBlockparm.ReblockSize.InZ);

            // Performs checks
            String ReblockPath = basePath + SgsStorageFoder.ReblockFolderPath;
            String CoordinatesFullPath = Path.Combine(basePath + SgsStorageFoder.TempCoordinatesFolderPath, "BlockCoordinates" + ReblockName);
            int numBlock = GetNumBlock(ReblockName);

            if (!File.Exists(CoordinatesFullPath))
            {
                throw new System.ArgumentException("Coordinates file does not exist!");
            }

            int numsim = Nsim;
            for (int isim = 0; isim < numsim; isim++)
            {
                String simfilewpath = Path.Combine(ReblockPath, ReblockName + "_s" + Convert.ToString(isim));

                if (!File.Exists(simfilewpath))
                {
                    throw new System.ArgumentException("Reblock file" + simfilewpath + " does not exist!");
                }
            }

            // prob is a percentage. Anything outside 0 to 100 falls back to a 95 % interval.
            if (prob > 100.0 || prob < 0.0)
            {
                prob = 95.0;
            }

            double p = prob / 100.0;

            double wt1 = 0, wt2 = 0;
            double wt3 = 0, wt4 = 0;
            int j1 = 0, j2 = 0;

            // Plotting positions of the sorted draws: xarr[i] = (i + 0.5) / numsim. For 10
            // simulations this gives 0.05, 0.15, ..., 0.95.
            float[] xarr = new float[numsim];
            float dx = 1.0f / numsim;
            xarr[0] = 0.5f * dx;

            for (int i = 1; i < numsim; i++)
            {
                xarr[i] = xarr[i - 1] + dx;
            }

            // Lower tail probability; for prob 80 it is 0.1.
            double p1 = (1.0 - p) / 2.0;

            // Below the first position, p1 is raised to it and the lower bound is the smallest
            // draw.
            if (p1 < xarr[0])
            {
                p1 = xarr[0];
            }
            else
            {
                // wt1 is how far p1 lies from xarr[j1] towards xarr[j1 + 1]. With 10 simulations,
                // p1 = 0.1 and j1 = 0 this gives wt1 = 0.5, so the lower bound is the average of
                // the two smallest draws.
                j1 = SgsSub.Locate(xarr, p1);
                wt1 = (p1 - xarr[j1]) / (xarr[j1 + 1] - xarr[j1]);
                wt2 = 1.0 - wt1;
            }

            // Upper tail probability; for prob 80 it is 0.9. The positions j1 and j2 and their
            // weights are worked out once and reused for every block.
            double p2 = (1.0 + p) / 2.0;

            // At or above the last position, the upper bound is set to the largest draw.
            if (p2 >= xarr[numsim - 1])
            {
                j2 = numsim - 1;
            }
            else
            {
                j2 = SgsSub.Locate(xarr, p2);
                wt3 = (p2 - xarr[j2]) / (xarr[j2 + 1] - xarr[j2]);
                wt4 = 1.0 - wt3;
            }

            // All draws of the assay are held in memory at once, numBlock by numsim, because each
            // block needs its own sorted set of draws.
            double[,] alldata = new double[numBlock, numsim];

            for (int isim = 0; isim < numsim; isim++)
            {
                String simfilewpath = Path.Combine(ReblockPath, ReblockName + "_s" + Convert.ToString(isim));
                StreamReader simReader = new StreamReader(simfilewpath);
                for (int i = 0; i < numBlock; i++)
                {
                    // important : get the assays then store
                    double temp;
                    Double.TryParse(simReader.ReadLine().Split(',')[assayIndex - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out temp);
                    alldata[i, isim] = temp;
                }
                simReader.Close();
            }


            // Calculate all the symmetrical intervals
            List<ZIntervalResult> sym_interval_result = new List<ZIntervalResult>();

            // Declare temp array
            string[] tmp;
            double x, y, z, value_0, value_1;
            FileStream f1 = File.Open(CoordinatesFullPath, FileMode.Open);
            BinaryReader coorReader = new BinaryReader(f1);

            // One buffer is reused for every block; it is refilled and re-sorted each time.
            double[] data = new double[numsim];

            for (int i = 0; i < numBlock; i++)
            {
                tmp = coorReader.ReadString().Split(',');
                Double.TryParse(tmp[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x);
                Double.TryParse(tmp[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y);
                Double.TryParse(tmp[2], NumberStyles.Float, CultureInfo.InvariantCulture, out z);

                for (int isim = 0; isim < numsim; isim++)
                {
                    data[isim] = alldata[i, isim];
                }

                // Ascending sort, so index j holds the draw whose plotting position is xarr[j].
                Array.Sort(data);

                // When p1 was raised to xarr[0], j1 is still 0, so the lower bound is the smallest
                // draw.
                if (p1 <= xarr[0])
                {
                    value_0 = data[j1];
                }
                else
                {
                    value_0 = wt2 * data[j1] + wt1 * data[j1 + 1];
                }

                // j2 equal to numsim - 1 only happens in the clamped case, which takes the largest
                // draw without interpolation.
                if (j2 == numsim - 1)
                {
                    value_1 = data[j2];
                }
                else
                {
                    value_1 = wt4 * data[j2] + wt3 * data[j2 + 1];
                }

                sym_interval_result.Add(new ZIntervalResult(x, y, z, tmp[3], value_0, value_1));
            }

            // Close all streams
            coorReader.Close();

            return sym_interval_result;
        }

        /// <summary>
        /// Calculates the percentile. This method must be called after PreCalculation(...) method.
        /// </summary>
        /// <param name="Nsim">Number of simulations in the project</param>
        /// <param name="assayIndex">Assay number specified by the user</param>
        /// <param name="reBlockparm">Reblock information</param>
        /// <param name="prob">The probability of percentile interval</param>
        /// <returns>Percentile interval result</returns>
        public static IEnumerable<ZPercentileResult> ZPercentile(int Nsim, int assayIndex,
            SimReblockParams reBlockparm, double prob)
        {
            // Complete initialisation
            String ReblockName = "Reblock_" + Convert.ToString(reBlockparm.ReblockSize.InX) +
                "x" + Convert.ToString(reBlockparm.ReblockSize.InY) + "x" +
                Convert.ToString(reBlockparm.ReblockSize.InZ);

            int numsim = Nsim;

            // Performs checks
            String ReblockPath = basePath + SgsStorageFoder.ReblockFolderPath;
            String CoordinatesFullPath = Path.Combine(basePath + SgsStorageFoder.TempCoordinatesFolderPath, "BlockCoordinates" + ReblockName);
            int numBlock = GetNumBlock(ReblockName);

            if (!File.Exists(CoordinatesFullPath))
            {
                throw new System.ArgumentException("Coordinates file does not exist!");
            }

            for (int isim = 0; isim < numsim; isim++)
            {
                String simfilewpath = Path.Combine(ReblockPath, ReblockName + "_s" + Convert.ToString(isim));

                if (!File.Exists(simfilewpath))
                {
                    throw new System.ArgumentException("Reblock file" + simfilewpath + " does not exist!");
                }
            }

            // Do calculations
            double[,] alldata = new double[numBlock, numsim];

            for (int isim = 0; isim < numsim; isim++)
            {
                String simfilewpath = Path.Combine(ReblockPath, ReblockName + "_s" + Convert.ToString(isim));
                StreamReader simReader = new StreamReader(simfilewpath);

                for (int i = 0; i < numBlock; i++)
                {
                    // important : get the assays then store
                    double temp;
                    Double.TryParse(simReader.ReadLine().Split(',')[assayIndex - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out temp);
                    alldata[i, isim] = temp;
                }
                simReader.Close();
            }

            // p can be any number in [0,1]
            if (prob > 100.0 || prob < 0.0)
            {
                // An out-of-range percentage falls back to the median (50).
                prob = 50.0;
            }

            double p = prob / 100;
            // Same plotting positions as in SymmetricalInterval: (i + 0.5) / numsim.
            float[] xarr = new float[numsim];
            double wt1 = 0, wt2 = 0;
            int j = 0;
            float dx = 1.0f / numsim;
            xarr[0] = 0.5f * dx;

            for (int i = 1; i < numsim; i++)
            {
                xarr[i] = xarr[i - 1] + dx;
            }

            // A p below the first plotting position is raised to it, so the result is the smallest
            // draw rather than an extrapolated value.
            if (p < xarr[0])
            {
                p = xarr[0];
            }
            // From the last position on, the largest draw is taken.
            if (p >= xarr[numsim - 1])
            {
                j = numsim - 1;
            }
            // Example: with 4 simulations xarr is 0.125, 0.375, 0.625 and 0.875. p = 0.5 lies
            // between positions 1 and 2, so wt1 = (0.5 - 0.375) / 0.25 = 0.5 and the result is the
            // average of the second and third sorted draws.
            if (p < xarr[numsim - 1])
            {
                j = SgsSub.Locate(xarr, p);
                wt1 = (p - xarr[j]) / (xarr[j + 1] - xarr[j]);
                wt2 = 1.0 - wt1;
            }

            // Calculate all the percentiles
            double[] data = new double[numsim];

            List<ZPercentileResult> z_percentile_result = new List<ZPercentileResult>();

            double value = 0;

            // Declare temp array
            string[] tmp;
            double x, y, z;
            FileStream f1 = File.Open(CoordinatesFullPath, FileMode.Open);
            BinaryReader coorReader = new BinaryReader(f1);

            for (int i = 0; i < numBlock; i++)
            {
                tmp = coorReader.ReadString().Split(',');
                Double.TryParse(tmp[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x);
                Double.TryParse(tmp[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y);
                Double.TryParse(tmp[2], NumberStyles.Float, CultureInfo.InvariantCulture, out z);

                for (int isim = 0; isim < numsim; isim++)
                {
                    data[isim] = alldata[i, isim];
                }

                Array.Sort(data);

                // j and the weights are the same for every block; only the sorted draws change.
                if (j < (numsim - 1))
                {
                    value = wt2 * data[j] + wt1 * data[j + 1];
                }
                else
                {
                    value = data[j];
                }

                z_percentile_result.Add(new ZPercentileResult(x, y, z, tmp[3], value));
            }

            alldata = null;

            // Close all streams
            coorReader.Close();


            return z_percentile_result;
        }

        /// <summary>
        /// Calculates the optimum digline. This method must be called after PreCalculation(...) method.
        /// </summary>
        public static void OptimumDigLine(int assayIndex, Point3d centroid, Size3<double> pointSize,
            Size3<int> nXYZ, int Numsim, Boolean bUseReblock, String strReblockName,
            double FirstBenchRL, double Cutoff, double RiskAversionFactor, double ResourcePreservationFactor)
        {
            // We perform each of the calculations on and off the reblock basis
            PointDigLineHelper(centroid, pointSize, nXYZ, Numsim);

            // With a reblock, strReblockName is the bare size text such as '10x10x5', without the
            // 'Reblock_' prefix that BlockDigLine and its helpers add. Splitting on 'x' gives the
            // three block sizes.
            if (bUseReblock)
            {
                // Reblock specific stuff
                string[] r = strReblockName.Split('x');

                double rx;
                double ry;
                double rz;

                // These parse with the current culture. A part that does not parse leaves that
                // size at 0.
                double.TryParse(r[0], out rx);
                double.TryParse(r[1], out ry);
                double.TryParse(r[2], out rz);

                // This has to be calculated on the fly as it may change between invocations
                BlockDigLineHelper(centroid, pointSize, new Size3<double>(rx, ry, rz), nXYZ, Numsim);

                // The block path writes BlockOptimumDigLineVariable_<assay>.csv to the reblock
                // folder. The point path writes PointOptimumDigLineVariable_<assay>.csv to the
                // simulation folder.
                BlockDigLine(assayIndex, strReblockName, FirstBenchRL, Cutoff, RiskAversionFactor, ResourcePreservationFactor);
            }
            else
            {
                PointDigLine2(assayIndex, FirstBenchRL, Cutoff, RiskAversionFactor, ResourcePreservationFactor);
            }
        }

        /// <summary>
        /// Stores all the intermediate functions to the temp coordinates folder
        /// </summary>
        private static void AscciStoreDomain()
        {
            // Only the single domain name Dom is stored. GetDomainName reads the first line back
            // trimmed, and PointDigLine2 uses it to find the per-domain point IJK file.
            String TempCoordinatesFullPath = basePath + SgsStorageFoder.TempCoordinatesFolderPath;
            String strfilename;
            strfilename = "DomainName";

            StreamWriter f2 = new StreamWriter(Path.Combine(TempCoordinatesFullPath, strfilename));
            f2.WriteLine(Dom);
            f2.Close();
        }

        /// <summary>
        /// Writes NumBlock as text to 'Numblock' plus the name stem. GetNumBlock reads it back, and
        /// every result method uses it as its block loop count.
        /// </summary>
        private static void AscciStoreNumblock()
        {

            String strReblockName = ReblockFileName;

            String TempCoordinatesFullPath = basePath + SgsStorageFoder.TempCoordinatesFolderPath;
            String strfilename = "Numblock" + strReblockName;
            StreamWriter f2 = new StreamWriter(Path.Combine(TempCoordinatesFullPath, strfilename));
            f2.WriteLine(NumBlock);
            f2.Close();

        }

        /// <summary>
        /// Writes the point count that GetNumPoint reads, which tells the simulation readers how
        /// many records each simulation file holds.
        /// </summary>
        private static void AscciStoreNumPoint()
        {

            String TempCoordinatesFullPath = basePath + SgsStorageFoder.TempCoordinatesFolderPath;
            String strfilename = "Numpoint";
            StreamWriter f2 = new StreamWriter(Path.Combine(TempCoordinatesFullPath, strfilename));
            f2.WriteLine(Numpoint);
            f2.Close();

        }

        /// <summary>
        /// Retrieves one simulation results
        /// </summary>
        /// <param name="isim">Simulation number</param>
        /// <returns>All assays at a given simulation</returns>
        private static double[,] BinaryGetOneSimNoCoordinates(int isim)
        {
            // Point simulations are stored in the simulation folder as files 's<isim>', numbered
            // from 0.
            String SimulationPath = basePath + SgsStorageFoder.SimFolderPath;

            // The count comes from the Numpoint file and not from the static field, so
            // AscciStoreNumPoint must already have run.
            int Numpoint = GetNumPoint();
            double[,] ret = new double[Numpoint, Numvar];

            String simname = "s" + Convert.ToString(isim);
            String simfilewpath = Path.Combine(SimulationPath, simname);

            if (!File.Exists(simfilewpath))
            {
                throw new System.ArgumentException("Simulation " + simfilewpath + " does not exist!");
            }

            string[] tmp;
            // Each point is one length-prefixed string. Only its first Numvar comma-separated
            // fields are read, so any later fields are ignored.
            FileStream f1 = File.Open(simfilewpath, FileMode.Open);
            using (BinaryReader simBinaryReader = new BinaryReader(f1))
            {
                for (int i = 0; i < Numpoint; i++)
                {
                    tmp = simBinaryReader.ReadString().Split(',');
                    for (int j = 0; j < Numvar; j++)
                    {
                        // A field that does not parse is stored as 0.
                        Double.TryParse(tmp[j], NumberStyles.Float, CultureInfo.InvariantCulture, out ret[i, j]);
                    }
                }

                simBinaryReader.Close();
            }

            return ret;
        }

        /// <summary>
        /// Retrieves one particular assay in one simulation
        /// </summary>
        /// <param name="isim">Simulation number</param>
        /// <param name="assayIndex">Assay Number specified by the user</param>
        /// <returns>An assay at a given simulation</returns>
        private static double[] BinaryGetOneSimOneAssayNoCoordinates(int isim, int assayIndex)
        {
            String SimulationPath = basePath + SgsStorageFoder.SimFolderPath;

            // The result has one entry per point, in file order, for the single requested
            // variable.
            int Numpoint = GetNumPoint();
            double[] ret = new double[Numpoint];
            String simname = "s" + Convert.ToString(isim);
            String simfilewpath = Path.Combine(SimulationPath, simname);

            if (!File.Exists(simfilewpath))
            {
                throw new System.ArgumentException("Simulation " + simfilewpath + " does not exist!");
            }

            using (FileStream f1 = File.Open(simfilewpath, FileMode.Open))
            {
                using (BinaryReader simBinaryReader = new BinaryReader(f1))
                {
                    for (int i = 0; i < Numpoint; i++)
                    {
                        string[] tmp = simBinaryReader.ReadString().Split(',');
                        // assayIndex is 1-based; a value that does not parse becomes 0.
                        Double.TryParse(tmp[assayIndex - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out ret[i]);
                    }
                    simBinaryReader.Close();
                }
            }

            return ret;
        }

        /// <summary>
        /// Retrieves one reblock variable in one simulation
        /// </summary>
        /// <param name="isim">Simulation number</param>
        /// <param name="assayIndex">Assay number specified by the user</param>
        /// <param name="reBlock">Reblock information</param>
        /// <returns>Reblock at given simulation no  </returns>
        private static double[] BinaryGetOneReblockNoCoordinates(int isim, int assayIndex,
            MultivariateReblockHelper reBlock)
        {
            // These locals hide the static ReblockFileName; the name is rebuilt here from the
            // helper's sizes plus the simulation suffix.
            String Reblocksize, ReblockFileName;
            Double xrsizo, yrsizo, zrsizo;

            // Complete initialisation
            xrsizo = reBlock.xsizo;
            yrsizo = reBlock.ysizo;
            zrsizo = reBlock.zsizo;
            Reblocksize = Convert.ToString(xrsizo) + "x" + Convert.ToString(yrsizo) + "x" + Convert.ToString(zrsizo);

            // Performs checks
            String ReblockPath = basePath + SgsStorageFoder.ReblockFolderPath;

            List<Double> ret = new List<double>();

            ReblockFileName = "Reblock_" + Reblocksize + "_s" + Convert.ToString(isim);
            String ReblockFileFullPath = Path.Combine(ReblockPath, ReblockFileName);

            if (File.Exists(ReblockFileFullPath))
            {
                String line;
                Double temp;

                StreamReader tmpReader = new StreamReader(ReblockFileFullPath);

                // Reads to end of file rather than for NumBlock lines, so the array length follows
                // the file.
                while ((line = tmpReader.ReadLine()) != null)
                {
                    Double.TryParse(line.Split(',')[assayIndex - 1], out temp);
                    ret.Add(temp);
                }

                tmpReader.Close();
            }
            else
            {
                throw new System.ArgumentException("Simulation " + ReblockFileFullPath + " does not exist!");
            }

            return ret.ToArray();
        }

        /// <summary>
        /// Retrieves reblock proportion in a given simulation
        /// </summary>
        /// <param name="isim">Simulation number</param>
        /// <param name="reBlock">Reblock information</param>
        /// <returns>Reblock proportion</returns>
        private static double[] BinaryGetReblockProportion(int isim,
            MultivariateReblockHelper reBlock)
        {
            String Reblocksize, ReblockFileName;
            Double xrsizo, yrsizo, zrsizo;

            // Complete initialisation
            xrsizo = reBlock.xsizo;
            yrsizo = reBlock.ysizo;
            zrsizo = reBlock.zsizo;
            Reblocksize = Convert.ToString(xrsizo) + "x" + Convert.ToString(yrsizo) + "x" + Convert.ToString(zrsizo);

            // Performs checks
            String ReblockPath = basePath + SgsStorageFoder.ReblockFolderPath;

            List<Double> ret = new List<double>();

            ReblockFileName = "Reblock_" + Reblocksize + "_s" + Convert.ToString(isim);
            String ReblockFileFullPath = Path.Combine(ReblockPath, ReblockFileName);

            if (File.Exists(ReblockFileFullPath))
            {
                String line;
                Double temp;

                StreamReader tmpReader = new StreamReader(ReblockFileFullPath);

                while ((line = tmpReader.ReadLine()) != null)
                {
                    string[] tmpstr = line.Split(',');
                    // The proportion is the last field of each line, whatever the number of
                    // variables.
                    Double.TryParse(tmpstr[tmpstr.Length - 1], out temp);
                    ret.Add(temp);
                }

                tmpReader.Close();
            }
            else
            {
                throw new System.ArgumentException("Simulation " + ReblockFileFullPath + " does not exist!");
            }

            return ret.ToArray();
        }

        /// <summary>
        /// Stores reblock per simulation to file
        /// </summary>
        /// <param name="isim">Simulation number</param>
        /// <param name="reBlockparm">reblock information</param>
        /// <param name="average">Average</param>
        /// <param name="variance">Variance</param>
        /// <param name="prob">Probability</param>
        private static void AsciiStoreReblock(int isim, SimReblockParams reBlockparm, double[,] average,
            double[,] variance, double[] prob)
        {
            String Reblocksize, ReblockFileName;
            Double xrsizo, yrsizo, zrsizo;

            // Complete initialisation
            xrsizo = reBlockparm.ReblockSize.InX;
            yrsizo = reBlockparm.ReblockSize.InY;
            zrsizo = reBlockparm.ReblockSize.InZ;
            Reblocksize = Convert.ToString(xrsizo) + "x" + Convert.ToString(yrsizo) + "x" + Convert.ToString(zrsizo);

            // Performs checks
            String basefolder = basePath + SgsStorageFoder.ReblockFolderPath;

            if (!Directory.Exists(basefolder))
            {
                Directory.CreateDirectory(basefolder);
            }

            ReblockFileName = "Reblock_" + Reblocksize + "_s" + Convert.ToString(isim);
            String ReblockSimFullPath = Path.Combine(basefolder, ReblockFileName);

            // Complete operation
            int numblocks = prob.Length;

            String towrite;
            StreamWriter viz_write = new StreamWriter(ReblockSimFullPath);

            for (int k = 0; k < numblocks; k++)
            {
                towrite = "";
                for (int jj = 0; jj < Numvar; jj++)
                {
                    // Each line alternates average and variance per variable and ends with the
                    // proportion, e.g. 'a0,v0,a1,v1,p' for two variables. Numbers use the current
                    // culture.
                    towrite = towrite + Convert.ToString(average[k, jj]) + "," + Convert.ToString(variance[k, jj]) + ",";
                }
                viz_write.WriteLine(towrite + prob[k].ToString());
            }
            viz_write.Close();
        }

        /// <summary>
        /// Writes the file PreCalculation produces for simulation isim: one line per block in KJIo
        /// order, holding each variable's average and then the proportion in invariant format.
        /// Unestimated values appear as -99.
        /// </summary>
        private static void AsciiStoreReblockWithoutVariance(int isim, double[,] average, double[] prob)
        {
            String basefolder = basePath + SgsStorageFoder.ReblockFolderPath;

            if (!Directory.Exists(basefolder))
            {
                Directory.CreateDirectory(basefolder);
            }

            // The name uses the static stem set in PreCalculation, so this must not run before it.
            String ReblockSimFileName = ReblockFileName + "_s" + Convert.ToString(isim);
            String ReblockSimFullPath = Path.Combine(basefolder, ReblockSimFileName);

            // Complete operation
            int numblocks = prob.Length;

            String towrite;
            StreamWriter viz_write = new StreamWriter(ReblockSimFullPath);

            for (int k = 0; k < numblocks; k++)
            {
                towrite = "";
                for (int jj = 0; jj < Numvar; jj++)
                {
                    towrite = towrite + Convert.ToString(average[k, jj], CultureInfo.InvariantCulture) + ",";
                }
                viz_write.WriteLine(towrite + prob[k].ToString(CultureInfo.InvariantCulture));
            }
            viz_write.Close();
        }

        /// <summary>
        /// Stores the same block data as AsciiStoreReblock, but as one length-prefixed string per
        /// block, with average and variance per variable and the proportion at the end.
        /// </summary>
        private static void BinaryStoreReblock(int isim, double[,] average, double[,] variance, double[] prob)
        {
            String basefolder = basePath + SgsStorageFoder.ReblockFolderPath;

            if (!Directory.Exists(basefolder))
            {
                Directory.CreateDirectory(basefolder);
            }

            String ReblockSimFileName = ReblockFileName + "_s" + Convert.ToString(isim);
            String ReblockSimFullPath = Path.Combine(basefolder, ReblockSimFileName);

            // Complete operation
            int numblocks = prob.Length;

            String towrite;
            using (BinaryWriter viz_write_tmp = new BinaryWriter(File.Open(ReblockSimFullPath, FileMode.Create)))
            {
                for (int k = 0; k < numblocks; k++)
                {
                    towrite = "";
                    for (int jj = 0; jj < Numvar; jj++)
                    {
                        towrite = towrite + Convert.ToString(average[k, jj]) + "," + Convert.ToString(variance[k, jj]) + ",";
                    }
                    viz_write_tmp.Write(towrite + "," + prob[k].ToString());
                }
                viz_write_tmp.Close();
            }
        }

        /// <summary>
        /// Calculates the block ijk and Stores in KJI[] array.
        /// </summary>
        /// <param name="ppmt">SGS simulation validation</param>
        private static void CalBlockIJKo(PpmtSimValidation ppmt)
        {
            // One block index per point, in point order, computed by the reblock helper from the
            // point's coordinates.
            KJI = new int[Numpoint];

            for (int i = 0; i < Numpoint; i++)
            {
                KJI[i] = reblock.IJKGslibBlock(ppmt.X[i], ppmt.Y[i], ppmt.Z[i]);
            }
        }

        /// <summary>
        /// Calculates the block xc , yc , zc. Internally stores the coordinate information
        /// to the given path.
        /// </summary>
        private static void CalBlockXcYcZco()
        {
            double xlocblock, ylocblock, zlocblock;
            int izz, iyy, ixx;

            // Complete initialisation
            String TempCoordinatesFullPath = basePath + SgsStorageFoder.TempCoordinatesFolderPath;

            String BlockCoorFileName = Path.Combine(TempCoordinatesFullPath, "BlockCoordinates" + ReblockFileName);
            String BlockIJKFileName = Path.Combine(TempCoordinatesFullPath, "BlockIJK" + ReblockFileName);

            // Both files are written with BinaryWriter, one entry per block in KJIo order.
            // Coordinates go in as length-prefixed 'x,y,z,domain' strings in invariant format, and
            // block indices as 4-byte integers.
            BinaryWriter wblockcoordinates = new BinaryWriter(File.Open(BlockCoorFileName, FileMode.Create));
            BinaryWriter wblockijk = new BinaryWriter(File.Open(BlockIJKFileName, FileMode.Create));

            // Complete calculation
            for (int block = 0; block < KJIo.Length; block++)
            {
                //
                // Converting ijkblock to ixx,iyy,izz based in the new grid (with bigger basic grid cells)
                //
                reblock.IxyzBlock(KJIo[block], out ixx, out iyy, out izz);

                // The block centre comes from the reblock helper's grid, not from the static grid
                // that BlockDigLineHelper sets.
                reblock.XcYcZcBlock(ixx, iyy, izz, out xlocblock, out ylocblock, out zlocblock);

                wblockcoordinates.Write(Convert.ToString(xlocblock, CultureInfo.InvariantCulture) + "," + Convert.ToString(ylocblock, CultureInfo.InvariantCulture) + "," +
                    Convert.ToString(zlocblock, CultureInfo.InvariantCulture) + "," + Domaino[block]);
                // The IJK record is written in step with the coordinate record, so the k-th entry
                // of each file refers to the same block.
                wblockijk.Write(KJIo[block]);
            }

            // Close all streams
            wblockcoordinates.Close();
            wblockijk.Close();
        }

        private static void CalNumPointsInBlock()
        {
            string[] DOMAIN = new String[] { Dom };

            List<GroupIJK> get_ijk_domain = new List<GroupIJK>();

            for (int i = 0; i < KJI.Length; i++)
            {
                get_ijk_domain.Add(new GroupIJK(KJI[i], i, Dom));
            }
            // GroupBy keeps groups in the order their keys first appear and keeps points in their
            // original order within a group. The query runs again on each enumeration below and
            // gives the same order every time.
            var grouped_ijk_by_order = get_ijk_domain.GroupBy(item => item.ijk);
            // Example: points in blocks 7, 3, 7 and 5 give counts 2, 1 and 1, keys 7, 3 and 5, and
            // a regrouped KJI of 0, 2, 1, 3.
            NumPointsInEachBlock = grouped_ijk_by_order.Select(n => n.Count()).ToArray();

            get_ijk_domain = null;

            KJIo = grouped_ijk_by_order.Select(v => v.Key).ToArray();
            NumBlock = KJIo.Length;

            // Complete initialisation
            Domaino = new String[NumBlock];
            // With a single domain, every block gets Dom.
            for (int i = 0; i < NumBlock; i++)
            {
                Domaino[i] = Dom;
            }

            List<int> tmplist = new List<int>();

            foreach (var grp in grouped_ijk_by_order)
            {
                int[] numtmp = new int[DOMAIN.Length];

                foreach (var item in grp)
                {
                    tmplist.Add(item.order);

                    for (int j = 0; j < DOMAIN.Length; ++j)
                        if (item.Domain.Trim() == DOMAIN[j].Trim()) numtmp[j]++;
                }
            }

            // KJI now lists point indices grouped by block instead of a block index per point.
            KJI = tmplist.ToArray();
            tmplist = null;
        }

        /// <summary>
        /// Multi-domain form. It needs Domain filled per point, as GetPointCoordinates does, and
        /// the model's domain list, and it gives each block the domain held by most of its points.
        /// </summary>
        private static void CalNumPointsInBlockM()
        {
            String[] DOMAIN = model.DomainName.ToArray();
            List<GroupIJK> get_ijk_domain = new List<GroupIJK>();

            for (int i = 0; i < KJI.Length; i++)
            {
                get_ijk_domain.Add(new GroupIJK(KJI[i], i, Domain[i]));
            }

            var grouped_ijk_by_order = get_ijk_domain.GroupBy(item => item.ijk);

            get_ijk_domain = null;

            KJIo = grouped_ijk_by_order.Select(v => v.Key).ToArray();

            Domaino = new String[KJIo.Length];

            int kk = 0;

            foreach (var grp in grouped_ijk_by_order)
            {


                int[] numtmp = new int[DOMAIN.Length];
                // The first domain in the list is the default; a block whose points match no
                // listed domain keeps it.
                String tmpdom1 = DOMAIN[0];

                foreach (var item in grp)
                {
                    for (int j = 0; j < DOMAIN.Length; ++j)
                        if (item.Domain.Trim() == DOMAIN[j].Trim()) numtmp[j]++;
                }

                // Ties keep the earlier domain because the comparison is strict. For example,
                // counts of 2, 3 and 3 choose the second domain.
                int maxval = numtmp[0];
                for (int j = 1; j < DOMAIN.Length; j++)
                {
                    if (maxval < numtmp[j])
                    {
                        maxval = numtmp[j];
                        tmpdom1 = DOMAIN[j];
                    }
                }

                // Complete init. assignments
                Domaino[kk] = tmpdom1;
                kk++;

            }
        }

        /// <summary>
        /// Reads the block coordinate and IJK files written by CalBlockXcYcZco in parallel and
        /// returns the blocks sorted by grid index. order[k] gives the block's position in those
        /// files, and so in the reblock lines, and domain[k] its domain.
        /// </summary>
        private static void GetSortedBlockIJKandDomainDigLine(String strReblockName,
            out int[] sortedijk, out int[] order, out string[] domain)
        {
            // Complete initialisation
            string TempCoordinatesFullPath = basePath + SgsStorageFoder.TempCoordinatesFolderPath;
            // strReblockName here is the bare size text; the 'Reblock_' part is added to match the
            // names CalBlockXcYcZco wrote.
            String BlockCoorFileName = Path.Combine(TempCoordinatesFullPath, "BlockCoordinatesReblock_" + strReblockName);
            String BlockIJKFileName = Path.Combine(TempCoordinatesFullPath, "BlockIJKReblock_" + strReblockName);

            // Performs checks
            int NumBlock = GetNumBlock("Reblock_" + strReblockName);

            if (!File.Exists(BlockCoorFileName) || !File.Exists(BlockIJKFileName))
            {
                throw new System.ArgumentException("Coordinates file/IJK file does not exist!");
            }

            // Declared temp variables
            List<GroupIJK> get_ijk_domain = new List<GroupIJK>();
            string[] tmp;

            // Complete calculations
            FileStream f1 = File.Open(BlockCoorFileName, FileMode.Open);
            BinaryReader coorReader = new BinaryReader(f1);

            FileStream f2 = File.Open(BlockIJKFileName, FileMode.Open);
            BinaryReader IJKReader = new BinaryReader(f2);

            for (int i = 0; i < NumBlock; i++)
            {
                tmp = coorReader.ReadString().Split(',');
                get_ijk_domain.Add(new GroupIJK(IJKReader.ReadInt32(), i, tmp[3].Trim()));
            }

            // OrderBy is stable. Since an index is layer * nxyo + row * nxo + column, the sort
            // puts the lowest layer first, then rows, then columns.
            get_ijk_domain = get_ijk_domain.OrderBy(v => v.ijk).ToList();
            sortedijk = get_ijk_domain.Select(v => v.ijk).ToArray();
            order = get_ijk_domain.Select(v => v.order).ToArray();
            domain = get_ijk_domain.Select(v => v.Domain).ToArray();
            get_ijk_domain = null;

            coorReader.Close();
            IJKReader.Close();
        }

        /// <summary>
        /// Reads one 4-byte block index per point from 'IJKAllDomain' in the coordinates folder
        /// into KJI.
        /// </summary>
        private static void GetPointIJK()
        {
            String TempCoordinatesFullPath = basePath + SgsStorageFoder.CoordinatesFolderPath;
            String IJKFile;

            IJKFile = "IJKAllDomain";
            String IJKFullPath = Path.Combine(TempCoordinatesFullPath, IJKFile);
            // Binary IJK reader
            KJI = new int[Numpoint];

            using (BinaryReader IJKReader = new BinaryReader(File.Open(IJKFullPath, FileMode.Open)))
            {
                for (int i = 0; i < Numpoint; i++)
                {
                    KJI[i] = IJKReader.ReadInt32();
                }
                IJKReader.Close();
            }
        }

        private static void GetPointIJKSorted(out int[] sortedIJK, out int[] order)
        {
            String TempCoordinatesFullPath = basePath + SgsStorageFoder.TempCoordinatesFolderPath;
            String IJKFile;

            // Each domain has its own point IJK file, named after the domain stored by
            // AscciStoreDomain.
            IJKFile = "IJKDom" + GetDomainName();

            String IJKFullPath = Path.Combine(TempCoordinatesFullPath, IJKFile);
            int NumPoint = GetNumPoint();
            int ind;
            // Binary IJK reader
            List<TmpArray> get_ijk_domain = new List<TmpArray>();

            if (!File.Exists(IJKFullPath))
            {
                throw new System.ArgumentException("IJK file " + IJKFullPath + " does not exist!");
            }
            else
            {
                using (BinaryReader IJKReader = new BinaryReader(File.Open(IJKFullPath, FileMode.Open)))
                {
                    for (int i = 0; i < NumPoint; i++)
                    {
                        // Indices in this file are stored as doubles and truncated to int.
                        ind = (int)(IJKReader.ReadDouble());
                        get_ijk_domain.Add(new TmpArray(ind, i));
                    }
                    IJKReader.Close();
                }
            }
            // order keeps each point's position in the simulation files, so values can be fetched
            // in sorted index order.
            get_ijk_domain = get_ijk_domain.OrderBy(v => v.ijk).ToList();
            order = get_ijk_domain.Select(v => v.order).ToArray();
            sortedIJK = get_ijk_domain.Select(v => v.ijk).ToArray();

        }

        private static void GetPointCoordinates()
        {
            String TempCoordinatesFullPath = basePath + SgsStorageFoder.CoordinatesFolderPath;

            String BlockCoorFileName;

            BlockCoorFileName = "PointCoordinates";

            String BlockCoorFullPath = Path.Combine(TempCoordinatesFullPath, BlockCoorFileName);

            Domain = new String[Numpoint];

            FileStream f1 = File.Open(BlockCoorFullPath, FileMode.Open);
            using (BinaryReader coorReader = new BinaryReader(f1))
            {
                for (int i = 0; i < Numpoint; i++)
                {
                    // Only the domain field of each point record is kept, trimmed.
                    Domain[i] = coorReader.ReadString().Split(',')[3].Trim();
                }

                coorReader.Close();
            }
        }

        private static int GetNumBlock(String strReblockName)
        {
            int NumBlock = 0;

            String TempCoordinatesFullPath = basePath + SgsStorageFoder.TempCoordinatesFolderPath;
            String BlockCoorFileName;

            BlockCoorFileName = "Numblock" + strReblockName;

            String BlockCoorFullPath = Path.Combine(TempCoordinatesFullPath, BlockCoorFileName);

            if (!File.Exists(BlockCoorFullPath))
            {
                throw new System.ArgumentException("Numblock file does not exist!");
            }
            else
            {
                StreamReader BlockCoorReader = new StreamReader(BlockCoorFullPath);
                // A missing file throws. Text that does not parse yields 0, which makes the
                // callers' block loops do nothing.
                Int32.TryParse(BlockCoorReader.ReadLine(), out NumBlock);
                BlockCoorReader.Close();
            }

            return NumBlock;
        }

        private static int GetNumPoint()
        {
            String TempCoordinatesFullPath = basePath + SgsStorageFoder.TempCoordinatesFolderPath;
            String strfilename;
            strfilename = "Numpoint";
            String NumpointFullPath = Path.Combine(TempCoordinatesFullPath, strfilename);

            int Numpoint = 0;
            // There is no existence check here; a missing file throws from the StreamReader
            // constructor.
            using (StreamReader NumpointReader = new StreamReader(NumpointFullPath))
            {
                Int32.TryParse(NumpointReader.ReadLine(), out Numpoint);
            }

            return Numpoint;
        }

        private static String GetDomainName()
        {
            String TempCoordinatesFullPath = basePath + SgsStorageFoder.TempCoordinatesFolderPath;

            string strfilename;
            strfilename = "DomainName";
            String DomainNameFullPath = Path.Combine(TempCoordinatesFullPath, strfilename);

            using (StreamReader DomainNameReader = new StreamReader(DomainNameFullPath))
            {
                // An empty file makes ReadLine return null, and the Trim call then throws.
                return DomainNameReader.ReadLine().Trim();
            }
        }

        /// <summary>
        /// Counts the leading entries of zc that lie at or below zEnd, within eps, and stops at the
        /// first one above it. zc must be ascending for the count to cover every layer up to zEnd.
        /// </summary>
        private static int GetNumLayer(double[] zc, double zEnd)
        {
            int ipar = 0;
            Boolean iend = true;

            while ((ipar < zc.Length) & iend)
            {
                iend = false;

                if (zc[ipar] <= (zEnd + eps))
                {
                    ipar++;
                    iend = true;
                }
            }

            return ipar;
        }

        /// <summary>
        /// Counts how many leading blocks of the index-sorted list lie in layers centred at or
        /// below zEnd. Example: zmno 100, zsizo 5 and zEnd 110 keep layers 0, 1 and 2 and stop at
        /// the first block of layer 3.
        /// </summary>
        private static int GetNumLayerBlockDigLine(MultivariateReblockHelper reBlock,
            int[] sortedIjk, double zEnd)
        {
            int k = 0, layer;
            Boolean fillok = true;
            double nxyo = (double)reBlock.nxyo;
            double zmno = reBlock.zmno;
            double zsizo = reBlock.zsizo;

            while ((k < sortedIjk.Length) & fillok)
            {
                fillok = false;
                // The layer is the index divided by blocks per layer, truncated toward zero.
                layer = ((int)(sortedIjk[k] / nxyo));
                if ((zmno + (double)(layer) * zsizo) <= (zEnd + eps))
                {
                    k++;
                    fillok = true;
                }
            }
            return k;
        }

        /// <summary>
        /// Same count as the block version, on the model's point grid.
        /// </summary>
        private static int GetNumLayerPointDigLine(MultivariateSgsModelHelper model,
            int[] sortedijk, double zEnd)
        {
            int k = 0, iz;
            Boolean fillok = true;
            double nxy = (double)model.nxy;
            double zmn = model.zmn;
            double zsiz = model.zsiz;

            while ((k < sortedijk.Length) & fillok)
            {
                fillok = false;
                iz = ((int)(sortedijk[k] / nxy));
                if ((zmn + (double)(iz) * zsiz) <= (zEnd + eps))
                {
                    k++;
                    fillok = true;
                }
            }
            return k;
        }

        private static void ReblockAllSimAndStore()
        {
            // Complete calculation
            double[,] sim;

            // Complete initialisation
            double[,] average;
            double[] prob;

            // One simulation is read, averaged and written at a time, so only one point simulation
            // is in memory at once.
            for (int i = 0; i < Numsim; i++)
            {
                sim = BinaryGetOneSimNoCoordinates(i);

                ReblockOneSimAllVariable(sim,
                    out average,
                    out prob);

                AsciiStoreReblockWithoutVariance(i, average, prob);
            }
        }

        /// <summary>
        /// Reblock all the variables in one simulation 
        /// </summary>
        /// <param name="sim">Simulation results</param>
        /// <param name="average">Average</param>
        /// <param name="prob">Probability</param>
        private static void ReblockOneSimAllVariable(double[,] sim,
            out double[,] average,
            out double[] prob)
        {
            // Complete initialisation
            average = new double[KJIo.Length, Numvar];
            prob = new double[KJIo.Length];
            // Counts are kept per variable because different variables can be missing at different
            // points.
            double[,] count = new double[KJIo.Length, Numvar];

            int ipoint;

            for (int i = 0; i < Numvar; i++)
            {
                // ipoint restarts for every variable, so each pass walks the regrouped KJI from
                // the first block's points.
                ipoint = 0;

                for (int j = 0; j < KJIo.Length; j++)
                {
                    for (int nn = 0; nn < NumPointsInEachBlock[j]; nn++)
                    {
                        // Values at or below the -99 marker are skipped, so missing points lower
                        // neither the block average nor the point count of that variable.
                        if (sim[KJI[ipoint], i] > -98.9999)
                        {
                            average[j, i] += sim[KJI[ipoint], i];
                            count[j, i] += 1.0;

                            // For the proportion, points are counted only while the first
                            // variable is processed, so prob[j] holds how many of the block's
                            // points have a value in variable 0.
                            if (i == 0)
                            {
                                prob[j] += 1.0;
                            }
                        }
                        ipoint++;
                    }
                }
            }


            for (int i = 0; i < Numvar; i++)
            {
                for (int j = 0; j < KJIo.Length; j++)
                {
                    if (count[j, i] > 0)
                    {
                        average[j, i] = average[j, i] / count[j, i];
                    }
                    else
                    {
                        // A block with no usable point in a variable gets -99 for that average.
                        average[j, i] = unest;
                    }
                }
            }

            // Example: a block of 4 points, 3 with a value in the first variable, and nsublocko of
            // 8 gives a proportion of 0.375. A block with none gets -99.
            for (int j = 0; j < KJIo.Length; j++)
            {
                if (prob[j] > 0)
                {
                    prob[j] = prob[j] / Convert.ToDouble(reblock.nsublocko);
                }
                else
                {
                    prob[j] = unest;
                }
            }
        }

        /// <summary>
        /// Stores conditional variance and Etype results
        /// </summary>
        private static void StoreConditionalVarianceAndEtypeWithCoordinates()
        {
            // Complete calculation
            double[,] StoreSumOfX = new double[NumBlock, Numvar];
            // Running sum and sum of squares of each block's averages over all simulations, per
            // variable.
            double[,] StoreSumOfXX = new double[NumBlock, Numvar];

            double temp = -99.0;

            // Performs checks
            String ReblockPath = basePath + SgsStorageFoder.ReblockFolderPath;

            for (int isim = 0; isim < Numsim; isim++)
            {
                String simfilewpath = Path.Combine(ReblockPath, ReblockFileName + "_s" + Convert.ToString(isim));

                if (!File.Exists(simfilewpath))
                {
                    throw new System.ArgumentException("Simulation " + simfilewpath + " does not exist!");
                }
            }

            String TempCoordinatesFullPath = basePath + SgsStorageFoder.TempCoordinatesFolderPath;
            String BlockCoorFileName = Path.Combine(TempCoordinatesFullPath, "BlockCoordinates" + ReblockFileName);

            if (!File.Exists(BlockCoorFileName))
            {
                throw new System.ArgumentException("BlockCoorFile " + BlockCoorFileName + " does not exist!");
            }

            // Complete calc.
            for (int isim = 0; isim < Numsim; isim++)
            {
                String simfilewpath = Path.Combine(ReblockPath, ReblockFileName + "_s" + Convert.ToString(isim));
                StreamReader simReader = new StreamReader(simfilewpath);

                string[] tmp;

                for (int i = 0; i < NumBlock; i++)
                {
                    tmp = simReader.ReadLine().Split(',');

                    for (int jj = 0; jj < Numvar; jj++)
                    {
                        // A value that does not parse becomes 0 and is added like any other.
                        Double.TryParse(tmp[jj], NumberStyles.Float, CultureInfo.InvariantCulture, out temp);

                        // A single missing value in any simulation marks the block's sums as -99
                        // for that variable, and they stay so.
                        if (temp > (unest + 0.000001) && StoreSumOfX[i, jj] != unest)
                        {
                            StoreSumOfX[i, jj] = StoreSumOfX[i, jj] + temp;
                            StoreSumOfXX[i, jj] = StoreSumOfXX[i, jj] + temp * temp;
                        }
                        else
                        {
                            StoreSumOfX[i, jj] = unest;
                            StoreSumOfXX[i, jj] = unest;
                        }
                    }
                }

                simReader.Close();
            }

            String condVarFilename = Path.Combine(basePath + SgsStorageFoder.ReblockFolderPath, "BlockConditionalVar" + ReblockFileName);
            String eTypeFilename = Path.Combine(basePath + SgsStorageFoder.ReblockFolderPath, "BlockEtype" + ReblockFileName);

            // w1 gets the E-type lines and w2 the conditional variance lines. Each line is the
            // block's coordinate record followed by one value per variable, which is the layout
            // ConditionalVariance and Etype read back.
            StreamWriter w1 = new StreamWriter(eTypeFilename);
            StreamWriter w2 = new StreamWriter(condVarFilename);

            double tempvar = 0.0;
            double tempav = 0.0;

            FileStream f1 = File.Open(BlockCoorFileName, FileMode.Open);
            using (BinaryReader coorReader = new BinaryReader(f1))
            {
                for (int i = 0; i < NumBlock; i++)
                {
                    tempvar = 0.0;
                    tempav = 0.0;

                    string line = coorReader.ReadString();
                    string towrite1 = line;
                    string towrite2 = line;

                    for (int jj = 0; jj < Numvar; jj++)
                    {
                        if (StoreSumOfX[i, jj] > unest)
                        {
                            // E-type is the mean over simulations, and the variance is E[x²] minus
                            // the squared mean, clamped at 0. Example: averages 1 and 3 give a
                            // mean of 2, E[x²] of 5 and a variance of 1.
                            tempav = StoreSumOfX[i, jj] / Convert.ToDouble(Numsim);
                            tempvar = StoreSumOfXX[i, jj] / Convert.ToDouble(Numsim);
                            // The sum-of-squares array is reused to hold the variance before it is
                            // written.
                            StoreSumOfXX[i, jj] = System.Math.Max(0.0, (tempvar - tempav * tempav));
                        }
                        else
                        {
                            StoreSumOfXX[i, jj] = unest;
                            tempav = unest;
                        }

                        towrite1 = towrite1 + "," + Convert.ToString(StoreSumOfXX[i, jj], CultureInfo.InvariantCulture);
                        towrite2 = towrite2 + "," + Convert.ToString(tempav, CultureInfo.InvariantCulture);
                    }
                    w2.WriteLine(towrite1);
                    w1.WriteLine(towrite2);
                }

                coorReader.Close();
                w2.Close();
                w1.Close();
            }
        }

        private static void PointDigLineHelper(Point3d centroid, Size3<double> pointSize, Size3<int> nXYZ,
         int numsim)
        {
            xsiz = pointSize.InX;
            ysiz = pointSize.InY;
            zsiz = pointSize.InZ;
            // Counts below 1 are raised to 1, so the products and divisions on this grid stay
            // valid.
            nx = System.Math.Max(nXYZ.InX, 1);
            ny = System.Math.Max(nXYZ.InY, 1);
            nz = System.Math.Max(nXYZ.InZ, 1);

            nxy = nx * ny;
            nxyz = nxy * nz;

            // Complete calculation
            xmn = centroid.X;
            ymn = centroid.Y;
            zmn = centroid.Z;

            // This overwrites the Numsim set by PreCalculation with the caller's count, which the
            // dig-line routines then use.
            Numsim = numsim;
        }

        private static void BlockDigLineHelper(Point3d centroid, Size3<double> pointSize,Size3<double> blockSize,
            Size3<int> nXYZ, int numsim)

        {
            int tempInt1, tempInt2, tempInt3;

            // Point cells per block along each axis, rounded to the nearest integer
            // (Convert.ToInt32 rounds halves to even). A block size under half the point size
            // gives 0, and the division below then throws DivideByZeroException.
            tempInt1 = Convert.ToInt32(blockSize.InX / xsiz);
            tempInt2 = Convert.ToInt32(blockSize.InY / ysiz);
            tempInt3 = Convert.ToInt32(blockSize.InZ / zsiz);

            // Block counts use integer division, so leftover cells at the grid edge are dropped;
            // each count is at least 1.
            nxo = System.Math.Max((nx / tempInt1), 1);
            nyo = System.Math.Max((ny / tempInt2), 1);
            nzo = System.Math.Max((nz / tempInt3), 1);
            xsizo = blockSize.InX;
            ysizo = blockSize.InY;
            zsizo = blockSize.InZ;

            // Complete calculation
            xmno = xmn + ((Convert.ToDouble(tempInt1) / 2.0) - 0.5) * xsiz;
            // Same offset as for x. Example: with xmn 5, xsiz 10 and a block size of 40, there are
            // 4 cells per block and xmno = 5 + 1.5 * 10 = 20, the centre of the first four cells.
            ymno = ymn + ((Convert.ToDouble(tempInt2) / 2.0) - 0.5) * ysiz;
            zmno = zmn + ((Convert.ToDouble(tempInt3) / 2.0) - 0.5) * zsiz;
            nxyo = nxo * nyo;
            nxyzo = nxyo * nzo;
        }

        private static void BlockDigLine(int assayIndex, String strReblockName,
            double FirstBenchRL, double Cutoff, double RiskAversionFactor, double ResourcePreservationFactor)
        {
            // Complete initialisation
            String optimumFilename = "BlockOptimumDigLineVariable_" + Convert.ToString(assayIndex) + ".csv";
            String dirOptimumFilename = Path.Combine(basePath + SgsStorageFoder.ReblockFolderPath, optimumFilename);

            // Declared temp variables
            int k, ipar, layer, iy, ix;
            double xx, yy, zz, es, av, varx, ke;
            int[] order, sortedijk;

            // Complete initialisation
            string[] DOMAIN;
            // Blocks come back sorted by grid index, and order[k] maps each sorted block to its
            // line in the reblock files.
            GetSortedBlockIJKandDomainDigLine(strReblockName, out sortedijk, out order, out DOMAIN);
            int NumBlock = order.Length;

            // Calculate number of layers.
            if (FirstBenchRL >= DBL_MAX)
            {
                // Without a bench level, every block is kept.
                ipar = NumBlock;
            }
            else
            {
                // iz is the number of layers to keep, rounded and at least 1, and zz is the top of
                // layer iz - 1. Example: zmno 102.5, zsizo 5 and FirstBenchRL 115 give 2.5, which
                // rounds to 2, so zz = 110 and the layers centred at 102.5 and 107.5 are kept.
                int iz = System.Math.Max(1, Convert.ToInt32((FirstBenchRL - zmno) / zsizo));
                zz = zmno - 0.5 * zsizo + ((double)(iz)) * zsizo;
                // The count uses the reblock helper's grid while zz uses the values from
                // BlockDigLineHelper, so the two must describe the same block grid.
                ipar = GetNumLayerBlockDigLine(reblock, sortedijk, zz);
            }

            double[] meanAbove = new double[ipar];
            double[] meanAll = new double[ipar];
            double[] density = new double[ipar];
            double[] probzc = new double[ipar];

            Double[] meana, meanb, prob, relativedensity;

            ProbAboveCutoffBlockDigLine(Numsim, assayIndex, strReblockName, Cutoff,
                out meana, out meanb, out prob, out relativedensity);

            StreamWriter WriteDigLine = new StreamWriter(dirOptimumFilename);
            WriteDigLine.WriteLine("Layer,Row,Column,Xc,Yc,Zc,Dom,Mean,MeanAbove,MeanBelow,ProAbove," +
                "ThresholdProbability,RelativeDensity,Dig-Line?");

            for (k = 0; k < ipar; k++)
            {

                // Decoding uses the static block grid set by BlockDigLineHelper.
                IxyzBlock(sortedijk[k], out ix, out iy, out layer);
                XcYcZcBlock(ix, iy, layer, out xx, out yy, out zz);

                //// cut-off threshold MEAN
                meanAll[k] = meana[order[k]];
                // meanAll takes the mean of draws at or above the cut-off and meanAbove the mean
                // of draws below it. The probability and the density (the first simulation's
                // proportion) use the same order mapping.
                probzc[k] = prob[order[k]];
                meanAbove[k] = meanb[order[k]];
                density[k] = relativedensity[order[k]];

                // av recombines the two class means into the overall mean. For example, p 0.5, a
                // mean above of 2 and a mean below of 0.5 give 1.25.
                av = meanAll[k] * probzc[k] + meanAbove[k] * (1.0 - probzc[k]);

                es = RiskAversionFactor * (Cutoff - meanAbove[k]);
                varx = ((meanAll[k] * (1.0 + ResourcePreservationFactor)) - (meanAbove[k] * RiskAversionFactor) - (Cutoff * (1.0 - RiskAversionFactor + ResourcePreservationFactor)));
                // Threshold probability example: RiskAversionFactor 1, ResourcePreservationFactor
                // 0, cut-off 1, mean above 2 and mean below 0.5 give es = 0.5, varx = 1.5 and ke ≈
                // 0.333. When varx is not positive, ke is 1 and no probability can exceed it.
                ke = varx > 0.0 ? es / varx : 1.0;

                // Yes => add the block to the dig-line
                int IsDigLine = probzc[k] > ke ? 1 : 0;
                // Grid positions are written 1-based as layer, row and column, and numbers use the
                // current culture.
                WriteDigLine.Write(Convert.ToString(layer + 1) + "," + Convert.ToString(iy + 1) +
                    "," + Convert.ToString(ix + 1) + "," + Convert.ToString(xx) + "," +
                    Convert.ToString(yy) + "," + Convert.ToString(zz) + "," + DOMAIN[k] + ",");
                WriteDigLine.WriteLine(Convert.ToString(av) + "," + Convert.ToString(meanAll[k]) + "," +
                    Convert.ToString(meanAbove[k]) + "," + Convert.ToString(probzc[k]) + "," +
                    Convert.ToString(ke) + "," + Convert.ToString(density[k]) + "," + IsDigLine);
            }
            
            WriteDigLine.Close();
        }


        /// <summary>
        /// Block form of ProbAboveCutoff over the reblock files named from the bare size text. It
        /// also returns each block's density and turns a block's means to -99 once any of its draws
        /// is missing.
        /// </summary>
        private static void ProbAboveCutoffBlockDigLine(int Numsim, int assayIndex, String ReblockName, double cutoff,
            out Double[] meana, out Double[] meanb, out Double[] prob, out Double[] relativeDensity)
        {
            // Complete initialisation

            String strReblockName = ReblockName;
            String ReblockPath = basePath + SgsStorageFoder.ReblockFolderPath;
            int NumBlock = GetNumBlock("Reblock_" + strReblockName);

            prob = new double[NumBlock];
            meana = new double[NumBlock];
            meanb = new double[NumBlock];
            relativeDensity = new double[NumBlock];

            // Perform checks
            for (int isim = 0; isim < Numsim; isim++)
            {
                String simfilewpath = Path.Combine(ReblockPath, "Reblock_" + strReblockName + "_s" + Convert.ToString(isim));

                if (!File.Exists(simfilewpath))
                {
                    throw new System.ArgumentException("Simulation " + simfilewpath + " does not exist!");
                }
            }

            double temp;
            string[] tmp;

            for (int isim = 0; isim < Numsim; isim++)
            {
                String simfilewpath = Path.Combine(ReblockPath, "Reblock_" + strReblockName + "_s" + Convert.ToString(isim));

                if (File.Exists(simfilewpath))
                {
                    StreamReader simReader = new StreamReader(simfilewpath);

                    for (int i = 0; i < NumBlock; i++)
                    {
                        tmp = simReader.ReadLine().Split(',');

                        Double.TryParse(tmp[assayIndex - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out temp);


                        if (isim == 0)
                        {
                            // The density is the proportion field of the first simulation's file
                            // only.
                            Double.TryParse(tmp[tmp.Length - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out relativeDensity[i]);
                        }

                        // Values at or below -98 mark the block as unestimated, whatever the
                        // other draws hold.
                        if (temp > -98.0 && meana[i] != unest)
                        {
                            if (temp >= cutoff)
                            {
                                //Count class and calculate class sums
                                prob[i] += 1.0;
                                meana[i] = meana[i] + temp;
                            }
                            else
                            {
                                //Calculate waste sums
                                meanb[i] = meanb[i] + temp;
                            }

                        }
                        else
                        {
                            meana[i] = unest;
                            meanb[i] = unest;
                        }
                    }

                    simReader.Close();
                }

            }

            // Computer class means
            for (int i = 0; i < NumBlock; i++)
            {
                // The means are worked out as in ProbAboveCutoff. A block flagged -99 in any draw
                // keeps -99 for both means, while prob still holds the draws counted before the
                // flag.
                if (prob[i] < 1.0 || meana[i] == unest)
                {
                    meana[i] = unest;
                }
                else
                {
                    meana[i] = meana[i] / prob[i];
                }

                if ((Convert.ToDouble(Numsim) - prob[i]) < 1.0 || meanb[i] == unest)
                {
                    meanb[i] = unest;
                }
                else
                {
                    meanb[i] = meanb[i] / (Convert.ToDouble(Numsim) - prob[i]);
                }

                // prob becomes the share of all Numsim draws that were at or above the cut-off.
                prob[i] = prob[i] / Convert.ToDouble(Numsim);
            }
        }

        private static void PointDigLine2(int assayIndex, double FirstBenchRL, double Cutoff,
            double RiskAversionFactor, double ResourcePreservationFactor)
        {

            String optimumFilename = "PointOptimumDigLineVariable_" + Convert.ToString(assayIndex.ToString() + ".csv");
            String dirOptimumFilename = Path.Combine(basePath + SgsStorageFoder.SimFolderPath, optimumFilename);

            // Complete initialisation
            int numsim = Numsim;
            int NumPoint = GetNumPoint();

            // Declared temp variables
            int k, ipar, layer, iy, ix;
            double xx, yy, zz, es, varx, ke;
            int[] order, sortedijk;

            // Complete initialisation
            string DOMAIN = GetDomainName();
            // Points are sorted by grid index from the per-domain IJK file, and order[k] is the
            // point's position in each simulation file.
            GetPointIJKSorted(out sortedijk, out order);

            double[] sumClass, sumWaste, prob;

            if (FirstBenchRL >= DBL_MAX)
            {
                ipar = NumPoint;
            }
            else
            {
                // Same bench rule as BlockDigLine, applied to the model's point grid.
                int iz = System.Math.Max(1, Convert.ToInt32((FirstBenchRL - model.zmn) / model.zsiz));
                zz = model.zmn - 0.5 * model.zsiz + ((double)(iz)) * model.zsiz;
                ipar = GetNumLayerPointDigLine(model, sortedijk, zz);
            }

            sumClass = new double[ipar];
            sumWaste = new double[ipar];
            prob = new double[ipar];

            for (int isim = 0; isim < numsim; isim++)
            {
                // Each simulation is read whole, but only the first ipar sorted points are
                // accumulated.
                double[] sim = BinaryGetOneSimOneAssayNoCoordinates(isim, assayIndex);

                // Complete initialisation
                for (k = 0; k < ipar; k++)
                {
                    // There is no missing-value check here: every draw goes into either the above
                    // sum or the below sum.
                    if (sim[order[k]] >= Cutoff)
                    {
                        sumClass[k] += sim[order[k]];
                        prob[k]++;
                    }
                    else
                    {
                        sumWaste[k] += sim[order[k]];
                    }
                }

            }

            StreamWriter file20 = new StreamWriter(dirOptimumFilename);
            file20.WriteLine("Layer,Row,Column,Xc,Yc,Zc,Dom,Mean,MeanAbove,MeanBelow,ProAbove," +
                "ThresholdProbability,RelativeDensity,Dig-Line?");

            for (k = 0; k < ipar; k++)
            {

                IxyzPoint(sortedijk[k], out ix, out iy, out layer);
                XcYcZcPoint(ix, iy, layer, out xx, out yy, out zz);

                // Mean of all draws, taken before the sums are turned into class means.
                double meanAll = (sumClass[k] + sumWaste[k]) / numsim;

                //// cut-off threshold MEAN
                sumClass[k] = sumClass[k] / System.Math.Max(1.0, prob[k]);
                sumWaste[k] = sumWaste[k] / System.Math.Max(1.0, numsim - prob[k]);
                prob[k] = prob[k] / numsim;

                // Same threshold formula as BlockDigLine, with sumClass as the mean above the
                // cut-off and sumWaste as the mean below it.
                es = RiskAversionFactor * (Cutoff - sumWaste[k]);
                varx = ((sumClass[k] * (1.0 + ResourcePreservationFactor)) - (sumWaste[k] * RiskAversionFactor) - (Cutoff * (1.0 - RiskAversionFactor + ResourcePreservationFactor)));
                ke = varx > 0.0 ? es / varx : 1.0;

                // Yes => add the block to the dig-line
                int IsDigLine = prob[k] > ke ? 1 : 0;
                file20.Write(Convert.ToString(layer + 1) + "," + Convert.ToString(iy + 1) +
                    "," + Convert.ToString(ix + 1) + "," + Convert.ToString(xx) + "," +
                    Convert.ToString(yy) + "," + Convert.ToString(zz) + "," + DOMAIN + ",");
                // The relative density column is always -1 for points.
                file20.WriteLine(Convert.ToString(meanAll) + "," + Convert.ToString(sumClass[k]) + "," +
                    Convert.ToString(sumWaste[k])
                + "," + Convert.ToString(prob[k]) + "," + Convert.ToString(ke) + "," + Convert.ToString(-1) + "," + IsDigLine);
            }
            file20.Close();
        }

        // --------------- BLOCK + DIG LINE -------------------------
        private static int GetNumLayerBlockDigLine(int[] sortedIjk, double zEnd)
        {
            // Same count as the overload that takes a reblock helper, but on the static block grid
            // from BlockDigLineHelper.
            int k = 0, layer;
            Boolean fillok = true;

            while ((k < sortedIjk.Length) & fillok)
            {
                fillok = false;
                layer = ((int)(sortedIjk[k] / nxyo));
                if ((zmno + (double)(layer) * zsizo) <= (zEnd + eps))
                {
                    k++;
                    fillok = true;
                }
            }
            return k;
        }

        /// <summary>
        /// Splits a block index into column, row and layer of the static block grid. Example: nxo
        /// 10, nxyo 80 and index 173 give layer 2, row 1 and column 3.
        /// </summary>
        private static void IxyzBlock(int ibloc, out int ix, out int iy, out int iz)
        {
            // --------------------------------------------------
            // RETRIEVE LOCATION (IX,IY,IZ) from ROW NUMBER IBLOC
            // --------------------------------------------------
            iz = Convert.ToInt32(ibloc / nxyo);
            iy = Convert.ToInt32((ibloc - iz * nxyo) / nxo);
            ix = ibloc - iz * nxyo - iy * nxo;
        }

        /// <summary>
        /// Block centre from grid position: the first block's centre plus the position times the
        /// block size on each axis.
        /// </summary>
        private static void XcYcZcBlock(int ix, int iy, int iz,
            out Double xc, out Double yc, out Double zc)
        {

            // =============================================
            // GSLIB - X Y Z coordinates from GRID Locations
            // =============================================

            xc = xmno + Convert.ToDouble(ix) * xsizo;
            yc = ymno + Convert.ToDouble(iy) * ysizo;
            zc = zmno + Convert.ToDouble(iz) * zsizo;
        }

        // -------------------- POINT + DIG LINE ------------
        private static void IxyzPoint(int index, out int ix, out int iy, out int iz)
        {
            // Same decoding as IxyzBlock, on the point grid set by PointDigLineHelper.
            iz = Convert.ToInt32(index / nxy);
            iy = Convert.ToInt32((index - iz * nxy) / nx);
            ix = index - iz * nxy - iy * nx;
        }

        /// <summary>
        /// Point centre from grid position on the point grid: the first cell's centre plus the
        /// position times the cell size.
        /// </summary>
        private static void XcYcZcPoint(int ix, int iy, int iz,
            out Double x, out Double y, out Double z)
        {

            // --------------------------------------------------
            // CENTRAL COORDINATES from GSLIB GRID LOCATIONS
            // --------------------------------------------------

            x = xmn + Convert.ToDouble(ix) * xsiz;
            y = ymn + Convert.ToDouble(iy) * ysiz;
            z = zmn + Convert.ToDouble(iz) * zsiz;
        }

        /// <summary>
        /// Pairs a grid index with the item's original position and domain, so grouping or sorting
        /// by index keeps a way back to the input order.
        /// </summary>
        private class GroupIJK
        {
            public int ijk;
            public int order;
            public String Domain;

            public GroupIJK(int _ijk, int _order, String _dom)
            {
                ijk = _ijk;
                order = _order;
                Domain = _dom;
            }
        }

        /// <summary>
        /// The same pairing without a domain, used when sorting point indices.
        /// </summary>
        private class TmpArray
        {
            public int ijk;
            public int order;

            public TmpArray(int _ijk, int _order)
            {
                ijk = _ijk;
                order = _order;
            }
        }

        private class TempOptimumDigLine
        {
            // Constructor
            public TempOptimumDigLine(int _i, double _x, double _y, double _z, String _dom)
            {
                Order = _i;
                Domain = _dom;
                x = _x;
                y = _y;
                z = _z;
            }

            public int Order;
            public String Domain;
            public Double x, y, z;
        }

    }
    
}
