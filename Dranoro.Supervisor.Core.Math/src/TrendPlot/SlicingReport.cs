/*
 * The read-only result of a slicing run: the orientation, the slice width and the overall extents,
 * plus the slices in order. Start and End come from the extents for X, Y and Z, but from the first
 * and last slice centroids for STRIKE and CROSS_STRIKE. Builders create a new instance for each
 * read of their Report.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Dranoro.Supervisor.Core.Math.Utils;

namespace Dranoro.Supervisor.Core.Math.TrendPlot
{
    public class SlicingReport
    {
        public ReportOrientation Orientation
        {
            get
            {
                return _orientation;
            }
        }

        public double Width
        {
            get
            {
                return _width;
            }
        }

        public BoundingBox Extents
        {
            get
            {
                return _extents;
            }
        }

        public double Start
        {
            get
            {
                switch( _orientation )
                {
                    case ReportOrientation.X:
                        return _extents.MinX;
                    case ReportOrientation.Y:
                        return _extents.MinY;
                    case ReportOrientation.Z:
                        return _extents.MinZ;
                    case ReportOrientation.STRIKE:
                    case ReportOrientation.CROSS_STRIKE:
                        // For these orientations Start is a centroid, not an edge. Example: slices
                        // centred at 5, 15 and 25 give Start 5 and End 25, and an empty report
                        // gives 0.
                        return ( _slices.Count > 0 )
                                   ? _slices[0].Centroid
                                   : 0.0;
                    default:
                        return 0.0;
                }
            }
        }

        public double End
        {
            get
            {
                switch( _orientation )
                {
                    case ReportOrientation.X:
                        return _extents.MaxX;
                    case ReportOrientation.Y:
                        return _extents.MaxY;
                    case ReportOrientation.Z:
                        return _extents.MaxZ;
                    case ReportOrientation.STRIKE:
                    case ReportOrientation.CROSS_STRIKE:
                        return ( _slices.Count > 0 )
                                   ? _slices[_slices.Count - 1].Centroid
                                   : 0.0;
                    default:
                        return 0.0;
                }
            }
        }

        public int Count
        {
            get
            {
                // This is LINQ Count() on the wrapped collection, which gives the same value as
                // Slices.Count.
                return _slices.Count();
            }
        }

        public ReadOnlyCollection<Slice> Slices
        {
            get
            {
                // The collection cannot be changed through this wrapper, but the slice objects in
                // it are shared with whatever built them.
                return _slices;
            }
        }

        public SlicingReport( ReportOrientation orientation, double width, BoundingBox extents, ReadOnlyCollection<Slice> slices )
        {
            _orientation = orientation;
            _width = width;
            _extents = extents;
            // The extents and slices are stored as given, not copied.
            _slices = slices;
        }

        private readonly ReportOrientation _orientation;
        private readonly double _width;
        private readonly BoundingBox _extents;
        private readonly ReadOnlyCollection<Slice> _slices;
    }
}
