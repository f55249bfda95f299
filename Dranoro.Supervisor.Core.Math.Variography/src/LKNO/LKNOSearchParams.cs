/*
 * Carries one set of sample-search settings: a set number, minimum and maximum sample counts,
 * per-drill-hole and per-octant limits, three search ranges and three angles. Every value is fixed
 * at construction except MaxPerOctant, which keeps a public setter.
 */
namespace Dranoro.Supervisor.Core.Math.Variography.LKNO
{
    public class LKNOSearchParams
    {
        public int MinSamples { get; private set; }
        public int MaxSamples { get; private set; }
        public int MaxSamplesPerDrillHole { get; private set; }
        public int MaxPerOctant { get; set; }
        public double SearchRange1 { get; private set; }
        public double SearchRange2 { get; private set; }
        public double SearchRange3 { get; private set; }
        public double SearchAngle1 { get; private set; }
        public double SearchAngle2 { get; private set; }
        public double SearchAngle3 { get; private set; }
        /// <summary>
        /// Stored exactly as passed; it is not checked here.
        /// </summary>
        public int Parmset { get; private set; }

        public LKNOSearchParams(int parSet, int minSamples, int maxSamples, int maxSamplesPerDrillHole, int maxSamplesPerOctant,
            double searchRange1, double searchRange2, double searchRange3, double searchAngle1, double searchAngle2, double searchAngle3)
            
        {
            this.Parmset = parSet;
            this.MinSamples = minSamples;
            this.MaxSamples = maxSamples;
            // Reversed limits are swapped, not rejected, so MinSamples <= MaxSamples after
            // construction. For example, min 12 and max 4 become min 4 and max 12.
            if (minSamples > maxSamples)
            {
                this.MaxSamples = minSamples;
                this.MinSamples = maxSamples;
            }
            this.MaxSamplesPerDrillHole = maxSamplesPerDrillHole;
            this.MaxPerOctant = maxSamplesPerOctant;
            this.SearchRange1 = searchRange1;
            this.SearchRange2 = searchRange2;
            this.SearchRange3 = searchRange3;
            this.SearchAngle1 = searchAngle1;
            this.SearchAngle2 = searchAngle2;
            this.SearchAngle3 = searchAngle3;
        }
    }
}
