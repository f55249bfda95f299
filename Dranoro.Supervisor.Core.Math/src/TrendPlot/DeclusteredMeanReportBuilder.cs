/*
 * Routes weighted sample values to the slice whose range along the report axis contains the
 * sample's point, capping each value first when top-cutting is on. The base class builds the
 * slices, and this class supplies only the slice type and the add step.
 */
using System;
using Dranoro.Supervisor.Core.Math.Utils;

namespace Dranoro.Supervisor.Core.Math.TrendPlot
{
    public class DeclusteredMeanReportBuilder : ReportBuilder<DeclusteredMeanSlice>
    {
        public DeclusteredMeanReportBuilder( ReportOrientation orientation, double width, BoundingBox extents ) :
            base( orientation, width, extents )
        {
        }

        public bool Add( Point3d point, double value, double weight )
        {
            // A point outside every slice gives null, and Add then returns false without storing
            // anything.
            var s = Find( point );
            if( s == null )
            {
                return false;
            }

            s.Add( DoTopCutIfRequired( value ), weight );

            return true;
        }

        protected override DeclusteredMeanSlice CreateSlice( double centroid, BoundingBox extents )
        {
            return new DeclusteredMeanSlice( centroid, extents );
        }
    }
}
