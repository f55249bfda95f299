/*
 * Wraps a DatumOp and forwards every member to it, except that Process drops any datum whose value
 * is zero or negative before the wrapped op sees it. This lets log-based ops such as LogMeanOp and
 * LogVarianceOp, which throw DatumOpProcessingException on such values, run over mixed data.
 */
using System;
using System.Collections.Generic;
using Dranoro.Supervisor.Core.Data;

namespace Dranoro.Supervisor.Core.Math.Processing.Operations
{
    internal class IgnoreInvalidLogValueOpDecorator : IDatumOp
    {
        private readonly DatumOp _op;

        public IgnoreInvalidLogValueOpDecorator(DatumOp op)
        {
            _op = op;
        }


        /// <summary>
        /// The results object is read from and set on the wrapped op, so that op's dependency
        /// lookups go through the same results.
        /// </summary>
        public IDatumOpResults CurrentResults
        {
            get { return _op.CurrentResults; }
            set { _op.CurrentResults = value; }
        }

        public DatumType Type
        {
            get { return _op.Type; }
        }

        public bool ExpectsWeightedDatum
        {
            get { return _op.ExpectsWeightedDatum; }
        }

        public void Process(Datum d)
        {
            // Zero is dropped as well, since its log is undefined; a datum of -2 or 0 is skipped
            // without error.
            if (d.Value <= 0)
            {
                return;
            }

            _op.Process(d);
        }

        public DatumOpType OpType
        {
            get { return _op.OpType; }
        }

        public IList<DatumOpType> RequiredOps
        {
            get { return _op.RequiredOps; }
        }

        public bool SupportsRollingCalc
        {
            get { return _op.SupportsRollingCalc; }
        }

        public double Result
        {
            get { return _op.Result; }
        }

        public void Reset()
        {
            _op.Reset();
        }

        protected void DoProcess(double value)
        {
            throw new NotImplementedException(
                "IgnoreNegativeValueDatumOpDecorator does not implement processing methods");
        }

        protected void DoProcess(double value, double weight)
        {
            throw new NotImplementedException(
                "IgnoreNegativeValueDatumOpDecorator does not implement processing methods");
        }
    }
}
