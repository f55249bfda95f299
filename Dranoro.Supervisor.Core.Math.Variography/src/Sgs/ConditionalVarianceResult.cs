/*
 * Holds one point's Xc, Yc and Zc values, its Domain string and its ConditionalVariance, all set
 * by the constructor and still settable afterwards; the constructor takes dom before the variance.
 */
using System;

namespace Dranoro.Supervisor.Core.Math.Variography.Sgs
{
    public class ConditionalVarianceResult
    {
        public ConditionalVarianceResult(double xc, double yc, double zc, string dom, double conditionalVariance)
        {
            this.Xc = xc;
            this.Yc = yc;
            this.Zc = zc;
            this.Domain = dom;
            this.ConditionalVariance = conditionalVariance;
        }

        public double Xc { get; set; }
        public double Yc { get; set; }
        public double Zc { get; set; }
        public double ConditionalVariance { get; set; }
        public string Domain { get; set; }
    }
}
