/*
 * Rebuilds datum op results from a dictionary of text tokens and answers lookups by op and datum
 * type. BuildDatumOpResults stores one double per op whose enum name appears as a key, all under
 * the single weighted or unweighted type it is given. Has and Get treat Min and Max as type-free,
 * while every other op is found only when the asked type matches the stored one. Enumeration
 * yields each stored op with that stored type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Dranoro.Supervisor.Core.Data;
using Dranoro.Supervisor.Core.Math.Processing;

namespace Dranoro.Supervisor.Core.Math.Legacy
{
    public class DeserialisedDatumOpResults : IDatumOpResults
    {
        /// <summary>
        /// The one type under which all stored values except Min and Max are reported; it defaults
        /// to Unweighted and is set only by BuildDatumOpResults.
        /// </summary>
        private DatumType _type = DatumType.Unweighted;
        /// <summary>
        /// One value per op; each op is checked once in the builder, so Add never meets a duplicate
        /// key.
        /// </summary>
        private IDictionary<DatumOpType, double> _results = new Dictionary<DatumOpType, double>();

        public DatumType Type { get { return _type; } }

        private DeserialisedDatumOpResults()
        {
            
        }

        public static DeserialisedDatumOpResults BuildDatumOpResults(bool weighted, IDictionary<string, string> keyValueTokens)
        {
            var result = new DeserialisedDatumOpResults();
            result._type = (weighted) ? DatumType.Weighted : DatumType.Unweighted;

            if (keyValueTokens.ContainsKey(DatumOpType.Count.ToString()))
            {
                result._results.Add(DatumOpType.Count, Convert.ToDouble(keyValueTokens[DatumOpType.Count.ToString()]));
            }
            if (keyValueTokens.ContainsKey(DatumOpType.LogCount.ToString()))
            {
                result._results.Add(DatumOpType.LogCount, Convert.ToDouble(keyValueTokens[DatumOpType.LogCount.ToString()]));
            }
            if (keyValueTokens.ContainsKey(DatumOpType.Sum.ToString()))
            {
                result._results.Add(DatumOpType.Sum, Convert.ToDouble(keyValueTokens[DatumOpType.Sum.ToString()]));
            }
            if (keyValueTokens.ContainsKey(DatumOpType.PopulationMean.ToString()))
            {
                result._results.Add(DatumOpType.PopulationMean, Convert.ToDouble(keyValueTokens[DatumOpType.PopulationMean.ToString()]));
            }
            if (keyValueTokens.ContainsKey(DatumOpType.IncrementalPopulationMean.ToString()))
            {
                result._results.Add(DatumOpType.IncrementalPopulationMean, Convert.ToDouble(keyValueTokens[DatumOpType.IncrementalPopulationMean.ToString()]));
            }
            if (keyValueTokens.ContainsKey(DatumOpType.SampleVariance.ToString()))
            {
                result._results.Add(DatumOpType.SampleVariance, Convert.ToDouble(keyValueTokens[DatumOpType.SampleVariance.ToString()]));
            }
            if (keyValueTokens.ContainsKey(DatumOpType.StandardDeviation.ToString()))
            {
                result._results.Add(DatumOpType.StandardDeviation, Convert.ToDouble(keyValueTokens[DatumOpType.StandardDeviation.ToString()]));
            }
            if (keyValueTokens.ContainsKey(DatumOpType.CV.ToString()))
            {
                result._results.Add(DatumOpType.CV, Convert.ToDouble(keyValueTokens[DatumOpType.CV.ToString()]));
            }
            if (keyValueTokens.ContainsKey(DatumOpType.LogMean.ToString()))
            {
                result._results.Add(DatumOpType.LogMean, Convert.ToDouble(keyValueTokens[DatumOpType.LogMean.ToString()]));
            }
            if (keyValueTokens.ContainsKey(DatumOpType.LogVariance.ToString()))
            {
                result._results.Add(DatumOpType.LogVariance, Convert.ToDouble(keyValueTokens[DatumOpType.LogVariance.ToString()]));
            }
            if (keyValueTokens.ContainsKey(DatumOpType.LogEstimateMean.ToString()))
            {
                result._results.Add(DatumOpType.LogEstimateMean, Convert.ToDouble(keyValueTokens[DatumOpType.LogEstimateMean.ToString()]));
            }
            if (keyValueTokens.ContainsKey(DatumOpType.GeometricMean.ToString()))
            {
                result._results.Add(DatumOpType.GeometricMean, Convert.ToDouble(keyValueTokens[DatumOpType.GeometricMean.ToString()]));
            }
            if (keyValueTokens.ContainsKey(DatumOpType.Skewness.ToString()))
            {
                result._results.Add(DatumOpType.Skewness, Convert.ToDouble(keyValueTokens[DatumOpType.Skewness.ToString()]));
            }
            if (keyValueTokens.ContainsKey(DatumOpType.Kurtosis.ToString()))
            {
                result._results.Add(DatumOpType.Kurtosis, Convert.ToDouble(keyValueTokens[DatumOpType.Kurtosis.ToString()]));
            }
            // Min and Max use ConvertToDoubleSafely, so the text written for the extreme double
            // values still turns back into those extremes.
            if (keyValueTokens.ContainsKey(DatumOpType.Min.ToString()))
            {
                result._results.Add(DatumOpType.Min, ConvertToDoubleSafely(keyValueTokens[DatumOpType.Min.ToString()]));
            }
            if (keyValueTokens.ContainsKey(DatumOpType.Max.ToString()))
            {
                result._results.Add(DatumOpType.Max, ConvertToDoubleSafely(keyValueTokens[DatumOpType.Max.ToString()]));
            }
            if (keyValueTokens.ContainsKey(DatumOpType.WeightsSum.ToString()))
            {
                result._results.Add(DatumOpType.WeightsSum, Convert.ToDouble(keyValueTokens[DatumOpType.WeightsSum.ToString()]));
            }

            return result;
        }

        public bool Has(DatumOpType opType, DatumType type)
        {
            // Min and Max ignore the requested type, so a weighted store still answers Has(Min,
            // Unweighted) with true.
            if ((opType == DatumOpType.Min) || (opType == DatumOpType.Max))
                return _results.ContainsKey(opType);

            // Example: a store built with weighted set to true answers Has(Sum, Weighted) only
            // when Sum was in the tokens, and Has(Sum, Unweighted) is always false.
            return (_type == type) && _results.ContainsKey(opType);
        }

        public double Get(DatumOpType opType, DatumType type)
        {
            // Follows the same type rule as Has, but a failed check throws
            // DatumOpNotFoundException instead of returning false.
            if ((opType == DatumOpType.Min) || (opType == DatumOpType.Max))
            {
                if (!_results.ContainsKey(opType))
                    throw new DatumOpNotFoundException();
            }
            else
            {
                if (_type != type)
                    throw new DatumOpNotFoundException();
            }
            // An op of the matching type that was never stored falls through to the dictionary
            // indexer, which throws KeyNotFoundException.
            return _results[opType];
        }

        public IEnumerator<DatumOpResult> GetEnumerator()
        {
            // Order follows the dictionary's enumeration, and Min and Max are yielded under the
            // stored type like every other op.
            foreach (var kvp in _results)
            {
                yield return new DatumOpResult(kvp.Key, _type, kvp.Value);
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        
        /// <summary>
        /// Tries double.TryParse first, in the current culture. When that rejects the text, the
        /// text is compared with the string forms of double.MaxValue and double.MinValue, so those
        /// exact strings map back to the extremes. Any other unreadable text, null included, throws
        /// ArgumentException.
        /// </summary>
        private static double ConvertToDoubleSafely(string value)
        {
            double d = double.NaN;

            if (double.TryParse(value, out d))
            {
                return d;
            }
            if (value == double.MaxValue.ToString())
            {
                return double.MaxValue;
            }
            if (value == double.MinValue.ToString())
            {
                return double.MinValue;
            }
            
            throw new ArgumentException(string.Format("Cannot convert '{0}' to a double", value));
        }
    }
}
