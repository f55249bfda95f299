/*
 * Copies datum op results into a flat object with one nullable field per statistic. Initialise
 * always reads Min and Max as unweighted and reads every other statistic under the requested type.
 * It asks Has before Get, so an absent op becomes null instead of an exception. Each HasX property
 * says whether its value was filled, and each X property throws InvalidOperationException when it
 * was not; Count, LogCount and WeightsSum are not nullable and fall back to 0.
 */
using System;
using System.Linq;
using Dranoro.Supervisor.Core.Math.Processing;
using Dranoro.Supervisor.Core.Data;

namespace Dranoro.Supervisor.Core.Math.Legacy
{
    public class StatResults
    {
        /// <summary>
        /// True only when the constructor was given DatumType.Weighted; the parameterless
        /// constructor leaves it false.
        /// </summary>
        private bool _isWeighted;

        private int _count;

        public int Count { get { return _count; } }

        /// <summary>
        /// TopCutCount and LowerCutCount are never filled from the op results; they stay 0 unless a
        /// caller sets them.
        /// </summary>
        public int TopCutCount { get; set; }

        public int LowerCutCount { get; set; }

        private int _logCount;
        private double _weightsSum;

        /// <summary>
        /// Min and Max are always taken as unweighted, whatever type the object was built for.
        /// </summary>
        private double? _unweightedMin;
        private double? _unweightedMax;

        /// <summary>
        /// The remaining nullable fields hold statistics of the requested type; null means the
        /// source had no such op for that type.
        /// </summary>
        private double? _sum;
        private double? _populationMean;
        private double? _sampleVariance;
        private double? _standardDeviation;
        private double? _cv;
        private double? _logMean;
        private double? _logVariance;
        private double? _logEstimateMean;
        private double? _geometricMean;
        private double? _skewness;
        private double? _kurtosis;

        public double WeightsSum { get { return _weightsSum; } }
        public int LogCount { get { return _logCount; } }
        
        public bool HasUnweightedMin { get { return _unweightedMin.HasValue; } }
        /// <summary>
        /// Reading any of these value properties without first checking its Has property throws
        /// when the source lacked that op, for example Skewness on results built with only Count
        /// and Sum.
        /// </summary>
        public double UnweightedMin
        {
            get
            {
                if (!_unweightedMin.HasValue)
                    throw new InvalidOperationException("Min has not been set");
                else
                    return (double)_unweightedMin;
            }
        }

        public bool HasUnweightedMax { get { return _unweightedMax.HasValue; } }
        public double UnweightedMax
        {
            get
            {
                if (!_unweightedMax.HasValue)
                    throw new InvalidOperationException("Max has not been set");
                else
                    return (double)_unweightedMax;
            }
        }

        public bool HasSum { get { return _sum.HasValue; } }
        public double Sum
        {
            get
            {
                if (!_sum.HasValue)
                    throw new InvalidOperationException("Sum has not been set");
                else
                    return (double)_sum;
            }
        }

        public bool HasPopulationMean { get { return _populationMean.HasValue; } }
        public double PopulationMean
        {
            get
            {
                if (!_populationMean.HasValue)
                    throw new InvalidOperationException("PopulationMean has not been set");
                else
                    return (double)_populationMean;
            }
        }

        public bool HasSampleVariance { get { return _sampleVariance.HasValue; } }
        public double SampleVariance
        {
            get
            {
                if (!_sampleVariance.HasValue)
                    throw new InvalidOperationException("SampleVariance has not been set");
                else
                    return (double)_sampleVariance;
            }
        }

        public bool HasStandardDeviation { get { return _standardDeviation.HasValue; } }
        public double StandardDeviation
        {
            get
            {
                if (!_standardDeviation.HasValue)
                    throw new InvalidOperationException("StandardDeviation has not been set");
                else
                    return (double)_standardDeviation;
            }
        }

        public bool HasCV { get { return _cv.HasValue; } }
        public double CV
        {
            get
            {
                if (!_cv.HasValue)
                    throw new InvalidOperationException("CV has not been set");
                else
                    return (double)_cv;
            }
        }

        public bool HasLogMean { get { return _logMean.HasValue; } }
        public double LogMean
        {
            get
            {
                if (!_logMean.HasValue)
                    throw new InvalidOperationException("LogMean has not been set");
                else
                    return (double)_logMean;
            }
        }

        public bool HasLogVariance { get { return _logVariance.HasValue; } }
        public double LogVariance
        {
            get
            {
                if (!_logVariance.HasValue)
                    throw new InvalidOperationException("LogVariance has not been set");
                else
                    return (double)_logVariance;
            }
        }

        public bool HasLogEstimateMean { get { return _logEstimateMean.HasValue; } }
        public double LogEstimateMean
        {
            get
            {
                if (!_logEstimateMean.HasValue)
                    throw new InvalidOperationException("LogEstimateMean has not been set");
                else
                    return (double)_logEstimateMean;
            }
        }

        public bool HasGeometricMean { get { return _geometricMean.HasValue; } }
        public double GeometricMean
        {
            get
            {
                if (!_geometricMean.HasValue)
                    throw new InvalidOperationException("GeometricMean has not been set");
                else
                    return (double)_geometricMean;
            }
        }

        public bool HasSkewness { get { return _skewness.HasValue; } }
        public double Skewness
        {
            get
            {
                if (!_skewness.HasValue)
                    throw new InvalidOperationException("Skewness has not been set");
                else
                    return (double)_skewness;
            }
        }

        public bool HasKurtosis { get { return _kurtosis.HasValue; } }
        public double Kurtosis
        {
            get
            {
                if (!_kurtosis.HasValue)
                    throw new InvalidOperationException("Kurtosis has not been set");
                else
                    return (double)_kurtosis;
            }
        }

        public bool IsWeighted
        {
            get { return _isWeighted; }
        }

        /// <summary>
        /// Every value is copied into fields here as a double, so later changes to the source
        /// results are not seen.
        /// </summary>
        public StatResults(IDatumOpResults results, DatumType type)
        {
            Initialise(results, type);
        }

        /// <summary>
        /// Leaves every statistic unset: all Has properties are false, Count, LogCount and
        /// WeightsSum are 0, and IsWeighted is false.
        /// </summary>
        public StatResults()
        {
            
        }

        private void Initialise(IDatumOpResults results, DatumType type)
        {
            // Unweighted statistics are read first and the typed ones second; the two steps touch
            // separate fields, so their order does not change the result.
            _isWeighted = (type == DatumType.Weighted);
            InitialiseUnweightedStats(results);
            InitialiseTypedStats(results, type);
        }

        private void InitialiseUnweightedStats(IDatumOpResults results)
        {
            // Because DeserialisedDatumOpResults ignores the type for Min and Max, these fields
            // fill even when its results were stored as weighted.
            _unweightedMin = InitialiseStat(results, DatumOpType.Min, DatumType.Unweighted);
            _unweightedMax = InitialiseStat(results, DatumOpType.Max, DatumType.Unweighted);
        }

        private void InitialiseTypedStats(IDatumOpResults results, DatumType type)
        {
            // The nullable double is cast to int?, truncating any fraction, and a missing op gives
            // 0. Example: Count stored as 12.0 gives 12, but with a weighted
            // DeserialisedDatumOpResults and type Unweighted, Has fails and the count is 0.
            _count = (int?)InitialiseStat(results, DatumOpType.Count, type) ?? 0;
            _logCount = (int?)InitialiseStat(results, DatumOpType.LogCount, type) ?? 0;
            // A missing weights sum gives 0 rather than null, so WeightsSum never throws.
            _weightsSum = InitialiseStat(results, DatumOpType.WeightsSum, type) ?? 0;

            _sum = InitialiseStat(results, DatumOpType.Sum, type);
            _populationMean = InitialiseStat(results, DatumOpType.PopulationMean, type);
            _sampleVariance = InitialiseStat(results, DatumOpType.SampleVariance, type);
            _standardDeviation = InitialiseStat(results, DatumOpType.StandardDeviation, type);
            _cv = InitialiseStat(results, DatumOpType.CV, type);
            _logMean = InitialiseStat(results, DatumOpType.LogMean, type);
            _logVariance = InitialiseStat(results, DatumOpType.LogVariance, type);
            _logEstimateMean = InitialiseStat(results, DatumOpType.LogEstimateMean, type);
            _geometricMean = InitialiseStat(results, DatumOpType.GeometricMean, type);
            _skewness = InitialiseStat(results, DatumOpType.Skewness, type);
            _kurtosis = InitialiseStat(results, DatumOpType.Kurtosis, type);
        }

        /// <summary>
        /// Has guards the Get call, so for DeserialisedDatumOpResults a missing op returns null
        /// here instead of the DatumOpNotFoundException its Get would throw.
        /// </summary>
        private static double? InitialiseStat(IDatumOpResults results, DatumOpType op, DatumType type)
        {
            if (!results.Has(op, type))
                return null;

            return results.Get(op, type);
        }
    }
}
