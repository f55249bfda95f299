/*
 * Merges neighbouring slices of an existing report into wider ones. The requested width is rounded
 * to a multiple of the source width. The source slices are then taken in order in groups of that
 * many, and each group feeds one ReslicedReportSlice. The new report keeps the source orientation
 * and extents.
 */
using System.Collections.Generic;

namespace Dranoro.Supervisor.Core.Math.TrendPlot
{
    public class ReslicedReportBuilder
    {
        public SlicingReport Report
        {
            get
            {
                return new SlicingReport( _report.Orientation, _resliceWidth, _report.Extents, _slices.ConvertAll( s => ( Slice ) s ).AsReadOnly() );
            }

        }
        public ReslicedReportBuilder( SlicingReport report, double resliceWidth )
        {
            _report = report;
            _resliceWidth = ValidateResliceWidth( resliceWidth );
            _slices = new List<ReslicedReportSlice>();
            BuildSliceSet();
        }

        double ValidateResliceWidth( double resliceWidth )
        {
            // Example with source width 5: 15 is kept, 12 gives 2.4 + 0.5, truncated to 2, so 10,
            // and 13 gives 3, so 15.
            return ( resliceWidth % _report.Width == 0.0 )
                       ? resliceWidth
                       : ( int ) ( ( resliceWidth / _report.Width ) + 0.5 ) * _report.Width;
        }

        void BuildSliceSet()
        {
            var slicesPerReslice = ( int ) ( _resliceWidth / _report.Width );

            var slicesRemainingInReslice = slicesPerReslice;
            ReslicedReportSlice reslice = null;
            foreach( var s in _report.Slices )
            {
                // The counter starts full so that the first slice opens a group. Example: 3 per
                // group and 7 source slices give groups of 3, 3 and 1, so the last group may be
                // partial.
                if( slicesRemainingInReslice == slicesPerReslice )
                {
                    slicesRemainingInReslice = 0;
                    reslice = new ReslicedReportSlice();
                    _slices.Add( reslice );
                }

                reslice.Add( s );
                slicesRemainingInReslice++;
            }
        }

        readonly SlicingReport _report;
        readonly double _resliceWidth;
        readonly List<ReslicedReportSlice> _slices;
    }
}
