/*
 * Combines several source slices into one. Counts, sums, volumes and tonnes are totalled, and the
 * centroid is the plain average of the source centroids. The extents grow to cover each source
 * box, and the mean combines the source means weighted by their counts. Add is the only way data
 * gets in, and each call feeds every accumulator from the same source slice.
 */
using Dranoro.Supervisor.Core.Data;
using Dranoro.Supervisor.Core.Math.Legacy;
using Dranoro.Supervisor.Core.Math.Utils;

namespace Dranoro.Supervisor.Core.Math.TrendPlot
{
    public class ReslicedReportSlice : Slice
    {
        #region accessors

        public double Centroid
        {
            get
            {
                // The source centroids are averaged, each counted once. Example: centroids 5, 15
                // and 25 give 15.
                return _centroidAccumulator.Mean;
            }
        }

        public BoundingBox Extents
        {
            get
            {
                return _extents;
            }
        }

        public int Count
        {
            get
            {
                // Counts are accumulated as doubles and cast back to int here.
                return ( int )_countAccumulator.Sum;
            }
        }

        public double Sum
        {
            get
            {
                return _sumAccumulator.Sum;
            }
        }

        public double Mean
        {
            get
            {
                return _weightedAccumulator.Mean;
            }
        }

        public double Volume
        {
            get
            {
                return _volumeAccumulator.Sum;
            }
        }

        public double Tonnes
        {
            get
            {
                return _tonnesAccumulator.Sum;
            }
        }

        #endregion

        public void Add( Slice slice )
        {
            _extents.ExpandBy( slice.Extents );
            _centroidAccumulator.Accumulate( new Datum( slice.Centroid ) );
            _countAccumulator.Accumulate( new Datum( slice.Count ) );
            _sumAccumulator.Accumulate( new Datum( slice.Sum ) );
            _volumeAccumulator.Accumulate( new Datum( slice.Volume ) );
            _tonnesAccumulator.Accumulate( new Datum( slice.Tonnes ) );
            // Each source Mean carries its Count as weight, so a slice with more samples pulls the
            // combined mean further than one with fewer.
            _weightedAccumulator.Accumulate( new Datum( slice.Mean, slice.Count ) );
        }

        BoundingBox _extents = new BoundingBox();
        DatumSumAccumulator _centroidAccumulator = DatumSumAccumulator.CreateUnweighted();
        DatumSumAccumulator _countAccumulator = DatumSumAccumulator.CreateUnweighted();
        DatumSumAccumulator _sumAccumulator = DatumSumAccumulator.CreateUnweighted();
        DatumSumAccumulator _volumeAccumulator = DatumSumAccumulator.CreateUnweighted();
        DatumSumAccumulator _tonnesAccumulator = DatumSumAccumulator.CreateUnweighted();
        DatumSumAccumulator _weightedAccumulator = DatumSumAccumulator.CreateWeighted();
    }
}
