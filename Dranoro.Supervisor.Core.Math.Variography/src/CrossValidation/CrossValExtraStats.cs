/*
 * Holds the summary statistics that CrossValCalculator fills once enough points were estimated,
 * and compares two instances field by field within an absolute tolerance.
 */
using System;

namespace Dranoro.Supervisor.Core.Math.Variography.CrossValidation
{
    public class CrossValExtraStats
    {
        /// <summary>
        /// Fitted with true values as X and estimates as Y; TrueToEstimateRegression uses the
        /// reverse.
        /// </summary>
        public LinearRegression EstimateToTrueRegression { get; set; }
        public double MeanAbsoluteError { get; set; }
        public double MeanError { get; set; }
        public double MeanKrigedVariance { get; set; }
        public double MeanOfEstimates { get; set; }
        public double MeanOfTrueSamples { get; set; }
        public double MeanSquaredError { get; set; }
        public double MeanStandardError { get; set; }
        public double SdStandardError { get; set; }
        public LinearRegression TrueToEstimateRegression { get; set; }
        public double VarianceOfEstimates { get; set; }
        public double VarianceOfTrueSamples { get; set; }

        /// <summary>
        /// The two regressions must both be present or both be null. Each double field must then
        /// differ by at most withRealTolerance, and the default of 0 means exact equality. A NaN on
        /// either side makes the difference NaN, which is never greater than the tolerance, so NaN
        /// fields pass. Regressions are compared through their own EqualsWithTolerance only when
        /// this side is non-null; the earlier checks ensure the other side is non-null too.
        /// </summary>
        public bool EqualsWithTolerance(object obj, double withRealTolerance = 0.0)
        {
            var other = obj as CrossValExtraStats;
            if (other == null)
            {
                return false;
            }

            if ((EstimateToTrueRegression != null && other.EstimateToTrueRegression == null) || (EstimateToTrueRegression == null && other.EstimateToTrueRegression != null))
            {
                return false;
            }

            if ((TrueToEstimateRegression != null && other.TrueToEstimateRegression == null) || (TrueToEstimateRegression == null && other.TrueToEstimateRegression != null))
            {
                return false;
            }


            if (System.Math.Abs(MeanAbsoluteError - other.MeanAbsoluteError) > withRealTolerance)
            {
                return false;
            }

            if (System.Math.Abs(MeanError - other.MeanError) > withRealTolerance)
            {
                return false;
            }

            if (System.Math.Abs(MeanKrigedVariance - other.MeanKrigedVariance) > withRealTolerance)
            {
                return false;
            }

            if (System.Math.Abs(MeanOfEstimates - other.MeanOfEstimates) > withRealTolerance)
            {
                return false;
            }

            if (System.Math.Abs(MeanOfTrueSamples - other.MeanOfTrueSamples) > withRealTolerance)
            {
                return false;
            }

            if (System.Math.Abs(MeanSquaredError - other.MeanSquaredError) > withRealTolerance)
            {
                return false;
            }

            if (System.Math.Abs(MeanStandardError - other.MeanStandardError) > withRealTolerance)
            {
                return false;
            }

            if (System.Math.Abs(SdStandardError - other.SdStandardError) > withRealTolerance)
            {
                return false;
            }

            if (System.Math.Abs(VarianceOfEstimates - other.VarianceOfEstimates) > withRealTolerance)
            {
                return false;
            }

            if (System.Math.Abs(VarianceOfTrueSamples - other.VarianceOfTrueSamples) > withRealTolerance)
            {
                return false;
            }

            if (EstimateToTrueRegression != null && !EstimateToTrueRegression.EqualsWithTolerance(other.EstimateToTrueRegression, withRealTolerance))
            {
                return false;
            }

            if (TrueToEstimateRegression != null && !TrueToEstimateRegression.EqualsWithTolerance(other.TrueToEstimateRegression, withRealTolerance))
            {
                return false;
            }

            return true;
        }
    }
}
