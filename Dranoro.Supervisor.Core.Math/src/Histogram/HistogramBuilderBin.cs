/*
 * A single histogram bin with fixed edges and a count. The builder adds values into it and later
 * fills in the cumulative count and the percentages.
 */
namespace Dranoro.Supervisor.Core.Math.Histogram
{
    public class HistogramBuilderBin : HistogramBin
    {
        public double Min { get; private set; }
        public double Max { get; private set; }
        public double Width { get { return Max - Min; } }

        public double Count { get; set; }
        public double CumulativeCount { get; set; }
        public double Frequency { get; set; }
        public double CumulativeFrequency { get; set; }

        public HistogramBuilderBin(double min, double max)
        {
            Min = min;
            Max = max;
            Count = 0.0;
            CumulativeCount = 0.0;
            Frequency = 0.0;
            CumulativeFrequency = 0.0;
        }

        /// <summary>
        /// The value itself is ignored. Only the count grows, by one for each call.
        /// </summary>
        public void Add(double value)
        {
            Count += 1.0;
        }

        public void Add(double value, double weight)
        {
            // Weights can be fractional, so the count is a double.
            Count += weight;
        }
    }
}
