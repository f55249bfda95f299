/*
 * Collects the block, search, trimming and back-transformation settings for one cross-validation
 * run.
 */
using Dranoro.Supervisor.Core.Math.Variography.Kna;

namespace Dranoro.Supervisor.Core.Math.Variography.CrossValidation
{
    public class CrossValParameters
    {
        /// <summary>
        /// Summary statistics need strictly more estimated points than this value, so 11 with the
        /// default.
        /// </summary>
        private const int _defaultMinimumEstimatedPointsForSummaryStats = 10;

        public KnaBlockParams BlockParams { get; set; }
        public CrossValSearchParameters SearchParams { get; set; }
        /// <summary>
        /// Both limits are exclusive, so a value equal to either one is treated as trimmed.
        /// </summary>
        public double LowerTrimmingLimit { get; set; }
        public double UpperTrimmingLimit { get; set; }
        public int MinimumEstimatedPointsForSummaryStats { get; set; }
        public bool ApplyBackTransformation { get; set; }
        public Utils.BackTransformationTable BackTransformationTable { get; set; }

        public CrossValParameters()
        {
            MinimumEstimatedPointsForSummaryStats = _defaultMinimumEstimatedPointsForSummaryStats;
        }
    }
}
