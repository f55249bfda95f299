/*
 * Turns a list of cut-offs into a grade-tonnage report using paired lookup tables: zTab holds
 * grades and yTab holds Gaussian values. Each cut-off is mapped to a Gaussian value. That value
 * gives the percentage of tonnage above the cut-off and a metal quantity integrated numerically
 * over the Gaussian range, and metal divided by percentage gives a mean grade. The per-cut-off
 * lists are built in cut-off order and joined by position with Zip2, so every step must emit
 * exactly one value per cut-off. CalcPointTonnage and CalcSmuTonnage run the same pipeline.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dranoro.Supervisor.Core.Math.GradeTonnage;
using Dranoro.Supervisor.Core.Math.Variography.Gslib;
using Dranoro.Supervisor.Core.Data;

namespace Dranoro.Supervisor.Core.Math.Variography.Gcos
{
    public class TonnageCalculator
    {
        /// <summary>
        /// Percentages below this minimum are rejected as mean-grade denominators. The maximum
        /// doubles as the 0 to 100 percentage scale used throughout.
        /// </summary>
        private const double MeanGradePercentageMin = 0.01;
        private const double MeanGradePercentageMax = 100.0;

        /// <summary>
        /// Each Simpson step in MetAboveCutOff takes one odd and one even point, so 25000 steps
        /// cover 50000 intervals.
        /// </summary>
        private const int HalfPartitionCount = 25000;
        private const double PartitionCount = (HalfPartitionCount * 2.0);

        public IGradeTonnageReport CalcPointTonnage(IEnumerable<double> cutOffs, double sampleMin, double sampleMax, double totalTonnage, double[] yTab, double[] zTab)
        {
            var gaussCutOffs = TransformCutOffsToGaussian(cutOffs, zTab, yTab);
            var percentAboveCutOffsAll = PercentAboveCutOff(sampleMin, sampleMax, cutOffs, gaussCutOffs);
            var metAboveCutOffsAll = MetAboveCutOff(cutOffs, gaussCutOffs, zTab, yTab);
            var meanGradeCutOffs = MeanGradeAboveCutOff(cutOffs, percentAboveCutOffsAll, metAboveCutOffsAll);

            // Zip2 pairs by position. MeanGradeAboveCutOff keeps one mean per cut-off, NaN for a
            // row it rejects, so the lists stay in step and rejected rows are skipped below.
            var allResults = meanGradeCutOffs.Zip2(percentAboveCutOffsAll, cutOffs, (mean, percentage, cutOff) => new{Mean = mean, Percentage = percentage, CutOff = cutOff});

            // Percentages run from 0 to 100. With 1000 t in total, this is 10 t per percent, so a
            // cut-off with 30% above it reports 300 t.
            var tonnesPerPercent = totalTonnage / MeanGradePercentageMax;
            var builder = new GradeTonnageReportBuilder(1);
            foreach (var result in allResults)
            {
                if (double.IsNaN(result.Mean)) continue;
                builder.FindOrCreateResult(result.CutOff).Add(new[] { result.Mean }, CreateBlockInfo(result.Percentage * tonnesPerPercent));
            }

            return builder.Report;
        }

        /// <summary>
        /// Runs exactly the steps of CalcPointTonnage, so only the yTab and zTab passed in can make
        /// its results differ.
        /// </summary>
        public IGradeTonnageReport CalcSmuTonnage(IEnumerable<double> cutOffs, double sampleMin, double sampleMax, double totalTonnage, double[] yTab, double[] zTab)
        {
            var gaussCutOffs = TransformCutOffsToGaussian(cutOffs, zTab, yTab);
            var percentAboveCutOffsAll = PercentAboveCutOff(sampleMin, sampleMax, cutOffs, gaussCutOffs);
            var metAboveCutOffsAll = MetAboveCutOff(cutOffs, gaussCutOffs, zTab, yTab);
            var meanGradeCutOffs = MeanGradeAboveCutOff(cutOffs, percentAboveCutOffsAll, metAboveCutOffsAll);

            var allResults = meanGradeCutOffs.Zip2(percentAboveCutOffsAll, cutOffs, (mean, percentage, cutOff) => new { Mean = mean, Percentage = percentage, CutOff = cutOff });

            var tonnesPerPercent = totalTonnage / MeanGradePercentageMax;
            var builder = new GradeTonnageReportBuilder(1);
            foreach (var result in allResults)
            {
                if (double.IsNaN(result.Mean)) continue;
                builder.FindOrCreateResult(result.CutOff).Add(new[] { result.Mean }, CreateBlockInfo(result.Percentage * tonnesPerPercent));
            }

            return builder.Report;
        }

        /// <summary>
        /// A cut-off at or beyond either end of zTab takes the matching end value of yTab. Any
        /// other cut-off is interpolated between the bracketing pair at i and i+1 found by Locate.
        /// zTab must be non-empty and yTab at least as long.
        /// </summary>
        private IEnumerable<double> TransformCutOffsToGaussian(IEnumerable<double> cutOffs, double[] zTab, double[] yTab)
        {
            List<double> results = new List<double>();
            const double tiny = 1.0; //tiny refers to a float value used by the GSLIB code to eliminate rounding errors
            var count = zTab.Length;

            foreach (var cutOff in cutOffs)
            {
                if (cutOff <= zTab[0])
                    results.Add(yTab[0]);
                else if (cutOff >= zTab[(count - 1)])
                    results.Add(yTab[(count - 1)]);

                else
                {
                    var i = GslibUtils.Locate(zTab, (count - 1), 0, (count - 1), cutOff);

                    results.Add(GslibUtils.Powint(zTab[i], zTab[i + 1], yTab[i], yTab[i + 1], cutOff, tiny));
                }
            }

            return results;
        }

        private IEnumerable<double> PercentAboveCutOff(double sampleMin, double sampleMax, IEnumerable<double> rawCutOffs, IEnumerable<double> gaussCutOffs)
        {
            List<double> results = new List<double>();
            var complete = rawCutOffs.Zip(gaussCutOffs, (raw, gauss) => new {Raw = raw, Gauss = gauss});

            foreach (var r in complete)
            {
                // The sample range is checked first: a cut-off above sampleMax reports 0 and one
                // at or below sampleMin reports 100, without consulting Gcum. Otherwise, if Gcum
                // returns 0.84, then 16 percent is reported above.
                if (r.Raw > sampleMax)
                    results.Add(0.0);
                else if (r.Raw <= sampleMin)
                    results.Add(100.0);
                else
                    results.Add((1.0 - GslibUtils.Gcum(r.Gauss))*MeanGradePercentageMax);
            }

            return results;
        }

        /// <summary>
        /// Performs the inverse of the cut-off transform: it finds the yTab interval holding y and
        /// interpolates the matching zTab grades. The index is clamped to 1..count-1 so that i-1
        /// and i stay inside the tables when y lies outside yTab.
        /// </summary>
        private double SmoothZ(double y, double[] zTab, double[] yTab)
        {
            var count = zTab.Length;
            const double tiny = 1.0; //tiny refers to a float value used by the GSLIB code to eliminate rounding errors
            var i = GslibUtils.Locate(yTab, (count - 1), 0, (count - 1), y) + 1;

            if (i <= 0)
                i = 1;

            if (i >= count)
                i = (count - 1);

            return GslibUtils.Powint(yTab[i - 1], yTab[i], zTab[i - 1], zTab[i], y, tiny);
        }

        /// <summary>
        /// Integrates grade, found with SmoothZ and weighted by Normsdist, from the cut-off's
        /// Gaussian value up to the last yTab entry yb. It uses composite Simpson's rule with
        /// intervals of width tn: endpoints get weight 1, odd points 4 and interior even points 2,
        /// and the total is scaled by tn/3.
        /// </summary>
        private IEnumerable<double> MetAboveCutOff(IEnumerable<double> rawCutOffs, IEnumerable<double> gaussCutOffs, double[] zTab, double[] yTab)
        {
            List<double> results = new List<double>();
            var count = yTab.Length;
            var yb = yTab[(count - 1)];

            var complete = rawCutOffs.Zip(gaussCutOffs, (raw, gauss) => new {Raw = raw, Gauss = gauss});

            foreach (var r in complete)
            {
                double sum, x, p, fi, c, fa, tn;
                var result = 0.0;
                var xval = r.Gauss;
                var z = r.Raw;

                // If the cut-off's Gaussian value exceeds yb, tn is negative and the integral runs
                // from the top down.
                tn = (yb - xval) / PartitionCount;
                fa = GslibUtils.Normsdist(xval);
                // The lower endpoint uses the raw cut-off as its grade rather than SmoothZ. The
                // upper endpoint uses the last zTab grade.
                p = z * fa;
                fa = GslibUtils.Normsdist(yb);
                fi = zTab[count - 1];
                sum = fi * fa;

                for (var i = 0; i < HalfPartitionCount; ++i)
                {
                    x = xval + tn + 2.0 *tn * Convert.ToDouble(i);
                    fa = GslibUtils.Normsdist(x);
                    c = SmoothZ(x, zTab, yTab);
                    fi = c;
                    fi *= fa;
                    result += 4.0 * fi;

                    // 24999 is the last step. Its even point would be xval + 50000·tn = yb, which
                    // sum already counts with weight 1.
                    if (i != 24999)
                    {
                        x += tn;
                        fa = GslibUtils.Normsdist(x);
                        fi = SmoothZ(x, zTab, yTab);
                        fi *= fa;
                        result += 2.0 *fi;
                    }
                }

                result = result + p + sum;
                result = result * tn / 3.0;
                results.Add(result);
            }

            return results;
        }

        private IEnumerable<double> MeanGradeAboveCutOff(IEnumerable<double> cutOffs, IEnumerable<double> percentages, IEnumerable<double> mets)
        {
            List<double> results = new List<double>();

            var complete = cutOffs.Zip2(percentages, mets, (cutOff, percentage, met) => new { CutOff = cutOff, Percentage = percentage, Met = met });

            foreach (var r in complete)
            {
                // Percentages below 0.01, whose near-zero denominator is not trusted, and means
                // below the cut-off are marked NaN, so the output stays as long as the input.
                // Metal 0.5 at 25% gives a mean grade of 2.0.
                var meanGrade = (r.Met / r.Percentage) * MeanGradePercentageMax;
                results.Add(r.Percentage < MeanGradePercentageMin || meanGrade < r.CutOff ? double.NaN : meanGrade);
            }

            return results;
        }

        /// <summary>
        /// Each report row carries the computed tonnage with a fixed second argument of 1.0.
        /// </summary>
        private BlockInfo CreateBlockInfo(double tonnes)
        {
            return new BlockInfo(tonnes,1.0);
        }
    }

    public static class ZipExtenions
    {
        /// <summary>
        /// Works like Enumerable.Zip for three sequences: it pairs items lazily by position, stops
        /// when any sequence ends and disposes all three enumerators. Because &amp;&amp;
        /// short-circuits, later enumerators are not advanced once an earlier one is exhausted.
        /// </summary>
        public static IEnumerable<TResult> Zip2<T1, T2, T3, TResult>(
        this IEnumerable<T1> enum1,
        IEnumerable<T2> enum2,
        IEnumerable<T3> enum3,
        Func<T1, T2, T3, TResult> resultSelector)
        {
            using (var iter1 = enum1.GetEnumerator())
            using (var iter2 = enum2.GetEnumerator())
            using (var iter3 = enum3.GetEnumerator())
                while (iter1.MoveNext() && iter2.MoveNext() && iter3.MoveNext())
                    yield return resultSelector(iter1.Current, iter2.Current, iter3.Current);
        }
    }
}
