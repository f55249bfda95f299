/*
 * Groups simulated points into larger blocks, averages each simulation's variables per block, and
 * stores the results and block metadata as files that the two public readers later load back.
 * PreCalculation must run first. It sets the shared static state: base path, counts and
 * point-to-block indices. In order, it maps each point to a block, groups points by block, writes
 * the block count, point count and domain name, writes block centre coordinates, then reblocks
 * every simulation from the back-transformed CSV. Reblock files hold one text line per block and
 * the coordinate file one binary string per block, both in the same block order, so the readers
 * pair them entry by entry. All fields are static, so a second PreCalculation overwrites the state
 * the first one left.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dranoro.Supervisor.Core.Math.Variography.Sgs;
using System.IO;
using System.Globalization;

namespace Dranoro.Supervisor.Core.Math.Variography.Sgs.Multivariate
{
    public class MVLogRatioReblock
    {

        #region Constructors
        /// <summary>
        /// Pairs a point's block index with the point's position in the input arrays and its
        /// domain, so points can be grouped by block while remembering which point each one was.
        /// </summary>
        class GroupIJK
        {
            public int ijk;
            public int order;
            public string Domain;

            public GroupIJK(int _ijk, int _order, string _dom)
            {
                ijk = _ijk;
                order = _order;
                Domain = _dom;
            }

        }

        /// <summary>
        /// Pairs a block index read from file with its read position, so sorting by index keeps
        /// track of the original order.
        /// </summary>
        class TmpArray
        {
            public int ijk;
            public int order;

            public TmpArray(int _ijk, int _order)
            {
                ijk = _ijk;
                order = _order;
            }
        }

        #endregion
        //=============================
        static double[] average;     //average (by number of subblks) of _mean or _mean_log
        static double[] variance;    //weighted (by number of subblks) of _mean or _mean_log
        static double[] prob;        //number of subblks out of total
        static string[] Domain;      // Domain of point
        /// <summary>
        /// Domain of the current run, copied from the validation input; CalNumPointsInBlock gives
        /// it to every block in Domaino, and it is written to the DomainName file.
        /// </summary>
        static string Dom;
        static string[] Domaino;     // Domain of the block
        /// <summary>
        /// Written for blocks with no defined point, as both the average and the probability;
        /// ReblockOneSimAllVariable treats any input value at or below -98.9999 as undefined, so
        /// this value is skipped if it appears in the input.
        /// </summary>
        static double unest = -99;   //place holder value
        static int Numpoint;         //number of the point in work area
        static int NumBlock;         //number of reblock
        /// <summary>
        /// Distinct block indices, one per block, in the order each block is first met among the
        /// points; this sets the block order of every file written here.
        /// </summary>
        static int[] KJIo;
        /// <summary>
        /// Holds each point's block index only until CalNumPointsInBlock runs; after that it holds
        /// point indices listed block by block. For example, point blocks [7,3,7] become KJIo
        /// [7,3], counts [2,1] and KJI [0,2,1].
        /// </summary>
        static int[] KJI;            //KJI[i] corresponding to the block number that contains the ith calibration or data
        /// <summary>
        /// Point count of each block, parallel to KJIo; walking KJI in runs of these lengths gives
        /// each block's points.
        /// </summary>
        static int[] NumPointsInEachBlock;

        /// <summary>
        /// Base name such as Reblock_2x2x1 built from the block sizes. The readers rebuild it from
        /// ReblockSize, so both sizes must give the same text for the files to be found.
        /// </summary>
        static string ReblockFileName;
        static int Numsim;
        static int Numvar;
        static MultivariateSgsModelHelper model = null;
        static MultivariateReblockHelper reblock = null;
        static double eps = 1.0e-06;
        /// <summary>
        /// Set only by PreCalculation. Every file path here starts from it, so the public readers
        /// need PreCalculation to have run in the same process.
        /// </summary>
        static string basePath;

        /// <summary>
        /// Runs the whole pipeline, and the order matters because each step reads state an earlier
        /// one set. CalNumPointsInBlock needs KJI from CalBlockIJKo. The Numblock file and block
        /// coordinates need NumBlock, KJIo and Domaino. ReblockAllSimAndStore reads the Numpoint
        /// file written just before it.
        /// </summary>
        public static void PreCalculation(ModelParams modelParams,
                                        PpmtSimValidation ppmt,
                                       SimReblockParams reBlockparm)
        {
            model = new MultivariateSgsModelHelper(modelParams);
            reblock = new MultivariateReblockHelper(modelParams, reBlockparm);
            // Name shared by the Numblock, BlockCoordinates, BlockIJK and per-simulation reblock
            // files.
            ReblockFileName = "Reblock_" + Convert.ToString(reblock.xsizo) + "x" +
                                          Convert.ToString(reblock.ysizo) + "x" +
                                          Convert.ToString(reblock.zsizo);
            Numsim = model.Numsim; 
            Numpoint = ppmt.NumPoint;
            Numvar = ppmt.Numfactors;
            Dom = ppmt.Domain;
            // get IJK of the points for current domain
            CalBlockIJKo(ppmt);
            basePath = modelParams.BasePath;
            CalNumPointsInBlock();
            AscciStoreNumblock();
            AscciStoreNumPoint();
            AscciStoreDomain();
            CalBlockXcYcZco();

            ReblockAllSimAndStore();

        }


        /// <summary>
        /// Returns one result per block for one simulation and one variable, pairing line i of the
        /// reblock text file with string i of the binary block-coordinate file. assayIndex is
        /// 1-based, so 1 reads the first column, and the probability is always the last column.
        /// Throws ArgumentException when either file or the Numblock file is missing.
        /// </summary>
        public static IEnumerable<ReblockResult> GetReblockOneSimOfOneAssay(int isim, int assayIndex, SimReblockParams reBlockparm)
        {
            string ReblockName = "Reblock_" + Convert.ToString(reBlockparm.ReblockSize.InX) + "x" +
                                          Convert.ToString(reBlockparm.ReblockSize.InY) + "x" +
                                          Convert.ToString(reBlockparm.ReblockSize.InZ);
            double[] fac;         // array of factors
            fac = new double[1];
            double mvprob;         // probability = # of subblock defined/#sub-blocks per block
            string reblockFolderPath = basePath + SgsStorageFoder.ReblockFolderPath;

            // get reblock 
            string ReblockSimFileName = ReblockName + "_s" + Convert.ToString(isim);
            string ReblockSimFullFileName = Path.Combine(reblockFolderPath, ReblockSimFileName);
            string BlC = "BlockCoordinates" + ReblockName;
            string FullBlockCoor = Path.Combine(basePath + SgsStorageFoder.TempCoordinatesFolderPath, BlC);
            if (!File.Exists(FullBlockCoor)) { throw new System.ArgumentException("Coordinates file does not exist!"); }
            if (!File.Exists(ReblockSimFullFileName)) { throw new System.ArgumentException("Reblock " + ReblockSimFullFileName + " does not exist!"); }
            string[] tok;
            double Xl, Yl, Zl;
            // The block count comes from the Numblock file, not from the files being read, so both
            // files need at least this many entries.
            int numBlocks = GetNumBlock(ReblockName);
            List<ReblockResult> lst = new List<ReblockResult>();
            int assayindex = assayIndex - 1;    // -1 to get index to be in line with array index
            StreamReader swReblock = new StreamReader(ReblockSimFullFileName);
            using (BinaryReader sw = new BinaryReader(File.Open(FullBlockCoor, FileMode.Open)))
            {
                for (int i = 0; i < numBlocks; i++)
                {
                    tok = swReblock.ReadLine().Split(',');
                    // A field that fails to parse leaves 0, since TryParse writes 0 on failure,
                    // and the loop carries on.
                    double.TryParse(tok[assayindex], NumberStyles.Float, CultureInfo.InvariantCulture, out fac[0]);
                    double.TryParse(tok[tok.Length - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out mvprob);
                    // Coordinate strings hold X, Y, Z and the block domain, as written by
                    // CalBlockXcYcZco.
                    tok = sw.ReadString().Split(',');
                    double.TryParse(tok[0], NumberStyles.Float, CultureInfo.InvariantCulture, out Xl);
                    double.TryParse(tok[1], NumberStyles.Float, CultureInfo.InvariantCulture, out Yl);
                    double.TryParse(tok[2], NumberStyles.Float, CultureInfo.InvariantCulture, out Zl);
                    lst.Add(new ReblockResult(Xl, Yl, Zl, tok[3].Trim(), fac, mvprob));
                }
                swReblock.Close();
                sw.Close();
            }
            return (lst);
        }



        /// <summary>
        /// Uses the same pairing as the single-variable reader, but takes the first numvars columns
        /// as the variables and the column right after them as the probability. numvars must
        /// therefore match the Numvar used when the files were written.
        /// </summary>
        public static IEnumerable<ReblockResult> GetReblockOneSimOfAllAssays(int isim, int numvars, SimReblockParams reBlockparm)
        {
            string ReblockName = "Reblock_" + Convert.ToString(reBlockparm.ReblockSize.InX) + "x" +
                                          Convert.ToString(reBlockparm.ReblockSize.InY) + "x" +
                                          Convert.ToString(reBlockparm.ReblockSize.InZ);
            String reblockFolderPath = basePath + SgsStorageFoder.ReblockFolderPath;
            // get reblock 
            string ReblockSimFileName = ReblockName + "_s" + Convert.ToString(isim);
            string ReblockSimFullFileName = Path.Combine(reblockFolderPath, ReblockSimFileName);
            string BlC = "BlockCoordinates" + ReblockName;
            string FullBlockCoor = Path.Combine(basePath + SgsStorageFoder.TempCoordinatesFolderPath, BlC);
            if (!File.Exists(FullBlockCoor)) { throw new System.ArgumentException("Coordinates file does not exist!"); }
            if (!File.Exists(ReblockSimFullFileName)) { throw new System.ArgumentException("Reblock " + ReblockSimFullFileName + " does not exist!"); }
            string[] tok;
            double mvprob;         // probability = # of subblock defined/#sub-blocks per block
            double Xl, Yl, Zl;
            int numBlocks = GetNumBlock(ReblockName);
            List<ReblockResult> lst = new List<ReblockResult>();
            int assayindex = numvars;    // Assumption: Number of assays is alwas numvars
            var facs = new double[assayindex];
            StreamReader swReblock = new StreamReader(ReblockSimFullFileName);
            using (BinaryReader sw = new BinaryReader(File.Open(FullBlockCoor, FileMode.Open)))
            {
                for (int i = 0; i < numBlocks; i++)
                {
                    tok = swReblock.ReadLine().Split(',');
                    for (int j = 0; j < assayindex; j++)
                    {
                        double.TryParse(tok[j], NumberStyles.Float, CultureInfo.InvariantCulture, out facs[j]);
                    }
                    double.TryParse(tok[assayindex], NumberStyles.Float, CultureInfo.InvariantCulture, out mvprob);
                    tok = sw.ReadString().Split(',');
                    double.TryParse(tok[0], NumberStyles.Float, CultureInfo.InvariantCulture, out Xl);
                    double.TryParse(tok[1], NumberStyles.Float, CultureInfo.InvariantCulture, out Yl);
                    double.TryParse(tok[2], NumberStyles.Float, CultureInfo.InvariantCulture, out Zl);
                    lst.Add(new ReblockResult(Xl, Yl, Zl, tok[3].Trim(), facs, mvprob));
                }
                swReblock.Close();
                sw.Close();
            }
            return (lst);
        }


        /// <summary>
        /// Writes the current domain on one line; GetDomainName reads it back to name the
        /// per-domain IJK file.
        /// </summary>
        static void AscciStoreDomain()
        {
            string TempCoordinatesFolderPath = basePath + SgsStorageFoder.TempCoordinatesFolderPath;

            string tmpout = @"DomainName";
            string asciiFileName = Path.Combine(TempCoordinatesFolderPath, tmpout);
            StreamWriter sw = new StreamWriter(asciiFileName);
            sw.WriteLine(Dom);
            sw.Close();
        }

        /// <summary>
        /// Stores the block count under the reblock name, so GetNumBlock can find it for the
        /// matching block size.
        /// </summary>
        static void AscciStoreNumblock()
        {
            string reblockName = ReblockFileName; //  base (3D) reblock
            string TempCoordinatesFolderPath = basePath + SgsStorageFoder.TempCoordinatesFolderPath;

            string tmpout = @"Numblock" + reblockName;
            string asciiFileName = Path.Combine(TempCoordinatesFolderPath, tmpout);
            StreamWriter sw = new StreamWriter(asciiFileName);
            sw.WriteLine(NumBlock);
            sw.Close();
        }

        /// <summary>
        /// Stores the point count; ReblockAllSimAndStore and GetPointIJKSorted read it back through
        /// GetNumPoint.
        /// </summary>
        static void AscciStoreNumPoint()
        {
            string TempCoordinatesFolderPath = basePath + SgsStorageFoder.TempCoordinatesFolderPath;

            string tmpout = @"Numpoint";
            string asciiFileName = Path.Combine(TempCoordinatesFolderPath, tmpout);
            StreamWriter swNumpoint = new StreamWriter(asciiFileName);
            swNumpoint.WriteLine(Numpoint);
            swNumpoint.Close();
        }

        /// <summary>
        /// Writes one line per block, in KJIo order: Numvar averages separated by commas, then the
        /// block probability, e.g. 1.5,0.3,0.25 for two variables. Creates the reblock folder when
        /// needed and overwrites any file for the same simulation.
        /// </summary>
        static void AsciiStoreReblockWithoutVariance(int isim, double[,] average, double[] prob)
        {
            string reblockFolderPath = basePath + SgsStorageFoder.ReblockFolderPath;

            if (!Directory.Exists(reblockFolderPath)) { Directory.CreateDirectory(reblockFolderPath); }
            string ReblockSimFileName = ReblockFileName + "_s" + Convert.ToString(isim);
            string ReblockSimFullFileName = Path.Combine(reblockFolderPath, ReblockSimFileName);

            // The block count is taken from prob, which has one entry per block.
            int Numblock = prob.Length;
            string strOut;
            StreamWriter sw = new StreamWriter(ReblockSimFullFileName);
            for (int i = 0; i < Numblock; i++)
            {
                strOut = "";
                for (int j = 0; j < Numvar; j++)
                {
                    // Convert.ToString uses the invariant culture, so the decimal separator
                    // matches the culture of the reader's double.TryParse.
                    strOut = strOut + Convert.ToString(average[i, j], CultureInfo.InvariantCulture) + ",";
                }
                sw.WriteLine(strOut + prob[i].ToString(CultureInfo.InvariantCulture));
            }
            sw.Close();

        }

        /// <summary>
        /// Maps each point to the index of the block containing its X, Y, Z, filling KJI in point
        /// order.
        /// </summary>
        static void CalBlockIJKo(PpmtSimValidation ppmt)
        {
            KJI = new int[Numpoint];
            for (int i = 0; i < ppmt.NumPoint; i++)
            {
                KJI[i] = reblock.IJKGslibBlock(ppmt.X[i], ppmt.Y[i], ppmt.Z[i]);
            }
        }


        /// <summary>
        /// For each block in KJIo order, writes its centre coordinates and domain as one binary
        /// string to BlockCoordinates, and its block index as an Int32 to BlockIJK. The readers
        /// rely on this order matching the reblock files. Needs KJIo and Domaino from
        /// CalNumPointsInBlock.
        /// </summary>
        static void CalBlockXcYcZco()
        {
            // store to binary file 
            string TempCoordinatesFolderPath = basePath + SgsStorageFoder.TempCoordinatesFolderPath;
            double X, Y, Z;
            string BlFile = "BlockCoordinates" + ReblockFileName;
            string FullBlFile = Path.Combine(TempCoordinatesFolderPath, BlFile);
            string BlIJK = @"BlockIJK" + ReblockFileName;
            string FullBlIJK = Path.Combine(TempCoordinatesFolderPath, BlIJK);
            BinaryWriter swOutD;
            swOutD = new BinaryWriter(File.Open(FullBlFile, FileMode.Create));
            BinaryWriter swIJKD;
            swIJKD = new BinaryWriter(File.Open(FullBlIJK, FileMode.Create));
            int u, m, n;
            for (int i = 0; i < KJIo.Length; i++)
            {
                // Splits the block index into its three grid positions, then turns them into the
                // block centre.
                reblock.IxyzBlock(KJIo[i], out u, out m, out n);
                reblock.XcYcZcBlock(u, m, n, out X, out Y, out Z);
                swOutD.Write(X.ToString(CultureInfo.InvariantCulture) + "," + Y.ToString(CultureInfo.InvariantCulture) + "," + Z.ToString(CultureInfo.InvariantCulture) + "," + Domaino[i]);
                swIJKD.Write(KJIo[i]);
            }
            swOutD.Close();
            swIJKD.Close();


        }

        /// <summary>
        /// Groups points by block index and rebuilds KJI so each block's points are consecutive.
        /// GroupBy keeps keys in first-seen order and points inside a group in input order, so
        /// KJIo, NumPointsInEachBlock and the new KJI line up.
        /// </summary>
        static void CalNumPointsInBlock()
        {
            string[] domName = new string[1] { Dom };   // array of all domains to sum to
            // sort the block IJK and group it. this makes count easy
            List<GroupIJK> lstblocks = new List<GroupIJK>();
            for (int i = 0; i < KJI.Length; i++)
            {
                lstblocks.Add(new GroupIJK(KJI[i], i, Dom));
            }

            var grpIJK = from item in lstblocks
                         group item by item.ijk;
            // One count per group, in the same order as the keys taken next.
            NumPointsInEachBlock = grpIJK.Select(n => n.Count()).ToArray();
            lstblocks = null;
            KJIo = grpIJK.Select(v => v.Key).ToArray();
            // count numblock by brute force
            NumBlock = KJIo.Length;
            // Every block takes the single run domain.
            Domaino = new string[NumBlock];
            for (int i = 0; i < NumBlock; i++)
            {
                Domaino[i] = Dom;
            }

            List<int> resIJK = new List<int>();
            int[] numReblockDom;
            foreach (var grp in grpIJK)
            {
                numReblockDom = new int[domName.Length];

                foreach (var item in grp)
                {
                    // Collects point indices group by group; this list replaces KJI.
                    resIJK.Add(item.order);
                    for (int i = 0; i < domName.Length; i++)
                    {
                        if (item.Domain.Trim() == domName[i].Trim()) { numReblockDom[i]++; }
                    }
                }

            }
            KJI = resIJK.ToArray();
            resIJK = null;
        }

        /// <summary>
        /// Grouping variant that gives each block its dominant domain from the per-point domains in
        /// Domain. It needs KJI to still hold block indices and Domain to be loaded, and it leaves
        /// KJI and NumPointsInEachBlock unchanged.
        /// </summary>
        static void CalNumPointsInBlockM()
        {
            List<GroupIJK> lstblocks = new List<GroupIJK>();
            for (int i = 0; i < KJI.Length; i++)
            {
                lstblocks.Add(new GroupIJK(KJI[i], i, Domain[i]));
            }

            var grpIJK = from item in lstblocks
                         group item by item.ijk;

            lstblocks = null;
            KJIo = grpIJK.Select(v => v.Key).ToArray(); // this translates reblocking indices to consecutive ones
            string[] domName = model.DomainName.ToArray();   // array of all domains to sum to
            Domaino = new string[KJIo.Length];
            int[] numReblockDom;
            int indBlock = 0;
            foreach (var grp in grpIJK)
            {
                numReblockDom = new int[domName.Length];
                string dominant = domName[0];
                foreach (var item in grp)
                {
                    for (int i = 0; i < domName.Length; i++)
                    {
                        if (item.Domain.Trim() == domName[i].Trim()) { numReblockDom[i]++; }
                    }
                }

                // decide a dominant domain
                int maxi = numReblockDom[0];
                // Picks the domain with the most points. Only a strictly larger count replaces the
                // current choice, so ties keep the earlier domain: counts [2,3,3] give the second
                // domain. A block whose points match no listed domain gets the first domain.
                for (int i = 1; i < domName.Length; i++)
                {
                    if (maxi < numReblockDom[i])
                    {
                        maxi = numReblockDom[i];
                        dominant = domName[i];
                    }
                }
                Domaino[indBlock] = dominant;
                ++indBlock;
            }
        }

        /// <summary>
        /// Reads one Int32 block index per point from IJKAllDomain into KJI, replacing what it
        /// held; the file must hold at least Numpoint values.
        /// </summary>
        static void GetPointIJK()
        {
            // get point IJK polygon
            string CoordinatesFolderPath = basePath + SgsStorageFoder.CoordinatesFolderPath;
            string IJKFileName = "IJKAllDomain";
            string FullPolyIJKFileName = Path.Combine(CoordinatesFolderPath, IJKFileName);
            KJI = new int[Numpoint];
            using (BinaryReader sw = new BinaryReader(File.Open(FullPolyIJKFileName, FileMode.Open)))
            {
                for (int o = 0; o < Numpoint; o++)
                {
                    KJI[o] = sw.ReadInt32();
                }
                sw.Close();
            }
        }

        /// <summary>
        /// Reads one block index per point of the current domain, taking the count from the
        /// Numpoint file and the file name from the DomainName file. Returns the indices sorted
        /// ascending together with each one's original read position. OrderBy is stable, so equal
        /// indices keep their read order. Throws ArgumentException when the IJK file is missing.
        /// </summary>
        static void GetPointIJKSorted(out int[] sortedIJK, out int[] order)
        {

            // get point IJK in a specific domain
            string TempCoordinatesFolderPath = basePath + SgsStorageFoder.TempCoordinatesFolderPath;
            string IJKFileName = "IJKDom" + GetDomainName();
            string FullIJKFileName = Path.Combine(TempCoordinatesFolderPath, IJKFileName);
            int NumOfPointInDom = GetNumPoint();
            double ijkdbl;
            int ijk;
            List<TmpArray> PnIJK = new List<TmpArray>();
            if (!File.Exists(FullIJKFileName)) { throw new System.ArgumentException("IJK file " + FullIJKFileName + " does not exist!"); }
            // here - work with double as store to ascii generated -0 and +0 in binary. 
            using (BinaryReader sw = new BinaryReader(File.Open(FullIJKFileName, FileMode.Open)))
            {
                for (int o = 0; o < NumOfPointInDom; o++)
                {
                    ijkdbl = sw.ReadDouble();
                    // The cast truncates toward zero, so both -0 and +0 become 0.
                    ijk = (int)ijkdbl;
                    PnIJK.Add(new TmpArray(ijk, o));
                }
                sw.Close();
            }
            // sort the array
            PnIJK = PnIJK.OrderBy(v => v.ijk).ToList();
            order = PnIJK.Select(v => v.order).ToArray();
            sortedIJK = PnIJK.Select(v => v.ijk).ToArray();

        }

        /// <summary>
        /// Reads one binary string per point and keeps its fourth comma-separated field, trimmed,
        /// as that point's domain.
        /// </summary>
        static void GetPointCoordinates()
        {
            // get point domains
            string CoordinatesFolderPath = basePath + SgsStorageFoder.CoordinatesFolderPath;
            string PointCoordinatesFileName = "PointCoordinates";
            string FullPointCoordinatesFileName = Path.Combine(CoordinatesFolderPath, PointCoordinatesFileName);
            Domain = new string[Numpoint];
            using (BinaryReader sw = new BinaryReader(File.Open(FullPointCoordinatesFileName, FileMode.Open)))
            {
                for (int o = 0; o < Numpoint; o++)
                {
                    // Splitting fails with an index error if a string has fewer than four fields.
                    Domain[o] = sw.ReadString().Split(',')[3].Trim();
                }
                sw.Close();
            }
        }

        /// <summary>
        /// Returns 0 when the stored text does not parse as an integer, and throws
        /// ArgumentException when the file is missing.
        /// </summary>
        static int GetNumBlock(string strReblockName)
        {
            string TempCoordinatesFolderPath = basePath + SgsStorageFoder.TempCoordinatesFolderPath;
            string NumblockFileName = "Numblock" + strReblockName;
            string FullNumBlockFileName = Path.Combine(TempCoordinatesFolderPath, NumblockFileName);
            int NumBlock = 0;
            if (!File.Exists(FullNumBlockFileName)) { throw new System.ArgumentException("Numblock file does not exist!"); }
            StreamReader swr = new StreamReader(FullNumBlockFileName);
            Int32.TryParse(swr.ReadLine(), out NumBlock);
            swr.Close();

            return (NumBlock);
        }

        /// <summary>
        /// Returns 0 when the stored text does not parse as an integer.
        /// </summary>
        static int GetNumPoint()
        {
            string TempCoordinatesFolderPath = basePath + SgsStorageFoder.TempCoordinatesFolderPath;

            string NumPointFileName = "Numpoint";
            string FullNumPointFileName = Path.Combine(TempCoordinatesFolderPath, NumPointFileName);
            int NumPoint = 0;

            StreamReader swr = new StreamReader(FullNumPointFileName);
            Int32.TryParse(swr.ReadLine(), out NumPoint);
            swr.Close();

            return (NumPoint);
        }

        static string GetDomainName()
        {
            string TempCoordinatesFolderPath = basePath + SgsStorageFoder.TempCoordinatesFolderPath;

            string DomainFileName = "DomainName";
            string FullDomainFileName = Path.Combine(TempCoordinatesFolderPath, DomainFileName);
            string Domain = "";
            StreamReader swr = new StreamReader(FullDomainFileName);
            Domain = swr.ReadLine();
            swr.Close();

            return (Domain.Trim());
        }

        /// <summary>
        /// Reads BackCompositionalTransformedSimResult.csv from the base path: one title line, then
        /// Numsim runs of NumPoint rows, each holding the variables from its fourth column on. Row
        /// jpoint of a run is taken as point jpoint, the index KJI refers to. Each run is reblocked
        /// and written before the next is read, so only one simulation is held at a time.
        /// </summary>
        static void ReblockAllSimAndStore()
        {
            double[,] sim;  // Numpoint by numvar
            double[,] average;
            double[] prob;

            string fileResult = @"BackCompositionalTransformedSimResult.csv";
            string fileResultFullName = Path.Combine(@basePath, fileResult);
            if (!File.Exists(fileResultFullName)) { throw new ArgumentException(fileResultFullName + " does not exist"); }
            StreamReader sw = new StreamReader(fileResultFullName);
            sw.ReadLine();  // title
            string[] toks;
            int NumPoint = GetNumPoint();
            for (int isim = 0; isim < Numsim; isim++)
            {
                sim = new double[NumPoint, Numvar];
                for (int jpoint = 0; jpoint < NumPoint; jpoint++)
                {
                    toks = sw.ReadLine().Split(',');
                    for (int j = 0; j < Numvar; j++)
                    {
                        // A value that does not parse becomes 0 and is then averaged like any
                        // other value.
                        double.TryParse(toks[j + 3], out sim[jpoint, j]);
                    }
                }
                ReblockOneSimAllVariable(sim, out average, out prob);

                AsciiStoreReblockWithoutVariance(isim, average, prob);
            }
            sw.Close();

        }

        // sim holds the original values, average and prob receive the reblocked values
        static void ReblockOneSimAllVariable(double[,] sim, out double[,] average, out double[] prob) //sim is dimension of (kjpoint, Numvar)
        {
            // Builds one row per block in KJIo order, averaging each variable over the block's
            // defined points. prob becomes the fraction of the block's sub-blocks that hold a
            // defined point.
            average = new double[KJIo.Length, Numvar];
            prob = new double[KJIo.Length];

            // get variables for each point
            for (int i = 0; i < Numvar; i++)
            {
                // ipnt walks KJI from its start for each variable; block ib's points are the next
                // NumPointsInEachBlock[ib] entries of KJI.
                int ipnt = 0;
                for (int ib = 0; ib < KJIo.Length; ib++)
                {
                    for (int jp = 0; jp < NumPointsInEachBlock[ib]; jp++)
                    {
                        // Values at or below -98.9999 are skipped as undefined.
                        if (sim[KJI[ipnt], i] > -98.9999)          // find the point in sim that is in current block 
                        {
                            average[ib, i] += sim[KJI[ipnt], i];
                            // Defined points are counted from the first variable only, and that
                            // count is the divisor for every variable.
                            if (i == 0) { prob[ib]++; }
                        }

                        ipnt++;
                    }
                }
            }

            // reblock all variables of the simulation with corresponding probabilities
            // divide by the probability

            for (int ivar = 0; ivar < Numvar; ivar++)
            {
                for (int ib = 0; ib < KJIo.Length; ib++)
                {
                    if (prob[ib] > 0)
                    {
                        // prob is at least 1 here, so Max leaves it unchanged; values 1.0 and 2.0
                        // give 3.0 / 2 = 1.5.
                        average[ib, ivar] = average[ib, ivar] / System.Math.Max(1.0, prob[ib]);
                    }
                    else
                    {
                        average[ib, ivar] = unest;
                    }
                }
            }

            for (int ib = 0; ib < KJIo.Length; ib++)
            {
                if (prob[ib] > 0)
                {
                    // Turns the count into a fraction of the sub-blocks per block: 2 defined
                    // points with nsublocko 8 give 0.25.
                    prob[ib] = prob[ib] / Convert.ToDouble(reblock.nsublocko);
                }
                else
                {
                    prob[ib] = unest;
                }
            }
        }

    }

}
