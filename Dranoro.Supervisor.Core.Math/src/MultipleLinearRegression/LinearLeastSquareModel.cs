/*
 * Holds the result of a least-squares fit: coefficients with their standard errors, t-values and
 * two-tailed p-values, plus a residual summary and F statistics. The constructor reads the
 * coefficients from the first column of a p×1 matrix. It expects the residual array in the order
 * built by RegressionCalculators (min, Q1, median, Q3, max, MSE), and stores the square root of
 * the last entry as the residual standard error.
 */
using System;

namespace Dranoro.Supervisor.Core.Math.MultipleLinearRegression
{


    public class LinearLeastSquareModel
    {
        public LinearLeastSquareModel()
        {
        }

        /// <summary>
        /// Tvalues must be filled before TwoTailPvalues runs, since that method reads them. A zero
        /// standard error makes the t-value infinite or NaN under IEEE division.
        /// </summary>
        public LinearLeastSquareModel(double[,] _theta,double[] _stdErrors, double[]_error, RsquaredSummary _Fstats,double _addition)
        {
            this.Coefficients = new double[_theta.GetLength(0)];
            this.StandardErrors = new double[_theta.GetLength(0)];
            this.Tvalues = new double[_theta.GetLength(0)];
            this.Fstatistics = _Fstats;
            this.Residuals = new Residual(_error[0], _error[1], _error[2], _error[3], _error[4], System.Math.Sqrt(_error[5]), _Fstats.Df2);
            for (int i = 0; i < _theta.GetLength(0); i++)
            {
                this.Coefficients[i] = _theta[i, 0];
                this.StandardErrors[i] = _stdErrors[i];
                this.Tvalues[i] = _theta[i, 0] / _stdErrors[i];
            }
            this.PvalueTwotailTtest = TwoTailPvalues(_Fstats.Df2);
            this.ExpoIntercept = _addition;
        }

        public double[] Coefficients { get; set; }
        public double[] StandardErrors { get; set; }
        public double[] Tvalues { get; set; }
        public double[] PvalueTwotailTtest { get; set; }
        public RsquaredSummary Fstatistics { get; set; }
        public Residual Residuals { get; set; }
        public double ExpoIntercept { get; set; }
        /// <summary>
        /// Doubles the tail beyond |t| from StudentCdf with df degrees of freedom. Example: if the
        /// CDF at t=2.5 is 0.99, p is 2·(1-0.99)=0.02; for a negative t the CDF value itself is the
        /// lower tail.
        /// </summary>
        private double[] TwoTailPvalues(int df)
        {
            double freeDF= Convert.ToDouble(df);
            double[] TwotailPvalues = new double[this.StandardErrors.Length];
            for (int i = 0; i < this.StandardErrors.Length; ++i)
            {
                double pvalue = FunctionHelper.StudentCdf(this.Tvalues[i], freeDF);
                if (this.Tvalues[i] > 0)
                {
                    TwotailPvalues[i] = 2.0 * (1.0 - pvalue);
                }
                else
                {
                    TwotailPvalues[i] = 2.0 * pvalue;
                }

            }

            return TwotailPvalues;
        }
    }
}
