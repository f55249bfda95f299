/*
 * Gathers the count, sum of weights, weighted sum and weighted mean of datums through a rolling
 * processor, with all four ops defined and read as weighted.
 */
using System;
using Dranoro.Supervisor.Core.Math.Processing;
using Dranoro.Supervisor.Core.Data;

namespace Dranoro.Supervisor.Core.Math.Legacy
{
    public class WeightedValueStatsAccumulator
    {
        private IRollingDatumOpProcessor _proc;

        public decimal SumOfWeights
        {
            get
            {
                // The processor works in double, and the explicit cast to decimal throws
                // OverflowException for NaN, infinities or magnitudes beyond decimal's range.
                return (decimal)_proc.Results.Get(DatumOpType.WeightsSum, DatumType.Weighted);
            }
        }

        public decimal SumOfWeightedValues
        {
            get
            {
                return (decimal)_proc.Results.Get(DatumOpType.Sum, DatumType.Weighted);
            }
        }

        public int CountOfSamples
        {
            get
            {
                // The count arrives as a double, and the cast truncates it.
                return (int)_proc.Results.Get(DatumOpType.Count, DatumType.Weighted);
            }
        }

        public double Mean
        {
            get
            {
                return _proc.Results.Get(DatumOpType.PopulationMean, DatumType.Weighted);
            }
        }

        public WeightedValueStatsAccumulator()
        {
            DatumOpSet ops = new DatumOpSet()
            {
                new DatumOpDefinition(DatumOpType.Count, DatumType.Weighted),
                new DatumOpDefinition(DatumOpType.WeightsSum, DatumType.Weighted),
                new DatumOpDefinition(DatumOpType.Sum, DatumType.Weighted),
                new DatumOpDefinition(DatumOpType.PopulationMean, DatumType.Weighted)
            };

            _proc = DatumOpProcessorFactory.CreateRolling(ops);
        }

        public void Accumulate(Datum d)
        {
            // Each datum goes to the processor as given; nothing here checks its weight.
            _proc.Accumulate(d);
        }
    }
}
