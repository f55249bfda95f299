/*
 * Returns the geometric mean as exp of LogMean, reading LogCount and LogMean from the shared
 * results. It accumulates nothing itself, so Reset and DoProcess are empty. For example, values 2
 * and 8 give LogMean (ln 2 + ln 8) / 2 = ln 4, so Result is 4.
 */
using System;
using System.Collections.Generic;
using Dranoro.Supervisor.Core.Data;

namespace Dranoro.Supervisor.Core.Math.Processing.Operations
{
    internal class GeometricMeanOp : DatumOp
    {
        public GeometricMeanOp(DatumType type)
            : base(type)
        {
        }

        public override DatumOpType OpType
        {
            get { return DatumOpType.GeometricMean; }
        }

        public override IList<DatumOpType> RequiredOps
        {
            // LogCount is read only for the empty check, and LogMean for the value itself.
            get { return new List<DatumOpType>{DatumOpType.LogCount, DatumOpType.LogMean}; }
        }

        public override bool SupportsRollingCalc
        {
            get { return true; }
        }

        public override double Result
        {
            get
            {
                // With no positive values LogMean is 0, and Exp(0) would give 1, so that case is
                // returned as 0 explicitly.
                if (CurrentResults.Get(DatumOpType.LogCount, Type) == 0)
                {
                    return 0;
                }
                return System.Math.Exp(CurrentResults.Get(DatumOpType.LogMean, Type));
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
