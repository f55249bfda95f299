/*
 * Tracks the smallest value seen; for weighted data it compares value times weight, not the raw
 * value. The starting value, double.MaxValue, is the largest double, so Result with no data is
 * that value rather than 0.
 */
using System;
using System.Collections.Generic;
using Dranoro.Supervisor.Core.Data;

namespace Dranoro.Supervisor.Core.Math.Processing.Operations
{
    internal class MinOp : DatumOp
    {
        private double _min = double.MaxValue;

        public MinOp(DatumType type)
            : base(type)
        {
        }

        public override DatumOpType OpType
        {
            get { return DatumOpType.Min; }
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
            get { return _min; }
        }

        public override void Reset()
        {
            _min = double.MaxValue;
        }

        protected override void DoProcess(double value)
        {
            if (value < _min)
            {
                _min = value;
            }
        }

        protected override void DoProcess(double value, double weight)
        {
            // For example, value 2 with weight 3 compares as 6, and so loses to value 4 with
            // weight 1.
            if (value*weight < _min)
            {
                _min = value*weight;
            }
        }
    }
}
