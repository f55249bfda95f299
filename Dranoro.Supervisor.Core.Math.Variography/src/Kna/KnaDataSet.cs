/*
 * Pairs a sample collection with its mean and variance, which are either supplied by the caller or
 * computed in one pass over the values.
 */
using System;
using System.Collections.Generic;

namespace Dranoro.Supervisor.Core.Math.Variography.Kna
{
    public class KnaDataSet
    {
        public IEnumerable<KnaData> Values
        {
            get;
            private set;
        }

        public double SampleMean
        {
            get;
            private set;
        }

        public double SampleVariance
        {
            get;
            private set;
        }

        public KnaDataSet(IEnumerable<KnaData> values, double sampleMean, double sampleVariance)
        {
            Values = values;
            SampleMean = sampleMean;
            SampleVariance = sampleVariance;
        }

        public KnaDataSet(IEnumerable<KnaData> values)
        {
            Values = values;

            int count = 0;
            double sum = 0;
            double sumsquares = 0;

            foreach (KnaData item in values)
            {
                count++;
                sum = sum + item.Value;
                sumsquares = sumsquares + (item.Value * item.Value);
            }

            SampleMean = sum / count;
            // Population variance, computed as the mean of squares minus the squared mean. Values
            // 1, 2, 3 give sum 6, sum of squares 14, mean 2 and variance 14/3 − 4 ≈ 0.667. An
            // empty collection yields NaN for both the mean and the variance.
            SampleVariance = ((double)sumsquares / (double)count) - (SampleMean * SampleMean);
        }
    }
}
