/*
 * Routes raw sample values, each counted equally, to the slice whose range along the report axis
 * contains the sample's point, capping each value first when top-cutting is on. A point outside
 * every slice makes Add return false.
 */
using Dranoro.Supervisor.Core.Math.Utils;

namespace Dranoro.Supervisor.Core.Math.TrendPlot
{
    public class NaiveMeanReportBuilder : ReportBuilder<NaiveMeanSlice>
    {
        public NaiveMeanReportBuilder( ReportOrientation orientation, double width, BoundingBox extents ) :
            base( orientation, width, extents )
        {
        }

        public bool Add( Point3d point, double value )
        {
            var s = Find( point );
            if( s == null )
            {
                return false;
            }

            s.Add( DoTopCutIfRequired( value ) );

            return true;
        }

        protected override NaiveMeanSlice CreateSlice( double centroid, BoundingBox extents )
        {
            return new NaiveMeanSlice( centroid, extents );
        }
    }
}
