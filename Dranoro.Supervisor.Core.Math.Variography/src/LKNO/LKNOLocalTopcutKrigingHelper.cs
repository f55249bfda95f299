using System;
using Dranoro.Supervisor.Core.Math.Utils;
using Dranoro.Supervisor.Core.Math.Variography.Gslib;
using System.Collections.Generic;
using Dranoro.Supervisor.Core.Math.Variography.Kna;
using System.Runtime.CompilerServices;

namespace Dranoro.Supervisor.Core.Math.Variography.LKNO
{
    /// <summary>
    /// Builds and solves a point-to-block kriging system for one block, then applies the configured
    /// topcut (none, global, metal retain or distance-dependent local) when combining sample values
    /// into the estimate.
    /// </summary>
    public class LKNOLocalTopcutKrigingHelper
    {
        const int SimpleKriging = 0;
        const int OrdinaryKriging = 1;
        /// <summary>
        /// Simple kriging solves na equations; ordinary kriging adds one row and column for the
        /// unbiasedness constraint, so every array sized from this holds na + 1 entries.
        /// </summary>
        public int ktype = OrdinaryKriging;

        /// <summary>
        /// Returned for estimate and variance when a block cannot be estimated; also used as the
        /// initial coefficient of variation.
        /// </summary>
        public const double UNEST_CONST = -99;
        public double UNEST = UNEST_CONST;
        public double EPSLON = 1e-6;

        readonly LKNOBlockHelper _block;
        readonly LKNOSearchHelper _search;
        readonly GslibVariogram _variogram;
        readonly LKNOTopcutHelper _topcut;
        /// <summary>
        /// Fills the unbiasedness row and column of the matrix and the last right-hand-side entry,
        /// and scales the Lagrange multiplier in KNA.
        /// </summary>
        readonly double _unbias = 1.0d;

        readonly double _blockVariance;
        readonly double BasePercentageTopcut;
        readonly double MinDistance;
        readonly double TopcutDecayMaximumDistance;
        readonly double TransitionalRate;
        readonly double globalTopcut;
        readonly double SampleMax;

        GslibStructure _searchParams;

        public LKNOLocalTopcutKrigingHelper(LKNOBlockHelper block, LKNOSearchHelper search, LKNOTopcutHelper topcut, GslibVariogram variogram, double blockVariance, double unbias)
        {
            this._block = block;
            this._search = search;
            this._topcut = topcut;
            this._variogram = variogram;
            this._blockVariance = blockVariance;
            this._unbias=unbias;
            // Only the local transition mode reads the transition parameters; SampleMax stays zero
            // in every other mode.
            if (this._topcut.LocalTransition)
            {
                this.globalTopcut = this._topcut.TransitionParm.GlobalTopcut;
                this.SampleMax = this._topcut.TransitionParm.SampleMax;
                this.BasePercentageTopcut = this._topcut.TransitionParm.BasePercentageTopcut;
                this.MinDistance = this._topcut.TransitionParm.MinDistance;
                this.TopcutDecayMaximumDistance = this._topcut.TransitionParm.TopcutDecayMaximumDistance;
                this.TransitionalRate = this._topcut.TransitionParm.TransitionalRate;
                return;
            }
            this.globalTopcut = this._topcut.GlobalTopcutGrade;
        }

        /// <summary>
        /// Initialised the outputs to unestimateable.
        /// </summary>
        /// <param name="est">The estimate.</param>
        /// <param name="estv">The estimate variance.</param>
        public void IniOutPut(out double est, out double estv)
        {
            est = this.UNEST;
            estv = this.UNEST;
        }

        /// <summary>
        /// Computes the kriging neighborhood analysis statistics: slope, the slope of a regression of an observed value against estimate to
        /// ensure conditional bias is minimized (In KNA removing an estimate is equivalent introducing on more data lo, therefore regress lo on data instead of estimate); 
        /// keff, a kriging efficiency statistic; 
        /// sumNegWeight, sum of the negative weights to check for possible windowing effect;
        /// numNeg, number of negative weights to check for the possible windowing effect;
        /// </summary>
        /// <param name="krig_wt">The kriging weightings.</param>
        /// <param name="estv">The estimated variance.</param>
        /// <param name="slope">The slope.</param>
        /// <param name="keff">The kriging efficiency.</param>
        /// <param name="sumNegWeight">The sum of negative weights.</param>
        /// <param name="numNeg">The number of negative weights.</param>
        public void KNA(double[] krig_wt, double estv, out double slope, out double keff, out double sumNegWeight, out int numNeg)
        {
            // Under ordinary kriging the last weight is the Lagrange multiplier, so it is excluded
            // from the sample count and from the negative-weight tally.
            int numSearchpts = krig_wt.Length;
            if (this.ktype == OrdinaryKriging)
                numSearchpts--;

            slope = 1.0f;
            keff = 0.0f;
            sumNegWeight = 0.0f;
            numNeg = 0;
            // With zero or one sample, slope stays 1 and efficiency, negative sum and count stay
            // 0.
            if (numSearchpts > 1)
            {
                for (int i = 0; i < numSearchpts; i++)
                {
                    if (krig_wt[i] < 0.0f)
                    {
                        sumNegWeight += krig_wt[i];
                        numNeg++;
                    }
                }
                // Kriging efficiency is the share of block variance removed. With block variance
                // 1.0 and estimation variance 0.25, keff = 0.75. A zero block variance divides by
                // zero.
                keff = (this._blockVariance - estv) / this._blockVariance;
                if (this.ktype == OrdinaryKriging)
                {
                    // The multiplier is scaled by the constraint value, which matches the
                    // right-hand side only when that value is 1.
                    double lm = krig_wt[numSearchpts] * this._unbias;
                    // Capped at 1. With block variance 1.0, estv 0.3 and lm -0.1, slope = 0.8 /
                    // 0.9 ≈ 0.89.
                    slope = System.Math.Min(1.0d, (this._blockVariance - estv - lm) / (this._blockVariance - estv - 2.0f * lm));
                }
            }
        }

        /// <summary>
        /// Computes the kriging weightings and the the kriging matrixes.
        /// </summary>
        /// <param name="na">The number of searched closest points.</param>
        /// <param name="xa">The x-axis locations of searched closest points.</param>
        /// <param name="ya">The y-axis locations of searched closest points.</param>
        /// <param name="za">The z-axis locations of searched closest points.</param>
        /// <param name="ising">Failure flag.</param>
        /// <param name="krig_wt">The kriging weightings.</param>
        /// <param name="r_mat">RHS of the kriging matrix.</param>
        public void Krig_Wt(int na, double[] xa, double[] ya, double[] za, out int ising, out double[] krig_wt, out double[] r_mat)
        {
            ising = 0;

            // Solve the kriging system:
            int neq=na;
            if (this.ktype == OrdinaryKriging)
                neq++;

            double[] r = new double[neq];
            krig_wt = new double[neq];
            r_mat = new double[neq];

            double[] ar;

            // One sample needs no system solve. The first weight slot then holds the estimation
            // variance, not a weight, and Compute_krigestimate reads it back as such with na == 1.
            if (na == 1)
            {
                double estv;
                this.KT3D1samp(xa, ya, za, out estv);
                krig_wt[0] = estv;
                r_mat[0] = 0.0f;
                ar = new double[0];
                return;
            }

            this.Left_mat(na, xa, ya, za, out ar);
            this.Right_mat(na, xa, ya, za, out r);
            for (int j = 0; j < neq; j++)
                r_mat[j] = r[j];

            // ising is left nonzero by the solver when the matrix is singular; callers must check
            // it before using the weights.
            KnaGslibHelper.Ktsol(neq, ar, r, out krig_wt, out ising);
        }

        /// <summary>
        /// Fills A-matrix of a kriging system. Lefthandside of the kriging matrix.
        /// </summary>
        /// <param name="na">The number of searched closest points.</param>
        /// <param name="xa">The x-axis locations of searched closest points.</param>
        /// <param name="ya">The y-axis locations of searched closest points.</param>
        /// <param name="za">The z-axis locations of searched closest points.</param>
        /// <param name="acopy">The gamma values</param>
        public void Left_mat(int na, double[] xa, double[] ya, double[] za, out double[] acopy)
        {
            int neqn = na;
            if (this.ktype == OrdinaryKriging)
            {
                neqn = na + 1;
            }

            // Row-major neqn × neqn matrix, where entry (j, k) is at neqn * j + k.
            int n = neqn * neqn;
            acopy = new double[n];
            for (int i = 0; i < n; i++)
            {
                acopy[i] = 0.0f;
            }

            double[] p1 = new double[3];
            double[] p2 = new double[3];
            double tmp;

            for (int j = 0; j < na; j++)
            {
                p1[0] = xa[j];
                p1[1] = ya[j];
                p1[2] = za[j];

                // Starts at k = j and writes both mirror entries, since point covariance is
                // symmetric.
                for (int k = j; k < na; k++)
                {
                    p2[0] = xa[k];
                    p2[1] = ya[k];
                    p2[2] = za[k];

                    double gam;

                    GslibUtils.PointCovariance(this._variogram, p1, p2, out tmp, out gam);

                    acopy[neqn * j + k] = gam;
                    acopy[neqn * k + j] = gam;
                }
            }

            // The ordinary kriging border row and column are set to the unbias value; the corner
            // entry stays 0.
            if (neqn > na)
            {
                for (int l = 0; l < na; l++)
                {
                    acopy[neqn * l + na] = this._unbias;
                    acopy[neqn * na + l] = this._unbias;
                }
            }
        }

        /// <summary>
        /// Fills R-matrix of a kriging system. Righthandside of the kriging matrix.
        /// </summary>
        /// <param name="na">The number of searched closest points.</param>
        /// <param name="xa">The x-axis locations of searched closest points.</param>
        /// <param name="ya">The y-axid locations of searched closest points.</param>
        /// <param name="za">The z-axis locations of searched closest points.</param>
        /// <param name="rr">The gamma values.</param>
        public void Right_mat(int na, double[] xa, double[] ya, double[] za, out double[] rr)
        {
            int neqn = na;
            if (this.ktype == OrdinaryKriging)
            {
                neqn = na + 1;
            }

            rr = new double[neqn];

            double tmp;
            double[] p1 = new double[3];
            double[] p2 = new double[3];
            double gam;
            double cov;

            double dx; double dy; double dz;

            {

                for (int j = 0; j < na; j++)
                {
                    p1[0] = xa[j];
                    p1[1] = ya[j];
                    p1[2] = za[j];

                    // For an undiscretised block, the single discretisation point stands for the
                    // block.
                    if (this._block.MAXDIS <= 1)
                    {
                        p2[0] = this._block.xdb[0];
                        p2[1] = this._block.ydb[0];
                        p2[2] = this._block.zdb[0];

                        GslibUtils.PointCovariance(this._variogram, p1, p2, out tmp, out gam);
                    }
                    else
                    {
                        gam = 0.0d;
                        for (int k = 0; k < this._block.MAXDIS; k++)
                        {
                            p2[0] = this._block.xdb[k];
                            p2[1] = this._block.ydb[k];
                            p2[2] = this._block.zdb[k];

                            GslibUtils.PointCovariance(this._variogram, p1, p2, out tmp, out cov);

                            gam += cov;

                            //The above loop computes covariance among block discretisation points (p2) and i-th data (p1). The following replacement
                            //avoids this and corrects to use block-to-point covariance if i-th data coincide with block discretisation point.
                            dx = (xa[j] - this._block.xdb[k]);
                            dy = (ya[j] - this._block.ydb[k]);
                            dz = (za[j] - this._block.zdb[k]);

                            // A sample lying on a discretisation point would pick up the nugget,
                            // which represents point-scale variance, so the nugget is removed to
                            // give block-to-point covariance.
                            if((dx*dx + dy*dy + dz*dz) < EPSLON)
                            {
                                gam -= this._variogram.Nugget;
                            }
                        }


                        // Averages over MAXDIS, which must equal the number of filled
                        // discretisation points. Initialise sets it from the requested counts,
                        // while BlockPartition builds ndb points after clamping the counts to at
                        // least 1.
                        gam /= Convert.ToDouble(this._block.MAXDIS);
                    }


                    rr[j] = gam;
                }
            }
            if (neqn > na)
            {
                // Right-hand side of the unbiasedness equation.
                rr[na] = this._unbias;
            }
        }

        /// <summary>
        /// Computes the following:
        /// Estimated value : est;
        /// Simple kriging estimation variance estv (estv = blockVariance - covVx - covVp - (nugget * I(xx,yy,zz)), where covVx is covariance between an unsampled value at
        /// xx,yy,zz and its true volume average over the block; covVp is covariance between average of sampled values and true average of unsampled values.
        /// Nugget* I(xx,yy,zz) avoids duplication counting);
        /// kriging estimation variance estv* (estv* = estv + pp, where pp is Lagrange multiplier in a kriging system);
        /// coefficient of variation of the local distribution of data with topcut;
        /// max grade for the local distribution of data with topcut;
        /// </summary>
        /// <param name="krig_wt">The kriging weightings</param>
        /// <param name="r">Part of the right hand side of kriging matrix</param>
        /// <param name="na">Number of searched closest points</param>
        /// <param name="xa">Locations of closest points</param>
        /// <param name="ya">Locations of closest points</param>
        /// <param name="za">Locations of closest points</param>
        /// <param name="vra">Sample values related to closest points</param>
        /// <param name="est">Estimated value</param>
        /// <param name="estv">Estimated variance</param>
        public void Compute_krigestimate(double[] krig_wt, double[] r, int na, double[] xa, double[] ya, double[] za, double[] vra, out double est, out double estv, out double cv, out double? maxgrade)
        {
            cv = LKNOLocalTopcutKrigingHelper.UNEST_CONST;
            maxgrade = null;
            int nr_wt = krig_wt.Length;

            // With one sample the estimate is the sample value itself, and krig_wt[0] carries the
            // variance set by Krig_Wt.
            if (na == 1)
            {
                est = vra[0];
                estv = krig_wt[0];
                return;
            }

            est = 0.0d;
            estv = this._blockVariance;

            if (!this._topcut.IsTopcut)
            {
                cv = this._topcut.LocalCVNoTopcut(vra, na);
                // The estimation variance subtracts weight × right-hand side over every slot,
                // including the Lagrange term under ordinary kriging. Only the first na slots
                // weight sample values.
                for (int k = 0; k < nr_wt; k++)
                {
                    estv = estv - krig_wt[k] * r[k];
                    if (k < na)
                    {
                        est += krig_wt[k] * vra[k];
                    }
                }
            }
            else
            {
                // When topcutting is on but neither mode flag is set, est stays 0 and estv stays
                // equal to the block variance.
                if (this._topcut.GlobalFixTopcut)
                {
                    this.GlobalTopcut(krig_wt, r, na, vra, out est, out estv, out cv);
                }
                else if (this._topcut.LocalTopCut)
                {
                    this.LocalTransitionTopcut(krig_wt, r, na, xa, ya, za, vra, out est, out estv, out cv, out maxgrade);
                }
            }
        }

        /// <summary>
        /// Computes the following:
        /// for 1 searched closest point only, therefore solving kriging matrix is not required.
        /// Simple kriging estimation variance : estv (estv = blockVariance - covVx - covVp - (nugget * I(xx,yy,zz)), where covVx is covariance between a value at
        /// xx,yy,zz and its true volume average over the block; covVp is covariance between average of sampled values and true average of unsampled values.
        /// Nugget* I(xx,yy,zz) avoids duplication counting);
        /// kriging estimation variance estv* (estv* = estv + pp, where pp is Lagrange multiplier in a kriging system);
        /// </summary>
        /// <param name="xa">Locations of the closest point</param>
        /// <param name="ya">Locations of the closest point</param>
        /// <param name="za">Locations of the closest point</param>
        /// <param name="estv">Simple and ordinary kriging estimation variance</param>
        public void KT3D1samp(double[] xa, double[] ya, double[] za, out double estv)
        {
            double tmp;
            double gam;
            double cov;
            double[] p1 = new double[3];
            double[] p2 = new double[3];
            double dx,dy,dz;

            p1[0] = xa[0];
            p1[1] = ya[0];
            p1[2] = za[0];

            if (this._block.MAXDIS <= 1)
            {
                GslibUtils.PointCovariance(this._variogram, p1, new[] { this._block.xdb[0], this._block.ydb[0], this._block.zdb[0] }, out tmp, out gam);
            }
            else
            {
                gam = 0.0d;
                for (int j = 0; j < this._block.MAXDIS; j++)
                {
                    p2[0] = this._block.xdb[j];
                    p2[1] = this._block.ydb[j];
                    p2[2] = this._block.zdb[j];

                    GslibUtils.PointCovariance(this._variogram, p1, p2, out tmp, out cov);

                    gam += cov;

                    dx = (xa[0] - this._block.xdb[j]);
                    dy = (ya[0] - this._block.ydb[j]);
                    dz = (za[0] - this._block.zdb[j]);

                    if ((dx * dx + dy * dy + dz * dz) < EPSLON)
                    {
                        gam -= this._variogram.Nugget;
                    }

                }

                gam /= Convert.ToDouble(this._block.MAXDIS);
            }
            // One-sample variance: block variance − 2 × average covariance + point variance term.
            estv = this._blockVariance - 2.0d * gam + this._unbias;
        }

        /// <summary>
        /// Sets close data points to the centre of the block being estimated.
        /// </summary>
        /// <param name="x">X-axis locations of samples.</param>
        /// <param name="y">Y-axis locations of samples.</param>
        /// <param name="z">Z-axis locations of samples.</param>
        /// <param name="vr">Sample values.</param>
        /// <param name="block">Coordinates of centre of unestimated block.</param>
        /// <param name="record">The record number of samples.</param>
        /// <param name="dh">Drillholes of samples.</param>
        /// <param name="datclose">Distance squared of close data samples.</param>
        /// <param name="tmp">Bool array for denoting sample selection.</param>
        /// <param name="na">The number of close data samples.</param>
        /// <param name="xa">X-axis coordinates of selected data.</param>
        /// <param name="ya">Y-axis coordinates of selected data.</param>
        /// <param name="za">Z-axis coordinates of selected data.</param>
        /// <param name="vra">Sample values of selected data.</param>
        /// <param name="ignoreDrillHole">Skips drillholes names which match this name in the search process</param>
        public void SetCloseData(double[] x, double[] y, double[] z, double[] vr, double[] block, double[] record, 
            string[] dh, List<int> datclose, List<double> tmp, out int na, double[] xa, double[] ya, double[] za, double[] vra, string ignoreDrillHole=null)
        {
            na = 0;
            int i, j;
            int nclose;
            int skip = 1;
            int writ = 1;
            Dictionary<string, int> dhoutCurrent = new Dictionary<string, int>();
            int outCurrent=0;
            double xx = block[0];
            double yy = block[1];
            double zz = block[2];

            // Srchsupr is assumed to fill datclose with candidate indices ordered closest first,
            // so the caps below keep the nearest samples.
            this._search.Srchsupr(x, y, z, block, datclose, tmp, out nclose, out  i);


            for (i = 0; i < nclose; i++)
            {
                // Indices come back stored as doubles, so they are rounded to the nearest integer.
                j = Convert.ToInt32(System.Math.Floor(datclose[i] + 0.5));
                
                int rec = Convert.ToInt32(record[j]);

                #region check whether data in ignored drillhole

                skip = 1;
                string dhname = null;
                if (skip == 1)
                {
                    if (!string.IsNullOrEmpty(ignoreDrillHole) || this._search.ndhmax > 0)
                    {
                        // A null hole name becomes empty, so it can be used as a dictionary key.
                        dhname = dh[rec] == null ? string.Empty : dh[rec];
                    }
                }

                if (skip == 1 && !string.IsNullOrEmpty(ignoreDrillHole) && dhname == ignoreDrillHole)
                    skip = 0;
                #endregion

                #region check wheter reaches max samples from one drillhole

                if (this._search.ndhmax > 0 && skip == 1)
                {
                    writ = 1;
                    outCurrent = 0;
                    dhoutCurrent.TryGetValue(dhname, out outCurrent);
                    // A hole already holding ndhmax selected samples gets writ = 0. writ is not
                    // reset when ndhmax is 0, which is harmless because it starts at 1 and nothing
                    // else clears it.
                    if (outCurrent >= this._search.ndhmax)
                        writ = 0;
                }
                #endregion

                #region check wheter current samples are valid then done the assignment

                if (skip == 1 && writ == 1 && na < this._search.ndmax)
                {
                    // Coordinates become relative to the block's lower corner, the same frame as
                    // the discretisation points (0 to xsiz). A sample at the block centre maps to
                    // (xsiz/2, ysiz/2, zsiz/2).
                    xa[na] = x[j] - xx + 0.5f * this._block.xsiz;
                    ya[na] = y[j] - yy + 0.5f * this._block.ysiz;
                    za[na] = z[j] - zz + 0.5f * this._block.zsiz;
                    vra[na] = vr[j];
                    na = na + 1;
                    if (this._search.ndhmax > 0)
                    {
                        // outCurrent holds the count read by TryGetValue for this hole, which is 0
                        // when the hole is new.
                        dhoutCurrent[dhname] = outCurrent + 1;
                    }

                    // The caller's arrays must hold at least ndmax entries.
                    if (na == this._search.ndmax)
                    {
                        break;
                    }
                }
                #endregion
            }
        }

        /// <summary>
        /// "Global topcutting" process: global/fix topcut grade vs variance contribution; Metal restore; Grade restore.
        /// If requests cutting samples to a global fixed grade regardless of local distribution, then use LocalTopTopcutGrad grade. Otherwise, if request restoring
        /// metal added by topcut after cutting, the NewK is grade looked up from GlobalCutMetalCurve correponding to input LocalTopTopcutGrad.
        /// </summary>
        /// <param name="krig_wt">The kriging weight computed by solving kriging matrix.</param>
        /// <param name="r">RHS part of kriging matrix (lagrance multiplier: covariance between block discretization points and sample points). The value at na is 1</param>
        /// <param name="na">The number of searched points for estimation.</param>
        /// <param name="vra">Sample values</param>
        /// <param name="est">Estimated value</param>
        /// <param name="estv">Estimated variance: <see cref=" Compute_krigestimate"/></param>
        /// <param name="cv">No topcuting cv: Standard deviation divides mean, if 0.0 means no topcuts; Global topcutting cv.</param>
        private void GlobalTopcut(double[] krig_wt, double[] r, int na, double[] vra, out double est, out double estv, out double cv)
        {
            cv = LKNOLocalTopcutKrigingHelper.UNEST_CONST;
            est = 0.0d;
            estv = this._blockVariance;

            int nr_wt = krig_wt.Length;

            if (this._topcut.GlobalCutMetal)
            {
                cv = this._topcut.LocalCVNoTopcut(vra, na);

                for (int i = 0; i < nr_wt; i++)
                {
                    estv -= krig_wt[i] * r[i];

                    if (i < na)
                    {
                        est += krig_wt[i] * vra[i];
                    }
                }
                // Metal restore: samples are left uncut and the whole estimate is scaled by the
                // retained-metal fraction.
                est *= this._topcut.GlobalPercentMetalRetain;
            }
            else
            {
                cv = this._topcut.LocalCVWithGlobalTopcut(vra, na);

                for (int i = 0; i < nr_wt; i++)
                {
                    estv -= krig_wt[i] * r[i];
                    if (i < na)
                    {
                        // Each sample is capped at the global topcut grade before weighting. The
                        // variance is unaffected, because the weights do not depend on the values.
                        est += krig_wt[i] * System.Math.Min(this._topcut.GlobalTopcutGrade, vra[i]);
                    }
                }
            }
        }

        /// <summary>
        /// "Local transitional may not require cutting high grades": Cutting high grade to predefined parameters by converting high valued samples to a preset percentile
        /// or arithmetic mean of distribution (non-topcut), when local coefficient of variation and range of a sample population are higher than its regional/official
        /// reporting CV and resource population's range. Otherwise, do not not need topcutting.
        /// local transition topcut grade vs variance contribution (BasePercentage, MinDistance, TopcutDecayMaximumDistance, TransitionalRate, SampleMax, globalTopcut, SampleMax);
        /// Metal restore;
        /// Grade restore;
        /// </summary>
        /// <param name="krig_wt">The kriging weight computed by solving kriging matrix.</param>
        /// <param name="r">RHS part of kriging matrix (lagrance multiplier: covariance between block discretization points and sample points). The value at na is 1</param>
        /// <param name="na">The number of searched points for estimation.</param>
        /// <param name="xa">The x-axis locations of searched closest points.</param>
        /// <param name="ya">The y-axis locations of searched closest points.</param>
        /// <param name="za">The z-axis locations of searched closest points.</param>
        /// <param name="vra">Sample values</param>
        /// <param name="est">Estimated value</param>
        /// <param name="estv">Estimated variance: <see cref=" Compute_krigestimate"/></param>
        /// <param name="cv">No topcuting cv: Standard deviation divides mean, if 0.0 means no topcuts; topcutting cv</param>
        /// <param name="maxgrade">Max grade of local top cutting</param>
        private void LocalTransitionTopcut(double[] krig_wt, double[] r, int na, double[] xa, double[] ya, double[] za, double[] vra, out double est, out double estv, out double cv, out double? maxgrade)
        {
            cv = LKNOLocalTopcutKrigingHelper.UNEST_CONST;
            est = 0.0d;
            estv = this._blockVariance;

            int nr_wt = krig_wt.Length;

            maxgrade = null;


            double[] stat = this._topcut.CompStdevNoTopcut(vra, na);
            double stdev = stat[0];
            double cvv = stat[1];
            double medianOfGrd = this._topcut.CompMedianNoTopcut(vra, na);

            // Assigns stat[1] / stat[0]. This is a mean only if CompStdevNoTopcut returns the
            // standard deviation in stat[1] and the mean in stat[0]; a zero divisor gives infinity
            // or NaN.
            cv = cvv / stdev;

            // Low variability, or a spread no larger than the median, means no cut is applied and
            // a plain kriged estimate is returned.
            if ((cv <= this._topcut.cv) || (stdev <= medianOfGrd))
            {
                for (int ii = 0; ii < nr_wt; ii++)
                {
                    estv = estv - krig_wt[ii] * r[ii];
                    if (ii < na)
                        est = est + krig_wt[ii] * vra[ii];
                }
                return;
            }

            if ((cv > this._topcut.cv) && (stdev > medianOfGrd))
            {
                if (this._topcut.LocalTransition)
                {
                    double dist = 0.0D;
                    double percent = 0.0D;
                    double[] vra_cut = new double[na];

                    for (int i = 0; i < na; i++)
                    {
                        dist = System.Math.Sqrt(GslibUtils.Sqdist(xa[i] - 0.5 * this._block.xsiz, ya[i] - 0.5 * this._block.ysiz, za[i] - 0.5 * this._block.zsiz, this._search._searchParams.RotationMatrix));

                        if (dist < TopcutDecayMaximumDistance)
                        {
                            // Cap percentage rises from the base percentage at MinDistance to 100
                            // at the maximum distance, shaped by TransitionalRate. With base 50,
                            // min 0, max 100, rate 1 and dist 40, percent = 70.
                            percent = BasePercentageTopcut + (100.0D - BasePercentageTopcut) * System.Math.Pow((dist - MinDistance) / (TopcutDecayMaximumDistance - MinDistance), TransitionalRate);
                        }
                        else
                        {
                            percent = 100.0D;
                        }

                        percent = percent / 100;

                        // Interpolates the cap between SampleMax (percent 0) and the global topcut
                        // (percent 1). With topcut 10, SampleMax 30 and percent 0.7, newK = 16.
                        var newK = globalTopcut + (1 - percent) * (SampleMax - globalTopcut);

                        vra_cut[i] = System.Math.Min(newK, vra[i]);
                    }

                    double localMaxgrade = CompMax(vra_cut, na);

                    // maxgrade is reported only when the local maximum equals the global topcut
                    // within EPSLON; otherwise it stays null.
                    if(System.Math.Abs(localMaxgrade-this.globalTopcut)<this.EPSLON)
                    {
                        maxgrade = localMaxgrade;
                    }

                    cv = this._topcut.LocalCVWithGlobalTopcut(vra_cut, na);

                    for (int i = 0; i < nr_wt; i++)
                    {
                        estv = estv - krig_wt[i] * r[i];
                        if (i < na)
                        {
                            est = est + krig_wt[i] * vra_cut[i];
                        }
                    }
                    return;
                }


                if (this._topcut.LocalCutMetal)
                {
                    for (int i = 0; i < nr_wt; i++)
                    {
                        estv = estv - krig_wt[i] * r[i];
                        if (i < na)
                        {
                            est = est + krig_wt[i] * vra[i];
                        }
                    }
                    // Local metal restore: samples are left uncut and the estimate is scaled by
                    // the local retained fraction.
                    est = est * this._topcut.LocalPercentmetalRetain;
                }
                else
                {
                    // Element 0 is used as the cut grade and element 1 as the resulting
                    // coefficient of variation.
                    double[] cutoff_newchem_percent = this._topcut.GetLocalTopcutBinary(vra, stdev, na);

                    for (int i = 0; i < nr_wt; i++)
                    {
                        estv = estv - krig_wt[i] * r[i];
                        if (i < na)
                        {
                            est = est + krig_wt[i] * System.Math.Min(cutoff_newchem_percent[0], vra[i]);
                        }
                    }
                    cv = cutoff_newchem_percent[1];
                }
            }
        }
        /// <summary>
        /// Maximum of the first na values. na must be at least 1.
        /// </summary>
        private double CompMax(double[] value,int na)
        {
            double max = value[0];

            for (int i = 1; i < na; i++)
            {
                if(value[i]>max)
                {
                    max = value[i];
                }
            }

            return max;
        }
    }
}
