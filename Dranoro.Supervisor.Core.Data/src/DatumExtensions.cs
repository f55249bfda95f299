using System;
using System.Collections.Generic;
using System.Linq;

namespace Dranoro.Supervisor.Core.Data
{
    public static class DatumExtensions
    {
        public static bool IsWeighted(this IEnumerable<Datum> data)
        {
            // Only the first item decides the type for the whole sequence; an empty sequence
            // counts as unweighted.
            return data.Any() && data.First().IsWeighted;
        }

        /// <summary>
        /// Weighted data is standardised to weights sum to 1, whereas unweighted 
        /// data is standardised to weights that are all equal (their sum is 1)
        /// </summary>
        public static IEnumerable<Datum> StandardiseWeights(this IEnumerable<Datum> data)
        {
            return IsWeighted(data) ? StandardiseWeightedData(data) : StandardiseUnweightedData(data);
        }

        /// <summary>
        /// Unweighted data is standardised to weights that are all equal (their sum is 1)
        /// </summary>
        public static IEnumerable<Datum> StandardiseUnweightedData(this IEnumerable<Datum> data)
        {
            // The count is taken now, but the new data is built lazily on each enumeration. Four
            // items each get 0.25. An empty sequence yields nothing.
            double weight = 1.0 / data.Count();
            return data.Select(d => new Datum(d.Value, weight));
        }

        /// <summary>
        /// Weighted data is standardised to weights sum to 1
        /// </summary>
        public static IEnumerable<Datum> StandardiseWeightedData(this IEnumerable<Datum> data)
        {
            double weightsSum = data.Sum(d => d.Weight);
            // Weights are scaled in proportion: 2 and 6 sum to 8 and become 0.25 and 0.75.
            return data.Select(d => new Datum(d.Value, d.Weight / weightsSum));
        }
    }
}
