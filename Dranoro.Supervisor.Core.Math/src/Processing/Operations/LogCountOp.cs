/*
 * Counts only values above zero, the ones whose log can be taken. It gives LogMean and LogVariance
 * their divisor and their point count for unweighted data. Weights do not change the count.
 */
using System.Collections.Generic;
using Dranoro.Supervisor.Core.Data;

namespace Dranoro.Supervisor.Core.Math.Processing.Operations
{
    internal class LogCountOp : DatumOp
    {
        private int _count;

        public LogCountOp(DatumType type)
            : base(type)
        {
        }

        public override DatumOpType OpType
        {
            get { return DatumOpType.LogCount; }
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
            // Values of 0 or below are skipped, so inputs 3, 0, -1, 5 give 2, while Count would
            // give 4.
            if (value > 0)
            {
                _count++;
            }
        }

        protected override void DoProcess(double value, double weight)
        {
            if (value > 0)
            {
                _count++;
            }
        }
    }
}
