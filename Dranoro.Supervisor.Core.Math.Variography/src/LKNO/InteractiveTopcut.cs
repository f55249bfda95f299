/*
 * Models a topcut that relaxes with distance. The fraction of topcut rises from a base fraction at
 * the minimum distance to 1 at the maximum distance along a power curve. The cut grade is
 * interpolated between the global topcut and the sample maximum. The two modelling methods
 * tabulate this curve over 30 distance steps, and the two Cal methods invert it to recover either
 * the transition rate or the fraction from a known local topcut.
 */
using System;

namespace Dranoro.Supervisor.Core.Math.Variography.LKNO
{
    public class InteractiveTopcut
    {
        /// <summary>
        /// Left at its default of 0, so the default curve starts at distance zero.
        /// </summary>
        double min_distance;
        double max_distance = 100;
        double base_percent_topcut = 0.25;
        double transition_rate = 1;




        public InteractiveTopcut()
        {

        }

        public void InteractiveTopcutModellingDefault(double sampleMax, double globalTopcut)
        {
            // The step is a twentieth of the maximum distance, rounded down. With max_distance 100
            // the 30 boundaries run 0, 5, ... 145, so steps 20 to 29 are at or beyond the maximum
            // and keep a fraction of 1.
            double incBounder = System.Math.Floor (max_distance / 20);
            double[] boundary = new double[30];
            double[] percentToCut = new double[30];
            double[] cutSample = new double[30];
            double[] percentUnCut = new double[30];

            for (int i = 0; i < 30; i++)
            {
                boundary[i] = incBounder * i;
                percentToCut[i] = 1.0; //No Topcut whatsoever
                if (boundary[i] < max_distance)
                {
                    percentToCut[i] = PercentTopcut(sampleMax, min_distance, max_distance, base_percent_topcut, boundary[i], transition_rate);
                }
                // A fraction of 1 gives exactly the global topcut. For example, global 10, sample
                // max 50 and fraction 0.625 give 10 + 0.375 * 40 = 25.
                cutSample[i] = (globalTopcut + (1 - percentToCut[i]) * (sampleMax - globalTopcut));
                percentUnCut[i] = 1 - percentToCut[i];
            }
        }
        /// <summary>
        /// Solves the PercentTopcut curve for its exponent, rounded to two decimals. With base
        /// 0.25, fraction 0.625 and distance 50 on a 0 to 100 range, log(0.5) / log(0.5) = 1.
        /// </summary>
        public double CalTransitionalRate(double minDistance, double maxDistance, double basePercentTopcut, double distance, double PercentTopcut)
        {
         return   System.Math.Round(System.Math.Log((PercentTopcut - basePercentTopcut) / (1.0 - basePercentTopcut)) / ((System.Math.Log((distance - minDistance)/ (maxDistance- minDistance)))),2);
        
        }
        public void InteractiveTopcutModelling(double sampleMax, double minDistance, double maxDistance, double basePercentTopcut, double globalTopcut, double transitionRate)
        {
            double incBounder = System.Math.Floor(maxDistance / 20);
            double[] boundary = new double[30];
            double[] percentToCut = new double[30];
            double[] cutSample = new double[30];
            double[] percentUnCut = new double[30];

            for (int i = 0; i < 30; i++)
            {
                boundary[i] = incBounder * i;
                percentToCut[i] = 1.0; //No Topcut whatsoever
                if (boundary[i] < maxDistance)
                {
                    // Same curve as PercentTopcut: base 0.25 at distance 50 between 0 and 100 with
                    // rate 1 gives 0.25 + 0.75 * 0.5 = 0.625. A distance below minDistance gives a
                    // negative base, for which Math.Pow returns NaN unless the rate is a whole
                    // number.
                    percentToCut[i] = basePercentTopcut + (1- basePercentTopcut)* System.Math.Pow ((boundary [i]-minDistance)/(maxDistance - minDistance),transitionRate);
                }
                cutSample[i] = (globalTopcut + (1 - percentToCut[i]) * (sampleMax - globalTopcut));
                percentUnCut[i] = 1 - percentToCut[i];

                // Prints one row per step: distance, fraction cut, fraction uncut and cut grade.
                Console.WriteLine(boundary[i].ToString() + "  " + percentToCut[i].ToString() + "  " + percentUnCut[i].ToString() + "  " + "////    " + cutSample[i].ToString());
              
            }

            
        }
        double PercentTopcut(double sampleMax, double minDistance, double maxDistance, double basePercentTopcutinDecimal, double distance, double transitionRate)
        {
            return basePercentTopcutinDecimal + (1 - basePercentTopcutinDecimal) * System.Math.Pow ((distance - minDistance) / (maxDistance - minDistance),transitionRate);
                
          
        }
        /// <summary>
        /// Inverse of the cut grade formula: a local topcut of 25 between global 10 and sample max
        /// 50 gives 1 - 15 / 40 = 0.625.
        /// </summary>
        double CalPercentTopcutFromLocalTopcut(double sampleMax, double minDistance, double maxDistance, double basePercentTopcutinDecimal, double globalTopcut, double localTopcut)
        {
            return 1.0 - ((localTopcut - globalTopcut) / (sampleMax - globalTopcut));
        }

    }
}
