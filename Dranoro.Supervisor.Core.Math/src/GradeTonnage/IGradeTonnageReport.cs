/*
 * Exposes a grade tonnage report's results and its grade count.
 */
using System.Collections.Generic;

namespace Dranoro.Supervisor.Core.Math.GradeTonnage
{
    public interface IGradeTonnageReport
    {
        IEnumerable<IGradeTonnageResult> Results { get; }
        int GradeCount { get; }
    }
}
