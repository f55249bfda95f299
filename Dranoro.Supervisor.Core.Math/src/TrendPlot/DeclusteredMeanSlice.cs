/*
 * Holds one slice's running weighted total of sample values, with a centroid and extents fixed at
 * construction. Values arrive through Add from the declustered builder. Count, Sum and Mean read
 * straight from one weighted accumulator, while Volume and Tonnes stay 0 because samples carry no
 * volume.
 */
using Dranoro.Supervisor.Core.Data;
using Dranoro.Supervisor.Core.Math.Legacy;
using Dranoro.Supervisor.Core.Math.Utils;

namespace Dranoro.Supervisor.Core.Math.TrendPlot
{
    public class DeclusteredMeanSlice : Slice
    {
        public DeclusteredMeanSlice( double centroid, BoundingBox extents )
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

        public double Mean
        {
            get
            {
                return _accumulator.Mean;
            }
        }

        /// <summary>
        /// Always 0, so a resliced report built from these slices also totals zero volume.
        /// </summary>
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
        /// The weight is passed through unchanged, and any top-cut has already been applied by the
        /// builder before this call.
        /// </summary>
        public void Add( double value, double weight )
        {
            _accumulator.Accumulate( new Datum( value, weight ) );
        }

        #region variables

        readonly double _centroid = 0.0;
        readonly BoundingBox _extents = new BoundingBox();
        DatumSumAccumulator _accumulator = DatumSumAccumulator.CreateWeighted();

        #endregion
    }
}
