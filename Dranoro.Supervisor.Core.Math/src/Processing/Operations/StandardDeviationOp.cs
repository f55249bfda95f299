/*
 * Returns the square root of SampleVariance read from the shared results, and keeps no state. A
 * negative variance, which the running update can produce through rounding when values are nearly
 * equal, is clamped to 0 so that Sqrt does not return NaN.
 */
using System;
using System.Collections.Generic;
using Dranoro.Supervisor.Core.Data;

namespace Dranoro.Supervisor.Core.Math.Processing.Operations
{
    internal class StandardDeviationOp : DatumOp
    {
        public StandardDeviationOp(DatumType type)
            : base(type)
        {
        }

        public override DatumOpType OpType
        {
            get { return DatumOpType.StandardDeviation; }
        }

        public override IList<DatumOpType> RequiredOps
        {
            get { return new List<DatumOpType> {DatumOpType.SampleVariance}; }
        }

        public override bool SupportsRollingCalc
        {
            get { return true; }
        }

        public override double Result
        {
            get
            {
                double sampleVariance = CurrentResults.Get(DatumOpType.SampleVariance, Type);
                if (sampleVariance < 0)
                {
                    sampleVariance = 0;
                }

                return System.Math.Sqrt(sampleVariance);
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
