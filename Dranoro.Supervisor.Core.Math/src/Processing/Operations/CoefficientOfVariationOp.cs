/*
 * Derives the coefficient of variation from two other ops' results rather than from the data, so
 * it keeps no state and ignores every datum.
 */
using System.Collections.Generic;
using Dranoro.Supervisor.Core.Data;
using Dranoro.Supervisor.Core.Math.Processing;

namespace Dranoro.Supervisor.Core.Math.Processing.Operations
{
    internal class CoefficientOfVariationOp : DatumOp
    {
        public CoefficientOfVariationOp(DatumType type)
            : base(type)
        {
        }

        public override DatumOpType OpType { get { return DatumOpType.CV; } }

        public override IList<DatumOpType> RequiredOps
        {
            get
            {
                // A new list is returned on each read. The builder adds these two ops, with this
                // op's datum type, before this one.
                return new List<DatumOpType>()
                {
                    DatumOpType.PopulationMean,
                    DatumOpType.StandardDeviation
                };
            }
        }

        public override bool SupportsRollingCalc { get { return true; } }

        public override double Result
        {
            get 
            {
                double mean = CurrentResults.Get(DatumOpType.PopulationMean, Type);
                // Divides standard deviation by mean: a mean of 4 and a deviation of 2 give 0.5.
                // An exact zero mean returns 0 instead of dividing. Both values come through
                // CurrentResults, so this works only after the op has been added to a collection.
                return (mean == 0.0) ? 0.0 : CurrentResults.Get(DatumOpType.StandardDeviation, Type) / mean;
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
