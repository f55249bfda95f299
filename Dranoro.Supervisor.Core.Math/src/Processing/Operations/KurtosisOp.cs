/*
 * Computes excess kurtosis by summing fourth powers of deviations from PopulationMean, then
 * scaling that sum by StandardDeviation in Result. Each DoProcess uses the mean that is current
 * when the value arrives, so the sum equals the fourth central moment only if the mean is already
 * final; SupportsRollingCalc returns false. Unweighted data uses Count as the divisor, and
 * weighted data uses WeightsSum.
 */
using Dranoro.Supervisor.Core.Data;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Dranoro.Supervisor.Core.Math.Processing.Operations
{
    internal class KurtosisOp : DatumOp
    {
        private readonly DatumOpType _divisorOpType;

        private double _accumulation;

        public KurtosisOp(DatumType type) : base(type)
        {
            _divisorOpType = (type == DatumType.Unweighted ? DatumOpType.Count : DatumOpType.WeightsSum);
        }

        public override DatumOpType OpType
        {
            get { return DatumOpType.Kurtosis; }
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

                // With four or fewer points the result is 0; the sample formula below needs n - 3
                // to be positive.
                if (count <= 3)
                {
                    return 0;
                }

                double divisor = CurrentResults.Get(_divisorOpType, Type);

                // A divisor of 2 or 3 would make (n - 2) or (n - 3) zero in the sample formula.
                // This matters for weighted data, where the divisor is a weight total rather than
                // the count checked above.
                if (divisor == 2 || divisor == 3)
                {
                    return 0;
                }

                double stdDev = CurrentResults.Get(DatumOpType.StandardDeviation, Type);

                // All values equal gives a deviation of 0, and dividing by its fourth power would
                // be undefined, so 0 is returned.
                if (stdDev == 0)
                {
                    return 0;
                }

                if (divisor <= 1)
                {
                    // With a weight total at or below 1, the population form is used: the fourth
                    // moment over stdDev^4, divided by the point count, minus 3.
                    return _accumulation/System.Math.Pow(stdDev, 4)/count - 3;
                }
                else
                {
                    // sample excess kurtosis
                    double n = divisor;

                    // For n = 5 the multiplier is 6 * 5 / (4 * 3 * 2) = 1.25 and the correction is
                    // 3 * 16 / (3 * 2) = 8, so the result is 1.25 * sum - 8.
                    double multiplier = (n + 1) * n / ((n - 1) * (n - 2) * (n - 3));

                    double sum = _accumulation / System.Math.Pow(stdDev, 4);

                    double correctionFactor = (3 * System.Math.Pow(n - 1, 2)) / ((n - 2) * (n - 3));

                    return multiplier * sum - correctionFactor;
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
            _accumulation += System.Math.Pow(value - mean, 4);
        }

        protected override void DoProcess(double value, double weight)
        {
            double mean = CurrentResults.Get(DatumOpType.PopulationMean, Type);
            // Each point's contribution is scaled by its weight.
            _accumulation += System.Math.Pow(value - mean, 4) * weight;
        }
    }
}
