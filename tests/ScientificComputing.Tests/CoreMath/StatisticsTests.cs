/*
 * Exercises the statistics library: histograms, grade-tonnage reports, batch and rolling datum-op
 * processors, restored results, percentiles and empirical distributions, together with the inputs
 * each one refuses. The batch tests go through BatchStats, which runs a processor holding every op
 * over the data and wraps the results in StatResults for one weighting. That lets the same data be
 * read back as weighted or unweighted. Expected values are worked out by hand, so the asserts also
 * serve as worked examples.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dranoro.Supervisor.Core.Data;
using Dranoro.Supervisor.Core.Math.GradeTonnage;
using Dranoro.Supervisor.Core.Math.Histogram;
using Dranoro.Supervisor.Core.Math.Legacy;
using Dranoro.Supervisor.Core.Math.Probability;
using Dranoro.Supervisor.Core.Math.Processing;
using Xunit;

namespace ScientificComputing.Tests.CoreMath
{
    public class StatisticsTests
    {
        static IEnumerable<Datum> Values(params double[] values)
        {
            // Materialised with ToList so the data can be enumerated more than once.
            return values.Select(v => new Datum(v)).ToList();
        }

        static StatResults BatchStats(IEnumerable<Datum> data, DatumType type)
        {
            // The processor computes every op; the type argument only chooses which weighting
            // StatResults reads back.
            var processor = DatumOpProcessorFactory.Create(DatumOpSet.CreateWithAllOps());
            processor.Process(data);
            return new StatResults(processor.Results, type);
        }

        [Fact]
        public void Histogram_CountsValuesIntoBinsWithPercentFrequencies()
        {
            // The range 0 to 10 in 5 bins gives width 2. The value 1 falls in [0,2), both 3s in
            // [2,4) and 5 in [4,6). Both 9.99 and 10 land in the last bin, so the top edge is
            // included.
            var builder = new HistogramBuilder(new DefaultHistogramBinCalculator(0, 10, 5));
            foreach (var v in new[] { 1, 3, 3, 5, 9.99, 10 })
            {
                Assert.Equal(HistogramBuilder.ValueAddedToBin, builder.Add(v));
            }

            var histogram = builder.Histogram;
            Assert.Equal(new[] { 1.0, 2, 1, 0, 2 }, histogram.Bins.Select(b => b.Count));
            Assert.Equal(6, histogram.TotalCount);
            // Frequency is a percentage of the total: 2 of 6 gives 33.33.
            Assert.Equal(100.0 / 3, histogram.Bins[1].Frequency, 6);
            // The cumulative count through bin 2 is 1+2+1 = 4.
            Assert.Equal(4, histogram.Bins[2].CumulativeCount);
            Assert.Equal(16, HistogramUtils.CalcIntervalCount(100));
        }

        [Fact]
        public void GradeTonnage_SumsTonnesAndVolumeAndWeightsGradesByTonnesPerCutOff()
        {
            // Tonnes per block are volume times density: 10·2 = 20, 10·1.5 = 15 and 5·2 = 10.
            var blocks = new[]
            {
                Tuple.Create(new[] { 1.0 }, new BlockInfo(10, 2)),
                Tuple.Create(new[] { 3.0 }, new BlockInfo(10, 1.5)),
                Tuple.Create(new[] { 5.0 }, new BlockInfo(5, 2)),
            };

            // The cut-offs are given out of order (4, 0, 2) and are looked up by value below. True
            // selects the inclusive setting, which the exclusive test later contrasts; here no
            // grade equals a cut-off.
            var report = GradeTonnageReportCalculator.Calculate(new[] { 4.0, 0, 2 }, blocks, true);

            var results = report.Results.ToDictionary(r => r.CutOff);
            Assert.Equal(3, results.Count);
            // At cut-off 0 every block counts: 45 t and 25 volume, with grade (1·20+3·15+5·10)/45
            // = 115/45.
            Assert.Equal(45, results[0].Tonnes, 9);
            Assert.Equal(25, results[0].Volume, 9);
            Assert.Equal(115.0 / 45, results[0].MeanGradeAt(0), 9);
            // At 2 the grade-1 block drops out: 25 t, with mean (3·15+5·10)/25 = 3.8.
            Assert.Equal(25, results[2].Tonnes, 9);
            Assert.Equal(15, results[2].Volume, 9);
            Assert.Equal(3.8, results[2].MeanGradeAt(0), 9);
            // At 4 only the grade-5 block remains.
            Assert.Equal(10, results[4].Tonnes, 9);
            Assert.Equal(5, results[4].Volume, 9);
            Assert.Equal(5, results[4].MeanGradeAt(0), 9);
        }

        [Fact]
        public void BatchStatistics_ComputeEveryStatisticForEachWeighting()
        {
            // Sum 40 and mean 5; the squared deviations sum to 9+1+1+1+0+0+4+16 = 32, so the
            // sample variance is 32/7.
            var stats = BatchStats(Values(2, 4, 4, 4, 5, 5, 7, 9), DatumType.Unweighted);
            Assert.Equal(8, stats.Count);
            Assert.Equal(40, stats.Sum, 9);
            Assert.Equal(5, stats.PopulationMean, 9);
            Assert.Equal(32.0 / 7, stats.SampleVariance, 9);
            Assert.Equal(System.Math.Sqrt(32.0 / 7), stats.StandardDeviation, 9);
            // Skewness and kurtosis are checked to only 5 and 6 decimal places.
            Assert.Equal(0.81849, stats.Skewness, 5);
            Assert.Equal(0.940625, stats.Kurtosis, 6);
            // The geometric mean is the 8th root of the product 2·4·4·4·5·5·7·9 = 201600.
            Assert.Equal(System.Math.Pow(201600, 1.0 / 8), stats.GeometricMean, 9);
            Assert.Equal(2, stats.UnweightedMin);
            Assert.Equal(9, stats.UnweightedMax);

            // Unweighted ops ignore the weights of weighted data.
            var weighted = new[] { new Datum(1, 1), new Datum(3, 3) };
            // Weighted mean (1·1+3·3)/4 = 2.5, with weights summing to 4; read as unweighted, the
            // same data gives (1+3)/2 = 2.
            Assert.Equal(2.5, BatchStats(weighted, DatumType.Weighted).PopulationMean, 9);
            Assert.Equal(4, BatchStats(weighted, DatumType.Weighted).WeightsSum, 9);
            Assert.Equal(2, BatchStats(weighted, DatumType.Unweighted).PopulationMean, 9);

            // With no positive value the geometric mean is 0, weighted or not.
            Assert.Equal(0, BatchStats(Values(-1, 0), DatumType.Unweighted).GeometricMean);
            Assert.Equal(0, BatchStats(new[] { new Datum(-1, 1), new Datum(0, 2) }, DatumType.Weighted).GeometricMean);
        }

        [Fact]
        public void RunningStatistics_GiveAFreshSnapshotAfterEachDatum()
        {
            // Only the rolling ops are allowed here; CreateRolling refuses a non-rolling set, as
            // the rules test shows.
            var rolling = DatumOpProcessorFactory.CreateRolling(DatumOpSet.CreateWithAllUnweightedRollingOps());
            rolling.Accumulate(new Datum(2));
            // Results read after the first datum still show a mean of 2 after more data arrives,
            // so each Results read is its own snapshot.
            var first = rolling.Results;
            rolling.Accumulate(new Datum(4));
            rolling.Accumulate(new Datum(6));
            Assert.Equal(2, first.Get(DatumOpType.PopulationMean, DatumType.Unweighted));
            Assert.Equal(4, rolling.Results.Get(DatumOpType.PopulationMean, DatumType.Unweighted), 9);
            // Over 2, 4 and 6 the mean is 4 and the sample variance is (4+0+4)/2 = 4.
            Assert.Equal(4, rolling.Results.Get(DatumOpType.SampleVariance, DatumType.Unweighted), 9);

            // Count includes every value, while min and max end at -1 and 7.
            var minMax = new MinMaxAccumulator();
            foreach (var v in new[] { 3.0, -1, 7 })
            {
                minMax.Accumulate(v);
            }
            Assert.Equal(-1, minMax.Min);
            Assert.Equal(7, minMax.Max);
            Assert.Equal(3, minMax.Count);

            // Weighted sums: 2·1+4·3 = 14, weights 1+3 = 4, mean 14/4 = 3.5.
            var sums = DatumSumAccumulator.CreateWeighted();
            sums.Accumulate(new Datum(2, 1));
            sums.Accumulate(new Datum(4, 3));
            Assert.Equal(14, sums.Sum, 9);
            Assert.Equal(3.5, sums.Mean, 9);
            Assert.Equal(4, sums.WeightsSum, 9);

            // Sums are kept as decimal, and CountOfSamples counts data items, not weight.
            var weighted = new WeightedValueStatsAccumulator();
            weighted.Accumulate(new Datum(2, 1));
            weighted.Accumulate(new Datum(4, 3));
            Assert.Equal(14m, weighted.SumOfWeightedValues);
            Assert.Equal(4m, weighted.SumOfWeights);
            Assert.Equal(2, weighted.CountOfSamples);
        }

        [Fact]
        public void SavedStatistics_AreRestoredByOpName()
        {
            // Keys are op names. Results restored with false answer unweighted lookups, matching
            // the Unweighted type given to StatResults.
            var saved = new Dictionary<string, string> { { "Count", "3" }, { "PopulationMean", "2" }, { "Min", "1" }, { "Max", "4" } };

            var stats = new StatResults(DeserialisedDatumOpResults.BuildDatumOpResults(false, saved), DatumType.Unweighted);

            Assert.Equal(3, stats.Count);
            Assert.Equal(2, stats.PopulationMean);
            Assert.Equal(1, stats.UnweightedMin);
            Assert.Equal(4, stats.UnweightedMax);
            // Ops absent from the saved map, such as Sum, show up as HasSum false rather than as
            // zero.
            Assert.False(stats.HasSum);
        }

        [Fact]
        public void Percentiles_InterpolateOverSortedDataWithWeightsAsCounts()
        {
            var tens = Values(10, 20, 30, 40, 50, 60, 70, 80, 90, 100);
            // Over the ten values 10 to 100 the 25th percentile interpolates to 25, and
            // CalcPercentileForValue maps 25 back to 25%.
            Assert.Equal(25, PercentileCalculator.CalcValueAtPercentile(tens, 25m), 9);
            Assert.Equal(25m, PercentileCalculator.CalcPercentileForValue(tens, 25));

            // Weights act as repeat counts: seven 1s, two 2s and one 100. The 80th percentile
            // falls between the last 1 and the first 2 and interpolates to 1.5; 50% gives 1 and
            // 100% gives the maximum. Results come back in the order requested.
            var weighted = new[] { new Datum(1, 7), new Datum(2, 2), new Datum(100, 1) };
            Assert.Equal(new[] { 1.5, 1, 100 }, PercentileCalculator.CalculatePercentiles(weighted, new[] { 80m, 50m, 100m }));
            Assert.Equal(80m, PercentileCalculator.CalcPercentileForValue(weighted, 1.5));
        }

        [Fact]
        public void EmpiricalDistribution_GivesCumulativeProbabilitiesAndMean()
        {
            // Each sorted sample gets cumulative probability i/n: 1/4, 2/4, 3/4 and 1.
            var all = EmpiricalDistribution.CreateDistribution(Values(1, 2, 3, 4));
            Assert.Equal(new[] { 1.0, 2, 3, 4 }, all.Select(p => p.SamplePoint));
            Assert.Equal(new[] { 0.25m, 0.5m, 0.75m, 1m }, all.Select(p => p.Probability));
            Assert.Equal(2.5, all.Mean, 9);

            // With 2 intervals only the first and last samples are kept, each with its own
            // cumulative probability.
            var two = EmpiricalDistribution.CreateDistribution(Values(1, 2, 3, 4), 2);
            Assert.Equal(new[] { 1.0, 4 }, two.Select(p => p.SamplePoint));
            Assert.Equal(new[] { 0.25m, 1m }, two.Select(p => p.Probability));
        }

        [Fact]
        public void Rules_OutOfRangeAndUnsupportedInputAreRefused()
        {
            var histogram = new HistogramBuilder(new DefaultHistogramBinCalculator(0, 10, 5));
            // Values above 10 and below 0 are excluded by the weighted overload too, and excluded
            // values are not counted in TotalCount.
            Assert.Equal(HistogramBuilder.ValueExcluded, histogram.Add(11));
            Assert.Equal(HistogramBuilder.ValueExcluded, histogram.Add(-1, 2));
            Assert.Equal(0, histogram.Histogram.TotalCount);

            // A set of non-rolling unweighted ops cannot back a rolling processor; it throws at
            // creation.
            Assert.Throws<DatumOpProcessingException>(
                () => DatumOpProcessorFactory.CreateRolling(DatumOpSet.CreateWithAllUnweightedOps()));
            var rolling = DatumOpProcessorFactory.CreateRolling(DatumOpSet.CreateWithAllUnweightedRollingOps());
            // A null datum throws the library's processing exception, and exactly that type.
            Assert.Throws<DatumOpProcessingException>(() => rolling.Accumulate(null));
            // WeightsSum declared as Unweighted is accepted at creation but throws when data is
            // processed.
            var weightsSum = DatumOpProcessorFactory.Create(
                new DatumOpSet { new DatumOpDefinition(DatumOpType.WeightsSum, DatumType.Unweighted) });
            Assert.Throws<DatumTypeNotSupportedException>(() => weightsSum.Process(Values(1)));

            // Values the log cannot take are skipped, not counted.
            var logStats = BatchStats(Values(-1, System.Math.E, System.Math.Exp(3)), DatumType.Unweighted);
            Assert.Equal(3, logStats.Count);
            Assert.Equal(2, logStats.LogCount);
            Assert.Equal(2, logStats.LogMean, 9);

            var restored = DeserialisedDatumOpResults.BuildDatumOpResults(false, new Dictionary<string, string> { { "Count", "3" } });
            // Results restored with false hold no weighted Count, so a weighted lookup throws.
            Assert.Throws<DatumOpNotFoundException>(() => restored.Get(DatumOpType.Count, DatumType.Weighted));
        }

        [Fact]
        public void GradeTonnage_ExclusiveCutOffDropsEqualGradesAndBadInputThrows()
        {
            // Two blocks with grades 2 and 3. BlockInfo(1) has no density, so each weighs 1 t.
            var blocks = new[] { Tuple.Create(new[] { 2.0 }, new BlockInfo(1)), Tuple.Create(new[] { 3.0 }, new BlockInfo(1)) };
            // False makes the cut-off exclusive: the grade-2 block equal to cut-off 2 drops out,
            // leaving 1 t at grade 3.
            var result = GradeTonnageReportCalculator.Calculate(new[] { 2.0 }, blocks, false).Results.Single();
            Assert.Equal(1, result.Tonnes);
            Assert.Equal(3, result.MeanGradeAt(0));

            // Index 1 is past the single grade each block carries, so it throws; blocks with no
            // grades throw too. An empty block list gives an empty result rather than an error.
            Assert.Throws<GradeTonnageReportException>(() => result.MeanGradeAt(1));
            Assert.Throws<GradeTonnageReportException>(() => GradeTonnageReportCalculator.Calculate(
                new[] { 0.0 }, new[] { Tuple.Create(new double[0], new BlockInfo(1)) }, true));
            Assert.Empty(GradeTonnageReportCalculator.Calculate(new[] { 0.0 }, new Tuple<double[], BlockInfo>[0], true).Results);
        }

        [Fact]
        public void EmpiricalDistribution_BuildsWithOneIntervalOrWithWeightOnlyOnTheFirstSample()
        {
            // With 1 interval only the first sample remains, at probability 1/4.
            var one = EmpiricalDistribution.CreateDistribution(Values(1, 2, 3, 4), 1);
            Assert.Equal(new[] { 1.0 }, one.Select(p => p.SamplePoint));
            Assert.Equal(new[] { 0.25m }, one.Select(p => p.Probability));

            // All the weight sits on the first of three samples, so cumulative probability reaches
            // 1 at once. Every point then reports sample 1 at probability 1.
            var firstOnly = EmpiricalDistribution.CreateDistribution(new[] { new Datum(1, 1), new Datum(2, 0), new Datum(3, 0) }, 3);
            Assert.Equal(new[] { 1.0, 1, 1 }, firstOnly.Select(p => p.SamplePoint));
            Assert.Equal(new[] { 1m, 1m, 1m }, firstOnly.Select(p => p.Probability));
        }

        [Fact]
        public void WeightedLogStatistics_LeaveOutTheWeightsOfSkippedValues()
        {
            // The -1 and its weight drop out. Logs 1 and 3 with equal weights give mean 2 and
            // geometric mean e². The log variance is (1+1)/(2−1) = 2, which uses a sample-style
            // divisor.
            var stats = BatchStats(new[] { new Datum(-1, 1), new Datum(System.Math.E, 1), new Datum(System.Math.Exp(3), 1) }, DatumType.Weighted);
            Assert.Equal(2, stats.LogMean, 9);
            Assert.Equal(System.Math.Exp(2), stats.GeometricMean, 9);
            Assert.Equal(2, stats.LogVariance, 9);
        }

        [Fact]
        public void WeightedMoments_EqualTheMomentsOfEachValueRepeatedByItsWeight()
        {
            // Every weight is 2, so the data should match each value repeated twice; only the
            // shape moments are compared.
            var weighted = BatchStats(new[] { 2.0, 4, 4, 4, 5, 5, 7, 9 }.Select(v => new Datum(v, 2)).ToList(), DatumType.Weighted);
            var repeated = BatchStats(Values(2, 2, 4, 4, 4, 4, 4, 4, 5, 5, 5, 5, 7, 7, 9, 9), DatumType.Unweighted);
            Assert.Equal(repeated.Skewness, weighted.Skewness, 9);
            Assert.Equal(repeated.Kurtosis, weighted.Kurtosis, 9);
        }
    }
}
