/*
 * Least-squares line fitting and correlation over paired X and Y arrays, plus containers for the
 * results. Every sum and count admits a value only when it lies strictly between low and up, so
 * values outside that range are left out. UpperLowerLimit builds a padded range so that no real
 * value fails this strict test. LinearRegressionLeft and LinearRegressionRight each carry three
 * Point2d arrays.
 */
using Dranoro.Supervisor.Core.Math.Utils;
using System;

namespace Dranoro.Supervisor.Core.Math.ContactPlot
{
    public class LinearRegression
    {
        public LinearRegression() { }
        public double Correlation { get; set; }              //r^2 
        public double RegressionCoeffientM { get; set; }     //M in Y = MX +C
        public double RegressionConstantC { get; set; }      //C in Y = MX +C 
    }

    public class LinearRegressionLeft
    {
        public LinearRegressionLeft(Point2d[] _left95, Point2d[] _leftCentre, Point2d[] _left05)
        {
            Left95 = _left95;
            LeftCentre = _leftCentre; 
            Left05 = _left05;
        }
        public Point2d[] Left95 { get; set; }
        public Point2d[] LeftCentre { get; set; }
        public Point2d[] Left05 { get; set; }
    }

    public class LinearRegressionRight
    {
        public LinearRegressionRight() { }
        public LinearRegressionRight(Point2d[] _right95, Point2d[] _rightCentre, Point2d[] _right05)
        {
            Right95 = _right95;
            RightCentre = _rightCentre;
            Right05 = _right05; 
        }
        public Point2d[] Right95 { get; set; }
        public Point2d[] RightCentre { get; set; }
        public Point2d[] Right05 { get; set; }
    }

    public class LinearRegressionHelper
    {
        /// <summary>
        /// return a sum(X^p),  for example: sum(X^2)
        /// </summary>
        private static double Sum_ArrPower(double[] arr, double p, double low, double up)
        {
            // Tests only this array's own value, so an entry counts whatever its partner in
            // another array holds.
            double r = 0;
            int len = arr.Length;
            for (int i = 0; i < len; i++)
            {
                if (arr[i] > low && arr[i] < up)
                {
                    r += System.Math.Pow(arr[i], p);
                }
            }
            return r;
        }

        /// <summary>
        /// return a SUM(X*Y) , X is an array
        /// </summary>
        private static double Sum_XYArr(double[] arr1, double[] arr2, double low, double up)
        {
            // An entry counts only when both factors are in range, which matches the pair counts
            // in LinearRegression and Correl_XY. arr2 must be at least as long as arr1.
            double r = 0;
            int len = arr1.Length;
            for (int i = 0; i < len; i++)
            {
                if (arr1[i] > low && arr1[i] < up && arr2[i] > low && arr2[i] < up)
                {
                    r += (arr1[i] * arr2[i]);
                }
            }
            return r;
        }

        /// <summary>
        /// return a sum(X^p) over pairs where both X and the other value are in range
        /// </summary>
        private static double Sum_PairPower(double[] arr, double[] other, double p, double low, double up)
        {
            // Uses the same pair filter as N in LinearRegression, so every sum covers exactly the
            // counted points.
            double r = 0;
            for (int i = 0; i < arr.Length; i++)
            {
                if (arr[i] > low && arr[i] < up && other[i] > low && other[i] < up)
                {
                    r += System.Math.Pow(arr[i], p);
                }
            }
            return r;
        }

        /// <summary>
        /// Simple linear regression function * 
        /// </summary>

        public static LinearRegression LinearRegression(double[] X, double[] Y, double low, double up)
        {
            LinearRegression regre = new LinearRegression();
            //Compute the number of not missing points
            int N = 0;
            for (int i = 0; i < X.Length; i++)
            {
                if (X[i] > low && X[i] < up && Y[i] > low && Y[i] < up)
                {
                    N++;
                }
            }
            // num1 is the sum of Y, num2 the sum of X, num4 the sum of X squared and num5 the sum
            // of XY, all over the counted pairs.
            double num1 = Sum_PairPower(Y, X, 1d, low, up);
            double num2 = Sum_PairPower(X, Y, 1d, low, up);
            double num3 = Sum_PairPower(X, Y, 2d, low, up);
            double num4 = Sum_PairPower(X, Y, 2d, low, up);
            double num5 = Sum_XYArr(X, Y, low, up);
            // Slope M = (N·ΣXY − ΣX·ΣY) / (N·ΣX² − (ΣX)²). For (1,2), (2,4), (3,6): N = 3, ΣX = 6,
            // ΣY = 12, ΣX² = 14 and ΣXY = 28, so M = (84 − 72) / (42 − 36) = 2.
            double num = (N * num5) - (num1 * num2);
            // den is zero when fewer than two pairs count or all counted X are equal. Double
            // division then yields infinity or NaN rather than throwing.
            double den = ((N * num4) - (num2 * num2));

            regre.RegressionCoeffientM = num / den;
            // Intercept C = (ΣY·ΣX² − ΣX·ΣXY) / den, sharing den with the slope. In the example
            // (168 − 168) / 6 = 0, so Y = 2X.
            num = (num1 * num4) - (num2 * num5);
            regre.RegressionConstantC = num / den;

            return regre;
        }

        /// <summary>
        /// Simple correlation function *
        /// </summary>
        private static double Correl_XY(double[] X, double[] Y, double low, double up)
        {
            //computes the linear correlation index between the sets of numbers X and  Y
            double r = 1;
            // r stays 1 when no pair is in range.
            int n = 0;

            for (int i = 0; i < X.Length; i++)
            {
                if (X[i] > low && X[i] < up && Y[i] > low && Y[i] < up)
                {
                    n++;
                }
            }
            // These single-array sums test each value alone, while n and sXY need both values of a
            // pair in range.
            double sY = Sum_ArrPower(Y, 1d, low, up);
            double sX = Sum_ArrPower(X, 1d, low, up);
            double sYY = Sum_ArrPower(Y, 2d, low, up);
            double sXX = Sum_ArrPower(X, 2d, low, up);
            double sXY = Sum_XYArr(X, Y, low, up);

            if (n > 0)
            {
                // Pearson r = (n·ΣXY − ΣX·ΣY) / √((n·ΣX² − (ΣX)²)(n·ΣY² − (ΣY)²)). For (1,2),
                // (2,4), (3,6) this is 12 / √(6·24) = 1.
                double num = ((n * sXY) - (sX * sY));
                double den = ((n * sXX - sX * sX) * (n * sYY - sY * sY));

                r = num / System.Math.Sqrt(den);
            }
            return r;

        }

        /// <summary>
        /// get the lower and upper limits over both arrays
        /// </summary>
        public static double[] UpperLowerLimit(double[] x, double[] y)
        {
            // Loops over the length of x, so y must be at least as long; one shared range covers
            // both arrays.
            int len = x.Length;

            double minx = 1.0E+21;
            double maxx = -1.0E+21;
            double miny = 1.0E+21;
            double maxy = -1.0E+21;

            for (int i = 0; i < len; i++)
            {
                double vx = x[i];
                double vy = y[i];
                if (vx < minx)
                {
                    minx = vx;
                }
                if (vy < miny)
                {
                    miny = vy;
                }
                if (vx > maxx)
                {
                    maxx = vx;
                }
                if (vy > maxy)
                {
                    maxy = vy;
                }
            }

            // Pads each side by 0.00001 because the sums use strict < and >, which would otherwise
            // drop the smallest and largest values. For example, x = [1, 3] and y = [2, 5] give
            // [0.99999, 5.00001].
            return new double[] 
            { 
                System.Math.Min(minx, miny) - 0.00001, 
                System.Math.Max(maxx, maxy) + 0.00001 
            };
        }

    }
}
