/*
 * Supplies the cross-validation input as a KnaDataSet, passing the sample values and, optionally,
 * the sample mean and variance straight to the base constructors.
 */
using System.Collections.Generic;
using Dranoro.Supervisor.Core.Math.Variography.Kna;

namespace Dranoro.Supervisor.Core.Math.Variography.CrossValidation
{
    public class CrossValDataSet : KnaDataSet
    {
        public CrossValDataSet(IEnumerable<KnaData> values, double sampleMean, double sampleVariance)
            : base(values, sampleMean, sampleVariance)
        {
        }

        public CrossValDataSet(IEnumerable<KnaData> values) : base(values)
        {
        }
    }
}
