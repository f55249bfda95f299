/*
 * Holds the working state for kriging one block at a time. SetCloseData fills the selected sample
 * arrays, and Krig_Wt builds the covariance system through Left_mat and Right_mat and solves it.
 * Compute_krigestimate turns the weights into an estimate and estimation variance, and KNA derives
 * the slope, kriging efficiency, Lagrange value and negative-weight figures. These calls pass
 * results through public fields rather than return values, so each relies on the one before it for
 * the current block. Covariances come from GslibUtils.PointCovariance on the variogram given at
 * construction, and block averages use the block helper's xdb, ydb, zdb and MAXDIS.
 */
using System;
using Dranoro.Supervisor.Core.Math.Variography.Gslib;

namespace Dranoro.Supervisor.Core.Math.Variography.Kna
{
    public class KnaOneBlockKrigHelper
    {
        public const double UNEST_CONST = -99.0;

        /// <summary>
        /// ktype 1 adds one unbiasedness equation, so neq = na + 1 and the last solved weight is
        /// the Lagrange term; 0 keeps neq = na, and KNA then counts every weight.
        /// </summary>
        public int ktype = 1; //SimpleKriging = 0, OrdinaryKriging = 1
        public int nclose;
        public int infoct;
        /// <summary>
        /// Selected sample coordinates, offset from the block centroid, and their values.
        /// SetCloseData replaces these with arrays of exactly the accepted length, and Krig_Wt
        /// takes na from xa.Length.
        /// </summary>
        public double[] xa;
        public double[] ya;
        public double[] za;
        public double[] vra;
        /// <summary>
        /// Right-hand side copied from rr before Ktsol runs, so Compute_krigestimate uses the
        /// covariances Right_mat built; for a single sample it is just 0.
        /// </summary>
        public double[] r_mat;
        /// <summary>
        /// Solved weights, with the Lagrange term last under ordinary kriging; with a single
        /// sample, Krig_Wt stores the estimation variance in element 0 instead.
        /// </summary>
        public double[] krig_wt;
        public double[] acopy;
        public double[] rr;
        public double UNEST = -99.0;
        public double EPSLON = 0.000001;
        /// <summary>
        /// lagrange, slope, keff, sum_negw and n_negw are KNA outputs, reset to -99 by IniOutPut
        /// for each block.
        /// </summary>
        public double lagrange;
        public double slope;
        public double keff;
        public double sum_negw;
        public int n_negw;
        public int na;
        private BlockHelper _block;
        private OneBlockSearchHelper _search;
        private GslibVariogram _variogram;
        private readonly double _blockVariance;
        /// <summary>
        /// The default of 1.0 is overwritten by the constructor; Calculate passes the sample
        /// variance.
        /// </summary>
        private readonly double _unbias = 1.0;

        private const int SimpleKriging = 0;
        private const int OrdinaryKriging = 1;

        public KnaOneBlockKrigHelper(
            BlockHelper block, 
            OneBlockSearchHelper search,
            GslibVariogram variogram,
            double blockVariance,
            double unbias)
        {
            _block = block;
            _search = search;
            _variogram = variogram;
            _blockVariance = blockVariance;
            _unbias = unbias;
        }

        /// <summary>
        /// Call this at the start of each block: the -99 values left here are what Calculate reads
        /// as unestimated when kriging is skipped or fails.
        /// </summary>
        public void IniOutPut(out double est, out double estv) //set up output
        {
            est = UNEST;
            estv = UNEST;

            lagrange = UNEST;
            slope = UNEST;
            keff = UNEST;
            sum_negw = UNEST;
            n_negw = (int)UNEST_CONST;
        }

        /// <summary>
        /// Reads krig_wt from Krig_Wt and the variance from Compute_krigestimate. With one sample
        /// under ordinary kriging, krig_wt has two entries and nweights is 1, so the block keeps
        /// lagrange 0, slope 1, keff 0 and no negative weights.
        /// </summary>
        public void KNA(double estv) //Kriging neighbourhood analysis
        {
            int nweights;

            nweights = krig_wt.Length;
            if (ktype == 1)
                nweights--;
            lagrange = 0.0;
            slope = 1.0;
            sum_negw = 0.0;
            n_negw = 0;
            keff = 0.0;

            if (nweights > 1)
            {
                for (int i = 0; i < nweights; i++)
                {
                    if (krig_wt[i] < 0.0)
                    {
                        sum_negw = sum_negw + krig_wt[i];
                        n_negw = n_negw + 1;
                    }
                }

                // For example, block variance 1.0 and estv 0.43 give keff 0.57.
                keff = (_blockVariance - estv)/_blockVariance;

                if (ktype == 1)
                {
                    lagrange = krig_wt[nweights]*_unbias;
                    // With those numbers, a Lagrange value of -0.05 gives min(1, 0.62 / 0.67) ≈
                    // 0.925, while +0.05 gives 0.52 / 0.47 ≈ 1.106, which is capped at 1.0.
                    slope = System.Math.Min(1.0, ((_blockVariance - estv - lagrange)/(_blockVariance - estv - 2.0*lagrange)));
                }
            }
        }

        /// <summary>
        /// Builds the system for the samples SetCloseData left in xa, ya and za, then solves it. It
        /// also sets na, rr, acopy, krig_wt and r_mat, which Compute_krigestimate and KNA read
        /// afterwards; ising stays 0 on the single-sample path.
        /// </summary>
        public void Krig_Wt(out int ising)
        {
            ising = 0;
            na = xa.Length;
            var neq = na;
            if (ktype == 1)
                neq = na + 1;

            rr = new double[neq];
            krig_wt = new double[neq];
            r_mat = new double[neq];

            // A single sample needs no system, since its value is taken as the estimate;
            // krig_wt[0] carries the variance from KT3D1samp, which Compute_krigestimate returns
            // as estv.
            if (na == 1)
            {
                KT3D1samp(out var zzz);
                krig_wt[0] = zzz;
                r_mat[0] = 0.0;
                return;
            }
            // The out arguments here are the acopy and rr fields themselves, so both fields are
            // filled.
            Left_mat(out acopy);
            Right_mat(out rr);
            for (int ir = 0; ir < neq; ir++)
                r_mat[ir] = rr[ir];
            // Ktsol receives neq, the row-major matrix and rr, and returns the weights and ising,
            // which Calculate tests for a negative value.
            KnaGslibHelper.Ktsol(neq, acopy, rr, out krig_wt, out ising);
        }

        /// <summary>
        /// Fills a neq by neq row-major matrix with point covariances between the selected samples.
        /// For example, na 2 under ordinary kriging gives neq 3: entries 2 and 5 (last column) and
        /// 6 and 7 (last row) hold _unbias, and entry 8 stays 0.
        /// </summary>
        public void Left_mat(out double[] acopy)
        {
            na = xa.Length;
            var neq = na;
            if (ktype == 1)
                neq = na + 1;
            int nn = neq * neq;
            acopy = new double[nn];

            for (int i = 0; i < nn; i++) acopy[i] = 0.0;
            double[] point1 = new double[3];
            double[] point2 = new double[3];

            for (int i = 0; i < na; i++)
            {
                point1[0] = xa[i];
                point1[1] = ya[i];
                point1[2] = za[i];
                // Starting j at i computes each pair once and writes both mirror entries, which
                // keeps the matrix symmetric; the diagonal pairs a sample with itself.
                for (int j = i; j < na; j++)
                {
                    point2[0] = xa[j];
                    point2[1] = ya[j];
                    point2[2] = za[j];
                    GslibUtils.PointCovariance(_variogram, point1, point2, out var cmax, out var cpt);
                    acopy[neq * i + j] = cpt;
                    acopy[neq * j + i] = cpt;
                }
            }

            if (neq > na)
            {
                for (int i = 0; i < na; i++)
                {
                    acopy[neq * i + na] = _unbias;
                    acopy[neq * na + i] = _unbias;
                }
            }
        }

        /// <summary>
        /// Each entry is the covariance between a sample and the block. When MAXDIS is 1 or less it
        /// is one point covariance to the first discretisation point; otherwise it is the mean over
        /// MAXDIS points. Under ordinary kriging the last entry is _unbias.
        /// </summary>
        public void Right_mat(out double[] rr)
        {
            na = xa.Length;
            var neq = na;
            if (ktype == 1)
                neq = na + 1;
            rr = new double[neq];
            double[] point1 = new double[3];
            double[] point2 = new double[3];
            for (int i = 0; i < na; i++)
            {
                point1[0] = xa[i];
                point1[1] = ya[i];
                point1[2] = za[i];
                double cb1;
                if (_block.MAXDIS <= 1)
                {
                    point2[0] = _block.xdb[0];
                    point2[1] = _block.ydb[0];
                    point2[2] = _block.zdb[0];
                    GslibUtils.PointCovariance(_variogram, point1, point2, out _, out cb1);
                }
                else
                {
                    cb1 = 0;
                    for (int id = 0; id < _block.MAXDIS; id++)
                    {
                        point2[0] = _block.xdb[id];
                        point2[1] = _block.ydb[id];
                        point2[2] = _block.zdb[id];
                        GslibUtils.PointCovariance(_variogram, point1, point2, out _, out var cmax);
                        cb1 = cb1 + cmax;
                        var dist1 = (xa[i] - _block.xdb[id]) * (xa[i] - _block.xdb[id]) +
                                    (ya[i] - _block.ydb[id]) * (ya[i] - _block.ydb[id]) +
                                    (za[i] - _block.zdb[id]) * (za[i] - _block.zdb[id]);

                        // When the sample lies within squared distance EPSLON of a discretisation
                        // point, the nugget is removed from that point's covariance before
                        // averaging.
                        if (dist1 < EPSLON)
                            cb1 = cb1 - _variogram.Nugget;
                    }
                    // Dividing by MAXDIS makes the sum a mean; for example, covariances 0.6, 0.5,
                    // 0.4 and 0.3 over four points give 0.45.
                    cb1 = cb1/Convert.ToDouble(_block.MAXDIS);
                }
                rr[i] = cb1;
            }

            if (neq > na)
            {
                rr[na] = _unbias;
            }
        }

        /// <summary>
        /// est sums weight times value over the samples only. estv starts at the block variance and
        /// subtracts weight times right-hand side over all neq entries, Lagrange term included. For
        /// weights 0.6, 0.4, -0.05, right side 0.7, 0.5, 1.0 and block variance 1.0, estv = 1.0 -
        /// 0.42 - 0.2 + 0.05 = 0.43.
        /// </summary>
        public void Compute_krigestimate(double[] krig_wt, double[] r, out double est, out double estv)
        {
            var neq = krig_wt.Length;
            na = vra.Length;
            // For one sample, the estimate is that sample's value and the variance is what Krig_Wt
            // stored in krig_wt[0].
            if (na == 1)
            {
                est = vra[0];
                estv = krig_wt[0];
                return;
            }

            estv = _blockVariance;
            est = 0.0;

            for (int i = 0; i < neq; i++)
            {
                estv = estv - krig_wt[i]*r[i];
                if (i < na)
                    est = est + krig_wt[i]*vra[i];
            }
        }

        /// <summary>
        /// Estimation variance for one sample: block variance minus twice the sample-to-block
        /// covariance plus _unbias, with the covariance built as in Right_mat. For block variance
        /// 0.8, covariance 0.5 and _unbias 1.0, estv = 0.8 - 1.0 + 1.0 = 0.8.
        /// </summary>
        public void KT3D1samp(out double estv)
        {
            //point being estimated
            double cb1, cmax, dist1;
            int id;

            var point1 = new [] { xa[0], ya[0], za[0] };
            var point2 = new [] { _block.xdb[0], _block.ydb[0], _block.zdb[0] };

            if (_block.MAXDIS <= 1)
            {
                GslibUtils.PointCovariance(_variogram, point1, point2, out _, out cb1);
            }
            else
            {
                cb1 = 0.0;
                for (id = 0; id < _block.MAXDIS; id++)
                {
                    point2[0] = _block.xdb[id];
                    point2[1] = _block.ydb[id];
                    point2[2] = _block.zdb[id];
                    GslibUtils.PointCovariance(_variogram, point1, point2, out _, out cmax);
                    cb1 = cb1 + cmax;
                    dist1 = (xa[0] - _block.xdb[id]) * (xa[0] - _block.xdb[id]) +
                            (ya[0] - _block.ydb[id]) * (ya[0] - _block.ydb[id]) +
                            (za[0] - _block.zdb[id]) * (za[0] - _block.zdb[id]);
                    if (dist1 < EPSLON)
                        cb1 = cb1 - _variogram.Nugget;
                }
                cb1 = cb1 / Convert.ToDouble(_block.MAXDIS);
            }

            estv = _blockVariance - 2.0 * cb1 + _unbias;
        }

        /// <summary>
        /// Selects samples for the block whose centroid is block[0..2]. Srchsupr supplies nclose
        /// candidate indices in _search.datclose, and candidates are taken in that order until
        /// ndmax are accepted. A sample is dropped when it sits at the centroid, belongs to
        /// ignoreDrillHole, or its drill hole has already supplied ndhmax samples.
        /// </summary>
        public void SetCloseData(double[] x, double[] y, double[] z, double[] vr, double[] block, double[] record, string[] dh, string ignoreDrillHole = null)
        {
            var ncnt = 0;
            var nd = 1;
            var ndhOk = 1;
            #region<Drillhole specific section>
            //It may be required to temporarily exclude all samples with one drillhole ID
            // The excluded drillhole ID is set using the "ignoreDrillHole" parameter
            #endregion

            var xa = new double[x.Length];
            var ya = new double[y.Length];
            var za = new double[z.Length];
            var vra = new double[vr.Length];

            //Count how many samples per drillhole
            var ndhcount = new System.Collections.Generic.Dictionary<string, int>();//collection to count the number of samples per drillhole ID
            var ndhval = 0;

            //block[0] is assumed to be block centroid x
            var xdb = block[0];
            //block[1] is assumed to be block centroid y
            var ydb = block[1];
            //block[2] is assumed to be block centroid z            
            var zdb = block[2];

            var EPSLON = 0.000001;

            _search.Srchsupr(x, y, z, block, out nclose, out infoct);


            for (int i = 0; i < nclose; i++)
            {
                // datclose holds indices as doubles; adding 0.5 before Floor rounds to the nearest
                // index, so 6.9999 becomes 7.
                int j = (int)System.Math.Floor(_search.datclose[i] + 0.5);
                int ir = (int)record[j];//this is the original ordinal
                nd = 1;

                // Set ndhOK to exclude based on criteria and rules
                if (System.Math.Abs(x[j] - xdb) + System.Math.Abs(y[j] - ydb) + System.Math.Abs(z[j] - zdb) < EPSLON)
                    nd = 0;//this excludes a sample that is exactly at block centroid

                #region<Drillhole specific section>
                //Drillhole specific section
                string idh = null;
                if (nd == 1)
                {
                    // The drill-hole ID is looked up only when a filter needs it; a null ID
                    // becomes the empty string so it can key the count dictionary.
                    if ((!string.IsNullOrEmpty(ignoreDrillHole)) || (_search.ndhmax > 0))
                    {
                        idh = (dh[ir] == null) ? string.Empty : dh[ir];
                    }
                }

                //Exclude according to ignore setting
                if (nd == 1 && (!string.IsNullOrEmpty(ignoreDrillHole)))
                {
                    if (idh == ignoreDrillHole)
                        nd = 0;//exclude this drillhole
                }

                //Exclude if total number of samples already used for this drillhole ID exceeds a set limit
                ndhOk = 1;
                // Only accepted samples are counted per ID, so with ndhmax 2 the third candidate
                // from one drill hole is skipped, while later candidates from other holes can
                // still enter.
                if ((_search.ndhmax > 0) && (nd == 1))
                {
                    ndhval = 0;
                    ndhcount.TryGetValue(idh, out ndhval);
                    if (ndhval >= _search.ndhmax)
                        ndhOk = 0;
                }
                #endregion</Drillhole specific section>

                if (nd == 1)
                {
                    // Once ndmax is reached no more samples are accepted, but the loop still walks
                    // the remaining candidates without adding any.
                    if ((ndhOk == 1) && (ncnt < _search.ndmax))
                    {
                        // Coordinates are stored relative to the centroid plus half the block
                        // size. Right_mat and KT3D1samp compare them directly with _block.xdb, ydb
                        // and zdb, so the discretisation points are used in this same frame.
                        xa[ncnt] = x[j] - xdb + 0.5 * _block.xsiz;
                        ya[ncnt] = y[j] - ydb + 0.5 * _block.ysiz;
                        za[ncnt] = z[j] - zdb + 0.5 * _block.zsiz;

                        vra[ncnt] = vr[j];
                        ncnt = ncnt + 1;
                        #region<Drillhole specific section>
                        if (_search.ndhmax > 0)
                            ndhcount[idh] = ndhval + 1;//increment the total samples for this drillhole ID
                        #endregion</Drillhole specific section>
                    }
                }

                
            }

            // Trimming to ncnt makes vra.Length the accepted count that Calculate tests against
            // ndmin, and makes xa.Length the na that Krig_Wt uses.
            this.xa = new double[ncnt];
            this.ya = new double[ncnt];
            this.za = new double[ncnt];
            this.vra = new double[ncnt];

            for (int i = 0; i < ncnt; i++)
            {
                this.xa[i] = xa[i];
                this.ya[i] = ya[i];
                this.za[i] = za[i];
                this.vra[i] = vra[i];
            }
        }
    }

}
