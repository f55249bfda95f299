/*
 * Maps an operation type to a new op for the given datum type. Each call builds a fresh object, so
 * the builder's dependency expansion and the processors never share op state between separate
 * requests. IncrementalPopulationMean has its own case here, though no preset set in DatumOpSet
 * lists it.
 */
using System;
using Dranoro.Supervisor.Core.Data;
using Dranoro.Supervisor.Core.Math.Processing.Operations;

namespace Dranoro.Supervisor.Core.Math.Processing
{
    internal class DatumOpFactory
    {
        public static IDatumOp Create(DatumOpType opType, DatumType type)
        {
            switch (opType)
            {
                case DatumOpType.Count:
                    return new CountOp(type);
                case DatumOpType.LogCount:
                    return new LogCountOp(type);
                case DatumOpType.Sum:
                    return new SumOp(type);
                case DatumOpType.PopulationMean:
                    return new PopulationMeanOp(type);
                case DatumOpType.IncrementalPopulationMean:
                    return new IncrementatlPopulationMeanOp(type);
                case DatumOpType.SampleVariance:
                    return new SampleVarianceOp(type);
                case DatumOpType.StandardDeviation:
                    return new StandardDeviationOp(type);
                case DatumOpType.CV:
                    return new CoefficientOfVariationOp(type);
                // The four log-based ops (LogMean, LogVariance, LogEstimateMean, GeometricMean)
                // are wrapped in IgnoreInvalidLogValueOpDecorator, while LogCount is created bare.
                case DatumOpType.LogMean:
                    return new IgnoreInvalidLogValueOpDecorator(new LogMeanOp(type));
                case DatumOpType.LogVariance:
                    return new IgnoreInvalidLogValueOpDecorator(new LogVarianceOp(type));
                case DatumOpType.LogEstimateMean: 
                    return new IgnoreInvalidLogValueOpDecorator(new LogEstimateMeanOp(type));
                case DatumOpType.GeometricMean: 
                    return new IgnoreInvalidLogValueOpDecorator(new GeometricMeanOp(type));
                case DatumOpType.Skewness: 
                    return new SkewnessOp(type);
                case DatumOpType.Kurtosis: 
                    return new KurtosisOp(type);
                case DatumOpType.Min:
                    return new MinOp(type);
                case DatumOpType.Max:
                    return new MaxOp(type);
                case DatumOpType.WeightsSum: 
                    return new WeightsSumOp(type);
                // Any op type not listed above yields null instead of an exception.
                default:
                    return null;
            }
        }
    }
}
