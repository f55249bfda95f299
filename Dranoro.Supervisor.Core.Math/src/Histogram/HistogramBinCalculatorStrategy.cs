/*
 * Base for bin calculators. A subclass sets the range, count and width, maps a value to a bin
 * index or a negative code, and lists the bin edges.
 */
using System.Collections.Generic;

namespace Dranoro.Supervisor.Core.Math.Histogram
{
    public abstract class HistogramBinCalculatorStrategy
    {
        public virtual double Min { get; protected set; }
        public virtual double Max { get; protected set; }
        public virtual int BinCount { get; protected set; }
        public virtual double BinWidth { get; protected set; }

        /// <summary>
        /// Lets a value just outside Min or Max still fall into the first or last bin.
        /// </summary>
        public static double Tolerance = 0.000001;
        /// <summary>
        /// All three codes are negative, so they never clash with a valid index from 0 to BinCount
        /// - 1.
        /// </summary>
        public static int BeforeFirstBin = -1;
        public static int AfterLastBin = -2;
        public static int InvalidValue = -3;

        protected HistogramBinCalculatorStrategy() { }

        public abstract int CalcBinIndex(double value);
        public abstract List<double> CalcBinIntervals();
    }
}
