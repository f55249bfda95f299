/*
 * Derives the mean as Sum divided by Count, or by WeightsSum for weighted data, reading both from
 * the shared results; it holds no state. For example, value 2 with weight 1 and value 5 with
 * weight 2 give a Sum of 12 and a WeightsSum of 3, so the mean is 4.
 */
using System;
using System.Collections.Generic;
using Dranoro.Supervisor.Core.Data;

namespace Dranoro.Supervisor.Core.Math.Processing.Operations
{
    internal class PopulationMeanOp : DatumOp
    {
        private readonly DatumOpType _divisorOpType;

        public PopulationMeanOp(DatumType type) : base(type)
        {
            // The divisor op is fixed here for the life of the op, and RequiredOps lists it
            // together with Sum.
            _divisorOpType = (ExpectsWeightedDatum ? DatumOpType.WeightsSum : DatumOpType.Count);
        }

        public override DatumOpType OpType
        {
            get { return DatumOpType.PopulationMean; }
        }

        public override IList<DatumOpType> RequiredOps
        {
            get { return new List<DatumOpType> {_divisorOpType, DatumOpType.Sum}; }
        }

        public override bool SupportsRollingCalc
        {
            get { return true; }
        }

        public override double Result
        {
            get
            {
                double divisor = CurrentResults.Get(_divisorOpType, Type);

                // No data, or a weight total of zero, gives 0 instead of a division by zero.
                if (divisor == 0)
                {
                    return 0;
                }

                return CurrentResults.Get(DatumOpType.Sum, Type)/divisor;
            }
        }

        public override void Reset()
        {
        }

        protected override void DoProcess(double value)
        {
        }

        protected override void DoProcess(double value, double weight)
        {
        }
    }
}
