/*
 * Accumulates datums one at a time into the rolling op collections and builds a fresh results
 * snapshot on each read. Ops that cannot roll are refused at Add. There is no reset, so values
 * cover every datum accumulated since construction.
 */
using Dranoro.Supervisor.Core.Data;

namespace Dranoro.Supervisor.Core.Math.Processing
{
    internal class RollingDatumOpProcessor : IRollingDatumOpProcessor
    {
        private DatumOpResults _results = new DatumOpResults();
        private DatumOpCollectionBuilder _builder = new DatumOpCollectionBuilder();

        public void Add(DatumOpType opType, DatumType type)
        {
            // The op is checked before its dependencies are expanded. Dependencies are not checked
            // here, and any that land in a non-rolling collection are never fed data by this
            // class.
            IDatumOp op = DatumOpFactory.Create(opType, type);
            if (!op.SupportsRollingCalc)
            {
                throw new DatumOpProcessingException(string.Format(
                    "Operation ({0}) does not support rolling calculation", opType));
            }
            _builder.Add(op);
        }

        public IDatumOpResults Results 
        { 
            get 
            {
                // A new object is built on every read, holding every configured rolling op whether
                // or not any datum has reached it.
                DatumOpResults results = new DatumOpResults();
                PopulateResults(UnweightedOps, results);
                PopulateResults(WeightedOps, results);
                return results;
            }
        }

        public void Accumulate(Datum d)
        {
            ValidateDatum(d);
            UnweightedOps.Process(d);
            // Unweighted datums reach only the unweighted ops.
            if (!d.IsWeighted) { return; }
            WeightedOps.Process(d);
        }

        private DatumOpCollection WeightedOps { get { return _builder.GetOpCollection(DatumType.Weighted, true); } }

        private DatumOpCollection UnweightedOps { get { return _builder.GetOpCollection(DatumType.Unweighted, true); } }

        private void ValidateDatum(Datum d)
        {
            if (d == null) 
            { 
                throw new DatumOpProcessingException("Datum is null");
            }
        }

        private void PopulateResults(DatumOpCollection ops, DatumOpResults results)
        {
            foreach (var result in ops)
            {
                results.Add(result.OpType, result.Type, result.Value);
            }
        }
    }
}
