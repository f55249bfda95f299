/*
 * Pairs the sample values with their computed SMU values.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dranoro.Supervisor.Core.Math.Variography.Gcos
{
    public class TheoreticalSmuResult
    {
        public IEnumerable<double> Sample { get; private set; }
        public IEnumerable<double> Smu { get; private set; }
        public int Count { get; private set; }

        public TheoreticalSmuResult(IEnumerable<double> sample, IEnumerable<double> smu)
        {
            Sample = sample;
            Smu = smu;
            // Count enumerates the sample once here; Sample keeps the sequence itself, which may
            // be enumerated again later.
            Count = sample.Count();
        }
    }
}
