/*
 * Stands in for a slice with no data: every property returns zero or an empty box, and there is no
 * way to add values.
 */
using Dranoro.Supervisor.Core.Math.Utils;

namespace Dranoro.Supervisor.Core.Math.TrendPlot
{
    public class NullSlice : Slice
    {
        public double Centroid
        {
            get
            {
                return 0.0;
            }
        }

        public BoundingBox Extents
        {
            get
            {
                // A new box is returned on every read, so a caller that changes it cannot affect
                // later reads.
                return new BoundingBox();
            }
        }

        public int Count
        {
            get
            {
                return 0;
            }
        }

        public double Sum
        {
            get
            {
                return 0.0;
            }
        }

        public double Mean
        {
            get
            {
                return 0.0;
            }
        }

        public double Volume
        {
            get
            {
                return 0.0;
            }
        }

        public double Tonnes
        {
            get
            {
                return 0.0;
            }
        }
    }
}
