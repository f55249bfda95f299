/*
 * Computes statistics of sample values, namely mean, median, standard deviation and coefficient of
 * variation, either raw or capped at a topcut grade. It also searches for a local topcut grade at
 * which the capped values reach the target coefficient of variation held in cv. Each method reads
 * only the first na entries of the array it is given. Initialise copies option flags from
 * LKNOTopcutParams; cv, GlobalTopcutGrade and the metal-retain fractions change from their
 * defaults only when the matching options are on. GetLocalTopcutBinary finds the local grade by
 * bisection between the mean and the maximum. GetLocalTopcut instead scans 100 evenly spaced
 * grades.
 */
using System;
using Dranoro.Supervisor.Core.Math.Variography.Gslib;

namespace Dranoro.Supervisor.Core.Math.Variography.LKNO
{
    public class LKNOTopcutHelper
    {
        /* Declaration of global variables */
        public int ndecimal;
        public bool GlobalFixTopcut;
        public bool GlobalCutMetal;
        public bool LocalTopCut;
        public bool IsTopcut;
        public bool LocalCutMetal;
        public bool LocalTransition;
        public TransitionTopCutParams TransitionParm;
        /* Declaration of new variables */
        private double EPS = 1.0e-20;
        /// <summary>
        /// Returned by GetLocalTopcutBinary as a grade too high to cap anything.
        /// </summary>
        private double large = 1.0e+20;
        /// <summary>
        /// Target coefficient of variation. The default 1.2 is replaced by LocalCovarCoeff when
        /// local topcutting is enabled.
        /// </summary>
        public double cv = 1.2;
        public double percentile = 99;
        /// <summary>
        /// Fraction of metal kept. The default 1.0 keeps all of it; a 2.5 percent cut gives 0.975.
        /// </summary>
        public double GlobalPercentMetalRetain = 1.0;
        public double LocalPercentmetalRetain = 1;
        /// <summary>
        /// The default 1e20 is above any realistic grade, so Math.Min with it leaves values
        /// unchanged.
        /// </summary>
        public double GlobalTopcutGrade = 1.0e+20;

        /* There are 3 options in topcutting:
         * parameter CUTTING OPTION: 1=optional topcuts
         *                           2=local basis with CV target
         *                           3=independent of estimation    (We do not use this option, but allow user to specifythe topcut grade)
         * Topcutting can be done in 2 ways:
         *      - either based on a percentile cut
         *      - or based on the mean of 1 log unit (range 1D0 - 2.0D0)
         */
        public LKNOTopcutHelper(LKNOTopcutParams _params)
        {
            Initialise(_params);
        }
        public double CompMeanNoTopcut(double[] value, int na)
        {
            //compute mean
            double mean = 0.0;
            for (int i = 0; i < na; i++)
            {
                mean = mean + value[i];
            }
            // Dividing by Max(1, na) makes na = 0 return 0 instead of NaN.
            mean = mean / System.Math.Max(1, na);
            return mean;
        }

        public double CompMedianNoTopcut(double[] value, int na)
        {
            // Sorting a copy leaves the caller's array in its original order.
            double[] vr = new double[na];

            for (int i = 0; i < na; i++)
            {
                vr[i] = value[i];
            }

           Array.Sort(vr);

            int nby2 = na / 2;
            // For na=5, nby2=2 and vr[2] is returned. For na=4, the result is (vr[1]+vr[2])/2.
            if (na % 2 > 0)// remainder>0 means it is an odd number
            {
                const int one = 1;
                int index = nby2 + one;
                return vr[index - one];
            }
 
            return (vr[nby2 - 1] + vr[nby2]) / 2.0;
        }
        public double[] CompStdevNoTopcut(double[] value, int na)
        {
            //compute mean
            double mean = 0;
            for (int i = 0; i < na; i++)
            {
                mean = mean + value[i];
            }
            mean = mean / System.Math.Max(1, na);
            double stdev = 0;
            for (int i = 0; i < na; i++)
            {
                stdev = stdev + (value[i] * value[i]);
            }
            // Population variance as the mean of squares minus the squared mean. The clamp at 0
            // removes small negative rounding before the square root. For values 1 and 3: 5 - 4 =
            // 1, so stdev is 1.
            stdev = stdev / na - mean * mean;
            return new[] { mean, System.Math.Sqrt(System.Math.Max(stdev, 0.0)) };
        }
        public double[] GetLocalTopcutBinary(double[] value, double mean, int na)
        {
            // The mean argument is used only for this check. The bisection's lower bound is
            // recomputed below as the uncapped mean.
            if (mean < EPS)
            {
                return new[] { large, large };
            }
            double upper = mean;
            double MaxVal = CompMax(value, na);
            double lower = CompMeanNoTopcut(value, na);
            // The bracket starts as [uncapped mean, maximum]. Each pass tries the midpoint u1 as
            // the cap. A CV above target means the cap is too high, so the top of the bracket
            // moves down; otherwise the bottom moves up. The loop stops within 0.01 of the target
            // or after 100 passes, and returns the last u1 and its CV either way. For example,
            // with mean 2 and maximum 10, the first trial is 6.
            double val = 0.5 * (MaxVal - lower);
            double u1 = lower + val;
            double CV = cv;
            var _epsilon = 0.01;
            bool stopLoop = true;
            int n1 = 0;
            while (stopLoop && n1 < 100)
            {
                n1 = n1 + 1;
                val = 0.5 * (MaxVal - lower);
                u1 = lower + val;
                upper = CompStdevWithTopcut(value, u1, na)[0];
                // CV is the capped standard deviation divided by the capped mean held in upper.
                CV = CompStdevWithTopcut(value, u1, na)[1] / upper;
                if (System.Math.Abs(CV - cv) < _epsilon)
                {
                    stopLoop = false;
                }
                else
                {
                    stopLoop = true;
                    if (CV > cv)
                    {
                        MaxVal = u1;
                    }
                    else
                    {
                        lower = u1;
                    }
                }
            }
            return new[] { u1, CV };
        }

        public double[] GetLocalTopcut(double[] value, double mean, int na)
        {
            if (mean < EPS)
            {
                // Both entries are GlobalTopcutGrade, including the slot that otherwise holds a
                // CV.
                return new[] { GlobalTopcutGrade, GlobalTopcutGrade };
            }
            const int nlimit = 100;
            // Trial grades run from the mean up to one step below the maximum. For example, mean 2
            // and maximum 12 give step 0.1 and grades 2.0 through 11.9.
            double range = CompMax(value, na) - mean;
            double step = range / nlimit;
            var usray = new double[nlimit];
            var cvray = new double[nlimit];
            for (var i = 0; i < nlimit; i++)
            {
                usray[i] = mean + i * step;
            }
            for (var i = 0; i < nlimit; i++)
            {
                var t = CompStdevWithTopcut(value, usray[i], na);
                cvray[i] = t[1] / t[0];
            }
            var n1 = GslibUtils.Locate(cvray, nlimit, 0, nlimit - 1, cv);

            // The located index is clamped to 0..99, so a target outside the table picks an end
            // grade.
            if (n1 < 0) n1 = 0;
            if (n1 >= nlimit) n1 = nlimit - 1;

            return new[] { usray[n1], cvray[n1] };
        }
        public double LocalCVNoTopcut(double[] value, int na)
        {
            // 1e20 is returned when the mean is not above EPS. For values 2 and 4, av=3 and
            // var=10-9=1, so lcv=1/3.
            var lcv = 1.0e20;
            double av = 0.0;
            for (int i = 0; i < na; i++)
            {
                av = av + value[i];
            }
            av = av / System.Math.Max(1, na);
            if (av > EPS)
            {
                double var = 0.0;
                for (int i = 0; i < na; i++)
                {
                    var = var + value[i] * value[i];
                }
                var = var / System.Math.Max(1, na) - av * av;
                lcv = System.Math.Sqrt(System.Math.Max(0.0, var)) / av;
            }
            return lcv;
        }
        public double LocalCVWithGlobalTopcut(double[] value, int na)
        {
            var lcv = 1.0e20;
            double av = 0.0;
            for (int i = 0; i < na; i++)
            {
                // Each value is capped at GlobalTopcutGrade before both the mean and the variance
                // are taken.
                av = av + System.Math.Min(value[i], GlobalTopcutGrade);
            }
            av = av / System.Math.Max(1, na);
            if (av > EPS)
            {
                double var = 0.0;
                for (int i = 0; i < na; i++)
                {
                    var = var + System.Math.Min(value[i], GlobalTopcutGrade) * System.Math.Min(value[i], GlobalTopcutGrade);
                }
                var = var / System.Math.Max(1, na) - av * av;
                lcv = System.Math.Sqrt(System.Math.Max(0.0, var)) / av;
            }
            return lcv;
        }
        /*******************
         * Computes maximum value at the datalocations
         */
        private double CompMax(double[] value, int na)
        {
            // Starting at -1e20 means na = 0 returns -1e20.
            double cmax = -1.0e20;
            for (int i = 0; i < na; i++)
            {
                if (value[i] > cmax)
                {
                    cmax = value[i];
                }
            }
            return cmax;
        }

        /***********************************
         * computes the mean with topcuting at localtopcut
         */
        private double CompMean(double[] value, double localtopcut, int na)
        {
            double mean = 0.0;
            for (int j = 0; j < na; j++)
            {
                mean = mean + System.Math.Min(value[j], localtopcut);
            }
            mean = mean / System.Math.Max(1, na);
            return mean;
        }
        //Computes the standard devation with topcutting at localtopcut
        private double CompStdev(double[] value, double mean, double localtopcut, int na)
        {
            double stdev = 0.0;
            for (int j = 0; j < na; j++)
            {
                stdev = stdev + System.Math.Min(value[j], localtopcut) * System.Math.Min(value[j], localtopcut);
            }
            // The caller must pass the mean capped at the same localtopcut for the result to be
            // that cap's standard deviation.
            stdev = stdev / na - mean * mean;
            return System.Math.Sqrt(System.Math.Max(stdev, 0.0));
        }



        /* THIS IS FOR THE CASE WITH SEPARATE NONLINEAR TRANSFORM*/
        private double[] CompStdevWithTopcut(double[] value, double localtopcut, int na)
        {
            // Does in one pass pair what CompMean and CompStdev do separately, and returns {capped
            // mean, capped stdev}.
            double mean = 0.0;
            for (int i = 0; i < na; i++)
            {
                mean = mean + System.Math.Min(value[i], localtopcut);
            }
            mean = mean / System.Math.Max(1, na);
            double stdev = 0.0;
            for (int i = 0; i < na; i++)
            {
                stdev = stdev + System.Math.Min(value[i], localtopcut) * System.Math.Min(value[i], localtopcut);
            }
            stdev = stdev / na - mean * mean;
            return new[] { mean, System.Math.Sqrt(System.Math.Max(stdev, 0.0)) };
        }

        /* This function Initialises param for topcut type, threshhold(fixe or localsub var ). */
        private void Initialise(LKNOTopcutParams _params)
        {
            IsTopcut = _params.IsTopcut;
            // Global settings are applied only when both IsTopcut and GlobalFixTopcut are set.
            // Otherwise the defaults above stay in force.
            if (IsTopcut && _params.GlobalFixTopcut)
            {
                GlobalFixTopcut = _params.GlobalFixTopcut;
                if (_params.GlobalCutMetal)
                {
                    GlobalCutMetal = true;
                    // For example, a GlobalTopcutMetalPercent of 5 gives 0.95.
                    GlobalPercentMetalRetain = (100 - _params.GlobalTopcutMetalPercent) / 100;

                }
                else
                {
                    GlobalTopcutGrade = _params.GlobalTopcutGrade;
                }
            }
            //local Topcuts
            if (IsTopcut && _params.LocalTopCut)
            {
                LocalTopCut = _params.LocalTopCut;
                // The target CV for both local search methods comes from the params here.
                cv = _params.LocalCovarCoeff;
                if (_params.LocalCutMetal)
                {
                    LocalCutMetal = true;
                    LocalCutMetal = _params.LocalCutMetal;
                    LocalPercentmetalRetain = (100 - _params.LocalTopcutMetalPercent) / 100;
                }
                if (_params.LocalTransition)
                {
                    LocalTransition = _params.LocalTransition;
                    TransitionParm = _params.TransitionParm;                    
                    // A transition overrides the local metal cut. LocalPercentmetalRetain keeps
                    // any value set just above.
                    LocalCutMetal=false;
                }
            }

        }


    }
}
