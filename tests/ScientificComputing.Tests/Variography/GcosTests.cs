/*
 * Tests Gaussian-anamorphosis grade-tonnage results. GcosCalculator runs on the uniform grades 1
 * to 100 and gives point, SMU and theoretical SMU results. TonnageCalculator runs on small
 * anamorphosis tables. At picks the report row for one cut-off, and AssertWithin checks a value
 * against a relative tolerance.
 */
using System.Linq;
using Dranoro.Supervisor.Core.Data;
using Dranoro.Supervisor.Core.Math.GradeTonnage;
using Dranoro.Supervisor.Core.Math.Utils;
using Dranoro.Supervisor.Core.Math.Variography.Gcos;
using Xunit;

namespace ScientificComputing.Tests.Variography
{
    public class GcosTests
    {
        static IGradeTonnageResult At(IGradeTonnageReport report, double cutOff)
        {
            // Single throws if a cut-off is missing or appears more than once.
            return report.Results.Single(r => r.CutOff == cutOff);
        }

        static void AssertWithin(double expected, double actual, double relative)
        {
            // For example, 1000 with relative 0.001 accepts 999 to 1001.
            Assert.InRange(actual, expected * (1 - relative), expected * (1 + relative));
        }

        [Fact]
        public void Gcos_GivesPointAndSmuGradeTonnage()
        {
            // 833.25 is the variance of 1..100: (100² − 1)/12 = 9999/12.
            var calculator = new GcosCalculator(new GcosParams
            {
                Data = Enumerable.Range(1, 100).Select(v => new Datum(v)).ToList(),
                SampleVariance = 833.25,
                TotalTonnage = 1000,
                NumPolynomials = 50,
                CutOffs = new[] { 0, 50.5, 90.5 },
                BlockSize = new Size3<double>(10, 10, 10),
                Discretisation = new Size3<int>(4, 4, 4),
                Variogram = KrigingTests.Spherical(20)
            });

            var point = calculator.CalcForPoint();
            AssertWithin(1000, At(point.Report, 0).Tonnes, 0.001);
            // Grades 51..100 exceed 50.5, which is half of 1000 tonnes; grades 91..100 exceed
            // 90.5, which gives 100 tonnes.
            AssertWithin(500, At(point.Report, 50.5).Tonnes, 0.001);
            AssertWithin(100, At(point.Report, 90.5).Tonnes, 0.001);
            AssertWithin(833.25, point.PointVarianceFromPsi, 0.001);
            // 50.5 is the mean of 1..100.
            AssertWithin(50.5, At(point.Report, 0).MeanGradeAt(0), 0.005);

            var smu = calculator.CalcForSmu();
            // At cut-off 0 the SMU keeps all the tonnage and the mean; its smaller spread gives
            // fewer tonnes above 90.5 and a lower mean above 50.5.
            Assert.Equal(1000, At(smu.Report, 0).Tonnes, 5);
            Assert.Equal(50.5, At(smu.Report, 0).MeanGradeAt(0), 4);
            Assert.True(At(smu.Report, 90.5).Tonnes < 100);
            Assert.True(At(smu.Report, 50.5).MeanGradeAt(0) < At(point.Report, 50.5).MeanGradeAt(0));

            var theoretical = calculator.CalcTheoreticalSmu();
            // There are 100 theoretical SMU values, as many as the data, and their mean is 50.5.
            Assert.Equal(100, theoretical.Count);
            Assert.Equal(100, theoretical.Smu.Count());
            Assert.Equal(50.5, theoretical.Smu.Average(), 3);
        }

        [Fact]
        public void Tonnage_FromAnAnamorphosisTableKeepsEachRowWhole()
        {
            // z = y: above the Gaussian cut-off 1, 1 - Φ(1) of the tonnage at mean φ(1)/(1 - Φ(1));
            // cut-off 10 leaves nothing and is dropped without shifting the row of cut-off 1.
            var calculator = new TonnageCalculator();
            foreach (var report in new[]
            {
                calculator.CalcPointTonnage(new[] { 10.0, 1 }, -10, 10, 100, new[] { -10.0, 10 }, new[] { -10.0, 10 }),
                calculator.CalcSmuTonnage(new[] { 10.0, 1 }, -10, 10, 100, new[] { -10.0, 10 }, new[] { -10.0, 10 })
            })
            {
                var row = Assert.Single(report.Results);
                // Cut-off 10 has been dropped, so the single row left belongs to cut-off 1.
                Assert.Equal(1, row.CutOff);
                // 100·(1 − Φ(1)) = 100·0.158655 = 15.8655.
                Assert.Equal(15.8655, row.Tonnes, 4);
                // φ(1)/(1 − Φ(1)) = 0.241971/0.158655 = 1.525135.
                Assert.Equal(1.525135, row.MeanGradeAt(0), 5);
            }

            // z = 2y above 0 reads the pair above 0: mean 2 E[Y | Y > 0] = 4φ(0).
            var upper = calculator.CalcPointTonnage(new[] { 0.0 }, -10, 20, 100, new[] { -10.0, 0, 10 }, new[] { -10.0, 0, 20 });
            // 4φ(0) = 4/√(2π) = 1.595769.
            Assert.Equal(1.595769, Assert.Single(upper.Results).MeanGradeAt(0), 5);
        }
    }
}
