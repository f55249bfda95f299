/*
 * Builds and solves the kriging system for one node of a sequential Gaussian simulation.
 * SetCloseData first gathers nearby already-simulated grid nodes through the search helper and,
 * when the search strategy is zero, nearby original samples. Its outputs feed KrigeKSOLSIM, which
 * computes covariances between every pair of conditioning points and between each point and the
 * target. It then solves for weights with KsolSim and returns the estimate and kriging standard
 * deviation. Covariances between two simulated nodes come from the search helper's precomputed
 * table when their offset fits inside it, and from the variogram otherwise.
 */
using System;
using Dranoro.Supervisor.Core.Math.Variography.Gslib;

namespace Dranoro.Supervisor.Core.Math.Variography.Sgs
{
    public class MultivariateSgsKrigingHelper
    {
        /// <summary>
        /// Sentinel that IniOutPut writes to both outputs when no estimate is made.
        /// </summary>
        public double UNEST = -99.0;
        public double EPSLON = 0.000001;
        /// <summary>
        /// 0 selects simple kriging and 1 ordinary kriging; copied from the model at construction
        /// and read by KrigeKSOLSIM.
        /// </summary>
        public int ktype;
        public const double UNEST_CONST = -99.0;
        public double[] xa;
        public double[] ya;
        public double[] za;
        public double[] vra;
        public double[] rmat;
        public double[] krigwt;
        public double[] acopy;

        public double[] rr;
        public int na;
        private static int MAXKR1;
        private static int MAXKR2;
        private const int SimpleKriging = 0;
        /// <summary>
        /// Value placed in the extra row of the ordinary-kriging matrix and right-hand side, which
        /// makes the weights sum to one.
        /// </summary>
        private readonly double _unbias = 1.0;
        private MultivariateSgsModelHelper _model;
        private MultivariateSgsSearchHelper _search;
        private GslibVariogram _variogram;
       
        public MultivariateSgsKrigingHelper(
            MultivariateSgsModelHelper model, 
            MultivariateSgsSearchHelper search, 
            GslibVariogram variogram)
        {
            _model = model;
            _search = search;
            _variogram = variogram;
            ktype = _model.ktype;
            // MAXKR1 and MAXKR2 are static, so each construction overwrites them for every
            // instance: one more than ndmax plus maxnod, and its square.
            MAXKR1 = search.ndmax + search.maxnod + 1;
            MAXKR2 = MAXKR1 * MAXKR1;
        }

        public void IniOutPut(out double est, out double estv)
        {
            est = UNEST;
            estv = UNEST;
        }

        /// <summary>
        /// Returns {estimate, standard deviation}. Conditioning points 0..nclose-1 are samples
        /// listed in datclose, and points from nclose on are the simulated nodes listed in icnode.
        /// The arguments must therefore come from SetCloseData for the same ixyz and centre. With
        /// no conditioning point, or when the solver reports a near-zero pivot, it returns {0, 1},
        /// the values the sums start from.
        /// </summary>
        public double[] KrigeKSOLSIM(
            //Data: Specified by user
            int[] ixyz,
            double[] x,
            double[] y,
            double[] z,
            double[] vr,
            double[] centre,
            double[] datclose,
            int nclose,
            int[] icnode,
            double[] cnodex,
            double[] cnodey,
            double[] cnodez,
            double[] cnodev)
        {
            double est = 0.0;
            double estv = 1.0;
            var count = 0;
            var estvArr = new [] { est, estv };

            int inoct = 0;
            if (icnode != null)
                inoct = icnode.Length;

            //Load the parameters
            //MAXKD = existing local sample data plus new simulated nodes
            var MAXKD = nclose + inoct;

            if (MAXKD < 1) return estvArr;
            var neq = MAXKD;
            // Ordinary kriging adds one equation for the Lagrange multiplier.
            if (ktype == 1)
                neq = neq + 1;

            double[] vra = new double[MAXKD];
            double[] rhs = new double[neq];
            double[] right = new double[neq];
            double[] weight = new double[neq];
            // rr receives the lower triangle of the symmetric matrix packed row by row, (0,0),
            // (1,0), (1,1), (2,0), and so on, which is the layout KsolSim expects; only
            // neq*(neq+1)/2 of its entries are used.
            double[] rr = new double[neq * neq];
            double[] point1 = new double[3];
            double[] point2 = new double[3];

            double close = 0.0;
            int index;
            int[] ixyz1 = new int[3];
            int[] ixyz2 = new int[3];
            int i1 = 0;

            // Each pass fetches point i and stores its value. It then fills row i of the triangle
            // against points 0..i, then adds point i's covariance with the target.
            for (var i = 0; i < MAXKD; i++)
            {
                // ConditioningData also refreshes ixyz1 with point i's grid indices when i is a
                // simulated node; GetCov reads those indices only in that case.
                point1 = ConditioningData(
                    i,
                    ixyz,
                    x,
                    y,
                    z,
                    vr,
                    datclose,
                    nclose,   
                    ref ixyz1,
                    out index,
                    icnode,
                    cnodex,
                    cnodey,
                    cnodez,
                    cnodev);
                if (i < nclose)
                    vra[i] = vr[index];
                else
                    vra[i] = cnodev[index];

                // j stops at i, so each off-diagonal covariance is computed once. i1 counts
                // entries written and ends at MAXKD*(MAXKD+1)/2, for example 6 entries when MAXKD
                // is 3.
                for (var j = 0; j <= i; j++)
                {
                    point2 = ConditioningData(
                     j,
                     ixyz,
                     x,
                     y,
                     z,
                     vr,
                     datclose,
                     nclose,       
                     ref ixyz2,
                     out index,
                     icnode,
                     cnodex,
                     cnodey,
                     cnodez,
                     cnodev);
                    close = GetCov(i, j, ixyz1, ixyz2, point1, point2, nclose);
                    i1 = i1 + 1;
                    rr[i1 - 1] = close;
                }
                // With this argument order the table offset is target minus conditioning node; for
                // a sample the variogram is evaluated between the sample and centre.
                close = GetCov(i, ixyz, ixyz1, point1, centre, nclose);
                right[i] = close;
                // right goes to the solver, which overwrites it during elimination, so rhs keeps
                // the original covariances for the variance below.
                rhs[i] = close;
            }
            // Ordinary kriging appends the Lagrange row, a 1 against every point. Its diagonal
            // entry stays zero from array initialisation, and its right-hand side becomes 1.
            if (ktype == 1)
            {
                for (var i = 0; i < MAXKD; i++)
                    rr[i1++] = _unbias;
                right[MAXKD] = rhs[MAXKD] = _unbias;
            }

            // A single equation arises only in simple kriging with one point and is solved
            // directly, because KsolSim returns without solving when neq is 1.
            if (neq == 1)
                weight[0] = right[0] / rr[0];
            else
                KsolSim(1, neq, 1, rr, right, out weight, out count);

            //error check:
            if (count > 0)
                return estvArr;

            // Reached only when the solver found no near-zero pivot. The estimate is the weighted
            // sum of values with no mean term added. The variance starts at 1 and subtracts each
            // weight times its target covariance.
            est = 0.0;
            estv = 1.0;
            for (var i = 0; i < MAXKD; i++)
            {
                est = est + weight[i] * vra[i];
                estv = estv - weight[i] * rhs[i];
            }
            // Ordinary kriging also subtracts the Lagrange multiplier, which is the solution entry
            // after the weights.
            if (ktype == 1)
                estv -= weight[MAXKD];
            // Negative variances from rounding are clipped to zero before the square root, so the
            // second element is a standard deviation and never NaN.
            estv = System.Math.Sqrt(System.Math.Max(estv, 0.0));

            return new[] {est,estv};
        }
        
        /// <summary>
        /// Fills the conditioning lists for the node at grid indices ixyz and location centre.
        /// Srchnd always runs and returns the nearby simulated nodes of sim; its ncnode count is
        /// discarded, and KrigeKSOLSIM uses icnode's length instead. Samples are searched only when
        /// sstrat is 0. Otherwise nclose stays 0 and datclose null, so only simulated nodes
        /// condition the node.
        /// </summary>
        public void SetCloseData(
          //Data//#Specified by User
          int[] ixyz,
          double[] centre,
          double[] sim,
          double[] x,
          double[] y,
          double[] z,
          double[] vr,

          out double[] datclose,
          out int nclose,
          out int infoct,
          out int[] icnode,
          out double[] cnodex,
          out double[] cnodey,
          out double[] cnodez,
          out double[] cnodev
          )
        {

            int ncnode;
            _search.Srchnd(
                ixyz, 
                sim,
                out icnode,
                out cnodex, 
                out cnodey, 
                out cnodez, 
                out cnodev,
                out  ncnode);

            nclose = 0;
            infoct = 0;
            datclose = null;

            #region Search for samples
            //   Now, find the maximum number of drillholes that can be used for kriging
            //   according to the specified number of samples and search octant requirements
            //   ndmax=maximum number of samples to use
            //   if sstrat = 0 then we are using the search strategy  
            if (_search.sstrat == 0)
            {
                _search.Srchsupr(x, y, z, centre, out datclose, out nclose, out infoct);

                // The cap keeps the first ndmax entries of datclose, since later code reads only
                // positions below nclose.
                if (nclose > _search.ndmax)
                    nclose = _search.ndmax;
            }
            #endregion
        }

        /// <summary>
        /// Returns the coordinates of conditioning point j and sets index to its position in the
        /// source arrays. For j below nclose that is a sample position taken from datclose;
        /// otherwise it is j - nclose into the simulated-node arrays.
        /// </summary>
        private double[] ConditioningData(
            int j,
            int[] ixyz,
            double[] x,
            double[] y,
            double[] z,
            double[] vr,
            double[] datclose,
            int nclose,
            ref int[] ixyz1,
            out int index,//Assigned or changed inside the function
            int[] icnode,
            double[] cnodex,
            double[] cnodey,
            double[] cnodez,
            double[] cnodev
            )
        {
            double[] point=new double[3];
            index = 0;

            if (j < nclose)
            {
                // datclose stores sample positions as doubles; adding 0.5 before Floor rounds to
                // the nearest integer, so 6.9999 becomes 7.
                index = Convert.ToInt32(System.Math.Floor(datclose[j] + 0.5));
                point[0] = x[index];
                point[1] = y[index];
                point[2] = z[index];
            }
            else
            {
                index = j - nclose;
                int inodex = icnode[index];

                // A simulated node's grid indices are the target indices plus its template offset,
                // shifted back by the template centre. For example, target ix 10, ixnode 7 and
                // nctx 5 give 12.
                var ix =  ixyz[0] + Convert.ToInt32(_search.ixnode[inodex]) - _search.nctx;
                var iy =  ixyz[1] + Convert.ToInt32(_search.iynode[inodex]) - _search.ncty;
                var iz =  ixyz[2] + Convert.ToInt32(_search.iznode[inodex]) - _search.nctz;
                
                // A new array is assigned through ref, replacing the caller's ixyz1 or ixyz2.
                ixyz1 = new [] { ix, iy, iz };

                point[0] = cnodex[index];
                point[1] = cnodey[index];
                point[2] = cnodez[index];
                
            }

            return point;
        }

        /// <summary>
        /// Covariance between conditioning points j and i. If either is a sample, the variogram is
        /// evaluated at their coordinates. For two simulated nodes, the index difference recentred
        /// on nctx/ncty/nctz indexes CovTab, with the variogram as fallback outside the table. For
        /// example, a difference of (2,0,-1) with centre (5,5,5) reads CovTab[7,5,4].
        /// </summary>
        private double GetCov(
            int j,
            int i,
            int[] ixyz1,
            int[] ixyz2,
            double[] point1,
            double[] point2,
            int nclose)
        {
            
            double cov;
            double c00;
            if (j < nclose || i < nclose)
            {
                GslibUtils.PointCovariance(
                    _variogram,
                    point1,
                    point2,
                    out c00,
                    out cov);
            }
            else
            {
                int ix = _search.nctx + (ixyz1[0] - ixyz2[0]);
                int iy = _search.ncty + (ixyz1[1] - ixyz2[1]);
                int iz = _search.nctz + (ixyz1[2] - ixyz2[2]);

                if (ix >= 0 && ix < _search.MAXCTX &&
                    iy >= 0 && iy < _search.MAXCTY &&
                    iz >= 0 && iz < _search.MAXCTZ)
                {
                    cov = _search.CovTab[ix, iy, iz];
                }
                else
                {
                    GslibUtils.PointCovariance(
                        _variogram,
                        point1,
                        point2,
                        out c00,
                        out cov);
                }
            }
            return cov;
        }
        
        /// <summary>
        /// Covariance between conditioning point j and the target, with the same table lookup and
        /// fallback. ixyz1 holds the target's indices and ixyz2 the point's, so the offset is
        /// target minus point. Only j decides the branch.
        /// </summary>
        private double GetCov(
            int j,
            int[] ixyz1,
            int[] ixyz2,
            double[] point1,
            double[] point2,
            int nclose)
        {
            double cov;
            double c00;
            if (j < nclose)
            {
                GslibUtils.PointCovariance(
                    _variogram,
                    point1,
                    point2,
                    out c00,
                    out cov);
            }
            else
            {
                int ix = _search.nctx + (ixyz1[0] - ixyz2[0]);
                int iy = _search.ncty + (ixyz1[1] - ixyz2[1]);
                int iz = _search.nctz + (ixyz1[2] - ixyz2[2]);

                if (ix >= 0 && ix < _search.MAXCTX && 
                    iy >= 0 && iy < _search.MAXCTY &&
                    iz >= 0 && iz < _search.MAXCTZ)
                {
                    cov = _search.CovTab[ix, iy, iz];
                }
                else
                {
                    GslibUtils.PointCovariance(
                        _variogram,
                        point1,
                        point2,
                        out c00,
                        out cov);
                }
            }
            return  cov;
        }
                
        /// <summary>
        /// Solves a symmetric system by Gaussian elimination without pivoting, using 1-based
        /// positions throughout. a is a packed lower triangle whose diagonal sits at i(i+1)/2, and
        /// r is the right-hand side; both are overwritten. ising is 0 on success, -1 when neq is 1
        /// or less, or else the row whose pivot magnitude is below 1e-7, leaving s all zero. nright
        /// and nsb allow several right-hand sides, and the caller passes 1.
        /// </summary>
        private void KsolSim(
            int nright,
            int neq,
            int nsb,
            double[] a,
            double[] r,
            out double[] s, 
            out int ising)
        {
            double EPS = 0.0000001;
            s = new double[neq];
            if (neq <= 1)
            {
                ising = -1;
                return;
            }
            int nsq = neq * (neq + 1) / 2;
            int ndis = nsb * neq;
            int neqp1 = neq - 1;
            int iaf = 0;
            int i1 = 0;
            int jrc = 0;
            ising = 0;
            //				 Set up LU-Decomposition
            int iej, i, j, jj, k, jfc, jbc, irow;
            // Forward elimination. iaf steps through diagonal positions 1, 3, 6, and so on. Each
            // later row j has vfc times row i subtracted from the remaining triangle and from r.
            for ( i = 1; i <= neqp1; i++)
            {
                iaf = iaf + i;
				
                //				    Check for a zero pivot
                if (System.Math.Abs(a[iaf-1]) < EPS)
                {
                    ising = i;
                    return;
                }
                iej = i - 1;
                for (k = 1; k <= nright; k++)
                {
                    jfc = ndis * (k - 1);
                    jbc = iaf + (nsq * (k-1));
                    var fac = 1.0 / a[jbc-1];
                    irow = 0;
                    for (j = i; j <= neqp1; j++)
                    {
                        i1 = jbc; 
                        jbc = jbc + j;
                        var vfc = a[jbc-1] * fac;
                        irow = irow + 1;
                        jrc = jbc - iej;
                        for (jj = j; jj <= neqp1; jj++)
                        {
                            jrc = jrc + jj;
                            i1 = i1 + jj;
                            a[jrc-1] = a[jrc-1] - (vfc * a[i1-1]);
                        }
                        for (jj = i; jj <= ndis; jj += neq)
                        {
                            var jjfc = jj + irow + jfc;
                            var jjbc = jj + jfc;
                            r[jjfc - 1] = r[jjfc - 1] - (vfc * r[jjbc - 1]);
                        }
                    }
                }
            }
            // i1 now points at the last diagonal entry, which is checked as the final pivot.
            i1 = jrc - (nsq* (nright- 1));
            if (System.Math.Abs(a[i1-1]) < EPS)
            {
                ising = neq;
                return;
            }
            // Back-substitution solves the last unknown first, then moves up the rows. Each row
            // subtracts the already-solved later unknowns before dividing by its pivot.
            for (k = 1; k <= nright; k++)
            {
                jfc = ndis * (k - 1);
                jrc = i1 + (nsq * (k - 1));
                var fac = 1.0 / a[jrc-1];
                for (jj = neq; jj <= ndis; jj += neq)
                {
                    int  jjfc = jj + jfc;
                    s[jjfc - 1] = r[jjfc - 1] * fac;
                }
                var rcd = neq;
                iaf = jrc;
                for (j = 1; j <= neqp1; j++)
                {
                    iaf = iaf - rcd;
                    fac = 1.0 / a[iaf-1];
                    rcd = rcd - 1;
                    for (jj = rcd; jj <= ndis; jj += neq)
                    {
                        var jjfc = jj + jfc;
                        var jjbc = jjfc;
                        var sum = r[jjbc-1];
                        jrc = iaf;
                        for (var ii = rcd; ii <= neqp1; ii++)
                        {
                            jrc = jrc + ii;
                            jjbc = jjbc+ 1;
                            sum = sum - (a[jrc-1]*s[jjbc-1]);
                        }
                        s[jjfc-1] = sum * fac;
                    }
                }
            }
            
        }
        
    }
}
