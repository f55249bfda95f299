/*
 * Holds a finished histogram built from the builder's bins. It keeps the bins as a read-only
 * collection and takes the overall range from the first and last bins. It also sums the bin counts
 * into a total.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Dranoro.Supervisor.Core.Math.Histogram
{
    public class Histogram
    {
        public double Min { get; private set; }
        public double Max { get; private set; }
        public double Width { get; private set; }
        public double TotalCount { get; private set; }
        public ReadOnlyCollection<HistogramBin> Bins { get; private set; }

        /// <summary>
        /// A null or empty list gives a zero-range histogram with no bins, and TotalCount keeps its
        /// default of 0.
        /// </summary>
        public Histogram(List<HistogramBuilderBin> bins)
        {
            if (bins == null || !bins.Any())
            {
                CreateNullHistogram();
                return;
            }
            CreateHistogramFromBins(bins);
        }

        private void CreateNullHistogram()
        {
            Min = 0.0;
            Max = 0.0;
            Width = 0.0;
            Bins = new List<HistogramBin>().AsReadOnly();
        }

        private void CreateHistogramFromBins(List<HistogramBuilderBin> bins)
        {
            var firstBin = bins.First();
            var lastBin = bins.Last();
            Min = firstBin.Min;
            Max = lastBin.Max;
            // Width is read from the first bin alone, so it assumes the bins are evenly spaced.
            Width = firstBin.Max - firstBin.Min;
            // The list holds the same bin objects, so any later recalculation of them by the
            // builder shows here too.
            Bins = new List<HistogramBin>(bins).AsReadOnly();
            TotalCount = 0.0;
            // The total is a double because weighted adds can give fractional counts.
            bins.ForEach(bin => TotalCount += bin.Count);
        }
    }
}
