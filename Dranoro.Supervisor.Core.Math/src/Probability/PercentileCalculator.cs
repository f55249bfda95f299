using System;
using System.Collections.Generic;
using System.Linq;
using Dranoro.Supervisor.Core.Data;
using Dranoro.Supervisor.Core.Math.Legacy;
using Dranoro.Supervisor.Core.Math.Processing;

namespace Dranoro.Supervisor.Core.Math.Probability
{
    /// <summary>
    /// PercentileCalculator has methods used to calculate the distribution for given percentiles and their associated value. 
    /// </summary>
    public static class PercentileCalculator
    {
        /// <summary>
        /// Public static, not const, so any caller can change these tolerances and bounds for
        /// everyone.
        /// </summary>
        public static decimal DecimalTolerance = 0.000000000001M;
        public static decimal PercentileMin = 0;
        public static decimal PercentileMax = 100;
        public static double DoubleTolerance = 0.00000001;
        public const int InvalidIndex = -1;


        private class WeightedDataStats
        {
            public int Count { get; set; }
            public decimal WeightsSum { get; set; }
        }

        /// <summary>
        /// Uses the count and weights sum to calculate a percentile value for the passed in items.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="percentiles"></param>
        public static IList<double> CalculatePercentiles(IEnumerable<Datum> data, IList<decimal> percentiles)
        {
            var percentileResults = new List<double>();
            if (DatumExtensions.IsWeighted(data))
            {
                var stats = CalcWeightedStats(data);
                foreach (var percentile in percentiles)
                {
                    percentileResults.Add(CalcValueAtPercentileForWeightedData(data, stats, percentile));
                }
                return percentileResults;
            }

            // Unweighted percentile lookups index into the data by position, so the data is
            // expected to be sorted.
            var itemCount = data.Count();
            foreach (var percentile in percentiles)
            {
                percentileResults.Add(
                    CalcValueAtPercentileForUnweightedData(data, itemCount, percentile));
            }
            return percentileResults;
        }

        /// <summary>
        /// Checks if the percentile falls in the required range.
        /// </summary>
        public static bool ValidatePercentile(decimal percentile)
        {
            return percentile >= PercentileMin && percentile <= PercentileMax;
        }

        /// <summary>
        /// Calculate the value of the item at the given percentile.
        /// </summary>
        public static double CalcValueAtPercentile(IEnumerable<Datum> data, decimal percentile)
        {
            if (!data.IsWeighted())
            {
                return CalcValueAtPercentileForUnweightedData(data, data.Count(), percentile);
            }

            var stats = CalcWeightedStats(data);
            return CalcValueAtPercentileForWeightedData(data, stats, percentile);
        }

        /// <summary>
        /// Finds the item in the list at the given percentile and returns its percentile value.
        /// 
        /// For unweightd data, this is simply the index of the item when the data is sorted (Descending), computed 
        /// to a percentile.
        /// 
        /// For weighted datum, this is the 'index' of the item in the datum list computed from the weights of the
        /// items as if they were a count of the item.
        /// e.g. {(1,x),(2,y),(100,z)} is like the list of items {1,1,1,1,1,1,1, 2,2, ... , 100,100} so 
        /// x is as if at index 0, y is index 7, z is index 10 and the percentile of y would be 
        /// 15/120*100 -> 12.5
        /// </summary>
        public static decimal CalcPercentileForValue(IEnumerable<Datum> data, double value)
        {
            if (!data.IsWeighted())
            {
                return CalcPercentileForUnweightedData(data, value);
            }
            return CalcPercentileForWeightedData(data, value);
        }

        /// <summary>
        /// Calculates what the percentile would be if the given index was the index in a list
        /// of the given size.
        /// </summary>
        public static decimal CalcPercentileFromIndex(int index, int itemCount)
        {
            if (itemCount < 0)
            {
                throw new ArgumentException(string.Format("itemCount ({0}) cannot be negative.", itemCount));
            }
            // Only the upper bound is checked here; a negative index slips through and yields a
            // percentile of 0 or below.
            if (index >= itemCount)
            {
                throw new ArgumentException(string.Format("index ({0}) cannot be greater than itemCount ({1}).", index, itemCount));
            }
            // Percentiles are one-based: with 4 items, index 0 maps to 25 and index 3 to 100.
            return (ConvertIndexToPercentile(index) / itemCount) * 100;
        }

        /// <summary>
        /// Finds the nearest index into a list of count (itemCount) items
        /// at the given percentile.
        /// Two parameters are needed to describe the position if the index
        /// falls between items:
        /// The rounding flag dictates if the resulting index should round up,
        /// round down or round to the nearest item.
        /// For example, if the re is no item corresponding exactly to 95 percentile,
        /// there is a need to round off to the index of the nearest item
        /// (which might be just below or above the 95 percentile).
        /// </summary>
        public static int FindIndex(int itemCount, decimal percentile, IndexRounding rounding)
        {
            if (itemCount < 0)
            {
                throw new ArgumentException(string.Format("Item count ({0}) cannot be negative.", itemCount));
            }
            if (itemCount == 0)
            {
                return InvalidIndex;
            }
            if (!ValidatePercentile(percentile))
            {
                throw new ArgumentException(string.Format("Percentile ({0}) must lie in the range [{1},{2}].",
                    percentile, PercentileMin, PercentileMax));
            }

            switch (rounding)
            {
                case PercentileCalculator.IndexRounding.Nearest:
                    return FindNearestIndex(itemCount, percentile);
                case PercentileCalculator.IndexRounding.NearestGreaterThan:
                    return FindNearestIndexGreaterThan(itemCount, percentile);
                case PercentileCalculator.IndexRounding.NearestLessthan:
                    return FindNearestIndexLessThan(itemCount, percentile);
                // An unrecognised rounding mode falls back to the first item.
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Calculates the value at the requested percentile by interpolating against the 
        /// values of the two prvided percentiles depending upon how close these percentiles are.
        /// This interpolation is done in a linear fashion.
        /// </summary>
        public static double InterpolateValue(decimal percentile1, double value1, decimal percentile2, double value2, decimal requiredPercentile)
        {
            decimal minPercentile = System.Math.Min(percentile1, percentile2);
            decimal maxPercentile = System.Math.Max(percentile1, percentile2);
            decimal minValue = (decimal)System.Math.Min(value1, value2);
            decimal maxValue = (decimal)System.Math.Max(value1, value2);
            decimal percentileRange = maxPercentile - minPercentile;
            // Two points at almost the same percentile give no slope, so the midpoint of their
            // values is used instead.
            if (percentileRange < DecimalTolerance)
            {
                //Percentiles are the same, we are in a degenerate case.
                return (double)((minValue + maxValue) / 2.0M);
            }
            // Pairs the lower percentile with the lower value whatever order the arguments come
            // in, so the inputs must rise together. E.g. (25,10),(50,20) at 40 gives 16.
            return (double)(minValue + (maxValue - minValue) * ((requiredPercentile - minPercentile) / percentileRange));
        }

        /// <summary>
        /// Calculates the percentile corresponding to the given value by interpolating
        /// linearly the inme filling the two percentiles and their corresponding values.
        /// </summary>
        public static decimal InterpolatePercentile(decimal percentile1, double value1, decimal percentile2, double value2, double requiredValue)
        {
            double minPercentile = (double)System.Math.Min(percentile1, percentile2);
            double maxPercentile = (double)System.Math.Max(percentile1, percentile2);
            double minValue = System.Math.Min(value1, value2);
            double valueRange = System.Math.Max(value1, value2) - minValue;
            if (valueRange < DoubleTolerance)
            {
                //We are in the degenerate case in which Value1 and Value2 are the same.
                return (decimal)((minPercentile + maxPercentile) / 2.0);
            }
            // E.g. percentiles 25 and 50, values 10 and 20, required value 16 gives 40.
            return (decimal)((minPercentile + (maxPercentile - minPercentile) * ((requiredValue - minValue) / valueRange)));
        }

        /// <summary>
        /// Makes sure that the provided index falls within the range of the provided
        /// max index.
        /// </summary>
        private static int ClampIndex(int index, int maxIndex)
        {
            return System.Math.Max(0, System.Math.Min(index, maxIndex));
        }

        /// <summary>
        /// Converts provided one-based index to a zero-based index for convenience.
        /// </summary>
        private static int ConvertToZeroBasedIndex(int index)
        {
            return index - 1;
        }

        /// <summary>
        /// The provided index is a zero-based one, whereas the percentile this represents
        /// is a 1-based one. Therefore we cal 1.0 to the index to obtain the corresponding
        /// 1-based percentile.
        /// </summary>
        private static decimal ConvertIndexToPercentile(int index)
        {
            return index + decimal.One;
        }

        /// <summary>
        /// Find the nearest index in a list of itemCount items corresponding to the given
        /// percentile value.
        /// </summary>
        private static int FindNearestIndex(int itemCount, decimal percentile)
        {
            // Rounds the one-based position, then makes it zero-based. E.g. 4 items at 30% gives
            // 1.2, rounded to 1, so index 0.
            int lowIndex = ConvertToZeroBasedIndex((int)System.Math.Round((percentile / 100.0m) * itemCount, MidpointRounding.AwayFromZero));
            // Clamping maps 0% to index 0 instead of -1.
            return ClampIndex(lowIndex, itemCount - 1);
        }

        /// <summary>
        /// Find the index in the list of itemCount items of the nearest item whose percentile is less than,
        /// but not greater than the given percentile.
        /// </summary>
        private static int FindNearestIndexLessThan(int itemCount, decimal percentile)
        {
            var index = FindNearestIndex(itemCount, percentile);
            if (CalcPercentileFromIndex(index, itemCount) > percentile)
            {
                index -= 1;
            }
            return ClampIndex(index, itemCount - 1);
        }

        /// <summary>
        /// Find the index in the list of itemCount items of the nearest item whose percentile is greater than,
        /// but not less than the given percentile.
        /// i.e. will the given percentile be a part of this index? If so, go up.
        /// </summary>
        private static int FindNearestIndexGreaterThan(int itemCount, decimal percentile)
        {
            var index = FindNearestIndex(itemCount, percentile);
            if (CalcPercentileFromIndex(index, itemCount) < percentile)
            {
                index += 1;
            }
            return ClampIndex(index, itemCount - 1);
        }

        private static WeightedDataStats CalcWeightedStats(IEnumerable<Datum> data)
        {
            var processor = DatumOpProcessorFactory.Create(
                              new DatumOpSet 
                              { 
                                  new DatumOpDefinition(DatumOpType.Count, DatumType.Weighted),
                                  new DatumOpDefinition(DatumOpType.WeightsSum, DatumType.Weighted)
                              });

            processor.Process(data);

            var results = processor.Results;
            var stats = new WeightedDataStats
            {
                Count = (int)results.Get(DatumOpType.Count, DatumType.Weighted),
                WeightsSum = (decimal)results.Get(DatumOpType.WeightsSum, DatumType.Weighted)
            };
            return stats;
        }

        private static decimal CalcPercentileForUnweightedData(IEnumerable<Datum> data, double value)
        {
            var itemCount = data.Count();
            if (itemCount == 0)
            {
                return decimal.Zero;
            }
            var firstDatum = data.First();
            if (value < firstDatum.Value)
            {
                //The value is below the smallest value in the list
                return decimal.Zero;
            }
            var consumed = 0;
            var currentValue = 0.0;
            var previousValue = 0.0;
            foreach (var datum in data)
            {
                currentValue = datum.Value;
                if (currentValue > value)
                {
                    break;
                }
                previousValue = currentValue;
                consumed++;
            }
            if (consumed == itemCount)
            {
                //We are at the very end of the table
                return 100.0m;
            }
            //We need to interpolate the result
            var percentile1 = CalcPercentileFromIndex(consumed - 1, itemCount);
            var percentile2 = CalcPercentileFromIndex(consumed, itemCount);
            // The arguments are passed crosswise, but InterpolatePercentile sorts both pairs, so
            // the order has no effect.
            return InterpolatePercentile(percentile2, previousValue, percentile1, currentValue, value);
        }

        private static decimal CalcPercentileForWeightedData(IEnumerable<Datum> data, double value)
        {
            var stats = CalcWeightedStats(data);
            if (stats.Count == 0)
            {
                return decimal.Zero;
            }
            var firstDatum = data.First();            
            if (value < firstDatum.Value) 
            {
                //The value is below the smallest value in the list
                return decimal.Zero;
            }
            var consumed = 0;
            Datum currentDatum = null;
            Datum previousDatum = null;
            decimal weightSum = 0.0m;
            foreach (var datum in data)
            {
                currentDatum = datum;
                if (currentDatum.Value > value)
                {
                    break;
                }
                previousDatum = currentDatum;
                weightSum += (decimal)datum.Weight;
                consumed++;
            }
            // Every datum is at or below the value, so it sits at the top of the table.
            if (consumed == stats.Count)
            {
                //We are at the very end of the table
                return 100.0m;
            }
            //We need to interpolate the result
            var percentile1 = weightSum / stats.WeightsSum * 100;
            var percentile2 = (weightSum + (decimal)currentDatum.Weight) / stats.WeightsSum * 100;
            // previousDatum cannot be null here, because the first datum is at or below the value
            // and so is always consumed.
            return InterpolatePercentile(percentile1, previousDatum.Value, percentile2, currentDatum.Value, value);
        }

        private static double CalcValueAtPercentileForUnweightedData(IEnumerable<Datum> data, int itemCount, decimal percentile)
        {
            if (itemCount == 0)
            {
                return 0.0;
            }
            // These two indexes bracket the percentile; when both point to the same item, the
            // degenerate branch returns that item's value.
            var entry1 = PercentileCalculator.FindIndex(itemCount, percentile, PercentileCalculator.IndexRounding.NearestLessthan);
            var entry2 = PercentileCalculator.FindIndex(itemCount, percentile, PercentileCalculator.IndexRounding.NearestGreaterThan);
            var percentile1 = CalcPercentileFromIndex(entry1, itemCount);
            var percentile2 = CalcPercentileFromIndex(entry2, itemCount);
            var value1 = data.ElementAt(entry1).Value;
            var value2 = data.ElementAt(entry2).Value;
            return PercentileCalculator.InterpolateValue(percentile1, value1, percentile2, value2, percentile);
        }

        private static double CalcValueAtPercentileForWeightedData(IEnumerable<Datum> data, WeightedDataStats stats, decimal percentile)
        {
            if (stats.Count == 0)
            {
                return 0;
            }
            // Handled separately because the loop below only breaks on a weight strictly greater
            // than the required weight, which the total never exceeds.
            if (percentile == 100.0m)
            {
                return data.Last().Value;
            }
            var currentDatum = data.First();
            var previousDatum = currentDatum;            
            decimal accumulatedWeight = 0.0m;
            // Converts the percentile to the target running weight. E.g. a total of 120 at 12.5%
            // gives 15.
            var requiredWeight = stats.WeightsSum / 100 * percentile;
            foreach (var datum in data)
            {
                currentDatum = datum;
                accumulatedWeight += (decimal)currentDatum.Weight;
                if (accumulatedWeight > requiredWeight)
                {
                    break;
                }
                previousDatum = datum;
            }

            // The weight is used as the y axis here, not the percentile; only the ratio matters,
            // so the result is the same.
            return InterpolateValue(accumulatedWeight - (decimal)currentDatum.Weight, previousDatum.Value, accumulatedWeight, currentDatum.Value, requiredWeight);
        }

        public enum IndexRounding
        {
            Nearest,
            NearestLessthan,
            NearestGreaterThan,
        }
    }
}
