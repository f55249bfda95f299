namespace Dranoro.Supervisor.Core.Math.Variography.Sgs
{
    /// <summary>
    /// Container for the Sequential Indicator Simulation Tail Model Parameters that define the upper and lower tails of the data distribution
    /// Some calculations in the SIS process depend upon the tail model. 
    /// This type represents the parameters
    /// </summary>
    public class SisTailModelParms
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="_ltail">The type of low end tail compute if any. A value of 2 indicates the truncated power 
        /// tail model.parameter value 'ltpar' defines the parameter. <see cref="SisLowTailType"/> for details</param>
        /// <param name="_lpar">The data distribution lower tail extrapolation used in the tail model calculations. </param>
        /// <param name="_middle">The type of middle model to use. A value of 2 indicates power 
        /// tail model.parameter value 'midpar' defines the parameter. <see cref="SisMiddleType"/> for details</param>
        /// <param name="_midpar">Middle Model Value</param>
        /// <param name="_utail">The type of upper tail model to use.  </param>
        /// <param name="_upar">The Upper tail model value(used as a power)</param>
        /// <param name="vr">The variale tail array</param>
        /// <param name="globalcdf">The globaldf calculated from the data </param>
        /// <param name="min">The minimum data value</param>
        /// <param name="max">The maximum data valus</param>
        public SisTailModelParms(SisLowTailType _ltail, double _lpar, SisMiddleType _middle, double _midpar,
                                 SisUpTailType _utail,double _upar,double[] vr,double[] globalcdf, double min, double max)
                                     
        {
            // The three sub-range model types are always stored, while the lookup arrays further
            // down are kept only when a table model needs them.
            SisLowType = _ltail;
            SisMidType = _middle;
            SisUpType = _utail;

            SisLowPar = _lpar;
            SisMidPar = _midpar;
            SisUppar = _upar;
            MaxDataValue = max;
            MinDataValue = min;
            Variable = null;
            GlobalCdf = null;
            // Variable and GlobalCdf stay null unless at least one of the three models is a Table
            // option, so callers must check for null before reading them.
            if (SisLowType == SisLowTailType.Table || SisMidType == SisMiddleType.Table ||
                SisUpType == SisUpTailType.Table)
            {
                // The caller's arrays are stored as references, so later changes to them by the
                // caller show through here.
                Variable = vr;
                GlobalCdf = globalcdf;
            }
        }

        /// <summary>
        /// The Data Distribution Low End  Sub-Range Model 
        /// </summary>
        public SisLowTailType SisLowType { get; set; }
        /// <summary>
        /// The Data Distribution Middle Sub-Range Model 
        /// </summary>
        public SisMiddleType SisMidType { get; set; }
        /// <summary>
        /// The Data Distribution Upper Sub-Range Model 
        /// </summary>
        public SisUpTailType SisUpType { get; set; }
        /// <summary>
        /// The data distribution lower tail extrapolation used in the tail model calculations. 
        /// </summary>
        public double SisLowPar { get; set; }
        /// <summary>
        /// Middle Data Distribution Model extrapolation
        /// </summary>
        // ReSharper disable UnusedAutoPropertyAccessor.Global
        public double SisMidPar { get; set; }
        // ReSharper restore UnusedAutoPropertyAccessor.Global
        /// <summary>
        /// Upper tail Data distribution mode extrapolation
        /// </summary>
        public double SisUppar { get; set; }

        /// <summary>
        /// MaxDataValue and MinDataValue are stored exactly as passed in; the constructor does not
        /// check that min is at most max.
        /// </summary>
        public double MaxDataValue { get; set; }

        public double MinDataValue { get; set; }
        /// <summary>
        /// An array of data values e.g. assay values
        /// Only required when one or more of the models is a table lookup option. 
        /// </summary>
        public double[] Variable { get; set; }
        /// <summary>
        /// Corresponding Cumulative Probabilities are the cumulative probabilities of the data in the corresponding Variable value
        /// </summary>
        public double[] GlobalCdf { get; set; }
    }
}
