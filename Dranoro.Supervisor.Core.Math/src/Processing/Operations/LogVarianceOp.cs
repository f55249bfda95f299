/*
 * Computes the variance of natural logs from a running sum of squared logs: the mean of the
 * squares minus the square of LogMean. The result is scaled by divisor / (divisor - 1) when the
 * divisor exceeds 1. Unweighted data uses LogCount as the divisor, and weighted data uses a weight
 * total kept here. Values of zero or below throw, as in LogMeanOp.
 */
using System;
using System.Collections.Generic;
using Dranoro.Supervisor.Core.Data;

namespace Dranoro.Supervisor.Core.Math.Processing.Operations
{
    internal class LogVarianceOp : DatumOp
    {
        private readonly DatumOpType _divisorOpType;

        private double _accumulation;

        private double _logWeightsSum;

        public LogVarianceOp(DatumType type) : base(type)
        {
            _divisorOpType = (type == DatumType.Unweighted ? DatumOpType.Count : DatumOpType.WeightsSum);
        }

        public override DatumOpType OpType
        {
            get { return DatumOpType.LogVariance; }
        }

        public override IList<DatumOpType> RequiredOps
        {
            get
            {
                return (Type == DatumType.Unweighted
                            ? new List<DatumOpType> {DatumOpType.LogCount, DatumOpType.LogMean}
                            : new List<DatumOpType> {DatumOpType.LogCount, DatumOpType.WeightsSum, DatumOpType.LogMean});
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
                // Fewer than two positive values give 0, since a sample variance needs at least
                // two points.
                if (CurrentResults.Get(DatumOpType.LogCount, Type) < 2)
                {
                    return 0;
                }

                double divisor = GetDivisor();
                if (divisor == 0)
                {
                    return 0;
                }

                double mean = CurrentResults.Get(DatumOpType.LogMean, Type);

                // For example, logs 1 and 3 give an accumulation of 10, a divisor of 2 and a mean
                // of 2, so (5 - 4) * 2 = 2. With a divisor of 1 or less, such as weights totalling
                // 0.8, no correction is applied, because divisor - 1 would be zero or negative.
                return (divisor > 1
                            ? ((_accumulation/divisor) - System.Math.Pow(mean, 2))*(divisor/(divisor - 1))
                            : (_accumulation/divisor) - System.Math.Pow(mean, 2));
            }
        }

        public override void Reset()
        {
            _accumulation = 0.0d;
            _logWeightsSum = 0.0d;
        }

        protected override void DoProcess(double value)
        {
            if (value <= 0)
            {
                throw new DatumOpProcessingException(string.Format("LogVarianceOp: cannot take log of value {0}", value));
            }

            _accumulation += System.Math.Pow(System.Math.Log(value), 2);
        }

        protected override void DoProcess(double value, double weight)
        {
            if (value <= 0)
            {
                throw new DatumOpProcessingException(string.Format("LogVarianceOp: cannot take log of value {0}", value));
            }

            _accumulation += (System.Math.Pow(System.Math.Log(value), 2) * weight);
            // Each squared log is scaled by its weight, and the weight is added to the divisor
            // kept here.
            _logWeightsSum += weight;
        }

        private double GetDivisor()
        {
            return (Type == DatumType.Unweighted
                        ? CurrentResults.Get(DatumOpType.LogCount, Type)
                        : _logWeightsSum);
        }
    }
}
