using Dranoro.Supervisor.Core.Data;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Dranoro.Supervisor.Core.Math.Processing.Operations
{
    /// <summary>
    /// Computes skewness by summing cubes of deviations from PopulationMean, then scaling that sum
    /// by StandardDeviation in Result. Each DoProcess uses the mean that is current when the value
    /// arrives, so the sum is the third central moment only if the mean is already final;
    /// SupportsRollingCalc returns false. Unweighted data uses Count as the divisor, and weighted
    /// data uses WeightsSum.
    /// </summary>
    internal class SkewnessOp : DatumOp
    {
        private readonly DatumOpType _divisorOpType;

        private double _accumulation;

        public SkewnessOp(DatumType type) : base(type)
        {
            _divisorOpType = (type == DatumType.Unweighted ? DatumOpType.Count : DatumOpType.WeightsSum);
        }

        public override DatumOpType OpType
        {
            get { return DatumOpType.Skewness; }
        }

        public override IList<DatumOpType> RequiredOps
        {
            get
            {
                return (Type == DatumType.Unweighted
                    ? new List<DatumOpType>
                        {
                            DatumOpType.Count,
                            DatumOpType.PopulationMean,
                            DatumOpType.StandardDeviation
                        }
                    : new List<DatumOpType>
                        {
                            DatumOpType.Count,
                            DatumOpType.WeightsSum,
                            DatumOpType.PopulationMean,
                            DatumOpType.StandardDeviation
                        });
            }
        }

        public override bool SupportsRollingCalc
        {
            get { return false; }
        }

        public override double Result
        {
            get
            {
                double count = CurrentResults.Get(DatumOpType.Count, Type);

                // Fewer than three points give 0, since the sample correction below divides by (n
                // - 1)(n - 2).
                if (count < 3)
                {
                    return 0;
                }

                double divisor = CurrentResults.Get(_divisorOpType, Type);

                // A divisor of exactly 2 would make (divisor - 2) zero; this matters for weighted
                // totals, which are not bound to the point count.
                if (divisor == 2)
                {
                    return 0;
                }

                double stdDev = CurrentResults.Get(DatumOpType.StandardDeviation, Type);

                if (stdDev == 0)
                {
                    // All values equal gives a deviation of 0, and dividing by its cube would be
                    // undefined.
                    return 0;
                }

                if (divisor <= 1)
                {
                    // With a weight total at or below 1, the population form is used: the third
                    // moment over stdDev^3, divided by the point count.
                    return _accumulation*System.Math.Pow(1.0/stdDev, 3)/count;
                }
                else
                {
                    // For n = 5 the factor is 5 / (4 * 3) = 5/12 divided by stdDev^3, applied to
                    // the raw sum of cubes.
                    double correctionFactor = System.Math.Pow(1.0/stdDev, 3)*divisor/((divisor - 1)*(divisor - 2));
                    return _accumulation*correctionFactor;
                }
            }
        }

        public override void Reset()
        {
            _accumulation = 0;
        }

        protected override void DoProcess(double value)
        {
            double mean = CurrentResults.Get(DatumOpType.PopulationMean, Type);
            _accumulation += System.Math.Pow(value - mean, 3);
        }

        protected override void DoProcess(double value, double weight)
        {
            double mean = CurrentResults.Get(DatumOpType.PopulationMean, Type);
            // Each point's contribution is scaled by its weight.
            _accumulation += System.Math.Pow(value - mean, 3)*weight;
        }
    }
}
