/*
 * Turns raw data rows into the X matrix, the Y vector and the column means that the regression
 * works on. The main constructor checks the Linear, Exponential and Polynomial flags of
 * RegressionParams one after another. Linear and Exponential copy the selected columns into X.
 * Exponential either copies Y as is or takes its log after a shift kept in ConstantA. Polynomial
 * builds powers of one column and, when Orthogonal is set, centres them and passes them through
 * QRDecomposition.QR. The flags are checked separately, so with more than one set, a later block
 * overwrites X, Y and the means. X and Y must be allocated before the helpers fill them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dranoro.Supervisor.Core.Math.MultipleLinearRegression
{
    public class IntermediateData
    {        
            /// <summary>
            /// Centered and reduced independent variable
            /// </summary>
            public double[,] X;
            
            /// <summary>
            /// Normalised independent variables [-1,1]
            /// </summary>
            public double[,] XNormal;

            /// <summary>
            /// Model polynomial 
            /// </summary>
            public double[,] Polynomial;
            
            /// <summary>
            /// Dependend variable
            /// </summary>
            public double[] Y;

            /// <summary>
            /// Mean of the Xs
            /// </summary>
            public double[] MeanX;
            
            /// <summary>
            /// Mean of the Y
            /// </summary>
            public double MeanY;

            /// <summary>
            /// Targets for the out parameters of the helper methods; each constructor branch copies
            /// them into the public MeanX and MeanY.
            /// </summary>
            double[] _meanX;
            double _meanY;

            /// <summary>
            /// Constant for exponential
            /// </summary>
            public double ConstantA = -1;

            /// <summary>
            /// Y is sized here once for every branch, because GetY and GetLnY write into it and do
            /// not allocate it.
            /// </summary>
            public IntermediateData(List<double[]> _values, RegressionParams _params)
            {
                Y = new double[_values.Count];
                // X must have rows equal to the number of rows in _values before GetXLinear runs,
                // since it writes into X rather than returning an array.
                if (_params.Linear)
                {
                    X = new double[_values.Count, _params.NumberOfIndependentVariables];
                    GetXLinear(_values, _params, out _meanX);
                    MeanX = _meanX;
                    GetY(_values, _params, out _meanY);
                    MeanY = _meanY;
                }
                if (_params.Exponential)
                {
                    X = new double[_values.Count, _params.NumberOfIndependentVariables];
                    GetXLinear(_values, _params, out _meanX);
                    MeanX = _meanX;
                    // ConstantA is set to 0 before any Y is read; GetLnY may raise it to shift
                    // zero or negative values.
                    ConstantA = 0;
                    // With NonLinearLeastSquare the raw Y is kept, so ConstantA stays 0 and no log
                    // is taken.
                    if (_params.NonLinearLeastSquare)
                    {
                        GetY(_values, _params, out _meanY);
                    }
                    else
                    {
                        GetLnY(_values, _params, out _meanY);
                    }
                    MeanY = _meanY;
                }
                if (_params.Polynomial)
                {
                    // In the orthogonal case the means come from the raw powers, and the centred
                    // powers are replaced by the Q-like output of QRDecomposition.QR.
                    if (_params.Orthogonal)
                    {
                        double[,] _pol = GetPolynomial(_values, _params, out _meanX);
                        MeanX = _meanX;

                        double[,] _R = new double[_params.PolyDegree, _params.PolyDegree];
                        double[,] _Z = CentreVariable(_pol, _meanX);
                        X = QRDecomposition.QR(_Z, out _R);                        
                    }
                    else
                    {
                        // Without Orthogonal, X holds the raw powers, uncentred, with no constant
                        // column.
                        X = GetPolynomial(_values, _params, out _meanX);
                        MeanX = _meanX;                       
                    }
                    GetY(_values, _params, out _meanY);
                    MeanY = _meanY;
                }
            }

            /// <summary>
            /// Whatever flags are set, this constructor takes the linear X path with
            /// log-transformed Y.
            /// </summary>
            public IntermediateData(List<double[]> _values, RegressionParams _params, double add)
            {
                X = new double[_values.Count, _params.NumberOfIndependentVariables];
                Y = new double[_values.Count];

                    GetXLinear(_values, _params, out _meanX);
                    MeanX = _meanX;
                    GetLnY(_values, _params, out _meanY);
                    MeanY = _meanY;
            }
        
        /// <summary>
        /// Returns a new array in which each column has its own mean subtracted; the input is not
        /// changed. A column 1, 2, 3 with mean 2 becomes -1, 0, 1. _meanX needs at least as many
        /// entries as _poly has columns.
        /// </summary>
        private double[,] CentreVariable(double[,] _poly, double[] _meanX)
        {
            double[,] _centredData = new double[_poly.GetLength(0), _poly.GetLength(1)];
            for (int i = 0; i < _poly.GetLength(1); i++)
            {
                double[] row = CopyColumn(_poly, i);
                double _mean = _meanX[i];
                for (int j = 0; j < _poly.GetLength(0); j++)
                {
                    _centredData[j, i] = _poly[j, i] - _mean;
                }
            }
            return _centredData;
        }


        /// <summary>
        /// Standardises each column as (x - mean) / stdev, so 5 with mean 3 and stdev 2 becomes 1.
        /// A column whose stdev is 0 or negative is copied unchanged, which avoids a division by
        /// zero.
        /// </summary>
        private double[,] NormaliseVariable(double[,] X, double[] _meanX, double[] _stdevX)
        {
            double[] _max = new double[X.GetLength(1)];
            double[] _min = new double[X.GetLength(1)];
            double[,] _normalisedData = new double[X.GetLength(0), X.GetLength(1)];
            for (int i = 0; i < X.GetLength(1); i++)
            {
                double[] row = CopyColumn(X, i);
                double _mean = _meanX[i];
                double _stdev = _stdevX[i];
                for (int j = 0; j < X.GetLength(0); j++)
                {
                    if (_stdev > 0)
                    {
                        _normalisedData[j, i] = (X[j, i] - _mean) / (_stdev);
                    }
                    else
                    {
                        _normalisedData[j, i] = X[j, i];
                    }
                }
            }

            return _normalisedData;
        }

        /// <summary>
        /// Builds one column per power of the single variable at IndexOfX[0] and records the mean
        /// of each column.
        /// </summary>
        private double[,] GetPolynomial(List<double[]> _values, RegressionParams _params, out double[] _meanX)
        {
            _meanX = new double[_params.PolyDegree];

            double[,] _tempX = new double[_values.Count, _params.PolyDegree];                    
            for (int p = 0; p < _params.PolyDegree; p++)
            {
                int i = 0;
                foreach (double[] _value in _values)
                {                    
                    // Column p holds x raised to p + 1, so with PolyDegree 3 and x = 2 the row is
                    // 2, 4, 8.
                    _tempX[i, p] = System.Math.Pow(_value[_params.IndexOfX[0]], p + 1);
                    _meanX[p] += _tempX[i, p];
                    i++;
                }
                // Dividing by at least 1 leaves the mean at 0 for an empty list instead of
                // producing NaN.
                _meanX[p] = _meanX[p] / System.Math.Max(1, _tempX.GetLength(0));                
            }
            return _tempX;
        }

        /// <summary>
        /// Column c of X is taken from the row field at IndexOfX[c]; every row needs that index.
        /// </summary>
        private void GetXLinear(List<double[]> _values, RegressionParams _params, out double[] _meanX)
        {
            _meanX = new double[_params.NumberOfIndependentVariables];
            for (int c = 0; c < _params.NumberOfIndependentVariables; c++)
            {
                int i = 0;
                foreach (double[] _value in _values)
                {                    
                    X[i, c] = _value[_params.IndexOfX[c]];
                    _meanX[c] += X[i, c];
                    i++;
                }
                _meanX[c] = _meanX[c] / System.Math.Max(1, X.GetLength(0));
            }
        }

        /// <summary>
        /// Fills Y with the natural log of each value after the shift ConstantA, and returns the
        /// mean of the logged values.
        /// </summary>
        private void GetLnY(List<double[]> _values, RegressionParams _params, out double _meanY)
        {
            _meanY = 0;            
            // This large start value means that with no rows the lowest stays positive and no
            // shift is set.
            double _lowest = 1.0E+20;
            ConstantA = 0;
            foreach (double[] _value in _values)
            {
                _lowest = System.Math.Min(_lowest, _value[_params.IndexOfY]);
            }
            if (_lowest <= 0)
            {
                // Shifts every Y so the smallest becomes positive before the log: a lowest value
                // of -3.7 gives 3 + 10 = 13. A lowest value of zero gives 0 + 10 = 10.
                ConstantA = System.Math.Floor(System.Math.Abs(_lowest)) + 10;
            }                                                     
                int i = 0;
                foreach (double[] _value in _values)
                    {
                        // When a shift is applied, every argument is above 9, so the log is
                        // finite; unshifted values are already positive.
                        Y[i] = System.Math.Log(ConstantA + _value[_params.IndexOfY]);
                        _meanY += Y[i];
                        i++;
                    }                
            _meanY /= System.Math.Max(1, _values.Count);
        }

        /// <summary>
        /// Copies the dependent column into Y unchanged and returns its mean; an empty list gives a
        /// mean of 0.
        /// </summary>
        private void GetY(List<double[]> _values, RegressionParams _params, out double _meanY)
        {
            _meanY = 0;
            int i = 0;
            foreach (double[] _value in _values)
            {
                Y[i] = _value[_params.IndexOfY];
                _meanY += Y[i];
                i++;
            }
            _meanY /= System.Math.Max(1, Y.Length);
        }

        /// <summary>
        /// Returns a copy of one column of a 2-D array as a 1-D array.
        /// </summary>
        private double[] CopyColumn(double[,] X, int index)
        {
            double[] _newRow = new double[X.GetLength(0)];
            for (int i = 0; i < X.GetLength(0); i++)
            {
                _newRow[i] = X[i, index];
            }
            return _newRow;
        }
    }
}
