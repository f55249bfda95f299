/*
 * Groups an LKNOOption with three tolerances. These apply to changes in kriging efficiency, in
 * slope and in the sum of negative weights, and the constructor copies each argument into its
 * property unchanged.
 */
namespace Dranoro.Supervisor.Core.Math.Variography.LKNO
{
    public class LKNOOptimalParms
    {
        public LKNOOption Option { get; set; }
        public double KeffChangeTol { get; set; }
        public double SlopeChangeTol { get; set; }
        public double SumNegativeWeightsChangeTol { get; set; }

        public LKNOOptimalParms(LKNOOption _option, double _keTol, double _slopeTol, double sumNegativeWeightTol)
        {
            this.Option = _option;
            this.KeffChangeTol = _keTol;
            this.SlopeChangeTol = _slopeTol;
            this.SumNegativeWeightsChangeTol = sumNegativeWeightTol;
        }
    }
}
