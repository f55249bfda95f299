/*
 * A settable record of one block's estimation outcome. It holds the block's identity and geometry,
 * the kriging estimate and its variance, and the informing sample count. It also holds the
 * neighbourhood statistics, the search and discretisation set indices, accumulated figures, the CV
 * and an optional local maximum grade.
 */
using Dranoro.Supervisor.Core.Math.Utils;
namespace Dranoro.Supervisor.Core.Math.Variography.LKNO
{
    public class LKNOLocalTopcutResult : ILKNOLocalTopcutResult
    {
        //General information.
        public int IJK { get; set; }
        public Point3d Centroid { get; set; }
        public Size3<double> Size { get; set; }
        public double Den { get; set; }

        //Estimation
        public double BlockVariance { get; set; }
        public double Estimate { get; set; }
        public double EstimateVariance { get; set; }
        public int InformingSampleCount { get; set; }

        //Kriging neighbourhood analysis
        public double Slope { get; set; }
        public double KrigingEfficiency { get; set; }
        public double SumNegativeWeight { get; set; }


        //Search and discretisation parameters.
        public int SearchParmSet { get; set; }
        public int DiscretationSet { get; set; }

        public double KeffAccum { get; set; }
        public double SoRAccum { get; set; }
        public double NegativeWeightImprovedAccum{ get; set; }
        public double CV { get; set; }
        /// <summary>
        /// Null unless LocalTransitionTopcut finds the cut maximum within EPSLON of the global
        /// topcut.
        /// </summary>
        public double? LocalMaxGrade { get; set; }
    }
}
