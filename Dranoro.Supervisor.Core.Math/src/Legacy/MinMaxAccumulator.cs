/*
 * Tracks the count, minimum and maximum of plain double values through a rolling datum processor,
 * with every op defined and read as unweighted.
 */
using System;
using System.Linq;
using Dranoro.Supervisor.Core.Math.Processing;
using Dranoro.Supervisor.Core.Data;

namespace Dranoro.Supervisor.Core.Math.Legacy
{
    public class MinMaxAccumulator
    {
        IRollingDatumOpProcessor _proc;

        public double Min
        {
            get
            {
                return _proc.Results.Get(DatumOpType.Min, DatumType.Unweighted);
            }
        }

        public double Max
        {
            get
            {
                return _proc.Results.Get(DatumOpType.Max, DatumType.Unweighted);
            }
        }

        /// <summary>
        /// The count comes back as a double and is truncated to an int by the cast.
        /// </summary>
        public int Count { get { return (int)_proc.Results.Get(DatumOpType.Count, DatumType.Unweighted); } }

        public MinMaxAccumulator()
        {
            DatumOpSet ops = new DatumOpSet()
            {
                new DatumOpDefinition(DatumOpType.Count, DatumType.Unweighted),
                new DatumOpDefinition(DatumOpType.Min, DatumType.Unweighted),
                new DatumOpDefinition(DatumOpType.Max, DatumType.Unweighted),
            };
            _proc = DatumOpProcessorFactory.CreateRolling(ops);
        }

        public void Accumulate(double d)
        {
            // Each value is wrapped in a Datum so it can pass through the processor; no weight is
            // supplied here.
            _proc.Accumulate(new Datum(d));
        }
    }
}
