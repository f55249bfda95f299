/*
 * Exercises the SGS pipeline on the grid and samples of SgsRun: model set-up, the Gaussian
 * transform, the search and kriging helpers, the simulation, the merge done by validation, and the
 * block summaries computed after simulation. Each test gets its own folder from TempFolderTest and
 * passes Dir as the base path. Most tests start from SgsRun.Run, which simulates every domain and
 * asserts the merge. Tests that read blocks go through RunAndReblock, which adds PreCalculation
 * before any block query. The search and kriging tests build the helpers by hand, in the order
 * SetGrid, Ctable, then the kriging helper.
 */
using System.IO;
using System.Linq;
using Dranoro.Supervisor.Core.Math.Utils;
using Dranoro.Supervisor.Core.Math.Variography.Sgs;
using Dranoro.Supervisor.Core.Math.Variography.Sgs.Multivariate;
using ScientificComputing.Tests.Variography;
using Xunit;

namespace ScientificComputing.Tests.Sgs
{
    /// <summary>
    /// Shares the Sgs collection with SisTests, so the two classes never run at the same time.
    /// </summary>
    [Collection("Sgs")]
    public class SgsTests : TempFolderTest
    {
        /// <summary>
        /// Blocks of 10 x 10 x 10 on the 5 x 5 x 10 grid take 2 x 2 x 1 = 4 nodes each, and the 20
        /// x 20 nodes give 10 x 10 = 100 blocks: the counts the tests below assert.
        /// </summary>
        static readonly SimReblockParams Rb = SgsRun.Reblock;

        /// <summary>
        /// Runs the simulation and merge, then reblocks every realisation with Rb; the tests that
        /// read block values, percentiles or dig lines start here rather than from Run alone.
        /// </summary>
        ModelParams RunAndReblock()
        {
            var mp = SgsRun.Run(Dir);
            SgsPostSimCalculator.PreCalculation(mp, Rb);
            return mp;
        }

        [Fact]
        public void ModelParams_GivesEachNodeTheDomainOfItsNearestSamples()
        {
            var samples = new[] { new SgsDatum(5, 5, 5, 1, "A"), new SgsDatum(25, 5, 5, 1, "A"), new SgsDatum(75, 5, 5, 1, "B"), new SgsDatum(95, 5, 5, 1, "B") };

            // An extent of 100 x 10 x 10 at spacing 10 gives 10 x 1 x 1 nodes, centred at x 5, 15,
            // ..., 95. The node at 45 is 20 from A's sample at 25 and 30 from B's at 75, so it is
            // A. The node at 55 is 20 from B and 30 from A, so it is B.
            var mp = new ModelParams(1, 1, 0, new Point3d(0, 0, 0), new Point3d(100, 10, 10), new Size3<double>(10, 10, 10), new Size3<int>(1, 1, 1), 1000, samples, 0, null);

            Assert.Equal(new[] { "A", "B" }, mp.DomainName);
            Assert.Equal(new[] { 10, 1, 1 }, new[] { mp.NxNyNz.InX, mp.NxNyNz.InY, mp.NxNyNz.InZ });
            // The centroid checked here is the first node's centre, half a spacing in from the
            // origin.
            Assert.Equal(new[] { 5.0, 5, 5 }, new[] { mp.Centroid.X, mp.Centroid.Y, mp.Centroid.Z });
            Assert.Equal(Enumerable.Range(0, 10).Select(i => (double)i), mp.InputModel.Select(n => n.IJK));
            Assert.Equal("AAAAABBBBB", string.Concat(mp.InputModel.Select(n => n.Domain)));
        }

        [Fact]
        public void GaussianTransform_GivesNormalScoresAndTakesThemBack()
        {
            var samples = new[] { 1.0, 2, 3, 4 }.Select(v => new SgsDatum(0, 0, 0, v)).ToList();
            var trans = new SgsGaussianTransform(new SgsTransformParams(LowTailType.Linear, 1, 0, UpTailType.Linear, 1, 5), samples);
            var vr = samples.Select(s => s.Value).ToArray();

            trans.GaussianTransformSample(ref vr);

            // The scores are the standard normal quantiles of the plotting positions (i + 0.5) /
            // 4, that is 0.125, 0.375, 0.625 and 0.875. For example, the inverse normal of 0.875
            // is 1.1503, and the scores are symmetric because the positions are.
            Assert.Equal(new[] { -1.1503, -0.3186, 0.3186, 1.1503 }, vr.Select(v => System.Math.Round(v, 4)));
            Assert.Equal(3, trans.BackTrans(vr[2]), 6);
            // A score of 0 lies halfway between -0.3186 (value 2) and 0.3186 (value 3), so it
            // back-transforms to 2.5; the score of 3 returns exactly 3.
            Assert.Equal(2.5, trans.BackTrans(0), 6);
        }

        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        public void Sgsim_SimulatesEveryNodeAndHonoursTheDatumOnANode(int sstrat)
        {
            // Runs once with each search strategy, 0 and 1, which SgsRun.Search passes into the
            // search parameters.
            SgsRun.Run(Dir, sstrat);

            for (var k = 0; k < SgsRun.Numsim; k++)
            {
                var sim = SgsValidation.GetOneSimWithCoor(k).ToList();
                Assert.Equal(400, sim.Count);
                // The search tests below fill unsimulated nodes with -99; no value below -98 means
                // the simulation reached every one of the 400 nodes.
                Assert.DoesNotContain(sim, p => p.OneSimGrade < -98);
                // Sample H40 sits exactly on the node centre (12.5, 12.5), so every realisation
                // must give back its 7.0 there after the back transform.
                Assert.Equal(7.0, sim.Single(p => p.Xc == 12.5 && p.Yc == 12.5).OneSimGrade, 6);
            }
        }

        /// <summary>
        /// One datum of score 1.5 at 10 m from the node, spherical variogram of sill 1 and range 40:
        /// C = 0.6328125; simple kriging gives (1.5 C, sqrt(1 - C^2)), ordinary kriging (1.5, sqrt(2(1 - C))).
        /// The SGS kriging helper and its multivariate copy alike.
        /// </summary>
        [Theory]
        [InlineData(false, 0, 0.94922, 0.77431)]
        [InlineData(false, 1, 1.5, 0.85696)]
        [InlineData(true, 0, 0.94922, 0.77431)]
        [InlineData(true, 1, 1.5, 0.85696)]
        public void KrigeKSOLSIM_GivesTheKrigingMeanAndDeviation(bool multivariate, int ktype, double mean, double sd)
        {
            // A single datum of 1.5 at (2.5, 2.5, 5); ktype 0 and 1 select the simple and ordinary
            // kriging rows of the theory data.
            var mp = SgsRun.Model(Dir, ktype, new[] { new SgsDatum(2.5, 2.5, 5, 1.5, "1") });
            // dynamic lets one body call the same-named members of either helper family; a member
            // that one of them lacks would fail only at run time.
            dynamic model = multivariate ? (object)new MultivariateSgsModelHelper(mp) : new SgsModelHelper(mp);
            SgsRun.SetGrid(model, mp, "1");
            dynamic search = multivariate ? (object)new MultivariateSgsSearchHelper(SgsRun.Search(0), model) : new SgsSearchHelper(SgsRun.Search(0), model);
            // The covariance table is built before the kriging helper, from a spherical model of
            // range 40 rather than SgsRun's nugget variogram.
            search.Ctable(model, KrigingTests.Spherical(40));
            dynamic krige = multivariate ? (object)new MultivariateSgsKrigingHelper(model, search, KrigingTests.Spherical(40)) : new SgsKrigingHelper(model, search, KrigingTests.Spherical(40));

            double[] result = SgsRun.KrigeOneDatum(krige);

            // With h = 10 and a = 40, the spherical variogram is 1.5 x 0.25 - 0.5 x 0.25^3 =
            // 0.3671875, so C = 0.6328125. Simple kriging gives 1.5 C = 0.94922 and sqrt(1 -
            // 0.40045) = 0.77431. Ordinary kriging's single weight of 1 gives 1.5 and sqrt(2 x
            // 0.3671875) = 0.85696.
            Assert.Equal(mean, result[0], 5);
            Assert.Equal(sd, result[1], 5);
        }

        [Fact]
        public void Validation_MergesTheRealisationsAndExportsThem()
        {
            var mp = SgsRun.Run(Dir);

            // The merged table holds one row per node, with one grade column per realisation.
            var all = SgsValidation.AllSimWithCoordinates().ToList();
            Assert.Equal(400, all.Count);
            for (var k = 0; k < SgsRun.Numsim; k++)
            {
                Assert.Equal(400, SgsValidation.GetOneSimWithCoor(k).Count());
                // Column k of the merged rows must equal realisation k read from its binary store,
                // value for value and in the same node order.
                Assert.Equal(SgsValidation.BinaryGetOneSimNoCoordinates(k), all.Select(p => p.AllSimGrade[k]));
            }
            var one = Path.Combine(Dir, "one.csv");
            var allFile = Path.Combine(Dir, "all.csv");
            SgsValidation.OutputOneSimWithCoor(0, one);
            SgsValidation.OutputAllSimWithCoordinates(mp, allFile);
            // One line for each of the 400 nodes and one more.
            Assert.Equal(401, File.ReadAllLines(one).Length);
            Assert.Equal(401, File.ReadAllLines(allFile).Length);
        }

        [Fact]
        public void PreCalculation_ReblocksEachRealisation()
        {
            RunAndReblock();

            // Centres with x and y below 10 are at 2.5 or 7.5 on each axis: the four nodes of the
            // first block.
            var points = SgsValidation.GetOneSimWithCoor(0).Where(p => p.Xc < 10 && p.Yc < 10).ToList();
            var blocks = SgsPostSimCalculator.GetOneReblockSim(0, Rb).ToList();

            Assert.Equal(100, blocks.Count);
            Assert.Equal(new[] { 5.0, 5, 5 }, new[] { blocks[0].Xco, blocks[0].Yco, blocks[0].Zco });
            Assert.Equal(4, points.Count);
            // The block value is the plain mean of its four nodes in realisation 0.
            Assert.Equal(points.Average(p => p.OneSimGrade), blocks[0].Ave, 6);
            Assert.Equal(1, blocks[0].Prob, 6);
        }

        [Fact]
        public void EtypeAndConditionalVariance_SummariseTheBlockRealisations()
        {
            RunAndReblock();
            var values = SgsRun.SortedBlockValues(SgsPostSimCalculator.GetOneReblockSim);

            var etype = SgsPostSimCalculator.Etype(Rb).ToList();
            var variance = SgsPostSimCalculator.ConditionalVariance(Rb).ToList();

            Assert.Equal(100, etype.Count);
            for (var b = 0; b < values.Length; b++)
            {
                var mean = values[b].Average();
                Assert.Equal(mean, etype[b].Etype, 6);
                // The variance divides by 4, not 3: for values 1, 2, 3, 4 the mean is 2.5 and the
                // variance 7.5 - 6.25 = 1.25.
                Assert.Equal(values[b].Average(v => v * v) - mean * mean, variance[b].ConditionalVariance, 6);
            }
        }

        [Fact]
        public void ProbAboveCutoff_CountsTheRealisationsAboveTheCutoff()
        {
            var mp = RunAndReblock();
            var v = SgsRun.SortedBlockValues(SgsPostSimCalculator.GetOneReblockSim)[0];
            // The cutoff lies midway between the two lowest realisations of block 0, so exactly
            // one of the four lies below it, provided those two values differ.
            var cutoff = (v[0] + v[1]) / 2;

            var result = SgsPostSimCalculator.ProbAboveCutoff(mp, Rb, cutoff).First();
            // The "10x10x10" label passed with Dir matches Rb's block size.
            SgsPostSimCalculator.ProbAboveCutoffBlockDigLine(Dir, SgsRun.Numsim, "10x10x10", cutoff, out var meanAbove, out var meanBelow, out var prob, out _);
            SgsPostSimCalculator.ProbAboveCutoffPointDigLine(Dir, SgsRun.Numsim, cutoff, out _, out _, out var pointProb);

            Assert.Equal(0.75, result.ProbAbove, 6);
            Assert.Equal((v[1] + v[2] + v[3]) / 3, result.MeanAbove, 6);
            Assert.Equal(v[0], result.MeanBelow, 6);
            Assert.Equal(0.75, prob[0], 6);
            Assert.Equal(result.MeanAbove, meanAbove[0], 6);
            Assert.Equal(v[0], meanBelow[0], 6);
            var points = Enumerable.Range(0, SgsRun.Numsim).Select(SgsValidation.BinaryGetOneSimNoCoordinates).ToList();
            // For each of the 400 nodes in stored order, the point probability counts the
            // realisations at or above the cutoff, out of 4.
            Assert.Equal(Enumerable.Range(0, 400).Select(i => points.Count(p => p[i] >= cutoff) / 4.0), pointProb);
        }

        [Fact]
        public void ZPercentileAndSymmetricalInterval_InterpolateBetweenTheSortedRealisations()
        {
            var mp = RunAndReblock();
            var values = SgsRun.SortedBlockValues(SgsPostSimCalculator.GetOneReblockSim);

            // P20 falls between positions 0.125 and 0.375, (20 - 12.5) / 25 = 0.3 of the way,
            // hence the weight 0.3 on v[1]. The 60 % interval runs from P20 to P80, and P80 is (80
            // - 62.5) / 25 = 0.7 of the way from v[2] to v[3].
            SgsRun.AssertPercentiles(values, p => SgsPostSimCalculator.ZPercentile(mp, Rb, p), p => SgsPostSimCalculator.SymmetricalInterval(mp, Rb, p));
        }

        [Theory]
        [InlineData(false, 400)]
        [InlineData(true, 100)]
        public void OptimumDigLine_FlagsTheUnitsWorthDigging(bool useReblock, int rows)
        {
            var mp = RunAndReblock();

            // useReblock picks between the 400 nodes and Rb's 100 blocks. For instance, a below
            // mean of 2 and an above mean of 4 give the threshold (3 - 2) / (4 - 2) = 0.5, which
            // AssertDigLine recomputes.
            var columns = SgsPostSimCalculator.OptimumDigLine(0, Dir, mp.Centroid, mp.GridSpacing, mp.NxNyNz, SgsRun.Numsim, useReblock, "10x10x10", 1e21, 3, 1, 0);

            SgsRun.AssertDigLine(columns, rows);
        }

        [Fact]
        public void OutputReblock_WritesTheBlockRealisationsWithCoordinates()
        {
            var mp = RunAndReblock();
            var file = Path.Combine(Dir, "reblock.csv");

            SgsPostSimCalculator.OutputAllReblockSimWithCoordinates(mp, Rb, file);
            SgsPostSimCalculator.OutputOneReblockWithCoor(0, Rb, "Au", file + "1");
            SgsPostSimCalculator.OutputOneReblockWithCoor2(0, Rb, "Au", file + "2");

            var lines = File.ReadAllLines(file);
            // The header has a Sim and a Varsim column for each of the 4 realisations, then Etype
            // and Fill.
            Assert.Equal("XC,YC,ZC,Domain,Sim1,Varsim1,Sim2,Varsim2,Sim3,Varsim3,Sim4,Varsim4,Etype,Fill", lines[0]);
            var first = SgsPostSimCalculator.GetOneReblockSim(0, Rb).First().Ave;
            foreach (var written in new[] { lines, File.ReadAllLines(file + "1"), File.ReadAllLines(file + "2") })
            {
                // All three outputs hold a header plus 100 block lines. In each, the fifth field
                // of the first data row, after XC, YC, ZC and Domain, must be realisation 0's
                // average for the first block.
                Assert.Equal(101, written.Length);
                Assert.Equal(first, double.Parse(written[1].Split(',')[4]), 6);
            }
        }

        /// <summary>
        /// An extent of 0.3 with a spacing of 0.1 holds 3 nodes, though 0.3 / 0.1 is 2.9999999999999996
        /// in doubles.
        /// </summary>
        [Fact]
        public void ModelParams_CountsEveryNodeOfADecimalExtent()
        {
            // With a single sample, every node falls in domain A.
            var samples = new[] { new SgsDatum(0.12, 0.05, 0.05, 1, "A") };

            var mp = new ModelParams(1, 1, 0, new Point3d(0, 0, 0), new Point3d(0.3, 0.1, 0.1), new Size3<double>(0.1, 0.1, 0.1), new Size3<int>(1, 1, 1), 1000, samples, 0, null);

            // Flooring 2.9999999999999996 would give 2 nodes along x; the count must come out as
            // 3.
            Assert.Equal(new[] { 3, 1, 1 }, new[] { mp.NxNyNz.InX, mp.NxNyNz.InY, mp.NxNyNz.InZ });
            Assert.Equal(3, mp.InputModel.Count());
        }

        /// <summary>
        /// Blocks of 0.3 over a 1 m cube of 0.1 cells, whose remainder 0.3 % 0.1 is not exactly 0:
        /// three cells a side, and 4 x 4 x 4 blocks cover the 10 x 10 x 10 cells.
        /// </summary>
        [Fact]
        public void SgsReblockHelper_TakesABlockOfThreeTenthCells()
        {
            var mp = new ModelParams(1, 1, 0, new Point3d(0, 0, 0), new Point3d(1, 1, 1), new Size3<double>(0.1, 0.1, 0.1), new Size3<int>(1, 1, 1), 1000, new[] { new SgsDatum(0.5, 0.5, 0.5, 1, "1") }, 0, null);

            var reblock = new SgsReblockHelper(mp, new SimReblockParams(new Size3<double>(0.3, 0.3, 0.3)));

            // nsublocko is the number of cells per block, 3 x 3 x 3 = 27. nxyzo is the block
            // count: 10 cells a side need 4 blocks of 3, so 4^3 = 64.
            Assert.Equal(new[] { 27, 64 }, new[] { reblock.nsublocko, reblock.nxyzo });
        }

        /// <summary>
        /// With one node per octant, the four simulated nodes beside node (5, 5) lie in four
        /// different octants, so all four are found; the SGS search helper and its multivariate copy.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void Srchnd_PutsTheFourNodesBesideTheNodeInFourOctants(bool multivariate)
        {
            var mp = SgsRun.Model(Dir);
            dynamic model = multivariate ? (object)new MultivariateSgsModelHelper(mp) : new SgsModelHelper(mp);
            // irock lists the domain's node IJK numbers; on this 20-wide grid node (i, j) is i +
            // 20 j, so (5, 5) is 105.
            double[] irock = SgsRun.SetGrid(model, mp, "1");
            var octants = new SgsSearchParams(1, 16, 12, 1.0, 50, 50, 10, 0, 0, 0, 1, 0, 1, 0);
            dynamic search = multivariate ? (object)new MultivariateSgsSearchHelper(octants, model) : new SgsSearchHelper(octants, model);
            search.Ctable(model, KrigingTests.Spherical(40));
            // sim follows irock's order; 85, 104, 106 and 125 are the nodes below, left of, right
            // of and above 105 and get 3.0, while every other node gets -99.
            var sim = irock.Select(ijk => new[] { 85.0, 104, 106, 125 }.Contains(ijk) ? 3.0 : -99).ToArray();
            int[] icnode;
            double[] cnodex, cnodey, cnodez, cnodev;
            int ncnode;

            search.Srchnd(new[] { 5, 5, 0 }, sim, out icnode, out cnodex, out cnodey, out cnodez, out cnodev, out ncnode);

            Assert.Equal(4, ncnode);
        }

        /// <summary>
        /// Around node (5, 5), IJK 105, only node 106 is simulated, and node 107 is left out of the
        /// domain's node list: the search finds node 106 alone, at x 32.5; the SGS search helper and
        /// its multivariate copy.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void Srchnd_SkipsANodeOutsideTheDomainsNodeList(bool multivariate)
        {
            var mp = SgsRun.Model(Dir);
            dynamic model = multivariate ? (object)new MultivariateSgsModelHelper(mp) : new SgsModelHelper(mp);
            double[] irock = SgsRun.SetGrid(model, mp, "1");
            // Node 107 is dropped from the node list after SetGrid, and sim is built from the
            // shortened list so that its entries stay aligned with it.
            var kept = irock.Where(ijk => ijk != 107).ToArray();
            model.irockKJI = kept;
            dynamic search = multivariate ? (object)new MultivariateSgsSearchHelper(SgsRun.Search(0), model) : new SgsSearchHelper(SgsRun.Search(0), model);
            search.Ctable(model, KrigingTests.Spherical(40));
            var sim = kept.Select(ijk => ijk == 106 ? 3.0 : -99).ToArray();
            int[] icnode;
            double[] cnodex, cnodey, cnodez, cnodev;
            int ncnode;

            search.Srchnd(new[] { 5, 5, 0 }, sim, out icnode, out cnodex, out cnodey, out cnodez, out cnodev, out ncnode);

            // Node 106 has i = 6, whose centre is 6 x 5 + 2.5 = 32.5.
            Assert.Equal(new[] { 32.5 }, cnodex);
        }

        /// <summary>
        /// Under a culture with a decimal comma, the node records, the block centres and the block
        /// records still read back as numbers: the datum's node (12.5, 12.5, 5) in domain "1" keeps
        /// its 7.0, and the first 5 x 10 x 10 block, centred on (2.5, 5, 5), averages its two nodes.
        /// </summary>
        [Fact]
        public void PreCalculation_ReadsThePointsAndBlocksBackUnderADecimalCommaCulture()
        {
            // Blocks of 5 x 10 x 10 take one node in x and two in y, (2.5, 2.5) and (2.5, 7.5),
            // centred on (2.5, 5, 5).
            var rb = new SimReblockParams(new Size3<double>(5, 10, 10));

            // The whole run, from simulation to reading the blocks, happens inside the
            // decimal-comma culture, so the files are written and read under it.
            PpmtTests.InDecimalCommaCulture(() =>
            {
                SgsPostSimCalculator.PreCalculation(SgsRun.Run(Dir), rb);
                var points = SgsValidation.GetOneSimWithCoor(0).ToList();
                var node = points.Single(p => p.Xc == 12.5 && p.Yc == 12.5);
                var block = SgsPostSimCalculator.GetOneReblockSim(0, rb).First();

                Assert.Equal(new object[] { 5.0, "1", 7.0 }, new object[] { node.Zc, node.Domain, node.OneSimGrade });
                Assert.Equal(new[] { 2.5, 5, 5 }, new[] { block.Xco, block.Yco, block.Zco });
                Assert.Equal(points.Where(p => p.Xc < 5 && p.Yc < 10).Average(p => p.OneSimGrade), block.Ave, 6);
                // The helper takes a function with a result, so the body ends by returning 0.
                return 0;
            });
        }
    }
}
