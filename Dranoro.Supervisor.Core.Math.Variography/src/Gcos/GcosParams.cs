/*
 * Carries every input that GcosCalculator reads: weighted data, sample variance, total tonnage,
 * polynomial count, cut-offs, block size, discretisation and variogram. The calculator replaces
 * CutOffs with its filtered list.
 */
using System;
using System.Collections.Generic;
using Dranoro.Supervisor.Core.Data;
using Dranoro.Supervisor.Core.Math.Variography.Gslib;
using Dranoro.Supervisor.Core.Math.Utils;

namespace Dranoro.Supervisor.Core.Math.Variography.Gcos
{
    public class GcosParams
    {
        public IEnumerable<Datum> Data { get; set; }
        public double SampleVariance { get; set; }
        public double SampleMean { get; set; }
        public double TotalTonnage { get; set; }
        public int NumPolynomials { get; set; }
        public IEnumerable<double> CutOffs { get; set; }
        public Size3<double> BlockSize { get; set; }
        public Size3<int> Discretisation { get; set; }
        public GslibVariogram Variogram { get; set; }
    }
}
