/*
 * Runs kriging neighbourhood analysis over every block the block parameters describe and returns
 * one result per block. Calculate copies the data set into parallel arrays, scales the variogram
 * by the sample variance, prepares the search and block helpers and computes one block variance.
 * For each block, a single KnaOneBlockKrigHelper is reset, selects nearby samples, solves the
 * weights when enough samples pass, and derives the estimate, its variance and the KNA statistics.
 * The helper carries state from one call to the next, so within a block the order IniOutPut,
 * SetCloseData, Krig_Wt, Compute_krigestimate, KNA must hold.
 */
using System.Collections.Generic;
using System.Linq;
using Dranoro.Supervisor.Core.Math.Utils;
using Dranoro.Supervisor.Core.Math.Variography.Gslib;

namespace Dranoro.Supervisor.Core.Math.Variography.Kna
{
    public class KnaOneBlockCalculator
    {
        private const double UnestimatedResultValue = 0.0;
        private const double BlockNotEstimated = -99.0;

        public static IEnumerable<IKnaResult> Calculate(KnaDataSet dataSet, KnaBlockParams blockParams, KnaSearchParams searchParams, GslibVariogram variogram)
        {
            // Data copies the data set into parallel coordinate and value arrays, plus trimmed
            // drill-hole IDs and a record array of ordinals 0, 1, 2, ... used to find each
            // sample's drill hole.
            var d = new Data(dataSet);

            var iprint = 0;

            var block = new BlockHelper(blockParams, false);

            var search = new OneBlockSearchHelper(searchParams, block);

            // The scaled variogram, not the one passed in, feeds Bloc_Var and every covariance the
            // kriging helper computes.
            var vario = variogram.Scale(dataSet.SampleVariance);

            // The arrays go by ref, so Setsupr may replace the ones d holds; every later call
            // reads d's fields again and sees whatever Setsupr left there.
            search.Setsupr(iprint, ref d.x, ref d.y, ref d.z, ref d.vr, ref d.record);
            search.Picksup();

            block.Block_Partition();
            // One block variance serves every block in the loop: it starts the variance in
            // Compute_krigestimate, is the base of keff and slope, and is copied into each result.
            var blockVariance = block.Bloc_Var(vario);


            // The sample variance goes in as the helper's unbias value: it fills the
            // ordinary-kriging constraint row and right-hand side and enters the single-sample
            // variance.
            var krigHelper = new KnaOneBlockKrigHelper(block, search, vario, blockVariance, dataSet.SampleVariance);
            var partialResult = new List<IKnaResult>();
            for (int ib = 0; ib < block.nxyz; ib++) //loop over all blocks
            {
                var ising = 0;
                // IniOutPut sets estimate, estimateV and the helper's KNA fields to -99, so a
                // block that skips kriging keeps that marker.
                krigHelper.IniOutPut(out var estimate, out var estimateV);
                block.Bloc_centre(ib, out double[] xyzdb);

                krigHelper.SetCloseData(d.x, d.y, d.z, d.vr, xyzdb, d.record, d.dh);

                // vra.Length is the count SetCloseData accepted for this block; with fewer than
                // ndmin, kriging is skipped entirely.
                if (krigHelper.vra.Length >= search.ndmin)
                {
                    krigHelper.Krig_Wt(out ising);
                    // A negative ising leaves estimate at -99, so the block is reported as
                    // unestimated.
                    if (ising >= 0)
                    {
                        krigHelper.Compute_krigestimate(krigHelper.krig_wt, krigHelper.r_mat, out estimate, out estimateV);
                        krigHelper.KNA(estimateV);
                    }
                }

                var p = new Point3d(xyzdb[0], xyzdb[1], xyzdb[2]);
 
                // The -99 check picks the result type: an unestimated block still reports its
                // centroid, block variance and accepted sample count.
                var result = estimate == BlockNotEstimated ? 
                    CreateUnestimatedResult(p, blockVariance, krigHelper.vra.Length) : 
                    CreateResult(p, blockVariance, estimate, estimateV, krigHelper);

                partialResult.Add(result);
            }

            return partialResult;
        }

        private static KnaResult CreateUnestimatedResult(Point3d centroid, double blockVariance, int sampleCount)
        {
            return new KnaResult
            {
                Centroid = centroid,
                BlockVariance = blockVariance,
                Estimate = UnestimatedResultValue,
                EstimateVariance = UnestimatedResultValue,
                InformingSampleCount = sampleCount,
                Slope = UnestimatedResultValue,
                KrigingEfficiency = UnestimatedResultValue,
                LagrangeMultiplier = UnestimatedResultValue,
                NegativeWeightCount = UnestimatedResultValue,
                NegativeWeightSum = UnestimatedResultValue
            };
        }

        /// <summary>
        /// Reads the slope, keff, lagrange and negative-weight figures that KNA left in the helper
        /// for this block.
        /// </summary>
        private static KnaResult CreateResult(Point3d centroid, double blockVariance, double est, double estv, KnaOneBlockKrigHelper krige)
        {
            return new KnaResult
            {
                Centroid = centroid,
                BlockVariance = blockVariance,
                Estimate = est,
                EstimateVariance = estv,
                InformingSampleCount = krige.vra.Length,

                Slope = krige.slope,
                KrigingEfficiency = krige.keff,
                LagrangeMultiplier = krige.lagrange,
                NegativeWeightCount = krige.n_negw,
                NegativeWeightSum = krige.sum_negw,
            };
        }
    
        class Data
        {
            public double[] x;
            public double[] y;
            public double[] z;
            public double[] vr;
            public double[] record;

            public string[] dh;

            public Data(KnaDataSet dataSet)
            {
                Initialise(dataSet);
            }

            private void Initialise(KnaDataSet dataSet)
            {
                vr = dataSet.Values.Select(v => v.Value).ToArray();
                x = dataSet.Values.Select(v => v.X).ToArray();
                y = dataSet.Values.Select(v => v.Y).ToArray();
                z = dataSet.Values.Select(v => v.Z).ToArray();
                dh = dataSet.Values.Select(v => v.DrillHoleId?.Trim()).ToArray();
                // record holds each sample's position in dataSet.Values as a double; SetCloseData
                // reaches dh through it, while it indexes coordinates directly.
                record = Enumerable.Range(0, vr.Length).Select(i => (double) i).ToArray();
            }
        }
    }
}
