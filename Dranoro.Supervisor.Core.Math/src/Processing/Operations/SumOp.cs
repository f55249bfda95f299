/*
 * Keeps a running total of values, each multiplied by its weight for weighted data.
 * PopulationMeanOp divides this total by Count or WeightsSum.
 */
using System;
using System.Collections.Generic;
using Dranoro.Supervisor.Core.Data;

namespace Dranoro.Supervisor.Core.Math.Processing.Operations
{
    /// <summary>
    /// Calculates the sum of all values
    /// </summary>
    internal class SumOp : DatumOp
    {
        private double _sum;

        public SumOp(DatumType type)
            : base(type)
        {
        }

        public override DatumOpType OpType
        {
            get { return DatumOpType.Sum; }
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
            _sum += value;
        }

        protected override void DoProcess(double value, double weight)
        {
            // For example, value 3 with weight 2 adds 6, so the total is a weighted sum rather
            // than a sum of raw values.
            _sum += (value*weight);
        }
    }
}
