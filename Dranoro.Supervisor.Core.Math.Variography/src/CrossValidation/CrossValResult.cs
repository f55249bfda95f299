/*
 * Holds one estimated sample: its index, location, drill-hole ID, true value, estimate, kriging
 * variance and neighbour count.
 */
using System;

namespace Dranoro.Supervisor.Core.Math.Variography.CrossValidation
{
    public class CrossValResult
    {
        public string DrillHoleId { get; set; }
        public double Estimate { get; set; }
        public double EstimateVariance { get; set; }
        public int Number { get; set; }
        public int NumUsed { get; set; }
        public double TrueValue { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        /// <summary>
        /// The integer fields must match exactly and the doubles must agree within
        /// withRealTolerance. DrillHoleId is not compared, and NaN differences pass because NaN is
        /// never greater than the tolerance.
        /// </summary>
        public bool EqualsWithTolerance(object obj, double withRealTolerance = 0.0)
        {
            var other = obj as CrossValResult;
            if (other == null)
            {
                return false;
            }

            if (System.Math.Abs(Estimate - other.Estimate) > withRealTolerance)
            {
                return false;
            }

            if (System.Math.Abs(EstimateVariance - other.EstimateVariance) > withRealTolerance)
            {
                return false;
            }

            if (Number != other.Number)
            {
                return false;
            }

            if (NumUsed != other.NumUsed)
            {
                return false;
            }

            if (System.Math.Abs(TrueValue - other.TrueValue) > withRealTolerance)
            {
                return false;
            }

            if (System.Math.Abs(X - other.X) > withRealTolerance)
            {
                return false;
            }

            if (System.Math.Abs(Y - other.Y) > withRealTolerance)
            {
                return false;
            }

            if (System.Math.Abs(Z - other.Z) > withRealTolerance)
            {
                return false;
            }

            return true;
        }
    }
}
