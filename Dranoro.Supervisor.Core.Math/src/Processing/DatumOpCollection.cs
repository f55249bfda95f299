/*
 * Groups operations that share one datum type and one rolling-calculation flag, feeds every datum
 * to each of them, and answers result lookups. Each added op is pointed back at the collection, so
 * when an op needs another op's value it asks here: ops in this collection answer first, then a
 * shared results object supplied by the processor. Enumeration yields only this collection's own
 * ops, and each result is computed at the moment it is enumerated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Dranoro.Supervisor.Core.Data;

namespace Dranoro.Supervisor.Core.Math.Processing
{
    /// <summary>
    /// Collects a set of homogeneous operations i.e. they all operate over the same datum type with the same
    /// capability to support rolling calculations
    /// </summary>
    internal class DatumOpCollection : IDatumOpResults
    {
        /// <summary>
        /// Both the type and the rolling flag are taken from the first op added; these defaults
        /// only matter while the collection is empty.
        /// </summary>
        private DatumType _type = DatumType.Unweighted;
        private bool _supportsRollingCalc = true;
        /// <summary>
        /// Fallback for lookups of ops held elsewhere; it stays empty until SetSharedResults is
        /// called.
        /// </summary>
        private IDatumOpResults _sharedResults = new DatumOpResults();
        /// <summary>
        /// Keyed by op type, so adding a second op of the same type replaces the first.
        /// </summary>
        private Dictionary<DatumOpType, IDatumOp> _opMap = new Dictionary<DatumOpType, IDatumOp>();

        public void Add(IDatumOp op)
        {
            CheckOrSetDatumTypeMatchesGroup(op.Type);
            CheckOrSetSupportsRollingCalc(op.SupportsRollingCalc);

            _supportsRollingCalc = _supportsRollingCalc && op.SupportsRollingCalc;
            // Routes the op's dependency lookups through Has and Get below, e.g. a CV op reading
            // PopulationMean.
            op.CurrentResults = this;
            _opMap[op.OpType] = op;
        }

        public void SetSharedResults(IDatumOpResults results)
        {
            _sharedResults = results;
        }

        public void ResetOps()
        {
            foreach (var kvp in _opMap)
            {
                kvp.Value.Reset();
            }
        }

        public void Process(Datum d)
        {
            CheckCanProcessDatumType(d.Type);
            foreach (var kvp in _opMap)
            {
                kvp.Value.Process(d);
            }
        }

        public DatumType Type { get { return _type; } }

        public bool SupportsRollingCalc { get { return _supportsRollingCalc; } }

        public bool Has(DatumOpType opType, DatumType type)
        {
            if (type != _type) { return false; }
            return _opMap.ContainsKey(opType) || _sharedResults.Has(opType, type);
        }

        public double Get(DatumOpType opType, DatumType type)
        {
            if (type != _type)
            {
                throw new DatumOpNotFoundException(String.Format("Requested operation type ({0}) mismatch", type));
            }

            IDatumOp op;
            // An op held here wins over the shared results. A type missing from both gets whatever
            // the shared object does, which for DatumOpResults is a DatumOpNotFoundException.
            return (!_opMap.TryGetValue(opType, out op)) ?
                _sharedResults.Get(opType, type) : op.Result;
        }

        public IEnumerator<DatumOpResult> GetEnumerator()
        {
            foreach (var kvp in _opMap)
            {
                yield return new DatumOpResult(kvp.Key, _type, kvp.Value.Result);
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private void CheckOrSetDatumTypeMatchesGroup(DatumType type)
        {
            if (_opMap.Any() && type != _type)
            {
                throw new DatumTypeNotSupportedException(String.Format(
                    "DatumOpGroup DatumType error: expected {0} but op type was {1}", _type, type));
            }

            _type = type;
        }

        private void CheckOrSetSupportsRollingCalc(bool opSupportsRollingCalc)
        {
            if (_opMap.Any() && _supportsRollingCalc != opSupportsRollingCalc)
            {
                throw new DatumOpProcessingException(
                    "DatumOpGroup error: cannot add operations with differing support for rolling calculation");
            }

            _supportsRollingCalc = opSupportsRollingCalc;
        }

        private void CheckCanProcessDatumType(DatumType type)
        {
            // Only an unweighted datum is refused, and only by a weighted collection; a weighted
            // datum passes either kind.
            if (type == DatumType.Unweighted && type != _type)
            {
                throw new DatumTypeNotSupportedException(String.Format(
                    "DatumOpGroup DatumType error: expected {0} but op type was {1}", _type, type));
            }
        }
    }
}
