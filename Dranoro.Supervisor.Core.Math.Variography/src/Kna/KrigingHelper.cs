/*
 * Performs the same per-block kriging steps as KnaOneBlockKrigHelper, but passes samples, counts,
 * weights and statistics through parameters and out values instead of public fields. SetCloseData
 * writes accepted samples into caller-owned arrays and reports their count na without trimming, so
 * later calls take na explicitly and read only the first na entries. Krig_Wt builds and solves the
 * covariance system, Compute_krigestimate forms the estimate and its variance, and KNA returns the
 * neighbourhood statistics. Apart from ktype, the only state kept between calls is the block,
 * search, variogram, block variance and unbias set at construction.
 */
using System;
using System.Collections.Generic;
using Dranoro.Supervisor.Core.Math.Variography.Gslib;

namespace Dranoro.Supervisor.Core.Math.Variography.Kna
{
    public class KrigingHelper
    {
        public const double UNEST_CONST = -99.0;

        public int ktype = 1; //SimpleKriging = 0, OrdinaryKriging = 1

        private BlockHelper _block;
        private SearchHelper _search;
        private GslibVariogram _variogram;

        public double UNEST = -99.0;
        public double EPSLON = 0.000001;

        private readonly double _unbias = 1.0;

        private readonly double _blockVariance;

        private const int SimpleKriging = 0;
        private const int OrdinaryKriging = 1;

        public KrigingHelper(BlockHelper block, SearchHelper search, GslibVariogram variogram,
            double blockVariance, double unbias)
        {
            _block = block;
            _search = search;
            _variogram = variogram;
            _blockVariance = blockVariance;
            _unbias = unbias;
        }

        /// <summary>
        /// Computes the same statistics as the one-block helper but returns them through out
        /// values; the weights come from Krig_Wt and estv from Compute_krigestimate. Fewer than two
        /// sample weights leave lagrange 0, slope 1, keff 0 and no negative weights.
        /// </summary>
        public void KNA(double[] krig_wt, double estv, out double lagrange, out double slope, out double sum_negw, out int n_negw, out double keff)
        {
            int nweights = krig_wt.Length;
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
                        n_negw = n_negw+1;
                    }
                }

                keff = (_blockVariance - estv) / _blockVariance;
                if (ktype == 1)
                {
                    lagrange = krig_wt[nweights] * _unbias;
                    // With block variance 2.0, estv 1.2 and a Lagrange value of -0.1, keff is 0.4
                    // and slope = min(1, 0.9 / 1.0) = 0.9.
                    slope = System.Math.Min(1.0, ((_blockVariance - estv - lagrange) / (_blockVariance - estv - 2.0 * lagrange)));
                }
            }
        }

        /// <summary>
        /// na comes from the caller because the arrays from SetCloseData may be longer than the
        /// accepted count; only the first na entries are read. krig_wt is replaced by Ktsol's
        /// weights unless na is 1.
        /// </summary>
        public void Krig_Wt(int na, double[] xa, double[] ya, double[] za, out int ising, out double[] krig_wt, out double[] r_mat)
        {
            ising = 0;

            var neq = na;
            if (ktype == 1)
                neq = na + 1;

            var rr = new double[neq];
            krig_wt = new double[neq];
            r_mat = new double[neq];

            // For one sample, krig_wt[0] holds the estimation variance from KT3D1samp and ising
            // stays 0.
            if (na == 1)
            {
                double zzz;
                KT3D1samp(xa, ya, za, out zzz);
                krig_wt[0] = zzz ;
                r_mat[0] = 0.0;
                return;
            }
            double[] acopy;
            Left_mat(na, xa, ya, za, out acopy);

            Right_mat(na, xa, ya, za, out rr);
            // r_mat keeps its own copy of the right-hand side, separate from the rr array handed
            // to Ktsol.
            for (int ir = 0; ir < neq; ir++)
                r_mat[ir] = rr[ir];
            KnaGslibHelper.Ktsol(neq, acopy, rr, out krig_wt, out ising);
        }


        /// <summary>
        /// Builds a row-major neq by neq covariance matrix, symmetric because each pair is computed
        /// once and mirrored. Under ordinary kriging the last row and column hold _unbias and the
        /// corner stays 0.
        /// </summary>
        public void Left_mat(int na, double[] xa, double[] ya, double[] za, out double[] acopy)
        {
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
        /// Sample-to-block covariances: a single point covariance to the first discretisation point
        /// when MAXDIS is 1 or less, else the mean over MAXDIS points. Under ordinary kriging the
        /// last entry is _unbias.
        /// </summary>
        public void Right_mat(int na, double[] xa, double[] ya, double[] za, out double[] rr)
        {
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
                    GslibUtils.PointCovariance(_variogram, point1, point2, out var cmax, out cb1);
                }
                else
                {
                    cb1 = 0;
                    for (int id = 0; id < _block.MAXDIS; id++)
                    {
                        point2[0] = _block.xdb[id]; 
                        point2[1] = _block.ydb[id];
                        point2[2] = _block.zdb[id];
                        GslibUtils.PointCovariance(_variogram, point1, point2, out var cmax, out var cb);
                        cb1 = cb1 + cb;
                        var dist1 = (xa[i] - _block.xdb[id]) * (xa[i] - _block.xdb[id]) +
                                    (ya[i] - _block.ydb[id]) * (ya[i] - _block.ydb[id]) +
                                    (za[i] - _block.zdb[id]) * (za[i] - _block.zdb[id]);

                        // A sample within squared distance EPSLON of a discretisation point loses
                        // the nugget from that point's term before averaging.
                        if (dist1 < EPSLON)
                            cb1 = cb1 - _variogram.Nugget;
                    }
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
        /// The estimate is the weighted sum over the first na values. The variance is the block
        /// variance minus the dot product of all neq weights with r, Lagrange term included. With
        /// na 1, the variance stored by Krig_Wt is returned as it is.
        /// </summary>
        public void Compute_krigestimate(double[] krig_wt, double[] r, int na, double[] vra, out double est, out double estv)
        {
            var neq = krig_wt.Length;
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
                estv = estv - krig_wt[i] * r[i];
                if (i < na)
                    est = est + krig_wt[i] * vra[i];
            }
        }

        /// <summary>
        /// Single-sample variance: block variance minus twice the mean sample-to-block covariance
        /// plus _unbias. For block variance 1.2, covariance 0.4 and _unbias 1.0, estv = 1.2 - 0.8 +
        /// 1.0 = 1.4.
        /// </summary>
        public void KT3D1samp(double[] xa, double[] ya, double[] za, out double estv)
        {
            var point1 = new double[3];
            var point2 = new double[3];
                               

            //point being estimated
            double cb1;
            point1[0] = xa[0];
            point1[1] = ya[0];
            point1[2] = za[0];

            if (_block.MAXDIS <= 1)
            {
                GslibUtils.PointCovariance(_variogram, point1, new[] { _block.xdb[0], _block.ydb[0], _block.zdb[0] }, out _, out cb1);
            }
            else
            {
                cb1 = 0.0;
                for (int id = 0; id < _block.MAXDIS; id++)
                {
                    point2[0] = _block.xdb[id];
                    point2[1] = _block.ydb[id];
                    point2[2] = _block.zdb[id];
                    GslibUtils.PointCovariance(_variogram, point1, point2, out var cmax, out var cb);
                    cb1 = cb1 + cb;
                    var dist1 = (xa[0] - _block.xdb[id]) * (xa[0] - _block.xdb[id]) +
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
        /// Writes accepted samples into the caller's xa, ya, za and vra from index 0 and returns
        /// their count in na. The arrays are not resized, so they need room for as many samples as
        /// can be accepted, at most ndmax, and old values beyond na stay in place. datclose and tmp
        /// go to Srchsupr, which supplies the candidate indices read below.
        /// </summary>
        public void SetCloseData(double[] x, double[] y, double[] z, double[] vr, double[] block, double[] record, string[] dh, List<int> datclose, List<double> tmp, out int na, double[] xa, double[] ya, double[] za, double[] vra, string ignoreDrillHole = null)
        {
            na = 0;
            int nd = 1;
            int ndhOk = 1;
            #region<Drillhole specific section>
            //It may be required to temporarily exclude all samples with one drillhole ID
            // The excluded drillhole ID is set using the "ignoreDrillHole" parameter
            #endregion

            var ndhcount = new Dictionary<string, int>();//collection to count the number of samples per drillhole ID
            var ndhval = 0;

            //block[0] is assumed to be block centroid x
            double xdb = block[0];
            //block[1] is assumed to be block centroid y
            double ydb = block[1];
            //block[2] is assumed to be block centroid z            
            double zdb = block[2];

            var EPSLON = 0.000001;

            int nclose;
            int infoct;
            _search.Srchsupr(x, y, z, block, datclose, tmp, out nclose, out infoct);


            for (int i = 0; i < nclose; i++)
            {
                // Rounding the stored double to the nearest integer gives the index into x, y, z
                // and vr; record then maps that index to the ordinal used for dh.
                var j = (int)System.Math.Floor(datclose[i] + 0.5);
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
                    // IDs are fetched only when a drill-hole filter is active; a null ID is
                    // treated as the empty string.
                    if ((!string.IsNullOrEmpty(ignoreDrillHole) ) || ( _search.ndhmax > 0))
                    {
                        idh = (dh[ir] == null) ? string.Empty : dh[ir];
                    }
                }

                //Exclude according to ignore setting
                if (nd == 1 && (!string.IsNullOrEmpty(ignoreDrillHole) ))
                {
                    if (idh == ignoreDrillHole)
                      nd = 0;//exclude this drillhole
                }

                //Exclude if total number of samples already used for this drillhole ID exceeds a set limit
                ndhOk = 1;
                // The per-ID count covers only samples already accepted for this block, and the
                // dictionary is new on each call.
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
                    // Candidates past ndmax are still walked but never stored.
                    if ((ndhOk == 1) && (na < _search.ndmax))
                    {
                        // Offsets from the centroid plus half the block size form the frame in
                        // which Right_mat and KT3D1samp measure distance to the discretisation
                        // points.
                        xa[na] = x[j] - xdb + 0.5 * _block.xsiz;
                        ya[na] = y[j] - ydb + 0.5 * _block.ysiz;
                        za[na] = z[j] - zdb + 0.5 * _block.zsiz;

                        vra[na] = vr[j];
                        na = na + 1;
                        #region<Drillhole specific section>
                        if (_search.ndhmax > 0)
                            ndhcount[idh] = ndhval + 1;//increment the total samples for this drillhole ID
                        #endregion</Drillhole specific section>
                    }
                }
            }
        }
    }

}
