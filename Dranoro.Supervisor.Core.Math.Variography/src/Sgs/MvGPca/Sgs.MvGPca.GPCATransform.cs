/*
 * Runs the iterative transform that turns sample values into factors and records what a
 * back-transform needs. Transform builds a GPCAHelper from the sample. On each iteration it stores
 * the sorted current values, replaces every column by its normal scores, takes the covariance of
 * the result, and multiplies the data by the matrix b that MatrixOperations.Eig returns for it,
 * storing b's transpose. After the loop the three lookup files are closed and the final values are
 * written to the factors file, one row per sample. All state is static, so the Store helpers use
 * the writers and counts that the current Transform call has set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Dranoro.Supervisor.Core.Math.MultipleLinearRegression;
using Dranoro.Supervisor.Core.Math.Variography.Sgs.Multivariate;

namespace Dranoro.Supervisor.Core.Math.Variography.Sgs.MvGPca
{
    public class GPCATransform
    {
        private static GPCAHelper data = null;
        private static double[] dum = new double[1];
        private static int nvar;
        private static int numdat;
        private static string folder;
        private static string FactorsFile;
        private static string XkFile;
        private static string PhiXkFile;
        private static string MatFile;
        static StreamWriter writer1;
        static StreamWriter writer2;
        static StreamWriter writer3;
        static StreamWriter writer4;
    
        public GPCATransform()
        {
        }

        /// <summary>
        /// The first iteration ranks with the sample weights, and later iterations use wt1, where
        /// every row has weight 1. Each iteration writes one block to each of the three lookup
        /// files, so block k in every file belongs to iteration k.
        /// </summary>
        public static void Transform(IEnumerable<MultivariateDatum> sample, int nIter, string bhid, string factorNamePrefix, string x, string y, string z, string domain, string basePath, string factorsFile)
        {
            data = new GPCAHelper(sample, nIter, basePath);
            
            folder = basePath + SgsStorageFoder.TempSimFolderPath;
            FactorsFile = factorsFile;
            writer1 = new StreamWriter(FactorsFile);
            XkFile = Path.Combine(folder, "LookupXkArray.csv");
            writer2 = new StreamWriter(XkFile);
            PhiXkFile = Path.Combine(folder, "LookupPhiXkArray.csv");
            writer3 = new StreamWriter(PhiXkFile);
            MatFile = Path.Combine(folder, "BackTransformMatrix.csv");
            writer4 = new StreamWriter(MatFile);

            numdat = data.numdat;
            nvar = data.nvar;
            // Works on a copy, so the jittered values held by GPCAHelper stay unchanged.
            double[,] vrg = MatrixOperations.CopyMatrix(data.vrg);
            double[,] b;
            double[,] cor = new double[data.nvar, data.nvar];
            double[] d;
            for (int iter = 0; iter < data.numIteration; iter++)
            {
                StoreXkArray(iter, vrg, "X(k)");
                if (iter == 0)
                {
                    Nscore(ref vrg, data.wt);
                }
                else
                {
                    Nscore(ref vrg, data.wt1);
                }
                StorePhiXkArray(iter, vrg, "PhiX(k)");
                PpmtUtils.Covariance(vrg, out cor);
                MatrixOperations.Eig(cor, out d, out b);
                StoreMatrix(iter, b);
                vrg = MatrixOperations.MatrixProduct(vrg, b);
            }
            // writer1 stays open until the factor rows below have been written.
            writer2.Close();
            writer3.Close();
            writer4.Close();

            // The header is the five column names given by the caller followed by the numbered
            // prefix; for example, prefix "F" with three variables gives ...,F1,F2,F3.
            writer1.Write(bhid + "," + x + "," + y + "," + z + "," + domain);
            for (int j = 0; j < nvar; j++)
            {
                writer1.Write("," + factorNamePrefix + (j + 1).ToString());
            }
            writer1.WriteLine();

            for (int i = 0; i < data.numdat; i++)
            {
                // Every row carries the domain of the first sample, because GPCAHelper takes its
                // domain from that sample.
                writer1.Write(data.Bhid[i] + "," + data.X[i].ToString() + "," + data.Y[i].ToString() + "," + data.Z[i].ToString() + "," + data.domain);
                for (int j = 0; j < nvar; j++)
                {
                    writer1.Write("," + vrg[i, j].ToString());
                }
                writer1.WriteLine();
            }
            writer1.Close();
        }

        /// <summary>
        /// Replaces each column of vrg with normal scores, computed independently for each column.
        /// The column is sorted together with its weights and row indices, cumulative weight
        /// fractions are summed in sorted order, and the midpoint of each sample's interval is
        /// passed to PpmtUtils.SnormInv. With four equal weights the midpoints are 0.125, 0.375,
        /// 0.625 and 0.875. Writing through order[j] puts each score back on the row it came from,
        /// so each row still describes the same sample.
        /// </summary>
        private static void Nscore(ref double[,] vrg, double[] wt)
        {
            int fnumdat = vrg.GetLength(0);
            int fnvar = vrg.GetLength(1); 
            double[,] nvrg = new double[fnumdat, fnvar]; 
            double[] rawTab = new double[fnumdat]; 
            double[] val = new double[fnumdat];
            double[] order = new double[fnumdat];
            double[] wtd = new double[fnumdat];
            double[] dum = new double[1];
            int seed = 111197;
            double prob1, prob2; 

            // Now, we want to calculate the transform for each data variable
            Random r = new Random(seed);
            r.NextDouble();
            for (int j = 0; j < seed; j++)
            {
                r.NextDouble();
            }
            double sum = 0;
            for (int k = 0; k < fnumdat; k++)
            {
                sum += wt[k];
            }

            for (int i = 0; i < fnvar; i++)
            {
                for (int j = 0; j < fnumdat; j++)
                {
                    wtd[j] = wt[j];
                    order[j] = j;
                    val[j] = vrg[j, i];
                }
                // The restore loop below relies on wtd and order being permuted along with val, so
                // that order[j] names the original row of the j-th sorted value.
                PpmtUtils.Dsortem(0, fnumdat - 1, ref val, 2, ref wtd, ref order, ref dum, ref dum, ref dum, ref dum, ref dum);
                prob1 = 0.0;
                prob2 = 0.0;
                // Create normal score for each sample
                for (int j = 0; j < fnumdat; j++)
                {
                    // Dividing by the total weight makes prob2 reach 1 after the last sample,
                    // which keeps every midpoint strictly between 0 and 1 when all weights are
                    // positive.
                    prob2 += (wtd[j] / sum);
                    rawTab[j] = PpmtUtils.SnormInv((prob2 + prob1) * 0.5);
                    prob1 = prob2;
                }

                // restore the order based on ordering index number
                // replace the variables value with NScore value
                for (int j = 0; j < fnumdat; j++)
                {
                    nvrg[(int)order[j], i] = rawTab[j];
                }
            }
            vrg = MatrixOperations.CopyMatrix(nvrg);
        }

        /// <summary>
        /// Writes a one-line header and then the transpose of the matrix, so file row j is column j
        /// of the matrix. Every row ends in a comma, which the readers ignore because they read
        /// only nvar fields.
        /// </summary>
        private static void StoreMatrix(int iter, double[,] matrix)
        {
            writer4.WriteLine("Iteration = " + (iter + 1).ToString()
                + " back-transform matrix of dimension " + nvar.ToString() + "x" + nvar.ToString());
            double[,] m = MatrixOperations.MatTranspose(matrix); 
            for (int j = 0; j < nvar; j++)
            {
                for (int k = 0; k < nvar - 1; k++)
                {
                    writer4.Write(m[j, k].ToString() + ",");
                }
                writer4.WriteLine(m[j, nvar - 1].ToString() + ",");
            }
        }

        /// <summary>
        /// Sorts each column on its own, so a file row holds the i-th smallest value of every
        /// variable rather than one sample. The two header lines are why the readers use a block
        /// stride of numdat + 2.
        /// </summary>
        private static void StoreXkArray(int iter, double[,] array, string st)
        {
            writer2.WriteLine(st + " result at iteration = " + (iter + 1).ToString());
            writer2.WriteLine("Number of data = " + numdat.ToString() + "  Number variables = "
                + nvar.ToString());
            double[,] varray = new double[numdat, nvar];
            for (int i = 0; i < nvar; i++)
            {
                double[] column =
                    MatrixOperations.CopyColumn(i, array);
                Array.Sort<double>(column);
                for (int j = 0; j < numdat; j++)
                {
                    varray[j, i] = column[j];
                }
            }
            for (int i = 0; i < numdat; i++)
            {
                for (int j = 0; j < nvar - 1; j++)
                {
                    writer2.Write(varray[i, j].ToString() + ",");
                }
                writer2.WriteLine(varray[i, nvar - 1]);
            }
        }

        /// <summary>
        /// Uses the same layout as StoreXkArray, written to the PhiXk file after the normal-score
        /// step.
        /// </summary>
        private static void StorePhiXkArray(int iter, double[,] array, string st)
        {
            writer3.WriteLine(st + " result at iteration = " + (iter + 1).ToString());
            writer3.WriteLine("Number of data = " + numdat.ToString() + "  Number variables = "
                + nvar.ToString());
            double[,] varray = new double[numdat, nvar];
            for (int i = 0; i < nvar; i++)
            {
                double[] column =
                    MatrixOperations.CopyColumn(i, array);
                Array.Sort<double>(column);
                for (int j = 0; j < numdat; j++)
                {
                    varray[j, i] = column[j];
                }
            }
            for (int i = 0; i < numdat; i++)
            {
                for (int j = 0; j < nvar - 1; j++)
                {
                    writer3.Write(varray[i, j].ToString() + ",");
                }
                writer3.WriteLine(varray[i, nvar - 1]);
            }
        }

    
    }
}
