/*
 * Accumulates block estimates for one slice: total volume, total tonnes and a tonnage-weighted
 * mean value. Each Add call feeds all three accumulators from the same value, volume and density,
 * so they always describe the same set of block portions. Count and Mean come from the weighted
 * accumulator.
 */
using Dranoro.Supervisor.Core.Data;
using Dranoro.Supervisor.Core.Math.Legacy;
using Dranoro.Supervisor.Core.Math.Utils;

namespace Dranoro.Supervisor.Core.Math.TrendPlot
{
    public class EstimateMeanSlice : Slice
    {
        public EstimateMeanSlice( double centroid, BoundingBox extents )
        {
            _centroid = centroid;
            _extents = extents;
        }

        public double Centroid
        {
            get
            {
                return _centroid;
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
                return _weightedAccumulator.Count;
            }
            private set
            {
            }
        }

        public double Sum
        {
            get
            {
                return _weightedAccumulator.Sum;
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

        /// <summary>
        /// Tonnes is volume times density and is also the weight given to the value. Example: value
        /// 2, volume 8 and density 2.5 add 8 to Volume, 20 to Tonnes, and 2 with weight 20 to the
        /// mean.
        /// </summary>
        public void Add( double value, double volume, double density )
        {
            _volumeAccumulator.Accumulate( new Datum( volume ) );
            _tonnesAccumulator.Accumulate( new Datum( volume * density ) );
            _weightedAccumulator.Accumulate( new Datum( value, volume * density ) );
        }

        readonly double _centroid = 0.0;
        readonly BoundingBox _extents = new BoundingBox();
        /// <summary>
        /// These two unweighted accumulators are read only for their Sum.
        /// </summary>
        DatumSumAccumulator _volumeAccumulator = DatumSumAccumulator.CreateUnweighted();
        DatumSumAccumulator _tonnesAccumulator = DatumSumAccumulator.CreateUnweighted();
        DatumSumAccumulator _weightedAccumulator = DatumSumAccumulator.CreateWeighted();
    }
}
