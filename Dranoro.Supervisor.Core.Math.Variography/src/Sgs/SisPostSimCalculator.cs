/*
 * Turns stored simulation realizations into block-level and point-level summaries, on disk and in
 * memory. PreCalculation runs the main pipeline: it reads point counts, grid indices and domains,
 * maps each point to a reblock cell, groups the points by cell and gives each cell a majority
 * domain. It then writes the block count, coordinate and IJK files, averages every realization
 * into per-block files, and derives conditional variance and E-type files from those. The public
 * readers and exporters reopen these files and pair records by position with the block coordinates
 * file, so all files of one reblock size must list blocks in the same order. The dig-line path
 * takes a caller-given base path, loads point or block grid geometry into static fields, and
 * scores each cell of the top layers with a selection flag. All state lives in static fields, and
 * every method that builds paths from model.BasePath needs PreCalculation to have run first.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Dranoro.Supervisor.Core.Math.Utils;

namespace Dranoro.Supervisor.Core.Math.Variography.Sgs
{
    /// <summary>
    /// Static-only calculator. Every method reads or writes the static fields below, so one call's
    /// geometry and counts carry over to later calls until something overwrites them.
    /// </summary>
    public class SisPostSimCalculator
    {
        /// <summary>
        /// Links a grid cell index to the original read position and domain of a point or block.
        /// Grouping or sorting by index can then still recover where each record came from.
        /// </summary>
        private class GroupIJK
        {
            public int ijk;
            public int order;
            public string Domain;

            public GroupIJK(int _ijk, int _order, string _dom)
            {
                this.ijk = _ijk;
                this.order = _order;
                this.Domain = _dom;
            }
        }

        /// <summary>
        /// Pairs a grid index with its original read position. GetPointIJKSorted sorts these to get
        /// the position permutation.
        /// </summary>
        private class TmpArray
        {
            public int ijk;
            public int order;

            public TmpArray(int _ijk, int _order)
            {
                this.ijk = _ijk;
                this.order = _order;
            }
        }

        /// <summary>
        /// Holds an order number, a domain and x, y, z coordinates for one dig-line record.
        /// </summary>
        private class TempOptimumDigLine
        {
            public int Order;
            public string Domain;
            public double x;
            public double y;
            public double z;

            public TempOptimumDigLine(int _i, double _x, double _y, double _z, string _dom)
            {
                this.Order = _i;
                this.Domain = _dom;
                this.x = _x;
                this.y = _y;
                this.z = _z;
            }
        }

        /// <summary>
        /// Sentinel for an unestimated value (-99). Block statistics, accumulators and outputs
        /// store it, and several readers test against it, or against unest + 1, to leave such
        /// values out.
        /// </summary>
        private static double unest = -99.0;
        /// <summary>
        /// model is assigned only in PreCalculation. Every method that builds its paths from
        /// model.BasePath needs PreCalculation to have run first in this process, or it
        /// dereferences null.
        /// </summary>
        private static SisModelHelper model = null;
        /// <summary>
        /// reblock holds the reblock grid geometry. PreCalculation and several public methods
        /// replace it, and helpers such as CalBlockIJKo, CalBlockXcYcZco and
        /// ReblockGroupByOneSimWithVar use whichever instance was set last.
        /// </summary>
        private static SisReblockHelper reblock = null;
        #region Variables
        private static double[] average, variance, prob;
        /// <summary>
        /// Domain holds one trimmed domain name per simulated point, in PointCoordinates order.
        /// Domaino holds the majority domain of each block, in the same order as KJIo.
        /// </summary>
        private static string[] Domain, Domaino;
        //Number of total simulated point and number of total blocks 
        private static int NumPoint, NumBlock;
        //1D vector of x, y, z, average, variance, prob coordinates of node
        public double[] x, y, z, Mean, MeanAbobe, MeanBelow, ProbAbove, ThresholdProbabilities, RealtiveDensity;
        //Position I, J, K of block center
        public int[] I, J, K, DigLine;
        /// <summary>
        /// KJI changes meaning during PreCalculation. It starts as the per-point grid index from
        /// IJKAllDomain, then becomes each point's reblock cell index in CalBlockIJKo, and after
        /// CalNumPointsInBlock it lists point positions block by block. KJIo holds the distinct
        /// block indices in group order, and NumPointsInEachBlock holds the matching point counts.
        /// </summary>
        private static int[] KJIo, KJI, NumPointsInEachBlock;
        /// <summary>
        /// Name stem such as Reblock_10x10x5, built from the reblock sizes. It prefixes the
        /// per-realization files and ends the names of the block count, coordinate, IJK,
        /// conditional-variance and E-type files.
        /// </summary>
        private static string ReblockFileName;
        // Simulation number
        private static int Numsim;
        #endregion Variables

        #region DigLine Variables

        //Limit on number of cells in different directions
        private static int nx;
        private static int ny;
        private static int nz;
        /// <summary>
        /// nxy and nxyz are the layer and total cell counts of the point grid; IxyzPoint uses them
        /// to split a flat index into ix, iy, iz.
        /// </summary>
        private static int nxy;
        private static int nxyz;
        /// <summary>
        /// Fields ending in o describe the coarser reblock grid that BlockDigLineHelper derives
        /// from the point grid.
        /// </summary>
        private static int nxo;
        private static int nyo;
        private static int nzo;
        private static int nxyo;
        private static int nxyzo;


        //Origins of the grid in real units
        private static double xmn;
        private static double ymn;
        private static double zmn;

        //Origins of the grid in real units during blocking
        private static double xmno;
        /// <summary>
        /// Reblock origins are block centres. BlockDigLineHelper sets each one to the point origin
        /// plus half a block minus half a cell, and XcYcZcBlock adds ix * xsizo to it.
        /// </summary>
        private static double ymno;
        private static double zmno;

        //Size of an individual cell in real units
        private static double xsiz;
        private static double ysiz;
        private static double zsiz;

        /// <summary>
        /// Reblock cell sizes in real units, copied from the requested block size.
        /// </summary>
        private static double xsizo;
        private static double ysizo;
        private static double zsizo;

        #endregion DigLine Variables

        #region Method
        #region Psim Method
        /// <summary>
        /// Builds every reblock output for one model and block size, and the call order matters.
        /// NumPoint must be read before GetPointIJK and GetPointDomain size their arrays.
        /// CalBlockIJKo must map points to blocks before CalNumPointsInBlock groups them. The
        /// count, coordinate and IJK files are written before reblocking, and the conditional
        /// variance and E-type steps read back the per-realization files that ReblockAllSimAndStore
        /// has just written.
        /// </summary>
        public static void PreCalculation(ModelParams modelParams, SimReblockParams reBlockparm)
        {
            model = new SisModelHelper(modelParams);
            reblock = new SisReblockHelper(modelParams, reBlockparm);
            // Convert.ToString of each size builds the stem; sizes 10, 10 and 5 give
            // Reblock_10x10x5. Readers that take SimReblockParams rebuild the same text from
            // ReblockSize, so both sides have to format the sizes alike.
            ReblockFileName = "Reblock_" + Convert.ToString(reblock.xsizo) + "x" + Convert.ToString(reblock.ysizo) + "x" + Convert.ToString(reblock.zsizo);
            Numsim = model.Numsim;
            // GetNumPoint reads the first line of the Numpoint file. A non-numeric line gives 0,
            // and the later per-point loops then do nothing.
            NumPoint = GetNumPoint();
            GetPointIJK();
            GetPointDomain();

            // An empty model.BasePath falls back to SisStorageFoder.BasePath. The folder constant
            // is appended by concatenation, not Path.Combine, so any separator has to come from
            // the constants themselves.
            string path = string.IsNullOrEmpty(model.BasePath) ? SisStorageFoder.BasePath + SisStorageFoder.ReblockFolderPath : model.BasePath + SisStorageFoder.ReblockFolderPath;
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            // From here on, every step writes or reads files named with ReblockFileName, so the
            // step order below is also the file dependency order.
            CalBlockIJKo();
            CalNumPointsInBlock();
            AscciStoreNumblock();
            CalBlockXcYcZco();
            ReblockAllSimAndStore(reBlockparm);
            StoreConditionalVarianceNoCoordinates();
            StoreEtypeNoCoordinates();
        }
        /// <summary>
        /// Pairs each block's conditional variance with its coordinates and domain. The variance
        /// file holds one raw double per block and the coordinates file one length-prefixed string
        /// per block, both in block order. The loop runs until the variance file ends, so the two
        /// files must hold the same number of blocks.
        /// </summary>
        public static IEnumerable<ConditionalVarianceResult> ConditionalVariance(SimReblockParams reBlockparm)
        {
            List<ConditionalVarianceResult> cond =
                new List<ConditionalVarianceResult>();
            string strReblock = "Reblock_" + Convert.ToString(reBlockparm.ReblockSize.InX) + "x" + Convert.ToString(reBlockparm.ReblockSize.InY) + "x" + Convert.ToString(reBlockparm.ReblockSize.InZ);
            string basePath = string.IsNullOrEmpty(model.BasePath) ? SisStorageFoder.BasePath + SisStorageFoder.ReblockFolderPath : model.BasePath + SisStorageFoder.ReblockFolderPath;
            string combPath = Path.Combine(basePath, "BlockConditionalVar" + strReblock);

            double _x, _y, _z;
            string[] comArr;
            string coforPath =
                Path.Combine(string.IsNullOrEmpty(model.BasePath) ? SisStorageFoder.BasePath + SisStorageFoder.CoordinatesFolderPath : model.BasePath + SisStorageFoder.CoordinatesFolderPath,
                "BlockCoordinates" + strReblock);
            // The coordinates file is checked first, so its absence is reported even when the
            // variance file is also missing.
            if (!File.Exists(coforPath))
            {
                throw new ArgumentException("Coordinates file does not exist!");
            }

            if (File.Exists(combPath))
            {
                BinaryReader brCoor = new BinaryReader(File.Open(coforPath, FileMode.Open));
                using (BinaryReader bArib = new BinaryReader(File.Open(combPath, FileMode.Open)))
                {
                    while (bArib.BaseStream.Position != bArib.BaseStream.Length)
                    {
                        comArr = brCoor.ReadString().Split(',');
                        // Coordinates are parsed with the invariant culture, matching how
                        // CalBlockXcYcZco writes them. A field that fails to parse leaves 0.
                        Double.TryParse(comArr[0], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out _x);
                        Double.TryParse(comArr[1], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out _y);
                        Double.TryParse(comArr[2], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out _z);
                        // Field 3 of the coordinate record is the block's majority domain; it is
                        // trimmed before use.
                        cond.Add(new ConditionalVarianceResult(_x, _y, _z, comArr[3].Trim(), bArib.ReadDouble()));
                    }
                    bArib.Close();
                    brCoor.Close();
                }
            }
            else { throw new ArgumentException(combPath + " file does not exist!"); }
            return cond;
        }
        /// <summary>
        /// Does the same pairing as ConditionalVariance, but over the BlockEtype file, which holds
        /// each block's mean average across realizations.
        /// </summary>
        public static IEnumerable<EtypeResult> Etype(SimReblockParams reBlockparm)
        {
            string strReblock = "Reblock_" + Convert.ToString(reBlockparm.ReblockSize.InX) + "x" + Convert.ToString(reBlockparm.ReblockSize.InY) + "x" + Convert.ToString(reBlockparm.ReblockSize.InZ);
            List<EtypeResult> perc =
                new List<EtypeResult>();
            string basePath = string.IsNullOrEmpty(model.BasePath) ? SisStorageFoder.BasePath + SisStorageFoder.ReblockFolderPath : model.BasePath + SisStorageFoder.ReblockFolderPath;
            string combPath = Path.Combine(basePath, "BlockEtype" + strReblock);
            double _x, _y, _z;
            string[] comArr;
            string coforPath =
                Path.Combine(string.IsNullOrEmpty(model.BasePath) ? SisStorageFoder.BasePath + SisStorageFoder.CoordinatesFolderPath : model.BasePath + SisStorageFoder.CoordinatesFolderPath,
                "BlockCoordinates" + strReblock);
            if (!File.Exists(coforPath))
            {
                throw new ArgumentException("Coordinates file does not exist!");
            }
            if (File.Exists(combPath))
            {
                BinaryReader brCoor = new BinaryReader(File.Open(coforPath, FileMode.Open));
                using (BinaryReader bArib = new BinaryReader(File.Open(combPath, FileMode.Open)))
                {
                    while (bArib.BaseStream.Position != bArib.BaseStream.Length)
                    {
                        comArr = brCoor.ReadString().Split(',');
                        Double.TryParse(comArr[0], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out _x);
                        Double.TryParse(comArr[1], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out _y);
                        Double.TryParse(comArr[2], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out _z);
                        perc.Add(new EtypeResult(_x, _y, _z, comArr[3].Trim(), bArib.ReadDouble()));
                    }
                    bArib.Close();
                    brCoor.Close();
                }
            }
            else { throw new ArgumentException(combPath + " file does not exist!"); }
            return perc;
        }
        /// <summary>
        /// Writes the same block E-type pairs to a CSV with the header XC,YC,ZC,Domain,Etype. The
        /// using blocks dispose all three streams, even when a read fails.
        /// </summary>
        public static void Etype(string etypeFile, SimReblockParams reBlockparm)
        {
            string strReblock = "Reblock_" + Convert.ToString(reBlockparm.ReblockSize.InX) + "x" + Convert.ToString(reBlockparm.ReblockSize.InY) + "x" + Convert.ToString(reBlockparm.ReblockSize.InZ);
            string basePath = string.IsNullOrEmpty(model.BasePath) ? SisStorageFoder.BasePath + SisStorageFoder.ReblockFolderPath : model.BasePath + SisStorageFoder.ReblockFolderPath;
            string combPath = Path.Combine(basePath, "BlockEtype" + strReblock);
            double _x, _y, _z;
            string[] comArr;
            string coforPath =
                Path.Combine(string.IsNullOrEmpty(model.BasePath) ? SisStorageFoder.BasePath + SisStorageFoder.CoordinatesFolderPath : model.BasePath + SisStorageFoder.CoordinatesFolderPath,
                "BlockCoordinates" + strReblock);
            if (!File.Exists(coforPath))
            {
                throw new ArgumentException("Coordinates file does not exist!");
            }
            if (File.Exists(combPath))
            {
                try
                {
                    using (StreamWriter swOutput = new StreamWriter(etypeFile))
                    {
                        using (BinaryReader brCoor = new BinaryReader(File.Open(coforPath, FileMode.Open)))
                        {
                            using (BinaryReader bArib = new BinaryReader(File.Open(combPath, FileMode.Open)))
                            {
                                swOutput.WriteLine("XC,YC,ZC,Domain,Etype");
                                while (bArib.BaseStream.Position != bArib.BaseStream.Length)
                                {
                                    comArr = brCoor.ReadString().Split(',');
                                    Double.TryParse(comArr[0], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out _x);
                                    Double.TryParse(comArr[1], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out _y);
                                    Double.TryParse(comArr[2], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out _z);
                                    swOutput.WriteLine(_x.ToString() + "," + _y.ToString() + "," + _z.ToString() + "," + comArr[3].Trim() + "," + bArib.ReadDouble().ToString());
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            else { throw new ArgumentException(combPath + " file does not exist!"); }
        }
        /// <summary>
        /// Get one reblock simulated data
        /// </summary>
        /// <param name="isim"></param>
        /// <returns></returns>
        public static IEnumerable<ReblockResult> GetOneReblockSim(int isim, SimReblockParams reBlockparm)
        {
            string basePath = string.IsNullOrEmpty(model.BasePath) ? SisStorageFoder.BasePath + SisStorageFoder.ReblockFolderPath : model.BasePath + SisStorageFoder.ReblockFolderPath;
            double _x, _y, _z;
            string strReblock = ReblockFileName + "_s" + Convert.ToString(isim);
            string strPath = Path.Combine(basePath, strReblock);
            string coforPath =
                Path.Combine(string.IsNullOrEmpty(model.BasePath) ? SisStorageFoder.BasePath + SisStorageFoder.CoordinatesFolderPath : model.BasePath + SisStorageFoder.CoordinatesFolderPath,
                "BlockCoordinates" + ReblockFileName);
            if (!File.Exists(coforPath))
            {
                throw new ArgumentException("Coordinates file does not exist!");
            }
            string[] comArr;
            List<ReblockResult> reblockSim =
                new List<ReblockResult>();
            double meanSim, varSim, probSim;
            if (File.Exists(strPath))
            {
                using (BinaryReader brCoor = new BinaryReader(File.Open(strPath, FileMode.Open)))
                {
                    using (BinaryReader brRblock = new BinaryReader(File.Open(coforPath, FileMode.Open)))
                    {
                        // Both readers advance exactly one record per pass, so record i of each
                        // file describes the same block.
                        while (brCoor.BaseStream.Position != brCoor.BaseStream.Length)
                        {
                            comArr = brCoor.ReadString().Split(',');
                            Double.TryParse(comArr[0], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out _x);
                            Double.TryParse(comArr[1], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out _y);
                            Double.TryParse(comArr[2], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out _z);
                            comArr = brRblock.ReadString().Split(',');
                            Double.TryParse(comArr[0], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out meanSim);
                            Double.TryParse(comArr[1], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out varSim);
                            Double.TryParse(comArr[2], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out probSim);
                            reblockSim.Add(new ReblockResult(meanSim, varSim, probSim, comArr[3].Trim(), _x, _y, _z));
                        }
                        brCoor.Close();
                        brRblock.Close();
                    }
                }
            }
            else
            {
                throw new ArgumentException("Simulation " + strPath + " does not exist!");
            }
            return reblockSim;
        }
        #endregion Psim Method
        #region DigLine Methods
        /// <summary>
        /// Entry point for dig-line scoring. It always loads the point grid first, because
        /// BlockDigLineHelper divides by the point cell sizes and uses the point counts. With
        /// bUseReblock it then derives the block grid from the size text and scores blocks;
        /// otherwise it scores points.
        /// </summary>
        public static Dictionary<string, string[]> OptimumDigLine(
            int index,
            string basePath,
            Point3d centroid,
            Size3<double> pointSize,
            Size3<int> nXYZ,
            int numsim,
            bool bUseReblock,
            string strReblockName,
            double FirstBenchRL, double Cutoff, double RiskAversionFactor, double ResourcePreservationFactor)
        {
            PointDigLineHelper(centroid, pointSize, new Size3<double>(xsiz, ysiz, zsiz), nXYZ, numsim);

            if (bUseReblock)
            {
                // Splits the name on x or X and drops empty parts, so 20x20x10 gives 20, 20 and
                // 10. The parse uses the current culture, and a failed parse leaves 0.
                string[] strSplit = strReblockName.Split(("xX").ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                double rbXsize; Double.TryParse(strSplit[0], out rbXsize);
                double rbYsize; Double.TryParse(strSplit[1], out rbYsize);
                double rbZsize; Double.TryParse(strSplit[2], out rbZsize);
                BlockDigLineHelper(centroid, pointSize, new Size3<double>(rbXsize, rbYsize, rbZsize), nXYZ, numsim);
                return BlockDigLine(index, basePath, strReblockName, FirstBenchRL, Cutoff, RiskAversionFactor, ResourcePreservationFactor);
            }
            else
                return PointDigLine(index, basePath, FirstBenchRL, Cutoff, RiskAversionFactor, ResourcePreservationFactor, numsim);
        }
        /// <summary>
        /// Writes one CSV row per block. Each row holds every realization's block average and
        /// variance, then the E-type (mean of the averages) and the fill value. All realization
        /// files are opened up front and read one record per block in turn, so each must hold at
        /// least numblock records, in the same block order as the coordinates file.
        /// </summary>
        public static void OutputAllReblockSimWithCoordinates(ModelParams modelParams, SimReblockParams reBlockparm, string AllReblockSimFileName)
        {
            string strReblock = Convert.ToString(reBlockparm.ReblockSize.InX) + "x" + Convert.ToString(reBlockparm.ReblockSize.InY) + "x" + Convert.ToString(reBlockparm.ReblockSize.InZ);
            // Replaces the shared reblock helper so that GetNumBlock reads the count for this
            // block size.
            reblock = new SisReblockHelper(modelParams, reBlockparm);
            string basePath = string.IsNullOrEmpty(model.BasePath) ? SisStorageFoder.BasePath + SisStorageFoder.ReblockFolderPath : model.BasePath + SisStorageFoder.ReblockFolderPath;
            // Numsim comes from modelParams and stays in the static field for later calls.
            Numsim = modelParams.Numsim;
            int numblock = GetNumBlock(reblock);
            string coorPath = Path.Combine(string.IsNullOrEmpty(model.BasePath) ? SisStorageFoder.BasePath + SisStorageFoder.CoordinatesFolderPath : model.BasePath + SisStorageFoder.CoordinatesFolderPath, "BlockCoordinatesReblock_" + strReblock);
            if (!File.Exists(coorPath))
            {
                throw new ArgumentException("Coordinates file does not exist!");
            }
            string[] comArr;
            // Row buffer laid out as an average and variance pair per realization, then one slot
            // for the fill. With Numsim = 2 it is [avg0, var0, avg1, var1, fill], length 5.
            double[] temArr = new double[Numsim * 2 + 1];
            BinaryReader[] brRBsim = new BinaryReader[Numsim];
            for (int i = 0; i < Numsim; i++)
            {
                string strfileName = Path.Combine(basePath, "Reblock" + "_" + strReblock + "_s" + Convert.ToString(i));
                if (File.Exists(strfileName))
                {
                    // FileShare.ReadWrite lets other readers and writers open the same realization
                    // file while all of them stay open here.
                    brRBsim[i] = new BinaryReader(File.Open(strfileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
                }
                else
                {
                    throw new ArgumentException("Simulation " + strfileName + " does not exist!");
                }

            }
            BinaryReader brCoor = new BinaryReader(File.Open(coorPath, FileMode.Open));
            StreamWriter sw = new StreamWriter(AllReblockSimFileName);
            sw.Write("XC,YC,ZC,Domain");
            for (int k = 0; k < Numsim; k++)
            {
                string headline = ",Sim" + Convert.ToString(k + 1) + ",Varsim" + Convert.ToString(k + 1);
                sw.Write(headline);
            }
            sw.WriteLine(",Etype,Fill");

            double meanETYPE = 0;
            // Rows follow block order. Each pass advances every realization reader and the
            // coordinates reader by exactly one record, which keeps them aligned.
            for (int i = 0; i < numblock; i++)
            {
                meanETYPE = 0;
                for (int k = 0; k < Numsim; k++)
                {
                    comArr = brRBsim[k].ReadString().Split(',');
                    if (k == Numsim - 1)
                    {
                        // The fill column is field 2 of the last realization's record only; field
                        // 2 of the earlier realizations is not kept.
                        Double.TryParse(comArr[2], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out temArr[2 * Numsim]);
                    }
                    Double.TryParse(comArr[0], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out temArr[2 * k]);
                    meanETYPE = meanETYPE + temArr[2 * k];
                    Double.TryParse(comArr[1], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out temArr[2 * k + 1]);
                }
                sw.Write(brCoor.ReadString());
                for (int k = 0; k < 2 * Numsim; k++)
                {
                    sw.Write("," + temArr[k].ToString());
                }
                // E-type is the sum of the averages divided by Numsim, with Max(1, …) guarding
                // Numsim = 0. For example, averages 1.0 and 3.0 give 2.0.
                sw.WriteLine("," + (meanETYPE / System.Math.Max(1, Numsim)).ToString() + "," + temArr[2 * Numsim].ToString());
            }
            for (int i = 0; i < Numsim; i++)
            {
                brRBsim[i].Close();
            }
            brCoor.Close();
            sw.Close();
        }
        /// <summary>
        /// Copies one realization's reblock records to a CSV, putting each block's coordinate
        /// record in front. Each line is the coordinate string, a comma, and the stored
        /// avg,var,prob string unchanged. The header calls the third stored field Fill.
        /// </summary>
        public static void OutputOneReblockWithCoor(int isim, SimReblockParams reBlockparm, string assayName, string outputfile)
        {
            string basePath = string.IsNullOrEmpty(model.BasePath) ? SisStorageFoder.BasePath + SisStorageFoder.ReblockFolderPath : model.BasePath + SisStorageFoder.ReblockFolderPath;
            string strReblock = Convert.ToString(reBlockparm.ReblockSize.InX) + "x" + Convert.ToString(reBlockparm.ReblockSize.InY) + "x" + Convert.ToString(reBlockparm.ReblockSize.InZ);
            string strReblockIsim = "Reblock" + "_" + strReblock + "_s" + Convert.ToString(isim);
            string combPath = Path.Combine(basePath, strReblockIsim);
            string coorPath = Path.Combine(string.IsNullOrEmpty(model.BasePath) ? SisStorageFoder.BasePath + SisStorageFoder.CoordinatesFolderPath : model.BasePath + SisStorageFoder.CoordinatesFolderPath, "BlockCoordinatesReblock_" + strReblock);
            if (!File.Exists(coorPath))
            {
                throw new ArgumentException("Coordinates file does not exist!");
            }
            if (File.Exists(combPath))
            {
                BinaryReader brCoor = new BinaryReader(File.Open(coorPath, FileMode.Open));
                StreamWriter sw = new StreamWriter(outputfile);
                sw.WriteLine("XC,YC,ZC,Domain," + assayName + ",Variance,Fill");
                using (BinaryReader brComb = new BinaryReader(File.Open(combPath, FileMode.Open)))
                {
                    while (brComb.BaseStream.Position != brComb.BaseStream.Length)
                    {
                        sw.WriteLine(brCoor.ReadString() + "," + brComb.ReadString());
                    }
                    brComb.Close();
                    brCoor.Close();
                    sw.Close();
                }
            }
            else { throw new ArgumentException("Reblock file " + combPath + " does not exist!"); }
        }
        /// <summary>
        /// Makes the same copy as OutputOneReblockWithCoor, but with a nine-column header for the
        /// five-field records that BinaryStoreReblock2 writes (average, variance, prob, mean above
        /// and probability above cutoff). The data lines are whatever the realization file holds.
        /// </summary>
        public static void OutputOneReblockWithCoor2(int isim, SimReblockParams reBlockparm, string assayName, string outputfile)
        {
            string basePath = string.IsNullOrEmpty(model.BasePath) ? SisStorageFoder.BasePath + SisStorageFoder.ReblockFolderPath : model.BasePath + SisStorageFoder.ReblockFolderPath;
            string strReblock = Convert.ToString(reBlockparm.ReblockSize.InX) + "x" + Convert.ToString(reBlockparm.ReblockSize.InY) + "x" + Convert.ToString(reBlockparm.ReblockSize.InZ);
            string strReblockIsim = "Reblock_" + strReblock + "_s" + Convert.ToString(isim);
            string combPath = Path.Combine(basePath, strReblockIsim);
            string coorPath = Path.Combine(string.IsNullOrEmpty(model.BasePath) ? SisStorageFoder.BasePath + SisStorageFoder.CoordinatesFolderPath :
               model.BasePath + SisStorageFoder.CoordinatesFolderPath,
                "BlockCoordinatesReblock_" + strReblock);

            if (!File.Exists(coorPath))
            {
                throw new ArgumentException("Coordinates file does not exist!");
            }
            if (File.Exists(combPath))
            {
                BinaryReader brCoor = new BinaryReader(File.Open(coorPath, FileMode.Open));
                StreamWriter sw = new StreamWriter(outputfile);
                sw.WriteLine("XC,YC,ZC,Domain," + assayName + ",Variance,Prob,MeanAboveCutoff,ProbAboveCutoff");
                using (BinaryReader brComb = new BinaryReader(File.Open(combPath, FileMode.Open)))
                {
                    while (brComb.BaseStream.Position != brComb.BaseStream.Length)
                    {
                        sw.WriteLine(brCoor.ReadString() + "," + brComb.ReadString());
                    }
                    brComb.Close();
                    brCoor.Close();
                    sw.Close();
                }
            }
            else { throw new ArgumentException("Simulation " + combPath + " does not exist!"); }
        }
        /// <summary>
        /// For every block, counts how many realizations reach the cutoff and averages the values
        /// above and below it. Example: Numsim = 4, block values 1.2, 0.4, 2.0 and 0.8, cutoff 1.0.
        /// Two values are above, so prob = 0.5, meanAbove = 3.2 / 2 = 1.6 and meanBelow = 1.2 / 2 =
        /// 0.6. Here -99 values are compared like any other value.
        /// </summary>
        public static IEnumerable<ProbAboveCutoffResult> ProbAboveCutoff(ModelParams modelParams, SimReblockParams reBlockparm, double cutoff)
        {
            string strReblock = Convert.ToString(reBlockparm.ReblockSize.InX) + "x" + Convert.ToString(reBlockparm.ReblockSize.InY) + "x" + Convert.ToString(reBlockparm.ReblockSize.InZ);
            string basePath = string.IsNullOrEmpty(model.BasePath) ? SisStorageFoder.BasePath + SisStorageFoder.ReblockFolderPath : model.BasePath + SisStorageFoder.ReblockFolderPath;
            string coorPath = Path.Combine(string.IsNullOrEmpty(model.BasePath) ? SisStorageFoder.BasePath + SisStorageFoder.CoordinatesFolderPath : model.BasePath + SisStorageFoder.CoordinatesFolderPath,
                "BlockCoordinatesReblock_" + strReblock);
            // Reloads Numsim and reblock from the arguments, so the block count comes from this
            // block size's Numblock file rather than from an earlier PreCalculation.
            Numsim = modelParams.Numsim;
            reblock = new SisReblockHelper(modelParams, reBlockparm);
            int numblock = GetNumBlock(reblock);
            if (!File.Exists(coorPath))
            {
                throw new ArgumentException("Coordinates file does not exist!");
            }

            double[] prob = new double[numblock];
            double[] meanAbove = new double[numblock];
            double[] meanBelow = new double[numblock];
            double tmp;
            string strfileName;

            // Streams one realization file at a time; only the per-block counters and sums stay in
            // memory.
            for (int i = 0; i < Numsim; i++)
            {
                var strBlockIsim = "Reblock" + "_" + strReblock + "_s" + Convert.ToString(i);
                strfileName = Path.Combine(basePath, strBlockIsim);
                if (File.Exists(strfileName))
                {
                    using (BinaryReader brPsim = new BinaryReader(File.Open(strfileName, FileMode.Open)))
                    {
                        for (int k = 0; k < numblock; k++)
                        {
                            Double.TryParse(brPsim.ReadString().Split(',')[0], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out tmp);
                            // The test is >=, so a value equal to the cutoff counts as above.
                            if (tmp >= cutoff)
                            {
                                prob[k] += 1;
                                meanAbove[k] += tmp;
                            }
                            else
                            {
                                meanBelow[k] += tmp;
                            }
                        }
                        brPsim.Close();
                    }
                }
                else
                {
                    throw new ArgumentException("Simulation " + strfileName + " does not exist!");
                }
            }
            var PABList =
                new List<ProbAboveCutoffResult>();
            BinaryReader brCoor = new BinaryReader(File.Open(coorPath, FileMode.Open));
            double x, y, z;
            string[] comArr;
            for (int i = 0; i < numblock; i++)
            {
                comArr = brCoor.ReadString().Split(',');
                Double.TryParse(comArr[0], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out x);
                Double.TryParse(comArr[1], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out y);
                Double.TryParse(comArr[2], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out z);

                // With no realization above the cutoff there is no mean to take, so -99 is stored.
                // Likewise meanBelow gets -99 when every realization was above.
                if (prob[i] < 1)
                {
                    meanAbove[i] = -99;
                }
                else
                {
                    meanAbove[i] = meanAbove[i] / prob[i];
                }
                if ((Convert.ToDouble(Numsim) - prob[i]) < 1)
                {
                    meanBelow[i] = -99;
                }
                else
                {
                    meanBelow[i] = meanBelow[i] / (Convert.ToDouble(Numsim) - prob[i]);
                }
                // prob becomes a fraction of Numsim only after both means have used the raw count.
                prob[i] = prob[i] / Convert.ToDouble(Numsim);
                PABList.Add(new ProbAboveCutoffResult(x, y, z, comArr[3].Trim(), prob[i], meanAbove[i], meanBelow[i]));
            }
            brCoor.Close();
            prob = null;
            meanAbove = null;
            meanBelow = null;
            return PABList;
        }
        #endregion DigLine Methods
        /// <summary>
        /// For every block, returns the lower and upper bounds of the central interval that holds
        /// prob percent of the realizations. Each bound is read from the sorted block values by
        /// linear interpolation between plotting positions. A prob outside 0 to 100 becomes 95.
        /// </summary>
        public static IEnumerable<ZIntervalResult> SymmetricalInterval(ModelParams modelParams, SimReblockParams reBlockparm, double prob)
        {
            string strReblock = Convert.ToString(reBlockparm.ReblockSize.InX) + "x" + Convert.ToString(reBlockparm.ReblockSize.InY) + "x" + Convert.ToString(reBlockparm.ReblockSize.InZ);
            string basePath = string.IsNullOrEmpty(model.BasePath) ? SisStorageFoder.BasePath + SisStorageFoder.ReblockFolderPath : model.BasePath + SisStorageFoder.ReblockFolderPath;
            string coorPath =
                Path.Combine(string.IsNullOrEmpty(model.BasePath) ? SisStorageFoder.BasePath + SisStorageFoder.CoordinatesFolderPath : model.BasePath + SisStorageFoder.CoordinatesFolderPath,
                "BlockCoordinatesReblock_" + strReblock);
            reblock = new SisReblockHelper(modelParams, reBlockparm);
            int numblock = GetNumBlock(reblock);
            if (!File.Exists(coorPath))
            {
                throw new ArgumentException("Coordinates file does not exist!");
            }
            int nreals = modelParams.Numsim;
            if (prob > 100 || prob < 0)
            {
                prob = 95;
            }
            //probabilities to extract:
            double p = prob / 100;


            double p11 = 0, p12 = 0, p21 = 0, p22 = 0;
            int k1 = 0, k2 = 0;

            // Plotting positions sit in the middle of equal-probability bins. With 4 realizations,
            // pinc = 0.25 and pp = 0.125, 0.375, 0.625, 0.875.
            float[] pp = new float[nreals];
            float pinc = 1.0f / nreals;
            pp[0] = 0.5f * pinc;
            for (int i = 1; i < nreals; i++)
            {
                pp[i] = pp[i - 1] + pinc;
            }

            // Lower tail bound; prob = 50 gives pLow = 0.25. SgsSub.Locate supplies the lower
            // bracketing index k1, and p11 is the fractional distance toward pp[k1 + 1]. With 4
            // realizations and k1 = 0, p11 = (0.25 − 0.125) / 0.25 = 0.5.
            double pLow = (1 - p) / 2;
            if (pLow < pp[0])
            {
                pLow = pp[0];
            }
            else
            {
                k1 = SgsSub.Locate(pp, pLow);
                p11 = (pLow - pp[k1]) / (pp[k1 + 1] - pp[k1]);
                p12 = 1 - p11;
            }

            // This is the upper tail bound. For example, p = 0.6 gives 0.8. At or above the last
            // plotting position, the largest realization is used.
            double pHigh = (1 + p) / 2;
            if (pHigh >= pp[nreals - 1])
            {
                k2 = nreals - 1;
            }
            else
            {
                k2 = SgsSub.Locate(pp, pHigh);
                p21 = (pHigh - pp[k2]) / (pp[k2 + 1] - pp[k2]);
                p22 = 1 - p21;
            }
            // Loads all block values for all realizations into memory first (numblock × nreals
            // doubles), because each block's values must be sorted across realizations.
            double[,] sim = new double[numblock, nreals];
            for (int i = 0; i < nreals; i++)
            {
                var strReblockIsim = "Reblock_" + strReblock + "_s" + Convert.ToString(i);
                string strfileName = Path.Combine(basePath, strReblockIsim);
                if (File.Exists(strfileName))
                {
                    double tmp;
                    using (BinaryReader brReblock = new BinaryReader(File.Open(strfileName, FileMode.Open)))
                    {
                        for (int j = 0; j < numblock; j++)
                        {
                            // Only field 0, the block average, is used.
                            Double.TryParse(brReblock.ReadString().Split(',')[0], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out tmp);
                            sim[j, i] = tmp;
                        }
                    }
                }
                else
                {
                    throw new ArgumentException("Simulation " + strfileName + " does not exist!");
                }
            }
            var PABList =
                new List<ZIntervalResult>();
            BinaryReader brCoor = new BinaryReader(File.Open(coorPath, FileMode.Open));
            double x, y, z;

            double[] tmpArr = new double[nreals];

            string[] comArr;
            for (int i = 0; i < numblock; i++)
            {
                comArr = brCoor.ReadString().Split(',');
                Double.TryParse(comArr[0], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out x);
                Double.TryParse(comArr[1], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out y);
                Double.TryParse(comArr[2], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out z);
                for (int j = 0; j < nreals; j++)
                {
                    tmpArr[j] = sim[i, j];
                }
                // tmpArr is reused for every block. Sorting it in place puts this block's
                // realizations in ascending order, so index k matches plotting position pp[k].
                Array.Sort(tmpArr);
                double v1, v2;
                // pLow is raised to the first plotting position when it lies below it. In that
                // case the smallest realization is used directly.
                if (pLow <= pp[0])
                {
                    v1 = tmpArr[k1];
                }
                else
                {
                    // p12 and p11 weight the two neighbours; with p11 = 0.5 the bound is the
                    // midpoint of the two sorted values.
                    v1 = p12 * tmpArr[k1] + p11 * tmpArr[k1 + 1];
                }

                if (k2 == nreals - 1)
                {
                    v2 = tmpArr[k2];
                }
                else
                {
                    v2 = p22 * tmpArr[k2] + p21 * tmpArr[k2 + 1];
                }
                // The domain field goes in untrimmed here, while ConditionalVariance and
                // ProbAboveCutoff trim it.
                PABList.Add(new ZIntervalResult(x, y, z, comArr[3], v1, v2));
            }
            brCoor.Close();
            return PABList;
        }
        /// <summary>
        /// For every block, returns the value at the requested percentile of the sorted
        /// realizations. It uses the same plotting positions and interpolation as
        /// SymmetricalInterval, and a prob outside 0 to 100 becomes 50.
        /// </summary>
        public static IEnumerable<ZPercentileResult> ZPercentile(ModelParams modelParams, SimReblockParams reBlockparm, double prob)
        {
            string strReblock = Convert.ToString(reBlockparm.ReblockSize.InX) + "x" + Convert.ToString(reBlockparm.ReblockSize.InY) + "x" + Convert.ToString(reBlockparm.ReblockSize.InZ);
            int nreals = modelParams.Numsim;
            string basePath = string.IsNullOrEmpty(model.BasePath) ? SisStorageFoder.BasePath + SisStorageFoder.ReblockFolderPath : model.BasePath + SisStorageFoder.ReblockFolderPath;
            string coorPath =
                Path.Combine(string.IsNullOrEmpty(model.BasePath) ? SisStorageFoder.BasePath + SisStorageFoder.CoordinatesFolderPath : model.BasePath + SisStorageFoder.CoordinatesFolderPath,
                "BlockCoordinatesReblock_" + strReblock);
            reblock = new SisReblockHelper(modelParams, reBlockparm);
            int numblock = GetNumBlock(reblock);
            if (!File.Exists(coorPath))
            {
                throw new ArgumentException("Coordinates file does not exist!");
            }
            double[,] sim = new double[numblock, nreals];
            for (int i = 0; i < nreals; i++)
            {
                var strReblockIsim = "Reblock_" + strReblock + "_s" + Convert.ToString(i);
                string strfileName = Path.Combine(basePath, strReblockIsim);
                if (File.Exists(strfileName))
                {
                    double tmp;
                    using (BinaryReader brReblock = new BinaryReader(File.Open(strfileName, FileMode.Open)))
                    {
                        for (int j = 0; j < numblock; j++)
                        {
                            Double.TryParse(brReblock.ReadString().Split(',')[0], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out tmp);
                            sim[j, i] = tmp;
                        }
                    }
                }
                else
                {
                    throw new ArgumentException("Simulation " + strfileName + " does not exist!");
                }
            }
            //probabilities to extract:
            if (prob > 100 || prob < 0)
            {
                prob = 50;
            }
            // Example: prob = 50 gives pp = 0.5. With 4 realizations, if Locate returns 1, then p1
            // = (0.5 − 0.375) / 0.25 = 0.5, and the value is the mean of the second and third
            // sorted values.
            double pp = prob / 100;
            float[] p = new float[nreals];
            double p1, p2;
            p1 = 0.0;
            p2 = 0.0;
            int k = 0;
            float pinc = 1.0f / nreals;
            p[0] = 0.5f * pinc;
            for (int i = 1; i < nreals; i++)
            {
                p[i] = p[i - 1] + pinc;
            }
            // Requests below the first plotting position are clamped to it. Requests at or above
            // the last one take the largest realization (k = nreals − 1).
            if (pp < p[0]) { pp = p[0]; }
            if (pp >= p[nreals - 1]) { k = nreals - 1; }
            if (pp < p[nreals - 1])
            {
                k = SgsSub.Locate(p, pp);
                p1 = (pp - p[k]) / (p[k + 1] - p[k]);
                p2 = 1.0 - p1;
            }
            var PCList =
                new List<ZPercentileResult>();
            double val;
            double[] tmpArr = new double[nreals];
            BinaryReader brCoor = new BinaryReader(File.Open(coorPath, FileMode.Open));
            double x, y, z;
            for (int i = 0; i < numblock; i++)
            {
                string[] comArr = brCoor.ReadString().Split(',');
                Double.TryParse(comArr[0], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out x);
                Double.TryParse(comArr[1], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out y);
                Double.TryParse(comArr[2], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out z);

                for (int j = 0; j < nreals; j++)
                {
                    tmpArr[j] = sim[i, j];
                }
                Array.Sort(tmpArr);
                // At the end of the sorted array, no neighbour is interpolated and the value at k
                // is used.
                if (k < nreals - 1)
                {
                    val = p2 * tmpArr[k] + p1 * tmpArr[k + 1];
                }
                else
                {
                    val = tmpArr[k];
                }
                PCList.Add(new ZPercentileResult(x, y, z, comArr[3], val));
            }
            sim = null;
            brCoor.Close();
            return PCList;
        }

        #endregion Method

        #region Private Methods
        #region POSTSIM
        /// <summary>
        /// Writes NumBlock as a single text line to Numblock plus the stem, for example
        /// NumblockReblock_10x10x5, which GetNumBlock and GetNumBlockDigLine read back. It must run
        /// after CalNumPointsInBlock has set NumBlock.
        /// </summary>
        private static void AscciStoreNumblock()
        {
            var suff = ReblockFileName;
            string basePath = string.IsNullOrEmpty(model.BasePath) ? SisStorageFoder.BasePath + SisStorageFoder.CoordinatesFolderPath : model.BasePath + SisStorageFoder.CoordinatesFolderPath;
            string fileName = "Numblock" + suff;
            StreamWriter sw = new StreamWriter(Path.Combine(basePath, fileName));
            sw.WriteLine(NumBlock);
            sw.Close();

        }
        /// <summary>
        /// Get one point-based sequential Gaussian Simulated data in binary data and obmit coordinates
        /// </summary>
        /// <param name="isim"></param>
        /// <returns></returns>
        private static double[] BinaryGetOneSimNoCoordinates(int isim)
        {
            string basePath = string.IsNullOrEmpty(model.BasePath) ? SisStorageFoder.BasePath + SisStorageFoder.SimFolderPath : model.BasePath + SisStorageFoder.SimFolderPath;
            var simVal =
                new List<double>();
            string fileName = "s" + Convert.ToString(isim);
            string strPath = Path.Combine(basePath, fileName);
            if (File.Exists(strPath))
            {
                using (BinaryReader brPsim = new BinaryReader(File.Open(strPath, FileMode.Open)))
                {
                    while (brPsim.BaseStream.Position != brPsim.BaseStream.Length)
                    {
                        simVal.Add(brPsim.ReadDouble());
                    }
                    brPsim.Close();
                }
            }
            else
            {
                throw new ArgumentException("Simulation " + strPath + " does not exist!");
            }
            return simVal.ToArray();
        }
        /// <summary>
        /// Get one point-based sequential Gaussian Simulated data in binary data and obmit coordinates
        /// </summary>
        /// <param name="basePath"></param>
        /// <param name="isim"></param>
        /// <returns></returns>
        private static double[] BinaryGetOneSimNoCoordinates(string basePath, int isim)
        {
            string path = basePath + SisStorageFoder.SimFolderPath;
            var simVal =
                new List<double>();
            string fileName = "s" + Convert.ToString(isim);
            string strPath = Path.Combine(path, fileName);
            if (File.Exists(strPath))
            {
                using (BinaryReader brPsim = new BinaryReader(File.Open(strPath, FileMode.Open)))
                {
                    while (brPsim.BaseStream.Position != brPsim.BaseStream.Length)
                    {
                        simVal.Add(brPsim.ReadDouble());
                    }
                    brPsim.Close();
                }
            }
            else
            {
                throw new ArgumentException("Simulation " + strPath + " does not exist!");
            }
            return simVal.ToArray();
        }

        /// <summary>
        /// Get one reblocked data no save coordinates
        /// </summary>
        /// <param name="isim"></param>
        /// <param name="reBlock"></param>
        /// <returns></returns>
        private static double[] BinaryGetOneReblockNoCoordinates(int isim, SisReblockHelper reBlock)
        {
            string strReblock = Convert.ToString(reBlock.xsizo + "x" + Convert.ToString(reBlock.ysizo) + "x" + Convert.ToString(reBlock.zsizo));
            string basePath = string.IsNullOrEmpty(model.BasePath) ? SisStorageFoder.BasePath + SisStorageFoder.ReblockFolderPath : model.BasePath + SisStorageFoder.ReblockFolderPath;
            var simVal = new List<double>();
            string fileName = "Reblock_" + strReblock + "_s" + Convert.ToString(isim);
            string strPath = Path.Combine(basePath, fileName);
            if (File.Exists(strPath))
            {
                double temp;
                using (BinaryReader brCoor = new BinaryReader(File.Open(strPath, FileMode.Open)))
                {
                    while (brCoor.BaseStream.Position != brCoor.BaseStream.Length)
                    {
                        Double.TryParse(brCoor.ReadString().Split(',')[0], out temp);
                        simVal.Add(temp);
                    }
                    brCoor.Close();
                }
            }
            else
            {
                throw new ArgumentException("Simulation " + strPath + " does not exist!");
            }
            return simVal.ToArray();
        }
        /// <summary>
        /// Like BinaryGetOneReblockNoCoordinates, but returns field 2, the per-block ratio that
        /// ReblockGroupByOneSimWithVar stores as prob.
        /// </summary>
        private static double[] BinaryGetReblockProportion(int isim, SisReblockHelper reBlock)
        {
            string strReblock = Convert.ToString(reBlock.xsizo + "x" + Convert.ToString(reBlock.ysizo) + "x" + Convert.ToString(reBlock.zsizo));
            string basePath = string.IsNullOrEmpty(model.BasePath) ? SisStorageFoder.BasePath + SisStorageFoder.ReblockFolderPath : model.BasePath + SisStorageFoder.ReblockFolderPath;
            var simVal = new List<double>();
            string fileName = "Reblock_" + strReblock + "_s" + Convert.ToString(isim);
            string strPath = Path.Combine(basePath, fileName);

            if (File.Exists(strPath))
            {
                double temp;
                using (BinaryReader brCoor = new BinaryReader(File.Open(strPath, FileMode.Open)))
                {
                    while (brCoor.BaseStream.Position != brCoor.BaseStream.Length)
                    {
                        Double.TryParse(brCoor.ReadString().Split(',')[2], out temp);
                        simVal.Add(temp);
                    }
                    brCoor.Close();
                }
            }
            else
            {
                throw new ArgumentException("Simulation " + strPath + " does not exist!");
            }
            return simVal.ToArray();
        }
        /// <summary>
        /// Writes one length-prefixed avg,var,prob string per block, formatted with the invariant
        /// culture so that readers parsing with the invariant culture get the same numbers back.
        /// FileMode.Create overwrites any earlier file for this realization and size.
        /// </summary>
        private static void BinaryStoreReblock(int isim, SimReblockParams reBlockparm, double[] average, double[] variance, double[] prob)
        {
            string strReblock = Convert.ToString(reBlockparm.ReblockSize.InX) + "x" + Convert.ToString(reBlockparm.ReblockSize.InY) + "x" + Convert.ToString(reBlockparm.ReblockSize.InZ);
            string basePath = string.IsNullOrEmpty(model.BasePath) ? SisStorageFoder.BasePath + SisStorageFoder.ReblockFolderPath : model.BasePath + SisStorageFoder.ReblockFolderPath;
            if (!Directory.Exists(basePath))
            {
                Directory.CreateDirectory(basePath);
            }
            string fileName = "Reblock_" + strReblock + "_s" + Convert.ToString(isim);
            string outputfile = Path.Combine(basePath, fileName);
            int maxblocks = average.Length;
            using (BinaryWriter bw = new BinaryWriter(File.Open(outputfile, FileMode.Create)))
            {
                for (int i = 0; i < maxblocks; i++)
                {
                    bw.Write(average[i].ToString(CultureInfo.InvariantCulture) + "," + variance[i].ToString(CultureInfo.InvariantCulture) + "," + prob[i].ToString(CultureInfo.InvariantCulture));
                }
                bw.Close();
            }

        }
        /// <summary>
        /// Five-field version used by ReblockAllSimAndStore2: average, variance, prob, mean above
        /// and probability above cutoff, formatted with the current culture's ToString.
        /// </summary>
        private static void BinaryStoreReblock2(int isim, SimReblockParams reBlockparm, double[] average, double[] variance, double[] prob, double[] meanAbove, double[] probAbove)
        {
            string strReblock = Convert.ToString(reBlockparm.ReblockSize.InX) + "x" + Convert.ToString(reBlockparm.ReblockSize.InY) + "x" + Convert.ToString(reBlockparm.ReblockSize.InZ);
            string basePath = string.IsNullOrEmpty(model.BasePath) ? SisStorageFoder.BasePath + SisStorageFoder.ReblockFolderPath : model.BasePath + SisStorageFoder.ReblockFolderPath;
            if (!Directory.Exists(basePath))
            {
                Directory.CreateDirectory(basePath);
            }
            string fileName = "Reblock_" + strReblock + "_s" + Convert.ToString(isim);
            string outputfile = Path.Combine(basePath, fileName);
            int maxblocks = average.Length;
            using (BinaryWriter bw = new BinaryWriter(File.Open(outputfile, FileMode.Create)))
            {
                for (int i = 0; i < maxblocks; i++)
                {
                    bw.Write(average[i].ToString() + "," + variance[i].ToString() + "," + prob[i].ToString() + "," + meanAbove[i].ToString() + "," + probAbove[i].ToString());
                }
                bw.Close();
            }

        }
        /// <summary>
        /// Replaces KJI with the reblock cell index of each point, computed by
        /// reblock.IJKGslibBlock from the point's coordinates in PointCoordinates. Position i stays
        /// the point's order in that file, which matches Domain[i].
        /// </summary>
        private static void CalBlockIJKo()
        {
            KJI = new int[NumPoint];
            string basePath = string.IsNullOrEmpty(model.BasePath) ? SisStorageFoder.BasePath + SisStorageFoder.CoordinatesFolderPath : model.BasePath + SisStorageFoder.CoordinatesFolderPath;
            string inputPath = Path.Combine(basePath, "PointCoordinates");
            double _x, _y, _z;
            if (!File.Exists(inputPath))
            {
                throw new ArgumentException("Simulation " + inputPath + " does not exist!");
            }

            BinaryReader brCoor = new BinaryReader(File.Open(inputPath, FileMode.Open));
            for (int i = 0; i < NumPoint; i++)
            {
                string[] comArr = brCoor.ReadString().Split(',');
                Double.TryParse(comArr[0], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out _x);
                Double.TryParse(comArr[1], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out _y);
                Double.TryParse(comArr[2], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out _z);
                KJI[i] = reblock.IJKGslibBlock(_x, _y, _z);
            }
            brCoor.Close();
        }
        /// <summary>
        /// Writes each block, in KJIo order, to two files: its centre coordinates and majority
        /// domain to BlockCoordinates plus the stem, and its cell index as an Int32 to BlockIJK
        /// plus the stem. These two files fix the block order that the readers pair records by.
        /// </summary>
        private static void CalBlockXcYcZco()
        {
            string basePath = string.IsNullOrEmpty(model.BasePath) ? SisStorageFoder.BasePath + SisStorageFoder.CoordinatesFolderPath : model.BasePath + SisStorageFoder.CoordinatesFolderPath;
            double _x, _y, _z;
            string fileName = "BlockCoordinates" + ReblockFileName;
            string ijkfileName = "BlockIJK" + ReblockFileName;
            BinaryWriter bw = new BinaryWriter(File.Open(Path.Combine(basePath, fileName), FileMode.Create));
            BinaryWriter bwIJK = new BinaryWriter(File.Open(Path.Combine(basePath, ijkfileName), FileMode.Create));

            for (int i = 0; i < KJIo.Length; i++)
            {
                int _ix, _iy, _iz;
                // The reblock helper splits the flat cell index into ix, iy, iz and turns them
                // into the cell centre.
                reblock.IxyzBlock(KJIo[i], out _ix, out _iy, out _iz);
                reblock.XcYcZcBlock(_ix, _iy, _iz, out _x, out _y, out _z);
                bw.Write(_x.ToString(CultureInfo.InvariantCulture) + "," + _y.ToString(CultureInfo.InvariantCulture) + "," + _z.ToString(CultureInfo.InvariantCulture) + "," + Domaino[i]);
                bwIJK.Write(KJIo[i]);
            }
            bw.Close();
            bwIJK.Close();

        }
        /// <summary>
        /// Groups points by block cell. GroupBy keeps keys in order of first appearance, so KJIo,
        /// NumPointsInEachBlock and Domaino line up. KJI is rebuilt as point positions listed group
        /// by group, so block i owns the next NumPointsInEachBlock[i] entries. Example: cells [7,
        /// 3, 7] give KJIo [7, 3], counts [2, 1] and KJI [0, 2, 1].
        /// </summary>
        private static void CalNumPointsInBlock()
        {
            var domainNum = model.DomainName.ToArray();
            GroupIJK[] strSort = new GroupIJK[KJI.Length];
            for (int i = 0; i < KJI.Length; i++)
            {
                strSort[i] = new GroupIJK(KJI[i], i, Domain[i]);
            }
            var _strGroup = strSort.GroupBy(item => item.ijk);
            NumPointsInEachBlock = _strGroup.Select(n => n.Count()).ToArray();
            strSort = null;
            // CalBlockXcYcZco writes blocks in this key order, so it fixes the order of every
            // block file for this size.
            KJIo = _strGroup.Select(v => v.Key).ToArray();
            NumBlock = KJIo.Length;
            Domaino = new string[NumBlock];
            int count = 0;
            //Create array to store IJK
            List<int> tmpArray = new List<int>();

            foreach (var item in _strGroup)
            {
                int[] percipv = new int[domainNum.Length];

                // Majority domain vote. The first name in model.DomainName is the default, and a
                // later domain wins only with a strictly higher count, so ties keep the earlier
                // name. Points whose domain matches no name are not counted.
                string mostPerc = domainNum[0];
                foreach (var _item in item)
                {
                    tmpArray.Add(_item.order);
                    for (int i = 0; i < domainNum.Length; i++)
                    {
                        if (_item.Domain.Trim() == domainNum[i].Trim())
                        {
                            percipv[i]++;
                        }
                    }
                }
                int maxPerc = percipv[0];
                for (int i = 1; i < domainNum.Length; i++)
                {
                    if (maxPerc < percipv[i])
                    {
                        maxPerc = percipv[i];
                        mostPerc = domainNum[i];
                    }
                }
                Domaino[count] = mostPerc;
                count++;
            }
            // KJI now lists point positions block by block, which is the layout that
            // ReblockGroupByOneSimWithVar walks.
            KJI = tmpArray.ToArray();
            tmpArray = null;
        }
        /// <summary>
        /// Does the same grouping and majority vote as CalNumPointsInBlock, and also writes each
        /// block's per-domain counts to the console.
        /// </summary>
        private static void CalNumPointsInBlockAndPercentageInDomain()
        {
            var domainNum = model.DomainName.ToArray();
            int[] domainNumArr;
            GroupIJK[] strSort = new GroupIJK[KJI.Length];
            for (int i = 0; i < KJI.Length; i++)
            {
                strSort[i] = new GroupIJK(KJI[i], i, Domain[i]);
            }
            var _strGroup = strSort.GroupBy(item => item.ijk);
            NumPointsInEachBlock = _strGroup.Select(n => n.Count()).ToArray();
            strSort = null;
            KJIo = _strGroup.Select(v => v.Key).ToArray();
            NumBlock = KJIo.Length;
            Domaino = new string[NumBlock];
            int count = 0;
            //Create array to store IJK
            List<int> tmpArray = new List<int>();

            foreach (var item in _strGroup)
            {
                int[] percipv = new int[domainNum.Length];

                string mostPerc = domainNum[0];
                domainNumArr = new int[domainNum.Length];
                foreach (var _item in item)
                {
                    tmpArray.Add(_item.order);
                    for (int i = 0; i < domainNum.Length; i++)
                    {
                        if (_item.Domain.Trim() == domainNum[i].Trim())
                        {
                            percipv[i]++;
                            domainNumArr[i]++;
                        }
                    }
                }
                // print 
                for (int i = 0; i < domainNum.Length; i++)
                {
                    Console.WriteLine(count.ToString() + "  " + domainNumArr[i].ToString());
                }
                Console.ReadLine();
                int maxPerc = percipv[0];
                for (int i = 1; i < domainNum.Length; i++)
                {
                    if (maxPerc < percipv[i])
                    {
                        maxPerc = percipv[i];
                        mostPerc = domainNum[i];
                    }
                }
                Domaino[count] = mostPerc;
                count++;
            }
            KJI = tmpArray.ToArray();
            tmpArray = null;

        }

        /// <summary>
        /// Computes only KJIo and each block's majority domain. It leaves KJI, NumPointsInEachBlock
        /// and NumBlock as they were.
        /// </summary>
        private static void CalNumPointsInBlockM()
        {
            GroupIJK[] strSort = new GroupIJK[KJI.Length];
            for (int i = 0; i < KJI.Length; i++)
            {
                strSort[i] = new GroupIJK(KJI[i], i, Domain[i]);
            }
            var _strGroup = strSort.GroupBy(item => item.ijk);
            strSort = null;
            KJIo = _strGroup.Select(v => v.Key).ToArray();
            var domainNum = model.DomainName.ToArray();
            Domaino = new string[KJIo.Length];
            int count = 0;

            foreach (var item in _strGroup)
            {
                int[] percipv = new int[domainNum.Length];

                string mostPerc = domainNum[0];
                foreach (var _item in item)
                {
                    for (int i = 0; i < domainNum.Length; i++)
                    {
                        if (_item.Domain.Trim() == domainNum[i].Trim())
                        {
                            percipv[i]++;
                        }
                    }
                }
                int maxPerc = percipv[0];
                for (int i = 1; i < domainNum.Length; i++)
                {
                    if (maxPerc < percipv[i])
                    {
                        maxPerc = percipv[i];
                        mostPerc = domainNum[i];
                    }
                }
                Domaino[count] = mostPerc;
                count++;
            }
        }
        /// <summary>
        /// Get a sorted array from points coordinates to area - IJKReblock and corresponding order.
        /// </summary>
        /// <param name="reBlock">the reblock parameters</param>
        /// <param name="sortedijk"> sorted Reblock IJK array output</param>
        /// <param name="order">corresponding order in IJK  from 0 to number of blocks</param>
        /// <param name="domain">corresponding domain of each block</param>
        private static void GetSortedBlockIJKandDomain(SisReblockHelper reBlock, out int[] sortedijk, out int[] order, out string[] domain)
        {
            string strReblock = Convert.ToString(reBlock.xsizo) + "x" + Convert.ToString(reBlock.ysizo) + "x" + Convert.ToString(reBlock.zsizo);
            string basePath = string.IsNullOrEmpty(model.BasePath) ? SisStorageFoder.BasePath + SisStorageFoder.CoordinatesFolderPath : model.BasePath + SisStorageFoder.CoordinatesFolderPath;
            string ijkBlkOFile = Path.Combine(basePath, "BlockCoordinatesReblock_" + strReblock);
            string ijkBlkOTFile = Path.Combine(basePath, "BlockIJKReblock_" + strReblock);
            // The block count comes from the Numblock file for this size; both loops below read
            // exactly that many records.
            int numBlock = GetNumBlock(reblock);
            if (!File.Exists(ijkBlkOFile) || !File.Exists(ijkBlkOTFile))
            {
                throw new ArgumentException("Coordinates file/IJK file does not exist!");
            }
            // Temporarily array and file reading
            string[] comArr;

            List<GroupIJK> strGroup = new List<GroupIJK>();

            BinaryReader brOut = new BinaryReader(File.Open(ijkBlkOFile, FileMode.Open));
            BinaryReader brOut2 = new BinaryReader(File.Open(ijkBlkOTFile, FileMode.Open));
            for (int i = 0; i < numBlock; i++)
            {
                comArr = brOut.ReadString().Split(',');
                strGroup.Add(new GroupIJK(brOut2.ReadInt32(), i, comArr[3].Trim()));
            }
            // Reads the coordinates and IJK files in step, so block i takes its domain from record
            // i of one file and its index from record i of the other. It then sorts by index, and
            // order[j] gives the file position of the j-th sorted block.
            strGroup = strGroup.OrderBy(v => v.ijk).ToList<GroupIJK>();
            sortedijk = strGroup.Select(v => v.ijk).ToArray();
            order = strGroup.Select(v => v.order).ToArray();
            domain = strGroup.Select(v => v.Domain).ToArray();
            strGroup = null;
            brOut.Close();
            brOut2.Close();
        }
        /// <summary>
        /// Get IJK from file /IJKAllDomain
        /// </summary>
        private static void GetPointIJK()
        {
            string basePath = string.IsNullOrEmpty(model.BasePath) ? SisStorageFoder.BasePath + SisStorageFoder.CoordinatesFolderPath : model.BasePath + SisStorageFoder.CoordinatesFolderPath;
            string ijkOutput = "IJKAllDomain";
            string oPath2 = Path.Combine(basePath, ijkOutput);
            KJI = new int[NumPoint];
            // Temporarily array and file reading

            using (BinaryReader brOut = new BinaryReader(File.Open(oPath2, FileMode.Open)))
            {
                for (int i = 0; i < NumPoint; i++)
                {
                    KJI[i] = brOut.ReadInt32();
                }
                brOut.Close();
            }
        }

        /// <summary>
        /// Reads IJKAllDomain as length-prefixed strings whose field 0 is the index, then sorts;
        /// order gives the original positions. NumPoint must already hold the count, because the
        /// GetNumPoint call here does not assign it.
        /// </summary>
        private static void GetPointIJKSorted(out int[] sortedIJK, out int[] order)
        {
            string basePath = string.IsNullOrEmpty(model.BasePath) ? SisStorageFoder.BasePath + SisStorageFoder.CoordinatesFolderPath : model.BasePath + SisStorageFoder.CoordinatesFolderPath;
            string ijkOutput = "IJKAllDomain";
            string oPath2 = Path.Combine(basePath, ijkOutput);
            GetNumPoint();
            int _ijk;
            List<TmpArray> strSort = new List<TmpArray>();

            if (!File.Exists(oPath2))
            {
                throw new ArgumentException("IJK file " + oPath2 + " does not exist!");
            }
            using (BinaryReader brOut = new BinaryReader(File.Open(oPath2, FileMode.Open)))
            {
                for (int i = 0; i < NumPoint; i++)
                {
                    Int32.TryParse(brOut.ReadString().Split(',')[0], out _ijk);
                    strSort.Add(new TmpArray(_ijk, i));
                }
                brOut.Close();
            }
            strSort = strSort.OrderBy(v => v.ijk).ToList<TmpArray>();
            order = strSort.Select(v => v.order).ToArray();
            sortedIJK = strSort.Select(v => v.ijk).ToArray();
        }
        /// <summary>
        /// Get Domain rocktype from file /PointCoordinates
        /// </summary>
        private static void GetPointDomain()
        {
            string basePath = string.IsNullOrEmpty(model.BasePath) ? SisStorageFoder.BasePath + SisStorageFoder.CoordinatesFolderPath : model.BasePath + SisStorageFoder.CoordinatesFolderPath;
            string coorOutput = "PointCoordinates";
            string oPath = Path.Combine(basePath, coorOutput);
            Domain = new string[NumPoint];
            // Temporarily array and file reading

            using (BinaryReader brOut = new BinaryReader(File.Open(oPath, FileMode.Open)))
            {
                for (int i = 0; i < NumPoint; i++)
                {
                    Domain[i] = brOut.ReadString().Split(',')[3].Trim();
                }
                brOut.Close();
            }
        }

        /// <summary>
        /// Reads the block count for reBlock's sizes from
        /// NumblockReblock_&lt;x&gt;x&lt;y&gt;x&lt;z&gt;, which AscciStoreNumblock writes. A
        /// missing file throws, and an unparsable first line gives 0.
        /// </summary>
        private static int GetNumBlock(SisReblockHelper reBlock)
        {
            string strReblock = Convert.ToString(reBlock.xsizo.ToString() + "x" + Convert.ToString(reBlock.ysizo) + "x" + Convert.ToString(reBlock.zsizo));
            string basePath = string.IsNullOrEmpty(model.BasePath) ? SisStorageFoder.BasePath + SisStorageFoder.CoordinatesFolderPath : model.BasePath + SisStorageFoder.CoordinatesFolderPath;
            string fileName = "NumblockReblock_" + strReblock;
            string path = Path.Combine(basePath, fileName);

            int nb = 0;
            if (!System.IO.File.Exists(path))
            {
                throw new ArgumentException("Numblock does not exist!");
            }
            else
            {
                using (StreamReader sr = new StreamReader(path))
                {
                    Int32.TryParse(sr.ReadLine(), out nb);
                }
            }
            return nb;
        }

        /// <summary>
        /// Reads the point count from the Numpoint text file. A missing file makes StreamReader
        /// throw FileNotFoundException.
        /// </summary>
        private static int GetNumPoint()
        {
            string basePath = string.IsNullOrEmpty(model.BasePath) ? SisStorageFoder.BasePath + SisStorageFoder.CoordinatesFolderPath : model.BasePath + SisStorageFoder.CoordinatesFolderPath;
            string fileName = "Numpoint";
            string path = Path.Combine(basePath, fileName);
            int num = 0;
            using (StreamReader sr = new StreamReader(path))
            {
                Int32.TryParse(sr.ReadLine(), out num);
            }

            return num;
        }
        /// <summary>
        /// Reblocks realizations 0 to Numsim − 1 one at a time, so only one realization's point
        /// values are in memory at once. Each result overwrites its own file.
        /// </summary>
        private static void ReblockAllSimAndStore(SimReblockParams reBlockparm)
        {
            double[] average, variance, prob;
            for (int isim = 0; isim < Numsim; isim++)
            {
                double[] simData = BinaryGetOneSimNoCoordinates(isim);
                ReblockGroupByOneSimWithVar(simData, out average, out variance, out prob);
                BinaryStoreReblock(isim, reBlockparm, average, variance, prob);
            }
        }

        /// <summary>
        /// Cutoff variant that also stores, per block, the mean and the proportion of values above
        /// the cutoff.
        /// </summary>
        private static void ReblockAllSimAndStore2(double cutoff, SimReblockParams reBlockparm)
        {
            double[] average, variance, prob, meanAbove, probAbove;
            for (int isim = 0; isim < Numsim; isim++)
            {
                double[] simData = BinaryGetOneSimNoCoordinates(isim);
                ReblockGroupByOneSimWithVar(cutoff, simData, out average, out variance, out prob, out meanAbove, out probAbove);
                BinaryStoreReblock2(isim, reBlockparm, average, variance, prob, meanAbove, probAbove);
            }
        }

        /// <summary>
        /// Turns one realization into block statistics by walking KJI in sequence: block i takes
        /// the next NumPointsInEachBlock[i] point positions. This works only because
        /// CalNumPointsInBlock built KJI group by group. Example: values 1, 2 and 3 give average 2,
        /// variance 14/3 − 4 ≈ 0.667, and prob = 3 / reblock.nsublocko.
        /// </summary>
        private static void ReblockGroupByOneSimWithVar(double[] sim, out double[] average, out double[] variance, out double[] prob)
        {
            average = new double[KJIo.Length];
            variance = new double[KJIo.Length];
            prob = new double[KJIo.Length];
            int tmps = 0;
            for (int i = 0; i < KJIo.Length; i++)
            {
                for (int j = 0; j < NumPointsInEachBlock[i]; j++)
                {
                    // sim is indexed by point position, so it must be long enough for every
                    // position in KJI.
                    average[i] += sim[KJI[tmps]];
                    variance[i] = variance[i] + sim[KJI[tmps]] * sim[KJI[tmps]];
                    tmps++;
                }
            }
            for (int i = 0; i < KJIo.Length; i++)
            {
                // Only blocks whose summed values are positive get statistics; every other block
                // gets -99 for all three.
                if (average[i] > 0)
                {
                    average[i] = average[i] / System.Math.Max(1, (double)NumPointsInEachBlock[i]);
                    // Variance is E[v²] − E[v]², clamped at 0 so that rounding cannot make it
                    // negative.
                    variance[i] = System.Math.Max((variance[i] / System.Math.Max(1, (double)NumPointsInEachBlock[i]) - average[i] * average[i]), 0);
                    prob[i] = Convert.ToDouble(NumPointsInEachBlock[i]) / Convert.ToDouble(reblock.nsublocko);
                }
                else
                {
                    average[i] = unest;
                    variance[i] = unest;
                    prob[i] = unest;
                }
            }
        }
        /// <summary>
        /// Same as above, plus the per-block mean of values at or above the cutoff and their share
        /// of the block's points. Example: values 0.5, 1.5 and 2.5 with cutoff 1.0 give meanAbove
        /// 2.0 and probAbove 2/3.
        /// </summary>
        private static void ReblockGroupByOneSimWithVar(double cutoff, double[] sim, out double[] average, out double[] variance, out double[] prob, out double[] meanAbove, out double[] probAbove)
        {
            average = new double[KJIo.Length];
            variance = new double[KJIo.Length];
            prob = new double[KJIo.Length];
            meanAbove = new double[KJIo.Length];
            probAbove = new double[KJIo.Length];
            int tmps = 0;
            for (int i = 0; i < KJIo.Length; i++)
            {
                for (int j = 0; j < NumPointsInEachBlock[i]; j++)
                {
                    if (sim[KJI[tmps]] >= cutoff)
                    {
                        meanAbove[i] += sim[KJI[tmps]];
                        probAbove[i] += 1.0;
                    }
                    average[i] += sim[KJI[tmps]];
                    variance[i] = variance[i] + sim[KJI[tmps]] * sim[KJI[tmps]];
                    tmps++;
                }
            }
            for (int i = 0; i < KJIo.Length; i++)
            {
                if (average[i] > 0)
                {
                    average[i] = average[i] / System.Math.Max(1, (double)NumPointsInEachBlock[i]);
                    variance[i] = System.Math.Max((variance[i] / System.Math.Max(1, (double)NumPointsInEachBlock[i]) - average[i] * average[i]), 0);
                    prob[i] = Convert.ToDouble(NumPointsInEachBlock[i]) / Convert.ToDouble(reblock.nsublocko);
                    // Dividing by Max(count, 1) leaves meanAbove at 0 when no value reached the
                    // cutoff.
                    meanAbove[i] = meanAbove[i] / System.Math.Max(probAbove[i], 1.0);
                    probAbove[i] = probAbove[i] / System.Math.Max(NumPointsInEachBlock[i], 1);
                }
                else
                {
                    average[i] = unest;
                    variance[i] = unest;
                    prob[i] = unest;
                }
            }
        }

        /// <summary>
        /// Computes conditional variance for a block size given as text such as 10x10x5, split on
        /// lowercase x only. It rebuilds the shared reblock helper from that size, but the loops
        /// use NumBlock and the file names use ReblockFileName. Both of those come from the last
        /// PreCalculation, so they must describe the same size.
        /// </summary>
        private static void StoreConditionalVarianceNoCoordinates(ModelParams modelParams, SimReblockParams reBlockparm, string strReblockName)
        {
            int nreals = modelParams.Numsim;
            string basePath = string.IsNullOrEmpty(model.BasePath) ? SisStorageFoder.BasePath + SisStorageFoder.ReblockFolderPath : model.BasePath + SisStorageFoder.ReblockFolderPath;

            string coorPath = Path.Combine(string.IsNullOrEmpty(model.BasePath) ? SisStorageFoder.BasePath + SisStorageFoder.CoordinatesFolderPath : model.BasePath + SisStorageFoder.CoordinatesFolderPath,
                "BlockCoordinatesReblock_" + strReblockName);

            string[] strSplit = strReblockName.Split("x".ToCharArray());
            double dx; Double.TryParse(strSplit[0], out dx);
            double dy; Double.TryParse(strSplit[1], out dy);
            double dz; Double.TryParse(strSplit[2], out dz);
            reblock = new SisReblockHelper(modelParams, new SimReblockParams(new Size3<double>(dx, dy, dz)));
            int block = GetNumBlock(reblock);
            double[] mean = new double[NumBlock];
            double[] nMean2 = new double[NumBlock];
            double num = unest;

            //Calculation the mean and mean^2 of every simulation.
            for (int isim = 0; isim < nreals; isim++)
            {
                var strfileName = ReblockFileName + "_s" + Convert.ToString(isim);
                string strPath = Path.Combine(basePath, strfileName);

                if (File.Exists(strPath))
                {
                    using (BinaryReader binSim = new BinaryReader(File.Open(strPath, FileMode.Open)))
                    {
                        for (int i = 0; i < NumBlock; i++)
                        {
                            Double.TryParse(binSim.ReadString().Split(',')[0], out num);
                            // Values at or below -99 are treated as unestimated. That realization
                            // sets the block's accumulators to -99, and they stay so.
                            if (num > unest && mean[i] != unest)
                            {
                                mean[i] += num;
                                nMean2[i] = nMean2[i] + num * num;
                            }
                            else
                            {
                                mean[i] = unest;
                                nMean2[i] = unest;
                            }
                        }
                        binSim.Close();
                    }
                }
                else
                {
                    throw new ArgumentException("Simulation " + strPath + " does not exist!");
                }
            }
            using (BinaryWriter bw = new BinaryWriter(File.Open(Path.Combine(string.IsNullOrEmpty(model.BasePath) ? SisStorageFoder.BasePath + SisStorageFoder.ReblockFolderPath : model.BasePath + SisStorageFoder.ReblockFolderPath,
                "BlockConditionalVar" + ReblockFileName), FileMode.Create)))
            {
                for (int i = 0; i < NumBlock; i++)
                {
                    //Get variance
                    double temp, temp2;
                    if (mean[i] > unest)//var(sim)=< sim*sim >-<sim>*<sim>
                    {
                        // Example over 2 realizations with values 1 and 3: the mean is 2, the mean
                        // of squares is 5, and the variance is 5 − 4 = 1.
                        temp2 = mean[i] / Convert.ToDouble(nreals);
                        temp = nMean2[i] / Convert.ToDouble(nreals);
                        nMean2[i] = System.Math.Max(0, temp - temp2 * temp2);
                    }
                    else
                    {
                        nMean2[i] = unest;
                    }

                    bw.Write(nMean2[i]);
                }
                bw.Close();
            }
        }

        /// <summary>
        /// Reblock by all simulation for conditional variance - no coordinates.
        /// </summary>

        private static void StoreConditionalVarianceNoCoordinates()
        {
            // Runs over Numsim realizations and NumBlock blocks as set by PreCalculation. It
            // writes one raw double per block to BlockConditionalVar plus the stem, in the order
            // ConditionalVariance reads them back.
            int nreals = Numsim;

            string basePath = string.IsNullOrEmpty(model.BasePath) ? SisStorageFoder.BasePath + SisStorageFoder.ReblockFolderPath : model.BasePath + SisStorageFoder.ReblockFolderPath;

            int block = GetNumBlock(reblock);
            // Accumulators start at 0. Once a block has seen an unestimated value it is marked
            // -99, and that mark is never cleared.
            double[] mean = new double[NumBlock];
            double[] nMean2 = new double[NumBlock];
            double num = unest;
            //Calculation the mean and mean^2 of every simulation.
            for (int isim = 0; isim < nreals; isim++)
            {
                var strfileName = ReblockFileName + "_s" + Convert.ToString(isim);
                string strPath = Path.Combine(basePath, strfileName);

                if (File.Exists(strPath))
                {
                    using (BinaryReader binSim = new BinaryReader(File.Open(strPath, FileMode.Open)))
                    {
                        for (int i = 0; i < NumBlock; i++)
                        {
                            Double.TryParse(binSim.ReadString().Split(',')[0], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out num);
                            // Values at or below -99 are treated as unestimated. That realization
                            // sets the block's accumulators to -99, and they stay so.
                            if (num > unest && mean[i] != unest)
                            {
                                mean[i] += num;
                                nMean2[i] = nMean2[i] + num * num;
                            }
                            else
                            {
                                mean[i] = unest;
                                nMean2[i] = unest;
                            }
                        }
                        binSim.Close();
                    }
                }
                else
                {
                    throw new ArgumentException("Simulation " + strPath + " does not exist!");
                }
            }
            using (BinaryWriter bw = new BinaryWriter(File.Open(Path.Combine(string.IsNullOrEmpty(model.BasePath) ? SisStorageFoder.BasePath + SisStorageFoder.ReblockFolderPath : model.BasePath + SisStorageFoder.ReblockFolderPath,
                                "BlockConditionalVar" + ReblockFileName), FileMode.Create)))
            {
                for (int i = 0; i < NumBlock; i++)
                {
                    //Get variance
                    double temp, temp2;
                    if (mean[i] > unest)//var(sim)=< sim*sim >-<sim>*<sim>
                    {
                        temp2 = mean[i] / Convert.ToDouble(nreals);
                        temp = nMean2[i] / Convert.ToDouble(nreals);
                        nMean2[i] = System.Math.Max(0, temp - temp2 * temp2);
                    }
                    else
                    {
                        nMean2[i] = unest;
                    }
                    bw.Write(nMean2[i]);
                }
                bw.Close();
            }
        }
        /// <summary>
        /// E-type per block is the sum of block averages over all realizations divided by Numsim;
        /// for example 1.0, 2.0 and 3.0 give 2.0. The results are written as raw doubles to
        /// BlockEtype plus the stem for Etype to read back.
        /// </summary>
        private static void StoreEtypeNoCoordinates()
        {
            double[] mean = new double[NumBlock];
            string basePath = string.IsNullOrEmpty(model.BasePath) ? SisStorageFoder.BasePath + SisStorageFoder.ReblockFolderPath : model.BasePath + SisStorageFoder.ReblockFolderPath;

            //Calculate Etype
            double num = unest, etypeVal;
            for (int isim = 0; isim < Numsim; isim++)
            {
                string suff = ReblockFileName + "_s" + Convert.ToString(isim);
                string strfileName = Path.Combine(basePath, suff);
                if (File.Exists(strfileName))
                {
                    using (BinaryReader binSim = new BinaryReader(File.Open(strfileName, FileMode.Open)))
                    {
                        for (int i = 0; i < NumBlock; i++)
                        {
                            Double.TryParse(binSim.ReadString().Split(',')[0], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out num);
                            // Any value at or below -99 sets the block's running sum to -99, and
                            // it stays so, so the written value is -99.
                            if (num > unest && mean[i] != unest)
                            {
                                mean[i] += num;
                            }
                            else
                            {
                                mean[i] = unest;
                            }
                        }
                        binSim.Close();
                    }
                }
                else
                {
                    throw new ArgumentException("Simulation " + strfileName + " does not exist!");
                }
            }
            BinaryWriter bw = new BinaryWriter(File.Open(Path.Combine(string.IsNullOrEmpty(model.BasePath) ? SisStorageFoder.BasePath + SisStorageFoder.ReblockFolderPath : model.BasePath + SisStorageFoder.ReblockFolderPath,
                "BlockEtype" + ReblockFileName), FileMode.Create));
            for (int i = 0; i < NumBlock; i++)
            {
                if (mean[i] > unest)
                {
                    etypeVal = mean[i] / Convert.ToDouble(Numsim);
                }
                else
                {
                    etypeVal = unest;
                }
                bw.Write(etypeVal);
            }
            bw.Close();
        }
        #endregion POSTSIM

        #region PostDigLine
        /// <summary>
        /// Sentinel for "no bench limit": a FirstBenchRL at or above 1e20 makes the dig-line
        /// methods keep every sorted cell.
        /// </summary>
        private static double DBL_MAX = 1.0e20;
        /// <summary>
        /// Tolerance in real units for the layer-elevation test in the GetNumLayer methods.
        /// BlockDigLineHelper uses its own smaller local eps.
        /// </summary>
        private static double eps = 0.001;
        /// <summary>
        /// Assign the parameters to Point in standard  mn, nx, siz
        /// </summary>
        /// <param name="centroid">centroid of block model</param>
        /// <param name="pointSize">the seismic point  lags in space </param>
        /// <param name="blockSize"></param>
        /// <param name="nXYZ">the total point of x, y, z in block model</param>
        /// <param name="numsim">number of simulations</param>
        private static void PointDigLineHelper(Point3d centroid, Size3<double> pointSize, Size3<double> blockSize, Size3<int> nXYZ, int numsim)
        {
            // Stores the point-grid geometry in the static fields. The centroid becomes the origin
            // that XcYcZcPoint offsets from, and counts below 1 are raised to 1 so that divisions
            // by nx and nxy stay valid.
            xsiz = pointSize.InX;
            ysiz = pointSize.InY;
            zsiz = pointSize.InZ;
            nx = System.Math.Max(nXYZ.InX, 1);
            ny = System.Math.Max(nXYZ.InY, 1);
            nz = System.Math.Max(nXYZ.InZ, 1);
            nxy = nx * ny;
            nxyz = nxy * nz;
            xmn = centroid.X;
            ymn = centroid.Y;
            zmn = centroid.Z;

            Numsim = numsim;
        }
        /// <summary>
        /// Assign the parameters for reblock - optimum dig line parameters to mn, nx and siz
        /// </summary>
        /// <param name="centroid"></param>
        /// <param name="pointSize"></param>
        /// <param name="blockSize"></param>
        /// <param name="nXYZ"></param>
        /// <param name="numsim"></param>
        private static void BlockDigLineHelper(Point3d centroid, Size3<double> pointSize, Size3<double> blockSize, Size3<int> nXYZ, int numsim)
        {
            // Derives the reblock grid from the point grid. Cells per block round to the nearest
            // integer, block counts round up with a 1e-5 tolerance, and the origin moves to the
            // first block centre. Example: xsiz 5, block 20 and nx 50 give 4 cells per block and
            // 12.5 blocks, rounded up to 13, with xmno = xmn + 7.5. A block size under half a cell
            // gives 0 cells per block, and the integer division nx / numBlX then throws
            // DivideByZeroException.
            int numBlX = Convert.ToInt32(blockSize.InX / xsiz);
            int numBlY = Convert.ToInt32(blockSize.InY / ysiz);
            int numBlZ = Convert.ToInt32(blockSize.InZ / zsiz);
            double nX_temp = Convert.ToDouble(nx) / numBlX;
            double nY_temp = Convert.ToDouble(ny) / numBlY;
            double nZ_temp = Convert.ToDouble(nz) / numBlZ;
            nxo = System.Math.Max(nx / numBlX, 1);
            nyo = System.Math.Max(ny / numBlY, 1);
            nzo = System.Math.Max(nz / numBlZ, 1);
            double eps = 0.00001;

            if (nX_temp - eps > nxo) { nxo++; }
            if (nY_temp - eps > nyo) { nyo++; }
            if (nZ_temp - eps > nzo) { nzo++; }

            xsizo = blockSize.InX;
            ysizo = blockSize.InY;
            zsizo = blockSize.InZ;
            xmno = xmn + (numBlX / 2.0 - 0.5) * xsiz;
            ymno = ymn + (numBlY / 2.0 - 0.5) * ysiz;
            zmno = zmn + (numBlZ / 2.0 - 0.5) * zsiz;
            nxyo = nxo * nyo;
            nxyzo = nxyo * nzo;
        }
        /// <summary>
        /// Post-process Reblock P[i][j][k] being equal or greater than cutoff
        /// </summary>
        /// <param name="cutoff">the cut-off value</param>
        /// <param name="prob">the probabilities passed by reference</param>
        /// <param name="meana">the average of Block simulated data above cut-off</param>
        /// <param name="meanb">the average of Block simulated data below cut-off</param>

        public static void ProbAboveCutoffBlockDigLine(string basePath, int Numsim, string ReblockName, double cutoff, out double[] meana, out double[] meanb, out double[] prob, out double[] relativeDensity)
        {
            // Counts blocks against the cutoff as ProbAboveCutoff does, but under a caller-given
            // base path and with two differences. Values at or below -98 mark the block as
            // unestimated, and relativeDensity takes field 2 of realization 0's records.
            var suff = ReblockName;
            string rbPath = basePath + SisStorageFoder.ReblockFolderPath;
            string coorPath = Path.Combine(basePath + SisStorageFoder.CoordinatesFolderPath, "BlockCoordinatesReblock_" + suff);
            int numBlock = GetNumBlockDigLine(basePath, suff);
            prob = new double[numBlock];
            meana = new double[numBlock];
            meanb = new double[numBlock];
            relativeDensity = new double[numBlock];
            double tmp;
            string[] comArr;
            for (int i = 0; i < Numsim; i++)
            {
                var strBlockIsim = "Reblock" + "_" + suff + "_s" + Convert.ToString(i);
                string strfileName = Path.Combine(rbPath, strBlockIsim);
                if (File.Exists(strfileName))
                {
                    using (BinaryReader brPsim = new BinaryReader(File.Open(strfileName, FileMode.Open)))
                    {
                        for (int k = 0; k < numBlock; k++)
                        {
                            comArr = brPsim.ReadString().Split(',');
                            Double.TryParse(comArr[0], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out tmp);
                            if (i == 0)
                            {
                                Double.TryParse(comArr[2], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out relativeDensity[k]);
                            }
                            // Values at or below -98 count as unestimated. The means of that block
                            // are set to -99 and stay so.
                            if (tmp > unest + 1.0 && meana[k] != unest)
                            {
                                if (tmp >= cutoff)
                                {
                                    prob[k] += 1;
                                    meana[k] += tmp;
                                }
                                else
                                {
                                    meanb[k] += tmp;
                                }
                            }
                            else
                            {
                                meana[k] = unest;
                                meanb[k] = unest;
                            }
                        }
                        brPsim.Close();
                    }
                }
                else
                {
                    throw new ArgumentException("Simulation " + strfileName + " does not exist!");
                }
            }
            for (int i = 0; i < numBlock; i++)
            {
                // Example: 4 realizations with 2 above the cutoff give prob 0.5. A block that saw
                // an unestimated value keeps -99 for both means but still gets prob as its count
                // divided by Numsim.
                if (prob[i] < 1 || meana[i] == unest)
                {
                    meana[i] = unest;
                }
                else
                {
                    meana[i] = meana[i] / prob[i];
                }
                if ((Convert.ToDouble(Numsim) - prob[i]) < 1 || meanb[i] == unest)
                {
                    meanb[i] = unest;
                }
                else
                {
                    meanb[i] = meanb[i] / (Convert.ToDouble(Numsim) - prob[i]);
                }
                prob[i] = prob[i] / Convert.ToDouble(Numsim);
            }
        }

        /// <summary>
        /// Scores each block in the top layers. Blocks are sorted by cell index, so they run layer
        /// by layer from the lowest k. nLayer counts the leading blocks whose layer centre lies at
        /// or below the bench limit, and order maps each sorted block back to its file position in
        /// the statistics arrays.
        /// </summary>
        private static Dictionary<string, string[]> BlockDigLine(int index, string basePath, string strReblockName, double FirstBenchRL, double Cutoff, double RiskAversionFactor, double ResourcePreservationFactor)
        {
            int numsim = Numsim;
            int ix, iy, iz;
            double xc, yc, zc, OP, ET;
            int[] ijkSort, order;
            string[] domain;
            GetSortedBlockIJKandDomainDigLine(basePath, strReblockName, out ijkSort, out order, out domain);
            var numOrder = order.Length;
            // get the limited top layer assigned to FirstBenchRL or DBL_MAX
            int nLayer;
            if (FirstBenchRL >= DBL_MAX)
                nLayer = numOrder;
            else
            {
                // Bench limit: the number of layers from the origin to FirstBenchRL, rounded to
                // nearest with ties to even and at least 1, gives the top edge of that layer.
                // Example: zmno 100, zsizo 10 and FirstBenchRL 135 give 3.5, which rounds to 4, so
                // zTopNode = 100 − 5 + 40 = 135 and layers centred at 100 to 130 are kept.
                int tempA = System.Math.Max(1, Convert.ToInt32((FirstBenchRL - zmno) / (zsizo)));
                double zTopNode = zmno - 0.5 * zsizo + tempA * zsizo;
                nLayer = GetNumLayerBlockDigLine(ijkSort, zTopNode);
            }
            double[] X = new double[nLayer], Y = new double[nLayer];
            double[] meanPsim, meanPsimB, prob, relDensity;
            // The statistics come back in block file order, so the loop looks them up through
            // order[i].
            ProbAboveCutoffBlockDigLine(basePath, numsim, strReblockName, Cutoff, out meanPsim, out meanPsimB, out prob, out relDensity);
            Dictionary<string, string[]> bins = new Dictionary<string, string[]>();
            foreach (string key in SgsPostSimCalculator.DigLineColumnNames)
            {
                bins.Add(key, new string[nLayer]);
            }
            for (int i = 0; i < nLayer; i++)
            {
                // Indices and centres come from the sorted cell index, and domain[i] was sorted
                // together with it.
                IxyzBlock(ijkSort[i], out ix, out iy, out iz);
                XcYcZcBlock(ix, iy, iz, out xc, out yc, out zc);

                OP = meanPsim[order[i]];
                Y[i] = prob[order[i]];
                X[i] = meanPsimB[order[i]];
                ET = relDensity[order[i]];
                // temp is the expected value: the mean above (OP) and the mean below (X) weighted
                // by the probability above (Y).
                var temp = OP * Y[i] + X[i] * (1 - Y[i]);
                double yy = RiskAversionFactor * (Cutoff - X[i]);
                double jjb = OP * (1 + ResourcePreservationFactor) - X[i] * RiskAversionFactor - Cutoff * (1 - RiskAversionFactor + ResourcePreservationFactor);
                // pc is the probability threshold built from the two factors, and the block is
                // flagged 1 when Y exceeds it. A non-positive denominator gives pc = 1, which no
                // fraction exceeds. Example: OP 2, X 0.5, Y 0.6, cutoff 1, RiskAversionFactor 1
                // and ResourcePreservationFactor 0 give yy 0.5, jjb 1.5, pc ≈ 0.333 and flag 1,
                // with temp 1.4.
                double pc = (jjb) > 0 ? yy / jjb : 1;
                int NZTemp = Y[i] > pc ? 1 : 0;
                // Columns 0 to 2 get 1-based layer, row and column indices.
                bins[SgsPostSimCalculator.DigLineColumnNames[0]][i] = (iz + 1).ToString();
                bins[SgsPostSimCalculator.DigLineColumnNames[1]][i] = (iy + 1).ToString();
                bins[SgsPostSimCalculator.DigLineColumnNames[2]][i] = (ix + 1).ToString();

                bins[SgsPostSimCalculator.DigLineColumnNames[3]][i] = xc.ToString();
                bins[SgsPostSimCalculator.DigLineColumnNames[4]][i] = yc.ToString();
                bins[SgsPostSimCalculator.DigLineColumnNames[5]][i] = zc.ToString();
                bins[SgsPostSimCalculator.DigLineColumnNames[6]][i] = domain[i];
                bins[SgsPostSimCalculator.DigLineColumnNames[7]][i] = temp.ToString();
                bins[SgsPostSimCalculator.DigLineColumnNames[8]][i] = OP.ToString();
                bins[SgsPostSimCalculator.DigLineColumnNames[9]][i] = X[i].ToString();
                bins[SgsPostSimCalculator.DigLineColumnNames[10]][i] = Y[i].ToString();
                bins[SgsPostSimCalculator.DigLineColumnNames[11]][i] = pc.ToString();
                bins[SgsPostSimCalculator.DigLineColumnNames[12]][i] = ET.ToString();
                bins[SgsPostSimCalculator.DigLineColumnNames[13]][i] = NZTemp.ToString();
            }
            return bins;
        }

        /// <summary>
        /// Splits a flat block index with x varying fastest. For example, nxo 10 and nyo 5 give
        /// nxyo 50, and index 123 gives iz 2, iy 2, ix 3.
        /// </summary>
        private static void IxyzBlock(int ibloc, out int ix, out int iy, out int iz)
        {
            iz = Convert.ToInt32((ibloc / nxyo));
            iy = Convert.ToInt32((ibloc - iz * nxyo) / nxo);
            ix = (ibloc - iz * nxyo - iy * nxo);
        }

        /// <summary>
        /// Block centre measured from the reblock origin, which BlockDigLineHelper already placed
        /// at the first block centre.
        /// </summary>
        private static void XcYcZcBlock(int ix, int iy, int iz, out double xc, out double yc, out double zc)
        {
            xc = xmno + Convert.ToDouble(ix) * xsizo;
            yc = ymno + Convert.ToDouble(iy) * ysizo;
            zc = zmno + Convert.ToDouble(iz) * zsizo;
        }
        /// <summary>
        /// Get sorted block-ijk, order and Domain
        /// </summary>
        /// <param name="sortedijk">sorted IJK</param>
        /// <param name="order">corresponding order of IJK</param>
        private static void GetSortedBlockIJKandDomainDigLine(string basePath, string ReblockFileName, out int[] sortedijk, out int[] order, out string[] domain)
        {
            // Does the same lockstep read and sort as GetSortedBlockIJKandDomain, with paths under
            // the given base path. The parameter named ReblockFileName hides the static field of
            // that name.
            string suff = ReblockFileName;
            string coorPath = Path.Combine(basePath + SisStorageFoder.CoordinatesFolderPath, "BlockCoordinatesReblock_" + suff);
            string ijkBlkOTFile = Path.Combine(basePath + SisStorageFoder.CoordinatesFolderPath, "BlockIJKReblock_" + suff);
            int numBlock = GetNumBlockDigLine(basePath, suff);
            if (!File.Exists(coorPath) || !File.Exists(ijkBlkOTFile))
            {
                throw new ArgumentException("Coordinates file/IJK file does not exist!");
            }
            string[] comArr;
            List<GroupIJK> strGroup = new List<GroupIJK>();
            BinaryReader brOut = new BinaryReader(File.Open(coorPath, FileMode.Open));
            BinaryReader brOut2 = new BinaryReader(File.Open(ijkBlkOTFile, FileMode.Open));
            for (int i = 0; i < numBlock; i++)
            {
                comArr = brOut.ReadString().Split(',');
                strGroup.Add(new GroupIJK(brOut2.ReadInt32(), i, comArr[3].Trim()));
            }
            strGroup = strGroup.OrderBy(v => v.ijk).ToList<GroupIJK>();
            sortedijk = strGroup.Select(v => v.ijk).ToArray();
            order = strGroup.Select(v => v.order).ToArray();
            domain = strGroup.Select(v => v.Domain).ToArray();
            strGroup = null;
            brOut.Close();
            brOut2.Close();
        }
        /// <summary>
        /// Dig-line counterpart of GetNumBlock; it reads NumblockReblock_&lt;name&gt; under the
        /// given base path.
        /// </summary>
        private static int GetNumBlockDigLine(string basePath, string strReblockName)
        {
            string path = basePath + SisStorageFoder.CoordinatesFolderPath;
            string fileName2 = "NumblockReblock_" + strReblockName;
            string pathNumBocl = Path.Combine(path, fileName2);
            int nb = 0;
            if (!System.IO.File.Exists(pathNumBocl))
            {
                throw new ArgumentException("Numblock does not exist!");
            }
            else
            {
                using (StreamReader sr = new StreamReader(pathNumBocl))
                {
                    Int32.TryParse(sr.ReadLine(), out nb);
                }
            }
            return nb;
        }

        /// <summary>
        /// Counts the leading sorted indices whose layer centre is at or below zEnd + eps and stops
        /// at the first one above. Because the indices are sorted, the layer never decreases along
        /// the array.
        /// </summary>
        private static int GetNumLayerBlockDigLine(SisReblockHelper reBlock, int[] sortedIjk, double zEnd)
        {
            int iz;
            int layeredCounter = 0;
            bool KeepLooking = true;
            while ((layeredCounter < sortedIjk.Length) & KeepLooking)
            {
                KeepLooking = false;
                iz = sortedIjk[layeredCounter] / reblock.nxyo;
                if (reblock.zmno + Convert.ToDouble(iz) * reblock.zsizo <= zEnd + eps)
                {
                    layeredCounter++;
                    KeepLooking = true;
                }
            }
            return layeredCounter;
        }

        /// <summary>
        /// Applies the same test to the geometry set by BlockDigLineHelper; BlockDigLine uses this
        /// overload.
        /// </summary>
        private static int GetNumLayerBlockDigLine(int[] sortedIjk, double zEnd)
        {
            int iz;
            int layeredCounter = 0;
            bool KeepLooking = true;
            while ((layeredCounter < sortedIjk.Length) & KeepLooking)
            {
                KeepLooking = false;
                iz = sortedIjk[layeredCounter] / (nxyo);
                if (zmno + Convert.ToDouble(iz) * zsizo <= zEnd + eps)
                {
                    layeredCounter++;
                    KeepLooking = true;
                }
            }
            return layeredCounter;
        }

        /// <summary>
        /// Returns field 0 of every record in one reblock realization under a caller-given base
        /// path. Parsing uses the current culture, and a failed parse gives 0.
        /// </summary>
        private static double[] BinaryGetOneReblockNoCoordinatesDigLine(string basePath, int isim, string strReblockName)
        {
            string path = basePath + SisStorageFoder.ReblockFolderPath;
            var simVal =
                new List<double>();
            string fileName = "Reblock_" + strReblockName + "_s" + Convert.ToString(isim);
            string strPath = Path.Combine(path, fileName);
            if (File.Exists(strPath))
            {
                double temp;
                using (BinaryReader brCoor = new BinaryReader(File.Open(strPath, FileMode.Open)))
                {
                    while (brCoor.BaseStream.Position != brCoor.BaseStream.Length)
                    {
                        Double.TryParse(brCoor.ReadString().Split(',')[0], out temp);
                        simVal.Add(temp);
                    }
                    brCoor.Close();
                }
            }
            else
            {
                throw new ArgumentException("Simulation " + strPath + " does not exist!");
            }
            return simVal.ToArray();
        }
        /// <summary>
        /// Returns field 2 of every record, with the same path and parse rules.
        /// </summary>
        private static double[] BinaryGetReblockProportionDigLine(string basePath, int isim, string strReblockName)
        {
            string path = basePath + SisStorageFoder.ReblockFolderPath;
            var simVal =
                new List<double>();
            string fileName = "Reblock_" + strReblockName + "_s" + Convert.ToString(isim);
            string strPath = Path.Combine(path, fileName);

            if (File.Exists(strPath))
            {
                double temp;
                using (BinaryReader brCoor = new BinaryReader(File.Open(strPath, FileMode.Open)))
                {
                    while (brCoor.BaseStream.Position != brCoor.BaseStream.Length)
                    {
                        Double.TryParse(brCoor.ReadString().Split(',')[2], out temp);
                        simVal.Add(temp);
                    }
                    brCoor.Close();
                }
            }
            else
            {
                throw new ArgumentException("Simulation " + strPath + " does not exist!");
            }
            return simVal.ToArray();
        }


        /// <summary>
        /// Post-process P[i][j][k] being equal or greater than cutoff
        /// </summary>
        /// <param name="cutoff">the cut-off value</param>
        /// <param name="prob">the probabilities passed by reference</param>
        /// <param name="meana">the average of simulated data above cut-off</param>
        public static void ProbAboveCutoffPointDigLine(string basePath, int Numsim, double cutoff, out double[] meana, out double[] meanb, out double[] prob)
        {
            // Point version of the cutoff counts. It reads raw doubles from each realization file
            // s<i>, one per point in file order, with the same -98 threshold and -99 outputs as
            // the block version.
            string simPath = basePath + SisStorageFoder.SimFolderPath;
            string coorPath = Path.Combine(basePath + SisStorageFoder.CoordinatesFolderPath, "PointCoordinates");
            int numPoint = GetNumPointDigLine(basePath);
            prob = new double[numPoint];
            meana = new double[numPoint];
            meanb = new double[numPoint];
            double tmp;
            for (int i = 0; i < Numsim; i++)
            {
                string strfileName = "s" + Convert.ToString(i);
                string strPath = Path.Combine(simPath, strfileName);
                if (File.Exists(strPath))
                {
                    using (BinaryReader brPsim = new BinaryReader(File.Open(strPath, FileMode.Open)))
                    {
                        for (int k = 0; k < numPoint; k++)
                        {
                            tmp = brPsim.ReadDouble();
                            // Values at or below -98 count as unestimated. The means of that point
                            // are set to -99 and stay so.
                            if (tmp > unest + 1.0 && meana[k] != unest)
                            {
                                if (tmp >= cutoff)
                                {
                                    prob[k] += 1;
                                    meana[k] += tmp;
                                }
                                else
                                {
                                    meanb[k] += tmp;
                                }
                            }
                            else
                            {
                                meana[k] = unest;
                                meanb[k] = unest;
                            }
                        }
                        brPsim.Close();
                    }
                }
                else
                {
                    throw new ArgumentException("Simulation " + strPath + " does not exist!");
                }
            }
            for (int i = 0; i < numPoint; i++)
            {
                if (prob[i] < 1 || meana[i] == unest)
                {
                    meana[i] = unest;
                }
                else
                {
                    meana[i] = meana[i] / prob[i];
                }
                if ((Convert.ToDouble(Numsim) - prob[i]) < 1 || meanb[i] == unest)
                {
                    meanb[i] = unest;
                }
                else
                {
                    meanb[i] = meanb[i] / (Convert.ToDouble(Numsim) - prob[i]);
                }
                prob[i] = prob[i] / Convert.ToDouble(Numsim);
            }
        }
        /// <summary>
        /// Point version of BlockDigLine, using the point grid and the positions from IJKAllDomain.
        /// The relative density column holds -1 for every point.
        /// </summary>
        private static Dictionary<string, string[]> PointDigLine(int index, string basePath, double FirstBenchRL, double Cutoff, double RiskAversionFactor, double ResourcePreservationFactor, int numsim)
        {
            // Overwrites the shared NumPoint with the count found under the given base path.
            NumPoint = GetNumPointDigLine(basePath);
            int ix, iy, iz;
            double xc, yc, zc, OP;
            int[] ijkSort, order;
            string[] domain;
            GetSortedPointIJKandDomainDigLine(basePath, out ijkSort, out order, out domain);
            // get the limited top layer assigned to FirstBenchRL or DBL_MAX
            int nLayer;
            if (FirstBenchRL >= DBL_MAX)
                nLayer = NumPoint;
            else
            {
                // Same bench rule on the point grid. Example: zmn 0, zsiz 5 and FirstBenchRL 12
                // give 2.4, which rounds to 2, so zTopNode = 0 − 2.5 + 10 = 7.5 and layers centred
                // at 0 and 5 are kept.
                int tempA = System.Math.Max(1, Convert.ToInt32((FirstBenchRL - zmn) / zsiz));
                double zTopNode = zmn - 0.5 * zsiz + tempA * zsiz;
                nLayer = GetNumLayerPointDigLine(ijkSort, zTopNode);
            }
            double[] X = new double[nLayer], Y = new double[nLayer];
            double[] meanPsim, meanPsimB, prob;
            // Uses the static Numsim, which PointDigLineHelper set from the same numsim argument.
            ProbAboveCutoffPointDigLine(basePath, Numsim, Cutoff, out meanPsim, out meanPsimB, out prob);
            Dictionary<string, string[]> bins = new Dictionary<string, string[]>();
            foreach (string key in SgsPostSimCalculator.DigLineColumnNames)
            {
                bins.Add(key, new string[nLayer]);
            }
            for (int i = 0; i < nLayer; i++)
            {
                IxyzPoint(ijkSort[i], out ix, out iy, out iz);
                XcYcZcPoint(ix, iy, iz, out xc, out yc, out zc);
                OP = meanPsim[order[i]];
                Y[i] = prob[order[i]];
                X[i] = meanPsimB[order[i]];
                var temp = OP * Y[i] + X[i] * (1 - Y[i]);
                double yy = RiskAversionFactor * (Cutoff - X[i]);
                double jjb = OP * (1 + ResourcePreservationFactor) - X[i] * RiskAversionFactor - Cutoff * (1 - RiskAversionFactor + ResourcePreservationFactor);
                double pc = (jjb) > 0 ? yy / jjb : 1;
                int NZTemp = Y[i] > pc ? 1 : 0;

                bins[SgsPostSimCalculator.DigLineColumnNames[0]][i] = (iz + 1).ToString();
                bins[SgsPostSimCalculator.DigLineColumnNames[1]][i] = (iy + 1).ToString();
                bins[SgsPostSimCalculator.DigLineColumnNames[2]][i] = (ix + 1).ToString();

                bins[SgsPostSimCalculator.DigLineColumnNames[3]][i] = xc.ToString();
                bins[SgsPostSimCalculator.DigLineColumnNames[4]][i] = yc.ToString();
                bins[SgsPostSimCalculator.DigLineColumnNames[5]][i] = zc.ToString();
                bins[SgsPostSimCalculator.DigLineColumnNames[6]][i] = domain[i];
                bins[SgsPostSimCalculator.DigLineColumnNames[7]][i] = temp.ToString();
                bins[SgsPostSimCalculator.DigLineColumnNames[8]][i] = OP.ToString();
                bins[SgsPostSimCalculator.DigLineColumnNames[9]][i] = X[i].ToString();
                bins[SgsPostSimCalculator.DigLineColumnNames[10]][i] = Y[i].ToString();
                bins[SgsPostSimCalculator.DigLineColumnNames[11]][i] = pc.ToString();
                bins[SgsPostSimCalculator.DigLineColumnNames[12]][i] = "-1";
                bins[SgsPostSimCalculator.DigLineColumnNames[13]][i] = NZTemp.ToString();
            }
            return bins;
        }

        /// <summary>
        /// Splits a flat point index using nx and nxy. For example, nx 4 and ny 3 give nxy 12, and
        /// index 29 gives iz 2, iy 1, ix 1.
        /// </summary>
        private static void IxyzPoint(int index, out int ix, out int iy, out int iz)
        {
            iz = Convert.ToInt32((index / nxy));
            iy = Convert.ToInt32((index - iz * nxy) / nx);
            ix = (index - iz * nxy - iy * nx);
        }

        /// <summary>
        /// xmn is taken as the first cell centre, so no half-cell shift is added.
        /// </summary>
        private static void XcYcZcPoint(int ix, int iy, int iz, out double x, out double y, out double z)
        {
            x = xmn + Convert.ToDouble(ix) * xsiz;
            y = ymn + Convert.ToDouble(iy) * ysiz;
            z = zmn + Convert.ToDouble(iz) * zsiz;
        }
        /// <summary>
        /// Get sorted point-ijk, order and Domain
        /// </summary>
        /// <param name="sortedijk">sorted IJK</param>
        /// <param name="order">corresponding order of IJK</param>
        private static void GetSortedPointIJKandDomainDigLine(string basePath, out int[] sortedijk, out int[] order, out string[] domain)
        {
            // Reads IJKAllDomain records as "index,domain" strings. order[j] is the file position
            // of the j-th point in index order and is used to look up the per-point statistics.
            string ijkOutput = "IJKAllDomain";
            string pointPath = Path.Combine(basePath + SisStorageFoder.CoordinatesFolderPath, ijkOutput);
            int numblock = GetNumPointDigLine(basePath);
            // Temporarily array and file reading
            int ix;
            string[] comArr;
            List<GroupIJK> strGroup = new List<GroupIJK>();
            using (BinaryReader brOut = new BinaryReader(File.Open(pointPath, FileMode.Open)))
            {
                for (int i = 0; i < numblock; i++)
                {
                    comArr = brOut.ReadString().Split(',');
                    // An index that fails to parse becomes 0 and sorts first.
                    Int32.TryParse(comArr[0], out ix);
                    strGroup.Add(new GroupIJK(ix, i, comArr[1].Trim()));
                }
                brOut.Close();
            }
            strGroup = strGroup.OrderBy(v => v.ijk).ToList<GroupIJK>();
            sortedijk = strGroup.Select(v => v.ijk).ToArray();
            order = strGroup.Select(v => v.order).ToArray();
            domain = strGroup.Select(v => v.Domain).ToArray();
            strGroup = null;
        }
        /// <summary>
        /// Reads the point count from Numpoint under the given base path; an unparsable first line
        /// gives 0.
        /// </summary>
        private static int GetNumPointDigLine(string basePath)
        {
            string path = basePath + SisStorageFoder.CoordinatesFolderPath;
            string fileName = "Numpoint";
            string pathPoint = Path.Combine(path, fileName);
            int num = 0;
            using (StreamReader sr = new StreamReader(pathPoint))
            {
                Int32.TryParse(sr.ReadLine(), out num);
            }
            return num;
        }
        /// <summary>
        /// Counts the leading elevations at or below zEnd + eps, stopping at the first one above.
        /// The result is a layer count only when zc is in ascending order.
        /// </summary>
        private static int GetNumLayer(double[] zc, double zEnd)
        {
            int layeredCounter = 0;

            bool KeepLooking = true;
            while ((layeredCounter < zc.Length) & KeepLooking)
            {
                KeepLooking = false;
                if (zc[layeredCounter] <= zEnd + eps)
                {
                    layeredCounter++;
                    KeepLooking = true;
                }
            }
            return layeredCounter;
        }
        /// <summary>
        /// Point-grid layer count for PointDigLine. The layer of each sorted index is index / nxy,
        /// and that layer's centre zmn + layer × zsiz is compared with zEnd + eps.
        /// </summary>
        private static int GetNumLayerPointDigLine(int[] sortedijk, double zEnd)
        {
            int layeredCounter = 0;

            bool KeepLooking = true;
            while ((layeredCounter < sortedijk.Length) & KeepLooking)
            {
                KeepLooking = false;
                int temPoint = sortedijk[layeredCounter] / nxy;
                if (zmn + Convert.ToDouble(temPoint) * zsiz <= zEnd + eps)
                {
                    layeredCounter++;
                    KeepLooking = true;
                }
            }
            return layeredCounter;
        }
        #endregion PostDigLine
        #endregion Private Methods
    }
}
