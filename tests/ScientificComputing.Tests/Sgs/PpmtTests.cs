/*
 * Tests the PPMT forward and back transforms and the maths helpers in PpmtUtils. Samples builds 60
 * seeded lognormal pairs, which the GPCA tests also use. Forward runs the calculator on those
 * samples. StoreFactorsAsRealisation writes the factors as one realisation with row 7 blanked, so
 * a back transform can run and AssertRawValues can compare it with the raw samples. One test runs
 * the back transform step by step and then as one call, and expects the same values from both.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Dranoro.Supervisor.Core.Math.MultipleLinearRegression;
using Dranoro.Supervisor.Core.Math.Utils;
using Dranoro.Supervisor.Core.Math.Variography.Sgs;
using Dranoro.Supervisor.Core.Math.Variography.Sgs.Multivariate;
using Xunit;

namespace ScientificComputing.Tests.Sgs
{
    [Collection("Sgs")]
    public class PpmtTests : TempFolderTest
    {
        /// <summary>
        /// 60 samples of two correlated lognormal variables (v1 = e^g1, v2 = e^(0.7 g1 + 0.7 g2)),
        /// equal weights, in domain "A" on the plane z = 5 of grid G.
        /// </summary>
        internal static List<MultivariateDatum> Samples()
        {
            // The fixed seed makes every call return the same samples, so a test can call
            // Samples() again to get its expected values.
            var rnd = new Random(11);
            return Enumerable.Range(0, 60).Select(i =>
            {
                // g1 and g2 are two independent standard normal scores, drawn from uniform values.
                double g1 = PpmtUtils.SnormInv(rnd.NextDouble()), g2 = PpmtUtils.SnormInv(rnd.NextDouble());
                // Coordinates are uniform over 0 to 100 and z is fixed at 5, which lies inside the
                // single 10-high layer of the grid below.
                return new MultivariateDatum("H" + i, rnd.NextDouble() * 100, rnd.NextDouble() * 100, 5,
                    new[] { System.Math.Exp(g1), System.Math.Exp(0.7 * g1 + 0.7 * g2) }, 1.0, "A");
            }).ToList();
        }

        /// <summary>
        /// Stands in for the factor simulation: one realisation whose factor files hold the given
        /// factors at the sample locations, row 7 unestimated, and the combination "1,1".
        /// </summary>
        internal static ModelParams StoreFactorsAsRealisation(string dir, IList<MultivariateDatum> factors)
        {
            // The grid runs from (0,0,0) to (100,100,10) in 5×5×10 cells, with one realisation and
            // seed 69069; sample values are set to 0 because the factors are stored separately
            // below.
            var mp = new ModelParams(1, 69069, 0, new Point3d(0, 0, 0), new Point3d(100, 100, 10),
                new Size3<double>(5, 5, 10), new Size3<int>(1, 1, 1), 1000,
                factors.Select(f => new SgsDatum(f.BHID, f.X, f.Y, f.Z, 0.0, f.Domain)), 0, null);
            mp.BasePath = dir;
            var model = new MultivariateSgsModelHelper(mp);
            // Coordinates are stored in factor order, so row i of each factor file belongs to
            // factor i.
            model.BinaryStoreXYZ(factors.Select(f => f.X).ToArray(), factors.Select(f => f.Y).ToArray(), factors.Select(f => f.Z).ToArray(), "A");
            for (var k = 0; k < factors[0].Value.Length; k++)
            {
                var column = factors.Select(f => f.Value[k]).ToArray();
                // -99 marks row 7 unestimated; AssingUnestimateLocations later turns it into key
                // value -1.
                column[7] = -99;
                // One file per factor, named F1, F2 and so on.
                model.BinaryStoreSim(0, column, "F" + (k + 1));
            }
            File.WriteAllText(Path.Combine(dir + SgsStorageFoder.TempSimFolderPath, "CombinationMatrix.csv"), "1,1\n");
            return mp;
        }

        /// <summary>
        /// Each realisation row back on the raw scale: the raw values, and row 7 unestimated.
        /// </summary>
        internal static void AssertRawValues(IList<MultivariateDatum> samples, IList<double[]> rows, double tolerance)
        {
            // One row per sample; a missing or extra row fails here, before any value is compared.
            Assert.Equal(samples.Count, rows.Count);
            for (var i = 0; i < rows.Count; i++)
            {
                var expected = i == 7 ? new[] { -99.0, -99.0 } : samples[i].Value;
                for (var j = 0; j < 2; j++)
                {
                    Assert.True(System.Math.Abs(expected[j] - rows[i][j]) <= tolerance, $"row {i}, variable {j}: {rows[i][j]}, expected {expected[j]}");
                }
            }
        }

        /// <summary>
        /// Runs the job under a culture whose decimal separator is a comma, German.
        /// </summary>
        internal static T InDecimalCommaCulture<T>(Func<T> job)
        {
            // The old culture is saved and restored in finally, so even a throwing job leaves
            // later tests on their own culture.
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                return job();
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        List<MultivariateDatum> Forward(bool spatial)
        {
            // The spatial flag decides whether spatialMatrixtrn.csv is written, as the Calculator
            // test checks; the output goes under Dir.
            PpmtCalculator.Calculator(Samples(), new PpmtParms(1, 20, 50, spatial, 10, 5) { BasePath = Dir }, out var factors);
            return factors;
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void Calculator_TurnsTheSamplesIntoIndependentNormalScores(bool spatial)
        {
            var factors = Forward(spatial);

            Assert.Equal(60, factors.Count);
            // The expected sorted scores are normal quantiles at plotting positions (i + 0.5) /
            // 60; for example, i = 0 uses 1/120.
            var table = Enumerable.Range(0, 60).Select(i => PpmtUtils.SnormInv((i + 0.5) / 60)).ToArray();
            for (var k = 0; k < 2; k++)
            {
                var sorted = factors.Select(f => f.Value[k]).OrderBy(v => v).ToArray();
                // Each sorted factor equals the table to 9 places, so each factor is an exact
                // normal score transform of its ranks.
                Assert.All(Enumerable.Range(0, 60), i => Assert.Equal(table[i], sorted[i], 9));
            }
            // Sample order is kept: X values come out in the input order.
            Assert.Equal(Samples().Select(s => s.X), factors.Select(f => f.X));
            foreach (var file in new[] { "datatrn.csv", "sphereMatrixtrn.csv", "ppmtprojectiontrn.csv", "ppmtnsctrn.csv" })
            {
                Assert.True(File.Exists(Path.Combine(Dir, file)), file);
            }
            Assert.Equal(spatial, File.Exists(Path.Combine(Dir, "spatialMatrixtrn.csv")));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void BackTransFormSimulation_TakesTheFactorsBackToTheRawValues(bool spatial)
        {
            var mp = StoreFactorsAsRealisation(Dir, Forward(spatial));
            var bp = new BppmtParms(2, 0, spatial, false);
            var psv = new PpmtSimValidation(mp, bp, "A");

            // The step API, in the order the full class runs it.
            var key = new int[psv.NumPoint];
            // key is sized to the point count and is filled from the stored -99 markers.
            BppmtUsedForProgressReport.AssingUnestimateLocations(2, ref key, Dir);
            var bppmt = new BppmtHelper(bp, psv, Dir);
            var x = new double[key.Length, 2];
            // Reads the combination factors of realisation 0 into x before any inverse step.
            BppmtUsedForProgressReport.BackTransPpmtFactors(bppmt, BppmtUsedForProgressReport.BinaryGetOneSimCombinationFactorsNoCoor(0, bppmt), ref x);
            // xt starts as a copy of x; the steps that follow read one array and write into the
            // other.
            var xt = MatrixOperations.CopyMatrix(x);
            if (spatial)
            {
                // Spatial recorrelation applies only when the forward transform was spatial.
                BppmtUsedForProgressReport.SpatialRecorelation(bppmt, key, x, ref xt);
            }
            // Iterations are undone last first, the reverse of the forward order.
            for (var iter = bppmt.numIters - 1; iter >= 0; iter--)
            {
                BppmtUsedForProgressReport.InverseOneIteration(iter, bppmt, key, x, ref xt);
            }
            BppmtUsedForProgressReport.InverseSphere(bppmt, key, ref x, xt);
            BppmtUsedForProgressReport.InverseTransformGaussianToRaw(bppmt, ref x, xt);
            BppmtUsedForProgressReport.BinaryWriteOneSimAllVar(0, bppmt, x);
            var steps = BppmtUsedForProgressReport.GetOneSimAllAssay(0, bppmt).ToList();

            // The full class runs on the same stored realisation; its output has to match the same
            // raw values as the step run.
            BppmtCalculator.BackTransFormSimulation(bp, psv, Dir);
            var full = BppmtCalculator.GetOneSimAllAssay(0).ToList();

            // Only row 7 is unestimated.
            Assert.Equal(new[] { 7 }, Enumerable.Range(0, key.Length).Where(i => key[i] == -1));
            foreach (var result in new[] { steps, full })
            {
                // Both routes must reach the raw values within 0.01, with row 7 at -99 and every
                // row in domain A.
                AssertRawValues(Samples(), result.Select(r => r.AllSimGrade).ToList(), 0.01);
                Assert.All(result, r => Assert.Equal("A", r.Domain));
            }
        }

        [Fact]
        public void Backtr_InterpolatesBetweenTheBracketingScores()
        {
            // raw = i² and scores = i for i = 0..6.
            var raw = Enumerable.Range(0, 7).Select(i => (double)i * i).ToArray();
            var scores = Enumerable.Range(0, 7).Select(i => (double)i).ToArray();

            // 1.5 lies between scores 1 and 2, whose raw values are 1 and 4; linear interpolation
            // gives 1 + 0.5·3 = 2.5.
            Assert.Equal(2.5, PpmtUtils.Backtr(1.5, raw, scores, 0, 36, 2, 1.95, 2, 1.95), 9);
        }

        [Fact]
        public void Sphere_LeavesTheDataWithUnitCovariance()
        {
            var samples = Samples();
            var y = new double[samples.Count, 2];
            for (var i = 0; i < samples.Count; i++)
            {
                y[i, 0] = samples[i].Value[0];
                y[i, 1] = samples[i].Value[1];
            }

            // The second output is discarded; only the sphered data are checked.
            PpmtUtils.Sphere(y, out var x, out _);
            PpmtUtils.Covariance(x, out var c);

            // Cast flattens the 2×2 covariance row by row; rounded to 9 places, it must be the
            // identity.
            Assert.Equal(new[] { 1.0, 0, 0, 1 }, c.Cast<double>().Select(v => System.Math.Round(v, 9)));
        }

        /// <summary>
        /// One realisation of fractional values, written and read back under a decimal comma by the
        /// step API's writer and both readers.
        /// </summary>
        [Fact]
        public void GetOneSimAllAssay_ReadsBackTheValuesWrittenUnderADecimalComma()
        {
            var mp = StoreFactorsAsRealisation(Dir, Forward(false));
            var bp = new BppmtParms(2, 0, false, false);
            var psv = new PpmtSimValidation(mp, bp, "A");
            // A full back transform runs first, before the step API is set up on the same folder.
            BppmtCalculator.BackTransFormSimulation(bp, psv, Dir);
            var key = new int[psv.NumPoint];
            BppmtUsedForProgressReport.AssingUnestimateLocations(2, ref key, Dir);
            var bppmt = new BppmtHelper(bp, psv, Dir);
            var x = new double[key.Length, 2];
            for (var i = 0; i < key.Length; i++)
            {
                // Values such as 0.25 and -0.5 are fractional, so a misread decimal separator
                // would change them.
                x[i, 0] = i + 0.25;
                x[i, 1] = -i - 0.5;
            }

            // Writing and both reads are started inside the comma culture.
            var read = InDecimalCommaCulture(() =>
            {
                BppmtUsedForProgressReport.BinaryWriteOneSimAllVar(0, bppmt, x);
                return new[] { BppmtUsedForProgressReport.GetOneSimAllAssay(0, bppmt), BppmtCalculator.GetOneSimAllAssay(0) };
            });

            // The expected rows are x row by row.
            var expected = Enumerable.Range(0, key.Length).Select(i => new[] { x[i, 0], x[i, 1] });
            Assert.All(read, result => Assert.Equal(expected, result.Select(r => r.AllSimGrade)));
        }

        /// <summary>
        /// One datum (1, 1) projected on c = (1, 0): z = 1 and R = 2 Phi(1) - 1. With order 2 the
        /// gradient is 5 R times the derivative of the second Legendre polynomial, 3 R, times
        /// e^(-z^2 / 2) (y - c z) 2 / sqrt(2 pi).
        /// </summary>
        [Fact]
        public void Gradient_TakesTheDerivativeOfTheProjectionPolynomial()
        {
            var r = 2 * PpmtUtils.SnormCdf(1) - 1;

            // c = (1, 0), the datum (1, 1), weight 1 and order 2, as in the summary.
            PpmtUtils.Gradient(new double[,] { { 1, 0 } }, new double[,] { { 1, 1 } }, new[] { 1.0 }, 2, out var e);

            // y − c z = (1,1) − (1,0)·1 = (0,1), so the first component of the gradient is zero.
            Assert.Equal(0, e[0, 0], 12);
            // The second component of y − c z is 1, leaving 5R·3R·e^(−1/2)·2/√(2π).
            Assert.Equal(5 * r * 3 * r * System.Math.Exp(-0.5) * 2 / System.Math.Sqrt(2 * System.Math.PI), e[0, 1], 12);
        }
    }
}
