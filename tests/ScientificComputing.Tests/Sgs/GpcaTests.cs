/*
 * Tests the GPCA forward and inverse transforms on the 60 seeded samples shared with the PPMT
 * tests, each in its own temporary folder. Transform writes the factor CSV and lookup files under
 * Dir. TransformAndTakeBack reads that CSV back into data, stores it as one realisation through
 * PpmtTests.StoreFactorsAsRealisation, and runs InvGPCA on it. The validation readers are then
 * called on that folder. The "Sgs" collection keeps these tests from running alongside others that
 * share static state.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dranoro.Supervisor.Core.Math.Variography.Sgs;
using Dranoro.Supervisor.Core.Math.Variography.Sgs.Multivariate;
using Dranoro.Supervisor.Core.Math.Variography.Sgs.MvGPca;
using Xunit;

namespace ScientificComputing.Tests.Sgs
{
    [Collection("Sgs")]
    public class GpcaTests : TempFolderTest
    {
        string Transform()
        {
            // The CSV lies inside Dir, so it is removed with the temporary folder.
            var csv = Path.Combine(Dir, "factors.csv");
            GPCATransform.Transform(PpmtTests.Samples(), 3, "BHID", "F", "X", "Y", "Z", "Domain", Dir, csv);
            return csv;
        }

        [Fact]
        public void Transform_WritesTheFactorsAndTheLookupFilesUnderTheBasePath()
        {
            var lines = File.ReadAllLines(Transform());

            // A header, with the factor columns named from the "F" prefix, then one row per
            // sample: 1 + 60 = 61 lines.
            Assert.Equal("BHID,X,Y,Z,Domain,F1,F2", lines[0]);
            Assert.Equal(61, lines.Length);
            Assert.Equal("A,60,3,2", File.ReadAllLines(Path.Combine(Dir + SgsStorageFoder.CoordinatesFolderPath, "DomainName"))[1]);
            // Nothing lands in an SGS folder at the drive root; output stays under the given base
            // path.
            Assert.False(Directory.Exists(Path.Combine(Path.GetPathRoot(Dir), "SGS")));
        }

        /// <summary>
        /// The factors that Transform writes, stored as one realisation (row 7 unestimated), then taken back.
        /// </summary>
        List<MultivariateDatum> TransformAndTakeBack()
        {
            // Skips the header; columns 1 to 3 are X, Y, Z, 4 is the domain, and 5 and 6 are the
            // two factors.
            var factors = File.ReadAllLines(Transform()).Skip(1).Select(l => l.Split(','))
                .Select(f => new MultivariateDatum(f[0], double.Parse(f[1]), double.Parse(f[2]), double.Parse(f[3]), new[] { double.Parse(f[5]), double.Parse(f[6]) }, 1, f[4]))
                .ToList();
            PpmtTests.StoreFactorsAsRealisation(Dir, factors);
            InverseGPCATransform.InvGPCA(1, Dir);
            return factors;
        }

        [Fact]
        public void InvGPCA_TakesTheFactorsBackToTheRawValues()
        {
            var factors = TransformAndTakeBack();
            var key = new int[60];

            // Fills key from the stored realisation; rows 180 and 181 check that row 7, stored as
            // -99, becomes -1 and every other row stays 0.
            InverseGPCAUsedForProgressReport.AssingUnestimateLocations(2, ref key, Dir);
            GPCAValidation.Validation("A", Dir);
            var back = GPCAValidation.GetBackTransformWithCoordinates(0, 2, "A").ToList();

            Assert.Equal(new[] { 7 }, Enumerable.Range(0, 60).Where(i => key[i] == -1));
            Assert.Equal(0, key.Count(k => k != 0 && k != -1));
            // The inverse must reproduce the raw sample values within 1e-6, with row 7 left at
            // -99.
            PpmtTests.AssertRawValues(PpmtTests.Samples(), back.Select(r => r.AllSimGrade).ToList(), 1e-6);
            // Coordinates come back in the same row order as the factors.
            Assert.Equal(factors.Select(f => f.X), back.Select(r => r.Xc));
        }

        [Fact]
        public void Validation_ShowsTheFactorRealisationWithCoordinates()
        {
            var factors = TransformAndTakeBack();

            GPCAValidation.Validation("A", Dir);
            GPCAValidation.OneSimFactorsWithCoordinates(0, 2, "A");
            GPCAValidation.OneSimWithCoordinates(0, 2, "A");
            var shown = GPCAValidation.GetSimFactorsWithCoordinates(0, 2, "A").ToList();
            var helper = new InverseGPCAHelper(1, Dir).AddCoorToFactors(0, 2, "A").ToList();

            // Both files hold a header plus 60 rows.
            Assert.Equal(61, File.ReadAllLines(Path.Combine(Dir + SgsStorageFoder.TempSimFolderPath, "factorsim0.csv")).Length);
            Assert.Equal(61, File.ReadAllLines(Path.Combine(Dir + SgsStorageFoder.SimFolderPath, "Sim0.csv")).Length);
            for (var i = 0; i < 60; i++)
            {
                // Row 7 was blanked to -99 in every factor file, so both readers show -99 there.
                var expected = i == 7 ? new[] { -99.0, -99.0 } : factors[i].Value;
                Assert.Equal(expected, shown[i].AllSimGrade);
                Assert.Equal(expected, helper[i].Value);
                Assert.Equal(factors[i].X, helper[i].X);
            }
        }
    }
}
