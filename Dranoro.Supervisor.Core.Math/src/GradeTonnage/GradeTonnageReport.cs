/*
 * Holds a set of grade tonnage results and reports how many grades they carry, taking that count
 * from the first result.
 */
using System.Collections.Generic;
using System.Linq;

namespace Dranoro.Supervisor.Core.Math.GradeTonnage
{
    internal class GradeTonnageReport : IGradeTonnageReport
    {
        private IEnumerable<IGradeTonnageResult> _results;
        public IEnumerable<IGradeTonnageResult> Results { get { return _results; } }

        public int GradeCount
        {
            get
            {
                // An empty set has no result to ask, so the count is 0 rather than an exception
                // from First.
                if (!_results.Any())
                    return 0;

                return _results.First().GradeCount;
            }
        }

        public GradeTonnageReport()
        {
            _results = new List<IGradeTonnageResult>();
        }

        public GradeTonnageReport(IEnumerable<IGradeTonnageResult> results)
        {
            _results = results;
        }
    }
}
