/*
 * Prepares a sample for the transform in GPCATransform. The constructor creates the temporary and
 * coordinate folders and takes the variable count and domain from the first sample. It then writes
 * the DomainName file that InverseGPCAHelper reads back and copies coordinates, ids and weights
 * into arrays. Finally it builds vrg by adding a small seeded random offset to every value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dranoro.Supervisor.Core.Math.Variography.Sgs.Multivariate;

namespace Dranoro.Supervisor.Core.Math.Variography.Sgs.MvGPca
{
    public class GPCAHelper
    {
        /// <summary>
        /// Upper bound of the offset added to each value; every offset is tiny times a draw in [0,
        /// 1).
        /// </summary>
        private double tiny = 1.49E-08;
        private int seed = 11111;
        private string folder; 
        private string XYZfolder;
        public double[] X; 
        public double[] Y; 
        public double[] Z; 
        public double[] wt;
        public double[] wt1; 
        public string[] Bhid; 
        public double[,] vr;
        public double[,] vrg; 
        public int nvar; 
        public int numdat; 
        public int numIteration; 
        public string domain;

        public GPCAHelper(IEnumerable<MultivariateDatum> sample, int numIter, string basePath)
        {
            folder = basePath + SgsStorageFoder.TempSimFolderPath;
            if (!System.IO.Directory.Exists(folder))
            {
                System.IO.Directory.CreateDirectory(folder);
            }
            XYZfolder = SgsStorageFoder.CoordinatesFolderPath; 
            if (!System.IO.Directory.Exists(basePath + XYZfolder))
            {
                System.IO.Directory.CreateDirectory(basePath + XYZfolder);
            }
                
            // An empty sample makes First() throw InvalidOperationException. vr and vrg are sized
            // from the first sample's value count, so every sample's Value must hold at least nvar
            // entries or the copy loop throws IndexOutOfRangeException.
            nvar = sample.First().Value.Length;
            numIteration = numIter;
            numdat = sample.Count();
            domain = sample.First().Domain;

            StoreDomainInformation(basePath); 
            Bhid = sample.Select(u => u.BHID).ToArray();
            X = sample.Select(u => u.X).ToArray();
            Y = sample.Select(u => u.Y).ToArray();
            Z = sample.Select(u => u.Z).ToArray();
            wt = sample.Select(u => u.Weight).ToArray();
            double[][] vu = sample.Select(u => u.Value).ToArray();

            vr = new double[numdat, nvar];
            vrg = new double[numdat, nvar];
            // Unit weights, used by every iteration after the first.
            wt1 = new double[numdat];
            for (int i = 0; i < numdat; i++)
            {
                wt1[i] = 1;
            }

            // A fixed seed and a fixed number of discarded draws (seed + 1) make the offsets
            // identical on every run for the same sample order.
            Random r = new Random(seed);
            r.NextDouble();
            for (int j = 0; j < seed; j++)
            {
                r.NextDouble();
            }
            for (int i = 0; i < numdat; i++)
            {
                for (int j = 0; j < nvar; j++)
                {
                    vrg[i, j] = vu[i][j] + tiny * r.NextDouble();
                }
            }
        }

        /// <summary>
        /// Writes one quantile per sample using the same midpoint rule as Nscore but with unit
        /// weights, so the j-th value comes from (2j + 1) / (2 numdat); with numdat = 4 the
        /// probabilities are 0.125, 0.375, 0.625 and 0.875.
        /// </summary>
        private void CalSampleQuantiles(int seed)
        {
            var path = System.IO.Path.Combine(folder, "GaussTab.csv");
            System.IO.StreamWriter my_writerQua = new System.IO.StreamWriter(path);

            double prob1, prob2, sum = 0;
            for (int j = 0; j < numdat; j++)
            {
                sum += wt1[j];
            }
            prob1 = 0.0;
            prob2 = 0.0;
            for (int j = 0; j < numdat; j++)
            {
                prob2 += (wt1[j] / sum);
                my_writerQua.WriteLine(PpmtUtils.SnormInv((prob2 + prob1) * 0.5));
                prob1 = prob2;
            }
            my_writerQua.Close();
        }

        /// <summary>
        /// The row written here is the one InverseGPCAHelper.GetDomainInformation parses, in the
        /// order domain, sample count, iteration count and variable count; the reader skips the
        /// header line.
        /// </summary>
        private void StoreDomainInformation(string basePath)
        { 
            var path = basePath + XYZfolder;

            if (!System.IO.Directory.Exists(path))
            {
                System.IO.Directory.CreateDirectory(path);
            }
            System.IO.StreamWriter my_writer = new System.IO.StreamWriter(System.IO.Path.Combine(path, "DomainName"));

            my_writer.WriteLine("Domain's Name,NumberofSample, Number of Iterations, Number of variables");
            my_writer.WriteLine(domain + "," + numdat.ToString() + "," + numIteration.ToString() +
                                "," + nvar.ToString());
            my_writer.Close(); 
        }
    }
}
