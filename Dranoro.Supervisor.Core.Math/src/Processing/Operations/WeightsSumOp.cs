/*
 * Keeps a running total of weights only, which serves as the divisor for weighted means, variances
 * and higher moments. The unweighted DoProcess throws DatumTypeNotSupportedException, so this op
 * accepts only weighted data.
 */
using System;
using System.Collections.Generic;
using Dranoro.Supervisor.Core.Data;

namespace Dranoro.Supervisor.Core.Math.Processing.Operations
{
    /// <summary>
    /// Calculates the sum of all weights
    /// </summary>
    internal class WeightsSumOp : DatumOp
    {
        private double _sum;

        public WeightsSumOp(DatumType type)
            : base(type)
        {
        }

        public override DatumOpType OpType
        {
            get { return DatumOpType.WeightsSum; }
        }

        public override IList<DatumOpType> RequiredOps
        {
            get { return new List<DatumOpType>(); }
        }

        public override bool SupportsRollingCalc
        {
            get { return true; }
        }

        public override double Result
        {
            get { return _sum; }
        }

        public override void Reset()
        {
            _sum = 0;
        }

        protected override void DoProcess(double value)
        {
            throw new DatumTypeNotSupportedException("WeightsSumOp does not support unweighted data");
        }

        protected override void DoProcess(double value, double weight)
        {
            // Values are ignored: weights 0.5, 1.5 and 2 give 4 whatever the values are.
            _sum += weight;
        }
    }
}
