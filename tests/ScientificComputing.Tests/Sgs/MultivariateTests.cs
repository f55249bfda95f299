/*
 * Runs the multivariate simulation chain in a temporary folder and checks what each stage writes
 * and reads back. The chain runs PPMT factors of the samples, a combination table, SGS
 * realisations of each factor on a grid, the back-transform, then reblocking and post-simulation
 * statistics. SimulateFactors and SimulateAndReblock fix the order these calls need. Later stages
 * read the files that earlier stages leave in Dir, so within one test the stages run in that
 * order. Other tests write the back-transformed CSV directly and check reblocking alone, including
 * under a decimal-comma culture.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Dranoro.Supervisor.Core.Math.Utils;
using Dranoro.Supervisor.Core.Math.Variography.Sgs;
using Dranoro.Supervisor.Core.Math.Variography.Sgs.Multivariate;
using Xunit;

namespace ScientificComputing.Tests.Sgs
{
    /// <summary>
    /// Tests in one xUnit collection run one after another, so these never run alongside the other
    /// Sgs tests.
    /// </summary>
    [Collection("Sgs")]
    public class MultivariateTests : TempFolderTest
    {
        /// <summary>
        /// The same reblock parameters go to the pre-calculation and to every reader below.
        /// </summary>
        static readonly SimReblockParams Rb = SgsRun.Reblock;

        /// <summary>
        /// The multivariate call order up to the factor realisations: PPMT factors of the 60
        /// samples, the combination table, grid G, and 4 realisations of each factor F1, F2.
        /// </summary>
        ModelParams SimulateFactors(out int nsf)
        {
            // PPMT writes into Dir and returns the factors. Each factor record carries one value
            // per factor, picked out by k below.
            PpmtCalculator.Calculator(PpmtTests.Samples(), new PpmtParms(1, 20, 50, false, 10, 5) { BasePath = Dir }, out var factors);
            // The model takes only positions and domains, with value 0. The factor values enter
            // later, one factor at a time, through Data.
            var mp = SgsRun.Model(Dir, 0, factors.Select(f => new SgsDatum(f.BHID, f.X, f.Y, f.Z, 0.0, f.Domain)));
            var model = new MultivariateSgsModelHelper(mp);
            // nsf returns the number of realisations per factor, which bounds the simulation loop
            // below.
            model.AsciiStoreCombinationMat(2, SgsRun.Numsim, out nsf, 1234);
            var d = mp.DomainName[0];
            SgsRun.SetGrid(model, mp, d);
            // For each factor, the search, covariance table and data index are set up in this
            // order, before the kriging helper that takes them. Then every realisation is written
            // as F1 or F2 output.
            for (var k = 0; k < 2; k++)
            {
                var data = new Data(factors.Select(f => new SgsDatum(f.BHID, f.X, f.Y, f.Z, f.Value[k], f.Domain)));
                var search = new MultivariateSgsSearchHelper(SgsRun.Search(0), model);
                search.Setsupr(0, ref data.x, ref data.y, ref data.z, ref data.vr);
                search.Picksup();
                search.Ctable(model, SgsRun.Variogram());
                model.DataIndex(data, model);
                var krige = new MultivariateSgsKrigingHelper(model, search, SgsRun.Variogram());
                for (var isim = 0; isim < nsf; isim++)
                {
                    MultivariateSgsCalculator.Sgsim(isim, data, model, search, krige, "F" + (k + 1), 99);
                }
            }
            return mp;
        }

        /// <summary>
        /// The rest of the order: back-transform of the realisations, then the post-simulation set-up.
        /// </summary>
        ModelParams SimulateAndReblock()
        {
            // The back-transform reads the factor realisations from Dir, and the pre-calculation
            // then reblocks its output with Rb.
            var mp = SimulateFactors(out _);
            var bp = new BppmtParms(2, 0, false, false);
            var psv = new PpmtSimValidation(mp, bp, "A");
            BppmtCalculator.BackTransFormSimulation(bp, psv, Dir);
            MultivariatePostSimCalculator.PreCalculation(mp, psv, Rb);
            return mp;
        }

        static double[][] SortedBlockValues(int assay)
        {
            // For each block, the values across all realisations sorted ascending, so index 0 is
            // the lowest.
            return MultivariatePostSimCalculator.GetReblockAllSimOfOneAssay(SgsRun.Numsim, assay, Rb).Select(r => r.AllSimReblockResult.OrderBy(v => v).ToArray()).ToArray();
        }

        [Fact]
        public void Sgsim_SimulatesEachFactorOnTheGrid()
        {
            var mp = SimulateFactors(out var nsf);

            // The table has four distinct lines of two entries each, one entry per factor, and
            // every entry lies between 1 and 4.
            var combinations = File.ReadAllLines(Path.Combine(Dir + SgsStorageFoder.TempSimFolderPath, "CombinationMatrix.csv"));
            Assert.Equal(4, nsf);
            Assert.Equal(4, combinations.Distinct().Count());
            Assert.All(combinations, c => Assert.All(c.Split(','), i => Assert.InRange(int.Parse(i), 1, 4)));
            Assert.All(combinations, c => Assert.Equal(2, c.Split(',').Length));

            var psv = new PpmtSimValidation(mp, new BppmtParms(2, 0, false, false), "A");
            // The grid holds 400 nodes.
            Assert.Equal(400, psv.NumPoint);
            var all = psv.GetOneSimWithCoor(0).ToList();
            var each = psv.BinaryGetOneSimAllFactorsNoCoor(0);
            for (var k = 0; k < 2; k++)
            {
                var file = Path.Combine(Dir + SgsStorageFoder.TempSimFolderPath, "F" + (k + 1) + "sim0");
                // A stored realisation is raw doubles, 8 bytes per node, with no header.
                var stored = File.ReadAllBytes(file);
                Assert.Equal(400 * sizeof(double), stored.Length);
                var values = Enumerable.Range(0, 400).Select(i => System.BitConverter.ToDouble(stored, 8 * i)).ToList();
                Assert.DoesNotContain(values, v => v < -98);
                // Four sources must give the same 400 values: the file, the all-factors reader
                // with coordinates, the one-factor reader (which numbers factors from 1) and the
                // matrix reader without coordinates.
                Assert.Equal(values, all.Select(p => p.AllSimGrade[k]));
                Assert.Equal(values, psv.GetOneSimOneFactor(0, k + 1).Select(p => p.OneSimGrade));
                Assert.Equal(values, Enumerable.Range(0, 400).Select(i => each[i, k]));
            }
        }

        [Fact]
        public void PostSim_GivesPercentilesIntervalsAndEtypeOfEachAssay()
        {
            SimulateAndReblock();

            // The 400 nodes reblock into 100 blocks.
            var values = SortedBlockValues(1);
            Assert.Equal(100, values.Length);
            SgsRun.AssertPercentiles(values, p => MultivariatePostSimCalculator.ZPercentile(SgsRun.Numsim, 1, Rb, p),
                p => MultivariatePostSimCalculator.SymmetricalInterval(SgsRun.Numsim, 1, Rb, p));
            // Two variables: the results of assay 1 come first for each block.
            var etype = MultivariatePostSimCalculator.Etype(Rb).Where((e, i) => i % 2 == 0);
            // E-type is each block's mean over realisations, rounded to 6 places on both sides of
            // the comparison.
            Assert.Equal(values.Select(v => System.Math.Round(v.Average(), 6)), etype.Select(e => System.Math.Round(e.Etype, 6)));
            var variance = MultivariatePostSimCalculator.ConditionalVariance(Rb).Where((e, i) => i % 2 == 0);
            // Conditional variance takes the population form, the mean of squares less the square
            // of the mean, with no n − 1 correction.
            Assert.Equal(values.Select(v => System.Math.Round(v.Average(x => x * x) - v.Average() * v.Average(), 6)), variance.Select(e => System.Math.Round(e.ConditionalVariance, 6)));
            // Element 0 of the all-assays result is assay 1, so it matches the one-assay reader.
            Assert.Equal(MultivariatePostSimCalculator.GetReblockOneSimOfAllAssays(0, 2, Rb).Select(r => r.AllSimReblockResult[0]),
                MultivariatePostSimCalculator.GetReblockOneSimOfOneAssay(0, 1, Rb).Select(r => r.AllSimReblockResult[0]));
        }

        [Theory]
        [InlineData(false, 400)]
        [InlineData(true, 100)]
        public void PostSim_GivesTheProbabilityAboveACutoffAndTheDigLine(bool useReblock, int rows)
        {
            var mp = SimulateAndReblock();
            // v holds the first block's sorted values of assay 2. A cutoff midway between the two
            // lowest leaves 3 of 4 above it. That gives a probability of 0.75, a mean above equal
            // to the mean of v[1..3], and a mean below equal to v[0].
            var v = SortedBlockValues(2)[0];
            var cutoff = (v[0] + v[1]) / 2;

            var above = MultivariatePostSimCalculator.ProbAboveCutoff(SgsRun.Numsim, 2, Rb, cutoff).First();
            MultivariatePostSimCalculator.OptimumDigLine(2, mp.Centroid, mp.GridSpacing, mp.NxNyNz, SgsRun.Numsim, useReblock, "10x10x10", 1e21, 3, 1, 0);

            Assert.Equal(0.75, above.ProbAbove, 6);
            Assert.Equal((v[1] + v[2] + v[3]) / 3, above.MeanAbove, 6);
            Assert.Equal(v[0], above.MeanBelow, 6);
            // Point results go under the simulation folder and block results under the reblock
            // folder. After the header is skipped, there are 400 node rows or 100 block rows.
            var file = useReblock ? SgsStorageFoder.ReblockFolderPath + @"\BlockOptimumDigLineVariable_2.csv" : SgsStorageFoder.SimFolderPath + @"\PointOptimumDigLineVariable_2.csv";
            var lines = File.ReadAllLines(Dir + file).Skip(1).Select(l => l.Split(',')).ToList();
            var names = SgsPostSimCalculator.DigLineColumnNames;
            SgsRun.AssertDigLine(Enumerable.Range(0, names.Length).ToDictionary(c => names[c], c => lines.Select(l => l[c]).ToArray()), rows);
        }

        [Fact]
        public void LogRatioReblock_AveragesTheBackTransformedPointsOfEachBlock()
        {
            // Only the grid is taken from the model; the simulation results come from the CSV
            // written below.
            var mp = SgsRun.Model(Dir, 0, PpmtTests.Samples().Select(s => new SgsDatum(s.BHID, s.X, s.Y, s.Z, 0.0, s.Domain)));
            var points = SgsRun.SetGrid(new MultivariateSgsModelHelper(mp), mp, "A").Length;
            var psv = new PpmtSimValidation(mp, new BppmtParms(2, 0, false, false), "A");
            var lines = new List<string> { "x,y,z,v1,v2" };
            for (var isim = 0; isim < SgsRun.Numsim; isim++)
            {
                // v1 is 1 for points with x below 50 and 3 for the rest, and v2 is the realisation
                // number. This lets block means be checked by side and by realisation.
                lines.AddRange(Enumerable.Range(0, points).Select(i => psv.X[i] + "," + psv.Y[i] + "," + psv.Z[i] + "," + (psv.X[i] < 50 ? 1 : 3) + "," + isim));
            }
            File.WriteAllLines(Path.Combine(Dir, "BackCompositionalTransformedSimResult.csv"), lines);

            MVLogRatioReblock.PreCalculation(mp, psv, Rb);

            // In realisation 2, variable 2 averages to 2 in every block.
            Assert.All(MVLogRatioReblock.GetReblockOneSimOfOneAssay(2, 2, Rb), r => Assert.Equal(2, r.AllSimReblockResult[0]));
            var first = MVLogRatioReblock.GetReblockOneSimOfAllAssays(0, 2, Rb).ToList();
            Assert.Equal(100, first.Count);
            // Each block comes out as 1 or 3 according to its own x, so no block mixes points from
            // both sides; Prob is 1 in every block.
            Assert.All(first, r => Assert.Equal(new[] { r.Xco < 50 ? 1.0 : 3.0, 0.0 }, r.AllSimReblockResult));
            Assert.All(first, r => Assert.Equal(1, r.Prob));
        }

        /// <summary>
        /// Under a decimal comma, blocks of two points of 1 and two of 2 in the first variable keep
        /// their mean of 1.5 from the reblock file to its readers.
        /// </summary>
        [Fact]
        public void LogRatioReblock_KeepsTheBlockMeansUnderADecimalComma()
        {
            var mp = SgsRun.Model(Dir, 0, PpmtTests.Samples().Select(s => new SgsDatum(s.BHID, s.X, s.Y, s.Z, 0.0, s.Domain)));
            var points = SgsRun.SetGrid(new MultivariateSgsModelHelper(mp), mp, "A").Length;
            var psv = new PpmtSimValidation(mp, new BppmtParms(2, 0, false, false), "A");
            var lines = new List<string> { "x,y,z,v1,v2" };
            for (var isim = 0; isim < SgsRun.Numsim; isim++)
            {
                // Every point sits at the origin, v1 alternates 1, 2 with the node index, and v2
                // is 0.
                lines.AddRange(Enumerable.Range(0, points).Select(i => "0,0,0," + (i % 2 + 1) + ",0"));
            }
            File.WriteAllLines(Path.Combine(Dir, "BackCompositionalTransformedSimResult.csv"), lines);

            // Both the pre-calculation and the reading run inside the decimal-comma culture.
            var first = PpmtTests.InDecimalCommaCulture(() =>
            {
                MVLogRatioReblock.PreCalculation(mp, psv, Rb);
                return MVLogRatioReblock.GetReblockOneSimOfAllAssays(0, 2, Rb).ToList();
            });

            Assert.Equal(100, first.Count);
            Assert.All(first, r => Assert.Equal(new[] { 1.5, 0.0 }, r.AllSimReblockResult));
        }

        /// <summary>
        /// 0.3 is three nodes of 0.1, though 0.3 % 0.1 is 0.09999999999999998 in doubles.
        /// </summary>
        [Fact]
        public void ReblockHelper_TakesADecimalMultipleOfTheNodeSize()
        {
            // The model is a single node of size 0.1 in each direction.
            var mp = new ModelParams(1, 1, 0, new Point3d(0, 0, 0), new Point3d(1, 1, 1), new Size3<double>(0.1, 0.1, 0.1), new Size3<int>(1, 1, 1), 1000, new[] { new SgsDatum(0.05, 0.05, 0.05, 1, "A") }, 0, null);

            var reblock = new MultivariateReblockHelper(mp, new SimReblockParams(new Size3<double>(0.3, 0.3, 0.3)));

            // 3 nodes a side gives 3³ = 27 nodes in each block.
            Assert.Equal(27, reblock.nsublocko);
            Assert.Equal(new[] { 4, 4, 4 }, new[] { reblock.nxo, reblock.nyo, reblock.nzo });
        }

        /// <summary>
        /// Each stored record is "x,y,z"; under a decimal comma it still splits into the three
        /// coordinates.
        /// </summary>
        [Fact]
        public void BinaryStoreXYZ_WritesCoordinatesThatSplitBackUnderADecimalComma()
        {
            var samples = PpmtTests.Samples();
            var model = new MultivariateSgsModelHelper(SgsRun.Model(Dir));

            // Only the write runs under the comma culture; the read-back parses with the invariant
            // culture.
            PpmtTests.InDecimalCommaCulture(() =>
            {
                model.BinaryStoreXYZ(samples.Select(s => s.X).ToArray(), samples.Select(s => s.Y).ToArray(), samples.Select(s => s.Z).ToArray(), "A");
                return 0;
            });

            // Records are read back as length-prefixed strings, one per sample, in input order.
            using (var reader = new BinaryReader(File.OpenRead(Path.Combine(Dir + SgsStorageFoder.CoordinatesFolderPath, "XYZDomA"))))
            {
                foreach (var s in samples)
                {
                    // A comma used as the decimal separator inside the text would split the record
                    // into more than three fields.
                    var xyz = reader.ReadString().Split(',');
                    Assert.Equal(3, xyz.Length);
                    Assert.Equal(s.X, double.Parse(xyz[0], CultureInfo.InvariantCulture), 9);
                    Assert.Equal(s.Y, double.Parse(xyz[1], CultureInfo.InvariantCulture), 9);
                    Assert.Equal(s.Z, double.Parse(xyz[2], CultureInfo.InvariantCulture), 9);
                }
            }
        }
    }
}
