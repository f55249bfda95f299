/*
 * Carries one node's grid indices, position values, Domain label and a set of summary values,
 * including an integer DigLine, all set by a single constructor and settable afterwards.
 */
using System;

namespace Dranoro.Supervisor.Core.Math.Variography.Sgs
{
    public class OptimumDigLineResult
    {
        /// <summary>
        /// Indices arrive as k, j, i, so the first argument becomes K and the third becomes I;
        /// proAbove feeds ProbAbove and prob feeds ThresholdProbabilities, so positional calls must
        /// follow this order.
        /// </summary>
        public OptimumDigLineResult(int k, int j, int i, double x, double y, double z, string dom, double mean, double meanAbove, double meanBelow, double proAbove, double prob, double relDensity, int digline)
        {
            this.I = i;
            this.J = j;
            this.K = k;
            this.Xc = x;
            this.Yc = y;
            this.Zc = z;
            this.Domain = dom;
            this.Mean = mean;
            this.MeanAbove = meanAbove;
            this.MeanBelow = meanBelow;
            this.ProbAbove = proAbove;
            this.ThresholdProbabilities = prob;
            this.RelativeDensity = relDensity;
            this.DigLine = digline;
        }

        public int I { get; set; }
        public int J { get; set; }
        public int K { get; set; }
        public double Xc { get; set; }
        public double Yc { get; set; }
        public double Zc { get; set; }
        public string Domain { get; set; }
        public double Mean { get; set; }
        public double MeanAbove { get; set; }
        public double MeanBelow { get; set; }
        public double ProbAbove { get; set; }
        public double ThresholdProbabilities { get; set; }
        public double RelativeDensity { get; set; }
        public int DigLine { get; set; }
    }
}
