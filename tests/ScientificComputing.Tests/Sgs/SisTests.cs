/*
 * Runs the indicator simulation through the same grid and samples as the SGS tests, using its own
 * model, search, kriging, validation and post-simulation classes. Run builds the threshold
 * parameters from the samples and repeats the per-domain sequence SetGrid, Setsupr, Picksup,
 * Ctable, DataIndex and kriging set-up. It then simulates each realisation and asserts the merge.
 * RunAndReblock adds PreCalculation, which the block, percentile and dig-line tests need first.
 * The other tests check indicator kriging, the search, block sizes, the tail extrapolation of
 * Beyond and reading under a decimal-comma culture.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using Dranoro.Supervisor.Core.Math.Utils;
using Dranoro.Supervisor.Core.Math.Variography.Sgs;
using ScientificComputing.Tests.Variography;
using Xunit;

namespace ScientificComputing.Tests.Sgs
{
    /// <summary>
    /// Shares the Sgs collection with SgsTests, so the two classes never run at the same time.
    /// </summary>
    [Collection("Sgs")]
    public class SisTests : TempFolderTest
    {
        static readonly SimReblockParams Rb = SgsRun.Reblock;

        static SisparmHelper Parm(double[] cdf, double[] thresholds, SgsDatum[] samples)
        {
            // All three tail parts are linear. The last two arguments, 0 and 10, are the bounds
            // against which the Sisim test checks every simulated value, and the upper end of the
            // line in the Beyond test.
            var tail = new SisTailModelParms(SisLowTailType.Linear, 1, SisMiddleType.Linear, 1, SisUpTailType.Linear, 1, null, null, 0, 10);
            return new SisparmHelper(new SisParams(cdf, thresholds, tail, samples));
        }

        /// <summary>
        /// One SIS run on grid G with three thresholds, then the merge.
        /// </summary>
        ModelParams Run()
        {
            var mp = SgsRun.Model(Dir);
            var samples = mp.Sample.ToArray();
            var thresholds = new[] { 0.8, 1.0, 1.3 };
            // The global CDF at each threshold is the share of samples at or below it; for
            // instance, 20 of the 41 samples would give 0.4878.
            var parm = Parm(thresholds.Select(t => samples.Count(s => s.Value <= t) / (double)samples.Length).ToArray(), thresholds, samples);
            // One variogram per threshold, all the same model; search and kriging take the array
            // in threshold order.
            var varios = thresholds.Select(t => SgsRun.Variogram()).ToArray();
            var model = new SisModelHelper(mp);
            foreach (var d in mp.DomainName)
            {
                SgsRun.SetGrid(model, mp, d);
                var data = new Data(samples.Where(s => s.Domain == d));
                var search = new SisSearchHelper(SgsRun.SisSearch(), model);
                search.Setsupr(0, ref data.x, ref data.y, ref data.z, ref data.vr);
                search.Picksup();
                search.Ctable(model, varios);
                model.DataIndex(data, model);
                var krige = new SisKrigingHelper(model, search, parm, varios);
                for (var n = 0; n < mp.Numsim; n++)
                {
                    SisCalculator.Sisim(n, data, model, search, krige, varios, parm, d);
                }
            }
            // Merges the realisations; the later reads of simulated values go through this merged
            // output.
            Assert.True(SisValidation.SisValidationHelper(mp));
            return mp;
        }

        ModelParams RunAndReblock()
        {
            var mp = Run();
            SisPostSimCalculator.PreCalculation(mp, Rb);
            return mp;
        }

        [Fact]
        public void Sisim_SimulatesEveryNodeWithinTheDataBounds()
        {
            Run();

            var all = SisValidation.AllSimWithCoordinates().ToList();
            for (var k = 0; k < SgsRun.Numsim; k++)
            {
                var sim = SisValidation.GetOneSimWithCoor(k).ToList();
                Assert.Equal(400, sim.Count);
                // Every value stays within the tail bounds 0 and 10 set in Parm.
                Assert.All(sim, p => Assert.InRange(p.OneSimGrade, 0, 10));
                // The datum on node (12.5, 12.5) is reproduced exactly in each realisation.
                Assert.Equal(7.0, sim.Single(p => p.Xc == 12.5 && p.Yc == 12.5).OneSimGrade, 6);
                Assert.Equal(SisValidation.BinaryGetOneSimNoCoordinates(k), all.Select(p => p.AllSimGrade[k]));
            }
        }

        /// <summary>
        /// One datum 1.5 at 10 m from the node (C = 0.6328125), thresholds {1, 2} with global CDF
        /// {0.4, 0.8}: simple kriging gives 0.4 (1 - C) and C + 0.8 (1 - C), ordinary kriging 0 and 1.
        /// </summary>
        [Theory]
        [InlineData(0, 0.14688, 0.92656)]
        [InlineData(1, 0, 1)]
        public void KrigeKSOLSIM_GivesTheProbabilityOfEachThreshold(int ktype, double below1, double below2)
        {
            // The datum 1.5 is above threshold 1 and below threshold 2, so its indicators are 0
            // and 1.
            var datum = new SgsDatum(2.5, 2.5, 5, 1.5, "1");
            var mp = SgsRun.Model(Dir, ktype, new[] { datum });
            var model = new SisModelHelper(mp);
            SgsRun.SetGrid(model, mp, "1");
            var varios = new[] { KrigingTests.Spherical(40), KrigingTests.Spherical(40) };
            var search = new SisSearchHelper(SgsRun.SisSearch(), model);
            search.Ctable(model, varios);
            var krige = new SisKrigingHelper(model, search, Parm(new[] { 0.4, 0.8 }, new[] { 1.0, 2.0 }, new[] { datum }), varios);

            // The SIS overload takes the threshold index first and yields one probability per
            // threshold. Ordinary kriging puts weight 1 on the datum and so returns its
            // indicators.
            var p = Enumerable.Range(0, 2).Select(icut => (double)SgsRun.KrigeOneDatum(krige, icut)).ToArray();

            // With C = 0.6328125, simple kriging gives 0.4 x 0.3671875 = 0.146875 and 0.6328125 +
            // 0.8 x 0.3671875 = 0.9265625.
            Assert.Equal(below1, p[0], 5);
            Assert.Equal(below2, p[1], 5);
        }

        [Fact]
        public void PreCalculation_ReblocksEachRealisationAndExportsIt()
        {
            RunAndReblock();
            var file = Path.Combine(Dir, "reblock.csv");

            // The four nodes of the first 10 m block.
            var points = SisValidation.GetOneSimWithCoor(0).Where(p => p.Xc < 10 && p.Yc < 10).ToList();
            var blocks = SisPostSimCalculator.GetOneReblockSim(0, Rb).ToList();
            SisPostSimCalculator.OutputOneReblockWithCoor(0, Rb, "Au", file + "1");
            SisPostSimCalculator.OutputOneReblockWithCoor2(0, Rb, "Au", file + "2");

            Assert.Equal(100, blocks.Count);
            Assert.Equal(new[] { 5.0, 5, 5 }, new[] { blocks[0].Xco, blocks[0].Yco, blocks[0].Zco });
            Assert.Equal(points.Average(p => p.OneSimGrade), blocks[0].Ave, 6);
            Assert.Equal(1, blocks[0].Prob, 6);
            foreach (var written in new[] { File.ReadAllLines(file + "1"), File.ReadAllLines(file + "2") })
            {
                // A header plus one line per block; the fifth field of the first data row is the
                // first block's average.
                Assert.Equal(101, written.Length);
                Assert.Equal(blocks[0].Ave, double.Parse(written[1].Split(',')[4]), 6);
            }
        }

        [Fact]
        public void ZPercentileAndSymmetricalInterval_InterpolateBetweenTheSortedRealisations()
        {
            var mp = RunAndReblock();

            // The same interpolation check as the SGS test, fed by the SIS calculator.
            SgsRun.AssertPercentiles(SgsRun.SortedBlockValues(SisPostSimCalculator.GetOneReblockSim),
                p => SisPostSimCalculator.ZPercentile(mp, Rb, p), p => SisPostSimCalculator.SymmetricalInterval(mp, Rb, p));
        }

        [Theory]
        [InlineData(false, 400)]
        [InlineData(true, 100)]
        public void OptimumDigLine_FlagsTheUnitsWorthDigging(bool useReblock, int rows)
        {
            var mp = RunAndReblock();

            // 400 rows for the nodes, 100 for Rb's blocks.
            SgsRun.AssertDigLine(SisPostSimCalculator.OptimumDigLine(0, Dir, mp.Centroid, mp.GridSpacing, mp.NxNyNz, SgsRun.Numsim, useReblock, "10x10x10", 1e21, 3, 1, 0), rows);
        }

        /// <summary>
        /// Blocks of 0.3 over a 1 m cube of 0.1 cells, whose remainder 0.3 % 0.1 is not exactly 0:
        /// three cells a side, and 4 x 4 x 4 blocks cover the 10 x 10 x 10 cells.
        /// </summary>
        [Fact]
        public void SisReblockHelper_TakesABlockOfThreeTenthCells()
        {
            var mp = new ModelParams(1, 1, 0, new Point3d(0, 0, 0), new Point3d(1, 1, 1), new Size3<double>(0.1, 0.1, 0.1), new Size3<int>(1, 1, 1), 1000, new[] { new SgsDatum(0.5, 0.5, 0.5, 1, "1") }, 0, null);

            var reblock = new SisReblockHelper(mp, new SimReblockParams(new Size3<double>(0.3, 0.3, 0.3)));

            // 27 cells per 0.3 m block and 4 x 4 x 4 = 64 blocks, as for the SGS helper.
            Assert.Equal(new[] { 27, 64 }, new[] { reblock.nsublocko, reblock.nxyzo });
        }

        /// <summary>
        /// Around node (5, 5), IJK 105, only node 106 is simulated, and node 107 is left out of the
        /// domain's node list: the search finds node 106 alone, at x 32.5.
        /// </summary>
        [Fact]
        public void Srchnd_SkipsANodeOutsideTheDomainsNodeList()
        {
            var mp = SgsRun.Model(Dir);
            var model = new SisModelHelper(mp);
            // Node 107 is dropped from the node list after SetGrid; sim is then built from the
            // shortened list so that it stays aligned with it.
            model.irockKJI = SgsRun.SetGrid(model, mp, "1").Where(ijk => ijk != 107).ToArray();
            var search = new SisSearchHelper(SgsRun.SisSearch(), model);
            search.Ctable(model, new[] { KrigingTests.Spherical(40), KrigingTests.Spherical(40) });
            var sim = model.irockKJI.Select(ijk => ijk == 106 ? 3.0 : -99).ToArray();

            search.Srchnd(new[] { 5, 5, 0 }, sim, out _, out var cnodex, out _, out _, out _, out _);

            // Node 106 has i = 6, whose centre is 6 x 5 + 2.5 = 32.5.
            Assert.Equal(new[] { 32.5 }, cnodex);
        }

        /// <summary>
        /// Under a culture with a decimal comma, the merged node records still read back as X, Y, Z
        /// and domain: the datum's node (12.5, 12.5, 5) in domain "1" keeps its 7.0.
        /// </summary>
        [Fact]
        public void GetOneSimWithCoor_ReadsTheNodesBackUnderADecimalCommaCulture()
        {
            var culture = CultureInfo.CurrentCulture;
            // Sets the culture directly; the finally block restores the old one even when an
            // assert fails, so later tests keep it.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Run();

                var node = SisValidation.GetOneSimWithCoor(0).Single(p => p.Xc == 12.5 && p.Yc == 12.5);
                Assert.Equal(new object[] { 5.0, "1", 7.0 }, new object[] { node.Zc, node.Domain, node.OneSimGrade });
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        /// <summary>
        /// Upper tail from the table 1, 2, 3 (global CDF 0.2, 0.5, 0.8), whose values all lie below
        /// the last threshold, 4 (CDF 0.6): either way the line from (4, 0.6) to (zMax 10, 1) is used.
        /// </summary>
        [Theory]
        [InlineData(5, 0, 5, 0.666667)]
        [InlineData(-1, 0.9, 8.5, 0.9)]
        public void Beyond_TakesTheLineAboveATableThatEndsBelowTheLastThreshold(double zval, double cdfval, double z, double cdf)
        {
            var tail = new SisTailModelParms(SisLowTailType.Linear, 1, SisMiddleType.Linear, 1, SisUpTailType.Table, 1, new[] { 1.0, 2, 3 }, new[] { 0.2, 0.5, 0.8 }, 0, 10);
            var parm = new SisparmHelper(new SisParams(new[] { 0.3, 0.6 }, new[] { 1.5, 4 }, tail, new SgsDatum[0]));

            // The first row passes the value 5 and gets its CDF, 0.6 + 0.4 x (5 - 4) / 6 =
            // 0.666667. The second passes a CDF of 0.9 and gets 4 + 6 x (0.9 - 0.6) / 0.4 = 8.5.
            parm.Beyond(new[] { 0.3, 0.6 }, ref zval, ref cdfval);

            Assert.Equal(z, zval, 5);
            Assert.Equal(cdf, cdfval, 5);
        }

        /// <summary>
        /// With one node per octant, the four simulated nodes beside node (5, 5) lie in four
        /// different octants, so all four are found.
        /// </summary>
        [Fact]
        public void Srchnd_PutsTheFourNodesBesideTheNodeInFourOctants()
        {
            var mp = SgsRun.Model(Dir);
            var model = new SisModelHelper(mp);
            var irock = SgsRun.SetGrid(model, mp, "1");
            var search = new SisSearchHelper(new SisSearchParams(1, 16, 12, 1.0, 50, 50, 10, 0, 0, 0, 1, 0, 1, 0), model);
            search.Ctable(model, new[] { KrigingTests.Spherical(40), KrigingTests.Spherical(40) });
            // Nodes 85, 104, 106 and 125 are the four neighbours of 105 on the 20-wide grid.
            var sim = irock.Select(ijk => new[] { 85.0, 104, 106, 125 }.Contains(ijk) ? 3.0 : -99).ToArray();

            search.Srchnd(new[] { 5, 5, 0 }, sim, out _, out _, out _, out _, out _, out var ncnode);

            Assert.Equal(4, ncnode);
        }

        /// <summary>
        /// Under a culture with a decimal comma, the block centres and the block records still read
        /// back as numbers: the first 5 x 10 x 10 block, centred on (2.5, 5, 5), averages its two nodes.
        /// </summary>
        [Fact]
        public void PreCalculation_ReadsTheBlocksBackUnderADecimalCommaCulture()
        {
            // Blocks of 5 x 10 x 10 hold the two nodes at x 2.5, with y 2.5 and 7.5.
            var rb = new SimReblockParams(new Size3<double>(5, 10, 10));

            PpmtTests.InDecimalCommaCulture(() =>
            {
                SisPostSimCalculator.PreCalculation(Run(), rb);
                var points = SisValidation.GetOneSimWithCoor(0).Where(p => p.Xc < 5 && p.Yc < 10).ToList();
                var block = SisPostSimCalculator.GetOneReblockSim(0, rb).First();

                Assert.Equal(new[] { 2.5, 5, 5 }, new[] { block.Xco, block.Yco, block.Zco });
                Assert.Equal(points.Average(p => p.OneSimGrade), block.Ave, 6);
                // The helper takes a function with a result, so the body ends by returning 0.
                return 0;
            });
        }
    }
}
