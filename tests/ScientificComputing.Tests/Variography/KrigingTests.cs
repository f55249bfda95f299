using System.Collections.Generic;
using System.Linq;
using Dranoro.Supervisor.Core.Data;
using Dranoro.Supervisor.Core.Math.Utils;
using Dranoro.Supervisor.Core.Math.Variography.CrossValidation;
using Dranoro.Supervisor.Core.Math.Variography.Gslib;
using Dranoro.Supervisor.Core.Math.Variography.Kna;
using Xunit;

namespace ScientificComputing.Tests.Variography
{
    public class KrigingTests
    {
        /// <summary>
        /// No nugget, one spherical structure of sill 1 and isotropic range a.
        /// </summary>
        internal static GslibVariogram Spherical(double a)
        {
            var variogram = new GslibVariogram();
            // Zero angles and equal ranges make the covariance depend only on distance. At h = 5
            // with a = 10 it is 1 − (1.5·0.5 − 0.5·0.125) = 0.3125.
            variogram.Add(new GslibStructure(GslibStructureType.Spherical, 1, 0, 0, 0, a, a, a));
            return variogram;
        }

        /// <summary>
        /// A sits at the origin with grade 1 and B sits 4 along x with grade 3. The fifth KnaData
        /// argument is the value kriged, as the expected estimate of 2 shows.
        /// </summary>
        static KnaDataSet TwoSamples()
        {
            return new KnaDataSet(new[] { new KnaData("A", 0, 0, 0, 1), new KnaData("B", 4, 0, 0, 3) });
        }

        /// <summary>
        /// Three samples lie on the x axis at 0, 10 and 20. Each end sample has neighbours 10 and
        /// 20 away, and the middle one has two neighbours 10 away.
        /// </summary>
        static CrossValDataSet ThreeSamples(double a, double b, double c)
        {
            return new CrossValDataSet(new[] { new KnaData("A", 0, 0, 0, a), new KnaData("B", 10, 0, 0, b), new KnaData("C", 20, 0, 0, c) });
        }

        /// <summary>
        /// One block with one discretisation point. The second search argument is the sample cap,
        /// as the NumUsed checks bear out, and trimming limits of ±1e20 lie far beyond every grade
        /// used.
        /// </summary>
        static CrossValParameters CrossValParams(int maxSamples)
        {
            return new CrossValParameters
            {
                BlockParams = new KnaBlockParams(new Point3d(0, 0, 0), new Size3<int>(1, 1, 1), new Size3<double>(1, 1, 1)),
                SearchParams = new CrossValSearchParameters(1, maxSamples, 0, 100, 100, 100, 0, 0, 0, false),
                LowerTrimmingLimit = -1e20,
                UpperTrimmingLimit = 1e20
            };
        }

        /// <summary>
        /// Both samples are √12 from the centroid (2,2,2), so they get equal weights and the
        /// estimate is their mean, 2. One discretisation point makes the block variance C(0) = 1,
        /// so efficiency is 1 − 0.713661 = 0.286339. The slope equals (0.286339 + 0.214831) /
        /// (0.286339 + 2·0.214831) ≈ 0.699957, using the Lagrange multiplier's magnitude.
        /// </summary>
        static void AssertTwoSampleBlock(IKnaResult r)
        {
            Assert.Equal(new[] { 2.0, 2, 2 }, new[] { r.Centroid.X, r.Centroid.Y, r.Centroid.Z });
            Assert.Equal(2, r.Estimate, 5);
            Assert.Equal(0.713661, r.EstimateVariance, 5);
            Assert.Equal(2, r.InformingSampleCount);
            Assert.Equal(-0.214831, r.LagrangeMultiplier, 5);
            Assert.Equal(0.699957, r.Slope, 5);
            Assert.Equal(0.286339, r.KrigingEfficiency, 5);
            Assert.Equal(1, r.BlockVariance, 5);
        }

        [Fact]
        public void Kna_KrigesEachBlockWithASampleNearItsCentre()
        {
            var data = TwoSamples();
            // Unlike the one-block test, this grid is built from the data set, yet
            // AssertTwoSampleBlock still expects the centroid (2,2,2).
            var blocks = new KnaBlockParams(data, new Point3d(4, 4, 4), new Size3<int>(1, 1, 1), new Size3<double>(12, 12, 12));

            var results = KnaCalculator.Calculate(data, blocks, new KnaSearchParams(1, 10, 0, 100, 100, 100, 0, 0, 0), Spherical(10));

            AssertTwoSampleBlock(Assert.Single(results));
        }

        [Fact]
        public void KnaOneBlock_KrigesTheGivenBlock()
        {
            // The centroid is given directly here, so the same expectations show that the
            // single-block path matches the grid path.
            var block = new KnaBlockParams(new Point3d(2, 2, 2), new Size3<int>(1, 1, 1), new Size3<double>(12, 12, 12));

            var results = KnaOneBlockCalculator.Calculate(TwoSamples(), block, new KnaSearchParams(1, 10, 0, 100, 100, 100, 0, 0, 0), Spherical(10));

            AssertTwoSampleBlock(Assert.Single(results));
        }

        [Fact]
        public void Kna_DropsABlockWhoseKrigingSystemIsSingular()
        {
            // Two samples at one place give two equal rows.
            var data = new KnaDataSet(new[] { new KnaData("A", 0, 0, 0, 1), new KnaData("B", 0, 0, 0, 3) });
            var blocks = new KnaBlockParams(data, new Point3d(4, 4, 4), new Size3<int>(1, 1, 1), new Size3<double>(12, 12, 12));

            // A singular system yields no result at all, so the sequence is empty rather than
            // holding a block with undefined weights.
            Assert.Empty(KnaCalculator.Calculate(data, blocks, new KnaSearchParams(1, 10, 0, 100, 100, 100, 0, 0, 0), Spherical(10)));
        }

        [Fact]
        public void CrossValidation_EstimatesEachSampleFromTheOthers()
        {
            var progress = new List<double>();

            // The expected variances match the variogram scaled by 2/3, the population variance of
            // grades 1, 2 and 3. For sample A, C(10) = 14/27 and C(20) = 4/27 give weights 23/26
            // on B and 3/26 on C. That yields 2·23/26 + 3·3/26 = 55/26, and a variance of 667/702
            // × 2/3 = 667/1053.
            var results = CrossValCalculator.Calculate(ThreeSamples(1, 2, 3), CrossValParams(2), Spherical(30), (p, m) => progress.Add(p));

            var rows = results.Results.ToList();
            // Rows come back in sample order, numbered from 0.
            Assert.Equal(new[] { 0, 1, 2 }, rows.Select(r => r.Number));
            Assert.All(rows, r => Assert.Equal(2, r.NumUsed));
            // The middle sample's neighbours are both 10 away, giving equal weights and an
            // estimate of 2. Sample C mirrors A, giving 3·23/26 + 1·3/26 = 49/26...
            Assert.Equal(new[] { 55 / 26.0, 2, 49 / 26.0 }.Select(v => System.Math.Round(v, 5)), rows.Select(r => System.Math.Round(r.Estimate, 5)));
            // For B, weights of 1/2 give μ = −1/18 and a variance of 29/54 before the 2/3 scaling,
            // which is 29/81.
            Assert.Equal(new[] { 667 / 1053.0, 29 / 81.0, 667 / 1053.0 }.Select(v => System.Math.Round(v, 5)), rows.Select(r => System.Math.Round(r.EstimateVariance, 5)));
            Assert.Equal(3, results.SummaryStats.Basic.NumberOfEstimatedPoints);
            Assert.Equal(3, results.SummaryStats.Basic.NumberOfSamples);
            Assert.Null(results.SummaryStats.Extra);
            // The callback's first report is 0 and its last is 1, so progress spans the whole run.
            Assert.Equal(0, progress.First());
            Assert.Equal(1, progress.Last());
        }

        [Fact]
        public void CrossValidation_BackTransformsScoresThroughTheTable()
        {
            var parms = CrossValParams(2);
            // The scores −1, 0 and 1 pair with raw values 1, 2 and 5.
            parms.ApplyBackTransformation = true;
            parms.BackTransformationTable = new BackTransformationTable
            {
                RawValues = new[] { new Datum(1), new Datum(2), new Datum(5) },
                TransformedValues = new[] { new Datum(-1), new Datum(0), new Datum(1) }
            };

            var rows = CrossValCalculator.Calculate(ThreeSamples(-1, 0, 1), parms, Spherical(30)).Results.ToList();

            // TrueValue reports each sample's raw value, not its score.
            Assert.Equal(new[] { 1.0, 2, 5 }, rows.Select(r => r.TrueValue));
            // A's score estimate 3/26 lies between scores 0 and 1, so interpolation gives 2 +
            // 3·(3/26) = 61/26. C's −3/26 gives 2 − 3/26 = 49/26, and B's 0 maps to 2.
            Assert.Equal(new[] { 61 / 26.0, 2, 49 / 26.0 }.Select(v => System.Math.Round(v, 5)), rows.Select(r => System.Math.Round(r.Estimate, 5)));
        }

        [Fact]
        public void OneNeighbour_VarianceGrowsWithItsDistance()
        {
            // With one neighbour, w = 1 and μ = C(h) − 1, so the variance is 2(1 − C(h)). Every
            // sample's nearest neighbour is 10 away, giving 2·(13/27)·(2/3) = 52/81.
            var rows = CrossValCalculator.Calculate(ThreeSamples(1, 2, 3), CrossValParams(1), Spherical(30)).Results;
            Assert.All(rows, r => Assert.Equal(52 / 81.0, r.EstimateVariance, 5));

            var data = TwoSamples();
            var search = new KnaSearchParams(1, 1, 0, 100, 100, 100, 0, 0, 0);
            var blocks = new KnaBlockParams(data, new Point3d(4, 4, 4), new Size3<int>(1, 1, 1), new Size3<double>(12, 12, 12));
            // Each sample is √12 from the block centre, where C ≈ 0.50118 at range 10. So 2(1 − C)
            // ≈ 0.99766 whichever sample is picked, and the grades 1 and 3 have variance 1.
            Assert.Equal(0.997661, Assert.Single(KnaCalculator.Calculate(data, blocks, search, Spherical(10))).EstimateVariance, 5);

            var block = new KnaBlockParams(new Point3d(2, 2, 2), new Size3<int>(1, 1, 1), new Size3<double>(12, 12, 12));
            Assert.Equal(0.997661, Assert.Single(KnaOneBlockCalculator.Calculate(data, block, search, Spherical(10))).EstimateVariance, 5);

            // That calculator's block centre is 2 from each sample, where C(2) = 0.704, so the
            // variance is 2(1 − 0.704) = 0.592.
            Assert.Equal(0.592, LocalTopcutTests.OneNeighbourVariance(), 5);
        }
    }
}
