using System;
using System.Collections.Generic;
using System.Linq;

namespace Dranoro.Supervisor.Core.Math.Variography.Sgs.Multivariate
{
    /// <summary>
    /// Working tables of the PPMT transform. The per-sample arrays keep the input order.
    /// RawTable holds each variable's values sorted ascending and GaussianTable the matching
    /// normal scores, one table for every variable. Vrg holds the unweighted normal scores of
    /// the samples, and R a fixed-seed random matrix from which the rotations are completed.
    /// </summary>
    public class IntermediateData
    {
        public int nvars, ndata;
        public double[,] Vrg, R, RawTable;
        public double[] GaussianTable, Weight, X, Y, Z;
        public string[] BHID, Domain;
        public double LagDist, LagTol;

        public IntermediateData(IEnumerable<MultivariateDatum> sample, PpmtParms parms)
        {
            var samples = sample.ToArray();
            ndata = samples.Length;
            nvars = samples[0].Value.Length;
            X = samples.Select(u => u.X).ToArray();
            Y = samples.Select(u => u.Y).ToArray();
            Z = samples.Select(u => u.Z).ToArray();
            BHID = samples.Select(u => u.BHID).ToArray();
            Domain = samples.Select(u => u.Domain).ToArray();
            Weight = samples.Select(u => u.Weight).ToArray();
            LagDist = parms.LagDistance;
            LagTol = parms.LagTolerance;

            var raw = new double[ndata, nvars];
            RawTable = new double[ndata, nvars];
            GaussianTable = new double[ndata];
            for (int j = 0; j < nvars; j++)
            {
                var column = samples.Select(u => u.Value[j]).OrderBy(v => v).ToArray();
                for (int i = 0; i < ndata; i++)
                {
                    raw[i, j] = samples[i].Value[j];
                    RawTable[i, j] = column[i];
                }
            }
            for (int i = 0; i < ndata; i++)
            {
                GaussianTable[i] = PpmtUtils.SnormInv((i + 0.5) / ndata);
            }

            // Unit weights, so that the one GaussianTable inverts the scores of every variable.
            PpmtUtils.Nscore(raw, Enumerable.Repeat(1.0, ndata).ToArray(), out Vrg);

            var random = new Random(69069);
            R = new double[nvars, nvars];
            for (int i = 0; i < nvars; i++)
            {
                for (int j = 0; j < nvars; j++)
                {
                    R[i, j] = PpmtUtils.SnormInv(random.NextDouble());
                }
            }
        }
    }
}
