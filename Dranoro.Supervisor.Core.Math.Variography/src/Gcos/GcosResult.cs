/*
 * Returned by GcosCalculator with the sample variance, the variance from the Hermite coefficients
 * and the tonnage report.
 */
using System;
using Dranoro.Supervisor.Core.Math.GradeTonnage;
using Dranoro.Supervisor.Core.Math.Variography.Gslib;

namespace Dranoro.Supervisor.Core.Math.Variography.Gcos
{
    public class GcosResult
    {
        public double PointVarianceFromData { get; set; }
        public double PointVarianceFromPsi { get; set;}
        public IGradeTonnageReport Report {get; set;}
    }
}
