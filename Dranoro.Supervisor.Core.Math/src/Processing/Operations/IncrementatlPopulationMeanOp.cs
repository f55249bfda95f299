/*
 * Keeps a running mean that is updated one value at a time. It reads Count from the shared results
 * for unweighted data and WeightsSum for weighted data, so no sum of all values is needed.
 */
using System.Collections.Generic;
using Dranoro.Supervisor.Core.Data;

namespace Dranoro.Supervisor.Core.Math.Processing.Operations
{
    internal class IncrementatlPopulationMeanOp : DatumOp
    {
        private double _mean;

        public IncrementatlPopulationMeanOp(DatumType type)
            : base(type)
        {
        }

        public override DatumOpType OpType
        {
            get { return DatumOpType.IncrementalPopulationMean; }
        }

        public override IList<DatumOpType> RequiredOps
        {
            get
            {
                return (Type == DatumType.Unweighted
                            ? new List<DatumOpType> {DatumOpType.Count}
                            : new List<DatumOpType> {DatumOpType.WeightsSum});
            }
        }

        public override bool SupportsRollingCalc
        {
            get { return true; }
        }

        public override double Result
        {
            get { return _mean; }
        }

        public override void Reset()
        {
            _mean = 0;
        }

        protected override void DoProcess(double value)
        {
            // formula: x_(n+1) = x_n + (1/(n+1))(a_(n+1) - x_n)
            double count = CurrentResults.Get(DatumOpType.Count, Type);
            // This is correct only if Count already includes the current value: a mean of 4 after
            // 2 values, then a value of 10 with count 3, gives 4 + (10 - 4) / 3 = 6.
            _mean += ((value - _mean) / count);
        }

        protected override void DoProcess(double value, double weight)
        {
            // delta_(w_(n+1)) = w_(n+1) / sum(w_n)
            // x_(n+1) = x_n + (delta_(w_(n+1)) * (a_(n+1) - x_n))
            double weightsSum = CurrentResults.Get(DatumOpType.WeightsSum, Type);
            // A weight total of zero sets the mean to 0 instead of dividing by zero. Otherwise,
            // for example, a mean of 5 over weights totalling 4, then value 11 with weight 2 and a
            // new total of 6, gives 5 + 2 * 6 / 6 = 7.
            _mean = (weightsSum == 0.0) ? 0.0 : _mean + (weight*(value - _mean)/weightsSum);
        }
    }
}
