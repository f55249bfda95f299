namespace Dranoro.Supervisor.Core.Math.Variography.Sgs.MvGPca
{
    using System;
    using System.Globalization;
    using System.IO;

    using Supervisor.Core.Math.MultipleLinearRegression;
    using Supervisor.Core.Math.Variography.Sgs.Multivariate;

    /// <summary>
    ///   Back transform a co-simulationn to the original domain
    /// </summary>
    /// <remarks>
    ///   Algorithm for back transforming a co-simulation to the original domain given a file containing the results of a <see cref="GPCATransform" /> of the input data, along with a matrix of Z/Y values from that simulation.
    /// </remarks>
    public class InverseGPCATransform
    {
        #region Static Fields

        /// <summary>
        ///   X table lookup
        /// </summary>
        private static double[,] Xk;

        /// <summary>
        ///   Cdf table lookup
        /// </summary>
        private static double[,] phiXk;

        /// <summary>
        ///   inverse eigenvector matrix
        /// </summary>
        private static double[,] invM;

        /// <summary>
        ///   num variables
        /// </summary>
        private static int nvars;

        /// <summary>
        ///   num iterations
        /// </summary>
        private static int nIter;

        /// <summary>
        ///   number values per realisation
        /// </summary>
        private static int simLength;

        /// <summary>
        ///   length of lookup table
        /// </summary>
        private static int tabLength;

        /// <summary>
        ///   domain of interest
        /// </summary>
        private static string domain;

        /// <summary>
        ///   number of realisations
        /// </summary>
        private static int numSim;

        /// <summary>
        ///   Combination matrix
        /// </summary>
        private static double[,] CombinationMatrix;

        /// <summary>
        ///   unestimated flag values
        /// </summary>
        private static int[] key;

        /// <summary>
        ///   tail parameter
        /// </summary>
        private static double cpow;

        /// <summary>
        ///   tail parameter
        /// </summary>
        private static double lambda;

        /// <summary>
        ///   unestimated point string
        /// </summary>
        private static string unest;

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// perform the back transform
        /// </summary>
        /// <param name="numsim">
        /// The numsim.
        /// </param>
        /// <param name="basePath">
        /// The base path.
        /// </param>
        public static void InvGPCA(int numsim, string basePath)
        {
            // The output folder must exist before File.Copy writes the "s" + isim files into it.
            var simpath = basePath + simfolder;
            if (!Directory.Exists(simpath))
              {
                Directory.CreateDirectory(simpath);
              }

            // The helper supplies the sizes and tables. They are copied into static fields that
            // every private method reads, so this must run before anything else below.
            var invGPCA = new InverseGPCAHelper(numsim, basePath);

            BasePath = basePath;

            nvars = invGPCA.nvars;
            simLength = invGPCA.simLength;
            tabLength = invGPCA.tabLength;

            nIter = invGPCA.numIteration;
            domain = invGPCA.domain;
            numSim = numsim;

            // Sentinel row written for unestimated locations: nvars copies of -99 joined by
            // commas, e.g. nvars = 3 gives "-99,-99,-99", so it has the same column count as a
            // transformed row.
            unest = string.Empty;
            for (var k = 0; k < nvars - 1; k++)
            {
                unest += "-99,";
            }

            unest += "-99";
            // Every entry starts at 0, meaning estimated. AssingUnestimateLocations only ever sets
            // entries to -1.
            key = new int[simLength];

            phiXk = new double[1, nvars];

            // Needs numSim and nvars already set. PutAllFactorInOneFile reads the matrix, so it
            // must be loaded before any realisation is processed.
            GetFactorsCombinationMatrix();
            // The key must be complete before the first realisation, because InverseOneSim skips
            // rows by it.
            AssingUnestimateLocations();
            for (var isim = 0; isim < numsim; isim++)
            {
                InverseOneSim(isim, invGPCA);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        ///   Assign the keys for the unestimated array elements
        /// </summary>
        private static void AssingUnestimateLocations()
        {
            for (var i = 0; i < nvars; i++)
            {
                // Only realisation 0 of each factor is scanned. A location that is -99 in any
                // factor is flagged for all factors and all realisations. The -98.9999 threshold
                // catches the -99 sentinel with a margin for rounding.
                var fileN = Path.Combine(BasePath + tempsimfolder, "F" + (i + 1) + "sim0");
                // binreaders has 20 slots, so nvars must not exceed 20.
                binreaders[i] = new BinaryReader(File.Open(fileN, FileMode.Open));
                // Each factor file must hold at least simLength doubles, or ReadDouble throws
                // EndOfStreamException.
                for (var j = 0; j < simLength; j++)
                {
                    if (binreaders[i].ReadDouble() < -98.9999)
                    {
                        key[j] = -1;
                    }
                }

                binreaders[i].Close();
            }
        }

        /// <summary>
        ///   Back transform the values from the Gaussian distribution to the original distribution
        /// </summary>
        /// <param name="ivar">
        /// The ivar.
        /// </param>
        /// <param name="vrgs">
        /// The vrgs.
        /// </param>
        /// <param name="vr">
        /// The vr.
        /// </param>
        /// <param name="vrg">
        /// The vrg.
        /// </param>
        /// <param name="zmin">
        /// The zmin.
        /// </param>
        /// <param name="zmax">
        /// The zmax.
        /// </param>
        /// <param name="ltail">
        /// The ltail.
        /// </param>
        /// <param name="ltpar">
        /// The ltpar.
        /// </param>
        /// <param name="utail">
        /// The utail.
        /// </param>
        /// <param name="utpar">
        /// The utpar.
        /// </param>
        /// <returns>
        /// The back transform
        /// </returns>
        private static double Backtr(
            int ivar,
            double vrgs,
            double[,] vr,
            double[,] vrg,
            double zmin,
            double zmax,
            int ltail,
            double ltpar,
            int utail,
            double utpar)
        {
            // Maps a Gaussian value vrgs to original units using paired table columns: vrg holds
            // the ascending Gaussian side and vr the matching original values. Both need at least
            // n rows for column ivar.
            double backtrRet = 0;

            // Variable that will hold the back transform
            var n = vr.GetLength(0);
            // At or below the first table entry. Tail type 1 is linear and type 2 uses exponent
            // 1/ltpar. Any other tail type clamps to the first original value.
            if (vrgs <= vrg[0, ivar])
            {
                backtrRet = vr[0, ivar];
                if (ltail == 1)
                {
                    backtrRet = GslibUtils.Powint(0, PpmtUtils.SnormCdf(vrg[0, ivar]), zmin, vr[0, ivar], PpmtUtils.SnormCdf(vrgs), 1);
                }
                else if (ltail == 2)
                {
                    // cpow is a shared static and is overwritten on every call. For example, ltpar
                    // = 2 gives an exponent of 0.5.
                    cpow = 1d / ltpar;
                    backtrRet = GslibUtils.Powint(0, PpmtUtils.SnormCdf(vrg[0, ivar]), zmin, vr[0, ivar], PpmtUtils.SnormCdf(vrgs), cpow);
                }
            }
            else
            {
                int j;
                if (vrgs >= vrg[n - 1, ivar])
                {
                    backtrRet = vr[n - 1, ivar];
                    if (utail == 1)
                    {
                        backtrRet = GslibUtils.Powint(PpmtUtils.SnormCdf(vrg[n - 1, ivar]), 1, vr[n - 1, ivar], zmax, PpmtUtils.SnormCdf(vrgs), 1);
                    }
                    else if (utail == 2)
                    {
                        cpow = 1d / utpar;
                        backtrRet = GslibUtils.Powint(PpmtUtils.SnormCdf(vrg[n - 1, ivar]), 1, vr[n - 1, ivar], zmax, PpmtUtils.SnormCdf(vrgs), cpow);
                    }
                    else if (utail == 4)
                    {
                        // Hyperbolic upper tail, continuous at the last table point. Example: vr
                        // last = 10, utpar = 1, upper probability 0.02 at the last point and 0.01
                        // at vrgs. Then lambda = 0.2 and the result is 20. If SnormCdf(vrgs)
                        // reaches 1, the division gives infinity.
                        lambda = Math.Pow(vr[n - 1, ivar], utpar) * (1 - PpmtUtils.SnormCdf(vrg[n - 1, ivar]));

                        var temp = lambda / (1.0 - PpmtUtils.SnormCdf(vrgs));
                        var cpow2 = 1 / utpar;
                        backtrRet = Math.Pow(temp, cpow2);
                    }
                }
                else
                {
                    // Locate returns the lower index of the bracketing pair. Clamping to 0..n-2
                    // keeps j + 1 inside the table.
                    j = Locate(ivar, vrg, n, 0, n - 1, vrgs);
                    j = Math.Max(Math.Min(n - 2, j), 0);
                    // Interior values are interpolated linearly (exponent 1) between the two
                    // bracketing table points.
                    backtrRet = GslibUtils.Powint(vrg[j, ivar], vrg[j + 1, ivar], vr[j, ivar], vr[j + 1, ivar], vrgs, 1);
                }
            }

            return backtrRet;
        }

        /// <summary>
        ///   Back transform the matrix product
        /// </summary>
        /// <param name="row">
        /// The row.
        /// </param>
        /// <param name="transMat">
        /// The trans mat.
        /// </param>
        private static void BackTransformOneRow(ref double[,] row, double[,] transMat)
        {
            if (!IsUnestimated(row))
            {
                // MatrixProduct returns a new array, which is why row is passed by ref.
                row = MatrixOperations.MatrixProduct(row, transMat);
            }
            else
            {
                // A row with any sentinel column is rewritten as -99 in every column, so no
                // partial values survive.
                for (var i = 0; i < nvars; i++)
                {
                    row[0, i] = -99;
                }
            }
        }

        /// <summary>
        ///   Get the inverse matrix
        /// </summary>
        /// <param name="inmat">
        /// The inmat.
        /// </param>
        /// <param name="iter">
        /// The iter.
        /// </param>
        /// <returns>
        /// The 2 d inverse mat
        /// </returns>
        private static double[,] Get2DInverseMat(double[,,] inmat, int iter)
        {
            // Slices iteration iter out of the third index, giving an nvars by nvars matrix.
            var outmat2d = new double[nvars, nvars];
            for (var ivar = 0; ivar < nvars; ivar++)
            {
                for (var jvar = 0; jvar < nvars; jvar++)
                {
                    outmat2d[ivar, jvar] = inmat[ivar, jvar, iter];
                }
            }

            return outmat2d;
        }

        /// <summary>
        ///   Get the lookup table
        /// </summary>
        /// <param name="inArray">
        /// The in array.
        /// </param>
        /// <param name="ivar">
        /// The ivar.
        /// </param>
        /// <param name="iter">
        /// The iter.
        /// </param>
        /// <returns>
        /// Lookup Table
        /// </returns>
        private static double[] GetLookupTable(double[,,] inArray, int ivar, int iter)
        {
            // Column ivar of iteration iter. tabLength must not exceed the first dimension of
            // inArray.
            var lookupTable = new double[tabLength];
            for (var i = 0; i < tabLength; i++)
            {
                lookupTable[i] = inArray[i, ivar, iter];
            }

            return lookupTable;
        }

        /// <summary>
        ///   Locate the nearest values
        /// </summary>
        /// <param name="ivar">
        /// The ivar.
        /// </param>
        /// <param name="xx">
        /// The xx.
        /// </param>
        /// <param name="n">
        /// The n.
        /// </param>
        /// <param name="istart">
        /// The istart.
        /// </param>
        /// <param name="iend">
        /// The iend.
        /// </param>
        /// <param name="x">
        /// The x.
        /// </param>
        /// <returns>
        /// The <see cref="int" />.
        /// </returns>
        private static int Locate(int ivar, double[,] xx, int n, int istart, int iend, double x)
        {
            // Bisection over column ivar, which must be ascending. Returns istart when x is below
            // the first entry or the range is empty, and iend when x is above the last entry.
            // Otherwise it returns the lower bracket index.
            int locateRet;

            // Find neighboring interpretation intervals:
            if (istart <= iend && !(x < xx[istart, ivar]))
            {
                if (x > xx[iend, ivar])
                {
                    locateRet = iend;
                }
                else
                {
                    while (istart + 1 < iend)
                    {
                        var imid = (istart + iend) >> 1;

                        // Either binary or linear search
                        if (x < xx[imid, ivar])
                        {
                            iend = imid;
                        }
                        else
                        {
                            istart = imid;
                        }
                    }

                    // Example: column {0, 1, 2, 3} with x = 1.5 narrows to istart 1 and iend 2.
                    // Since xx[2] is not 1.5, it returns 1. An exact match on xx[iend] returns
                    // iend itself.
                    locateRet = iend >= n || xx[iend, ivar] != x ? iend - 1 : iend;
                }
            }
            else
            {
                locateRet = istart;
            }

            return locateRet;
        }

        /// <summary>
        ///   Back transform a realisation
        /// </summary>
        /// <param name="isim">
        /// The isim.
        /// </param>
        /// <param name="invGPCA">
        /// The inv gpca.
        /// </param>
        private static void InverseOneSim(int isim, InverseGPCAHelper invGPCA)
        {
            // Builds "allFactorSim": one comma-joined string per location, one column per factor.
            PutAllFactorInOneFile(isim);
            intermediateFile = "intermediateFile";

            var fileIntermed = Path.Combine(BasePath + tempsimfolder, intermediateFile);
            allfactorFile = "allFactorSim";

            var fileIn1 = Path.Combine(BasePath + tempsimfolder, allfactorFile);
            // Iterations are undone in reverse order, last first. The helper's tables are 1-based,
            // hence j + 1.
            for (var j = nIter - 1; j >= 0; j--)
            {
                // Ping-pong between two files: each pass reads fileIn1 and writes fileIntermed.
                // They are swapped after every pass except the last, so the final result always
                // ends up in fileIntermed. Example with nIter = 2: pass 1 writes intermediateFile,
                // then the files swap; pass 0 writes allFactorSim, which is then copied. With
                // nIter = 0, no pass runs and the copy takes intermediateFile as it stands.
                var tempreader = new BinaryReader(File.Open(fileIn1, FileMode.Open));
                var tempwriter = new BinaryWriter(File.Open(fileIntermed, FileMode.Create));

                Xk = invGPCA.GetXkArray(j + 1);
                phiXk = invGPCA.GetPhiXkArray(j + 1);
                invM = invGPCA.GetInverseMatrix(j + 1);

                for (var i = 0; i < simLength; i++)
                {
                    // Every row is read, even unestimated ones, so the stream stays aligned with
                    // location i.
                    var iread = tempreader.ReadString();
                    var istr = unest;
                    // Unestimated rows are written as the sentinel without transforming, so -99
                    // passes unchanged through every iteration.
                    if (key[i] > -1)
                    {
                        var buffer1 = iread.Split(',');

                        istr = "";
                        var temp = new double[1, nvars];

                        for (var k = 0; k < nvars; k++)
                        {
                            // An unparsable field leaves 0. Values are formatted and parsed with
                            // the invariant culture, whose decimal point cannot be taken for the
                            // comma that separates the fields.
                            double.TryParse(buffer1[k], NumberStyles.Float, CultureInfo.InvariantCulture, out temp[0, k]);
                        }

                        // Within one iteration, the rotation is undone first (row vector times the
                        // inverse matrix), then each variable is back transformed through its own
                        // table column.
                        temp = MatrixOperations.MatrixProduct(temp, invM);
                        for (var k = 0; k < nvars; k++)
                        {
                            var temp1 = temp[0, k];

                            // The tails are bounded by the table's own end values, Xk[0, k] and
                            // Xk[tabLength - 1, k].
                            temp[0, k] = Backtr(k, temp1, Xk, phiXk, Xk[0, k], Xk[tabLength - 1, k], 1, 1, 1, 1);

                            if (k < nvars - 1)
                            {
                                istr += temp[0, k].ToString(CultureInfo.InvariantCulture) + ",";
                            }
                            else
                            {
                                istr += temp[0, k].ToString(CultureInfo.InvariantCulture);
                            }
                        }
                    }

                    // Written with a length prefix by BinaryWriter.Write(string), which the next
                    // pass reads back with ReadString.
                    tempwriter.Write(istr);
                }

                tempwriter.Close();
                tempreader.Close();

                #region switchFileName

                if (j > 0)
                {
                    var tempfn = fileIn1;
                    fileIn1 = fileIntermed;
                    fileIntermed = tempfn;
                }

                #endregion
            }

            var simName = Path.Combine(BasePath + simfolder, "s" + isim);
            // Overwrites any earlier result for this realisation.
            File.Copy(fileIntermed, simName, true);
        }

        /// <summary>
        ///   Is the location unestimated
        /// </summary>
        /// <param name="row">
        /// The row.
        /// </param>
        /// <returns>
        /// a bool flag
        /// </returns>
        private static bool IsUnestimated(double[,] row)
        {
            var isUnest = false;
            for (var j = 0; j < nvars; j++)
            {
                // Any single column below the threshold marks the whole row as unestimated.
                if (row[0, j] < -98.9999)
                {
                    isUnest = true;
                }
            }

            return isUnest;
        }
        
        /// <summary>
        ///   put all the factors of a realisation into one file
        /// </summary>
        /// <param name="isim">
        /// the particular realisation
        /// </param>
        private static void PutAllFactorInOneFile(int isim)
        {
            var simIdx = new string[nvars];

            // consider -1s
            for (var i = 0; i < nvars; i++)
            {
                // Matrix entries are 1-based realisation numbers, e.g. 3 selects file suffix
                // "sim2". Entries must be whole numbers: 2.5 would produce "sim1.5", and a blank
                // or unparsable entry (read as 0) produces "sim-1".
                simIdx[i] = (CombinationMatrix[isim, i] - 1).ToString();
            }

            var fileTmpout = Path.Combine(BasePath + tempsimfolder, "allFactorSim");

            // All nvars factor readers stay open together so each output row takes one value from
            // every factor.
            var tempwriter = new BinaryWriter(File.Open(fileTmpout, FileMode.Create));
            for (var i = 0; i < nvars; i++)
            {
                var fileN = Path.Combine(BasePath + tempsimfolder, "F" + (i + 1) + "sim" + simIdx[i]);

                binreaders[i] = new BinaryReader(File.Open(fileN, FileMode.Open));
            }

            for (var j = 0; j < simLength; j++)
            {
                var temp = "";

                for (var k = 0; k < nvars - 1; k++)
                {
                    // Columns follow factor order 1..nvars, which is the order the inverse matrix
                    // expects.
                    temp += binreaders[k].ReadDouble().ToString(CultureInfo.InvariantCulture) + ",";
                }

                temp += binreaders[nvars - 1].ReadDouble().ToString(CultureInfo.InvariantCulture);
                tempwriter.Write(temp);
            }

            for (var i = 0; i < nvars; i++)
            {
                binreaders[i].Close();
            }

            tempwriter.Close();
        }
        
        /// <summary>
        ///   Obtain the combination matrix
        /// </summary>
        private static void GetFactorsCombinationMatrix()
        {
            // The file needs at least numSim lines with at least nvars fields each. A short file
            // makes ReadLine return null, and a short line throws IndexOutOfRangeException.
            string path = BasePath + SgsStorageFoder.TempSimFolderPath;
            string filename = "CombinationMatrix.csv";

            string filepath = Path.Combine(path, filename);

            if (!File.Exists(filepath))
            {
                throw new System.ArgumentException("Data transformation file does not exist!");
            }

            CombinationMatrix = new double[numSim, nvars];
            var iline = new string[nvars];
            var csv = new StreamReader(filepath);

            for (var i = 0; i < numSim; i++)
            {
                iline = csv.ReadLine().Split(',');
                for (var j = 0; j < nvars; j++)
                {
                    // An unparsable entry stays 0, which later selects file suffix "sim-1".
                    double.TryParse(iline[j], out CombinationMatrix[i, j]);
                }
            }

            csv.Close();
        }

        /// <summary>
        ///   Back transform a realisation
        /// </summary>
        /// <param name="isim">
        /// The isim.
        /// </param>
        /// <param name="invGPCA">
        /// The inv gpca.
        /// </param>
        private static void InverseOneSim_(int isim, InverseGPCAHelper invGPCA)
        {
            // Same file ping-pong as InverseOneSim. This variant does not consult key, so every
            // row, unestimated ones included, goes through the transform.
            PutAllFactorInOneFile(isim);
            intermediateFile = "intermediateFile";

            var fileIntermed = Path.Combine(BasePath + tempsimfolder, intermediateFile);
            allfactorFile = "allFactorSim";

            var fileIn1 = Path.Combine(BasePath + tempsimfolder, allfactorFile);

            for (var j = nIter - 1; j >= 0; j--)
            {
                var tempreader = new BinaryReader(File.Open(fileIn1, FileMode.Open));
                var tempwriter = new BinaryWriter(File.Open(fileIntermed, FileMode.Create));

                Xk = invGPCA.GetXkArray(j + 1);
                invM = invGPCA.GetInverseMatrix(j + 1);

                for (var i = 0; i < simLength; i++)
                {
                    var iread = tempreader.ReadString();
                    var buffer1 = iread.Split(',');

                    var istr = "";
                    var temp = new double[1, nvars];

                    for (var k = 0; k < nvars; k++)
                    {
                        double.TryParse(buffer1[k], NumberStyles.Float, CultureInfo.InvariantCulture, out temp[0, k]);
                    }

                    temp = MatrixOperations.MatMult(temp, invM);
                    for (var k = 0; k < nvars; k++)
                    {
                        var tempGausTable = MatrixOperations.CopyColumn(k, Xk);
                        var temp1 = temp[0, k];

                        // Uses column k of Xk against the helper's single gaussTab for all
                        // variables, rather than a per-iteration phiXk.
                        temp[0, k] = PpmtUtils.Backtr(temp1, tempGausTable, invGPCA.gaussTab, tempGausTable[0], tempGausTable[tabLength - 1], 1, 1, 1, 1);

                        if (k < nvars - 1)
                        {
                            istr += temp[0, k].ToString(CultureInfo.InvariantCulture) + ",";
                        }
                        else
                        {
                            istr += temp[0, k].ToString(CultureInfo.InvariantCulture);
                        }
                    }

                    tempwriter.Write(istr);
                }

                tempwriter.Close();
                tempreader.Close();

                #region switchFileName

                if (j > 0)
                {
                    var tempfn = fileIn1;
                    fileIn1 = fileIntermed;
                    fileIntermed = tempfn;
                }

                #endregion
            }

            var simName = Path.Combine(BasePath + simfolder, "s" + isim);
            File.Copy(fileIntermed, simName, true);
        }

        public static BinaryReader reader1;

        public static BinaryReader reader2;

        public static BinaryReader reader3;

        public static BinaryReader reader4;

        public static BinaryReader reader5;

        public static BinaryReader reader6;

        public static BinaryReader reader7;

        public static BinaryReader reader8;

        public static BinaryReader reader9;

        public static BinaryReader reader10;

        public static BinaryReader reader11;

        public static BinaryReader reader12;

        public static BinaryReader reader13;

        public static BinaryReader reader14;

        public static BinaryReader reader15;

        public static BinaryReader reader16;

        public static BinaryReader reader17;

        public static BinaryReader reader18;

        public static BinaryReader reader19;

        public static BinaryReader reader20;

        private static string tempsimfolder = SgsStorageFoder.TempSimFolderPath;

        public static string BasePath;
        
        private static string simfolder = SgsStorageFoder.SimFolderPath;

        private static string intermediateFile = "intermediateFile";
        private static string allfactorFile = "allFactorSim";
        /// <summary>
        /// The initializer copies the reader1..reader20 fields while they are still null, so this
        /// is 20 empty slots that get filled per call. This caps nvars at 20. All state is static,
        /// so two back transforms must not run at the same time.
        /// </summary>
        public static BinaryReader[] binreaders = new BinaryReader[20] {
           reader1, reader2, reader3, reader4, reader5, reader6, reader7, reader8, reader9, reader10,
           reader11, reader12, reader13, reader14, reader15, reader16, reader17, reader18, reader19,
           reader20
          };

        #endregion
    }

    /// <summary>
    /// The inverse gpca used for progress report.
    /// </summary>
    public class InverseGPCAUsedForProgressReport
    {
        #region Static Fields

        /// <summary>
        ///   X table lookup
        /// </summary>
        private static double[,] Xk;

        /// <summary>
        ///   Cdf table lookup
        /// </summary>
        private static double[,] phiXk;

        /// <summary>
        ///   inverse eigenvector matrix
        /// </summary>
        private static double[,] invM;

        /// <summary>
        ///   num variables
        /// </summary>
        private static int nvars;

        /// <summary>
        ///   num iterations
        /// </summary>
        private static int nIter;

        /// <summary>
        ///   number values per realisation
        /// </summary>
        private static int simLength;

        /// <summary>
        ///   length of lookup table
        /// </summary>
        private static int tabLength;

        /// <summary>
        ///   domain of interest
        /// </summary>
        private static string domain;

        /// <summary>
        ///   number of realisations
        /// </summary>
        private static int numSim;

        /// <summary>
        ///   Combination matrix
        /// </summary>
        private static double[,] CombinationMatrix;

        /// <summary>
        ///   unestimated flag values
        /// </summary>
        private static int[] key;

        /// <summary>
        ///   tail parameter
        /// </summary>
        private static double cpow;

        /// <summary>
        ///   tail parameter
        /// </summary>
        private static double lambda;

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Assign the indices of the unestimated array elements (for back transformation)
        /// </summary>
        /// <param name="nvars">
        /// The nvars.
        /// </param>
        /// <param name="key">
        /// The key.
        /// </param>
        /// <param name="basePath">
        /// The base path.
        /// </param>
        public static void AssingUnestimateLocations(int nvars, ref int[] key, string basePath)
        {
            // Sets the BasePath that the other public methods in this class use, so this must be
            // called first.
            BasePath = basePath;

            for (var i = 0; i < nvars; i++)
              {
                var fileN = Path.Combine(BasePath + tempsimfolder, "F" + (i + 1) + "sim0");

                var tempreader = new BinaryReader(File.Open(fileN, FileMode.Open));

                for (var j = 0; j < key.Length; j++)
                {
                    // Marks are only ever set to -1 and never cleared, so a location flagged by
                    // any factor stays flagged.
                    if (tempreader.ReadDouble() < -98.9999)
                    {
                        key[j] = -1;
                    }
                }

                tempreader.Close();
            }
        } // AssingUnestimateLocations

        /// <summary>
        /// Obtain the combination matrix.
        /// </summary>
        /// <param name="numsim">
        /// The numsim.
        /// </param>
        /// <param name="nvars">
        /// The nvars.
        /// </param>
        /// <param name="CombinationMatrix">
        /// The combination matrix.
        /// </param>
        public static void GetFactorsCombinationMatrix(int numsim, int nvars, ref double[,] CombinationMatrix)
        {
            // The caller allocates CombinationMatrix with at least numsim by nvars cells. BasePath
            // must already be set.
            var path = SgsStorageFoder.TempSimFolderPath;
            const string Filename = "CombinationMatrix.csv";

            var filepath = Path.Combine(BasePath + path, Filename);

            if (!File.Exists(filepath))
            {
                throw new System.ArgumentException("Data transformation file does not exist!");
            }

            var iline = new string[nvars];
            var csv = new StreamReader(filepath);

            for (var i = 0; i < numsim; i++)
            {
                iline = csv.ReadLine().Split(',');
                for (var j = 0; j < nvars; j++)
                {
                    double.TryParse(iline[j], out CombinationMatrix[i, j]);
                }
            }

            csv.Close();
        } // GetFactorsCombinationMatrix

        /// <summary>
        /// Back transform an iteration
        /// </summary>
        /// <param name="j">
        /// The j.
        /// </param>
        /// <param name="invGPCA">
        /// The inv gpca.
        /// </param>
        /// <param name="key">
        /// The key.
        /// </param>
        /// <param name="tmpreader">
        /// The tmpreader.
        /// </param>
        /// <param name="tmpwriter">
        /// The tmpwriter.
        /// </param>
        /// <param name="unest">
        /// The unest.
        /// </param>
        public static void InverseOneIteration(int j, InverseGPCAHelper invGPCA, int[] key, BinaryReader tmpreader, BinaryWriter tmpwriter, string unest)
        {
            // Undoes the iteration with 0-based index j, using tables j + 1. Callers run j from
            // nIter - 1 down to 0 and swap files between passes.
            int i, k;
            var nvars = invGPCA.nvars;
            var simLength = invGPCA.simLength;
            var tabLength = invGPCA.tabLength;
            // Reused across rows. Every estimated row overwrites all nvars entries before use.
            double[,] temp = new double[1, nvars];

            Xk = invGPCA.GetXkArray(j + 1);
            phiXk = invGPCA.GetPhiXkArray(j + 1);
            invM = invGPCA.GetInverseMatrix(j + 1);

            for (i = 0; i < simLength; i++)
            {
                var iread = tmpreader.ReadString();

                // Unestimated rows keep the sentinel and skip both the rotation and the table
                // lookup.
                var istr0 = unest;
                if (key[i] > -1)
                {
                    var buffer1 = iread.Split(',');

                    istr0 = string.Empty;
                    for (k = 0; k < nvars; k++)
                    {
                        double.TryParse(buffer1[k], NumberStyles.Float, CultureInfo.InvariantCulture, out temp[0, k]);
                    }

                    temp = MatrixOperations.MatrixProduct(temp, invM);
                    for (k = 0; k < nvars; k++)
                      {
                        var temp1 = temp[0, k];

                        temp[0, k] = Backtr(k, temp1, Xk, phiXk, Xk[0, k], Xk[tabLength - 1, k], 1, 1, 1, 1);

                        if (k < nvars - 1)
                        {
                            istr0 += temp[0, k].ToString(CultureInfo.InvariantCulture) + ",";
                        }
                        else
                        {
                            istr0 += temp[0, k].ToString(CultureInfo.InvariantCulture);
                        }
                      }
                }

                tmpwriter.Write(istr0);
            }

            // Both streams are closed here, so the caller must open fresh ones for each pass.
            tmpreader.Close();
            tmpwriter.Close();
        } // InverseOneIteration

        /// <summary>
        /// put all the factors of a realisation into one file
        /// </summary>
        /// <param name="isim">
        /// the isim
        /// </param>
        /// <param name="nvars">
        /// The nvars.
        /// </param>
        /// <param name="CombinationMatrix">
        /// The combination matrix.
        /// </param>
        /// <param name="invGPCA">
        /// The inv gpca.
        /// </param>
        public static void PutAllFactorInOneFile(int isim, int nvars, double[,] CombinationMatrix, InverseGPCAHelper invGPCA)
        {
            var simIdx = new string[nvars];

            //// consider -1s
            for (var i = 0; i < nvars; i++)
            {
                // Entries are 1-based realisation numbers, e.g. 3 selects "sim2". Non-whole
                // entries produce file names that will not match.
                simIdx[i] = (CombinationMatrix[isim, i] - 1).ToString();
            }

            var fileTmpout = Path.Combine(BasePath + tempsimfolder, "allFactorSim");
            var tempwriter = new BinaryWriter(File.Open(fileTmpout, FileMode.Create));

            for (var i = 0; i < nvars; i++)
            {
                var fileN = Path.Combine(BasePath + tempsimfolder, "F" + (i + 1) + "sim" + simIdx[i]);

                binreaders[i] = new BinaryReader(File.Open(fileN, FileMode.Open));
            }

            // Each factor file must hold at least invGPCA.simLength doubles.
            for (var j = 0; j < invGPCA.simLength; j++)
              {
                var temp = "";
                for (var k = 0; k < nvars - 1; k++)
                {
                    temp += binreaders[k].ReadDouble().ToString(CultureInfo.InvariantCulture) + ",";
                }

                temp += binreaders[nvars - 1].ReadDouble().ToString(CultureInfo.InvariantCulture);
                tempwriter.Write(temp);
              }

            for (var ivar = 0; ivar < nvars; ivar++)
                binreaders[ivar].Close();

            tempwriter.Close();
        } // PutAllFactorInOneFile

        #endregion

        #region Methods

        /// <summary>
        /// Back transform a single variable
        /// </summary>
        /// <param name="ivar">
        /// The ivar.
        /// </param>
        /// <param name="vrgs">
        /// The vrgs.
        /// </param>
        /// <param name="vr">
        /// The vr.
        /// </param>
        /// <param name="vrg">
        /// The vrg.
        /// </param>
        /// <param name="zmin">
        /// The zmin.
        /// </param>
        /// <param name="zmax">
        /// The zmax.
        /// </param>
        /// <param name="ltail">
        /// The ltail.
        /// </param>
        /// <param name="ltpar">
        /// The ltpar.
        /// </param>
        /// <param name="utail">
        /// The utail.
        /// </param>
        /// <param name="utpar">
        /// The utpar.
        /// </param>
        /// <returns>
        /// The <see cref="double"/>.
        /// </returns>
        private static double Backtr(int ivar, double vrgs, double[,] vr, double[,] vrg, double zmin, double zmax, int ltail, double ltpar, int utail, double utpar)
        {
            // Variable that will hold the back transform
            double backtrRet = 0;
        
            var n = vr.GetLength(0);
        
            if (vrgs <= vrg[0, ivar])
            {
                backtrRet = vr[0, ivar];
                if (ltail == 1)
                {
                    backtrRet = GslibUtils.Powint(0, PpmtUtils.SnormCdf(vrg[0, ivar]), zmin, vr[0, ivar], PpmtUtils.SnormCdf(vrgs), 1);
                }
                else if (ltail == 2)
                {
                    cpow = 1d / ltpar;
                    backtrRet = GslibUtils.Powint(0, PpmtUtils.SnormCdf(vrg[0, ivar]), zmin, vr[0, ivar], PpmtUtils.SnormCdf(vrgs), cpow);
                }
            }
            else
            {
                int j;
                if (vrgs >= vrg[n - 1, ivar])
                {
                    backtrRet = vr[n - 1, ivar];
                    if (utail == 1)
                    {
                        backtrRet = GslibUtils.Powint(PpmtUtils.SnormCdf(vrg[n - 1, ivar]), 1, vr[n - 1, ivar], zmax, PpmtUtils.SnormCdf(vrgs), 1);
                    }
                    else if (utail == 2)
                    {
                        cpow = 1d / utpar;
                        backtrRet = GslibUtils.Powint(PpmtUtils.SnormCdf(vrg[n - 1, ivar]), 1, vr[n - 1, ivar], zmax, PpmtUtils.SnormCdf(vrgs), cpow);
                    }
                    else if (utail == 4)
                    {
                        // At the last table point the result equals vr[n - 1, ivar], so the tail
                        // joins the table continuously.
                        lambda = System.Math.Pow(vr[n - 1, ivar], utpar) * (1 - PpmtUtils.SnormCdf(vrg[n - 1, ivar]));

                        var temp = lambda / (1.0 - PpmtUtils.SnormCdf(vrgs));
                        var cpow2 = 1 / utpar;
                        backtrRet = System.Math.Pow(temp, cpow2);
                    }
                }
                else
                {
                    j = Locate(ivar, vrg, n, 0, n - 1, vrgs);
                    // Keeps j + 1 a valid row index.
                    j = System.Math.Max(System.Math.Min(n - 2, j), 0);
                    backtrRet = GslibUtils.Powint(vrg[j, ivar], vrg[j + 1, ivar], vr[j, ivar], vr[j + 1, ivar], vrgs, 1);
                }
            }
        
            return backtrRet;
        }

        // Backtr
        /// <summary>
        /// Back transform a row
        /// </summary>
        /// <param name="row">
        /// The row.
        /// </param>
        /// <param name="transMat">
        /// The trans mat.
        /// </param>
        private static void BackTransformOneRow(ref double[,] row, double[,] transMat)
        {
            if (!IsUnestimated(row))
            {
                row = MatrixOperations.MatrixProduct(row, transMat);
            }
            else
            {
                for (var i = 0; i < nvars; i++)
                {
                    row[0, i] = -99;
                }
            }
        }

        // BackTransformOneRow
        /// <summary>
        ///   Get the two dimensional inverse matrix
        /// </summary>
        /// <param name="inmat">
        /// The inmat.
        /// </param>
        /// <param name="iter">
        /// The iter.
        /// </param>
        /// <returns>
        /// The <see cref="double[,]"/>.
        /// </returns>
        private static double[,] Get2DInverseMat(double[,,] inmat, int iter)
        {
            var outmat2d = new double[nvars, nvars];
            for (var ivar = 0; ivar < nvars; ivar++)
            {
                for (var jvar = 0; jvar < nvars; jvar++)
                {
                    outmat2d[ivar, jvar] = inmat[ivar, jvar, iter];
                }
            }

            return outmat2d;
        }

        // Get2DInverseMat
        /// <summary>
        /// Get a lookup table
        /// </summary>
        /// <param name="inArray">
        /// The in array.
        /// </param>
        /// <param name="ivar">
        /// The ivar.
        /// </param>
        /// <param name="iter">
        /// The iter.
        /// </param>
        /// <returns>
        /// The <see cref="double[]"/>.
        /// </returns>
        private static double[] GetLookupTable(double[,,] inArray, int ivar, int iter)
        {
            var lookupTable = new double[tabLength];
            for (var i = 0; i < tabLength; i++)
            {
                lookupTable[i] = inArray[i, ivar, iter];
            }

            return lookupTable;
        }

        // GetLookupTable
        /// <summary>
        /// Find the nearest values for back transforming.
        /// </summary>
        /// <param name="ivar">
        /// The ivar.
        /// </param>
        /// <param name="xx">
        /// The xx.
        /// </param>
        /// <param name="n">
        /// The n.
        /// </param>
        /// <param name="istart">
        /// The istart.
        /// </param>
        /// <param name="iend">
        /// The iend.
        /// </param>
        /// <param name="x">
        /// The x.
        /// </param>
        /// <returns>
        /// The <see cref="int"/>.
        /// </returns>
        private static int Locate(int ivar, double[,] xx, int n, int istart, int iend, double x)
        {
            // Find neighboring interpretation intervals:
            if (istart <= iend && !(x < xx[istart, ivar]))
            {
                if (x > xx[iend, ivar])
                {
                    return iend;
                }
                    
                    while (istart + 1 < iend)
                    {
                        var imid = (istart + iend) >> 1;
                        
                        // Either binary or linear search
                        if (x < xx[imid, ivar])
                        {
                            iend = imid;
                        }
                        else
                        {
                            istart = imid;
                        }
                    }

                    // Returns the lower bracket index, or iend when x equals xx[iend] exactly.
                    return iend >= n || xx[iend, ivar] != x ? iend - 1 : iend;
            }
      
            return istart;
        }

        // Locate
        /// <summary>
        /// Is the location unestimated?
        /// </summary>
        /// <param name="row">
        /// The row.
        /// </param>
        /// <returns>
        /// Estimated or not
        /// </returns>
        private static bool IsUnestimated(double[,] row)
        {
            var isUnest = false;
            for (var j = 0; j < nvars; j++)
            {
                if (row[0, j] < -98.9999)
                {
                    isUnest = true;
                }
            }

            return isUnest;
        }

        public static BinaryReader reader1;

        public static BinaryReader reader2;

        public static BinaryReader reader3;

        public static BinaryReader reader4;

        public static BinaryReader reader5;

        public static BinaryReader reader6;

        public static BinaryReader reader7;

        public static BinaryReader reader8;

        public static BinaryReader reader9;

        public static BinaryReader reader10;

        public static BinaryReader reader11;

        public static BinaryReader reader12;

        public static BinaryReader reader13;

        public static BinaryReader reader14;

        public static BinaryReader reader15;

        public static BinaryReader reader16;

        public static BinaryReader reader17;

        public static BinaryReader reader18;

        public static BinaryReader reader19;

        public static BinaryReader reader20;

        private static string tempsimfolder = SgsStorageFoder.TempSimFolderPath;

        public static string BasePath;

        private static string simfolder = SgsStorageFoder.SimFolderPath;

        private static string intermediateFile = "intermediateFile";
        private static string allfactorFile = "allFactorSim";
        /// <summary>
        /// Starts as 20 null slots. nvars must not exceed 20.
        /// </summary>
        public static BinaryReader[] binreaders = new BinaryReader[20] {
           reader1, reader2, reader3, reader4, reader5, reader6, reader7, reader8, reader9, reader10,
           reader11, reader12, reader13, reader14, reader15, reader16, reader17, reader18, reader19,
           reader20
          };

        #endregion

    } // InverseGPCAUsedForProgressReport
}
