/*
 * Static numeric helpers with no shared state: the standard normal density, cumulative probability
 * and quantile, power interpolation, bracket search in a sorted array, anisotropic rotation and
 * squared distance, Hermite-style coefficients for weighted sorted values, and point-to-point
 * covariance from a nested variogram. CreateRotationMatrix and Sqdist are linked through
 * GslibStructure, which stores the six coefficients that Sqdist reads. PointCovariance builds on
 * Sqdist to sum each structure's contribution. CompPsi relies on Gauinv and Normsdist.
 */
using System;

namespace Dranoro.Supervisor.Core.Math.Variography.Gslib
{
    public class GslibUtils
    {
        #region Constants

        /// <summary>
        /// EPSLON is the squared-distance threshold below which PointCovariance treats two points
        /// as coincident; DEG2RAD converts degrees to radians.
        /// </summary>
        public const double EPSLON = 1e-8;
        public const double DEG2RAD = 0.017453292519943278;
        #endregion

        /// <summary>
        /// Returns exp(-y²/2)/sqrt(2π); y = 0 gives about 0.3989.
        /// </summary>
        public static double Normsdist(double y)
        {
            double pi = System.Math.PI;

            return System.Math.Exp(-System.Math.Pow(y, 2) / 2.0) / System.Math.Sqrt(2.0 * pi);
        }

        /// <summary>
        /// psi[0] is the weighted sum of the values. Each higher psi[j] sums, over every adjacent
        /// pair, the value step times the normal density at the quantile of the cumulative weight
        /// times a polynomial value, and is then divided by sqrt(j). numPolynomails must be at
        /// least 2, because psi[1] and pl[1] are written unconditionally, and both arrays must have
        /// the same length.
        /// </summary>
        public static double[] CompPsi(double[] orderedValues, double[] standardisedWeights, int numPolynomails)
        {
            double[] psi = new double[numPolynomails];
            
            int numSamples = orderedValues.Length;
            double pl1 = 0;

            double[] pl = new double[numPolynomails];

            // Each pass handles the pair (i-1, i), and pl1 is the weight accumulated through
            // sample i-1. With a single sample there are no pairs, so every psi[j] above 0 stays
            // zero.
            for (int i = 1; i < numSamples; i++)
            {
                pl1 += standardisedWeights[i-1];

                double y = GslibUtils.Gauinv(pl1);
                double normsDist = GslibUtils.Normsdist(y);

                // fn is the earlier value minus the later one, scaled by the density at y, so it
                // is negative when the values ascend.
                double fn = (orderedValues[i - 1] - orderedValues[i])*normsDist;

                pl[0] = 1.0;
                pl[1] = -y;

                psi[1] = psi[1] + pl[0]*fn;

                // start loop for hermitian polynomials
                for (int j = 2; j < numPolynomails; j++)
                {
                    // This recurrence starts from pl[0] = 1 and pl[1] = -y; for j = 2 it gives (y²
                    // - 1)/sqrt(2). Note that psi[j] takes pl[j-1], one degree lower than j.
                    pl[j] = -pl[j - 1]*y/System.Math.Sqrt(Convert.ToDouble(j)) -
                            (pl[j - 2]*System.Math.Sqrt((Convert.ToDouble(j - 1))/(Convert.ToDouble(j))));
                    psi[j] = psi[j] + pl[j - 1]*fn;
                    // end hermite loop
                }
                // end loop over pairs of data values
            }
            // The pair loop never touches psi[0]; it is set here to the weighted sum of the
            // values.
            psi[0] = 0.0;

            for (int i = 0; i < numSamples; i++)
            {
                psi[0] = psi[0] + orderedValues[i]*standardisedWeights[i];
            }
            for (int j = 1; j < numPolynomails; j++)
            {
                psi[j] = psi[j]/System.Math.Sqrt(Convert.ToDouble(j));
            }
            return psi;
        }

        /// <summary>
        /// Standard normal cumulative probability, computed as a polynomial in t = 1/(1 +
        /// 0.2316419|x|) times the density. x = 0 returns exactly 0.5. For |x| &gt; 6 the density
        /// term stays 0, so the result is exactly 1, or 0 for negative x.
        /// </summary>
        public static double Gcum(double x)
        {
            double prob = 0.0;
            double rrtpi = 0.3989422803;
            double ap = x;
            if (x == 0.0)
            {
                return prob = 0.5;
            }
            if (ap < 0.0)
                ap = -ap;
            double t = 1.0 / (1.0 + 0.2316419 * ap);
            prob = t * (0.31938153 + t * (-0.356563782 + t * (1.781477937 + t * (-1.821255978 + t * 1.330274429))));
            double z = 0.0;
            if (ap <= 6.0)
            {
                z = System.Math.Exp(-ap * ap / 2.0) * rrtpi;
            }
            prob = 1.0 - z * prob;
            // The polynomial gives the value for |x|; negative inputs use the symmetry 1 minus
            // that value.
            if (x > 0.0)
            {
                return prob;
            }
            prob = 1.0 - prob;
            return prob;
        }
        /// <summary>
        /// Interpolates between (xlow, ylow) and (xhigh, yhigh) with the fraction raised to pow:
        /// xlow 0, xhigh 10, ylow 1, yhigh 3, xval 5 and pow 2 give 1 + 2·0.25 = 1.5. When xhigh −
        /// xlow is below 1e-19, which includes a reversed interval, it returns the mean of the two
        /// y values.
        /// </summary>
        public static double Powint(double xlow, double xhigh, double ylow, double yhigh, double xval, double pow)
        {
            double powint = 0;
            double eps = 1.0e-19;
            if ((xhigh - xlow) < eps)
                powint = (yhigh + ylow)/2.0;
            else
            {
                double cpow = (xval - xlow) / (xhigh - xlow);
                powint = ylow + (yhigh - ylow) * System.Math.Pow(cpow, pow);
            }
            return powint;
        }

        /// <summary>
        /// Angles are in degrees. ang1 becomes an angle from the x axis via 90 − ang1, ang2 is
        /// negated and ang3 is used as is. Rows 2 and 3 are divided by anis1 and anis2 (floored at
        /// 1e-20), which stretches minor-axis distances into units of the major range. With all
        /// angles 0, alpha is 90° and row 0 is (0, 1, 0).
        /// </summary>
        public static double [,] CreateRotationMatrix(double ang1, double ang2, double ang3, double anis1, double anis2)
        {
            double alpha;
            // Values outside [0, 270) take 450 − ang1, which is 90 − ang1 plus a full turn, so the
            // sines and cosines are the same either way.
            if (ang1 >= 0.0 && ang1 < 270.0)
            {
                alpha = (90.0 - ang1) * DEG2RAD;
            }
            else
            {
                alpha = (450.0 - ang1) * DEG2RAD;
            }
            double beta = -1.0 * ang2 * DEG2RAD;
            double theta = ang3 * DEG2RAD;
            double sina = System.Math.Sin(alpha);
            double sinb = System.Math.Sin(beta);
            double sint = System.Math.Sin(theta);
            double cosa = System.Math.Cos(alpha);
            double cosb = System.Math.Cos(beta);
            double cost = System.Math.Cos(theta);
            double anis11 = 1.0 / System.Math.Max(anis1, 1.0e-20);
            double anis21 = 1.0 / System.Math.Max(anis2, 1.0e-20);

            double[,] rotMat = new double[3, 3];

            rotMat[0, 0] = ( + cosb * cosa);
            rotMat[0, 1] = ( + cosb * sina);
            rotMat[0, 2] = ( - sinb);
            rotMat[1, 0] = (anis11 * (-cost * sina + sint * sinb * cosa));
            rotMat[1, 1] = ( anis11 * (+cost * cosa + sint * sinb * sina));
            rotMat[1, 2] = ( anis11*(+sint * cosb));
            rotMat[2, 0] = ( anis21*(+sint * sina + cost * sinb * cosa));
            rotMat[2, 1] = ( anis21*(-sint * cosa + cost * sinb * sina));
            rotMat[2, 2] = ( anis21*(+cost * cosb));
            return rotMat;
        }

        /// <summary>
        /// Returns |M h|² from the six coefficients as laid out by GslibStructure; with no rotation
        /// and no anisotropy it reduces to dx² + dy² + dz².
        /// </summary>
        public static double Sqdist(double dx, double dy, double dz, 
            Tuple<double, double, double, double, double, double> rotationMatrix)
        {
            double cont =
                rotationMatrix.Item1*(dx*dx) + rotationMatrix.Item4*(dx*dy) + rotationMatrix.Item5*(dx*dz)
                 + rotationMatrix.Item2*(dy*dy) + rotationMatrix.Item6*(dy*dz)
                 + rotationMatrix.Item3*(dz*dz);
            
            return cont;
        }
        
        /// <summary>
        /// Bisection over xx[istart..iend], which must be ascending. Below xx[istart], or with an
        /// empty range, it returns istart; above xx[iend] it returns iend. Otherwise it returns
        /// iend on an exact hit and iend − 1 if not. For xx = {1, 3, 5, 7}, range 0..3 and x = 4,
        /// the bounds narrow to 1 and 2 and it returns 1.
        /// </summary>
        public static int Locate(double[] xx, int n, int istart, int iend, double x)
        {
            if (istart > iend || x < xx[istart])
                return istart;
            if (x > xx[iend])
                return iend;

            while (istart + 1 < iend)
            {
                int i = (istart + iend) >> 1;
                if (x < xx[i])
                    iend = i;
                else
                    istart = i;
            }
            if (iend < n && xx[iend] == x)
                return iend;
            else
                return iend - 1;
        }
        
        /// <summary>
        /// Standard normal quantile, from a rational approximation in y = sqrt(ln(1/p²)) on the
        /// smaller tail. p below 1e-10 gives −1e10, p above 1 − 1e-10 gives 1e10, and p = 0.5 gives
        /// 0.
        /// </summary>
        public static double Gauinv(double p)
        {
            /* Local variables */
            double a, b, c, d, e;
            double p0 = 0.099348462606;
            double p1 = 0.588581570495;
            double p2 = 0.531103462366;
            double p3 = 0.10353775285;
            double p4 = 0.0038560700634;
            double lim = 1e-10;
            double p_low;
            double eps = lim;

            a = -.322232431088;
            b = -1.0;
            c = -.342242088547;
            d = -.0204231210245;
            e = -.0000453642210148;

            double gauinvResult;

            if (p < eps)
            {
                gauinvResult = -1e10;
                return gauinvResult;
            }
            if (p > 1.0 - eps)
            {
                gauinvResult = 1e10;
                return gauinvResult;
            }

            gauinvResult = 0;
            if (p == 0.5)
            {
                return gauinvResult;
            }

            // Upper-tail probabilities are folded to their complement, and the sign is restored
            // below, so results are symmetric about 0.5.
            p_low = p;
            if (p > 0.5)
                p_low = 1.0 - p_low;

            double y = System.Math.Sqrt(System.Math.Log(1.0 / (p_low * p_low)));
            gauinvResult = y + ((((y * e + d) * y + c) * y + b) * y + a) / ((((y * p4 + p3) * y + p2) * y + p1) * y + p0);
            //
            // If original p was lower tail, take the negative of the quantile
            // value
            //

            if (p == p_low)
                gauinvResult = -gauinvResult;

            return gauinvResult;
        }

        // non GSLIB
        public static void PointCovariance(GslibVariogram vario, double[] point1, double[] point2, out double cmax, out double cova)
        {
            // cmax is the nugget plus every structure's sill, with 999 in place of the sill for
            // each power-law structure. At least one structure is needed, because the coincidence
            // test reads structures[0].
            cmax = vario.Nugget;

            // loop through the other parameters
            var structures = vario.GetStructures();
            for (int index = 0; index < structures.Count; index++)
            {
                GslibStructure structure = structures[index];
                cmax += (structure.Type == GslibStructureType.PowerLaw) ? 999.0 : structure.Sill;
            }

            double dx1 = point1[0] - point2[0];
            double dy1 = point1[1] - point2[1];
            double dz1 = point1[2] - point2[2];

            // check for 0 or negative
            var d1 = Sqdist(dx1, dy1, dz1, structures[0].RotationMatrix);
            // Only the first structure's anisotropy is used for this test. Below EPSLON the result
            // is cmax, so the nugget enters cova only at zero distance.
            if (d1 < EPSLON)
            {
                //  zero distance signifies there are multiple samples
                // in the block, in that case set the covariance to cmax
                cova = cmax;
                return;
            }

            cova = 0.0;
            // loop through all nested structures
            for (int j = 0; j < structures.Count; j++)
            {
                // Each structure measures distance with its own coefficients, so d is compared
                // against that structure's own Range1.
                GslibStructure structure = structures[j];


                    // sum non-spherical covariance contribution
                    double d = System.Math.Sqrt(Sqdist(dx1, dy1, dz1, structure.RotationMatrix));

                    // handle the nested structures
                    switch (structure.Type)
                    {
                        case GslibStructureType.Spherical:
                            // Spherical: zero at or beyond the range. At half the range, 1 −
                            // 0.5·(1.5 − 0.125) leaves 0.3125 of the sill.
                            double d_ = d / structure.Range1;
                            // spherical model
                            if (!(d_ < 1.0))
                                break;
                            cova += structure.Sill* (1.0 - d_*(1.5 - 0.5*d_ * d_));
                            break;
                        // Exponential and Gaussian both fall to exp(−3), about 5% of the sill, at
                        // d = Range1.
                        case GslibStructureType.Exponential:
                            // exponential model
                            cova += structure.Sill*System.Math.Exp(-3.0*d/structure.Range1);
                            break;
                        case GslibStructureType.Gaussian:
                            // gaussian model
                            cova += structure.Sill*System.Math.Exp(-3.0* (d/structure.Range1) * (d/structure.Range1));
                            break;
                        // Power law adds cmax minus sill·d^Range1, so here Range1 serves as the
                        // exponent.
                        case GslibStructureType.PowerLaw:
                            // power model
                            cova = cova + cmax - structure.Sill*System.Math.Pow(d, structure.Range1);
                            break;
                        // Hole effect turns negative past half the range and reaches −sill at d =
                        // Range1.
                        case GslibStructureType.CosineHoleEffect:
                            // hole effect model
                            cova += structure.Sill*System.Math.Cos((d/structure.Range1)*System.Math.PI);
                            break;
                    }
            }
            // end for

        }
    }
}
