/*
 * Collects slices whose figures were worked out elsewhere and wraps them in a report, using the
 * orientation, width and extents set through its properties. CalcSliceExtents helps callers build
 * such slices. It turns a centroid into a box that equals Extents except along the report axis,
 * where the box spans one width centred on the centroid. Nothing here checks that the added slices
 * match these settings.
 */
using System.Collections.Generic;
using Dranoro.Supervisor.Core.Math.Utils;

namespace Dranoro.Supervisor.Core.Math.TrendPlot
{
    public class PreCalculatedReportBuilder
    {
        public ReportOrientation Orientation { get; set; }
        public double Width { get; set; }
        public BoundingBox Extents { get; set; }

        public SlicingReport Report
        {
            get
            {
                // Each read builds a new report over a new list, so slices added afterwards do not
                // appear in a report taken earlier.
                return new SlicingReport( Orientation, Width, Extents, _slices.ConvertAll<Slice>( s => s ).AsReadOnly() );
            }

        }
        #region Constructors

        public PreCalculatedReportBuilder()
        {
            _slices = new List<PreCalculatedSlice>();
        }
        #endregion


        public void Add( PreCalculatedSlice slice )
        {
            _slices.Add( slice );
        }

        /// <summary>
        /// Example with Extents X 0..100, width 10 and X orientation: centroid 5 gives X 0..10,
        /// while centroid 2 gives -3..7, which starts below 0, so a default box is returned.
        /// Extents must be set before this call.
        /// </summary>
        public BoundingBox CalcSliceExtents( double centroid )
        {
            var centroidStart = centroid - ( Width / 2.0 );
            var centroidEnd = centroid + ( Width / 2.0 );

            if( !ValidateSliceStartAndEnd( centroidStart, centroidEnd ) )
            {
                return new BoundingBox();
            }

            // The box is copied first so that the builder's own Extents stays unchanged.
            var extentsClone = new BoundingBox( Extents );
            SetStartAndEndOnExtents( centroidStart, centroidEnd, extentsClone );

            return extentsClone;
        }

        bool ValidateSliceStartAndEnd( double start, double end )
        {
            switch( Orientation )
            {
                case ReportOrientation.X:
                    return start >= Extents.MinX && end <= Extents.MaxX;
                case ReportOrientation.Y:
                    return start >= Extents.MinY && end <= Extents.MaxY;
                case ReportOrientation.Z:
                    return start >= Extents.MinZ && end <= Extents.MaxZ;
                // STRIKE, CROSS_STRIKE and any other orientation fail validation, so
                // CalcSliceExtents returns a default box for them.
                default:
                    return false;
            }
        }

        void SetStartAndEndOnExtents( double start, double end, BoundingBox extents )
        {
            switch( Orientation )
            {
                case ReportOrientation.X:
                    extents.MinX = start;
                    extents.MaxX = end;
                    break;
                case ReportOrientation.Y:
                    extents.MinY = start;
                    extents.MaxY = end;
                    break;
                case ReportOrientation.Z:
                    extents.MinZ = start;
                    extents.MaxZ = end;
                    break;
                default:
                    break;
            }
        }

        readonly List<PreCalculatedSlice> _slices;
    }
}
