/*
 * Tracks the largest value seen; for weighted data it compares value times weight, not the raw
 * value. The starting value, double.MinValue, is the most negative double, so Result with no data
 * is that value rather than 0.
 */
using System;
using System.Collections.Generic;
using Dranoro.Supervisor.Core.Data;

namespace Dranoro.Supervisor.Core.Math.Processing.Operations
{
    internal class MaxOp : DatumOp
    {
        private double _max = double.MinValue;

        public MaxOp(DatumType type)
            : base(type)
        {
        }

        public override DatumOpType OpType
        {
            get { return DatumOpType.Max; }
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
            get { return _max; }
        }

        public override void Reset()
        {
            _max = double.MinValue;
        }

        protected override void DoProcess(double value)
        {
            if (value > _max)
            {
                _max = value;
            }
        }

        protected override void DoProcess(double value, double weight)
        {
            // For example, value 10 with weight 0.5 compares as 5, and so loses to value 6 with
            // weight 1.
            if (value*weight > _max)
            {
                _max = value*weight;
            }
        }
    }
}
