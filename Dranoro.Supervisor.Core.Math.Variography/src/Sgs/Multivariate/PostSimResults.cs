/*
 * Holds data for the multivariate PPMT step. PpmtDatum keeps its own copy of one sample's values.
 * PpmtParms bundles the iteration limits, the target percentile, the spatial-decorrelation switch,
 * the lag settings and an optional output folder that PpmtCalculator reads.
 */
using System;

namespace Dranoro.Supervisor.Core.Math.Variography.Sgs.Multivariate
{
    public class PpmtDatum
    {
        public double[] PpmtVal { get; set; }

        public PpmtDatum(double[] val)
        {
            // Copies element by element, so later changes to the caller's array never reach
            // PpmtVal; a null val throws NullReferenceException here.
            int numDimension = val.Length;
            PpmtVal = new double[numDimension];

            for (int i = 0; i < numDimension; i++)
            {
                PpmtVal[i] = val[i];
            }
        }
    }

    public class PpmtParms
    {
        public int MaxIteration { get; set; }

        public int MinIteration { get; set; }

        public int TargetGaussPercentile { get; set; }

        public bool SpatialDecorrelation { get; set; }

        public double LagDistance { get; set; }

        public double LagTolerance { get; set; }

        public string BasePath { get; set; }

        /// <summary>
        /// The argument order is min then max. BasePath is left null here, and then the calculator
        /// writes to its default folder.
        /// </summary>
        public PpmtParms(int min, int max, int targetp, bool spatialDecorr, double lagDist, double lagTol)
        {
            MaxIteration = max;
            MinIteration = min;
            TargetGaussPercentile = targetp;
            SpatialDecorrelation = spatialDecorr;
            LagDistance = lagDist;
            LagTolerance = lagTol;
        }

    }

}
