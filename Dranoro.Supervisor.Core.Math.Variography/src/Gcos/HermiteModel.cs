/*
 * Fits a Hermite polynomial expansion to sorted, weighted sample data and turns it into
 * grade–Gaussian lookup tables for point and SMU support. The constructor computes the
 * coefficients psi through GslibUtils.CompPsi and derives the point variance from them.
 * CalcPointAnaModel and CalcSmuAnaModel evaluate the expansion on a grid of Gaussian values, keep
 * the monotonic runs inside the sample range and extrapolate both table ends to the sample minimum
 * and maximum. The SMU table uses a support coefficient found by bisection from the block
 * variance. Data must be sorted ascending, since First and Last are read as minimum and maximum.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Dranoro.Supervisor.Core.Data;
using Dranoro.Supervisor.Core.Math.Variography.Gslib;

namespace Dranoro.Supervisor.Core.Math.Variography.Gcos
{
    public class HermiteModel
    {
        /// <summary>
        /// Compz reads hermite[1] and _psi[1] unconditionally, so at least two polynomials are
        /// required.
        /// </summary>
        public const int MinimumPolynomialCount = 2;
        private const int NumIntervalsMin = 1;
        private const int NumIntervalsMax = 100000;

        private readonly int _numPolynomials;
        private readonly IEnumerable<Datum> _data;
        private readonly double[] _psi;
        private readonly double _pointVariance;
        /// <summary>
        /// Set by YAuthoInt inside CalcPointAnaModel and read only there, to bound the two
        /// extrapolated end values.
        /// </summary>
        private double y_lowcontrol;
        private double y_upcontrol;

        public double PointVariance { get { return _pointVariance; } }

        public HermiteModel(IEnumerable<Datum> data, int numPolynomials)
        {
            if(!data.IsWeighted())
            {
                throw new ArgumentException("Hermite model error: data is unweighted (data must have standardised weights).");
            }

            if(numPolynomials < MinimumPolynomialCount)
            {
                throw new ArgumentException(string.Format("Hermite model error: Number of polynomials ({0}) must be >= {1}",
                    numPolynomials, MinimumPolynomialCount));
            }

            _data = data;
            _numPolynomials = numPolynomials;

            _psi = GslibUtils.CompPsi(
                _data.Select(d => d.Value).ToArray(), _data.Select(d => d.Weight).ToArray(), _numPolynomials);

            // Needs _psi, so it must follow the CompPsi call.
            _pointVariance = CalcPointVariance();
        }

        public AnamorphosisModel CalcPointAnaModel()
        {
            // Max gives at least 100000 grid intervals, and more only when there are more samples
            // than that.
            int numIntervals = System.Math.Max(_data.Count(), NumIntervalsMax);
            var first = _data.First();
            double sampleMin = first.Value;
            double firstWeight = first.Weight;
            var last = _data.Last();
            double sampleMax = last.Value;
            double lastWeight = last.Weight;

            // Must run before the end clamps below, which read the control values it sets.
            YAuthoInt(firstWeight, lastWeight);
            // The grid spans Gaussian values from -6 to 6; with 100000 intervals the step is
            // 0.00012.
            double step = (6.0d - (-6.0d)) / Convert.ToDouble(numIntervals);
            double x;
            // A correlation of 1 evaluates the point anamorphosis with no change of support.
            double rho = 1.0f;
            double z;
            double[] tmpz = new double[numIntervals];
            double[] tmpy = new double[numIntervals];
            double[] zhalf1, yhalf1, zhalf2, yhalf2;
            x = -6.0d;
            for (int i = 0; i < numIntervals; i++)
            {
                z = Compz(x, rho);
                tmpz[i] = z;
                tmpy[i] = x;
                x += step;
            }

            // FirstHalf and SecondHalf split the grid where y reaches 0 and return ascending,
            // strictly increasing z runs below and above that split.
            FirstHalf(sampleMin, sampleMax, tmpz, tmpy, out zhalf1, out yhalf1);
            SecondHalf(sampleMin, sampleMax, tmpz, tmpy, out zhalf2, out yhalf2);
            int pmcount = zhalf1.Length + zhalf2.Length;

            // Two extra slots, index 0 and the last index, are left for Extrapolation to fill with
            // the sample minimum and maximum.
            AnamorphosisModel test = new AnamorphosisModel(pmcount + 2);

            for (int i = 0; i < zhalf1.Length; i++)
            {
                test.ZTab[i + 1] = zhalf1[i];
                test.YTab[i + 1] = yhalf1[i];
            }
            // Continues after the first half, so the table stays ascending in z across both
            // halves.
            for (int i = zhalf1.Length; i < pmcount; i++)
            {
                test.ZTab[i + 1] = zhalf2[i - zhalf1.Length];
                test.YTab[i + 1] = yhalf2[i - zhalf1.Length];
            }

            Extrapolation(sampleMin, sampleMax, test);

            // Keeps the lowest Gaussian value no higher than y_lowcontrol and the highest no lower
            // than y_upcontrol.
            if (test.YTab[0] > y_lowcontrol)
            {
                test.YTab[0] = y_lowcontrol;
            }
            if (test.YTab[pmcount + 1] < y_upcontrol)
            {
                test.YTab[pmcount + 1] = y_upcontrol;
            }

            return test;
        }

        public AnamorphosisModel CalcSmuAnaModel(double variogramCbb, double variogramSill)
        {
            // The correlation rho whose powers damp the higher Hermite terms to match the block
            // variance.
            double squareRootCorrelation = SupportCoef(variogramCbb, variogramSill);
            int numIntervals = NumIntervalsMax;
            // Uses a wider Gaussian grid than the point model, from -10 to 10 with step 0.0002; no
            // control clamp is applied to the ends afterwards.
            double sampleMin = -10.0d;
            double sampleMax = 10.0d;
            // Z values are still limited to the sample range, so SMU grades stay within the
            // observed minimum and maximum.
            double sampleMinVal = _data.First().Value;
            double sampleMaxVal = _data.Last().Value;
            double step = (sampleMax - sampleMin) / Convert.ToDouble(numIntervals);
            double[] tmpz = new double[numIntervals];
            double[] tmpy = new double[numIntervals];
            double[] zhalf1, yhalf1, zhalf2, yhalf2;
            double z;
            double x = sampleMin;
            for (int i = 0; i < numIntervals; i++)
            {
                z = Compz(x, squareRootCorrelation);
                tmpz[i] = z;
                tmpy[i] = x;
                x += step;
            }

            FirstHalf(sampleMinVal, sampleMaxVal, tmpz, tmpy, out zhalf1, out yhalf1);
            SecondHalf(sampleMinVal, sampleMaxVal, tmpz, tmpy, out zhalf2, out yhalf2);
            int pmcount = zhalf1.Length + zhalf2.Length;

            AnamorphosisModel test = new AnamorphosisModel(pmcount + 2);

            for (int i = 0; i < zhalf1.Length; i++)
            {
                test.ZTab[i + 1] = zhalf1[i];
                test.YTab[i + 1] = yhalf1[i];
            }

            for (int i = zhalf1.Length; i < pmcount; i++)
            {
                test.ZTab[i + 1] = zhalf2[i - zhalf1.Length];
                test.YTab[i + 1] = yhalf2[i - zhalf1.Length];
            }

            Extrapolation(sampleMinVal, sampleMaxVal, test);

            return test;
        }


        /// <summary>
        /// Converts each sample value to a Gaussian value through the point table, then back to a
        /// grade through the SMU table, giving that sample's value under block support.
        /// </summary>
        public double[] CalcTheoreticalSmu(AnamorphosisModel pointModel, AnamorphosisModel smuModel)
        {
            int nclasse = _data.Count();
            double[] y = new double[nclasse];

            int test = pointModel.ZTab.Length;
            int n = 0;
            foreach(var d in _data)
            {
                // Values at or beyond either table end take that end's Gaussian value instead of
                // being extrapolated.
                if (d.Value <= pointModel.ZTab[0])
                {
                    y[n] = pointModel.YTab[0];
                }
                else if (d.Value >= pointModel.ZTab[test - 1])
                {
                    y[n] = pointModel.YTab[test - 1];
                }
                else
                {
                    // Finds the table interval around the value and interpolates between entries
                    // tpp and tpp + 1.
                    int tpp = GslibUtils.Locate(pointModel.ZTab, test - 1, 0, test - 1, d.Value);
                    y[n] = GslibUtils.Powint(pointModel.ZTab[tpp], pointModel.ZTab[tpp + 1],
                    pointModel.YTab[tpp], pointModel.YTab[tpp + 1], d.Value, 1.0f);
                }

                n++;
            }

            double[] SmuC = new double[nclasse];
            test = smuModel.Length;
            n = 0;
            for (int i = 0; i < nclasse; i++)
            {
                // Same lookup in reverse: the SMU table is searched on YTab and interpolated on
                // ZTab.
                if (y[i] <= smuModel.YTab[0])
                {
                    SmuC[i] = smuModel.ZTab[0];
                }
                else if (y[i] >= smuModel.YTab[test - 1])
                {
                    SmuC[i] = smuModel.ZTab[test - 1];
                }
                else
                {
                    int tpp = GslibUtils.Locate(smuModel.YTab, test - 1, 0, test - 1, y[i]);
                    SmuC[i] = GslibUtils.Powint(smuModel.YTab[tpp], smuModel.YTab[tpp + 1],
                    smuModel.ZTab[tpp], smuModel.ZTab[tpp + 1], y[i], 1.0f);
                }
            }

            return SmuC;
        }

        /// <summary>
        /// Sums the squared coefficients from index 1 upward, leaving psi[0] out; psi = {1.2, -0.8,
        /// 0.3} gives 0.64 + 0.09 = 0.73.
        /// </summary>
        private double CalcPointVariance()
        {
            double variance = 0.0d;
            for (int i = 1; i < _numPolynomials; i++)
            {
                variance += _psi[i] * _psi[i];
            }
            return variance;
        }

        /// <summary>
        /// Evaluates z = sum of psi[i] * H_i(y) * corr^i, with H_0 = 1, H_1 = -y and H_i = -(y *
        /// H_{i-1}) / sqrt(i) - H_{i-2} * sqrt((i-1)/i). With two polynomials this is psi[0] -
        /// psi[1] * y * corr.
        /// </summary>
        private double Compz(double y, double corr)
        {
            double compz = 0.0d;
            double[] hermite = new double[_numPolynomials];
            hermite[0] = 1.0d;
            hermite[1] = -y;
            compz += hermite[0] * _psi[0];
            compz += hermite[1] * _psi[1] * corr;

            for (int i = 2; i < _numPolynomials; i++)
            {
                hermite[i] = -(hermite[i - 1] * y) / System.Math.Sqrt(Convert.ToDouble(i)) -
                hermite[i - 2] * System.Math.Sqrt(Convert.ToDouble(i - 1) / Convert.ToDouble(i));
                double corrtothepow = System.Math.Pow(corr, Convert.ToDouble(i));
                compz += hermite[i] * _psi[i] * corrtothepow;
            }

            return compz;
        }

        /// <summary>
        /// Converts half the first sample's weight, and one minus half the last sample's weight, to
        /// Gaussian values with Gauinv; end weights of 0.02 give probabilities 0.01 and 0.99.
        /// </summary>
        private void YAuthoInt(double firstWeight, double lastWeight)
        {
            double vmark = firstWeight * 0.5f;

            y_lowcontrol = GslibUtils.Gauinv(vmark);
            double vmarkLessOne = 1.0f - 0.5f * lastWeight;
            y_upcontrol = GslibUtils.Gauinv(vmarkLessOne);
        }

        /// <summary>
        /// Walks down from the index Locate returns for y = 0 to index 1 and keeps z values
        /// strictly inside (min, max). It then drops any z not below the last kept one, so the run
        /// decreases strictly, and finally reverses it into ascending order.
        /// </summary>
        private void FirstHalf(double min, double max, double[] tmpz, double[] tmpy,
            out double[] zhalf1, out double[] yhalf1)
        {
            double ymin = 0.0f;
            int nclasse = tmpz.Length;
            int rang1 = GslibUtils.Locate(tmpy, nclasse, 0, nclasse - 1, ymin);

            double zed;
            double yay;
            var myzhalf1 = new List<double>();
            var myyhalf1 = new List<double>();
            int nbres = 0;
            const double epsilon = 1E-19;

            // Shrinking the interval excludes values equal to min or max.
            min += epsilon;
            max -= epsilon;
            for (int i = 0; i < rang1; i++)
            {
                zed = tmpz[rang1 - i];
                yay = tmpy[rang1 - i];
                if (zed > min && zed < max)
                {
                    myzhalf1.Add(zed);
                    myyhalf1.Add(yay);
                    nbres++;
                }
            }

            //Checking order of new values
            List<double> t_zed = new List<double>();
            List<double> t_yay = new List<double>();
            // If no grid value lies inside the range, the list is empty and this index throws.
            double p_zed = myzhalf1[0];
            t_zed.Add(myzhalf1[0]);
            t_yay.Add(myyhalf1[0]);
            int newclasse = 1;
            for (int i = 1; i < nbres; i++)
            {
                if (p_zed - myzhalf1[i] > 0.0f)
                {
                    t_zed.Add(myzhalf1[i]);
                    t_yay.Add(myyhalf1[i]);
                    newclasse++;
                    p_zed = myzhalf1[i];
                }
            }

            //Put elements in the right order
            zhalf1 = new double[newclasse];
            yhalf1 = new double[newclasse];
            for (int i = 0; i < newclasse; i++)
            {
                zhalf1[i] = t_zed[newclasse - i - 1];
                yhalf1[i] = t_yay[newclasse - i - 1];
            }
        }

        /// <summary>
        /// Mirrors FirstHalf, walking upward from the Locate index to the end of the grid and
        /// keeping only z values that rise strictly above the previous kept one; the run is already
        /// ascending, so no reversal is needed.
        /// </summary>
        public void SecondHalf(double min, double max, double[] tmpz, double[] tmpy, out double[] zhalf2, out double[] yhalf2)
        {
            double ymin = 0.0f;
            // These placeholder arrays are replaced at the end.
            zhalf2 = new double[1];
            yhalf2 = new double[1];
            const double epsilon = 1E-10;
            min += epsilon;
            max -= epsilon;

            int nclasse = tmpz.Length;
            int rang1 = GslibUtils.Locate(tmpy, nclasse, 0, nclasse - 1, ymin);

            double zed;
            double yay;
            var myzhalf2 = new List<double>();
            var myyhalf2 = new List<double>();
            int nbres = 0;
            for (int i = rang1; i < nclasse; i++)
            {
                zed = tmpz[i];
                yay = tmpy[i];
                if (zed > min && zed < max)
                {
                    myzhalf2.Add(zed);
                    myyhalf2.Add(yay);
                    nbres++;
                }
            }

            var t_zed = new List<double>();
            var t_yay = new List<double>();
            // The same empty-range throw as in FirstHalf applies here.
            double p_zed = myzhalf2[0];
            t_zed.Add(myzhalf2[0]);
            t_yay.Add(myyhalf2[0]);
            int newclasse = 1;
            for (int i = 1; i < nbres; i++)
            {
                if (myzhalf2[i] - p_zed > 0.0f)
                {
                    t_zed.Add(myzhalf2[i]);
                    t_yay.Add(myyhalf2[i]);
                    newclasse++;
                    p_zed = myzhalf2[i];
                }
            }

            zhalf2 = t_zed.ToArray();
            yhalf2 = t_yay.ToArray();
        }

        /// <summary>
        /// Pins ZTab[0] to the sample minimum and the last ZTab to the sample maximum, extending
        /// the line through the two nearest inner points to get their Gaussian values. For example,
        /// inner points (z 1, y -2) and (z 2, y -1.5) with minimum 0 give slope 0.5 and line value
        /// -2.5; the limit is -2.2, so YTab[0] becomes -2.2.
        /// </summary>
        private void Extrapolation(double sampleMin, double sampleMax, AnamorphosisModel model)
        {
            int pmCount = model.ZTab.Length;
            model.ZTab[0] = sampleMin;
            double slope = (model.YTab[2] - model.YTab[1]) / (model.ZTab[2] - model.ZTab[1]);
            double Ynull = model.YTab[2] - slope * model.ZTab[2];
            double test = slope * sampleMin + Ynull;
            // Max at the low end and Min at the high end stop each end value moving more than 10
            // percent of its neighbour's absolute value beyond that neighbour.
            double controle = (model.YTab[1] - 0.1 * System.Math.Abs(model.YTab[1]));
            model.YTab[0] = System.Math.Max(test, controle);
            model.ZTab[pmCount - 1] = sampleMax;
            slope = (model.YTab[pmCount - 3] - model.YTab[pmCount - 2]) / (model.ZTab[pmCount - 3] - model.ZTab[pmCount - 2]);
            Ynull = model.YTab[pmCount - 3] - slope * model.ZTab[pmCount - 3];
            test = slope * sampleMax + Ynull;
            controle = (model.YTab[pmCount - 2] + 0.1 * System.Math.Abs(model.YTab[pmCount - 2]));
            model.YTab[pmCount - 1] = System.Math.Min(test, controle);
        }

        /// <summary>
        /// Maps the block-to-sill variance ratio onto the Hermite point variance; Cbb 0.6, sill 1.0
        /// and point variance 0.73 give 0.438.
        /// </summary>
        private double BlockVarianceRescale(double variogramCbb, double variogramSill)
        {
            return (variogramCbb * _pointVariance) / variogramSill;
        }

        /// <summary>
        /// Bisects rho in [0, 1] for 1000 steps so that the sum of psi[j]^2 * rho^(2j) for j &gt;=
        /// 1 matches the rescaled block variance. The sum grows with rho, so the bracket closes
        /// onto the match; only psi[1]^2 = 1 with target 0.25 gives rho = 0.5. A target above the
        /// point variance drives rho to 1, and one at or below zero drives it to 0.
        /// </summary>
        private double SupportCoef(double variogramCbb, double variogramSill)
        {
            double flag = 0.0f;
            double point_variance_rescale = BlockVarianceRescale(variogramCbb, variogramSill);
            double rho_max = 1.0f;
            double rho_min = 0.0f;
            int iterations = 1000;
            double rho = (rho_min + rho_max) / 2.0f;
            for (int i = 0; i < iterations; i++)
            {
                flag = 0.0f;
                for (int j = 1; j < _numPolynomials; j++)
                {
                    flag += _psi[j] * _psi[j] * System.Math.Pow(rho, Convert.ToDouble(2 * j));
                }
                if (point_variance_rescale < flag)
                {
                    rho_max = rho;
                }
                else
                {
                    rho_min = rho;
                }
                rho = (rho_min + rho_max) / 2.0f;
            }
            return rho;
        }
    }
}
