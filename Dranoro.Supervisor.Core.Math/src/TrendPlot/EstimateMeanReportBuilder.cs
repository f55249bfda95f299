/*
 * Spreads a block-model estimate over every slice its box overlaps, splitting it by the volume
 * that falls inside each slice. Add turns a block centroid and size into a box, asks the base
 * class for all overlapping slices, and gives each one the block value together with the
 * overlapped volume and the density. A block lying across two slices therefore contributes to
 * both.
 */
using System;
using System.Linq;
using Dranoro.Supervisor.Core.Math.Utils;

namespace Dranoro.Supervisor.Core.Math.TrendPlot
{
    public class EstimateMeanReportBuilder : ReportBuilder<EstimateMeanSlice>
    {
        public EstimateMeanReportBuilder( ReportOrientation orientation, double width, BoundingBox extents ) :
            base( orientation, width, extents )
        {
        }

        /// <summary>
        /// Returns false when no slice overlaps the block, so a block wholly outside the report
        /// extents is dropped.
        /// </summary>
        public bool Add( Point3d centroid, Point3d size, double value, double density )
        {
            var block = MakeBlockBoundingBox( centroid, size );

            var applicableSlices = Find( block );
            if( !applicableSlices.Any() )
            {
                return false;
            }

            foreach( var slice in applicableSlices )
            {
                var volume = CalcIntersectedBlockVolume( block, slice );
                slice.Add( value, volume, density );
            }

            return true;
        }

        protected override EstimateMeanSlice CreateSlice( double centroid, BoundingBox extents )
        {
            return new EstimateMeanSlice( centroid, extents );
        }

        BoundingBox MakeBlockBoundingBox( Point3d centroid, Point3d size )
        {
            var xmin = centroid.X - ( size.X / 2.0 );
            var ymin = centroid.Y - ( size.Y / 2.0 );
            var zmin = centroid.Z - ( size.Z / 2.0 );

            var xmax = centroid.X + ( size.X / 2.0 );
            var ymax = centroid.Y + ( size.Y / 2.0 );
            var zmax = centroid.Z + ( size.Z / 2.0 );

            // The BoundingBox constructor takes its bounds as X, Y and Z min/max pairs, not all
            // mins then all maxes. Example: centroid (10,0,0) and size (4,2,2) give X 8..12, Y
            // -1..1 and Z -1..1.
            return new BoundingBox( xmin, xmax, ymin, ymax, zmin, zmax );
        }

        BoundingBox DiscoverPortionOfBlockWithinSlice( BoundingBox block, BoundingBox sliceExtents )
        {
            // The block is copied because IntersectWith changes the box it is called on, and the
            // same block is reused for each overlapping slice.
            var intersection = new BoundingBox( block );
            intersection.IntersectWith( sliceExtents );

            return intersection;
        }

        double CalcIntersectedBlockVolume( BoundingBox block, EstimateMeanSlice slice )
        {
            var portion = DiscoverPortionOfBlockWithinSlice( block, slice.Extents );

            // Example: a block spanning X 8..12, with Y and Z ranges of 2, against slices X 0..10
            // and 10..20 that cover its full Y and Z gives 2×2×2 = 8 for each slice.
            return portion.RangeX * portion.RangeY * portion.RangeZ;
        }
    }
}
