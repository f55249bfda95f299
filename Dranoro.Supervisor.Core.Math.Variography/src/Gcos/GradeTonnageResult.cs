/*
 * Immutable record of one cut-off with its mean grade and tonnes. All three values are set once in
 * the constructor and exposed read-only.
 */
using System;
using Dranoro.Supervisor.Core.Math.GradeTonnage;

namespace Dranoro.Supervisor.Core.Math.Variography.Gcos
{
    public class GradeTonnageResult
    {
        private readonly double _cutOff;
        private readonly double _meanGrade;
        private readonly double _tonnes;

        public double CutOff { get {return _cutOff; } }
        public double MeanGrade { get { return _meanGrade; } }
        public double Tonnes { get { return _tonnes; } }

        public GradeTonnageResult(double cutOff, double meanGrade, double tonnes)
        {
            _cutOff = cutOff;
            _meanGrade = meanGrade;
            _tonnes = tonnes;
        }
    }
}
