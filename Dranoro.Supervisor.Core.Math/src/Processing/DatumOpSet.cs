/*
 * Holds the op type and datum type pairs that a processor factory turns into ops, with preset
 * builders for common selections. The presets use the collection initializer, which calls Add for
 * each entry. Required ops are not listed because the builder pulls them in when each op is added;
 * CV, for instance, brings PopulationMean and StandardDeviation. No preset includes
 * IncrementalPopulationMean, and WeightsSum appears only with the weighted type.
 */
using System.Collections;
using System.Collections.Generic;
using Dranoro.Supervisor.Core.Data;

namespace Dranoro.Supervisor.Core.Math.Processing
{
    /// <summary>
    /// Plain pair of an op type and a datum type. It defines no equality of its own, so two
    /// definitions holding the same pair are different entries to a hash set.
    /// </summary>
    public class DatumOpDefinition
    {
        /// <summary>
        /// Setters are public, so a definition can change after it is added to a set. The set still
        /// finds it by reference, and the processor factory uses whatever values it holds when the
        /// factory runs.
        /// </summary>
        public DatumOpType OpType { get; set; }
        public DatumType Type { get; set; }

        public DatumOpDefinition(DatumOpType opType, DatumType type)
        {
            OpType = opType;
            Type = type;
        }
    }

    public class DatumOpSet : IEnumerable<DatumOpDefinition>
    {
        /// <summary>
        /// Keyed by reference, so repeated copies of the same pair are kept, counted and
        /// enumerated. When they reach a processor, the later op of a given type replaces the
        /// earlier one in its collection. Enumeration order follows the hash set and is not
        /// guaranteed to match insertion order.
        /// </summary>
        private HashSet<DatumOpDefinition> _ops = new HashSet<DatumOpDefinition>();

        /// <summary>
        /// Contains 31 definitions: the 15 unweighted ops of CreateWithAllUnweightedOps plus the 16
        /// weighted ops of CreateWithAllWeightedOps, with WeightsSum only on the weighted side.
        /// </summary>
        public static DatumOpSet CreateWithAllOps()
        {
            return new DatumOpSet()
            {
                new DatumOpDefinition(DatumOpType.Count, DatumType.Unweighted),
                new DatumOpDefinition(DatumOpType.LogCount, DatumType.Unweighted),
                new DatumOpDefinition(DatumOpType.Sum, DatumType.Unweighted),
                new DatumOpDefinition(DatumOpType.PopulationMean, DatumType.Unweighted),
                new DatumOpDefinition(DatumOpType.SampleVariance, DatumType.Unweighted),
                new DatumOpDefinition(DatumOpType.StandardDeviation, DatumType.Unweighted),
                new DatumOpDefinition(DatumOpType.CV, DatumType.Unweighted),
                new DatumOpDefinition(DatumOpType.LogMean, DatumType.Unweighted),
                new DatumOpDefinition(DatumOpType.LogVariance, DatumType.Unweighted),
                new DatumOpDefinition(DatumOpType.LogEstimateMean, DatumType.Unweighted),
                new DatumOpDefinition(DatumOpType.GeometricMean, DatumType.Unweighted),
                new DatumOpDefinition(DatumOpType.Skewness, DatumType.Unweighted),
                new DatumOpDefinition(DatumOpType.Kurtosis, DatumType.Unweighted),
                new DatumOpDefinition(DatumOpType.Min, DatumType.Unweighted),
                new DatumOpDefinition(DatumOpType.Max, DatumType.Unweighted),

                new DatumOpDefinition(DatumOpType.Count, DatumType.Weighted),
                new DatumOpDefinition(DatumOpType.LogCount, DatumType.Weighted),
                new DatumOpDefinition(DatumOpType.Sum, DatumType.Weighted),
                new DatumOpDefinition(DatumOpType.PopulationMean, DatumType.Weighted),
                new DatumOpDefinition(DatumOpType.SampleVariance, DatumType.Weighted),
                new DatumOpDefinition(DatumOpType.StandardDeviation, DatumType.Weighted),
                new DatumOpDefinition(DatumOpType.CV, DatumType.Weighted),
                new DatumOpDefinition(DatumOpType.LogMean, DatumType.Weighted),
                new DatumOpDefinition(DatumOpType.LogVariance, DatumType.Weighted),
                new DatumOpDefinition(DatumOpType.LogEstimateMean, DatumType.Weighted),
                new DatumOpDefinition(DatumOpType.GeometricMean, DatumType.Weighted),
                new DatumOpDefinition(DatumOpType.Skewness, DatumType.Weighted),
                new DatumOpDefinition(DatumOpType.Kurtosis, DatumType.Weighted),
                new DatumOpDefinition(DatumOpType.Min, DatumType.Weighted),
                new DatumOpDefinition(DatumOpType.Max, DatumType.Weighted),
                new DatumOpDefinition(DatumOpType.WeightsSum, DatumType.Weighted),
            };
        }

        /// <summary>
        /// Contains 15 definitions, all with the unweighted datum type. The batch processor feeds
        /// every datum to the unweighted ops, so these receive data whether or not it is weighted.
        /// </summary>
        public static DatumOpSet CreateWithAllUnweightedOps()
        {
            return new DatumOpSet()
            {
                new DatumOpDefinition(DatumOpType.Count, DatumType.Unweighted),
                new DatumOpDefinition(DatumOpType.LogCount, DatumType.Unweighted),
                new DatumOpDefinition(DatumOpType.Sum, DatumType.Unweighted),
                new DatumOpDefinition(DatumOpType.PopulationMean, DatumType.Unweighted),
                new DatumOpDefinition(DatumOpType.SampleVariance, DatumType.Unweighted),
                new DatumOpDefinition(DatumOpType.StandardDeviation, DatumType.Unweighted),
                new DatumOpDefinition(DatumOpType.CV, DatumType.Unweighted),
                new DatumOpDefinition(DatumOpType.LogMean, DatumType.Unweighted),
                new DatumOpDefinition(DatumOpType.LogVariance, DatumType.Unweighted),
                new DatumOpDefinition(DatumOpType.LogEstimateMean, DatumType.Unweighted),
                new DatumOpDefinition(DatumOpType.GeometricMean, DatumType.Unweighted),
                new DatumOpDefinition(DatumOpType.Skewness, DatumType.Unweighted),
                new DatumOpDefinition(DatumOpType.Kurtosis, DatumType.Unweighted),
                new DatumOpDefinition(DatumOpType.Min, DatumType.Unweighted),
                new DatumOpDefinition(DatumOpType.Max, DatumType.Unweighted),
            };
        }

        /// <summary>
        /// Contains 16 definitions: the same 15 op types as the unweighted preset, all with the
        /// weighted type, plus WeightsSum. In the batch processor these ops receive data only when
        /// the first datum is weighted.
        /// </summary>
        public static DatumOpSet CreateWithAllWeightedOps()
        {
            return new DatumOpSet()
            {
                new DatumOpDefinition(DatumOpType.Count, DatumType.Weighted),
                new DatumOpDefinition(DatumOpType.LogCount, DatumType.Weighted),
                new DatumOpDefinition(DatumOpType.Sum, DatumType.Weighted),
                new DatumOpDefinition(DatumOpType.PopulationMean, DatumType.Weighted),
                new DatumOpDefinition(DatumOpType.SampleVariance, DatumType.Weighted),
                new DatumOpDefinition(DatumOpType.StandardDeviation, DatumType.Weighted),
                new DatumOpDefinition(DatumOpType.CV, DatumType.Weighted),
                new DatumOpDefinition(DatumOpType.LogMean, DatumType.Weighted),
                new DatumOpDefinition(DatumOpType.LogVariance, DatumType.Weighted),
                new DatumOpDefinition(DatumOpType.LogEstimateMean, DatumType.Weighted),
                new DatumOpDefinition(DatumOpType.GeometricMean, DatumType.Weighted),
                new DatumOpDefinition(DatumOpType.Skewness, DatumType.Weighted),
                new DatumOpDefinition(DatumOpType.Kurtosis, DatumType.Weighted),
                new DatumOpDefinition(DatumOpType.Min, DatumType.Weighted),
                new DatumOpDefinition(DatumOpType.Max, DatumType.Weighted),
                new DatumOpDefinition(DatumOpType.WeightsSum, DatumType.Weighted)
            };
        }

        /// <summary>
        /// Contains 13 definitions: the unweighted preset minus Skewness and Kurtosis. It works
        /// with CreateRolling only if every listed op reports SupportsRollingCalc, since that
        /// factory throws on the first op that does not.
        /// </summary>
        public static DatumOpSet CreateWithAllUnweightedRollingOps()
        {
            return new DatumOpSet()
            {
                new DatumOpDefinition(DatumOpType.Count, DatumType.Unweighted),
                new DatumOpDefinition(DatumOpType.LogCount, DatumType.Unweighted),
                new DatumOpDefinition(DatumOpType.Sum, DatumType.Unweighted),
                new DatumOpDefinition(DatumOpType.PopulationMean, DatumType.Unweighted),
                new DatumOpDefinition(DatumOpType.SampleVariance, DatumType.Unweighted),
                new DatumOpDefinition(DatumOpType.StandardDeviation, DatumType.Unweighted),
                new DatumOpDefinition(DatumOpType.CV, DatumType.Unweighted),
                new DatumOpDefinition(DatumOpType.LogMean, DatumType.Unweighted),
                new DatumOpDefinition(DatumOpType.LogVariance, DatumType.Unweighted),
                new DatumOpDefinition(DatumOpType.LogEstimateMean, DatumType.Unweighted),
                new DatumOpDefinition(DatumOpType.GeometricMean, DatumType.Unweighted),
                new DatumOpDefinition(DatumOpType.Min, DatumType.Unweighted),
                new DatumOpDefinition(DatumOpType.Max, DatumType.Unweighted),
            };
        }

        /// <summary>
        /// Contains 14 definitions: the weighted preset minus Skewness and Kurtosis, keeping
        /// WeightsSum. In the rolling processor these ops are fed only datums whose IsWeighted is
        /// true.
        /// </summary>
        public static DatumOpSet CreateWithAllWeightedRollingOps()
        {
            return new DatumOpSet()
            {
                new DatumOpDefinition(DatumOpType.Count, DatumType.Weighted),
                new DatumOpDefinition(DatumOpType.LogCount, DatumType.Weighted),
                new DatumOpDefinition(DatumOpType.Sum, DatumType.Weighted),
                new DatumOpDefinition(DatumOpType.PopulationMean, DatumType.Weighted),
                new DatumOpDefinition(DatumOpType.SampleVariance, DatumType.Weighted),
                new DatumOpDefinition(DatumOpType.StandardDeviation, DatumType.Weighted),
                new DatumOpDefinition(DatumOpType.CV, DatumType.Weighted),
                new DatumOpDefinition(DatumOpType.LogMean, DatumType.Weighted),
                new DatumOpDefinition(DatumOpType.LogVariance, DatumType.Weighted),
                new DatumOpDefinition(DatumOpType.LogEstimateMean, DatumType.Weighted),
                new DatumOpDefinition(DatumOpType.GeometricMean, DatumType.Weighted),
                new DatumOpDefinition(DatumOpType.Min, DatumType.Weighted),
                new DatumOpDefinition(DatumOpType.Max, DatumType.Weighted),
                new DatumOpDefinition(DatumOpType.WeightsSum, DatumType.Weighted)
            };
        }


        /// <summary>
        /// Counts stored entries, including separate definitions that hold the same pair.
        /// </summary>
        public int Count { get { return _ops.Count; } }

        /// <summary>
        /// Returns this so calls can be chained; the collection initializers in the presets discard
        /// the return value. A null definition is accepted and stored.
        /// </summary>
        public DatumOpSet Add(DatumOpDefinition opDefn)
        {
            _ops.Add(opDefn);
            return this;
        }

        /// <summary>
        /// Iterates the hash set lazily. Adding to the set while this enumeration runs makes the
        /// hash set throw InvalidOperationException.
        /// </summary>
        public IEnumerator<DatumOpDefinition> GetEnumerator()
        {
            foreach(var defn in _ops)
            {
                yield return defn;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

    }
}
