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

    /// <summary>
    /// Some operations need a second pass over the data, after the results of the first pass are
    /// known.
    /// </summary>
    public enum ProcessingPass
    {
        FirstPass,
        SecondPass
    }

    internal interface IDatumOp
    {
        IDatumOpResults CurrentResults { get; set; }

        DatumType Type { get; }
        bool ExpectsWeightedDatum { get; }
        DatumOpType OpType { get; }
        /// <summary>
        /// These are the operations whose results have to exist in CurrentResults before this one
        /// can process data.
        /// </summary>
        IList<DatumOpType> RequiredOps { get; }
        /// <summary>
        /// When this is false, the result needs the complete data set and cannot be updated one
        /// datum at a time.
        /// </summary>
        bool SupportsRollingCalc { get; }
        double Result { get; }

        void Reset();
        void Process(Datum d);
    }

    public interface IDatumOpResults : IEnumerable<DatumOpResult>
    {
        /// <summary>
        /// Results are keyed by both the operation and the datum type.
        /// </summary>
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
}
