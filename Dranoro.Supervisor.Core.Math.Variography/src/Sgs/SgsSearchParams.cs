using Dranoro.Supervisor.Core.Math.Utils;
using System.Linq;
using System;
namespace Dranoro.Supervisor.Core.Math.Variography.Sgs
{
   public class SgsSearchParams
    {
	   #region PROPERTIES
        /// <summary>
        /// min. number of original data to use
        /// </summary>
        public int MinSamples { get; private set; }

       /// <summary>
       /// max. number of original data to use
       /// </summary>
        public int MaxSamples { get; private set;}

       /// <summary>
       /// max. number of nodes retained to estimate the value at an unsampled 
       /// </summary>
        public int MaxNod { get; private set; }

        /// <summary>
        /// maximum probability when use accept reject - 3 input?
        /// </summary>
        public double ProbAcceptance { get; private set; }

        /// <summary>
        /// Maximum searcing range along Y axix
        /// </summary>
        public double SearchRange1 { get; private set; }

        /// <summary>
        /// Maximum searcing range along X axix
        /// </summary>
        public double SearchRange2 { get; private set; }

        /// <summary>
        /// Maximum searcing range along Z axix
        /// </summary>
        public double SearchRange3 { get; private set; }

        /// <summary>
        /// Search angle 1 base on right-hand and z-down
        /// </summary>
        public double SearchAngle1 { get; private set; }

        /// <summary>
        /// Search angle 2
        /// </summary>
        public double SearchAngle2 { get; private set; }

        /// <summary>
        /// Search angle 3
        /// </summary>
        public double SearchAngle3 { get; private set; }

        /// <summary>
        /// 0- space template 1- data driven
        /// </summary>
        public int SearchStrategy { get; set; }

        /// <summary>
        /// true - multigrid search. nmult &gt; 0
        /// </summary>
        public bool MultigridSearch { get; private set; }

        /// <summary>
        /// 0- Not used, otherwise it is the number of consecutive multigrid subdivison to use
        /// </summary>
        public int Nmult { get; set; }

        public int MinOctantInform { get; set; }
        public int MinPerOctant { get; set; }
        public int MaxPerOctant { get; set; }


        public int Nctx { get; set; }
        public int Ncty { get; set; }
        public int Nctz { get; set; }

       #endregion
        private  int maxnod = 32;

        public SgsSearchParams(int minSamples, int maxSamples, int _maxNod ,
                                    double prob, double searchRange1, double searchRange2, double searchRange3,
                                    double searchAngle1, double searchAngle2, double searchAngle3, int minOctInform
                                   , int min , int maxOct, int searchStrat)
        {
            MinSamples = minSamples;
            MaxSamples = maxSamples;
            // MaxNod never exceeds 32, whatever the caller passes.
            MaxNod = System.Math.Min(maxnod, _maxNod);
            ProbAcceptance = prob;
            SearchRange1 = searchRange1;
            SearchRange2 = searchRange2;
            SearchRange3 = searchRange3;
            SearchAngle1 = searchAngle1;
            SearchAngle2 = searchAngle2;
            SearchAngle3 = searchAngle3;
            SearchStrategy = searchStrat;
            // Strategy 1 uses previously simulated nodes only, so no original data are used.
            if (SearchStrategy == 1) MaxSamples = 0;
            MultigridSearch = false;
            Nmult = 0;
            MinOctantInform = minOctInform;
           
            // When the octant minimum is off, the per-octant cap becomes the total sample budget,
            // so that the octant test never removes a sample.
            if (MinOctantInform > 0)
            {
                MaxPerOctant = maxOct;
                MinPerOctant =min;
            }
            else
            {
                MaxPerOctant = MaxNod + MaxSamples;
                MinPerOctant = 0;
            }
            // Fixed lookup half-widths. SgsSearchHelper then trims them to the search range and
            // the domain.
            Nctx = 51;
            Ncty = 51;
            Nctz = 21;
        }
    }
}
