/*
 * Holds the settings for a distance-dependent topcut: a base percentage, minimum and maximum
 * distances, a rate, a global topcut and a sample maximum, each stored as given.
 */
namespace Dranoro.Supervisor.Core.Math.Variography.LKNO
{
    public class TransitionTopCutParams
    {
        public double BasePercentageTopcut { get; set; }
        public double TopcutDecayMaximumDistance { get; set; }
        public double TransitionalRate { get; set; }
        public double GlobalTopcut { get; set; }
        public double SampleMax { get; set; }
        public double MinDistance { get; set; }
        /// <summary>
        /// Argument order differs from property order. The third argument, range, becomes
        /// TopcutDecayMaximumDistance, and the last, maxsamp, becomes SampleMax.
        /// </summary>
        public TransitionTopCutParams(double basePercentage, double  minDistance, double range, double transitionalRate, double globalTopcut,double  maxsamp)
        {
            BasePercentageTopcut = basePercentage;
            MinDistance = minDistance;
            TopcutDecayMaximumDistance = range;
            TransitionalRate = transitionalRate;
            SampleMax = maxsamp;
            GlobalTopcut = globalTopcut;

        }
    }
}
