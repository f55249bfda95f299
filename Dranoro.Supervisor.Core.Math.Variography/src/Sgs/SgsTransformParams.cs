/*
 * Holds the settings for transforming values at both tails of a distribution: a tail type and a
 * parameter for the low and high ends, Zmin and Zmax bounds, and an IsTrans flag.
 */
using System;

namespace Dranoro.Supervisor.Core.Math.Variography.Sgs
{
    public class SgsTransformParams
    {
        /// <summary>
        /// Default low-tail settings (linear, parameter 1.0); only the parameterless constructor
        /// copies these four fields into the properties.
        /// </summary>
        private LowTailType _ltail = LowTailType.Linear;
        private double _lpar = 1.0;
        private UpTailType _utail = UpTailType.Linear;
        private double _upar = 1.0;

        public double LowerPar { get; set; }
        public double UpperPar { get; set; }
        public LowTailType LowerTail { get; set; }
        public UpTailType UpperTail { get; set; }

        public bool IsTrans { get; set; }
        public double Zmin { get; set; }
        public double Zmax { get; set; }

        /// <summary>
        /// Copies the tail types and parameters into the properties, and min and max into Zmin and
        /// Zmax; IsTrans keeps its default of false.
        /// </summary>
        public SgsTransformParams(LowTailType _ltail, double _lpar, double min, UpTailType _utail, double _upar, double max)
        {
            LowerTail = _ltail;
            LowerPar = _lpar;
            UpperTail = _utail;
            UpperPar = _upar;
            if (_lpar < 0) { _lpar = 1.0; }
            if (_upar < 0) { _upar = 1.0; }
            if (_ltail != LowTailType.Power && _ltail != LowTailType.Linear)
            {
                _ltail = LowTailType.Linear;
                _lpar = 1.0;
            }
            if (_ltail == LowTailType.Linear) { _lpar = 1.0; }
            if (_utail == UpTailType.Linear) { _upar = 1.0; }
            Zmin = min;
            Zmax = max;
        }

        /// <summary>
        /// Gives linear tails with parameter 1.0 and IsTrans false; Zmin and Zmax stay at 0.
        /// </summary>
        public SgsTransformParams()
        {
            IsTrans = false;
            LowerTail = _ltail;
            LowerPar = _lpar;
            UpperTail = _utail;
            UpperPar = _upar;
        }

        private void CheckTailParm(int _tailType, double _tailPar)
        {
            if (_tailPar < 0) { _tailPar = 1.0; }
            if (_tailType == 1) { _tailPar = 1.0; }
        }
    }
}
