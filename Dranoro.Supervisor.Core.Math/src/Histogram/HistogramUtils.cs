using System;

namespace Dranoro.Supervisor.Core.Math.Histogram
{
    public static class HistogramUtils
    {
        public static int CalcIntervalCount(double numberOfValues)
        {
            if (numberOfValues <= 0)
            {
                return 0;
            }
            // Sturges-style rule using the natural log. E.g. 100 values give 1 + 3.322 × 4.605,
            // about 16.3, rounded to 16.
            return (int)System.Math.Round(1.0 + 3.322 * System.Math.Log(numberOfValues), MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// If there is more than a bucket's worth of range, we have as many buckets as range / width
        /// </summary>
        public static int CalcBinCount(double min, double max, double binWidth)
        {
            if (binWidth == 0.0)
            {
                //We have a set of identical values, but more than one value
                return 0;
            }
            // Truncates, so a partial final bucket is not counted.
            return (int)((max - min) / binWidth);
        }

        public static double CalcBinWidth(double min, double max, int intervalCount)
        {
            if (intervalCount <= 0.0)
            {
                return 0.0;
            }            
            // E.g. min 0, max 10 and 4 intervals give a width of 2.5.
            return (max - min) / intervalCount;
        }
    }
}
