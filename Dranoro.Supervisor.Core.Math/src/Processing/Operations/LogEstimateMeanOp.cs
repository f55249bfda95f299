/*
 * Returns GeometricMean times exp(LogVariance / 2), which is the mean of a log-normal distribution
 * with those log parameters. All inputs come from the shared results, and nothing is accumulated
 * here.
 */
using System;
using System.Collections.Generic;
using Dranoro.Supervisor.Core.Data;

namespace Dranoro.Supervisor.Core.Math.Processing.Operations
{
    internal class LogEstimateMeanOp : DatumOp
    {
        public LogEstimateMeanOp(DatumType type) : base(type)
        {
        }

        public override DatumOpType OpType
        {
            get { return DatumOpType.LogEstimateMean; }
        }

        public override IList<DatumOpType> RequiredOps
        {
            get { return new List<DatumOpType> { DatumOpType.Count, DatumOpType.GeometricMean, DatumOpType.LogVariance }; }
        }

        public override bool SupportsRollingCalc
        {
            get { return true; }
        }

        public override double Result
        {
            get
            {
                // Fewer than 2 points gives 0; this check uses Count, not LogCount. For example, a
                // geometric mean of 4 and a log variance of 0.5 give 4 * exp(0.25) ≈ 5.14.
                if (CurrentResults.Get(DatumOpType.Count, Type) < 2)
                {
                    return 0;
                }

                double mean = CurrentResults.Get(DatumOpType.GeometricMean, Type);
                double sampleVariance = CurrentResults.Get(DatumOpType.LogVariance, Type);

                return mean*System.Math.Exp(sampleVariance/2);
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
