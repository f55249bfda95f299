/*
 * Holds the neighbourhood settings for the search helper and adjusts some of them on construction:
 * MaxNod is capped, strategy 1 drops original samples, and the octant limits depend on
 * MinOctantInform. Table half-widths start at fixed values that SisSearchHelper later clips.
 */
namespace Dranoro.Supervisor.Core.Math.Variography.Sgs
{
    using System;

    public class SisSearchParams
    {
        public int MinSamples { get; private set; }

        public int MaxSamples { get; private set; }

        public int MaxNod { get; private set; }

        /// <summary>
        /// Probability of accepting a previously simulated node in the search
        /// </summary>
        public double ProbAcceptance { get; private set; }

        public double SearchRange1 { get; private set; }

        public double SearchRange2 { get; private set; }

        public double SearchRange3 { get; private set; }

        public double SearchAngle1 { get; private set; }

        public double SearchAngle2 { get; private set; }

        public double SearchAngle3 { get; private set; }

        public int SearchStrategy { get; set; }

        public bool MultigridSearch { get; private set; }

        /// <summary>
        /// Gets or sets the multiplier for the multigrid search 
        /// </summary>
        public int Nmult { get; set; }

        public int MinOctantInform { get; set; }

        public int MinPerOctant { get; set; }

        public int MaxPerOctant { get; set; }

        public int Nctx { get; set; }

        public int Ncty { get; set; }

        public int Nctz { get; set; }

        /// <summary>
        /// Cap for MaxNod: passing 50 gives 32, passing 12 keeps 12.
        /// </summary>
        private int maxnod = 32;

        public SisSearchParams(int minSamples, int maxSamples, int _maxNod, double prob, double searchRange1, double searchRange2, double searchRange3, double searchAngle1, double searchAngle2, double searchAngle3, int minOctInform, int min, int maxOct, int searchStrat)
        {
            this.MinSamples = minSamples;
            this.MaxSamples = maxSamples;
            this.MaxNod = Math.Min(maxnod, _maxNod);
            this.ProbAcceptance = prob;
            this.SearchRange1 = searchRange1;
            this.SearchRange2 = searchRange2;
            this.SearchRange3 = searchRange3;
            this.SearchAngle1 = searchAngle1;
            this.SearchAngle2 = searchAngle2;
            this.SearchAngle3 = searchAngle3;
            this.SearchStrategy = searchStrat;
            // Strategy 1 sets MaxSamples to 0, so limits computed later from MaxSamples count
            // simulated nodes only.
            if (this.SearchStrategy == 1)
            {
                this.MaxSamples = 0;
            }
            // Multigrid search is off in every instance this constructor builds, and Nmult starts
            // at 0.
            this.MultigridSearch = false;
            this.Nmult = 0;

            this.MinOctantInform = minOctInform;
            // Octant limits come from the arguments only when MinOctantInform is positive;
            // otherwise MaxPerOctant is MaxNod plus MaxSamples, for example 12 + 16 = 28, and
            // MinPerOctant is 0.
            if (this.MinOctantInform > 0)
            {
                this.MaxPerOctant = maxOct;
                this.MinPerOctant = min;
            }
            else
            {
                this.MaxPerOctant = this.MaxNod + this.MaxSamples;
                this.MinPerOctant = 0;
            }
            // Ncells of variogram table, each cell is large enough size to contain this grid node
            this.Nctx = 51; // (MAXCTX-1)/2 = nctx
            this.Ncty = 51; // (MAXCTY-1)/2 = ncty
            this.Nctz = 21; // (MAXCTZ-1)/2 = nctz
        }
    }
}
