/*
 * Builds a grade tonnage report. Cut-offs are sorted ascending once, then each block is tested by
 * its first, primary grade and added to the result of every cut-off it passes. Calculate runs over
 * a whole data set; Accumulate can also be called block by block before reading Report.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dranoro.Supervisor.Core.Data;
using Dranoro.Supervisor.Core.Math.Processing;

namespace Dranoro.Supervisor.Core.Math.GradeTonnage
{
    public class GradeTonnageReportCalculator
    {
        private readonly IEnumerable<double> _cutOffs;
        private readonly GradeTonnageReportBuilder _reportBuilder;

        public IGradeTonnageReport Report { get { return _reportBuilder.Report; } }

        /// <summary>
        /// Returns an empty report for no data; the grade count comes from the first datum only.
        /// </summary>
        public static IGradeTonnageReport Calculate(IEnumerable<double> cutOffs, IEnumerable<Tuple<double[], BlockInfo>> data, bool includeCutOffValue)
        {

            if (!data.Any())
                return new GradeTonnageReport();

            var gradeCount = data.First().Item1.Length;
            if (gradeCount == 0)
                throw new GradeTonnageReportException("Grade tonnage report calculator error: no grade values defined");

            var calculator = new GradeTonnageReportCalculator(cutOffs, gradeCount);
            foreach (var datum in data)
                calculator.Accumulate(datum.Item1, datum.Item2, includeCutOffValue);

            return calculator.Report;
        }

        public GradeTonnageReportCalculator(IEnumerable<double> cutOffs, int gradeCount)
        {
            _cutOffs = CopyAndSortCutOffs(cutOffs);
            _reportBuilder = new GradeTonnageReportBuilder(gradeCount);
        }

        public void Accumulate(double[] grades, BlockInfo info, bool includeCutOffValue)
        {
            if (!grades.Any())
                throw new GradeTonnageReportException("Grade tonnage report calculator error: grades array is empty");

            // Cut-offs ascend, so the first one a block fails ends the loop. E.g. cut-offs 0.5,
            // 1.0, 2.0 and primary grade 1.0 add the block at 0.5 and 1.0 when includeCutOffValue
            // is true, and only at 0.5 when it is false.
            foreach (var cutOff in _cutOffs)
            {
                if (includeCutOffValue)
                {
                    // first grade is always the primary grade
                    if (grades[0] < cutOff)
                        break;
                    _reportBuilder.FindOrCreateResult(cutOff).Add(grades, info);
                }
                else
                {
                    // first grade is always the primary grade
                    if (grades[0] <= cutOff)
                        break;
                    _reportBuilder.FindOrCreateResult(cutOff).Add(grades, info);
                }
            }
        }

        /// <summary>
        /// ToList fixes the sorted order once; the early break in Accumulate relies on it being
        /// ascending.
        /// </summary>
        IEnumerable<double> CopyAndSortCutOffs(IEnumerable<double> cutOffs)
        {
            return cutOffs.OrderBy(c => c).ToList();
        }

    }
}
