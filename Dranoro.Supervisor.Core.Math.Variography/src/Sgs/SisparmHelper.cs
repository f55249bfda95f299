/*
 * Converts between a data value and its cumulative probability under a conditional distribution
 * known only at a set of thresholds. It also fills in the parts below the first threshold, between
 * thresholds and above the last one. Beyond is the entry point: iTail picks the region, then
 * lowerTail, middlePart or upper dispatch on the tail model's type to a linear, power or
 * table-driven variant, with a hyperbolic variant for the upper tail only. Every variant works in
 * either direction through the same pair of ref arguments: a zval above UNEST is read and cdfval
 * is written, otherwise cdfval is read and zval is written. The table variants read the shared vr
 * and globalCdf arrays, which the constructor fills only when some part of the model uses a table.
 */
using System.Collections.Generic;
using System.Linq;
using Dranoro.Supervisor.Core.Math.Variography.Gslib;

namespace Dranoro.Supervisor.Core.Math.Variography.Sgs
{
    public class SisparmHelper
    {
        /// <summary>
        /// Sentinel for an unknown value: any zval at or below -1.0 sends every method down its
        /// cdf-to-value branch, so a known data value must be above -1.0 to be treated as known.
        /// </summary>
        private const double UNEST = -1.0;

        private IEnumerable<SgsDatum> ReferenceData;
        public SisTailModelParms SisTailModel;
        public int NumThreshold;
        public double[] Threshold;
        public double[] Cdf;
        public double zMin;
        public double zMax;
        /// <summary>
        /// Data values of the reference distribution, indexed in step with globalCdf and searched
        /// with Locate by the table variants, so both arrays must have the same length and vr must
        /// be in ascending order.
        /// </summary>
        public double[] vr;
        public double[] globalCdf;

        /// <summary>
        /// vr and globalCdf stay null unless at least one of the three parts uses a table; this is
        /// enough because each table variant is reached only when its own part's type is Table.
        /// </summary>
        public SisparmHelper(SisParams param)
        {
            SisTailModel = param.TailModel;
            NumThreshold = param.NumThreshold;
            Threshold = param.Threshold;
            Cdf = param.Cdf;
            zMin = param.TailModel.MinDataValue;
            zMax = param.TailModel.MaxDataValue;
            if (param.TailModel.SisLowType == SisLowTailType.Table || param.TailModel.SisMidType == SisMiddleType.Table || param.TailModel.SisUpType == SisUpTailType.Table)
            {
                vr = param.TailModel.Variable;
                globalCdf = param.TailModel.GlobalCdf;
            }
        }

        /// <summary>
        /// Callers pass zval as UNEST to ask for a value, or a real zval to ask for its
        /// probability, and read the answer back from the ref arguments; exactly one region method
        /// runs. With thresholds {1, 5, 9}, zval 0.5 goes to the lower tail, 7 to the middle and 9
        /// or more to the upper tail.
        /// </summary>
        public void Beyond(double[] ccdf, ref double zval, ref double cdfval)
        {
            int t = 1;
            t = iTail(ccdf, zval, cdfval);
            if (t == 0)
            {
                lowerTail(ref zval, ref  cdfval, ccdf);
                return;
            }   
            if (t == 1)
            {
                middlePart(ref zval, ref cdfval, ccdf);
                return;
            }
            if (t == 2)
            {
                upper(ref zval, ref cdfval, ccdf);
                return;
            }   
        }

        /// <summary>
        /// Returns 0 for the lower tail, 1 for the middle and 2 for the upper tail. It compares
        /// zval with the first and last thresholds when z is known, or cdfval with the first and
        /// last ccdf entries otherwise. Values equal to an end point count as tail, and if both
        /// tests hold, as with a single threshold, the later test wins and 2 is returned.
        /// </summary>
        private int iTail(double[] ccdf, double zval, double cdfval)
        {
            int t=1;
            if (zval > UNEST)
            {
                if (zval <= Threshold[0])
                    t = 0;
                if (zval >= Threshold[Threshold.Length-1] )
                    t = 2;
            }
            else
            {
                if (cdfval <= ccdf[0] )
                    t = 0;
                if (cdfval >= ccdf[ccdf.Length-1  ])
                    t = 2;
            }

            return t;
        }


        /// <summary>
        /// Linear lower tail. Across this file the Powint arguments are the bounds of the known
        /// axis, then those of the wanted axis, then the value and the exponent. Here the segment
        /// runs from (zMin, 0) to (Threshold[0], ccdf[0]), and swapping the pairs inverts it.
        /// </summary>
        private void lowertail1(ref double zval, ref double cdfval, double[] ccdf)
        {

            if (zval > UNEST) 
                cdfval = GslibUtils.Powint(zMin, Threshold[0], 0.0, ccdf[0], zval, 1);
            else
                zval = GslibUtils.Powint(0.0, ccdf[0], zMin, Threshold[0], cdfval, 1.0);
        }

        /// <summary>
        /// Same segment as the linear tail but shaped by SisLowPar; the inverse uses 1/SisLowPar so
        /// that converting z to cdf and back returns the original z.
        /// </summary>
        private void lowertail2(ref double zval, ref double cdfval, double[] ccdf)
        {

            if (zval > UNEST)
                cdfval = GslibUtils.Powint(zMin, Threshold[0], 0.0, ccdf[0], zval,SisTailModel.SisLowPar );
            else
            {
                double pwrinv = 1.0 / SisTailModel.SisLowPar;
                zval = GslibUtils.Powint(0.0, ccdf[0], zMin, Threshold[0], cdfval, pwrinv);
            }
        }

        /// <summary>
        /// Table lower tail: follows the shape of the global distribution below the first
        /// threshold, rescaled so its probability reaches ccdf[0] at Threshold[0].
        /// </summary>
        private void lowertail3(ref double zval, ref double cdfval, double[] ccdf)
        {
            int P1, P2;
            int nvr = vr.Length;
   
            
            if (zval > UNEST)
            {   
                // P1 brackets zval and P2 brackets the first threshold in vr. Both must fall on an
                // interior segment for the rescaling; otherwise a plain interpolation against
                // vr[0] and globalCdf[0] is used.
                P1 = GslibUtils.Locate(vr, vr.Length, 0, vr.Length - 1, zval);
                P2 = GslibUtils.Locate(vr, vr.Length, 0, vr.Length - 1, Threshold[0]);

                if (P1 < 0 || P1 >= (nvr - 1) || P2 < 0 || P2 >= (nvr - 1))
                {
                    cdfval = GslibUtils.Powint(zMin, vr[0], 0.0, globalCdf[0], zval, 1.0);
                }
                else
                {
                    double vrcr = GslibUtils.Powint(vr[P1], vr[P1 + 1], globalCdf[P1], globalCdf[P1 + 1], zval, 1.0);
                    // Scales the global probability by ccdf[0]/globalCdf[P2]: a global value of
                    // 0.05 with ccdf[0] = 0.2 and globalCdf[P2] = 0.1 gives 0.1.
                    cdfval = vrcr * ccdf[0] / globalCdf[P2];
                }
            }
            else
            {
                P2 = GslibUtils.Locate(vr, vr.Length, 0, vr.Length - 1, Threshold[0]);
                if (P2 < 0 || P2 == (nvr - 1))
                {
                    zval = GslibUtils.Powint(0.0, globalCdf[0], zMin, vr[0], cdfval, 1.0);
                    return;
                }
                // Inverse of that scaling, taking the conditional probability back onto the global
                // scale before searching globalCdf; with the same numbers, cdfval 0.1 becomes
                // 0.05.
                double vrcr=cdfval*globalCdf[P2]/ccdf[0];
                P1 = GslibUtils.Locate(globalCdf, globalCdf.Length, 0, globalCdf.Length - 1, vrcr);
                if (P1 < 0 || P1 == (nvr - 1))
                {
                    zval = GslibUtils.Powint(0.0, globalCdf[0], zMin, vr[0], cdfval, 1.0);
                }
                else
                {
                    zval = GslibUtils.Powint(globalCdf[P1], globalCdf[P1 + 1], vr[P1], vr[P1 + 1], vrcr, 1.0);
                }
            }
        }

        /// <summary>
        /// Any SisLowType other than the three handled leaves both arguments unchanged.
        /// </summary>
        private void lowerTail(ref double zval, ref double cdfval, double[] ccdf)
        {
            if (SisTailModel.SisLowType == SisLowTailType.Linear)
            {
                lowertail1(ref zval, ref cdfval, ccdf);
            }
            else
                if (SisTailModel.SisLowType == SisLowTailType.Power)
                {
                    lowertail2(ref zval, ref cdfval, ccdf);
                }
                else
                    if (SisTailModel.SisLowType == SisLowTailType.Table)
                    {
                        lowertail3(ref zval, ref cdfval, ccdf);
                    }
        }

        /// <summary>
        /// Linear interpolation between the two thresholds that bracket the value, found by Cclow.
        /// Reading index middle + 1 relies on the value lying strictly inside the threshold range,
        /// which iTail ensures when called through Beyond.
        /// </summary>
        private void middlePart1(ref double zval, ref double cdfval, double[] ccdf)
        {
            int middle;
            double pwrm = 1.0;
            middle = Cclow(zval, cdfval, ccdf);
            int  upper = middle + 1;
            if (zval > UNEST)
                cdfval = GslibUtils.Powint(Threshold[middle], Threshold[upper], ccdf[middle], ccdf[upper], zval, pwrm);
            else
                zval = GslibUtils.Powint(ccdf[middle], ccdf[upper], Threshold[middle], Threshold[upper], cdfval, pwrm);
        }

        /// <summary>
        /// Power interpolation between the bracketing thresholds with SisMidPar; the inverse
        /// direction uses 1/SisMidPar so the two directions undo each other.
        /// </summary>
        private void middlePart2(ref double zval, ref double cdfval, double[] ccdf)
        {
            int middle;
            middle = Cclow(zval, cdfval, ccdf);
            int  upper = middle + 1;

            if (zval > UNEST)
                cdfval = GslibUtils.Powint(Threshold[middle], Threshold[upper], ccdf[middle], ccdf[upper], zval, SisTailModel.SisMidPar);
            else
            {
                double pwrinv = 1.0 / SisTailModel.SisMidPar;
                zval = GslibUtils.Powint(ccdf[middle], ccdf[upper], Threshold[middle], Threshold[upper], cdfval, pwrinv);
            }
        }

        /// <summary>
        /// Table middle: follows the global distribution between the bracketing thresholds, with
        /// globalCdf[L1]..globalCdf[L2] mapped linearly onto ccdf[middle]..ccdf[upper].
        /// </summary>
        private void middlePart3(ref double zval, ref double cdfval, double[] ccdf)
        {
            int middle;
            int L1, L2,P1;
            int nvr=vr.Length;
            middle = Cclow(zval, cdfval, ccdf);
            int upper = middle + 1;

            L1 = GslibUtils.Locate(vr, vr.Length, 0, vr.Length - 1, Threshold[middle]);
            L2 = GslibUtils.Locate(vr, vr.Length, 0, vr.Length - 1, Threshold[upper]);
            // L1 moves up to the first data value at or above the lower threshold and L2 down to
            // the last one at or below the upper threshold, so L1..L2 covers only data inside the
            // class.
            if (vr[L1] < Threshold[middle])
                L1++;
            if (vr[L2] > Threshold[upper])
                L2--;
            if (zval > UNEST)
            {
                P1=GslibUtils.Locate(vr, vr.Length, 0, vr.Length - 1, zval);
                // A negative index or one on the last slot, or fewer than two data values inside
                // the class (L2 <= L1), falls back to linear interpolation between the thresholds.
                if (P1 < 0 || P1 == (nvr - 1) || L1 < 0 || L1 == (nvr - 1) || L2 < 0 || L2 == (nvr - 1) || L2 <= L1)
                {
                    cdfval = GslibUtils.Powint(Threshold[middle], Threshold[upper], ccdf[middle], ccdf[upper], zval, 1.0);
                   
                }
                else
                {
                    double vrcr = GslibUtils.Powint(vr[P1], vr[P1 + 1], globalCdf[P1], globalCdf[P1 + 1], zval, 1.0);
                    cdfval = GslibUtils.Powint( globalCdf[L1], globalCdf[L2], ccdf[middle], ccdf[upper], vrcr, 1.0);
                }
            }
            else
            {
                if (L1 < 0 || L1 == (nvr - 1) || L2 < 0 || L2 == (nvr - 1) || L2 <= L1)
                {
                    zval = GslibUtils.Powint(ccdf[middle], ccdf[upper], Threshold[middle], Threshold[upper], cdfval, 1.0);
                    return;
                }
                // Maps the conditional probability onto the global scale so the bracketing data
                // pair can be found in globalCdf.
                double vrcr = GslibUtils.Powint( ccdf[middle], ccdf[upper], globalCdf[L1], globalCdf[L2], cdfval, 1.0);
                P1 = GslibUtils.Locate(globalCdf, globalCdf.Length, 0, globalCdf.Length - 1, vrcr);
                if (vr[P1] < Threshold[middle])
                    P1++;

                // The bracketing pair must lie inside the class; if its upper value passes
                // Threshold[upper] or P1 is the last index, interpolation between the thresholds
                // is used instead.
                if (P1 < 0 || P1 == (nvr - 1) || vr[P1 + 1] > Threshold[upper])
                {
                    zval = GslibUtils.Powint(ccdf[middle], ccdf[upper], Threshold[middle], Threshold[upper], cdfval, 1.0);
                }
                else
                {
                    zval = GslibUtils.Powint(globalCdf[P1], globalCdf[P1 + 1], vr[P1], vr[P1 + 1], vrcr, 1.0);
                }
            }
        }

        /// <summary>
        /// Public, so a caller that bypasses Beyond must make sure the value lies between the first
        /// and last thresholds, because the index from Cclow and the next one are read directly.
        /// </summary>
        public void middlePart(ref double zval, ref double cdfval, double[] ccdf)
        {

            if (SisTailModel.SisMidType == SisMiddleType.Linear)
            {
                middlePart1(ref zval, ref cdfval, ccdf);
            }
            else
                if (SisTailModel.SisMidType == SisMiddleType.Power)
                {
                    middlePart2(ref zval, ref cdfval, ccdf);
                }
                else
                    if (SisTailModel.SisMidType == SisMiddleType.Table)
                    {
                        middlePart3(ref zval, ref cdfval, ccdf);
                    }
        }

        /// <summary>
        /// Linear segment from (last threshold, last ccdf) to (zMax, 1). It indexes Threshold with
        /// ccdf.Length - 1 while upper2 and upper3 use NumThreshold, so ccdf, Threshold and
        /// NumThreshold are expected to agree in length.
        /// </summary>
        private void upper1(ref double zval, ref double cdfval, double[] ccdf)
        {
            double pwrm = 1.0;
            int nccdf = ccdf.Length;
            if (zval > UNEST)
                cdfval = GslibUtils.Powint(Threshold[nccdf - 1], zMax, ccdf[nccdf - 1], 1.0, zval, pwrm);
            else
                zval = GslibUtils.Powint(ccdf[nccdf - 1], 1.0, Threshold[nccdf - 1], zMax, cdfval, pwrm);
        }

        /// <summary>
        /// Power segment over the same end points as upper1, shaped by SisUppar, with 1/SisUppar
        /// for the inverse direction.
        /// </summary>
        private void upper2(ref double zval, ref double cdfval, double[] ccdf)
        {
            int nccdf = NumThreshold;

            if (zval > UNEST)
                cdfval = GslibUtils.Powint(Threshold[nccdf - 1], zMax, ccdf[nccdf - 1], 1.0, zval, SisTailModel.SisUppar);
            else
            {
                double pwrinv = 1.0 / SisTailModel.SisUppar;
                zval = GslibUtils.Powint(ccdf[nccdf - 1], 1.0, Threshold[nccdf - 1], zMax, cdfval, pwrinv);
            }
        }

        /// <summary>
        /// Table upper tail: rescales the global distribution above the last threshold so that
        /// globalCdf[P2]..1 maps onto last ccdf..1.
        /// </summary>
        private void upper3(ref double zval, ref double cdfval, double[] ccdf)
        {
            int P2,P1,nccdf;
            double vrcr;
            nccdf = NumThreshold;
            int nvr=vr.Length;
            if (zval > UNEST)
            {
                P1 = GslibUtils.Locate(vr, vr.Length, 0, vr.Length - 1, zval);
                P2 = GslibUtils.Locate(vr, vr.Length, 0, vr.Length - 1, Threshold[nccdf - 1]);
                // P1 and P2 move up to the first data value at or above zval and at or above the
                // last threshold.
                if (vr[P1] < zval)
                    P1++;
                if (vr[P2] < Threshold[nccdf - 1])
                    P2++;

                if (P1 < 0 || P1 >= (nvr - 1) || P2 < 0 || P2 >= (nvr - 1))
                {
                    cdfval = GslibUtils.Powint(Threshold[nccdf - 1], zMax, ccdf[nccdf - 1], 1.0, zval, 1.0);

                }
                    else
                {
                    vrcr=GslibUtils.Powint(vr[P1], vr[P1 + 1], globalCdf[P1], globalCdf[P1 + 1], zval, 1.0);
                    // With vrcr = 0.95, globalCdf[P2] = 0.9 and a last ccdf of 0.8, the result is
                    // 0.8 + 0.2 × (0.05 / 0.1) = 0.9.
                    cdfval=GslibUtils.Powint(globalCdf[P2], 1.0, ccdf[nccdf - 1], 1.0, vrcr, 1.0);
                }
                }
                    else
                    {
                        P2 = GslibUtils.Locate(vr, vr.Length, 0, vr.Length - 1, Threshold[nccdf - 1]);
                        if (vr[P2] < Threshold[nccdf - 1]) P2 = P2 + 1;
                        if (P2 < 0 || P2 >= nvr - 1)
                        {
                            zval = GslibUtils.Powint(ccdf[nccdf - 1], 1.0, Threshold[nccdf - 1], zMax, cdfval, 1.0);
                        }
                        else
                        {
                            // Inverse of that mapping, taking cdfval back onto the global scale
                            // before searching globalCdf for the bracketing pair.
                            vrcr=GslibUtils.Powint(ccdf[nccdf - 1], 1.0, globalCdf[P2], 1.0, cdfval, 1.0);
                            P1 = GslibUtils.Locate(globalCdf, globalCdf.Length, 0, globalCdf.Length - 1, vrcr);
                            if (vr[P1] < Threshold[nccdf - 1]) P1 = P1 + 1;

                            if (P1 == (nvr - 1))
                            {
                                zval=GslibUtils.Powint(ccdf[nccdf - 1], 1.0, Threshold[nccdf - 1], zMax, cdfval, 1.0);
                            }
                            else
                            {
                                zval = GslibUtils.Powint(globalCdf[P1], globalCdf[P1 + 1], vr[P1], vr[P1 + 1], vrcr, 1.0);
                            }
                        }
                    }
                
  
        }


        /// <summary>
        /// Hyperbolic upper tail: cdf = 1 − cpow / z^w, where cpow = Threshold^w × (1 − last ccdf),
        /// so the curve meets the last ccdf at the last threshold and rises toward 1. With w = 2,
        /// threshold 10 and last ccdf 0.8, cpow is 20; z = 20 gives 0.95, and cdf 0.95 gives z =
        /// sqrt(20 / 0.05) = 20.
        /// </summary>
        private void upper4(ref double zval, ref double cdfval, double[] ccdf)
        {
            double ercr, cpow;
            int nccdf=ccdf.Length;
            ercr=1.0-ccdf[nccdf-1];
            cpow = System.Math.Pow(Threshold[nccdf - 1], SisTailModel.SisUppar) * ercr;
            if (zval > UNEST)
                cdfval=1.0-cpow/System.Math.Pow(zval,SisTailModel.SisUppar);
            else
            {
                double powinv =1.0 / SisTailModel.SisUppar;
                // A cdfval of exactly 1 makes this a division by zero, giving positive infinity,
                // which the clamp in upper turns into zMax.
                double z = cpow / (1.0 - cdfval);
                zval = System.Math.Pow(z, powinv);
            }

        }

        /// <summary>
        /// Any SisUpType other than the four handled leaves the arguments as they are before the
        /// clamp.
        /// </summary>
        public void upper(ref double zval, ref double cdfval, double[] ccdf)
        {
            if (SisTailModel.SisUpType == SisUpTailType.Linear)
            {
                //UPPER TAIL IS LINEAR INTERPOLATION
                upper1(ref zval, ref cdfval, ccdf);

            }
            else
                if (SisTailModel.SisUpType == SisUpTailType.Power)
                {
                    upper2(ref zval, ref cdfval, ccdf);
                }
                else
                    if (SisTailModel.SisUpType == SisUpTailType.Table)
                    {
                        upper3(ref zval, ref cdfval, ccdf);
                    }else
                        if (SisTailModel.SisUpType == SisUpTailType.Hyperpolic)
                    {
                        upper4(ref zval, ref cdfval, ccdf);
                    }

                    // The clamp runs after every upper variant and in both directions, so a known
                    // zval outside zMin..zMax is itself rewritten even though cdfval was computed
                    // from the unclamped value. The lower and middle parts do not clamp.
                    if (zval < zMin) zval = zMin;
                    if (zval > zMax) zval = zMax;
   
        }



        /// <summary>
        /// Locates zval in Threshold, or cdfval in ccdf when z is unknown; callers treat the result
        /// and the next index as the bracketing pair.
        /// </summary>
        private int Cclow(double zval, double cdfval, double[] ccdf)
        {
            int t = 0;
            if (zval > UNEST)
                t = GslibUtils.Locate(Threshold, Threshold.Length, 0, Threshold.Length - 1, zval);
            else
                t = GslibUtils.Locate(ccdf, ccdf.Length, 0, ccdf.Length - 1, cdfval);

            return t;
        }

        /// <summary>
        /// Replaces vr with the sample values and returns, for each sample in the given order, the
        /// midpoint of the cumulative normalised weight before and after it. Weights 1, 1 and 2
        /// give cumulative values 0.25, 0.5 and 1, and results 0.125, 0.375 and 0.75. The results
        /// rise with value only if the sample is sorted by Value.
        /// </summary>
        private double[] CalGlobalcdf(IEnumerable<SgsDatum> sample)
        {
            vr = sample.Select(u => u.Value).ToArray();
            
            double[] wtval = sample.Select(u => u.Weight).ToArray();
            double[] cumpro = new double[vr.Length];
            double wsum = 0.0;
            if (wtval == null)
            {
                wtval = new double[vr.Length];
                for (int i = 0; i < vr.Length; i++)
                {
                    wtval[i] = 1.0 / vr.Length;
                }
            }
            for (int i = 0; i < vr.Length; i++)
            {
                wsum += wtval[i];
            }
            
            double oldcp = 0.0;
            double cp = 0.0;
            for (int i = 0; i < vr.Length; i++)
            {
                cp += wtval[i] / wsum;
                cumpro[i] = (cp + oldcp) * 0.5;
                oldcp = cp;
            }
            return cumpro;
        } 
    }
}
