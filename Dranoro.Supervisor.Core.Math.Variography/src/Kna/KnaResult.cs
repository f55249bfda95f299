/*
 * Carries one block's results: centroid, block variance, estimate and its variance, informing
 * sample count, and the slope, efficiency, Lagrange and negative-weight statistics. For
 * unestimated blocks, Calculate sets every computed value to 0.
 */
using Dranoro.Supervisor.Core.Math.Utils;

namespace Dranoro.Supervisor.Core.Math.Variography.Kna
{
    public class KnaResult : IKnaResult
    {
        public Point3d Centroid { get; set; }
        public double BlockVariance { get; set; }

        public double Estimate { get; set; }
        public double EstimateVariance { get; set; }
        public double InformingSampleCount { get; set; }

        public double Slope { get; set; }
        public double KrigingEfficiency { get; set; }
        public double LagrangeMultiplier { get; set; }
        public double NegativeWeightCount { get; set; }
        public double NegativeWeightSum { get; set; }
    }

}
