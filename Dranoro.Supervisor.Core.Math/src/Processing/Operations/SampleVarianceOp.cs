/*
 * Computes the sample variance with a Welford-style update. Each value adds (value - previous
 * mean) * (value - current mean) to a running sum of squared deviations. PopulationMean comes from
 * the shared results, and the previous mean is kept here.
 */
using System;
using System.Collections.Generic;
using Dranoro.Supervisor.Core.Data;

namespace Dranoro.Supervisor.Core.Math.Processing.Operations
{
    internal class SampleVarianceOp : DatumOp
    {
        private double _accumulation;

        /// <summary>
        /// The mean before the current value; it starts at 0, so the first value adds nothing.
        /// </summary>
        private double _previousMean;

        public SampleVarianceOp(DatumType type) : base(type)
        {
        }

        public override DatumOpType OpType
        {
            get { return DatumOpType.SampleVariance; }
        }

        public override IList<DatumOpType> RequiredOps
        {
            get
            {
                return (ExpectsWeightedDatum
                            ? new List<DatumOpType>
                                {
                                    DatumOpType.Count,
                                    DatumOpType.WeightsSum,
                                    DatumOpType.PopulationMean
                                }
                            : new List<DatumOpType> {DatumOpType.Count, DatumOpType.PopulationMean});
            }
        }

        public override bool SupportsRollingCalc
        {
            get { return true; }
        }

        public override double Result
        {
            get
            {
                if (CurrentResults.Get(DatumOpType.Count, Type) < 2)
                {
                    return 0;
                }

                // Weighted data divides by WeightsSum - 1, and unweighted data by Count - 1.
                DatumOpType divisorOpType = (ExpectsWeightedDatum ? DatumOpType.WeightsSum : DatumOpType.Count);

                double divisor = CurrentResults.Get(divisorOpType, Type);

                // For example, values 2 then 4 add (2 - 0)(2 - 2) = 0 and then (4 - 2)(4 - 3) = 2,
                // and dividing by 2 - 1 gives 2. With a divisor of 1 or less, the sum is divided
                // by the divisor itself.
                return (divisor > 1 ? _accumulation/(divisor - 1) : _accumulation/divisor);
            }
        }

        public override void Reset()
        {
            _accumulation = 0.0d;
            _previousMean = 0.0d;
        }

        protected override void DoProcess(double value)
        {
            // formula: M2_(n+1) = (a_(n+1) - x_n) * (a_(n+1) - x_(n+1))
            double mean = CurrentResults.Get(DatumOpType.PopulationMean, Type);
            // This is correct only when PopulationMean already includes the current value.
            _accumulation += ((value - _previousMean)*(value - mean));
            _previousMean = mean;
        }

        protected override void DoProcess(double value, double weight)
        {
            // formula: M2_(n+1) = w_(n+1) * (a_(n+1) - x_n) * (a_(n+1) - x_(n+1))
            double mean = CurrentResults.Get(DatumOpType.PopulationMean, Type);
            _accumulation += weight*(value - _previousMean)*(value - mean);
            _previousMean = mean;
        }
    }
}
