/*
 * A plain settable record for a slice whose values come from outside. The properties are
 * independent of one another, so nothing keeps Mean equal to Sum over Count.
 */
using Dranoro.Supervisor.Core.Math.Utils;

namespace Dranoro.Supervisor.Core.Math.TrendPlot
{
    public class PreCalculatedSlice : Slice
    {
        public double Centroid
        {
            get;
            set;
        }

        public BoundingBox Extents
        {
            get;
            set;
        }

        public int Count
        {
            get;
            set;
        }

        public double Sum
        {
            get;
            set;
        }

        public double Mean
        {
            get;
            set;
        }

        public double Volume
        {
            get;
            set;
        }

        public double Tonnes
        {
            get;
            set;
        }
    }

}
