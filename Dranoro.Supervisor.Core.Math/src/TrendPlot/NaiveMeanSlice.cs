/*
 * Holds one slice's plain, unweighted tally of sample values, with a centroid and extents fixed at
 * construction. Count, Sum and Mean come from one unweighted accumulator fed by Add. Volume and
 * Tonnes are always 0 because samples carry no volume.
 */
using Dranoro.Supervisor.Core.Data;
using Dranoro.Supervisor.Core.Math.Legacy;
using Dranoro.Supervisor.Core.Math.Utils;

namespace Dranoro.Supervisor.Core.Math.TrendPlot
{
    public class NaiveMeanSlice : Slice
    {
        public NaiveMeanSlice( double centroid, BoundingBox extents )
        {
            _centroid = centroid;
            _extents = extents;
        }

        #region accessors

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
                return _accumulator.Count;
            }
            private set
            {
            }
        }

        public double Sum
        {
            get
            {
                return _accumulator.Sum;
            }
        }

        /// <summary>
        /// No weight enters this mean, unlike the declustered slice, so every sample in the slice
        /// counts the same.
        /// </summary>
        public double Mean
        {
            get
            {
                return _accumulator.Mean;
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

        #endregion

        /// <summary>
        /// The top-cut, if any, has already been applied by the builder before this call.
        /// </summary>
        public void Add( double value )
        {
            _accumulator.Accumulate( new Datum( value ) );
        }

        #region variables

        readonly double _centroid = 0.0;
        readonly BoundingBox _extents = new BoundingBox();
        DatumSumAccumulator _accumulator = DatumSumAccumulator.CreateUnweighted();

        #endregion
    }
}
