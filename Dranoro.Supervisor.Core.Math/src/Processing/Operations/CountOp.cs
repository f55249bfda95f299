/*
 * Counts every datum passed to DoProcess, weighted or not, and needs no other op; Reset returns
 * the count to zero.
 */
using Dranoro.Supervisor.Core.Data;
using System;
using System.Collections.Generic;

namespace Dranoro.Supervisor.Core.Math.Processing.Operations
{
    internal class CountOp : DatumOp
    {
        private int _count;

        public CountOp(DatumType type)
            : base(type)
        {
        }

        public override DatumOpType OpType
        {
            get { return DatumOpType.Count; }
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
            get { return _count; }
        }

        public override void Reset()
        {
            _count = 0;
        }

        protected override void DoProcess(double value)
        {
            _count++;
        }

        /// <summary>
        /// A weighted datum also adds exactly one, so Count stays a number of points, while
        /// WeightsSum holds the weight total.
        /// </summary>
        protected override void DoProcess(double value, double weight)
        {
            _count++;
        }
    }
}
