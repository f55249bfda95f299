/*
 * A settable slice record with no logic. Any values can be assigned, and nothing ties them
 * together.
 */
using Dranoro.Supervisor.Core.Math.Utils;

namespace Dranoro.Supervisor.Core.Math.TrendPlot
{
    public class RotationReportSlice : Slice
    {
        public double Centroid { get; set; }
        public BoundingBox Extents { get; set; }
        public int Count { get; set; }
        public double Sum { get; set; }
        public double Mean { get; set; }
        public double Volume { get; set; }
        public double Tonnes { get; set; }
    }
}
