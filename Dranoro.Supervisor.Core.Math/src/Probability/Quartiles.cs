/*
 * Holds three percentile values as plain settable properties, with no calculation.
 */
namespace Dranoro.Supervisor.Core.Math.Probability
{
    public class Quartiles
    {
        public double LowerPercentile { get; set; }
        public double MiddlePercentile { get; set; }
        public double UpperPercentile { get; set; }
    }
}
