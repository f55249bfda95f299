/*
 * Wraps a rolling datum processor set up for count, sum and population mean of one datum type,
 * weighted or unweighted, chosen by the two factory methods. Each property reads the processor's
 * current result for that type, so values change as Accumulate feeds it more datums.
 */
using System;
using System.Linq;
using Dranoro.Supervisor.Core.Math.Processing;
using Dranoro.Supervisor.Core.Data;

namespace Dranoro.Supervisor.Core.Math.Legacy
{
    public class DatumSumAccumulator
    {
        private readonly DatumType _type;
        private IRollingDatumOpProcessor _proc;

        public static DatumSumAccumulator CreateWeighted()
        {
            return new DatumSumAccumulator(DatumType.Weighted);
        }

        public static DatumSumAccumulator CreateUnweighted()
        {
            return new DatumSumAccumulator(DatumType.Unweighted);
        }

        public DatumType Type
        {
            get { return _type; }
        }

        public int Count
        {
            get
            {
                // The processor reports the count as a double, and the cast truncates it to an
                // int.
                return (int)_proc.Results.Get(DatumOpType.Count, _type);
            }
        }

        public double Sum
        {
            get
            {
                return _proc.Results.Get(DatumOpType.Sum, _type);
            }
        }

        public double WeightsSum
        {
            get
            {
                return _proc.Results.Get(DatumOpType.WeightsSum, _type);
            }
        }

        public double Mean
        {
            get
            {
                return _proc.Results.Get(DatumOpType.PopulationMean, _type);
            }
        }

        public void Accumulate(Datum datum)
        {
            _proc.Accumulate(datum);
        }

        /// <summary>
        /// Private, so the type can only be fixed through CreateWeighted or CreateUnweighted; every
        /// op is defined with the same type the getters ask for.
        /// </summary>
        private DatumSumAccumulator(DatumType type)
        {
            _type = type;

            DatumOpSet ops = new DatumOpSet()
            {
                new DatumOpDefinition(DatumOpType.Count, _type),
                new DatumOpDefinition(DatumOpType.Sum, _type),
                new DatumOpDefinition(DatumOpType.PopulationMean, _type)
            };
            _proc = DatumOpProcessorFactory.CreateRolling(ops);
        }
    }
}
