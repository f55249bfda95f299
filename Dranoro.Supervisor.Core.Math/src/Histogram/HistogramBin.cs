using System;

namespace Dranoro.Supervisor.Core.Math.Histogram
{
    /// <summary>
    /// Frequencies are normalised so that they add to 1.0, and cumulative values include all bins
    /// below the current one.
    /// </summary>
    public interface HistogramBin
    {
        /// <summary>
        /// <para>Lower limit of the bin</para>
        /// </summary>
        double Min { get; }

        /// <summary>
        /// <para>Upper limit of the bin</para>
        /// </summary>
        double Max { get; }

        /// <summary>
        /// <para>Width of the bin</para>
        /// </summary>
        double Width { get; }

        /// <summary>
        /// <para>Number of counts in the bin</para>
        /// </summary>
        double Count { get; }

        /// <summary>
        /// <para>Cumulative Number of counts in the bin plus all bins below it</para>
        /// </summary>
        double CumulativeCount { get; }

        /// <summary>
        /// <para>Number of counts in the bin normalized to 1.0</para>
        /// </summary>
        double Frequency { get; }

        /// <summary>
        /// <para>Cumulative Frequency, Number of counts in the bin plus all bins below it normalized to 1.0</para>
        /// </summary>
        double CumulativeFrequency { get; }
    }

}
