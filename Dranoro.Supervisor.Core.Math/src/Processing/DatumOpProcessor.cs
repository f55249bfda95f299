/*
 * Runs a one-shot batch. Each Process call resets all ops, streams the data through the rolling
 * collections and stores their results. It then streams the data again through the non-rolling
 * collections, which can read the stored rolling results. The sequence is therefore enumerated at
 * least twice and must give the same items each time.
 */
using System.Collections.Generic;
using System.Linq;
using Dranoro.Supervisor.Core.Data;

namespace Dranoro.Supervisor.Core.Math.Processing
{
    internal class DatumOpProcessor : IDatumOpProcessor
    {
        private DatumOpResults _results = new DatumOpResults();
        private DatumOpCollectionBuilder _builder = new DatumOpCollectionBuilder();

        public void Add(DatumOpType op, DatumType type)
        {
            _builder.Add(op, type);
        }

        public IDatumOpResults Results { get { return _results; } }

        public void Process(IEnumerable<Datum> data)
        {
            Reset();
            DoProcessData(data, true);
            DoProcessData(data, false);
        }

        /// <summary>
        /// A fresh results object replaces the old one, so a Results reference taken before a
        /// Process call keeps the earlier values.
        /// </summary>
        private void Reset()
        {
            _results = new DatumOpResults();
            _builder.ResetOps();
        }

        private bool IsDataWeighted(IEnumerable<Datum> data)
        {
            // Only the first item decides: an empty sequence or a null first item counts as
            // unweighted.
            return data.Any() && data.First() != null && data.First().Type == DatumType.Weighted;
        }

        private DatumOpCollection GetOpCollection(DatumType type, bool supportsRollingCalc)
        {
            return _builder.GetOpCollection(type, supportsRollingCalc);
        }

        private DatumOpCollection ConfigureForProcessing(DatumOpCollection ops)
        {
            // This must be redone on each pass because Reset swaps in a new results object.
            ops.SetSharedResults(_results);
            return ops;
        }

        private void ValidateDatum(Datum d)
        {
            if (d == null)
            {
                throw new DatumOpProcessingException("Datum is null");
            }
        }

        private void DoProcessData(IEnumerable<Datum> data, bool processRollingOps)
        {
            DatumOpCollection ops = ConfigureForProcessing(GetOpCollection(DatumType.Unweighted, processRollingOps));
            DatumOpCollection weightedOps = ConfigureForProcessing(GetOpCollection(DatumType.Weighted, processRollingOps));

            bool isWeighted = IsDataWeighted(data);
            foreach (var d in data)
            {
                ValidateDatum(d);
                ops.Process(d);
                // Weighted ops see data only when the first datum is weighted. In that case a
                // later unweighted datum makes the weighted collection throw
                // DatumTypeNotSupportedException.
                if (isWeighted) { weightedOps.Process(d); }
            }

            AccumulateResults(ops);
            AccumulateResults(weightedOps);
        }

        private void AccumulateResults(DatumOpCollection ops)
        {
            foreach (var result in ops)
            {
                _results.Add(result.OpType, result.Type, result.Value);
            }
        }
    }
}
