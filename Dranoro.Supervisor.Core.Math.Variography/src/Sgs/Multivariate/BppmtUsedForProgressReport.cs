/*
 * Static routines that undo the fitted multivariate transform on simulated factors and move
 * results through binary files in the simulation folders. AssingUnestimateLocations must run
 * first. It sets BasePath, nvars and nppmtRow in static fields used by later calls, and sets key
 * to -1 for each row whose value in any sim0 factor file is below -98.9999. PpmtB chains the
 * inverse steps: factor back-transform, optional spatial recorrelation, projection iterations from
 * last to first, the sphere matrix, then the Gaussian-to-raw back-transform. The public step
 * methods each perform one of these steps. Each step writes -99 where key flags a row or, in the
 * back-transforms, where the input is -98.9999 or less.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using Dranoro.Supervisor.Core.Math.MultipleLinearRegression;
namespace Dranoro.Supervisor.Core.Math.Variography.Sgs.Multivariate
{
    public class BppmtUsedForProgressReport
    { 
        /// <summary>
        /// These tail settings are passed unchanged to every PpmtUtils.Backtr call in this class.
        /// </summary>
        private static int utail = 2;
        private static double utpar = 1.95;
        private static int ltail = 2;
        private static double ltpar = 1.95;
        /// <summary>
        /// Bounds of the current back-transform table, set by BackTransPpmtFactors,
        /// InverseOneIteration and PpmtB just before their Backtr calls.
        /// </summary>
        private static double zmin;
        private static double zmax;
        private static double[] dum=new double[1];
        /// <summary>
        /// nvars and nppmtRow are set by AssingUnestimateLocations and bound loops in several
        /// methods, so they must match the helper passed in.
        /// </summary>
        private static int nvars;
        private static int ndata;
        private static int nppmtRow;
        private static int numIters;
        private static int numSim;
        
        private static string Domain;
        private static BppmtHelper bppmt;
        private static int[] key;

        /// <summary>
        /// Root for every file path here; it is set only by AssingUnestimateLocations.
        /// </summary>
        private static string BasePath;
        /// <summary>
        /// All files F1sim0 to F{nvars}sim0 are checked before any is read, so a missing file
        /// throws before key changes. Each file must then hold at least key.Length doubles. A value
        /// below -98.9999 sets key[j] to -1, and a row already at -1 stays flagged. Example: values
        /// 0.3, -99, 1.1 in F1sim0 and 0.2, 0.4, -99 in F2sim0 flag rows 1 and 2.
        /// </summary>
        public static void AssingUnestimateLocations(int _nvars, ref int[] key, string basePath)
        {
            BasePath = basePath;
            string factorfolder = BasePath + SgsStorageFoder.TempSimFolderPath;
            nppmtRow = key.Length;
            nvars = _nvars;
            for (int i = 0; i < _nvars; i++)
            {
                string filename = @"F" + (i + 1).ToString() + "sim0";
                string Filepath = Path.Combine(factorfolder, filename);
                if (!File.Exists(Filepath))
                {
                    throw new ArgumentException("Simulation factor" + Filepath + " does not exist!");
                }
            }
            for (int i = 0; i < _nvars; i++)
            {
                string filename = @"F" + (i + 1).ToString() + "sim0";
                string Filepath = Path.Combine(factorfolder, filename);
                BinaryReader br = new BinaryReader(File.Open(Filepath, FileMode.Open));
                for (int j = 0; j < key.Length; j++)
                {
                    if (br.ReadDouble() < -98.9999)
                    {
                        key[j] = -1;
                    }
                }
                br.Close();
            }
        }
        /// <summary>
        /// For each variable, uses column j of the sorted zd2 table together with the sorted yd2 to
        /// map factors back. Because the column is sorted, its first and last entries are its
        /// minimum and maximum. x must be at least numInputRow by nvars, and it is written in
        /// place.
        /// </summary>
        public static void BackTransPpmtFactors(BppmtHelper bppmt, double[,] factors, ref double[,] x)
        {

            for (int j = 0; j < bppmt.nvars; j++)
            {
                double[] x1 = MatrixOperations.ColCopy(bppmt.zd2, j);
                zmin = x1[0];
                zmax = x1[bppmt.ndata - 1];
                for (int i = 0; i < bppmt.numInputRow; i++)
                {
                    if (factors[i, j] > -98.9999)
                        x[i, j] = PpmtUtils.Backtr(factors[i, j], x1, bppmt.yd2, zmin, zmax, ltail, ltpar, utail, utpar);//backtrasform factors
                    else
                        x[i, j] = -99.0;
                }
            }
        }
        /// <summary>
        /// Writes file s{isim} in the simulation folder, replacing any earlier file. Each row
        /// becomes one length-prefixed string of the nvars values joined by commas in invariant
        /// culture; for example, row values 1.5, -99 and 2 become "1.5,-99,2". GetOneSimAllAssay
        /// reads this format back.
        /// </summary>
        public static void BinaryWriteOneSimAllVar(int isim, BppmtHelper bppmt, double[,] sim)
        {
            string Folderpath = BasePath + SgsStorageFoder.SimFolderPath;
            if (!Directory.Exists(Folderpath))
            {
                Directory.CreateDirectory(Folderpath);
            }
            string filenamecore = @"s" + Convert.ToString(isim);
            string filename = Path.Combine(Folderpath, filenamecore);
            BinaryWriter bw = new BinaryWriter(File.Open(filename, System.IO.FileMode.Create));
            for (int i = 0; i < bppmt.numInputRow; i++)
            {
                string svarible = "";
                for (int j = 0; j < bppmt.nvars - 1; j++)
                {
                    svarible = svarible + Convert.ToString(sim[i, j], CultureInfo.InvariantCulture) + ",";
                }
                svarible = svarible + Convert.ToString(sim[i, bppmt.nvars - 1], CultureInfo.InvariantCulture);
                bw.Write(svarible);
            }
            bw.Close();
        }
        /// <summary>
        /// Row isim of CombinationMatrix picks, for each variable, which factor realization to
        /// read: the entry minus one is the file suffix, so a row {3, 1} reads F1sim2 and F2sim0.
        /// Every file is checked before any is read. Each file must hold at least numInputRow
        /// doubles, which fill column i.
        /// </summary>
        public static double[,] BinaryGetOneSimCombinationFactorsNoCoor(int isim, BppmtHelper bppmt)
        {
            string filefolder = BasePath + SgsStorageFoder.TempSimFolderPath;
            string filename, filepath;
            string[] drawn = new string[bppmt.nvars];
            for (int i = 0; i < bppmt.nvars; i++)
            {
                drawn[i] = (bppmt.CombinationMatrix[isim, i] - 1).ToString();
            }
            for (int i = 0; i < bppmt.nvars; i++)
            {
                // The existence check and the read below both use the name with a capital F.
                filename = @"F" + Convert.ToString(i + 1) + "sim" + drawn[i];
                filepath = Path.Combine(filefolder, filename);
                if (!File.Exists(filepath))
                {
                    throw new ArgumentException("Simulation factor" + filepath + " does not exist!");
                }
            }
            double[,] factors = new double[bppmt.numInputRow, bppmt.nvars];
            for (int i = 0; i < bppmt.nvars; i++)
            {
                filename = @"F" + Convert.ToString(i + 1) + "sim" + drawn[i];
                filepath = Path.Combine(filefolder, filename);
                using (BinaryReader br = new BinaryReader(File.Open(filepath, FileMode.Open)))
                {
                    for (int j = 0; j < bppmt.numInputRow; j++)
                    {
                        factors[j, i] = br.ReadDouble();

                    }
                    br.Close();
                }
            }
            return factors;
        }
        /// <summary>
        /// Returns row rowIndex as a new 1 by n matrix so it can be multiplied by an n by n matrix.
        /// </summary>
        public static double[,] CopyOnerowMatrix(double[,] A, int rowIndex)
        {
            double[,] B = new double[1, A.GetLength(1)];
            for (int i = 0; i < A.GetLength(1); i++)
            {
                B[0, i] = A[rowIndex, i];
            }
            return B;
        }
        /// <summary>
        /// Undoes iteration iter on xt in three stages. Each valid row is multiplied by that
        /// iteration's matrix, then only the first column is back-transformed using column iter of
        /// pr and snorm, then the row is multiplied by the transpose. Both x and xt end up holding
        /// the result.
        /// </summary>
        public static void InverseOneIteration(int iter, BppmtHelper bppmt, int[] key, double[,] x, ref double[,] xt)
        {

            double[,] Ut = CopyPpmtMatrix(bppmt.Us, iter);

            double[,] z = new double[bppmt.numInputRow, bppmt.nvars];
            for (int ii = 0; ii < bppmt.numInputRow; ii++)
            {
                if (key[ii] > -0.9)
                {
                    double[,] tempXtRow = CopyOnerowMatrix(xt, ii);
                    tempXtRow = MatrixOperations.MatrixProduct(tempXtRow, Ut);
                    for (int m = 0; m < bppmt.nvars; m++)
                    {
                        z[ii, m] = tempXtRow[0, m];
                    }
                }
                else
                {
                    for (int m = 0; m < bppmt.nvars; m++)
                    {

                        z[ii, m] = -99;
                    }
                }
            }

            // xt now holds the projected rows, so the first column can be read from it while z is
            // overwritten; z's other columns keep their projected values for the transpose
            // product.
            xt = MatrixOperations.CopyMatrix(z);

            double[] y1 = MatrixOperations.ColCopy(bppmt.pr, iter);
            zmin = y1[0];
            // The first and last entries of pr's column serve as the bounds; this code does not
            // sort pr.
            zmax = y1[bppmt.ndata - 1];
            for (int ii = 0; ii < bppmt.numInputRow; ii++)
            {
                double testv = xt[ii, 0];
                if (testv > -98.9999)
                    z[ii, 0] = PpmtUtils.Backtr(testv, y1, bppmt.snorm, zmin, zmax, ltail, ltpar, utail, utpar);
                else
                    z[ii, 0] = -99.0;
            }

            for (int ii = 0; ii < bppmt.numInputRow; ii++)
            {
                if (key[ii] > -0.9)
                {
                    double[,] tempXtRow = CopyOnerowMatrix(z, ii);
                    tempXtRow = MatrixOperations.MatrixProduct(tempXtRow, MatrixOperations.MatTranspose(Ut));
                    // The static nvars bounds this loop, so it must equal bppmt.nvars.
                    for (int m = 0; m < nvars; m++)
                    {
                        x[ii, m] = tempXtRow[0, m];
                    }
                }
                else
                {
                    for (int m = 0; m < nvars; m++)
                    {

                        x[ii, m] = -99;
                    }
                 }
            }
            xt = MatrixOperations.CopyMatrix(x);
        }
        /// <summary>
        /// Multiplies each valid row of xt by Sinv into x. Unlike SpatialRecorelation and
        /// InverseOneIteration, this method leaves xt unchanged.
        /// </summary>
        public static void InverseSphere(BppmtHelper bppmt, int[] key, ref double[,] x, double[,] xt)
        {
            for (int i = 0; i < bppmt.numInputRow; i++)
            {
                if (key[i] > -0.9)
                {
                    double[,] tempXtRow = CopyOnerowMatrix(xt, i);
                    tempXtRow = MatrixOperations.MatMult(tempXtRow, bppmt.Sinv);
                    for (int m = 0; m < nvars; m++)
                    {
                        x[i, m] = tempXtRow[0, m];
                    }
                }
                else
                {
                    for (int m = 0; m < bppmt.nvars; m++)
                    {

                        x[i, m] = -99;
                    }
                }
            }
        }

        /// <summary>
        /// Maps each column of x from Gaussian values back to raw values using column j of zd and
        /// snorm, with the column's first and last entries as bounds. Local bounds are used, so the
        /// static zmin and zmax are untouched. x is copied to xt first so the loop reads unchanged
        /// inputs while writing results into x.
        /// </summary>
        public static void InverseTransformGaussianToRaw(BppmtHelper bppmt, ref double[,] x, double[,] xt)
        {
            xt = MatrixOperations.CopyMatrix(x);
            double[] temdata;
            double testv, _zmin, _zmax;
            for (int j = 0; j < bppmt.nvars; j++)
            {
                temdata = MatrixOperations.ColCopy(bppmt.zd, j);
                _zmin = temdata[0];
                _zmax = temdata[bppmt.ndata - 1];
                for (int i = 0; i < bppmt.numInputRow; i++)
                {
                    testv = xt[i, j];
                    if (testv > -98.9999)
                    {
                        x[i, j] = PpmtUtils.Backtr(testv, temdata, bppmt.snorm, _zmin, _zmax, ltail, ltpar, utail, utpar);
                    }
                    else x[i, j] = -99.0;
                }
            }

        }
        /// <summary>
        /// Multiplies each valid row of xt by Csinv into x, then copies x back into xt. Csinv is
        /// loaded only when the helper was built with spatial decorrelation, so this step applies
        /// only to such helpers.
        /// </summary>
        public static void SpatialRecorelation(BppmtHelper bppmt, int[] key, double[,] x, ref double[,] xt)
        {
            for (int i = 0; i < bppmt.numInputRow; i++)
            {
                if (key[i] > -0.9)
                {
                    double[,] tempXtRow = CopyOnerowMatrix(xt, i);
                    tempXtRow = MatrixOperations.MatrixProduct(tempXtRow, bppmt.Csinv);
                    for (int m = 0; m < bppmt.nvars; m++)
                    {
                        x[i, m] = tempXtRow[0, m];
                    }
                }
                else
                {
                    for (int m = 0; m < bppmt.nvars; m++)
                    {

                        x[i, m] = -99;
                    }
                }
            }
            xt = MatrixOperations.CopyMatrix(x);
        }
        /// <summary>
        /// Reads back the file written by BinaryWriteOneSimAllVar, one string per row, and pairs
        /// each row with its coordinates and the helper's domain. Parsing uses invariant culture to
        /// match the writer, and a field that fails to parse becomes 0. Throws if s{isim} does not
        /// exist.
        /// </summary>
        public static IEnumerable<PostSimResult> GetOneSimAllAssay(int isim, BppmtHelper bppmt)
        {
            string Folderpath = BasePath + SgsStorageFoder.SimFolderPath;
            string filenamecore = @"s" + Convert.ToString(isim);
            string filename = Path.Combine(Folderpath, filenamecore);
            if (!File.Exists(filename))
            {
                throw new ArgumentException("Simulation file " + filename + " does not exist!");
            }
            List<PostSimResult> PostSimResultList = new List<PostSimResult>();
            BinaryReader br = new BinaryReader(File.Open(filename, FileMode.Open));
            string[] svarible;
            double[] xr=new double[nvars];
            for (int i = 0; i < bppmt.numInputRow; i++)
            {
                svarible = br.ReadString().Split(',');
                for (int j = 0; j < bppmt.nvars; j++)
                {
                    Double.TryParse(svarible[j], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out xr[j]);
                }
                PostSimResultList.Add(new PostSimResult(bppmt.X[i], bppmt.Y[i], bppmt.Z[i], bppmt.Domain, xr));
            }
            br.Close();
            return PostSimResultList;
        }
        /// <summary>
        /// Runs the whole inverse chain on factors, using the static key, nvars, nppmtRow, ndata
        /// and numIters rather than the helper's own counts. xp is the input of each step and x its
        /// output; copying x into xp after every step keeps a step from reading values it has
        /// already overwritten.
        /// </summary>
        private static double[,] PpmtB(BppmtHelper bppmt, double[,] factors)
        {

            // Must have at least bppmt.numInputRow rows, since BackTransPpmtFactors writes that
            // many.
            double[,] x = new double[nppmtRow, nvars];
            double[,] xt;
            double[,] zr = new double[1, nvars];
            BackTransPpmtFactors(bppmt, factors, ref x);
            
            double[] y1, temdata;
            double[,] xp = MatrixOperations.CopyMatrix(x);
            double testv;
            if (bppmt.spatialDecorrelation)
            {
                for (int i = 0; i < nppmtRow; i++)
                {
                    if (key[i] > -0.9)
                    {
                        zr = CopyOnerowMatrix(xp, i);
                        zr = MatrixOperations.MatrixProduct(zr, bppmt.Csinv);
                        for (int m = 0; m < nvars; m++)
                        {
                            x[i, m] = zr[0, m];
                        }
                    }
                    else
                    {
                        for (int m = 0; m < nvars; m++)
                        {

                            x[i, m] = -99;
                        }
                    }
                }
                xp = MatrixOperations.CopyMatrix(x);
            }
            // Iterations are undone from last to first; with numIters 3, the matrices are applied
            // in the order 2, 1, 0.
            for (int ii = numIters - 1; ii >= 0; ii--)
            {
                double[,] Ut = CopyPpmtMatrix(bppmt.Us, ii);

                xt = new double[nppmtRow, nvars];
                for (int i = 0; i < nppmtRow; i++)
                {
                    if (key[i] > -0.9)
                    {
                        zr = CopyOnerowMatrix(xp, i);
                        zr = MatrixOperations.MatrixProduct(zr, Ut);
                        for (int m = 0; m < nvars; m++)
                        {
                            xt[i, m] = zr[0, m];
                        }
                    }
                    else
                    {
                        for (int m = 0; m < nvars; m++)
                        {

                            xt[i, m] = -99;
                        }
                    }
                }
                xp = MatrixOperations.CopyMatrix(xt);
                // Only the first projected column is back-transformed, from column ii of pr to
                // snorm; the other columns pass through unchanged to the transpose product.
                y1 = MatrixOperations.ColCopy(bppmt.pr, ii);
                zmin = y1[0];
                zmax = y1[ndata - 1];
                for (int i = 0; i < nppmtRow; i++)
                {
                    testv = xp[i, 0];
                    if (testv > -98.9999)
                    {
                        xt[i, 0] = PpmtUtils.Backtr(testv, y1, bppmt.snorm, zmin, zmax, ltail, ltpar, utail, utpar);
                    }
                    else
                        xt[i, 0] = -99.0;
                }



                for (int i = 0; i < nppmtRow; i++)
                {
                    if (key[i] > -0.9)
                    {
                        zr = CopyOnerowMatrix(xt, i);
                        zr = MatrixOperations.MatrixProduct(zr, MatrixOperations.MatTranspose(Ut));
                        for (int m = 0; m < nvars; m++)
                        {
                            x[i,m ] = zr[0, m];
                        }
                    }
                    else
                    {
                        for (int m =0; m < nvars; m++)
                        {

                            x[i, m] = -99;
                        }
                    }
                }
                xp = MatrixOperations.CopyMatrix(x);
            }

            y1 = null;
            for (int i = 0; i < nppmtRow; i++)
            {
                if (key[i] > -0.9)
                {
                    zr = CopyOnerowMatrix(xp, i);

                    // Undoes the sphering with Sinv once all iterations are undone.
                    zr = MatrixOperations.MatMult(zr, bppmt.Sinv);
                    for (int m = 0; m < nvars; m++)
                    {
                        x[i, m] = zr[0, m];
                    }
                }
                else
                {
                    for (int m =0; m < nvars; m++)
                    {

                        x[i, m] = -99;
                    }
                }
            }
            xp = MatrixOperations.CopyMatrix(x);
            // Last step: each column goes back to raw values through zd and snorm, as in
            // InverseTransformGaussianToRaw.
            for (int j = 0; j < nvars; j++)
            {
                temdata = MatrixOperations.ColCopy(bppmt.zd, j);
                zmin = temdata[0];
                zmax = temdata[ndata - 1];
                
                for (int i = 0; i < nppmtRow; i++)
                {
                    testv = xp[i, j];

                    if (testv > -98.9999)
                    {
                        x[i, j] = PpmtUtils.Backtr(testv, temdata, bppmt.snorm, zmin, zmax, ltail, ltpar, utail, utpar);
                    }
                    else x[i,j] = -99.0;

                }
            }
            return x;
        }
        /// <summary>
        /// Extracts slice k of the stacked matrices. Both dimensions are sized from the first, so
        /// each slice is taken as square (nvars by nvars for Us).
        /// </summary>
        private static double[,] CopyPpmtMatrix(double[,,] inMat, int k)
        {
            int rowNum = inMat.GetLength(0);
            double[,] outMat = new double[rowNum, rowNum];
            for (int i = 0; i < rowNum; i++)
            {
                for (int j = 0; j < rowNum; j++)
                {
                    outMat[i, j] = inMat[i, j, k];
                }
            }
            return outMat;
        }

        /// <summary>
        /// Writes one binary file per variable, named s{isim}Var{i+1}, holding nppmtRow raw doubles
        /// in row order; isim 4 and the second variable give s4Var2. Existing files are replaced.
        /// </summary>
        private static void WriteBackTransformSim(int isim, double[,] sim)
        {
            string Folderpath = BasePath + SgsStorageFoder.SimFolderPath;
            if (!Directory.Exists(Folderpath))
            {
                Directory.CreateDirectory(Folderpath);
            }
            string filenamecore;
            for (int i = 0; i < nvars; i++)
            {
                filenamecore = @"s" + Convert.ToString(isim) + "Var" + Convert.ToString(i + 1);
                string filename = Path.Combine(Folderpath, filenamecore);
                BinaryWriter bw = new BinaryWriter(File.Open(filename, System.IO.FileMode.Create));
                for (int j = 0; j < nppmtRow; j++)
                {
                    bw.Write(sim[j, i]);
                }
                bw.Close();
            }
        }
        /// <summary>
        /// Writes to the same name, s{isim}, as BinaryWriteOneSimAllVar, but as text lines of
        /// comma-separated values formatted with the current culture. Whichever writer runs last
        /// decides the file's format, and GetOneSimAllAssay expects the binary form.
        /// </summary>
        private static void AscciWriteOneSimAllVar(int isim, double[,] sim)
        {


            string Folderpath = BasePath + SgsStorageFoder.SimFolderPath;
            if (!Directory.Exists(Folderpath))
            {
                Directory.CreateDirectory(Folderpath);
            }
            string filenamecore = @"s" + Convert.ToString(isim);
            string filename = Path.Combine(Folderpath, filenamecore);

            StreamWriter outfile = new StreamWriter(filename);
            for (int i = 0; i < nppmtRow; i++)
            {
                for (int j = 0; j < nvars - 1; j++)
                {
                    outfile.Write(sim[i, j].ToString() + ",");
                }
                outfile.WriteLine(sim[i, nvars - 1]);
            }
            outfile.Close();
        }
        
       
    }
}
