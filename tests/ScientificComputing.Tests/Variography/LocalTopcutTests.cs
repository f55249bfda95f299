/*
 * Drives the local topcut kriging calculator on a one-block model of 12 m cubes and compares its
 * output with values traced by hand under the shared spherical variogram. Two samples 2 m either
 * side of the centroid (6,6,6) give fixed estimates and variances. Other cases cover
 * distance-based capping of a high sample, the transition-rate solver, a hand-assembled call to
 * the per-block routine, and post-processing that maps parent-block results onto sub-block cells.
 * The static model, block, search and option objects are shared by the tests, so changing one
 * moves their expected values.
 */
using System.Collections.Generic;
using System.Linq;
using Dranoro.Supervisor.Core.Math.Utils;
using Dranoro.Supervisor.Core.Math.Variography.Kna;
using Dranoro.Supervisor.Core.Math.Variography.LKNO;
using Xunit;

namespace ScientificComputing.Tests.Variography
{
    public class LocalTopcutTests
    {
        /// <summary>
        /// One parent block of 12 m at the origin, so its centroid is (6,6,6), as the first test
        /// asserts.
        /// </summary>
        static readonly LKNOModelDefinition OneBlockModel = new LKNOModelDefinition(new Point3d(0, 0, 0), new Size3<int>(1, 1, 1),
            new Size3<double>(12, 12, 12), new Size3<int>(1, 1, 1), false, false, null);

        static readonly LKNOBlockParams BlockParams = new LKNOBlockParams(OneBlockModel.Centroid, new Size3<int>(1, 1, 1),
            new Size3<int>(1, 1, 1), new Size3<double>(12, 12, 12));

        static readonly LKNOOptimalParms Optimal = new LKNOOptimalParms(LKNOOption.Keff, .01, .01, .01);

        /// <summary>
        /// Reads values in groups of x, y, z and grade, naming the samples H0, H1 and so on. The
        /// integer division drops any trailing group shorter than four values.
        /// </summary>
        static KnaDataSet Samples(params double[] xyzv)
        {
            return new KnaDataSet(Enumerable.Range(0, xyzv.Length / 4)
                .Select(i => new KnaData("H" + i, xyzv[4 * i], xyzv[4 * i + 1], xyzv[4 * i + 2], xyzv[4 * i + 3])).ToList());
        }

        /// <summary>
        /// Grades 1 and 3 sit at x = 4 and x = 8 on the centroid's line, each 2 m from it and 4 m
        /// apart.
        /// </summary>
        static readonly KnaDataSet TwoSamples = Samples(4, 6, 6, 1, 8, 6, 6, 3);

        /// <summary>
        /// Builds one search set with the given number, the same range on all three axes and the
        /// given sample cap. The set number comes back in SearchParmSet.
        /// </summary>
        static LKNOSearchParmSet Search(int set, int maxSamples, double range)
        {
            return new LKNOSearchParmSet(new[] { new LKNOSearchParams(set, 1, maxSamples, 0, 0, range, range, range, 0, 0, 0) });
        }

        static readonly LKNOTopcutParams NoTopcut = new LKNOTopcutParams(UserOption.NoTopcut, false, 0, 0, false, null);

        /// <summary>
        /// Single enforces that the one-block model yields exactly one result.
        /// </summary>
        internal static ILKNOLocalTopcutResult OneBlock(KnaDataSet data, LKNOSearchParmSet search, LKNOTopcutParams topcut, double a)
        {
            return LKNOLocalTopcutCalculator.Calculate(data, OneBlockModel, BlockParams, search, topcut, Optimal, KrigingTests.Spherical(a), "1").Single();
        }

        internal static double OneNeighbourVariance()
        {
            // Search set 7 with a cap of one sample, so the block is kriged from a single
            // neighbour.
            return OneBlock(TwoSamples, Search(7, 1, 100), NoTopcut, 10).EstimateVariance;
        }

        /// <summary>
        /// Equal distances give weights of 1/2 and an estimate of 2. With C(2) = 0.704 and C(4) =
        /// 0.432, μ = 0.704 − 0.716 = −0.012, so the variance is 1 − 0.704 + 0.012 = 0.308.
        /// </summary>
        static void AssertTwoSampleBlock(ILKNOLocalTopcutResult r)
        {
            Assert.Equal(2, r.Estimate, 5);
            Assert.Equal(0.308, r.EstimateVariance, 5);
            Assert.Equal(2, r.InformingSampleCount);
            Assert.Equal(7, r.SearchParmSet);
        }

        [Fact]
        public void LocalTopcut_KrigesEveryModelBlock()
        {
            var r = OneBlock(TwoSamples, Search(7, 10, 100), NoTopcut, 10);

            Assert.Equal(0, r.IJK);
            Assert.Equal(new[] { 6.0, 6, 6 }, new[] { r.Centroid.X, r.Centroid.Y, r.Centroid.Z });
            AssertTwoSampleBlock(r);
            // Efficiency is 1 − 0.308 with block variance 1. The slope (0.692 + 0.012)/(0.692 +
            // 0.024) reduces to 0.704/0.716.
            Assert.Equal(0.692, r.KrigingEfficiency, 5);
            Assert.Equal(0.704 / 0.716, r.Slope, 5);
            // 0.5 matches the grades' standard deviation of 1 over their mean of 2.
            Assert.Equal(0.5, r.CV, 5);
            // With NoTopcut no local maximum grade is reported.
            Assert.Null(r.LocalMaxGrade);
        }

        [Fact]
        public void LocalTopcut_CapsSamplesByTheirDistanceFromTheBlockCentre()
        {
            var topcut = new LKNOTopcutParams(UserOption.LocalTopCut, false, 1.2, 0, true, new TransitionTopCutParams(50, 0, 100, 1, 10, 30));

            // The 25 at the centre keeps half the way from the global cut 10 to the sample maximum 30.
            var r = OneBlock(Samples(6, 6, 6, 25, 2, 6, 6, 1, 10, 6, 6, 1, 6, 2, 6, 1), Search(1, 10, 100), topcut, 10);
            // The 25 sits on the centroid, and with no nugget it takes all the weight, so the
            // estimate equals its capped value.
            Assert.Equal(20, r.Estimate, 5);

            // 120 m away, beyond the 100 m decay distance, the 25 is cut at the global 10.
            r = OneBlock(Samples(126, 6, 6, 25, 2, 6, 6, 1, 10, 6, 6, 1, 6, 2, 6, 1), Search(1, 10, 200), topcut, 300);
            // The wider search of 200 reaches the sample 120 m from the centroid.
            Assert.Equal((double?)10, r.LocalMaxGrade);
        }

        [Fact]
        public void LocalTopcutForOneBlock_WritesItsResultSlot()
        {
            // Assembles by hand each input that LKNOCalculatorModifiedForProgressReport.Calculate
            // takes for one block, reusing the shared model, search and option objects.
            var data = new Data(TwoSamples);
            var search = Search(7, 10, 100);
            var block = new LKNOBlockHelper(BlockParams);
            var topcut = new LKNOTopcutHelper(NoTopcut);
            // Scaling by the sample variance, which is 1 for grades 1 and 3, keeps the expected
            // values equal to those of the full-calculator test.
            var variogram = KrigingTests.Spherical(10).Scale(TwoSamples.SampleVariance);
            var blockVariance = block.BlocVar(variogram);
            var searchHelpers = new[] { new LKNOSearchHelper(search.SearchParams[0], block) };
            // The search helper is loaded with the sample arrays, and Picksup is called before any
            // kriging helper uses it.
            searchHelpers[0].Setsupr(0, ref data.x, ref data.y, ref data.z, ref data.vr, ref data.record);
            searchHelpers[0].Picksup();
            var krige = new LKNOLocalTopcutKrigingHelper[1, 1];
            krige[0, 0] = new LKNOLocalTopcutKrigingHelper(block, searchHelpers[0], topcut, variogram, blockVariance, TwoSamples.SampleVariance);
            // One row with one slot. Calculate writes the block's result into results[0][0], which
            // the assertion reads back.
            var results = new[] { new LKNOLocalTopcutResult[1] };

            // Each array argument has one entry, matching the single search helper.
            LKNOCalculatorModifiedForProgressReport.Calculate(0, 0, 0, data, new LKNOBlankModHelper(OneBlockModel, "1"), blockVariance,
                searchHelpers, search, topcut, Optimal, krige, new[] { new double[10] }, new[] { new double[10] }, new[] { new double[10] },
                new[] { new double[10] }, new[] { new List<int>() }, new[] { new List<double>() }, ref results);

            AssertTwoSampleBlock(results[0][0]);
        }

        /// <summary>
        /// The assertion is exact, so the method returns the exponent to two decimals: log2(6) ≈
        /// 2.585 comes back as 2.58.
        /// </summary>
        [Fact]
        public void TransitionRate_SolvesTheCapCurveForItsExponent()
        {
            // Halfway out, 0.375 = 0.25 + 0.75 * 0.5^t gives t = log2(6).
            Assert.Equal(2.58, new InteractiveTopcut().CalTransitionalRate(0, 100, 0.25, 50, 0.375));
        }

        [Fact]
        public void PostProcess_SkipsCellsThatHaveNoResult()
        {
            // Two sub-blocks in parent block 0 and one in parent block 1; only block 1 was estimated.
            var cells = new[] { 3.0, 9, 18 }.Select(z => new BlankCell(new Point3d(6, 6, z), new Size3<double>(12, 12, 6), 1, "1", 0));
            // The cells are 6 m high at z = 3, 9 and 18. In this model two parent blocks high, the
            // first two fall in block 0 (z 0 to 12) and the third in block 1 (z 12 to 24).
            var model = new LKNOModelDefinition(new Point3d(0, 0, 0), new Size3<int>(1, 1, 2), new Size3<double>(12, 12, 12),
                new Size3<int>(1, 1, 1), true, true, cells);

            // Only the cell whose parent has a result comes back, carrying that parent's estimate
            // at its own centroid.
            var r = LKNOCalculatorModifiedForProgressReport.PostProcess(new[] { new LKNOLocalTopcutResult { IJK = 1, Estimate = 2 } },
                new LKNOBlankModHelper(model, "1")).Single();

            Assert.Equal(18, r.Centroid.Z);
            Assert.Equal(2, r.Estimate);
        }
    }
}
