/*
 * Fills histogram bins from values by asking a bin calculator which bin each value belongs to. The
 * constructor builds the bins once from the calculator's edges. Each Add either counts a value
 * into its bin or returns a status code. Reading Histogram then fills in the running totals and
 * percentages and wraps the same bins in a Histogram.
 */
using System.Collections.Generic;

namespace Dranoro.Supervisor.Core.Math.Histogram
{
    public class HistogramBuilder
    {
        /// <summary>
        /// These codes differ from the calculator's codes, so Add translates them. The calculator's
        /// AfterLastBin (-2) must not be confused with this InvalidValue (-2).
        /// </summary>
        public const int ValueAddedToBin = 0;
        public const int ValueExcluded = -1;
        public const int InvalidValue = -2;

        private readonly HistogramBinCalculatorStrategy _binCalculator;
        private readonly List<HistogramBuilderBin> _bins;
        /// <summary>
        /// The total of added values, or of their weights. Excluded and invalid values are not
        /// counted.
        /// </summary>
        private double _valueCount;

        public Histogram Histogram
        {
            // This getter recalculates on every read and overwrites the shared bins each time.
            get
            {
                var cumulativeCount = 0.0;
                foreach (var bin in _bins)
                {
                    cumulativeCount += bin.Count;
                    bin.CumulativeCount = cumulativeCount;
                    // Frequencies are percentages. For example, counts of 2 and 3 give frequencies
                    // of 40 and 60 and cumulative frequencies of 40 and 100.
                    bin.Frequency = _valueCount == 0.0 ? 0.0 : (bin.Count / _valueCount) * 100.0;
                    bin.CumulativeFrequency = _valueCount == 0.0 ? 0.0 : (bin.CumulativeCount / _valueCount) * 100.0;
                }
                return new Histogram(_bins);
            }
        }

        public HistogramBuilder(HistogramBinCalculatorStrategy binCalculator)
        {
            _binCalculator = binCalculator;
            _bins = CreateBins();
        }

        public int FindBinContainingValue(double value)
        {
            return _binCalculator.CalcBinIndex(value);
        }

        public int Add(double value)
        {
            int index = FindBinContainingValue(value);
            // A NaN value, or a calculator with no bins, is rejected here.
            if (index == HistogramBinCalculatorStrategy.InvalidValue)
            {
                return HistogramBuilder.InvalidValue;
            }
            if (index == HistogramBinCalculatorStrategy.BeforeFirstBin ||
                index == HistogramBinCalculatorStrategy.AfterLastBin)
            {
                return HistogramBuilder.ValueExcluded;
            }
            _valueCount++;
            _bins[index].Add(value);
            return HistogramBuilder.ValueAddedToBin;
        }

        public int Add(double value, double weight)
        {
            int index = FindBinContainingValue(value);
            if (index == HistogramBinCalculatorStrategy.InvalidValue)
            {
                return HistogramBuilder.InvalidValue;
            }
            if (index == HistogramBinCalculatorStrategy.BeforeFirstBin ||
                index == HistogramBinCalculatorStrategy.AfterLastBin)
            {
                return HistogramBuilder.ValueExcluded;
            }
            // The weight is added to both the total and the bin, so the percentages stay weighted.
            _valueCount += weight;
            _bins[index].Add(value, weight);
            return HistogramBuilder.ValueAddedToBin;
        }

        private List<HistogramBuilderBin> CreateBins()
        {
            var bins = new List<HistogramBuilderBin>();
            //We are using contiguous (a)->(b) (b)->(c) etc 
            var intervals = _binCalculator.CalcBinIntervals();
            // n + 1 edges give n bins. An empty edge list gives no bins, because the loop bound is
            // then -1.
            for (int i = 0; i < intervals.Count - 1; i++)
            {
                bins.Add(new HistogramBuilderBin(intervals[i], intervals[i + 1]));
            }
            return bins;
        }
    }
}
