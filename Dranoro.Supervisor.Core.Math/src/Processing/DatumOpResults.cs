/*
 * Stores computed values in two maps, one per datum type, and serves lookups and enumeration over
 * both, with unweighted results first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Dranoro.Supervisor.Core.Data;

namespace Dranoro.Supervisor.Core.Math.Processing
{
    internal class DatumOpResults : IDatumOpResults
    {
        private Dictionary<DatumOpType, double> _unweightedResultsMap = new Dictionary<DatumOpType, double>();
        private Dictionary<DatumOpType, double> _weightedResultsMap = new Dictionary<DatumOpType, double>();

        public void Add(DatumOpType opType, DatumType type, double value)
        {
            // Dictionary.Add throws ArgumentException if the same op type is stored twice for one
            // datum type.
            GetMap(type).Add(opType, value);
        }

        public bool Has(DatumOpType opType, DatumType type)
        {
            return GetMap(type).ContainsKey(opType);
        }

        public double Get(DatumOpType opType, DatumType type)
        {
            double result;
            // A missing entry is an error here, not a default value; use Has first to test for it.
            if (!GetMap(type).TryGetValue(opType, out result))
            {
                throw new DatumOpNotFoundException(
                    String.Format("Requested operation ({0}) missing from results", opType));
            }
            return result;
        }

        public IEnumerator<DatumOpResult> GetEnumerator()
        {
            foreach (var kvp in _unweightedResultsMap)
            {
                yield return new DatumOpResult(kvp.Key, DatumType.Unweighted, kvp.Value);
            }
            foreach (var kvp in _weightedResultsMap)
            {
                yield return new DatumOpResult(kvp.Key, DatumType.Weighted, kvp.Value);
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private Dictionary<DatumOpType, double> GetMap(DatumType type)
        {
            // Any type other than Unweighted is filed under the weighted map.
            return (type != DatumType.Unweighted) ? _weightedResultsMap : _unweightedResultsMap;
        }
    }
}
