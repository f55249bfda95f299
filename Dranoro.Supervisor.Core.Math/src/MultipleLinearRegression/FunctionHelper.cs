using System;
using System.Linq;

namespace Dranoro.Supervisor.Core.Math.MultipleLinearRegression
{
     public class FunctionHelper
    {
         //
         // Summary:
         //     CDF of the F distribution
         //
         // Parameters:
         //   F:
         //     CDF evaluated at this specified point
         //
         //   d1:
         //     Degrees of freedom of the first sum of squares
         //
         //   d2:
         //     Degrees of freedom of the second sum of squares.
         //
         // Returns:
         //     The cumulative distribution function evaluated at a point, for the F
         //     distribution with degrees of freedom d1 for the numerator and d2 for the denominator.
         //
         // Exceptions:
         //   System.ArgumentException:
         //     Thrown if LogCompleteBeta() throws an ArgumentException("Attemp to take logarithm
         //     of negative numbers!") or if IncompleteBeta() throws an ArgumentException("Invalid
         //     degree of freedom!") or IncompleteBeta() throws an ArgumentException("Invalid parameter(s)
         //     of incomplete Beta function!").
         public static double FisherCdf(double F, double d1, double d2)
         {
             double Ft;
             // Maps F onto the Beta variable x = d1F/(d1F + d2) in [0,1], because the F CDF is the
             // regularised incomplete beta I_x(d1/2, d2/2). For F=1, d1=2, d2=4: x = 2/6.
             Ft = F * d1 / (F * d1 + d2);
             double aaa;
             double bbb;
             aaa = 0.5 * d1;
             bbb = 0.5 * d2;
             double lbt;
             lbt = LogCompleteBeta(aaa, bbb);
             double acu;
             acu = IncompleteBeta(Ft, aaa, bbb, lbt);
             double output;
             // Clamped to [0,1] because the series can overshoot slightly through rounding.
             output = System.Math.Min(System.Math.Max(0, acu), 1);
             return output;
         }


         //
         // Summary:
         //     CDF of the Students-t distribution with d1 Degrees of Freedom
         //
         // Parameters:
         //   t:
         //     CDF evaluated at this specified point
         //
         //   d1:
         //     Degrees of freedom
         //
         // Returns:
         //     The cumulative distribution function evaluated at a point, for the Students-t
         //     distribution with d1 degrees of freedom
         //
         // Exceptions:
         //   System.ArgumentException:
         //     Thrown if IncompleteBeta() throws an System.ArgumentException("Invalid degree
         //     of freedom!") or System.ArgumentException("Invalid parameter(s) of incomplete
         //     Beta function!").
        public static double StudentCdf(double t, double d1)
         {
             double at = System.Math.Abs(t);
             // Degrees of freedom are rounded to an integer only to select the closed forms; the
             // general branch uses d1 as given.
             if (Convert.ToInt32(d1) == 1)
             {
                 // The one-degree case is the Cauchy distribution: 0.5 + atan(|t|)/pi. The
                 // constant is 1/pi.
                 double upper = 0.5 + (0.3183098861837907 * System.Math.Atan(at));
                 return t > 0 ? upper : 1 - upper;
             }
             else if (Convert.ToInt32(d1) == 2)
             {
                 // The closed form for two degrees of freedom: 0.5 + |t| / (2 sqrt(2 + t^2)).
                 double upper = .5 + at / 2 * ((1 / System.Math.Sqrt(2 + at * at)));
                 return t > 0 ? upper : 1 - upper;
             }
             else
             {
                 double t1t;
                 // x = d/(t^2 + d) gives I_x(d/2, 1/2), the two-tailed probability of exceeding
                 // |t|; it is halved below for one tail.
                 t1t = d1 / (at * at + d1);
                 double aaa;
                 aaa = 0.5 * d1;
                 double bbb;
                 bbb = 0.5;
                 double lbt;
                 lbt = LogCompleteBeta(aaa, bbb);
                 double result = IncompleteBeta(t1t, aaa, bbb, lbt);
                 result = System.Math.Min(System.Math.Max(0, result), 1);
                 // The branch also covers t = 0, which gives x = 1, result 1, and returns 0.5.
                 if (!(t > 0))
                 {
                     return 0.5 * result;
                 }
                 else
                 {
                     return 1 - 0.5 * result;
                 }
             }

         }

         //
         // Summary:
         //     Returns the result of the incomplete Beta function (see also LogCompleteBeta())
         //
         // Parameters:
         //   logCompleteBeta:
         //     The log of the complete Beta function
         //
         // Returns:
         //     Incomplete Beta function result
         //
         // Exceptions:
         //   System.ArgumentException:
         //     Thrown if input parameter(s) are invalid (e.g. x < 0, p < 0 etc.).
         private static double IncompleteBeta(double x, double p, double q, double logCompleteBeta)
         {
             // numerical constants
             double eps = 1.0e-15;
             double one = 1.0;
             double zero = 0.0;

             double answer = x;
             bool reverse;

             // Zero or negative shape parameters are rejected as invalid degrees of freedom.
             if (p <= zero || q <= zero)
                 throw new System.ArgumentException("Invalid degree of freedom!");

             if (x < zero || x > one)
                 throw new System.ArgumentException(
                     "Invalid parameter(s) of incomplete Beta function!");

             // At 0 or 1 the integral is exactly 0 or 1, and the logs below would be infinite.
             if (x == zero || x == one)
                 return answer;

             double term;
             double term1;
             int rule;
             double paq;
             double xcomp;

             paq = p + q;
             xcomp = one - x;
             double rx;
             double kernel;
             double pc;
             double qc;
             double ry;
             double term2;
             double An;
             double sn;

             // transformation for x>p/(p+q)
             if (p < (paq * x))
             {
                 sn = xcomp;
                 xcomp = x;
                 rx = q;
                 pc = p;
                 reverse = true;
             }
             else
             {
                 sn = x;
                 rx = p;
                 pc = q;
                 reverse = false;
             }
             ry = one;
             term = one;
             term2 = one;
             // Sets how many terms use the ratio x/(1-x) before the loop changes to the plain x
             // factor.
             rule = Convert.ToInt32(System.Math.Ceiling(pc + xcomp * paq));
             // start calculation
             An = sn / xcomp;

             bool converged = false;
             while (!converged)
             {
                 term1 = pc - term;
                 if (rule == 0)
                 {
                     An = sn;
                 }

                 while (true)
                 {
                     ry = ry * term1 * An / (rx + term);
                     term2 = term2 + ry;
                     term1 = System.Math.Abs(ry);
                     // Stops once the newest term is below 1e-15, both absolutely and relative to
                     // the running sum.
                     if (term1 <= eps && term1 <= eps * term2)
                     {
                         converged = true;
                         break;
                     }

                     term = term + one;
                     rule = rule - 1;
                     if (rule >= 0)
                         break;

                     term1 = paq;
                     paq = paq + one;
                 }
             }

             // Multiplies by the prefactor x^p (1-x)^(q-1) / (p B(p,q)), done in log space to
             // avoid underflow.
             term2 = term2 * System.Math.Exp(rx * System.Math.Log(sn) + (pc - one) *
                             System.Math.Log(xcomp) - logCompleteBeta) / rx;

             if (reverse)
                 term2 = one - term2;
             answer = term2;

             return answer;
         }

         //
         // Summary:
         //     Returns the log of the complete Beta function
         //
         // Parameters:
         //   a:
         //     First parameter of the complete Beta function
         //
         //   b:
         //     Second parameter of the complete Beta function
         //
         // Returns:
         //     Log of complete Beta function
         //
         // Exceptions:
         //   System.ArgumentException:
         //     Thrown if LogGamma throws an ArgumentException("Attemp to take logarithm
         //     of negative numbers!").
         private static double LogCompleteBeta(double a, double b)
         {
             // ln B(a,b) = lnG(a) + lnG(b) - lnG(a+b). Using logs keeps large degrees of freedom
             // from overflowing.
             return LogGamma(a) + LogGamma(b) - LogGamma(a + b);
         }

         private static readonly double[] r1 = new double[9]
         {
             -2.66685511495,
             -24.4387534237,
             -21.9698958928,
             11.1667541262,
             3.13060547623,
             0.607771387771,
             11.9400905721,
             31.4690115749,
             15.234687407
         };
         private static readonly double[] r2 = new double[9]
         {
             -78.3359299449,
             -142.046296688,
             137.519416416,
             78.6994924154,
             4.16438922228,
             47.0668766060,
             313.399215894,
             263.505074721,
             43.3400022514
         };
         private static readonly double[] r3 = new double[9]
         {
             2.87840427677,
             7.306615106160001,
             6.74647644705,
             -0.026211199749999636,
             0.7033927021999999,
             3.83671504996,
             3.5397406248900003,
             1.5764259037100001,
             -3.7069100932400003
         };
         private static readonly double[] r4 = new double[5]
         {
             0.279195317918525,
             0.4917317610505968,
             0.0692910599291889,
             3.350343815022304,
             6.012459259764103
         };

         //
         // Summary:
         //     Returns the log of the Gamma function at x>0
         //
         // Parameters:
         //   x:
         //     x parameter of the Gamma function evaluated at x
         //
         // Returns:
         //     Log of the Gamma function
         //
         // Exceptions:
         //   System.ArgumentException:
         //     Thrown if input value is invalid (e.g. x<=0).
         private static double LogGamma(double x)
         {
             double retval = 0;
             double arg = x;
             double val = arg;

             // check for invalid input value
             if (x <= 0.0)
                 throw new System.ArgumentException(
                     "Attemp to take logarithm of negative numbers!");
             arg = x;
             // iteration part
             if (x < 7.0)
             {
                 retval = 1;
                 val = arg;
                 do
                 {
                     retval = retval * val;
                     val = val + 1;
                 } while (val < 7.0);

                 arg = val;
                 retval = -1 * System.Math.Log(retval);
             }
             else
             {
                 retval = 0;
             }

             // computation part
             val = 1 / (arg * arg);
             // Stirling series: (x-0.5)ln x - x + ln(sqrt(2pi)), plus Bernoulli correction terms
             // in 1/x^2. The constant is ln(sqrt(2pi)).
             return retval + (arg - 0.5) * System.Math.Log(arg) - arg + 0.918938533204673 +
                      (((-595.238095238E-6 * val + .000793650793651) * val - .002777777777778) *
                   val + 0.083333333333333) / arg;
         }
    }
}
