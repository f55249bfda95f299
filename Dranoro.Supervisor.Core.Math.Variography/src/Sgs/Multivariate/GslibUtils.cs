using System;

namespace Dranoro.Supervisor.Core.Math.Variography.Sgs.Multivariate
{
    /// <summary>
    /// A class to store whatever functions may be required
    /// </summary>
    public class GslibUtils
    {
        #region Fields
        /// <summary>
        /// small constant to compare to.
        /// </summary>
        public const double EPSLON = 1.0e-8;
        /// <summary>
        /// pi divided by 180, used to convert degrees to radians.
        /// </summary>
        public const double DEG2RAD = 0.017453292519943278;
        #endregion

        #region Static methods
        /// <summary>
        /// Normal sdist function.
        /// </summary>
        /// <returns>Normal variable.</returns>
        /// <param name="y">Y value.</param>
        public static double Normsdist(double y)
        {
            double pi = System.Math.PI;
            // This is the standard normal density, not the cumulative distribution; for y = 0 it
            // gives 1/sqrt(2π), about 0.3989.
            return System.Math.Exp(-System.Math.Pow(y, 2) / 2) / System.Math.Sqrt(2 * pi);
        }
        /// <summary>
        /// Computes psi ordered polynomial expansion.
        /// </summary>
        /// <returns>The psi.</returns>
        /// <param name="orderedValues">Ordered data values.</param>
        /// <param name="standardisedWeights">Normalised form of raw weights. </param>
        /// <param name="numPolynomails">Number polynomails.</param>
        public static double[] CompPsi(double[] orderedValues, double[] standardisedWeights, int numPolynomails)
        {
            double[] psi = new double[numPolynomails];
            int datasize;
            double ff, y, dist;
            double[] a;

            datasize = orderedValues.Length;
            ff = 0.0;
            a = new double[numPolynomails];

            // The loop runs over gaps between consecutive sorted values, so datasize values give
            // datasize-1 terms, and ff builds the cumulative weight up to each gap.
            for (int ipoint = 1; ipoint < datasize; ipoint++)
            {
                ff = ff + standardisedWeights[ipoint - 1];
                y = Gauinv(ff);
                dist = Normsdist(y);
                dist = (orderedValues[ipoint - 1] - orderedValues[ipoint]) * dist;
                a[0] = 1.0;
                // Hermite polynomials are built by recurrence from H0 = 1 and H1 = -y, so
                // numPolynomails must be at least 2 or psi[1] and a[1] go out of range.
                a[1] = -y;
                psi[1] = psi[1] + a[0] * dist;
                for (int i = 2; i < numPolynomails; i++)
                {
                    a[i] = (-a[i - 1] * y) / System.Math.Sqrt(Convert.ToDouble(i)) -
                           a[i - 2] * (System.Math.Sqrt(Convert.ToDouble(i - 1) / Convert.ToDouble(i)));
                    // Term i takes the polynomial of degree i-1, i.e. the integrated Hermite
                    // expansion over each gap.
                    psi[i] = psi[i] + a[i - 1] * dist;
                }
            }
            // Coefficient zero is the weighted mean of the values, replacing anything the loop
            // left there.
            psi[0] = 0.0;
            for (int ipoint = 0; ipoint < datasize; ipoint++)
            {
                psi[0] = psi[0] + orderedValues[ipoint] * standardisedWeights[ipoint];
            }
            for (int i = 1; i < numPolynomails; i++)
            {
                psi[i] = psi[i] / System.Math.Sqrt(Convert.ToDouble(i));
            }
            return psi;
        }
        /** <summary>
        * The gcum Function - Calc Composite Normal CDF
        * </summary>
        **/
        public static double Gcum(double x)
        {
            double temp = 0.0;
            double z = x;
            if(x == 0.0)
            {
                return temp = 0.5;
            }
            if(z < 0.0)
            {
                z = -z;
            }

            // This is a fixed polynomial approximation to the normal CDF in t; its error is of
            // order 1e-7.
            double t = 1.0 / (1.0 + 0.2316419 * z);

            temp = t * (0.31938153 + t * (-0.356563782 + t * (1.781477937 + t *
                    (-1.821255978 + t * 1.330274429))));
            double aux = 0.0;
            // For |z| above 6 the density is dropped, so the result becomes exactly 0 or 1.
            if(z <= 6.0)
            {
                aux = System.Math.Exp(-z * z / 2.0) * 0.3989422803;
            }
            temp = 1.0 - aux * temp;
            if(x > 0.0)
            {
                return temp;
            }
            // For negative arguments the result comes from symmetry, CDF(-z) = 1 - CDF(z).
            temp = 1.0 - temp;
            return temp;
        }

        /** <summary>
         * The powint function - power interpolation
         * Arguements
         * ==========
         * xlow  , xhigh       limits of the support (xlow < xhigh)
         * ylow  , yhigh       limits of the attribute (ylow < yhigh)
         * xval                value whose inverse is needed
         * pow                 power
         * Returns
	     * =======
	     * powint              interpolated value
         * </summary>
         **/
        public static double Powint(double xlow, double xhigh, double ylow, double yhigh,
                                    double xval, double pow)
        {
            double powint = 0.0;
            double EPSLON = 1.0e-19;

            // When the interval has no width the midpoint of the y range is returned, which avoids
            // dividing by zero.
            if (xhigh - xlow < EPSLON)
            {
                powint = (yhigh + ylow) / 2.0;
            }
            else
	        {
		        double cpow = (xval - xlow) / (xhigh - xlow);
		        // pow = 1 gives linear interpolation; xval outside the interval is extrapolated,
		        // and a negative cpow with a fractional pow gives NaN.
		        powint = ylow + (yhigh - ylow) * System.Math.Pow(cpow, pow);
	        }
            return powint;
        }

        /// <summary>
        /// Returns a 3x3 matrix containing rotation values
        /// </summary>
        /// <returns>The rotation matrix.</returns>
        /// <param name="ang1">Angle 1.</param>
        /// <param name="ang2">Angle 2.</param>
        /// <param name="ang3">Angle 3.</param>
        /// <param name="anis1">Anis 1.</param>
        /// <param name="anis2">Anis 2.</param>
        public static double[,] CreateRotationMatrix(double ang1, double ang2, double ang3, double anis1, double anis2)
        {
            double alpha;
            // Convert the GSLIB nomenclature to the reference frame on thesolid.
            if (ang1 >= 0.0 && ang1 < 270.0)
                alpha = (90.0 - ang1) * DEG2RAD;
            else
                alpha = (450.0 - ang1) * DEG2RAD;
            double beta = -1.0 * ang2 * DEG2RAD;
            double theta = ang3 * DEG2RAD;

            double sina = System.Math.Sin(alpha);
            double sinb = System.Math.Sin(beta);
            double sint = System.Math.Sin(theta);
            double cosa = System.Math.Cos(alpha);
            double cosb = System.Math.Cos(beta);
            double cost = System.Math.Cos(theta);

            // The anisotropy ratios are floored at 1e-20 so that a zero ratio cannot cause a
            // division by zero.
            double afac1 = 1.0 / System.Math.Max(anis1, 1.0e-20);
            double afac2 = 1.0 / System.Math.Max(anis2, 1.0e-20);

            double[,] rotationMatrix = new double[3, 3] 
            {
                {
                    (cosb * cosa),(cosb * sina),(-sinb)
                },
                {
                    (afac1 * (-cost * sina + sint * sinb * cosa)), (afac1 * (cost * cosa + sint * sinb * sina)),
                     (afac1 * (sint * cosb))
                },
                {
                   (afac2 * (sint * sina + cost * sinb * cosa)),(afac2 * (-sint * cosa + cost * sinb * sina)),
                    (afac2 * (cost * cosb))
                }
            };

            return rotationMatrix;
        }

        /// <summary>
        /// Calculates variable SQDIST.
        /// </summary>
        /// <returns>SQDIST.</returns>
        /// <param name="dx">Delta in x-axis direction.</param>
        /// <param name="dy">Delta in y-axis direction.</param>
        /// <param name="dz">Delta in z-axis direction.</param>
        /// <param name="rotationMatrix">Rotation matrix.</param> 
        public static double Sqdist(double dx, double dy, double dz, Tuple<double,double,double,double,double,double> rotationMatrix)
        {
            // The tuple holds the three diagonal terms first (Item1-3) and the cross terms after,
            // which is why Item4 pairs with dx*dy; the cross terms must already include the factor
            // of two.
            return rotationMatrix.Item1 * (dx * dx) +
                   rotationMatrix.Item4 * (dx * dy) +
                   rotationMatrix.Item5 * (dx * dz) +
                   rotationMatrix.Item2 * (dy * dy) +
                   rotationMatrix.Item6 * (dy * dz) +
                   rotationMatrix.Item3 * (dz * dz);
        }

        /// <summary>
        /// Locates a value inside an array.
        /// </summary>
        /// <returns>Index of the block.</returns>
        /// <param name="xx">Xx Array to locate value in.</param>
        /// <param name="n">Number of elememts in the array.</param>
        /// <param name="istart">Istart.</param>
        /// <param name="iend">Iend.</param>
        /// <param name="x">X.</param>
        public static int Locate(double[] xx, int n, int istart, int iend, double x)
        {
            // gets the first block.
            if (istart > iend || x < xx[istart])
            {
                // Values below the range, or an empty range, map to istart; values above map to
                // iend, so the result is always a valid index in the searched range.
                return istart;
            }
            // gets the last block.
            if (x > xx[iend])
            {
                return iend;
            }
            // calculates the mid block.
            int mid = (istart + iend) >> 1;

            // gets any mid block.
            if (x == xx[mid])
            {
                return mid;
            }
            if (x < xx[mid])
            {
                // The n argument is never read, so passing 0 in the recursion has no effect.
                return Locate(xx, 0, istart, mid - 1, x);
            }
            return Locate(xx, 0, mid + 1, iend, x);
        }
        /// <summary>
        /// Gauinv the specified function.
        /// </summary>
        /// <returns>The Gauinv function.</returns>
        /// <param name="p">The probability.</param>
        public static double Gauinv(double p)
        {
            // Largest allowed normal deviate.
            const double LIMIT = 1.0e10;
            double a, b, c, d, e, f, g, h, i, j;
            double gauinv = 0;

            // Rational approximation constants.
            a = -0.322232431088e0;
            b = -1.00000000000e0;
            c = -0.342242088547e0;
            d = -0.204231210245e-1;
            e = -0.453642210148e-4;

            f = 0.993484626060e-1;
            g = 0.588581570495e0;
            h = 0.531103462366e0;
            i = 0.103537752850e0;
            j = 0.38560700634e-2;

            const double eps = 1.0e-10;

            // Error checking.
            if (p < eps)
            {
                gauinv = -LIMIT;
                return gauinv;
            }
            if (p > 1.0 - eps)
            {
                gauinv = LIMIT;
                return gauinv;
            }
            gauinv = 0.0;
            if (p == 0.5)
            {
                return gauinv;
            }
            double pp = p;
            if (p > 0.5)
            {
                pp = 1 - pp;
            }
            // The approximation works on the lower tail only; upper-tail values are mirrored by
            // using 1-p and keeping the positive sign.
            double t = System.Math.Sqrt(System.Math.Log(1.0 / (pp * pp)));
            gauinv = t + ((((t * e + d) * t + c) * t + b) * t + a) / ((((t * j + i) * t + h) * t + g) * t + f);
            // Exact comparison is intended: pp equals p only when p is below 0.5, where the
            // deviate is negative.
            if (p == pp)
            {
                gauinv = -gauinv;
            }
            return gauinv;
        }
        #endregion
    }
}
