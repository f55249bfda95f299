/*
 * Checks core maths routines against results worked out by hand. The routines are contact analysis
 * across the boundary between two categories, least-squares and exponential regression with their
 * statistics, log-ratio transforms and their inverses, a line fit that drops pairs outside limits,
 * and histogram bin rejection. Each test builds its inputs inline, calls one calculator or helper,
 * and compares the output with traced numbers, mostly to nine decimal places. The tests share no
 * fields, so their order does not matter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dranoro.Supervisor.Core.Math.ContactPlot;
using Dranoro.Supervisor.Core.Math.Histogram;
using Dranoro.Supervisor.Core.Math.LogRatioTransform;
using Dranoro.Supervisor.Core.Math.MultipleLinearRegression;
using Xunit;
using RegressionData = Dranoro.Supervisor.Core.Math.MultipleLinearRegression.IntermediateData;

namespace ScientificComputing.Tests.CoreMath
{
    public class AnalysisTests
    {
        [Fact]
        public void ContactAnalysis_PoolsBothSidesOfAContactOverAllHoles()
        {
            var samples = new List<ContactPlotDatum>();
            // Holes B and A get identical profiles, and pooling them is what turns 5 samples a
            // side into the asserted 10 and puts 2 samples in every bin.
            foreach (var hole in new[] { "B", "A" })
            {
                // z runs from 0.5 to 9.5 in steps of 1. That gives five L samples of grade 1 below
                // z = 5 and five R samples of grade 3 above it, so the contact sits at 5 and the L
                // samples lie 0.5 to 4.5 from it.
                for (double z = 0.5; z < 10; z++)
                {
                    samples.Add(z < 5 ? new ContactPlotDatum(hole, 0, 0, z, 1, "L") : new ContactPlotDatum(hole, 0, 0, z, 3, "R"));
                }
            }

            var result = new ContactAnalyseHelper().Calculation(new ContactPlotData(samples),
                new InputParms(2, new[] { "L", "R" }, 5, "L", "R", 5)).Single();

            Assert.Equal(10, result.NumCatLeft);
            Assert.Equal(10, result.NumCatRight);
            Assert.Equal(1, result.MinZ);
            Assert.Equal(3, result.MaxZ);
            Assert.Equal("HS", result.Boundary);
            Assert.All(result.LMean.Centre, c => Assert.Equal(1, c, 9));
            Assert.All(result.RMean.Centre, c => Assert.Equal(3, c, 9));
            // Each hole puts one sample into each unit-wide bin, hence 2 per bin.
            Assert.All(result.LMean.InBin, n => Assert.Equal(2, n));
            Assert.Equal(new[] { 0.5, 1.5, 2.5, 3.5, 4.5 }, result.LMean.Distance.Select(d => System.Math.Round(d, 9)));
            // Every L bin averages 1 and every R bin averages 3, so both fitted lines are flat.
            // The left line runs from x = −5 to the contact at grade 1, and the right line runs
            // from the contact to x = 5 at grade 3.
            var left = result.LRLeft.LeftCentre;
            var right = result.LRRight.RightCentre;
            Assert.Equal(new[] { -5.0, 1, 0, 1 }, new[] { left[0].X, left[0].Y, left[1].X, left[1].Y }.Select(v => System.Math.Round(v, 9)));
            Assert.Equal(new[] { 0.0, 3, 5, 3 }, new[] { right[0].X, right[0].Y, right[1].X, right[1].Y }.Select(v => System.Math.Round(v, 9)));
        }

        [Fact]
        public void Regression_FitsLeastSquaresLineWithItsStatistics()
        {
            // Worked: the x mean is 1.5 and the y mean is 4, Sxx = 5 and Sxy = 11. The slope is
            // 11/5 = 2.2 and the intercept is 4 − 2.2·1.5 = 0.7.
            var rows = new List<double[]> { new[] { 0.0, 1 }, new[] { 1.0, 3 }, new[] { 2.0, 4 }, new[] { 3.0, 8 } };
            var parms = new RegressionParams(1, new[] { 0 }, 1);

            var model = RegressionCalculators.LinearLeastSquareCalculators(new RegressionData(rows, parms), parms);

            Assert.Equal(0.7, model.Coefficients[0], 9);
            Assert.Equal(2.2, model.Coefficients[1], 9);
            // The explained sum of squares is 2.2²·5 = 24.2 out of a total of 26. The residual sum
            // of 1.8 over 4 − 2 = 2 degrees of freedom gives a variance of 0.9.
            Assert.Equal(24.2 / 26, model.Fstatistics.RSquared, 9);
            Assert.Equal(System.Math.Sqrt(0.9), model.Residuals.StandardError, 9);
            Assert.Equal(2, model.Residuals.DegreeOfFreedom);
        }

        [Fact]
        public void LogRatios_TransformCompositionsAndBack()
        {
            // ALR divides each part by the third part, 0.5, giving ln(0.2/0.5) = ln 0.4 and
            // ln(0.3/0.5) = ln 0.6, while the divisor itself becomes 0.
            var alr = RawToLogTransform.TransformToLog(new[] { new Datum(new[] { 0.2, 0.3, 0.5 }) },
                new RawToLogParms(LRTransformType.Alr, 3, 1, 3)).ToList();
            AssertVariables(new[] { System.Math.Log(0.4), System.Math.Log(0.6), 0 }, alr.Single());
            // The two log ratios are enough to restore all three original parts.
            var raw = LogToRawTransform.BackTransformToRaw(alr, new LogToRawParms(LRTransformType.Alr, 2, 1, false));
            AssertVariables(new[] { 0.2, 0.3, 0.5 }, raw.Single());

            // CLR divides by the geometric mean √(2·8) = 4, giving ln(2/4) and ln(8/4).
            var clr = RawToLogTransform.TransformToLog(new[] { new Datum(new[] { 2.0, 8 }) },
                new RawToLogParms(LRTransformType.Clr, 2, 10, 0));
            AssertVariables(new[] { System.Math.Log(0.5), System.Math.Log(2) }, clr.Single());
            // The CLR part left out of the input is given back from the others, as in ALR.
            var clr3 = RawToLogTransform.TransformToLog(new[] { new Datum(new[] { 0.2, 0.3, 0.5 }) },
                new RawToLogParms(LRTransformType.Clr, 3, 1, 3)).Single();
            AssertVariables(new[] { 0.2, 0.3, 0.5 }, LogToRawTransform.BackTransformToRaw(
                new[] { new Datum(clr3.Variables.Take(2).ToArray()) }, new LogToRawParms(LRTransformType.Clr, 2, 1, false)).Single());

            // A zero filler moved to the end is floored like the other parts.
            IEnumerable<Datum> sample = new[] { new Datum(new[] { 0, 0.3, 0.7 }) };
            // Column a holds the zero. Validation moves that column last, and the names array is
            // reordered with it so each name stays matched to its column.
            var names = new[] { "a", "b", "c" };
            var parms = new RawToLogParms(LRTransformType.Alr, 3, 1, 1);
            DataValidation.ValidateData(ref sample, parms, ref names);
            Assert.Equal(new[] { "b", "c", "a" }, names);
            // ln(0.3/x) = ln(3e9) puts the floor x at 1e-10. The zero divisor is therefore
            // replaced by 1e-10 instead of making both logs infinite.
            AssertVariables(new[] { System.Math.Log(3e9), System.Math.Log(7e9), 0 },
                RawToLogTransform.TransformToLog(sample, parms).Single());
        }

        /// <summary>
        /// The lengths are compared first, so a missing or extra variable fails on the count rather
        /// than with an index error. Each value is then compared to 9 decimals.
        /// </summary>
        static void AssertVariables(double[] expected, Datum actual)
        {
            Assert.Equal(expected.Length, actual.Variables.Length);
            for (int i = 0; i < expected.Length; i++)
            {
                Assert.Equal(expected[i], actual.Variables[i], 9);
            }
        }

        [Fact]
        public void ContactAnalysis_BinsTheLastSampleByItsDistanceAndClearsARunWithNoContact()
        {
            var helper = new ContactAnalyseHelper();
            var parms = new InputParms(2, new[] { "L", "R" }, 5, "L", "R", 5);
            // L samples sit at z = −1 and 0 with grades 1 and 2; R samples sit at 5 and 6 with
            // grades 3 and 4. The asserted bins fit a contact halfway at 2.5: the sample at 0 is
            // 2.5 away and falls into bin 2, the sample at −1 is 3.5 away and falls into bin 3,
            // and bins 0, 1 and 4 stay empty with centre 0.
            var contact = new[] { new ContactPlotDatum("A", 0, 0, -1, 1, "L"), new ContactPlotDatum("A", 0, 0, 0, 2, "L"),
                new ContactPlotDatum("A", 0, 0, 5, 3, "R"), new ContactPlotDatum("A", 0, 0, 6, 4, "R") };

            var result = helper.Calculation(new ContactPlotData(contact), parms).Single();
            Assert.Equal(new[] { 0, 0, 1, 1, 0 }, result.LMean.InBin);
            Assert.Equal(new[] { 0.0, 0, 2, 1, 0 }, result.LMean.Centre);

            // A hole with a single L sample and no R sample has no contact. It still yields one
            // result, but with no regression, no means and no boundary.
            result = helper.Calculation(new ContactPlotData(new[] { new ContactPlotDatum("B", 0, 0, 0, 1, "L") }), parms).Single();
            Assert.Null(result.LRLeft);
            Assert.Null(result.LMean);
            Assert.Null(result.Boundary);
        }

        [Fact]
        public void ContactAnalysis_EnvelopesLeaveFivePercentOfManySamplesOutsideANegativeIntercept()
        {
            // 250 samples a side, 1 to 5 from the contact; left grades rise as 2d - 1, give or take 0.5.
            var samples = Enumerable.Range(0, 250).Select(k => new ContactPlotDatum("A", 0, 0, -0.016 * (249 - k), 1 + 0.032 * (249 - k) + 0.5 * System.Math.Sin(k), "L"))
                .Concat(Enumerable.Range(0, 250).Select(k => new ContactPlotDatum("A", 0, 0, 2 + 0.016 * k, 3 + 0.5 * System.Math.Sin(k), "R"))).ToList();

            var result = new ContactAnalyseHelper().Calculation(new ContactPlotData(samples),
                new InputParms(2, new[] { "L", "R" }, 5, "L", "R", 5)).Single();

            // The trend 2d − 1 is −1 at the contact, a negative intercept. The slope is recovered
            // from the two centre points, which lie 5 apart along the distance axis.
            var centre = result.LRLeft.LeftCentre;
            Assert.True(centre[1].Y < 0);
            // Offsets of the points from the fitted line through the contact, which the envelopes share.
            var slope = (centre[0].Y - centre[1].Y) / 5;
            // Adding slope times distance removes the trend. What remains is each grade's offset
            // at the contact, where the envelopes' second vertices lie.
            var offsets = result.LPoint.Distance.Select((d, i) => result.LPoint.Zvalues[i] + slope * d).ToList();
            // 5% of 250 is 12.5, so 12 points lie above the 95% envelope and 12 lie below the 5%
            // envelope.
            Assert.Equal(12, offsets.Count(o => o > result.LRLeft.Left95[1].Y));
            Assert.Equal(12, offsets.Count(o => o < result.LRLeft.Left05[1].Y));
        }

        [Fact]
        public void LinearRegression_LeavesOutEveryPairWithAValueOutsideTheLimits()
        {
            // With limits 0 to 20, the pair (10, 50) is dropped because its y of 50 lies outside,
            // even though its x of 10 lies inside. The remaining three pairs lie exactly on y = x.
            var line = LinearRegressionHelper.LinearRegression(new[] { 1.0, 2, 3, 10 }, new[] { 1.0, 2, 3, 50 }, 0, 20);

            Assert.Equal(1, line.RegressionCoeffientM, 9);
            Assert.Equal(0, line.RegressionConstantC, 9);
        }

        [Theory]
        [InlineData(0, 10, double.NaN)]
        [InlineData(5, 5, 5)]
        public void Histogram_TellsAValueWithNoBinIsInvalid(double min, double max, double value)
        {
            // NaN falls in no bin of 0–10, and a zero-width range from 5 to 5 has no bin even for
            // its own bound. In both cases Add returns InvalidValue and the total count stays 0.
            var builder = new HistogramBuilder(new DefaultHistogramBinCalculator(min, max, 5));

            Assert.Equal(HistogramBuilder.InvalidValue, builder.Add(value));
            Assert.Equal(0, builder.Histogram.TotalCount);
        }

        [Fact]
        public void ExponentialRegression_ShiftsYWhoseLowestValueIsZero()
        {
            // ln(y + 10) = ln 10 + (0, 2, 3, 7): the points of the linear test above, less 1.
            var rows = new[] { 0.0, 2, 3, 7 }.Select((t, x) => new[] { x, 10 * System.Math.Exp(t) - 10 }).ToList();
            var parms = new RegressionParams(new[] { 0 }, 1);

            // The lowest y is 10e⁰ − 10 = 0, so every y is shifted by 10 before taking logs, and
            // ExpoIntercept reports that shift. The log fit has slope 2.2, and its intercept is
            // 0.7 − 1 = −0.3 added to ln 10.
            var model = RegressionCalculators.LinearLeastSquareCalculators(new RegressionData(rows, parms), parms);

            Assert.Equal(10, model.ExpoIntercept);
            Assert.Equal(System.Math.Log(10) - 0.3, model.Coefficients[0], 9);
            Assert.Equal(2.2, model.Coefficients[1], 9);
        }
    }
}
