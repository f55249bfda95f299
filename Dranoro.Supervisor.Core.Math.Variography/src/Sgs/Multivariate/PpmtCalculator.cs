/*
 * Builds a projection pursuit multivariate transform of multivariate samples and writes the tables
 * needed to reverse it. Calculator spheres the data, then repeatedly finds the direction with the
 * largest projection index. It searches first by a coarse search over axis combinations and then
 * by gradient steps, gives that projection Gaussian values by rank, and logs each rotation and
 * sorted projection to the table file. Optional spatial decorrelation and a final weighted
 * normal-score transform follow. All working arrays are static fields, so each call reinitialises
 * and overwrites them, and the Write helpers read the basePath, nvar and ndata that Calculator
 * sets first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Dranoro.Supervisor.Core.Math.MultipleLinearRegression;
using System.Linq;

namespace Dranoro.Supervisor.Core.Math.Variography.Sgs.Multivariate
{
    /// <summary>
    /// Compute PPMT table.
    /// </summary>
    public class PpmtCalculator
    {
        /// <summary>Eigenvectors matrix</summary>
        private static double[,] eit;

        /// <summary>Sorting index</summary>
        private static int[,] index;

        /// <summary>Temporary matrix</summary>
        private static double[,] r8temp2;

        /// <summary>Transform matrix</summary>
        private static double[,] c;

        /// <summary>Eigen values</summary>
        private static double[] eigValues;

        /// <summary>Variable matrix in Projection pursuit</summary>
        private static double[,] x;

        /// <summary>Temporary variable</summary>
        private static double[,] y;

        /// <summary>Random standard normal samples used for the target projection index</summary>
        private static double[,,] rsnorm;

        /// <summary>Temporary Variable for projection pursuit</summary>
        private static double[,] snpix;

        /// <summary>Temporary Variable for projection pursuit</summary>
        private static double[,] ei;

        /// <summary>Identity matrix</summary>
        private static double[,] id;

        /// <summary>The U matrices.</summary>
        private static double[,] U;

        /// <summary>The A matrices.</summary>
        private static double[,] Am;

        /// <summary>The U multiplied with X.</summary>
        private static double[,] Ux;

        /// <summary>Identity matrix</summary>
        private static double[,] C;

        /// <summary>Eigenvectors matrix</summary>
        private static double[,] eigVectors;

        /// <summary>Temporary variable</summary>
        private static double[,] Sph;

        /// <summary>Temporary variable</summary>
        private static double[,] Sphinv;

        /// <summary>Compulsory settings - convergence criterion</summary>
        private const double eps = 0.00000000000000000001;

        /// <summary>Compulsory settings - convergnece criterion</summary>
        private const double epss = 0.001;

        /// <summary>Variance covariance matrix</summary>
        private static double[,] cov;

        /// <summary>
        ///     projection pursuit target direction
        /// </summary>
        private static double[,] a;

        /// <summary>Temporary variable</summary>
        private static double[,] atest1;

        /// <summary>Temporary variable</summary>
        private static double[,] atest2;

        /// <summary>Temporary variable</summary>
        private static double[,] gradtest;

        /// <summary>Temporary variable.</summary>
        private static double[,] eye;

        /// <summary>Temporary variable.</summary>
        private static double[,] cc;

        /// <summary>Temporary variable.</summary>
        private static double[,] pr;

        /// <summary>Weighted vector</summary>
        private static double[] wt;

        /// <summary>normal gaussian</summary>
        private static double[] snorm;

        /// <summary>Temporary variable</summary>
        private static double[] snpixp;

        /// <summary>Temporary variable</summary>
        private static double[] indexi;

        /// <summary>Temporary variable</summary>
        private static double snpixm;

        /// <summary>Maximum value of pixel</summary>
        private static double maxpix;

        /// <summary>Temporary variable</summary>
        private static double maxpix0;

        /// <summary>Temporary variable</summary>
        private static double pix;

        /// <summary>Temporary variable</summary>
        private static double pixm;

        /// <summary>Temporary variable</summary>
        private static double pixp;

        /// <summary>Temporary variable</summary>
        private static double c1;

        /// <summary>Temporary variable</summary>
        private static double c2;

        /// <summary>Temporary variable</summary>
        private static double s;

        /// <summary>Temporary variable</summary>
        private static double step;

        /// <summary>number of variable</summary>
        private static int nvar;

        /// <summary>Number of data</summary>
        private static int ndata;

        /// <summary>Inner loop of projection pursuit</summary>
        private static int inner_iter;

        /// <summary>
        /// Which PPmt iteration type.
        /// 54321 for the PPMT transformation iterations
        /// 12345 for spatial decorrelation
        /// 6789 for the final gaussian transform
        /// </summary>
        private static int itertype;

        /// <summary>Temp 1D Array to store indexi</summary>
        private static double[] tmpIndexi;

        /// <summary>Temp 1D Array to store general array</summary>
        private static double[] tmp1DArray;

        /// <summary>Iteration types</summary>
        private static int[] iters_type = new int[1000];

        /// <summary>Placeholder array for unused sort arguments</summary>
        private static double[] dummy = new double[1];

        private static string datasnormFile = "datatrn.spv";
        private static string sphereFile = "sphereMatrixtrn.spv";
        private static string spatialFile = "spatialMatrixtrn.spv";
        private static string ppmttransFile = "ppmtprojectiontrn.spv";
        private static string ppmtnscFile = "ppmtnsctrn.spv";
        /// <summary>
        /// Copied from PpmtParms.BasePath at the start of Calculator; every Write helper falls back
        /// to TransFilesFolder.PpmtTransfilesFolderPath when it is null or empty.
        /// </summary>
        private static string basePath;

        /// <summary>
        ///     The ppmt calculator.
        /// </summary>
        /// <param name="sample">
        ///     The multivariate samples.
        /// </param>
        /// <param name="ppmtParms">
        ///     The PPMT parameters.
        /// </param>
        /// <param name="ppmt">
        ///     The transformed data.
        /// </param>
        public static void Calculator(
            IEnumerable<MultivariateDatum> sample, 
            PpmtParms ppmtParms, 
            out List<MultivariateDatum> ppmt)
        {
            // Set first because WriteNscTransTable and the other writers read this static field,
            // not ppmtParms.
            basePath = ppmtParms.BasePath;

            string basePpmtFolderPath = 
                string.IsNullOrEmpty(basePath) ? TransFilesFolder.PpmtTransfilesFolderPath : basePath;

            // Transformation files - these will be useful if re-transformation is to be implemented
            if (!Directory.Exists(basePpmtFolderPath))
            {
                Directory.CreateDirectory(basePpmtFolderPath);
            }

            var data = new IntermediateData(sample, ppmtParms);

            // nvar and ndata must be set before WriteNscTransTable and InitialiseArray, which size
            // their loops and arrays from them.
            nvar = data.nvars;
            ndata = data.ndata;

            WriteNscTransTable(data);
            string ppmtFilePath = TransFilesFolder.ppmtfl;
            // This writer stays open for the whole run: each PPMT iteration appends a block, and
            // it is closed only after the final transform.
            var writer = new StreamWriter(Path.Combine(basePpmtFolderPath, ppmtFilePath));
            writer.WriteLine("PPMT transformation table file");

            // Sphere returns the sphered data in x and a matrix in Sph; the sphere file stores the
            // inverse of that matrix for the back transform.
            PpmtUtils.Sphere(data.Vrg, out x, out Sph);
            MatrixOperations.MatrixInverse(Sph, out Sphinv);
            Sph = MatrixOperations.CopyMatrix(Sphinv);
            WriteSphereMatrix(Sph);

            // Must follow the sphering and precede TargetProjectionIndex, which relies on wt and
            // reassigns eye.
            InitialiseArray();

            // With a positive percentile, TargetProjectionIndex sets snpixm, the threshold for the
            // early stop. Otherwise the early stop is never checked and the loop runs until
            // MaxIteration.
            if (ppmtParms.TargetGaussPercentile > 0)
            {
                TargetProjectionIndex(ppmtParms.TargetGaussPercentile);
            }

            int iter = 1;
            int I = -1;
            int i = 0;
            int iv = 0;

            // % The loop for the PPMT transformation
            double[] aps = new double[nvar];

            // Being a do-while, at least one iteration runs even when MaxIteration is below 1.
            do
            {
                i++;
                iv++;
                maxpix = 0;
                // Starts from the unit axis whose projection index has the largest magnitude. If
                // every index is zero or NaN, the test never passes and a keeps its value from the
                // previous iteration.
                for (var ii = 0; ii < nvar; ii++)
                {
                    for (var j = 0; j < nvar; j++)
                    {
                        eye[0, j] = ei[ii, j];
                    }

                    pix = PpmtUtils.ProjectionIndex(eye, x, wt, 10);
                    if (System.Math.Abs(pix) > maxpix)
                    {
                        for (var j = 0; j < nvar; j++)
                        {
                            a[0, j] = ei[ii, j];
                        }

                        maxpix = System.Math.Abs(pix);
                    }
                }

                // With maxpix0 at 0 the first pass runs unless maxpix is already below eps. Each
                // later pass compares its gain with eps and stops after 100 passes.
                maxpix0 = 0;

                inner_iter = 0;
                while (maxpix - maxpix0 >= eps && inner_iter < 100)
                {
                    maxpix0 = maxpix;
                    for (var ii = 0; ii < nvar; ii++)
                    {
                        for (var j = 0; j < nvar; j++)
                        {
                            eit[j, 0] = ei[ii, j];
                        }

                        // Because ei is the identity, cc[0,0] is just a[0,ii], the cosine between
                        // a and axis ii when a has unit length.
                        cc = MatrixOperations.MatrixProduct(a, eit);

                        // Dividing a+e by sqrt(2) times sqrt(1 + a·e) gives atest1 unit length
                        // when a has unit length; for example a = (1,0) and e = (0,1) give cc = 0
                        // and atest1 = (0.7071, 0.7071).
                        c[0, 0] = System.Math.Sqrt(1.0 + cc[0, 0]);
                        c1 = c[0, 0];
                        for (var j = 0; j < nvar; j++)
                        {
                            atest1[0, j] = (1 / System.Math.Sqrt(2.0)) * (a[0, j] + ei[ii, j]) / c1;
                        }

                        pixp = PpmtUtils.ProjectionIndex(atest1, x, wt, 10);

                        c[0, 0] = System.Math.Sqrt(1 - cc[0, 0]);
                        c2 = c[0, 0];
                        for (var j = 0; j < nvar; j++)
                        {
                            atest2[0, j] = (1 / System.Math.Sqrt(2.0)) * (a[0, j] - ei[ii, j]) / c2;
                        }

                        pixm = PpmtUtils.ProjectionIndex(atest2, x, wt, 10);

                        // If a equals the axis, c2 is zero and atest2 becomes 0/0 = NaN, and
                        // likewise c1 when a equals minus the axis. Such candidates score zero, so
                        // they never win.
                        if (double.IsNaN(pixp) || AnyIsNaN(atest1))
                        {
                            pixp = 0;
                        }

                        if (double.IsNaN(pixm) || AnyIsNaN(atest2))
                        {
                            pixm = 0;
                        }

                        if (pixp != 0 || pixm != 0)
                        {
                            if (pixp > pixm)
                            {
                                pix = pixp;
                                s = 1;
                            }
                            else
                            {
                                pix = pixm;
                                s = -1;
                            }

                            // A move is kept only if it beats the current best by more than epss
                            // (0.001), so gains of 0.001 or less leave a unchanged.
                            if ((pix - maxpix) > epss)
                            {
                                for (var j = 0; j < nvar; j++)
                                {
                                    // The winner is rebuilt into aps before it is copied, so every
                                    // element is computed from the old a. s selects the plus or
                                    // minus bisector, and a[0,ii] equals the cc value used above.
                                    aps[j] = (1 / System.Math.Sqrt(2.0)) * (a[0, j] + s * ei[ii, j])
                                             / System.Math.Sqrt(1.0 + s * a[0, ii]);
                                }

                                for (var j = 0; j < nvar; j++)
                                {
                                    a[0, j] = aps[j];
                                }

                                maxpix = pix;
                            }
                        }
                    }

                    inner_iter++;
                }

                // Gradient ascent with a fixed step of 0.1. A step is kept only when it raises the
                // index; a rejected step leaves maxpix unchanged, so the gain is zero and the loop
                // ends.
                step = 0.1;
                inner_iter = 0;
                maxpix0 = 0;
                gradtest = new double[1, nvar];

                while ((maxpix - maxpix0) >= eps && inner_iter < 100)
                {
                    maxpix0 = maxpix;
                    PpmtUtils.Gradient(a, x, wt, 10, out gradtest);

                    // % Calculate optimal target direction
                    for (var ii = 0; ii < nvar; ii++)
                    {
                        atest1[0, ii] = a[0, ii] + step * gradtest[0, ii];
                    }

                    pix = PpmtUtils.ProjectionIndex(atest1, x, wt, 10);

                    // %%% Choose a s.t. PI is maximised
                    if (pix > maxpix)
                    {
                        for (var ii = 0; ii < a.GetLength(1); ii++)
                        {
                            a[0, ii] = a[0, ii] + step * gradtest[0, ii];
                        }

                        maxpix = pix;
                    }

                    inner_iter++;
                }

                // maxpix must be less than one
                if (maxpix > 1)
                {
                    I = (I + 1) % nvar;
                    a = new double[1, nvar];
                    a[0, I] = 1;
                }
                else
                {
                    Console.WriteLine(iter + " maximum projection index: " + maxpix);
                }

                // pr holds each sample's projection onto a. U is data.R with its first column
                // replaced by a, passed through Orthogs, and then used to rotate x.
                PpmtUtils.Projection(a, x, out pr);
                U = MatrixOperations.CopyMatrix(data.R);
                for (var ii = 0; ii < U.GetLength(0); ii++)
                {
                    U[ii, 0] = a[0, ii];
                }

                PpmtUtils.Orthogs(ref U);

                Ux = MatrixOperations.MatrixProduct(x, U);

                // % Rank order transformation
                tmpIndexi = Copy1DimTo1DimArray(indexi);
                tmp1DArray = Copy2DimTo1DimArray(0, pr);

                GslibHelper.Dsortem(0, ndata - 1, ref tmp1DArray, 1, ref tmpIndexi, ref dummy, ref dummy, ref dummy, ref dummy, ref dummy, ref dummy);

                // pr now holds the sorted projections, which is what the table stores, not the
                // per-record values.
                pr = Copy1DimTo2DimArray(0, tmp1DArray);

                for (var ii = 0; ii < ndata; ii++)
                {
                    // The record with the ii-th smallest projection gets data.GaussianTable[ii] in
                    // column 0. For example, if record 7 has the smallest projection, Ux[7,0]
                    // becomes GaussianTable[0].
                    Ux[(int)tmpIndexi[ii], 0] = data.GaussianTable[ii];
                }

                // Rotating by U transposed gives the x that the next iteration searches.
                x = MatrixOperations.MatrixProduct(Ux, MatrixOperations.MatTranspose(U));

                // Each iteration block in the table is a "54321,iter" line, then the rows of U,
                // then the sorted projections one per line with a trailing comma.
                itertype = 54321;
                writer.WriteLine(itertype + "," + iter);
                WriteMatrix(writer, U);
                WriteOneColMultiDimArray(writer, 0, pr);

                // if we are doing target percentile for stopping then break out if we are there
                if (ppmtParms.TargetGaussPercentile > 0 && snpixm >= maxpix && iter >= ppmtParms.MinIteration)
                {
                    break;
                }

                iter++;
            }
            while (iter <= ppmtParms.MaxIteration);

            if (ppmtParms.SpatialDecorrelation)
            {
                y = MatrixOperations.CopyMatrix(x);
                // Re-sphering overwrites Sph, so from here on it is this new sphering matrix, not
                // the inverse saved earlier.
                PpmtUtils.Sphere(y, out x, out Sph);

                double[] cv = VarCal.Varcal(data, x);

                int ii = 0;
                int spatial_stride = 2;
                // Fills cov symmetrically from cv, walking the upper triangle row by row and
                // taking every second entry from index 1. For nvar = 2, the pairs (0,0), (0,1) and
                // (1,1) read cv[1], cv[3] and cv[5].
                for (var i1 = 0; i1 < nvar; i1++)
                {
                    for (var j = i1; j < nvar; j++)
                    {
                        ii++;
                        cov[i1, j] = cv[1 + ((ii - 1) * spatial_stride)];
                        cov[j, i1] = cov[i1, j];
                    }
                }

                y = MatrixOperations.CopyMatrix(x);
                PpmtUtils.Decorrelate(y, cov, out x, out Am);

                // Am is combined with the new sphering matrix and inverted; the spatial file
                // stores that inverse.
                Am = MatrixOperations.MatrixProduct(Sph, Am);
                double[,] Amt = MatrixOperations.CopyMatrix(Am);

                MatrixOperations.MatrixInverse(Am, out Amt);
                Am = MatrixOperations.CopyMatrix(Amt);

                //% Am is here combined with the phphi-matrix as sphering was utilised
                itertype = 12345;
                WriteSaptialDecorreltionMatrix(Am);
            }

            itertype = 6789;

            // now do the gaussian transform
            ppmt = GaussianTransformPPmt(data, x);
            WritePpmtNsc(x, ppmt);

            writer.Close();
        }

        /// <summary>
        /// Check whether any element value NaN
        /// </summary>
        /// <param name="atest">Matrix table</param>
        /// <returns>TRUE if any element in the matrix is NaN, FALSE otherwise</returns>
        private static bool AnyIsNaN(double[,] atest)
        {
            // The break leaves only the inner loop; later rows are still scanned, but the flag
            // stays true once set.
            bool anyIsNaN = false;
            int i = atest.GetLength(0);
            int j = atest.GetLength(1);

            for (int x = 0; x < i; x++)
            {
                for (int y = 0; y < j; y++)
                {
                    if (double.IsNaN(atest[x, y]))
                    {
                        anyIsNaN = true;
                        break;
                    }
                }
            }

            return anyIsNaN;
        }

        private static double[] Copy1DimTo1DimArray(double[] inArr)
        {
            int j = inArr.Length;

            var arr = new double[j];

            for (int i = 0; i < j; i++)
            {
                arr[i] = inArr[i];
            }

            return arr;
        }

        private static double[,] Copy1DimTo2DimArray(int j, double[] inArr)
        {
            int i = inArr.Length;
            // Always allocates two columns and fills only column j; the other column stays zero,
            // and callers here read back only column 0.
            var arr = new double[i, 2];

            for (int x = 0; x < i; x++)
            {
                arr[x, j] = inArr[x];
            }

            return arr;
        }

        private static double[] Copy2DimTo1DimArray(int j, double[,] inArr)
        {
            int i = inArr.GetLength(0);
            var arr = new double[i];

            for (int x = 0; x < i; x++)
            {
                arr[x] = inArr[x, j];
            }

            return arr;
        }

        private static double[,] Copy3DimTo2DimArray(int i, double[,,] inArr)
        {
            // Extracts slice i; used on rsnorm, it is one ndata by nvar set of Gaussian samples.
            int j = inArr.GetLength(1);
            int k = inArr.GetLength(2);
            var arr = new double[j, k];

            for (var x = 0; x < j; x++)
            {
                for (var y = 0; y < k; y++)
                {
                    arr[x, y] = inArr[i, x, y];
                }
            }

            return arr;
        }

        /// <summary>
        /// Gaussian transformation of the Projection Pursuit (PPMT) 
        /// </summary>
        /// <param name="data">The intermediate data</param>
        /// <param name="x">The data point</param>
        /// <returns>The multivariate data.</returns>
        private static List<MultivariateDatum> GaussianTransformPPmt(IntermediateData data, double[,] x)
        {
            // Nscore uses the sample weights in data.Weight, not the unit weights wt used during
            // the search. Records are rebuilt in input order with their original identifiers,
            // coordinates, weights and domains.
            var tmpArr = new double[nvar];
            double[,] nscpix = new double[x.GetLength(0), x.GetLength(1)];

            var ppmt = new List<MultivariateDatum>();

            PpmtUtils.Nscore(x, data.Weight, out nscpix);

            for (int i = 0; i < ndata; i++)
            {
                for (int j = 0; j < nvar; j++)
                {
                    tmpArr[j] = nscpix[i, j];
                }

                ppmt.Add(
                    new MultivariateDatum(
                        data.BHID[i], data.X[i], data.Y[i], data.Z[i], tmpArr, data.Weight[i], data.Domain[i]));
            }

            return ppmt;
        }

        /// <summary>
        /// Initialise array before calculating.
        /// </summary>
        private static void InitialiseArray()
        {
            // Every array is sized from nvar and ndata, so this must run after they are set. ei
            // and id start as identity, wt as all ones, and indexi as 0..ndata-1.
            ei = new double[nvar, nvar];
            id = new double[nvar, nvar];
            Am = new double[nvar, nvar];
            cov = new double[nvar, nvar];
            a = new double[1, nvar];
            atest1 = new double[1, nvar];
            atest2 = new double[1, nvar];
            gradtest = new double[1, nvar];
            eye = new double[1, nvar];
            eit = new double[nvar, 1];
            c = new double[1, 1];
            r8temp2 = new double[ndata, 1];
            pr = new double[ndata, 1];
            indexi = new double[ndata];
            wt = new double[ndata];
            for (int i = 0; i < ndata; i++)
            {
                wt[i] = 1;
            }

            Ux = new double[ndata, nvar];

            for (int i = 0; i < nvar; i++)
            {
                id[i, i] = 1;
                ei[i, i] = 1;
            }

            for (int i = 0; i < ndata; i++)
            {
                indexi[i] = i;
            }
        }

        /// <summary>
        /// Calculate targeted projection index for PPMT algorithm parameter
        /// snpix[i,j] => for gaussian transform in projection pursuit
        /// </summary>
        /// <param name="ptarget">targeted percentile</param>
        private static void TargetProjectionIndex(int ptarget)
        {
            // Builds 100 sets of ndata by nvar standard normal values; with ndata = 10000 and nvar
            // = 3 that is 3,000,000 doubles, about 24 MB, released at the end.
            rsnorm = new double[100, ndata, nvar];
            // The fixed seed gives the same threshold on every call with the same ndata and nvar.
            var seed = new Random(999);
            snpix = new double[100, nvar];

            for (int i = 0; i < ndata; i++)
            {
                wt[i] = 1;
            }

            for (int i = 0; i < 100; i++)
            {
                for (int j = 0; j < ndata; j++)
                {
                    for (int k = 0; k < nvar; k++)
                    {
                        rsnorm[i, j, k] = PpmtUtils.SnormInv(seed.NextDouble());
                    }
                }

                eye = new double[1, nvar];

                // Computes the index of each unit axis on each Gaussian set, giving the spread of
                // the index for data that is already Gaussian.
                for (int k = 0; k < nvar; k++)
                {
                    eye[0, k] = 1;
                    double[,] norArr = Copy3DimTo2DimArray(i, rsnorm);
                    snpix[i, k] = PpmtUtils.ProjectionIndex(eye, norArr, wt, 10);
                    eye = new double[1, nvar];
                }
            }

            snpixp = new double[100];
            snpixm = 0;

            // For each axis the 100 indices are sorted and the ptarget-th smallest is taken, so
            // ptarget = 95 picks vl[94]; snpixm is that value averaged over the axes. A ptarget
            // above 100 throws IndexOutOfRangeException.
            for (int i = 0; i < nvar; i++)
            {
                double[] vl = Copy2DimTo1DimArray(i, snpix);
                Array.Sort(vl);
                snpixm = snpixm + vl[ptarget - 1];

                // snpixp accumulates the whole sorted curve, divided by nvar below to give a
                // per-rank mean over the axes.
                for (int j = 0; j < 100; j++)
                {
                    snpixp[j] = snpixp[j] + vl[j];
                }
            }

            snpixm = snpixm / nvar;

            for (int i = 0; i < 100; i++)
            {
                snpixp[i] = snpixp[i] / nvar;
            }

            snpix = null;
            rsnorm = null;
        }

        private static void WriteNscTransTable(IntermediateData data)
        {
            // Layout: nvars, ndata, a header "Var1,...,VarN,StandardGaussian", then one row per
            // sample with its raw values and its Gaussian table value.
            string basePpmtTransPath = 
                string.IsNullOrEmpty(basePath) ? TransFilesFolder.PpmtTransfilesFolderPath : basePath;

            string filePath = TransFilesFolder.datatrnfl;
            var srdata = new StreamWriter(Path.Combine(basePpmtTransPath, filePath));

            srdata.WriteLine(data.nvars);
            srdata.WriteLine(data.ndata);

            // Write variable names
            for (int i = 0; i < nvar; i++)
            {
                srdata.Write("Var" + Convert.ToString(i + 1) + ",");
            }

            srdata.WriteLine("StandardGaussian");

            for (var i = 0; i < data.ndata; i++)
            {
                for (int j = 0; j < data.nvars; j++)
                {
                    srdata.Write(data.RawTable[i, j] + ",");
                }

                srdata.WriteLine(data.GaussianTable[i]);
            }

            srdata.Close();
        }

        private static void WriteSphereMatrix(double[,] sphere)
        {
            string basePpmtTransPath = 
                string.IsNullOrEmpty(basePath) ? TransFilesFolder.PpmtTransfilesFolderPath : basePath;

            string filePath = TransFilesFolder.spherefl;
            var spherefile = new StreamWriter(Path.Combine(basePpmtTransPath, filePath));

            // Assumes a square matrix: the row count is used for both dimensions, and the last
            // value of each row has no trailing comma; the spatial writer below follows the same
            // layout.
            int n = sphere.GetLength(0);

            spherefile.WriteLine("Sphere matrix for inverse transform of dimensions " + Convert.ToString(n) + "x"
                                 + Convert.ToString(n));
            for (int i = 0; i < n; i++)
            {
                for (int j = 0; j < n - 1; j++)
                {
                    spherefile.Write(sphere[i, j] + ",");
                }

                spherefile.WriteLine(sphere[i, n - 1]);
            }

            spherefile.Close();
        }

        private static void WriteSaptialDecorreltionMatrix(double[,] matrix)
        {
            string basePpmtTransPath = 
                string.IsNullOrEmpty(basePath) ? TransFilesFolder.PpmtTransfilesFolderPath : basePath;
            string filePath = TransFilesFolder.spatialfl ;
            var spatialfile = new StreamWriter(Path.Combine(basePpmtTransPath, filePath));

            int n = matrix.GetLength(0);
            spatialfile.WriteLine("Spatial matrix for inverse transform of dimensions " + Convert.ToString(n) + "x"
                                  + Convert.ToString(n));
            for (int i = 0; i < n; i++)
            {
                for (int j = 0; j < n - 1; j++)
                {
                    spatialfile.Write(matrix[i, j] + ",");
                }

                spatialfile.WriteLine(matrix[i, n - 1]);
            }

            spatialfile.Close();
        }

        private static void WritePpmtNsc(double[,] x, List<MultivariateDatum> ppmt)
        {
            string basePpmtTransPath = 
                string.IsNullOrEmpty(basePath) ? TransFilesFolder.PpmtTransfilesFolderPath : basePath;
            string filePath = TransFilesFolder.ppmtnscfl;
            var ppmtnscfile = new StreamWriter(Path.Combine(basePpmtTransPath, filePath));

            // A single header line names ppmt1..N and then ppmtnsc1..N. Each row pairs x's values
            // with the scores of the datum at the same index, so ppmt must follow x's row order,
            // as GaussianTransformPPmt builds it.
            int n1 = x.GetLength(0);
            int n2 = x.GetLength(1);
            var arrOfPpmt = ppmt.Select(u => u.Value).ToArray();

            ppmtnscfile.WriteLine("Weighted Gaussian transform of ppmt");
            for (int j = 0; j < n2; j++)
            {
                ppmtnscfile.Write("ppmt" + Convert.ToString(j + 1) + ",");
            }

            for (int j = 0; j < n2 - 1; j++)
            {
                ppmtnscfile.Write("ppmtnsc" + Convert.ToString(j + 1) + ",");
            }

            ppmtnscfile.WriteLine("ppmtnsc" + Convert.ToString(n2));

            for (int i = 0; i < n1; i++)
            {
                for (var j = 0; j < n2; j++)
                {
                    ppmtnscfile.Write(x[i, j] + ",");
                }

                for (var j = 0; j < n2 - 1; j++)
                {
                    ppmtnscfile.Write(arrOfPpmt[i][j] + ",");
                } 

                ppmtnscfile.WriteLine(arrOfPpmt[i][n2 - 1]);
            }

            ppmtnscfile.Close();
        }

        /// <summary>
        /// Writes comma-separated rows without a trailing comma to the table writer that is already
        /// open, not to a new file.
        /// </summary>
        private static void WriteMatrix(StreamWriter writer, double[,] array)
        {
            int n1 = array.GetLength(0);
            int n2 = array.GetLength(1);

            for (int i = 0; i < n1; i++)
            {
                for (int j = 0; j < n2 - 1; j++)
                {
                    writer.Write(array[i, j] + ",");
                }

                writer.WriteLine(array[i, n2 - 1]);
            }
        }

        private static void WriteOneColMultiDimArray(StreamWriter writer, int j, double[,] array)
        {
            // Writes one value of column j per line, each followed by a comma.
            int n = array.GetLength(0);

            for (int i = 0; i < n; i++)
            {
                writer.WriteLine(array[i, j] + ",");
            }
        }
    }
}
