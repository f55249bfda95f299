/*
 * Converts simulated multivariate factor realizations back into original variable units and stores
 * one result file per realization. BackTransFormSimulation loads a BppmtHelper and copies its
 * counts into static fields. It then builds the key mask of unestimated rows from each variable's
 * realization-0 factor file. For each realization it reads the factor files chosen by
 * CombinationMatrix, runs them through PpmtB and writes the rows to file s{isim}. All methods
 * share the static fields, so BackTransFormSimulation must run before GetOneSimAllAssay, and -99
 * marks unestimated entries throughout.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using Dranoro.Supervisor.Core.Math.MultipleLinearRegression;

namespace  Dranoro.Supervisor.Core.Math.Variography.Sgs.Multivariate
{
    /// <summary>
    /// Main code.
    /// </summary>
    public class BppmtCalculator
    {
        /// <summary>
        /// Scratch bounds that are reset from the first and last entries of each lookup table just
        /// before it is used, so no value carries over between Backtr calls.
        /// </summary>
        private static double zmin, zmax;
        /// <summary>
        /// Copied from the helper in BackTransFormSimulation; every other method sizes its arrays
        /// and loops from these counts, so they are zero until that call has run.
        /// </summary>
        private static int nvars, ndata, nppmtRow, numIters, numSim;
        /// <summary>
        /// Filled by GenerateN01Dist with one value per output row and read by Trans.
        /// </summary>
        private static double[] tval;
        private static string Domain;
        private static BppmtHelper bppmt;
        public static double[,] CombinationMatrix;
        /// <summary>
        /// One entry per output row: 0 means estimated and -1 means some variable's factor was
        /// unestimated; the tests use &gt; -0.9, so only these two values are distinguished.
        /// </summary>
        private static int[] key;
        private static string BasePath;
        /// <summary>
        /// Tail options and parameters passed unchanged to every Backtr call, for both the lower
        /// and the upper end.
        /// </summary>
        private static int utail = 2;
        private static double utpar = 1.95;
        private static int ltail = 2;
        private static double ltpar = 1.95;
        /// <summary>
        /// Single-element array passed by Trans into the remaining ref slots of Dsortem.
        /// </summary>
        private static double[] dum = new double[1];

        /// <summary>
        ///  Calculate backtranformations variables
        /// </summary>
        /// <param name="bppmtParms">Input variablitity parameters</param>
        /// <param name="ppmtSimResult">Results from ppmtSimValidation that are used for back transformation</param>
        /// <param name="basePath">The base path parameter for the backend file storage.</param>
        public static void BackTransFormSimulation(BppmtParms bppmtParms, PpmtSimValidation ppmtSimResult, string basePath)
        {
            // The helper must be built first because all counts, transform tables and coordinates
            // used later come from it.
            bppmt = new BppmtHelper(bppmtParms, ppmtSimResult, basePath);
            nvars = bppmt.nvars;
            ndata = bppmt.ndata;
            nppmtRow = bppmt.numInputRow;
            numIters = bppmt.numIters;
            numSim = bppmt.numSim;
            Domain = bppmt.Domain;
            BasePath = basePath;
            // Allocated zero-filled, so every row counts as estimated until
            // AssingUnestimateLocations marks it; this must precede the loop because PpmtB reads
            // key.
            key = new int[nppmtRow];
            AssingUnestimateLocations();
            double[,] rowCombinationVariables, anisimvar;
            // Each realization is read, back-transformed and written on its own, and its output
            // file s{isim} is recreated each time.
            for (int isim = 0; isim < numSim; isim++)
            {
                //Get the realization
                rowCombinationVariables = BinaryGetOneSimCombinationFactorsNoCoor(isim);
                anisimvar = PpmtB(bppmt, rowCombinationVariables);
                //Write back each backtransform sim's variables
                BinaryWriteOneSimAllVar(isim, anisimvar);
            }

        }

        /// <summary>
        /// Same per-realization step as the loop in BackTransFormSimulation, but it reads the
        /// factors through ppmtSimResult instead of the combination files.
        /// </summary>
        private static void Calculation(int isim, PpmtSimValidation ppmtSimResult)
        {
            double[,] rowCombinationVariables = ppmtSimResult.BinaryGetOneSimAllFactorsNoCoor(isim);
            double[,] anisimvar = PpmtB(bppmt, rowCombinationVariables);
            //Write back each backtransform sim's variables
            BinaryWriteOneSimAllVar(isim, anisimvar);
        }


        /// <summary>
        /// Reads back the file written by BinaryWriteOneSimAllVar: nppmtRow length-prefixed
        /// strings, each holding nvars comma-separated values in invariant culture, and pairs row i
        /// with the helper's coordinates at index i.
        /// </summary>
        public static IEnumerable<PostSimResult> GetOneSimAllAssay(int isim)
        {
            var resultFolder = BasePath + SgsStorageFoder.SimFolderPath;
            string file = "s" + Convert.ToString(isim);
            string resultFile = Path.Combine(resultFolder, file);
            if (!File.Exists(resultFile))
            {
                throw new ArgumentException("Simulation file " + resultFile + " does not exist!");
            }
            List<PostSimResult> listResult = new List<PostSimResult>();
            BinaryReader simulation = new BinaryReader(File.Open(resultFile, FileMode.Open));
            string[] line;
            double[] vr = new double[nvars];
            for (int i = 0; i < nppmtRow; i++)
            {
                line = simulation.ReadString().Split(new[] { ',' });
                for (int j = 0; j < nvars; j++)
                {
                    // If a field fails to parse, TryParse leaves vr[j] at 0.
                    double.TryParse(line[j], NumberStyles.Float, CultureInfo.InvariantCulture, out vr[j]);
                }
                listResult.Add(new PostSimResult(bppmt.X[i], bppmt.Y[i], bppmt.Z[i], Domain, vr));
            }
            simulation.Close();
            return listResult;
        }

        /// <summary>
        /// Reverses the forward transform chain on every row. It applies Backtr to the factors,
        /// then Csinv if spatial decorrelation is on, then each iteration's projection from last to
        /// first, then Sinv, and finally Backtr against each variable's zd table; rows flagged in
        /// key stay -99 at every matrix step.
        /// </summary>
        private static double[,] PpmtB(BppmtHelper bppmt, double[,] factors)
        {
            double[,] Amat = new double[nppmtRow, nvars];
            double[,] a = new double[1, nvars];
            double[,] a3 = new double[1, nvars];
            double[,] b = new double[1, nvars];
            double[] temp;

            //       **** Back transform the PM data  ****

            BackTransPpmtFactors(bppmt, factors, ref Amat);

            // **** Transform back to orthogonal space ****
            double[,] a2 = MatrixOperations.CopyMatrix(Amat);
            // Each estimated row is multiplied by Csinv, and flagged rows are set to -99 so the
            // later sentinel checks skip them.
            if (bppmt.spatialDecorrelation)
            {
                for (int i = 0; i < nppmtRow; i++)
                {
                    if (key[i] > -0.9)
                    {
                        b = CopyOnerowMatrix(a2, i);
                        b = MatrixOperations.MatrixProduct(b, bppmt.Csinv);
                        for (int j = 0; j < nvars; j++)
                            Amat[i, j] = b[0, j];
                    }
                    else
                    {
                        for (int j = 0; j < nvars; j++)
                            Amat[i, j] = -99;
                    }
                }
                a2 = MatrixOperations.CopyMatrix(Amat);
            }

            //       **** Use the original transformations in reverse ****
            double[,] a1;
            // Iterations are undone newest first. For each icut the row is rotated by that
            // iteration's Us slice, its first column is back-transformed through column icut of
            // pr, and the row is rotated back with the transpose.
            for (int icut = numIters - 1; icut >= 0; icut--)
            {
                a1 = CopyPpmtMatrix(bppmt.Us, icut);
                a = new double[nppmtRow, nvars];
                for (int i = 0; i < nppmtRow; i++)
                {
                    if (key[i] > -0.9)
                    {
                        b = CopyOnerowMatrix(a2, i);
                        b = MatrixOperations.MatrixProduct(b, a1);
                        for (int j = 0; j < nvars; j++)
                            a[i, j] = b[0, j];
                    }
                    else
                    {
                        for (int j = 0; j < nvars; j++)
                            a[i, j] = -99;
                    }
                }

                a2 = MatrixOperations.CopyMatrix(a);
                temp = MatrixOperations.ColCopy(bppmt.pr, icut);
                zmin = temp[0];
                zmax = temp[ndata - 1];
                // Only column 0 is back-transformed; the other columns of a keep their rotated
                // values. This check tests the value's own sentinel instead of key.
                for (int i = 0; i < nppmtRow; i++)
                {
                    a3[0, 0] = a2[i, 0];
                    if (a3[0, 0] > -98.9999)
                    {
                        a[i, 0] = PpmtUtils.Backtr(a3[0, 0], temp, bppmt.snorm, zmin, zmax, ltail, ltpar, utail, utpar);
                    }
                    else
                        a[i, 0] = -99;
                }
                for (int i = 0; i < nppmtRow; i++)
                {
                    if (key[i] > -0.9)
                    {
                        b = CopyOnerowMatrix(a, i);
                        // The inverse rotation uses the transpose of a1, which returns the row to
                        // the space it had before this iteration's rotation.
                        b = MatrixOperations.MatrixProduct(b, MatrixOperations.MatTranspose(a1));
                        for (int j = 0; j < nvars; j++)
                            Amat[i, j] = b[0, j];
                    }
                    else
                    {
                        for (int j = 0; j < nvars; j++)
                            Amat[i, j] = -99;
                    }
                }
                a2 = MatrixOperations.CopyMatrix(Amat);
            }
            temp = null;

            // Last matrix step: each estimated row is multiplied by Sinv.
            for (int i = 0; i < nppmtRow; i++)
            {
                if (key[i] > -0.9)
                {
                    b = CopyOnerowMatrix(a2, i);
                    b = MatrixOperations.MatMult(b, bppmt.Sinv);
                    for (int j = 0; j < nvars; j++)
                        Amat[i, j] = b[0, j];
                }
                else
                {
                    for (int j = 0; j < nvars; j++)
                        Amat[i, j] = -99;
                }
            }
            a2 = MatrixOperations.CopyMatrix(Amat);

            //       **** Back transformation ****
            double[] zArr;
            // Each variable gets a final Backtr against its own zd column and snorm, which yields
            // values in original units.
            for (int ivar = 0; ivar < nvars; ivar++)
            {
                zArr = MatrixOperations.ColCopy(bppmt.zd, ivar);
                zmin = zArr[0];
                zmax = zArr[ndata - 1];
                for (int i = 0; i < nppmtRow; i++)
                {
                    a3[0, 0] = a2[i, ivar];
                    if (a3[0, 0] > -98.9999)
                    {
                        Amat[i, ivar] = PpmtUtils.Backtr(a3[0, 0], zArr, bppmt.snorm, zmin, zmax, ltail, ltpar, utail, utpar);
                    }
                    else
                        Amat[i, ivar] = -99;
                }
            }
            return Amat;

        }

        /// <summary>
        /// Marks in key every row whose realization-0 factor file holds a value below -98.9999 for
        /// any variable; only realization 0 is read, so every realization uses the same mask.
        /// </summary>
        private static void AssingUnestimateLocations()
        {
            var tempFile = BasePath + SgsStorageFoder.TempSimFolderPath;
            string sfinCheckFilename;
            // Every file is checked before any is opened, so a missing file throws before key is
            // changed.
            for (int ivar = 0; ivar < nvars; ivar++)
            {
                sfinCheckFilename = Path.Combine(tempFile, "F" + (ivar + 1).ToString() + "sim0");
                if (!File.Exists(sfinCheckFilename))
                {
                    throw new ArgumentException("Simulation factor" + sfinCheckFilename + " does not exist!");
                }
            }
            for (int ivar = 0; ivar < nvars; ivar++)
            {
                sfinCheckFilename = Path.Combine(tempFile, "F" + (ivar + 1).ToString() + "sim0");
                BinaryReader sfinCheck = new BinaryReader(File.Open(sfinCheckFilename, FileMode.Open));
                // Each file must hold at least nppmtRow doubles; fewer makes ReadDouble throw at
                // end of stream.
                for (int i = 0; i < nppmtRow; i++)
                {
                    double tt = sfinCheck.ReadDouble();
                    if (tt < -98.9999)
                    {
                        key[i] = -1;
                    }
                }
                sfinCheck.Close();
            }
        }

        /// <summary>
        /// Writes into x, column by column, the Backtr of each factor against that variable's zd2
        /// column and the yd2 values; factors below -98.9999 become -99.
        /// </summary>
        private static void BackTransPpmtFactors(BppmtHelper input, double[,] factors, ref double[,] x)
        {
            //	**** Back transform the PM data  ****
            double[] temp;
            for (int ivar = 0; ivar < nvars; ivar++)
            {
                temp = MatrixOperations.ColCopy(input.zd2, ivar);
                zmin = temp[0];
                zmax = temp[ndata - 1];
                for (int i = 0; i < nppmtRow; i++)
                {
                    if (factors[i, ivar] > -98.9999)
                        x[i, ivar] = PpmtUtils.Backtr(factors[i, ivar], temp, input.yd2, zmin, zmax, ltail, ltpar, utail, utpar);
                    else
                        x[i, ivar] = -99;
                }
            }
        }

        /// <summary>
        /// Returns true if any of the row's nvars entries is below -98.9999.
        /// </summary>
        private static bool IsUnestimated(double[,] row)
        {
            bool falg = false;
            for (int i = 0; i < nvars; i++)
            {
                if (row[0, i] < -98.9999)
                    falg = true;
            }
            return falg;
        }

        /// <summary>
        /// Replaces row with its product by transMat, or sets every entry to -99 when any entry is
        /// unestimated.
        /// </summary>
        private static void BackTransformOneRow(ref double[,] row, double[,] transMat)
        {
            if (!IsUnestimated(row))
            {
                row = MatrixOperations.MatrixProduct(row, transMat);
            }
            else
            {
                for (int i = 0; i < nvars; i++)
                {
                    row[0, i] = -99;
                }
            }
        }

        private static double[,] CopyOnerowMatrix(double[,] A, int rowIndex)
        {
            double[,] R = new double[1, A.GetLength(1)];
            for (int j = 0; j < A.GetLength(1); j++)
                R[0, j] = A[rowIndex, j];
            return R;
        }

        /// <summary>
        /// Extracts the nvars by nvars slice k of a three-dimensional array.
        /// </summary>
        private static double[,] CopyPpmtMatrix(double[,,] inMat, int k)
        {
            // uses inMat[jvar, kvar, k], jvar = 0...,nvars-1
            double[,] outMat = new double[nvars, nvars];
            for (int jvar = 0; jvar < nvars; jvar++)
            {
                for (int kvar = 0; kvar < nvars; kvar++)
                {
                    outMat[jvar, kvar] = inMat[jvar, kvar, k];
                }
            }
            return outMat;
        }

        /// <summary>
        /// Fills tval with nppmtRow values, each half of SnormInv applied to the sum of the current
        /// and the previous cumulative step of size 1/nppmtRow.
        /// </summary>
        private static void GenerateN01Dist()
        {
            tval = new double[nppmtRow];
            double prop1 = 0.0;
            double pr = 0.0;
            double pinc = (1.0) / (double)nppmtRow;
            for (int i = 0; i < nppmtRow; i++)
            {
                pr += pinc;
                tval[i] = PpmtUtils.SnormInv(pr + prop1) * 5e-1;
                prop1 = pr;
            }
        }

        /// <summary>
        /// Returns an nppmtRow by nvars matrix whose column i holds the realization of variable i
        /// chosen by row isim of the helper's CombinationMatrix. An empty BasePath falls back to
        /// SgsStorageFoder.BasePath.
        /// </summary>
        public static double[,] BinaryGetOneSimCombinationFactorsNoCoor(int isim)
        {
            string pmFoder = string.IsNullOrEmpty(BasePath) ? SgsStorageFoder.BasePath : BasePath;
            var tempSimFolderPath = pmFoder + SgsStorageFoder.TempSimFolderPath;
            string resultFactor;
            string file;
            string[] factor = new string[nvars];
            //Transform the ppmt variable strings into a collection of factor names
            for (int i = 0; i < nvars; i++)
            {
                // Entries are 1-based realization numbers: an entry of 3 for variable 1 selects
                // file F1sim2.
                factor[i] = (bppmt.CombinationMatrix[isim, i] - 1).ToString();
            }
            // All files are checked before any is read, so a missing one throws before partial
            // data is loaded.
            for (int i = 0; i < nvars; i++)
            {
                // The files are checked using the name with a capital F, and the read below
                // opens the same name with a capital F.
                file = "F" + Convert.ToString(i + 1) + "sim" + factor[i];
                resultFactor = Path.Combine(tempSimFolderPath, file);
                if (!File.Exists(resultFactor))
                {
                    throw new ArgumentException("Simulation factor " + resultFactor + " does not exist");
                }
            }
            //Read in the result of all simulation realization of the variable used in the combination variable 
            double[,] density = new double[nppmtRow, nvars];
            for (int i = 0; i < nvars; i++)
            {
                file = "F" + Convert.ToString(i + 1) + "sim" + factor[i];
                resultFactor = Path.Combine(tempSimFolderPath, file);
                using (BinaryReader rowdata = new BinaryReader(File.Open(resultFactor, FileMode.Open)))
                {
                    for (int j = 0; j < nppmtRow; j++)
                    {
                        density[j, i] = rowdata.ReadDouble();
                    }
                    rowdata.Close();
                }
            }
            return density;
        }

        private static void Trans(ref double[] ppmtArr)
        {
            double[] rank = new double[nppmtRow];
            for (int i = 0; i < nppmtRow; i++)
                rank[i] = i;

            PpmtUtils.Dsortem(0, nppmtRow, ref ppmtArr, 1, ref rank, ref dum,
                    ref dum, ref dum, ref dum, ref dum, ref dum);

            for (int j = 0; j < nppmtRow; j++)
                ppmtArr[(int)rank[j]] = tval[(int)rank[j]];
        }

        /// <summary>
        /// Writes each variable of one realization to its own file s{isim}Var{n} as nppmtRow raw
        /// doubles.
        /// </summary>
        private static void WriteBackTransformSim(int isim, double[,] sim)
        {
            string sfout = BasePath + SgsStorageFoder.SimFolderPath;
            if (!Directory.Exists(sfout))
            {
                Directory.CreateDirectory(sfout);
            }
            string file;
            for (int i = 0; i < nvars; i++)
            {
                file = "s" + Convert.ToString(isim) + "Var" + Convert.ToString(i + 1);
                BinaryWriter single = new BinaryWriter(File.Open(Path.Combine(sfout, file), FileMode.Create));
                for (int j = 0; j < nppmtRow; j++)
                {
                    single.Write(sim[j, i]);
                }
                single.Close();
            }
        }

        /// <summary>
        /// Writes the same row layout as BinaryWriteOneSimAllVar, but as text lines formatted with
        /// the current culture.
        /// </summary>
        private static void AscciWriteOneSimAllVar(int isim, double[,] sim)
        {
            string sfout = BasePath + SgsStorageFoder.SimFolderPath;
            if (!Directory.Exists(sfout))
            {
                Directory.CreateDirectory(sfout);
            }
            string file = "s" + Convert.ToString(isim);
            StreamWriter anisim = new StreamWriter(Path.Combine(sfout, file));
            for (int i = 0; i < nppmtRow; i++)
            {
                for (int j = 0; j < nvars - 1; j++)
                {
                    anisim.Write(sim[i, j] + ",");
                }
                anisim.WriteLine(sim[i, nvars - 1]);
            }
            anisim.Close();
        }

        /// <summary>
        /// Writes one length-prefixed string per row, nvars values joined by commas in invariant
        /// culture, which is the layout GetOneSimAllAssay reads.
        /// </summary>
        private static void BinaryWriteOneSimAllVar(int isim, double[,] sim)
        {
            string sfout = BasePath + SgsStorageFoder.SimFolderPath;
            if (!Directory.Exists(sfout))
            {
                Directory.CreateDirectory(sfout);
            }
            string file = "s" + Convert.ToString(isim);
            BinaryWriter anisim = new BinaryWriter(File.Open(Path.Combine(sfout, file), FileMode.Create));
            for (int i = 0; i < nppmtRow; i++)
            {
                string line = "";
                for (int j = 0; j < nvars - 1; j++)
                {
                    line = line + Convert.ToString(sim[i, j], CultureInfo.InvariantCulture) + ",";
                }
                line += Convert.ToString(sim[i, nvars - 1], CultureInfo.InvariantCulture);
                anisim.Write(line);
            }
            anisim.Close();
        }
    }
}
