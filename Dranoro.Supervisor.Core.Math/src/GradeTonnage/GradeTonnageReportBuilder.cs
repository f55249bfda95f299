/*
 * Collects grade tonnage results keyed by cut-off, creating each one on first request with the
 * grade count fixed at construction, and exposes them as a report.
 */
using System;
using System.Collections.Generic;

namespace Dranoro.Supervisor.Core.Math.GradeTonnage
{
    public class GradeTonnageReportBuilder
    {
        private readonly int _gradeCount;
        public IGradeTonnageReport Report
        {
            get
            {
                // The report is handed this builder's list itself, so results added later through
                // FindOrCreateResult also appear in reports already taken.
                return new GradeTonnageReport(_results);
            }
        }

        private List<GradeTonnageResult> _results = new List<GradeTonnageResult>();

        public GradeTonnageReportBuilder(int gradeCount)
        {
            if (gradeCount < 1)
                throw new GradeTonnageReportException(string.Format("Grade tonnage report builder error: grade count ({0}) is invalid", gradeCount));

            _gradeCount = gradeCount;
        }

        public GradeTonnageResult FindOrCreateResult(double cutOff)
        {
            // Cut-offs match by exact double equality, so 0.5 and 0.5000001 give two separate
            // results.
            GradeTonnageResult result = _results.Find(r => r.CutOff == cutOff);

            if (result == null)
            {
                result = new GradeTonnageResult(cutOff, _gradeCount);
                _results.Add(result);
            }

            return result;
        }
    }
}
