/*
 * Holds the options for a post-simulation step: whether results are reblocked, which
 * post-simulation type is used and its numeric parameter, plus properties for the computed
 * cut-off, probability interval and CDF values. The constructor stores the inputs and then clamps
 * the parameter according to the chosen type.
 */
using System;
using Dranoro.Supervisor.Core.Math.Utils;
namespace Dranoro.Supervisor.Core.Math.Variography.Sgs
{ 
    public class SgsPostSimParams
	{
		
		public SgsPostSimParams( bool _isblock,PostSimType _type, double _parameter)
		{
			PostSimOption = _type;

			PostSimPar= _parameter;

			IsReBlockPostSim = _isblock;

            if (_type == PostSimType.SymmetricInterval)
            {
                // For SymmetricInterval the parameter must lie between 0 and 100; any value
                // outside that range, such as 150 or -1, is replaced by 99.
                if (PostSimPar > 100 || PostSimPar < 0)
                    PostSimPar = 99;
            }
           
            // For ZPercentile only negative values are corrected, so -5 becomes 0 and any positive
            // value is kept as given.
            if (_type == PostSimType.ZPercentile && PostSimPar < 0)
                PostSimPar = 0;
		}

        public double PostSimPar
        {
            get;
            set;
        }

        public bool IsReBlockPostSim
        {
            get;
            set;
        }

        // Calculated SMU post simulation
        public double CutOff
        {
            get;
            set;
        }

        public double ProbInterval
        {
            get;
            set;
        }

        public double Cdf
        {
            get;
            set;
        }

        public PostSimType PostSimOption
        {
            get;
            set;
        }
        
        #region PRIVATE      
        
        private void Initialise()
		{
			IsReBlockPostSim=false;
			CutOff=0;
			ProbInterval=90;
			Cdf=50;
		}
        #endregion
		 
	}
}
