/*
 * Maps values to equal-width bins between Min and Max and lists the bin edges. The constructor
 * derives the width from the range and interval count, then sets the count from that width.
 * CalcBinIndex sorts each value into a bin index or a negative code, and CalcBinIntervals gives
 * BinCount + 1 edges for the builder.
 */
using System;
using System.Collections.Generic;

namespace Dranoro.Supervisor.Core.Math.Histogram
{
    public class DefaultHistogramBinCalculator : HistogramBinCalculatorStrategy
    {
        public DefaultHistogramBinCalculator(double min, double max, int intervalCount)
        {
            Min = min;
            Max = max;
            // The width must be set before CalcBinCount runs, because that method reads BinWidth,
            // Min and Max.
            BinWidth = HistogramUtils.CalcBinWidth(min, max, intervalCount);
            BinCount = CalcBinCount(intervalCount);
        }

        public override int CalcBinIndex(double value)
        {
            if (value + Tolerance < Min)
            {
                return BeforeFirstBin;
            }
            if (value > Max + Tolerance)
            {
                return AfterLastBin;
            }
            if (double.IsNaN(value) || BinCount == 0)
            {
                return InvalidValue;
            }
            // For example, with Min 0, Max 10 and 4 intervals the width is 2.5, so the value 6
            // gives index 2.
            var index = (int)((value - Min) / BinWidth);
            // A value equal to Max, or within Tolerance above it, would get index BinCount, so it
            // is clamped into the last bin.
            return System.Math.Min(BinCount - 1, index);
        }

        public override List<double> CalcBinIntervals()
        {
            var values = new List<double>();
            if (BinWidth == 0.0)
            {
                return values;
            }
            values.Add(Min);
            // For example, 0 to 10 with 4 bins gives the edges 0, 2.5, 5, 7.5 and 10.
            for (int i = 1; i < BinCount; i++)
            {
                values.Add(Min + BinWidth * i);
            }
            // The last edge is set to Max directly rather than computed from the width, so
            // rounding cannot move it.
            values.Add(Max);
            return values;
        }

        private int CalcBinCount(int intervalCount)
        {
            // An empty or inverted range, or a zero interval count, leaves no bins.
            if (BinWidth <= 0.0 || (Max - Min) <= 0.0)
            {
                return 0;
            }
            return intervalCount;
        }
    }
}
