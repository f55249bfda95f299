/*
 * Averages the natural logs of values. Unweighted data divides the sum of logs by LogCount, and
 * weighted data divides the weighted sum by a weight total kept here. Values of zero or below
 * throw DatumOpProcessingException, so mixed data has to be filtered first, for example through
 * IgnoreInvalidLogValueOpDecorator.
 */
using System;
using System.Collections.Generic;
using Dranoro.Supervisor.Core.Data;

namespace Dranoro.Supervisor.Core.Math.Processing.Operations
{
    internal class LogMeanOp : DatumOp
    {
        private double _accumulation;
        /// <summary>
        /// This own total is used instead of WeightsSum, so only the weights of values that reached
        /// DoProcess count in the divisor.
        /// </summary>
        private double _logWeightsSum;

        public LogMeanOp(DatumType type)
            : base(type)
        {
        }

        public override DatumOpType OpType
        {
            get { return DatumOpType.LogMean; }
        }

        public override IList<DatumOpType> RequiredOps
        {
            get
            {
                return (Type == DatumType.Unweighted
                            ? new List<DatumOpType> {DatumOpType.LogCount}
                            : new List<DatumOpType> {DatumOpType.WeightsSum});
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
                double divisor = GetDivisor();
                // A zero divisor, from no positive values or zero weights, gives 0 instead of NaN.
                if (divisor != 0)
                {
                    return (_accumulation/divisor);
                }

                return 0;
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
                throw new DatumOpProcessingException(string.Format("LogMeanOp: cannot take log of value {0}", value));
            }

            // For example, values e and e^3 add 1 and 3, and with LogCount 2 the Result is 2.
            _accumulation += System.Math.Log(value);
        }

        protected override void DoProcess(double value, double weight)
        {
            if (value <= 0)
            {
                throw new DatumOpProcessingException(string.Format("LogMeanOp: cannot take log of value {0}", value));
            }

            _accumulation += (System.Math.Log(value) * weight);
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
