/*
 * Configures a regression and holds its summary results. Each constructor picks one model kind by
 * setting the Linear, Polynomial or Exponential flags and stores the column indices of the
 * predictors and the response. Only the linear constructor keeps several predictors; the others
 * keep just the first index. Residual and RsquaredSummary carry the residual five-number summary
 * and the fit statistics built by RegressionCalculators.
 */
using System;

namespace Dranoro.Supervisor.Core.Math.MultipleLinearRegression
{
    public class RegressionParams
    {
        public RegressionParams()
        {
        }

        public Boolean Linear { get; set; }

        public int NumberOfIndependentVariables { get; set; }

        public int[] IndexOfX { get; set; }

        public int IndexOfY { get; set; }

        /// <summary>
        /// Copies the first _numX indices, so _indexOfX must have at least that many.
        /// NonLinearLeastSquare keeps its default false here.
        /// </summary>
        public RegressionParams(int _numX, int[] _indexOfX, int _indexOfY)
        {
            this.Polynomial = false;
            this.PolyDegree = 1;
            this.Orthogonal = false;
            this.Exponential = false;
            this.Linear = true;
            this.IndexOfX = new int[_numX];
            this.IndexOfY = _indexOfY;
            this.NumberOfIndependentVariables = _numX; 
            for (int i = 0; i < _numX; ++i)
            {
                this.IndexOfX[i] = _indexOfX[i];
            }
        }

        public Boolean Polynomial { get; set; }

        public Boolean Orthogonal { get; set; }

        public Boolean Exponential { get; set; }

        public Boolean NonLinearLeastSquare { get; set; }

        public double[] Theta0 { get; set; }

        public double Alpha { get; set; }

        public int PolyDegree { get; set; }

        /// <summary>
        /// NonLinearLeastSquare is not set and stays false.
        /// </summary>
        public RegressionParams(int[] _indexOfX, int _indexOfY, int _degree, bool isOrthogonal)
        {
            this.Linear = false;
            this.Exponential = false;
            this.Polynomial = true;
            this.PolyDegree = _degree;
            this.Orthogonal = isOrthogonal;
            this.NumberOfIndependentVariables = 1;
            this.IndexOfY = _indexOfY;
            this.IndexOfX = new int[1];
            this.IndexOfX[0] = _indexOfX[0];
        }

        /// <summary>
        /// Exponential model with NonLinearLeastSquare false; Theta0 and Alpha are left unset.
        /// </summary>
        public RegressionParams(int[] _indexOfX, int _indexOfY)
        {
            this.Exponential = true;
            this.Linear = false;
            this.Polynomial = false;
            this.Orthogonal = false;
            this.NonLinearLeastSquare = false;
            this.PolyDegree = 1;
            this.NumberOfIndependentVariables = 1;
            this.IndexOfY = _indexOfY;
            this.IndexOfX = new int[1];
            this.IndexOfX[0] = _indexOfX[0];

        }
        /// <summary>
        /// Exponential model with NonLinearLeastSquare true, which makes
        /// RegressionCalculators.Error predict with exp(θ0+θ1·x). The first two entries of _theta0
        /// are copied, so it must have at least two.
        /// </summary>
        public RegressionParams(int[] _indexOfX, int _indexOfY,double[]_theta0, double _alpha)
        {
            this.Exponential = true;
            this.Linear = false;
            this.Polynomial = false;
            this.Orthogonal = false;
            this.NonLinearLeastSquare = true;
            this.PolyDegree = 1;
            this.NumberOfIndependentVariables = 1;
            this.IndexOfY = _indexOfY;
            this.IndexOfX = new int[1];
            this.IndexOfX[0] = _indexOfX[0];
            this.Theta0 = new double[] { _theta0[0], _theta0[1] };
            this.Alpha = _alpha;

        }
    }
    /// <summary>
    /// StandardError holds the square root of the MSE when filled by LinearLeastSquareModel, and
    /// DegreeOfFreedom is the F test's second degrees of freedom.
    /// </summary>
    public class Residual
    {
        public Residual()
        {
        }

        public Residual(double _min,double _q1,double _med,double _q3,double _max, double _stdError, int _df)
        {
            this.MinResidual = _min;
            this.MaxResidual = _max;
            this.MedianResidual = _med;
            this.Q1Residual = _q1;
            this.Q3Residual = _q3;
            this.StandardError = _stdError;
            this.DegreeOfFreedom = _df;
        }

        public double MinResidual { get; set; }
        public double MaxResidual { get; set; }
        public double MedianResidual { get; set; }
        public double Q1Residual { get; set; }
        public double Q3Residual { get; set; }
        public double StandardError { get; set; }
        public int DegreeOfFreedom { get; set; }

    }

    /// <summary>
    /// RSquared and RSqAdjusted may hold the -9999 sentinel set by RegressionCalculators when the
    /// response has no spread or R² is not positive.
    /// </summary>
    public  class RsquaredSummary
    {
        public double RSquared { get; set; }
        public double RSqAdjusted { get; set; }
        public double FStatistic { get; set; }
        public int Df1 { get; set; }
        public int Df2 { get; set; }
        public double Pvalue { get; set; }
        public RsquaredSummary(double R2, double AdjR2,double Fstats, int df1, int df2, double pvalue)
        {
            this.RSquared = R2;
            this.RSqAdjusted = AdjR2;
            this.FStatistic = Fstats;
            this.Df1 = df1;
            this.Df2 = df2;
            this.Pvalue = pvalue;
        }
        /// <summary>
        /// Sets the degrees of freedom and zeroes all the statistics.
        /// </summary>
        public RsquaredSummary(int df1, int df2)
        {
            this.RSquared = 0.0;
            this.RSqAdjusted = 0.0;
            this.FStatistic = 0.0;
            this.Df1 = df1;
            this.Df2 = df2;
            this.Pvalue = 0.0;
        }
    }

}
