/*
 * An empty report with X orientation, zero width, a default box and an empty slice list.
 */
using System.Collections.Generic;
using Dranoro.Supervisor.Core.Math.Utils;

namespace Dranoro.Supervisor.Core.Math.TrendPlot
{
    public class NullSlicingReport : SlicingReport
    {
        public NullSlicingReport() :
            base( ReportOrientation.X, 0.0, new BoundingBox(), new List<Slice>().AsReadOnly() )
        {
        }
    }
}
