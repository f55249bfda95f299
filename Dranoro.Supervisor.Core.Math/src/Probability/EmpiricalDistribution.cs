using System.Collections.Generic;
using System.Linq;
using Dranoro.Supervisor.Core.Data;
using Dranoro.Supervisor.Core.Math.Legacy;
using Dranoro.Supervisor.Core.Math.Probability;
using Dranoro.Supervisor.Core.Math.Processing;

namespace Dranoro.Supervisor.Core.Math.Probability
{
    /// <summary>
    /// Stores the percentage chance an associated sample point has of occuring. Percentile used as
    /// a paramter due to WPF restrictions
    /// </summary>
    public class EmpiricalDistributionValue
    {
        public double SamplePoint { get; set; }
        /// <summary>
        /// Cumulative probability: holds the running weight up to and including this sample, and
        /// stays in that form until normalisation divides it by the total weight.
        /// </summary>
        public decimal Probability { get; set; }   //0->1 (chance of occurance)
        /// <summary>
        /// Scales the 0 to 1 probability to 0 to 100, e.g. 0.25m gives 25.0.
        /// </summary>
        public double Percentile { get { return (double)(this.Probability * 100); } }
    }

    /// <summary>
    /// Creates a list of sample value except by percentile. The total (sum) measurements equals 
    /// 100 percent and by using the probability of a single value occuring, one is able to determin
    /// 10th percentile, 50th etc.
    /// </summary>
    public class EmpiricalDistribution : IList<EmpiricalDistributionValue>
    {
        private const double UnitWeightValue = 1d;

        /// <summary>
        /// Indicates if the sample set was weighted or not
        /// </summary>
        public bool IsWeighted { get; private set; }

        /// <summary>
        /// Pairs a sample value with the cumulative weight reached at that sample.
        /// </summary>
        private class SampleProbabilityResult
        {
            public double SampleValue { get; private set; }
            public decimal CumulativeWeight { get; private set; }

            public SampleProbabilityResult(double sampleValue, decimal cumulativeWeight)
            {
                this.SampleValue = sampleValue;
                this.CumulativeWeight = cumulativeWeight; ;
            }
        }

        /// <summary>
        /// Stores a collection of sample probability pairs
        /// </summary>
        private IList<EmpiricalDistributionValue> _distribution = new List<EmpiricalDistributionValue>();

        /// <summary>
        /// Constructor. Hidden from direct instantiation.
        /// </summary>
        private EmpiricalDistribution() { }
        /// <summary>
        /// Shared instance that IsNullOrEmpty compares by reference, so a distribution built from
        /// no samples is a different object and is not reported as empty.
        /// </summary>
        private static EmpiricalDistribution _empty = new EmpiricalDistribution();

        /// <summary>
        /// The empty disrtibution.
        /// </summary>
        public static EmpiricalDistribution Empty
        {
            get { return _empty; }
        }

        /// <summary>
        /// The mean of all the values in the distribution.
        /// </summary>
        public double Mean { get; private set; }

        public static bool IsNullOrEmpty(EmpiricalDistribution dist)
        {
            return (dist == null || dist == Empty);
        }

        /// <summary>
        /// Creates an empirical distribution representing the distribution_records for that outcome.
        /// </summary>
        /// <param name="samplePoints">
        /// The sample points describing the outcome distribution.
        /// </param>
        /// <returns>
        /// An empirical distribution representing the given distribution_records.
        /// </returns>
        public static EmpiricalDistribution CreateDistribution(IEnumerable<Datum> samplePoints)
        {
            var distribution = new EmpiricalDistribution
            {
                IsWeighted = IsDataSetWeighted(samplePoints)
            };

            // Unweighted input is rewritten with a weight of 1 per sample, so cumulative weights
            // become running counts and the same code handles both cases.
            var data = distribution.IsWeighted ? samplePoints : MakeUnitWeightedData(samplePoints);

            distribution.CalculateDistribution(data);

            return distribution;
        }
                
        /// <summary>
        /// Builds an empirical distribution representing the distribution for the given outcome, but 
        /// with an arbitrary number of percentile intervals.
        /// </summary>
        /// <param name="samplePoints">
        /// The sample points of the outcome distribution to convert to a percentile distribution.
        /// </param>
        /// <param name="intervalCount">
        /// The number of percentile intervals to generate.
        /// </param>
        /// <returns>
        /// An empirical distribution representing the given distribution but with the requested
        /// number of percentiles.
        /// </returns>
        public static EmpiricalDistribution CreateDistribution(IEnumerable<Datum> samplePoints, int intervalCount)
        {
            var distribution = new EmpiricalDistribution();

            // A zero or negative interval count returns an unweighted, unpopulated distribution
            // without reading the samples.
            if (intervalCount < 1)
            {
                return distribution;
            }            

            distribution.IsWeighted = IsDataSetWeighted(samplePoints);

            var data = distribution.IsWeighted ? samplePoints : MakeUnitWeightedData(samplePoints);
            
            // With fewer samples than intervals there is nothing to interpolate between, so every
            // sample becomes its own point instead.
            if (data.Count() < intervalCount)
            {
                distribution.CalculateDistribution(data);
            }
            else
            {
                distribution.CalculateDistribution(data, intervalCount);
            }
            return distribution;
        }

        public static EmpiricalDistribution LoadFromProject(IEnumerable<EmpiricalDistributionValue> loadedValues)
        {
            // Loaded values go in unchanged: they are not normalised, and IsWeighted and Mean keep
            // their defaults.
            var distribution = new EmpiricalDistribution();            
            (distribution._distribution as List<EmpiricalDistributionValue>).AddRange(loadedValues);            
            return distribution;
        }

        /// <summary>
        /// Calculates the cumulative probability of each sample point in the distribution.
        /// </summary>
        /// <param name="samplePoints">
        /// The samplePoints distribution for an outcome.
        /// </param>
        private void CalculateDistribution(IEnumerable<Datum> samplePoints)
        {
            var stats = GetSampleStats(samplePoints);
            Mean = stats.Mean;

            var count = stats.CountOfSamples;
            // Stores running weights, and the normalisation that follows turns them into
            // probabilities from 0 to 1.
            this.BuildNaivePercentiles(samplePoints, count);
            this.NormaliseDistributionProbabilities(stats.SumOfWeights);
        }

        private void CalculateDistribution(IEnumerable<Datum> samplePoints, int intervalCount)
        {
            var stats = GetSampleStats(samplePoints);
            Mean = stats.Mean;

            this.BuildStrictPercentiles(samplePoints, intervalCount, stats.SumOfWeights);
            this.NormaliseDistributionProbabilities(stats.SumOfWeights);
        }

        /// <summary>
        /// Aggregates the samples and counts the number of samples returned, calculates the mean etc.
        /// </summary>
        /// <param name="samples">
        /// Samples from a distribution that are to be aggregated and counted.
        /// </param>
        /// <returns>
        /// Count and mean calculated from the enumerated samples.
        /// </returns>
        private WeightedValueStatsAccumulator GetSampleStats(IEnumerable<Datum> samples)
        {
            return samples.Aggregate(new WeightedValueStatsAccumulator(), (accum, sample) =>
            {
                accum.Accumulate(sample);
                return accum;
            });
        }

        private void NormaliseDistributionProbabilities(decimal sumOfWeights)
        {
            foreach (var sample in _distribution)
            {
                // With an empty sample set the distribution is also empty, so this never divides
                // by a zero sum.
                sample.Probability = sample.Probability / sumOfWeights;
            }
        }

        private EmpiricalDistributionValue GetInterpolatedValue(decimal previousCumulativeWeight,
                                            double previousSampleValue, decimal currentCumulativeCount,
                                            double sampleValue, decimal targetCumulativeCount)
        {            
            var newValue = PercentileCalculator.InterpolateValue(previousCumulativeWeight, previousSampleValue,
                    currentCumulativeCount, sampleValue, targetCumulativeCount);

            return new EmpiricalDistributionValue
                       {
                           SamplePoint = newValue,
                           Probability = targetCumulativeCount
                       };
        }

        /// <summary>
        /// Expects samples already sorted by value, because each point's probability is the running
        /// weight of everything before it.
        /// </summary>
        private void BuildNaivePercentiles(IEnumerable<Datum> weightedSamplePoints, int numSamples)
        {
            var cumSum = 0.0m;
            _distribution = new List<EmpiricalDistributionValue>(numSamples);

            foreach (var datum in weightedSamplePoints)
            {
                cumSum += (decimal)datum.Weight;
                _distribution.Add(new EmpiricalDistributionValue { SamplePoint = datum.Value, Probability = cumSum });
            }
        }

        /// <summary>
        /// Creates a distribution with the strict sampling points around each percentile 
        /// (e.g. 10, 50, 90 for a histogram of 2, 4 6) by interpolating between a pair of 
        /// samples when a percentile falls between them.
        /// </summary>
        /// <param name="samplePoints">
        /// Samples sorted in increasing order by value.
        /// </param>
        /// <param name="intervalCount">
        /// The number of percentile intervals to generate.
        /// </param>
        /// <param name="sumOfWeights">
        /// The sum of the weights.
        /// </param>
        private void BuildStrictPercentiles(IEnumerable<Datum> samplePoints,
                                               int intervalCount,  decimal sumOfWeights)
        {
            var allSamples = samplePoints;

            _distribution = new List<EmpiricalDistributionValue>(intervalCount);

            // Returning here keeps the First() calls below from throwing on an empty set.
            if (!allSamples.Any())
            {
                return;
            }

            // We'll accumulate values into the perCentileDistribution list. The 
            // method is to track the aggregated weight of the orderedPercentileWeightPoints
            // (samples). When the aggregate passes a bucket-step interval, we generate
            // an interpolated point between two samples, being the value at the
            // required percentile.
            // The x axis is (the range of) values while the y axis is either 
            // weight or percentile. We calculate using percentile/weight as the y axis.
            var previousValue = allSamples.First().Value - 0.01 * System.Math.Abs(allSamples.First().Value);
            // The first target is the first sample's own weight, and the rest step evenly up to
            // the total weight. E.g. weights 1,1,1,1 with 4 intervals give targets 1, 2, 3, 4.
            var previousCumulativeWeight = (decimal)allSamples.First().Weight;
            // intervalCount of 1 has no step between targets; the caller sends that case here
            // whenever there is at least one sample.
            var weightIncrement = intervalCount > 1 ? (sumOfWeights - previousCumulativeWeight) / (decimal)(intervalCount - 1) : 0m;
            var targetCumulativeWeight = previousCumulativeWeight;
            var cumulativeWeight = 0.0m;

            foreach (var currentDatum in samplePoints)
            {
                cumulativeWeight += (decimal)currentDatum.Weight;
                // A while loop rather than an if, because one heavy sample can pass several
                // targets and must emit a point for each of them.
                while (_distribution.Count < intervalCount && cumulativeWeight >= targetCumulativeWeight)
                {
                    _distribution.Add(GetInterpolatedValue(
                            cumulativeWeight - (decimal)currentDatum.Weight,
                            previousValue,
                            cumulativeWeight,
                            currentDatum.Value,
                            targetCumulativeWeight));

                    targetCumulativeWeight += weightIncrement;
                }

                previousValue = currentDatum.Value;
            }

            // The distribution hasn't been padded with duplicate samples to fill out
            // the histogram, e.g. a distribution of (0,1) with 4 bins only will have 3
            // filled bins. Pad/fill these out.
            if (_distribution.Any() && _distribution.Count() < intervalCount)
            {
                _distribution.Add(new EmpiricalDistributionValue { SamplePoint = allSamples.Last().Value, Probability = sumOfWeights });
            }
        }


        #region IList<EmpiricalDistributionValue> and associated ICollection<EmpiricalDistributionValue>
        public int IndexOf(EmpiricalDistributionValue item)
        {
            return _distribution.IndexOf(item);
        }

        /// <summary>
        /// Every mutating member throws, so the contents can only be set by the factory methods.
        /// </summary>
        public void Insert(int index, EmpiricalDistributionValue item)
        {
            throw new System.NotSupportedException("This collection is readonly");
        }

        public void RemoveAt(int index)
        {
            throw new System.NotSupportedException("This collection is readonly");
        }

        public EmpiricalDistributionValue this[int index]
        {
            get
            {
                return _distribution[index];
            }
            set
            {
                throw new System.NotSupportedException("This collection is readonly");
            }
        }

        public void Add(EmpiricalDistributionValue item)
        {
            throw new System.NotSupportedException("This collection is readonly");
        }

        public void Clear()
        {
            throw new System.NotSupportedException("This collection is readonly");
        }

        public bool Contains(EmpiricalDistributionValue item)
        {
            return _distribution.Contains(item);
        }

        public void CopyTo(EmpiricalDistributionValue[] array, int arrayIndex)
        {
            _distribution.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get { return _distribution.Count(); }
        }

        public bool IsReadOnly
        {
            get { return true; }
        }

        public bool Remove(EmpiricalDistributionValue item)
        {
            throw new System.NotSupportedException("This collection is readonly");
        }

        public IEnumerator<EmpiricalDistributionValue> GetEnumerator()
        {
            return _distribution.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _distribution.GetEnumerator();
        }

        #endregion

        private static bool IsDataSetWeighted(IEnumerable<Datum> data)
        {
            if (!data.Any())
            {
                return false;
            }
            // Only the first datum is checked, which assumes every datum in a set is weighted
            // alike.
            var datumEnumerator = data.GetEnumerator();
            datumEnumerator.MoveNext();
            var firstDatum = datumEnumerator.Current;
            return firstDatum.IsWeighted;
        }

        private static IEnumerable<Datum> MakeUnitWeightedData(IEnumerable<Datum> data)
        {
            // Deferred query: a new Datum is created each time the sequence is enumerated, and the
            // callers enumerate it several times.
            return from datum in data
                   select
                       new Datum(datum.Value, UnitWeightValue);
        }
    }
}
