/*
 * Estimates, for one grid node and one threshold, the indicator kriging probability that the value
 * does not exceed that threshold, using nearby original data and previously simulated nodes.
 * SetCloseData gathers the conditioning set through the search helper. KrigeKSOLSIM then does four
 * things: it resolves each point to coordinates and grid indices with ConditioningData, fills a
 * packed symmetric covariance matrix and right-hand side with the GetCov overloads, solves the
 * system with KsolSim, and sums the weights of points at or below the threshold. Covariances
 * between two simulated nodes come from the search helper's precomputed table when their offset
 * fits in it, otherwise from the variogram of the current threshold. The kriging type copied from
 * the model decides whether an unbiasedness row is added and whether the global CDF value absorbs
 * the leftover weight.
 */
using System;

namespace Dranoro.Supervisor.Core.Math.Variography.Sgs
{
    using Dranoro.Supervisor.Core.Math.Variography.Gslib;

    public class SisKrigingHelper
    {
        /// <summary>
        /// KrigeKSOLSIM compares ktype against these two values; any other value gets neither the
        /// unbiasedness row nor the CDF term.
        /// </summary>
        private const int SimpleKriging = 0;
        private const int OrdinaryKriging = 1;

        private SisModelHelper _model;
        private SisSearchHelper _search;
        private GslibVariogram[] _variogram;

        public int ktype;
        public double[] xa;
        public double[] ya;
        public double[] za;
        public double[] vra;
        public double[] rmat;
        public double[] krigwt;
        public double[] acopy;
        public double[] rr;
        public int na;
        /// <summary>
        /// IniOutPut writes this sentinel to both outputs; KrigeKSOLSIM does not use it and returns
        /// 0 on its early exits.
        /// </summary>
        public double UNEST = -99.0;
        public const double UNEST_CONST = -99.0;
        public double EPSLON = 0.000001;
        /// <summary>
        /// For ordinary kriging this value fills the Lagrange row and the last right-hand side
        /// entry, forcing the weights to sum to one.
        /// </summary>
        private readonly double _unbias = 1.0;
        private SisparmHelper _sisparm;
        /// <summary>
        /// These are static, so each construction overwrites them for all instances: the largest
        /// system size (ndmax data plus maxnod nodes plus one extra row) and its square.
        /// </summary>
        private static int MAXKR1;  
        private static int MAXKR2;
        /// <summary>
        /// These receive the data-on-node search made in SetCloseData; only the count from that
        /// search is passed back to the caller.
        /// </summary>
        private double[] cnodexdummy;
        private double[] cnodeydummy;
        private double[] cnodezdummy;
        private double[] cnodevdummy;
        private int[] icnodedummy;

        public SisKrigingHelper(SisModelHelper model, SisSearchHelper search, SisparmHelper sisparm, GslibVariogram[] variogram)
        {
            _model = model;
            _search = search;
            _sisparm = sisparm;
            ktype = _model.ktype;
            // The element references are copied into a new array, so replacing entries in the
            // caller's array later does not affect this helper; the variogram objects themselves
            // are shared.
            _variogram = new GslibVariogram[variogram.Length];
            for (int ivario = 0; ivario < variogram.Length; ivario++)
            {
                _variogram[ivario] = variogram[ivario];
            }
            
            MAXKR1 = (search.ndmax + search.maxnod) + 1;
            MAXKR2 = MAXKR1 * MAXKR1;
        }

        public void IniOutPut(out double est, out double estv)
        {
            est = UNEST;
            estv = UNEST;
        }


        /// <summary>
        /// Returns 0 when there are no conditioning points or the system is singular; otherwise it
        /// returns the kriged probability, floored at 0 but not capped above. Point order is fixed:
        /// the first nclose entries are original data reached through datclose, the rest are
        /// simulated nodes from icnode, and this order indexes work, the matrix rows and the
        /// weights.
        /// </summary>
        public double KrigeKSOLSIM(int icut, int[] ixyz, double[] x, double[] y, double[] z, double[] vr, double[] centre, double[] datclose, 
            int nclose, int[] icnode, double[] cnodex, double[] cnodey, double[] cnodez, double[] cnodev)
        {
            // Another local variables
            int index;
            int[] ixyz1 = new int[3];
            int[] ixyz2 = new int[3];
            int ncnode = 0;
            
            // A null node list means no simulated nodes; otherwise the array length, not any
            // separate count, sets how many nodes are used.
            if (icnode != null)
            {
                ncnode = icnode.Length;
            }

            int numpts = nclose + ncnode;

            double est = 0;
            double vari = 0;
            double estut = est;
            double cprev = 0;

            int ising;

            // Initial return
            if (numpts < 1) return estut;
            int neq = numpts;
            // Ordinary kriging adds one Lagrange equation, so 4 points give 5 equations.
            if (ktype == OrdinaryKriging) neq = neq + 1;

            // Setup kriging matrices initialization
            double[] work = new double[numpts];
            double[] cbs = new double[neq];
            double[] wt = new double[neq];
            // Only the lower triangle is filled, row by row: (0,0), (1,0), (1,1), (2,0), and so
            // on. That uses neq*(neq+1)/2 slots of this neq*neq array, and for a symmetric matrix
            // it is the same layout as the column-packed upper triangle that KsolSim reads.
            double[] r = new double[(neq) * (neq)];
            // This local copy of the right-hand side shadows the field of the same name; the
            // solver overwrites cbs but not rr.
            double[] rr = new double[neq];

            double[] point1 = new double[3];
            double[] point2 = new double[3];
            int icov = 0;
            // Set up kriging data and merge the previous sim values and tested conditioning data
            for (int iip = 0; iip < numpts; iip++)
            {
                // The point's value is read before the inner loop, because the inner calls reuse
                // index for other points.
                point1 = ConditioningData(iip,  ixyz,  x,  y,  z,  vr,  datclose,  nclose, ref ixyz1, out index, icnode, cnodex, cnodey, cnodez, cnodev);

                if (iip < nclose)
                    work[iip] = vr[index];
                else
                    work[iip] = cnodev[index];

                for (int jg1 = 0; jg1 <= iip; jg1++)
                {
                    point2 = ConditioningData(jg1, ixyz, x, y, z, vr, datclose, nclose, ref ixyz2, out index, icnode, cnodex, cnodey, cnodez, cnodev);

                    cprev = GetCov(iip, jg1, icut, ixyz1, ixyz2, point1, point2, nclose);
                    icov = icov + 1;
                    r[icov - 1] = cprev;
                }
                // This is the right-hand side entry, the covariance between this point and the
                // node being estimated. The centre's grid index goes in the first grid argument,
                // so the table offset is the centre minus the point.
                cprev = GetCov(iip, icut, ixyz, ixyz1, point1, centre, nclose);
                rr[iip] = cprev;
                cbs[iip] = cprev;
            }
            if (ktype == OrdinaryKriging)
            {
                // Appends the last matrix row: a one against each point, with a zero on its
                // diagonal that the fresh array already holds.
                for (int i = 0; i < numpts; i++)
                    r[icov++] = _unbias;
                cbs[numpts] = rr[numpts] = _unbias;
            }

            // Solve the kriging system
            if (neq == 1)
            {
                // A single equation is solved directly, since KsolSim rejects systems with fewer
                // than two equations.
                wt[0] = cbs[0] / r[0];
                ising = 0;
            }
            else
            {
                KsolSim(1, neq, 1, r, cbs, out wt, out ising);
            }

            // Finished kriging system, check for an error
            if (ising > 0)
            {
                // ising holds the row where elimination stopped; no estimate is made and 0 is
                // returned.
                return estut;
            }

            est = 0.0;
            vari = 0.0;

            // Indicator transform: a point counts as 1 when its value is at or below the current
            // threshold, so est becomes the sum of those weights and vari the sum of all weights.
            for (int i = 0; i < numpts; i++)
            {
                vari = vari + wt[i];

                if (work[i] <= _sisparm.Threshold[icut])
                {
                    est = est + wt[i];
                }
            }

            // Simple kriging gives the weight not used by the data to the global CDF. For example,
            // weights 0.4 and 0.3, with only the first value under the threshold and a CDF of 0.5,
            // give 0.4 + 0.3*0.5 = 0.55.
            if (ktype == SimpleKriging)
                est = est + (1.0 - vari) * _sisparm.Cdf[icut];

            // Keep the kriging estimate within reasonable bounds
            est = System.Math.Max(0.0, est);

            // The estimate has just been floored at zero, because negative weights can push the
            // sum below it; there is no upper cap.
            return est;
        }

        /// <summary>
        /// Fills the conditioning set for one node. Previously simulated nodes near ixyz are always
        /// searched in sim. Original data are searched around centre only under search strategy 0,
        /// and their count is cut to ndmax. For other strategies datclose stays null and nclose
        /// stays 0; if ndmin is positive the data-on-node array is searched and only the count
        /// found reaches dataOnNode.
        /// </summary>
        public void SetCloseData(int[] ixyz, double[] centre, double[] sim, double[] x, double[] y, double[] z, double[] vr,
            out double[] datclose, out int nclose, out int infoct, out int[] icnode, out double[]  cnodex, out double[] cnodey, 
            out double[]  cnodez, out double[]  cnodev, out int ncnode, out int dataOnNode)
        {
            // Find the nearest nodes
            _search.Srchnd(ixyz, sim, out icnode, out cnodex, out cnodey, out cnodez, out cnodev, out ncnode);

            nclose = 0;
            infoct = 0;
            datclose = null;
            dataOnNode = 0;

            // Radial search
            if (_search.sstrat == 0)
            {
                _search.Srchsupr(x, y, z,  centre, out datclose, out nclose, out infoct);
                if (nclose > _search.ndmax)
                {
                    nclose = _search.ndmax;
                }
            }
            else
            {
                if (_search.ndmin > 0)
                {
                    _search.Srchnd(ixyz, _search.DataOnNode, out icnodedummy, out cnodexdummy,
                        out cnodeydummy, out cnodezdummy, out cnodevdummy, out dataOnNode);
                }
            }
        }

        /// <summary>
        /// Resolves conditioning point j to coordinates. Points below nclose are original data:
        /// datclose holds their indices as doubles, rounded to the nearest integer, and ixyz1 is
        /// left unchanged. Later points are simulated nodes: the node's stored template offset is
        /// added to the estimated node's grid index to form ixyz1, and the coordinates come from
        /// the cnode arrays.
        /// </summary>
        private double[] ConditioningData(int j, int[] ixyz, double[] x, double[] y, double[] z, double[] vr,
            double[] datclose, int nclose, ref int[] ixyz1, out int index, int[] icnode, double[]  cnodex, double[]  cnodey, 
            double[]  cnodez,  double[]  cnodev)
        {
            int inode;
            if (j < nclose)
            {
                index =Convert.ToInt32(System.Math.Floor(datclose[j] + 0.5));
                double[] point1 = { x[index], y[index], z[index] };
               
                return point1;
            }
            index = j - nclose;
            inode = icnode[index];
            // Template offsets are stored relative to the template centre, so subtracting nctx
            // gives a signed shift; for example, ixyz 10, stored offset 9 and nctx 7 give grid
            // index 12.
            int i = ixyz[0] + Convert.ToInt32(_search.ixnode[inode])-_search.nctx;
            int j1 = ixyz[1] + Convert.ToInt32(_search.iynode[inode])-_search.ncty;
            int k = ixyz[2] + Convert.ToInt32(_search.iznode[inode])-_search.nctz;
            
            ixyz1 = new int [3]{i, j1, k};
            double[] point1node = { cnodex[index], cnodey[index], cnodez[index] };

            return point1node;
        }

        /// <summary>
        /// Covariance between two conditioning points. Any pair involving an original datum is
        /// computed from the variogram of the threshold. Two simulated nodes use the table, indexed
        /// by their grid difference shifted by the template centre; for example, nctx 7 and x
        /// indices 12 and 10 give table index 9. Differences outside the table fall back to the
        /// variogram.
        /// </summary>
        private double GetCov(int j, int i, int icut, int[] ixyz1, int[] ixyz2, double[] point1, double[] point2, int nclose)
        {
            double cprev = 0;
            double cprevdummy;

            if ((j < nclose) || (i < nclose))
            {
                GslibUtils.PointCovariance(_variogram[icut], point1, point2, out cprevdummy, out cprev);
            }
            else
            {
                int locx = _search.nctx + (ixyz1[0] - ixyz2[0]);
                int locy = _search.ncty + (ixyz1[1] - ixyz2[1]);
                int locz = _search.nctz + (ixyz1[2] - ixyz2[2]);

                if ((locx < 0) || (locx >= _search.MAXCTX) || (locy < 0) ||
                    (locy >= _search.MAXCTY) || (locz < 0) || (locz >= _search.MAXCTZ))
                {
                    GslibUtils.PointCovariance(_variogram[icut], point1, point2, out cprevdummy, out cprev);
                }

                else
                {
                    cprev = _search.CovTab[locx, locy, locz, icut];
                }
            }

            return cprev;
        }

        /// <summary>
        /// Point-to-centre variant: only the first point can be an original datum, since the second
        /// is the node being estimated.
        /// </summary>
        private double GetCov(int j, int icut, int[] ixyz1, int[] ixyz2, double[] point1, double[] point2, int nclose)
        {
            double cprev = 0;
            double cprevdummy;

            if (j < nclose)
            {
                GslibUtils.PointCovariance(_variogram[icut], point1, point2, out cprevdummy, out cprev);
            }
            else
            {
                int locx = _search.nctx + (ixyz1[0] - ixyz2[0]);
                int locy = _search.ncty + (ixyz1[1] - ixyz2[1]);
                int locz = _search.nctz + (ixyz1[2] - ixyz2[2]);

                if ((locx < 0) || (locx >= _search.MAXCTX) || (locy < 0) ||
                    (locy >= _search.MAXCTY) || (locz < 0) || (locz >= _search.MAXCTZ))
                {
                    GslibUtils.PointCovariance(_variogram[icut], point1, point2, out cprevdummy, out cprev);
                }

                else
                {
                    cprev = _search.CovTab[locx, locy, locz, icut];
                }
            }

            return cprev;
        }



        /// <summary>
        /// Gaussian elimination without row exchange for a symmetric system whose matrix a is
        /// stored as a packed triangle, using 1-based index arithmetic shifted by one on each
        /// access. Both a and r are changed in place. ising is -1 for fewer than two equations, k
        /// when the k-th pivot falls below 1e-7, neq when the last pivot does, and 0 on success, in
        /// which case s holds the solution.
        /// </summary>
        private void KsolSim(int nright, int neq, int nsb, double[] a, double[] r, out double[] s, out int ising)
        {
            s = new double[neq];

            if (neq <= 1)
            {
                ising = -1;
                return;

            }
            else
            {
                double tol = 0.0000001;
                // mxa is the length of one packed triangle; nn is the length of one set of
                // right-hand sides.
                int mxa = (neq) * (neq + 1) / 2;
                int nn = nsb * neq;

                int neqm = neq - 1;
                int l = 0;
                int ll = 0;
                ising = 0;
                
                
                for (int ki = 1; ki <= neqm; ki++)
                {
                    // l walks the diagonal in packed order, at 1-based positions 1, 3, 6 and 10
                    // for rows 1 to 4.
                    l = l + ki;
                    // Stop if the pivot is below the tolerance
                    if (System.Math.Abs(a[l - 1]) < tol)
                    {
                        ising = ki;
                        return;
                    }

                    int info = ki - 1;
                    for (int jj = 1; jj <= nright; jj++)
                    {
                        int ip = nn * (jj - 1);
                        int ipivot = l + mxa * (jj - 1);
                        double top = 1.0 / a[ipivot - 1];

                        // Eliminate the rows below the pivot
                        int kpiv = 0;
                        // Subtracts the pivot row, scaled by vfac, from each later row of the
                        // triangle and from the matching right-hand side entries.
                        for (int ij = ki; ij <= neqm; ij++)
                        {
                            int lpiv = ipivot;
                            ipivot = ipivot + ij;
                            double vfac = a[ipivot - 1] * top;

                            kpiv = kpiv + 1;

                            ll = ipivot - info;
                            for (int kji = ij; kji <= neqm; kji++)
                            {
                                ll = ll + kji;
                                lpiv = lpiv + kji;
                                a[ll - 1] = a[ll - 1] - vfac * a[lpiv - 1];
                            }

                            for (int kji = ki; kji <= nn; kji += neq)
                            {
                                int temp = kji + kpiv + ip;
                                int rl = kji + ip;
                                r[temp - 1] = r[temp - 1] - vfac * r[rl - 1];
                            }
                        }
                    }
                }

                // After elimination, ll points at the last diagonal element; for two equations
                // that is position 3.
                int nm1 = ll - mxa * (nright - 1);

                // Ready to start solving
                if (System.Math.Abs(a[nm1 - 1]) < tol)
                {
                    ising = neq;
                    return;
                }

                // Back substitution: the last unknown comes straight from its reduced equation,
                // then rows are solved upward using the unknowns already found.
                for (int jj = 1; jj <= nright; jj++)
                {
                    int ip = nn * (jj - 1);
                    ll = nm1 + mxa * (jj - 1);
                    double top = 1.0 / a[ll - 1];
                    for (int ki = neq; ki <= nn; ki += neq)
                    {
                        int nsup = ki + ip;
                        s[nsup - 1] = r[nsup - 1] * top;
                    }

                    int ipivkk = neq;
                    int lpiv = ll;

                    for (int ki = 1; ki <= neqm; ki++)
                    {
                        lpiv = lpiv - ipivkk;
                        top = 1.0 / a[lpiv - 1];
                        ipivkk = ipivkk - 1;
                        for (int kji = ipivkk; kji <= nn; kji += neq)
                        {
                            int kj = kji + ip;
                            int nsup = kj;
                            double aj = r[nsup - 1];
                            ll = lpiv;
                            for (int ij = ipivkk; ij <= neqm; ij++)
                            {
                                ll = ll + ij;
                                nsup = nsup + 1;
                                aj = aj - a[ll - 1] * s[nsup - 1];
                            }
                            s[kj - 1] = aj * top;
                        }
                    }
                }
            }
        }
    }

}
