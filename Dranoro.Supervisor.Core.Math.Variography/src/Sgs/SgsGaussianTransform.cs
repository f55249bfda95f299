/*
 * Builds a normal-score table from weighted reference values and converts between raw and Gaussian
 * values with it. The constructor sorts the values, gives each one the normal quantile of the
 * midpoint of its cumulative weight step, and then derives the tail parameters from the two ends
 * of the table. GaussianTransformSample maps raw values to normal scores by linear interpolation,
 * clamped to the table. BackTrans reverses this inside the table and extrapolates beyond it with
 * linear, power or hyperbolic tails bounded by Zmin and Zmax. The parameterless constructor builds
 * no table, so both conversions need the other constructor.
 */
using Dranoro.Supervisor.Core.Math.Variography.Gslib;
using Dranoro.Supervisor.Core.Math.Variography.Kna;
using Dranoro.Supervisor.Core.Math.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dranoro.Supervisor.Core.Math.Variography.Sgs
{
    using Math = System.Math;

    public class SgsGaussianTransform
    {

        public SgsTransformParams _params;
        public List<Point2d> _table;
        /// <summary>
        /// gauss and raw are parallel and ascending: raw[i] is the i-th smallest reference value
        /// and gauss[i] its normal score.
        /// </summary>
        public double[] gauss;
        public double[] raw;
        double[] dum = new double[1];
        public bool istrans = true;
        private double cpowLow = 1.0;
        private double cpowHi = 1.0;
        private double cdflo = 1.0;
        private double cdfHi = 1.0;
        private double lambda = 1.0;
        private double[] vrt;
        private double[] wt;
        private double[] x;
        private double[] y;
        private double[] z;
        private double zmin;
        private double zmax;
        private double temp2;

        /// <summary>
        /// The order matters: the tail values below read the first and last table entries, so the
        /// table must be built first.
        /// </summary>
        public SgsGaussianTransform(SgsTransformParams _parms, IEnumerable<SgsDatum> _referenceData)
        {

            _params = _parms;
            Initialise(_referenceData);
            LookupTable();
            var nd = raw.Length;
            cpowLow = 1 / _params.LowerPar;
            cpowHi = 1 / _params.UpperPar;
            // cdflo and cdfHi are the standard normal cdf values at the ends of the table, where
            // the lower tail stops and the upper tail starts.
            cdflo = GslibUtils.Gcum(gauss[0]);
            cdfHi = GslibUtils.Gcum(gauss[nd - 1]);
            if (_params.UpperTail == UpTailType.Hyperpolic)
            {
                // Chosen so that the hyperbolic tail passes through the last table point: at cdf
                // equal to cdfHi, (lambda / (1 - cdfHi))^(1/UpperPar) gives back raw[nd-1].
                lambda = Math.Pow(raw[nd - 1], _params.UpperPar) * (1.0 - GslibUtils.Gcum(gauss[nd - 1]));
                temp2 = 1.0 / _params.UpperPar;
            }
            zmin = _params.Zmin;
            zmax = _params.Zmax;
        }

		public SgsGaussianTransform()
		{ }
		/// <summary>
		/// Converts the first raw.Length entries of vrs in place, so vrs needs at least that many
		/// entries, and the table needs at least two.
		/// </summary>
		public void GaussianTransformSample(ref double[] vrs)
        {
            var nvr = raw.Length;
            int hi = nvr - 1;
            int region = 0;
            double val;
            for (int i = 0; i < nvr; i++)
            {
                val = vrs[i];
                //Find the interval bedrock variable a primary variable belongs to
                int low = GslibUtils.Locate(raw, nvr, 0, hi, val);
                // The bracket is clamped to 0..nvr-2 so that ipos+1 stays valid; values outside
                // the table extrapolate first and are then clamped to gauss[0] or gauss[hi].
                var ipos = Math.Min(Math.Max(0, low), nvr - 2);
                var vrgs = GslibUtils.Powint(raw[ipos], raw[ipos + 1], gauss[ipos], gauss[ipos + 1], val, 1.0);
                //Clamp the transformed value to the range of the table
                if (vrgs < gauss[0]) vrgs = gauss[0];
                if (vrgs > gauss[hi]) vrgs = gauss[hi];
                vrs[i] = vrgs;
            }
        }
        public double BackTrans(double vrgs)
        {
            var nvr = raw.Length;
            int hi = raw.Length - 1;
            double cdf;
            //Anything less or equal to gmin has cdf less than equal than gauss[0]
            if (vrgs <= gauss[0])
            {
                // The lower tail interpolates from (cdf 0, Zmin) to (cdflo, raw[0]); any other
                // tail type falls through to the table interpolation below.
                cdf = GslibUtils.Gcum(vrgs);
                if (_params.LowerTail == LowTailType.Linear)
                {
                    return GslibUtils.Powint(0.0, cdflo, zmin, raw[0], cdf, 1.0);
                }
                else if (_params.LowerTail == LowTailType.Power)
                {
                    return GslibUtils.Powint(0.0, cdflo, zmin, raw[0], cdf, cpowLow);
                }
            }
            //Anything greater or equal to gauss[nd-1] has cdf greater than or equal to cdfHi & goes from cdfHi to 1.0
            if (vrgs >= gauss[hi])
            {
                // Linear and power tails run from (cdfHi, raw[hi]) up to (1, Zmax).
                cdf = GslibUtils.Gcum(vrgs);
                if (_params.UpperTail == UpTailType.Linear)
                {
                    return GslibUtils.Powint(cdfHi, 1.0, raw[hi], zmax, cdf, 1.0);
                }
                else if (_params.UpperTail == UpTailType.Power)
                {
                    return GslibUtils.Powint(cdfHi, 1.0, raw[hi], zmax, cdf, cpowHi);
                }
                else if (_params.UpperTail == UpTailType.Hyperpolic)
                {
                    // The cdf is capped at 1 - 0.5/n so that 1 - cdf stays positive; with 100
                    // table values the cap is 0.995.
                    var temp = 1.0 - 0.5 / Convert.ToDouble(raw.Length);
                    var cdfBack = Math.Min(GslibUtils.Gcum(vrgs), temp);
                    return Math.Pow(lambda / (1.0 - cdfBack), temp2);

                }
            }
            //otherwise, execute transformation
            int j = GslibUtils.Locate(gauss, nvr, 0, hi, vrgs);
            // The bracket is clamped to 0..hi-1 so that the interpolation always uses two adjacent
            // table points.
            int klt = Math.Max(Math.Min(hi - 1, j), 0);
            return GslibUtils.Powint(gauss[klt], gauss[klt + 1], raw[klt], raw[klt + 1], vrgs, 1.0);
        }
        #region Private Methods

        private void Initialise(IEnumerable<SgsDatum> data)
        {
            vrt = data.Select(v => v.Value).ToArray();
            wt = data.Select(v => v.Weight).ToArray();
            x = data.Select(v => v.X).ToArray();
            y = data.Select(v => v.Y).ToArray();
            z = data.Select(v => v.Z).ToArray();
        }

        /// <summary>
        /// The weights are normalised so that they sum to 1, and each value gets the midpoint of
        /// its cumulative step; four equal weights give the probabilities 0.125, 0.375, 0.625 and
        /// 0.875, symmetric about 0.5, where Gauinv is 0.
        /// </summary>
        private void LookupTable()
        {
            int n = vrt.Length;
            raw = new double[n];
            gauss = new double[n];
            var cwin = 0.0;
            double vrtLower = 0.0d;
            double sumWgt = 0;
            KnaGslibHelper.Dsortem(0, vrt.Length - 1, ref vrt, 1, ref wt, ref dum, ref dum, ref dum, ref dum, ref dum, ref dum);
            for (var i = 0; i < vrt.Length; i++)
            {
                sumWgt += wt[i];
            }
            for (int i = 0; i < vrt.Length; i++)
            {
                cwin += wt[i] / sumWgt;
                raw[i] = vrt[i];
                gauss[i] = GslibUtils.Gauinv(0.5 * (cwin + vrtLower));
                vrtLower = cwin;
            }
        }
        /// <summary>
        /// Returns -1 below the first entry and the last index at or above the last one. Two
        /// bisections are run, one with a strict and one with a non-strict comparison, which stop
        /// at opposite ends of a run of equal values; their average picks an index between them.
        /// The ascending test also lets the search work on a descending table.
        /// </summary>
        private int Locate(double[] xx, double x)
        {
            var n = xx.Length;
            int ist = 0;
            int ien = n - 1;
            int jm = 0;
            int jl = ist - 1;			/* Initialize lower	    */
            int ju = ien;			/*  ... and upper limit		    */
            int j;
            if (x < xx[0])
                return -1;
            if (x >= xx[ien])
                return ien;
            while (ju - jl > 1)
            {
                jm = (ju + jl) / 2;			/* compute a midpoint 		    */
                if ((xx[ien] > xx[ist]) == (x > xx[jm]))
                    jl = jm;			/* and replace either the lower limit */
                else
                    ju = jm;			/*  ...or the upper limit	    */
            }
            int jl2 = ist - 1;
            int ju2 = ien;
            while (ju2 - jl2 > 1)
            {
                jm = (ju2 + jl2) / 2;
                if ((xx[ien] >= xx[ist]) == (x >= xx[jm]))
                    jl2 = jm;
                else
                    ju2 = jm;
            }
            j = (jl + jl2) / 2;
            if (j < 0)
                j = 0;
            if (j > n - 1)
                j = n - 1;
            return j;
        }
        #endregion Private Methods
    }
}
