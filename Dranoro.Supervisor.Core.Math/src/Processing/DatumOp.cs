/*
 * Declares the statistics framework: the operation kinds, two processing passes, the op contract,
 * and result lookup by op type and datum type. It also declares processors that take a whole
 * sequence or one datum at a time. DatumOp is the shared base: concrete ops supply the result, the
 * reset and both DoProcess overloads, and Process picks which overload runs.
 */
using System.Collections.Generic;
using Dranoro.Supervisor.Core.Data;

namespace Dranoro.Supervisor.Core.Math.Processing
{
    public enum DatumOpType
    {
        Count,
        LogCount,
        Sum,
        PopulationMean,
        IncrementalPopulationMean,
        SampleVariance,
        StandardDeviation,
        CV,
        LogMean,
        LogVariance,
        LogEstimateMean,
        GeometricMean,
        Skewness,
        Kurtosis,
        Min,
        Max,
        WeightsSum
    }

    public enum ProcessingPass
    {
        FirstPass,
        SecondPass
    }

    internal interface IDatumOp
    {
        /// <summary>
        /// A settable results set, queried by op type and datum type through Has and Get.
        /// </summary>
        IDatumOpResults CurrentResults { get; set; }

        DatumType Type { get; }
        bool ExpectsWeightedDatum { get; }
        DatumOpType OpType { get; }
        IList<DatumOpType> RequiredOps { get; }
        bool SupportsRollingCalc { get; }
        double Result { get; }

        void Reset();
        void Process(Datum d);
    }

    public interface IDatumOpResults : IEnumerable<DatumOpResult>
    {
        bool Has(DatumOpType opType, DatumType type);

        double Get(DatumOpType opType, DatumType type);
    }

    public interface IDatumOpProcessor
    {
        IDatumOpResults Results { get; }
        void Process(IEnumerable<Datum> data);
    }

    public interface IRollingDatumOpProcessor
    {
        IDatumOpResults Results { get; }
        void Accumulate(Datum d);
    }

    /// <summary>
    /// Base of the operations. Process dispatches on the op's own datum type, not the datum's, so
    /// an unweighted op fed a weighted datum ignores its weight.
    /// </summary>
    internal abstract class DatumOp : IDatumOp
    {
        protected DatumOp(DatumType type)
        {
            Type = type;
        }

        public IDatumOpResults CurrentResults { get; set; }

        public DatumType Type { get; }

        /// <summary>
        /// Only the Weighted datum type takes the weighted path; every other DatumType value is
        /// unweighted.
        /// </summary>
        public bool ExpectsWeightedDatum { get { return Type == DatumType.Weighted; } }

        public abstract DatumOpType OpType { get; }
        public abstract IList<DatumOpType> RequiredOps { get; }
        public abstract bool SupportsRollingCalc { get; }
        public abstract double Result { get; }

        public abstract void Reset();

        public void Process(Datum d)
        {
            // Each subclass must implement both DoProcess overloads, though a given instance
            // reaches only the one fixed by Type at construction.
            if (ExpectsWeightedDatum) { DoProcess(d.Value, d.Weight); }
            else { DoProcess(d.Value); }
        }

        protected abstract void DoProcess(double value);
        protected abstract void DoProcess(double value, double weight);
    }
}
