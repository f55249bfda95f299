/*
 * Loads the samples once and passes the same list through four reports in the order Main calls
 * them: histogram, batch statistics, grade-tonnage and kriging cross-validation. Each report
 * builds its own library objects from the list and only writes to the console, so the reports
 * share no state beyond the samples. Numbers are parsed and printed with the invariant culture, so
 * the CSV must use dots for decimals whatever the machine's locale.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Dranoro.Supervisor.Core.Data;
using Dranoro.Supervisor.Core.Math.GradeTonnage;
using Dranoro.Supervisor.Core.Math.Histogram;
using Dranoro.Supervisor.Core.Math.Legacy;
using Dranoro.Supervisor.Core.Math.Processing;
using Dranoro.Supervisor.Core.Math.Utils;
using Dranoro.Supervisor.Core.Math.Variography.CrossValidation;
using Dranoro.Supervisor.Core.Math.Variography.Gslib;
using Dranoro.Supervisor.Core.Math.Variography.Kna;

namespace StatisticsExample
{
    /// <summary>
    /// Reads drill-hole samples from a CSV (hole, x, y, z, grade; samples.csv beside the program
    /// unless a path is given) and prints a histogram, the batch statistics and a grade-tonnage
    /// table of the grades, then cross-validates the grades by kriging.
    /// </summary>
    internal class Program
    {
        /// <summary>
        /// For the grade-tonnage table each sample stands for one 5 m block of this density.
        /// </summary>
        private const double BlockVolume = 5 * 5 * 5;
        /// <summary>
        /// With BlockVolume of 125 m3 each sample's block weighs 125 × 2.7 = 337.5 t.
        /// </summary>
        private const double BlockDensity = 2.7;

        private static void Main(string[] args)
        {
            // Without an argument the file is looked for beside the executable, not in the current
            // working directory.
            string path = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "samples.csv");
            List<KnaData> samples = ReadSamples(path);
            // Holes are counted as distinct DrillHoleId values, so one hole's samples spread
            // across the file still count as a single hole.
            Console.WriteLine("{0} samples from {1} holes in {2}", samples.Count, samples.Select(s => s.DrillHoleId).Distinct().Count(), path);

            PrintHistogram(samples);
            PrintStatistics(samples);
            PrintGradeTonnage(samples);
            PrintCrossValidation(samples);
        }

        private static void PrintHistogram(List<KnaData> samples)
        {
            // Min and Max throw InvalidOperationException on an empty list, so a CSV with only a
            // header line stops here.
            double min = samples.Min(s => s.Value);
            double max = samples.Max(s => s.Value);
            // The bins span the grades' own minimum to maximum, and HistogramUtils picks how many
            // bins there are from the number of samples.
            var builder = new HistogramBuilder(new DefaultHistogramBinCalculator(min, max, HistogramUtils.CalcIntervalCount(samples.Count)));
            samples.ForEach(s => builder.Add(s.Value));

            Console.WriteLine();
            Console.WriteLine("Histogram of grade");
            Console.WriteLine("  from    to      count  freq %  cum %");
            foreach (var bin in builder.Histogram.Bins)
            {
                // The bar has one # per sample in the bin, so a bin with a count of 12 prints
                // twelve #.
                Console.WriteLine(Format("  {0,-7:F2} {1,-7:F2} {2,5}  {3,6:F1}  {4,5:F1}  {5}",
                    bin.Min, bin.Max, bin.Count, bin.Frequency, bin.CumulativeFrequency, new string('#', (int)bin.Count)));
            }
        }

        private static void PrintStatistics(List<KnaData> samples)
        {
            // Each grade is wrapped as a Datum, and the processor's results are then read back as
            // unweighted statistics.
            var processor = DatumOpProcessorFactory.Create(DatumOpSet.CreateWithAllUnweightedOps());
            processor.Process(samples.Select(s => new Datum(s.Value)).ToList());
            var stats = new StatResults(processor.Results, DatumType.Unweighted);

            Console.WriteLine();
            Console.WriteLine("Statistics of grade");
            Console.WriteLine(Format("  count {0}, min {1:F2}, max {2:F2}", stats.Count, stats.UnweightedMin, stats.UnweightedMax));
            Console.WriteLine(Format("  mean {0:F4}, variance {1:F4}, std dev {2:F4}, CV {3:F4}",
                stats.PopulationMean, stats.SampleVariance, stats.StandardDeviation, stats.CV));
            Console.WriteLine(Format("  geometric mean {0:F4}, log mean {1:F4}, log variance {2:F4}",
                stats.GeometricMean, stats.LogMean, stats.LogVariance));
            Console.WriteLine(Format("  skewness {0:F4}, kurtosis {1:F4}", stats.Skewness, stats.Kurtosis));
        }

        private static void PrintGradeTonnage(List<KnaData> samples)
        {
            // Each sample becomes one block with a single grade, so the report has one grade
            // column, which MeanGradeAt(0) reads.
            var blocks = samples.Select(s => Tuple.Create(new[] { s.Value }, new BlockInfo(BlockVolume, BlockDensity)));
            // The cut-offs run from 0.0 to 2.0 in steps of 0.5, giving five rows.
            var report = GradeTonnageReportCalculator.Calculate(new[] { 0.0, 0.5, 1.0, 1.5, 2.0 }, blocks, true);

            Console.WriteLine();
            Console.WriteLine(Format("Grade-tonnage (each sample a {0} m3 block at {1} t/m3)", BlockVolume, BlockDensity));
            Console.WriteLine("  cut-off  volume m3  tonnes   mean grade");
            foreach (var result in report.Results)
            {
                Console.WriteLine(Format("  {0,7:F2}  {1,9:F0}  {2,7:F1}  {3,10:F4}",
                    result.CutOff, result.Volume, result.Tonnes, result.MeanGradeAt(0)));
            }
        }

        /// <summary>
        /// Kriges each sample from up to 8 others within 60 m, on a variogram of nugget 0.2 and one
        /// spherical structure of sill 0.8 and range 60 m.
        /// </summary>
        private static void PrintCrossValidation(List<KnaData> samples)
        {
            var data = new CrossValDataSet(samples);
            // The trimming limits of ±1e20 lie far beyond any grade value.
            var parameters = new CrossValParameters
            {
                BlockParams = new KnaBlockParams(new Point3d(0, 0, 0), new Size3<int>(1, 1, 1), new Size3<double>(1, 1, 1)),
                SearchParams = new CrossValSearchParameters(2, 8, 0, 60, 60, 60, 0, 0, 0, false),
                LowerTrimmingLimit = -1e20,
                UpperTrimmingLimit = 1e20
            };
            // A nugget of 0.2 plus the spherical structure's sill of 0.8 gives a total sill of
            // 1.0.
            var variogram = new GslibVariogram { Nugget = 0.2 };
            variogram.Add(new GslibStructure(GslibStructureType.Spherical, 0.8, 0, 0, 0, 60, 60, 60));

            // Only the summary is used; the estimate for each sample is not printed.
            var summary = CrossValCalculator.Calculate(data, parameters, variogram).SummaryStats;

            Console.WriteLine();
            Console.WriteLine("Cross validation (each sample kriged from its neighbours)");
            Console.WriteLine(Format("  estimated {0} of {1} samples", summary.Basic.NumberOfEstimatedPoints, summary.Basic.NumberOfSamples));
            // When Extra is null, only the counts of estimated points and samples are printed.
            if (summary.Extra != null)
            {
                var extra = summary.Extra;
                Console.WriteLine(Format("  mean of true {0:F4}, of estimates {1:F4}; variance of true {2:F4}, of estimates {3:F4}",
                    extra.MeanOfTrueSamples, extra.MeanOfEstimates, extra.VarianceOfTrueSamples, extra.VarianceOfEstimates));
                Console.WriteLine(Format("  mean error {0:F4}, mean absolute error {1:F4}, mean squared error {2:F4}",
                    extra.MeanError, extra.MeanAbsoluteError, extra.MeanSquaredError));
                Console.WriteLine(Format("  mean kriging variance {0:F4}; standardised error mean {1:F4}, sd {2:F4}",
                    extra.MeanKrigedVariance, extra.MeanStandardError, extra.SdStandardError));
                Console.WriteLine(Format("  true on estimate: slope {0:F4}, intercept {1:F4}, correlation {2:F4}",
                    extra.TrueToEstimateRegression.RegressionCoeffientM, extra.TrueToEstimateRegression.RegressionConstantC,
                    extra.TrueToEstimateRegression.Correlation));
            }
        }

        /// <summary>
        /// Every non-blank row needs at least five comma-separated fields, because f[1] to f[4] are
        /// parsed. A shorter row throws IndexOutOfRangeException, and a field that is not a number
        /// throws FormatException. Lines holding only whitespace are skipped, and fields are split
        /// on every comma with no handling of quotes.
        /// </summary>
        private static List<KnaData> ReadSamples(string path)
        {
            // The first line holds the column names.
            return File.ReadAllLines(path).Skip(1)
                .Where(line => line.Trim().Length > 0)
                .Select(line => line.Split(','))
                .Select(f => new KnaData(f[0], Parse(f[1]), Parse(f[2]), Parse(f[3]), Parse(f[4])))
                .ToList();
        }

        /// <summary>
        /// A dot is the decimal separator here whatever the machine's culture, so a grade of 1.25
        /// reads as 1.25 on every machine.
        /// </summary>
        private static double Parse(string text)
        {
            return double.Parse(text, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Output uses the invariant culture too, so the console shows dots as decimal separators,
        /// matching the input.
        /// </summary>
        private static string Format(string format, params object[] args)
        {
            return string.Format(CultureInfo.InvariantCulture, format, args);
        }
    }
}
