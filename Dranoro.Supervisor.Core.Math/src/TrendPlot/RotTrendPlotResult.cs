/*
 * A flat record joining the per-slice sample figures (slice number, count, naive and declustered
 * means with their top-cuts, and Y intercept and end) with three sets of estimate figures. It has
 * no logic, and every property starts at its default.
 */
namespace Dranoro.Supervisor.Core.Math.TrendPlot
{
    public class RotTrendPlotResult
    {
        public RotTrendPlotResult()
        {
        }

        public int SliceNumber { get; set; }
        public int SamplesCount { get; set; }
        public double NaiveMean { get; set; }
        public double NaiveTopCut { get; set; }
        public double DeclusteredMean { get; set; }
        public double DeclusteredTopCut { get; set; }
        public double Mean1 { get; set; }
        public double SubBlockCount1 { get; set; }
        public double Volume1 { get; set; }
        public double Tonnes1 { get; set; }
        public double Mean2 { get; set; }
        public double SubBlockCount2 { get; set; }
        public double Volume2 { get; set; }
        public double Tonnes2 { get; set; }
        public double Mean3 { get; set; }
        public double SubBlockCount3 { get; set; }
        public double Volume3 { get; set; }
        public double Tonnes3 { get; set; }
        public double YIntercept { get; set; }
        public double YEnd { get; set; }
    }
}
