/*
 * Fits ordinary least squares through the normal equations. A column of ones is prepended to X,
 * and θ=(XᵀX)⁻¹Xᵀy is computed with MatrixOperations. The residual summary, the R² and F
 * statistics and the coefficient standard errors are then built from θ and packed into a
 * LinearLeastSquareModel. Rows of IntermediateData.X are samples aligned with Y, and MeanY must be
 * the mean of Y for the R² and F values to hold.
 */
using System;

namespace Dranoro.Supervisor.Core.Math.MultipleLinearRegression
{
    public class RegressionCalculators
    {
        public RegressionCalculators()
        {
        }
        public static  LinearLeastSquareModel LinearLeastSquareCalculators(IntermediateData _intermediateDat, RegressionParams _params)
        {
            return LinearLeastSquareCalculation(_intermediateDat, _params);

        }
        /// <summary>
        /// Shifts each predictor right by one column after a leading 1. Example: row [2,5] becomes
        /// [1,2,5].
        /// </summary>
        private static double[,] AddOnesColumn(IntermediateData _intermediateDat)
        {
            int numOfX = _intermediateDat.X.GetLength(1) + 1;
            int numOfRows = _intermediateDat.X.GetLength(0);
            double[,] Xones = new double[numOfRows, numOfX];
            for (int i = 0; i < numOfRows; ++i)
            {
                Xones[i, 0] = 1.0;
                for (int j = 1; j < numOfX; ++j)
                {
                    Xones[i, j] = _intermediateDat.X[i, j - 1];
                }
            }
            return Xones;
        }

        /// <summary>
        /// Example: R² 0.8 with n=11 and p=2 gives 1-0.2·10/8=0.75. A non-positive R², including
        /// the -9999 sentinel, returns -9999.
        /// </summary>
        private static double AdjustedRSquared(double _rSquared, int n, int p)
        {
            if (_rSquared > 0.0)
            {
                return 1.0 - (1.0 - _rSquared) * System.Convert.ToDouble((n - 1)) / System.Convert.ToDouble((n - p - 1));
            }
            else
            {
                return -9999.0;
            }

        }

        /// <summary>
        /// Returns six values: the minimum, Q1, median, Q3 and maximum of the sorted residuals,
        /// then the MSE. Predictions use the exponential form when NonLinearLeastSquare is set and
        /// the linear form otherwise.
        /// </summary>
        private static double[] Error(IntermediateData _intermediateDat, RegressionParams _param, double[,] _coefficients)
        {
            double[] ResidualInOrder = new double[6];
            int N = _intermediateDat.Y.Length;
            // The coefficient count includes the intercept, so the degrees of freedom are N minus
            // the number of predictors minus 1.
            int degreeOfFreedom = N - _coefficients.GetLength(0);
            double ypred = 0.0;
            double[] residuals = new double[N];
            double MSE = 0.0;
            for (int i = 0; i < N; ++i)
            {
                double[] _Xrow = XRow(_intermediateDat, i);
                if (_param.NonLinearLeastSquare == true)
                {
                    ypred = PredictOneValueNonLinear(_Xrow, _coefficients);
                }
                else
                {
                    ypred = PredictOneValueLinear(_Xrow, _coefficients);
                }
                residuals[i] = _intermediateDat.Y[i] - ypred;

                MSE += residuals[i] * residuals[i];
            }
            // The divisor is kept at least 1, so a fit with no spare degrees of freedom gives the
            // plain residual sum of squares.
            MSE = MSE / System.Math.Max(1.0, System.Convert.ToDouble(degreeOfFreedom));
            // The sort is in place. Q1, Median and Q3 depend on sorted input, and the first and
            // last entries are then the minimum and maximum. An empty Y makes indexing throw.
            Array.Sort(residuals);
            ResidualInOrder[0] = residuals[0];
            ResidualInOrder[1] = Q1(residuals);
            ResidualInOrder[2] = Median(residuals);
            ResidualInOrder[3] = Q3(residuals);
            ResidualInOrder[4] = residuals[N - 1];
            // Multiplying by Math.Sqrt(1.0) leaves the MSE unchanged; LinearLeastSquareModel takes
            // its square root.
            ResidualInOrder[5] = MSE * System.Math.Sqrt(1.0);
            return ResidualInOrder;

        }

        /// <summary>
        /// SSR is the spread of the linear predictions around MeanY and SST the spread of Y around
        /// it. R²=SSR/SST, or -9999 when SST is at most 1e-21, as for a constant Y. The F test uses
        /// degrees of freedom p and N-p-1; for example N=10 and p=2 give 2 and 7.
        /// </summary>
        private static RsquaredSummary FstatsCalulcation(IntermediateData _intermediateDat,double[,] coefficients)
        {
            int N = _intermediateDat.X.GetLength(0);
            int p = _intermediateDat.X.GetLength(1);
            int n = _intermediateDat.Y.Length;
            double SSR = 0.0;
            double SST = 0.0;
            double tiny = 1e-21;
            for (int i = 0; i < n; ++i)
            {
                double ypred = PredictOneValueLinear(XRow(_intermediateDat, i), coefficients);
                SSR += (ypred - _intermediateDat.MeanY) * (ypred - _intermediateDat.MeanY);
                SST += (_intermediateDat.Y[i] - _intermediateDat.MeanY) * (_intermediateDat.Y[i] - _intermediateDat.MeanY);
            }
            double r2 = SST > tiny ? SSR / SST : -9999.0;

            double adjustedR2 = AdjustedRSquared(r2, N, p);
            double MSR = SSR / System.Convert.ToDouble(_intermediateDat.X.GetLength(1));
            // SST-SSR equals the residual sum of squares only for a least-squares fit with an
            // intercept.
            double MSE = (SST - SSR) / System.Convert.ToDouble(_intermediateDat.X.GetLength(0) - _intermediateDat.X.GetLength(1) - 1);
            double F = MSR / MSE;
            double F1 = p;
            double F2 = N - p - 1;
            double pValue = 1.0 - FunctionHelper.FisherCdf(F,F1,F2);

            return new RsquaredSummary(r2, adjustedR2,F, p, N - p - 1,pValue);
        }

        private static bool IsOdd(double[] array)
        {
            bool odd = true;
            int remainder;
            // For a non-negative length the remainder is 0 or 1.
            System.Math.DivRem(array.Length, 2, out remainder);
            if (remainder < 1)
            {
            
                odd = false;
            }
            return odd;
        }
        private static double[,] MakeVectorYMultiDimMatrix(IntermediateData _intermediateDat)
        {
            double[,] _y = new double[_intermediateDat.Y.Length, 1];
            for (int i = 0; i < _intermediateDat.Y.Length; ++i)
            {
                _y[i, 0] = _intermediateDat.Y[i];
            }
            return _y;
        }


        /// <summary>
        /// thetas is a (p+1)×1 column with the intercept first. The same (XᵀX)⁻¹ feeds the standard
        /// errors.
        /// </summary>
        private static LinearLeastSquareModel LinearLeastSquareCalculation(IntermediateData _intermediateDat, RegressionParams _params)
        {
            double[,] X = AddOnesColumn(_intermediateDat);
            double[,] y = MakeVectorYMultiDimMatrix(_intermediateDat);

            double[,] Xt = MatrixOperations.MatrixTranspose(X);
            double[,] X2 = MatrixOperations.MatrixProduct(Xt, X);
            double[,] X3 = new double[X2.GetLength(0), X2.GetLength(0)];
            MatrixOperations.MatrixInverse(X2, out X3);
            double[,] thetas = MatrixOperations.MatrixProduct(MatrixOperations.MatrixProduct(X3, Xt), y);

            double[] error = Error(_intermediateDat, _params, thetas);

            RsquaredSummary fstats = FstatsCalulcation(_intermediateDat, thetas);

            // error[5] is the MSE from Error, combined with the diagonal of (XᵀX)⁻¹.
            double[] sigma = StdError(X3, error[5]);

            LinearLeastSquareModel model = new LinearLeastSquareModel(thetas, sigma, error, fstats, _intermediateDat.ConstantA);

            return model;

        }


        /// <summary>
        /// Expects sorted input. Example: [1,3,5] gives 3 and [1,3,5,7] gives 4.
        /// </summary>
        private static double Median(double[] array)
        {
            bool odd = IsOdd(array);
            double median = 0.0;
            if(odd)
            {
                median = array[(array.Length + 1) / 2 - 1];
            }
            else
            {
                median = 0.5 * (array[(array.Length) / 2 -1] + array[(array.Length) / 2 ]);
            }
            return median;
            
        }

        /// <summary>
        /// Takes the median of the lower half, which includes the middle element when the length is
        /// odd. Example: [1,2,3,4,5] gives the median of [1,2,3], which is 2, and [1,2,3,4] gives
        /// 1.5.
        /// </summary>
        private static double Q1(double[] array)
        {
            bool odd = IsOdd(array);
            double[] array2;

            if(odd)
            {               
                array2 = new double[(array.Length + 1) / 2];
                for(int i = 0;i < array2.Length;++i)
                {
                    array2[i] = array[i];
                }
            }
            else
            {
                array2 = new double[ (array.Length)/2];
                for (int i = 0; i < array2.Length; ++i)
                {
                    array2[i] = array[i];
                }
            }

            return Median(array2);
        }

        /// <summary>
        /// Mirrors Q1 on the upper half, starting at the middle element for odd lengths. Example:
        /// [1,2,3,4,5] gives 4 and [1,2,3,4] gives 3.5.
        /// </summary>
        private static double Q3(double[] array)
        {
            bool odd = IsOdd(array);
            double[] array2;

            if (odd)
            {
                array2 = new double[(array.Length + 1) / 2];
                for (int i = 0; i < array2.Length; ++i)
                {
                    array2[i] = array[i + array2.Length - 1];
                }
            }
            else
            {
                array2 = new double[ (array.Length) /2];
                for (int i = 0; i < array2.Length; ++i)
                {
                    array2[i] = array[i +array2.Length];
                }
            }

            return Median(array2);
        }


        /// <summary>
        /// Builds an n×2 matrix whose columns are the derivatives of exp(a+b·x) with respect to a
        /// and b, namely f and x·f. It returns the inverse of its cross-product.
        /// </summary>
        private static double[,] NonLinearLikelyhood(IntermediateData _intermediateDat,double[,] _coefficients)
        {
            double[,] X = new double[_intermediateDat.Y.Length, 2];
            double[,] X3;

            for (int i = 0; i < _intermediateDat.Y.Length; ++i)
            {
                double[] _xrow = XRow(_intermediateDat, i);
                X[i, 0] = PredictOneValueNonLinear(_xrow, _coefficients);
                X[i, 1] = _xrow[0] * PredictOneValueNonLinear(_xrow, _coefficients);
            }

            double[,] Xt = MatrixOperations.MatrixProduct(MatrixOperations.MatrixTranspose(X), X);
            X3 = new double[2, 2];
            MatrixOperations.MatrixInverse(Xt, out X3);
            return X3;
        }

        /// <summary>
        /// The first coefficient is the intercept, and coefficient i pairs with predictor i-1.
        /// </summary>
        private static double PredictOneValueLinear(double[] _xrow, double[,] _coefficients)
        {
            double _ypred = _coefficients[0, 0];
            for (int i = 1; i < _coefficients.GetLength(0); ++i)
            {
                _ypred += _xrow[i - 1] * _coefficients[i, 0];
            }
            return _ypred;
        }

        /// <summary>
        /// Uses only the first predictor column and the first two coefficients.
        /// </summary>
        private static double PredictOneValueNonLinear(double[] _xrow, double[,] _coefficients)
        {
            return System.Math.Exp((_coefficients[0, 0] + _coefficients[1, 0]* _xrow[0]));
           
        }



        /// <summary>
        /// Example: an MSE of 4 and a diagonal entry of 0.25 give a standard error of 1.
        /// </summary>
        private static double[] StdError(double[,] _inverseXtX, double _mse)
        {
            double[] _stdErrorOfCoef = new double[_inverseXtX.GetLength(0)];
            for (int i = 0; i < _stdErrorOfCoef.Length; ++i)
            {
                _stdErrorOfCoef[i] = System.Math.Sqrt( _mse * _inverseXtX[i, i]) ;
            }
            return _stdErrorOfCoef;
        }

        private static double[] XRow(IntermediateData _intermediateDat, int _rowIndex)
        {
            double[] _xrow = new double[_intermediateDat.X.GetLength(1)];
            for (int i = 0; i < _intermediateDat.X.GetLength(1); ++i)
            {
                _xrow[i] = _intermediateDat.X[_rowIndex, i];
            }
            return _xrow;
        }

    }
}
