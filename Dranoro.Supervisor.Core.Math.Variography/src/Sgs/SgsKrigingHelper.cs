/*
 * Builds and solves the kriging system for one grid node of a sequential simulation. SetCloseData
 * gathers the previously simulated nodes through the search and, with sstrat 0, the nearby
 * samples; their lists are then passed to KrigeKSOLSIM. The conditioning points are ordered with
 * the nclose samples first and the nodes after them. Covariances that involve a sample come from
 * the variogram, while node-to-node and node-to-target values are read from the search covariance
 * table by grid offset. The symmetric matrix is packed as a lower triangle and solved by KsolSim,
 * giving the kriging mean and standard deviation.
 */
using Dranoro.Supervisor.Core.Math.Variography.Gslib;
using System;

namespace Dranoro.Supervisor.Core.Math.Variography.Sgs
{
    using Math = System.Math;

    public class SgsKrigingHelper
    {
        #region Private Fields
        private SgsModelHelper _model;
        private SgsSearchHelper _search;
        private GslibVariogram _variogram;
        /// <summary>
        /// Static, so every instance sees the system size set by the most recently constructed
        /// helper.
        /// </summary>
        static int MAXKR1, MAXKR2;
		private double[] cnodexdummy;
		private double[] cnodeydummy;
		private double[] cnodezdummy;
		private double[] cnodevdummy;
		private int[] icnodedummy;
        #endregion

        #region Public Fields

        public double UNEST = -99.0;
        public const double UNEST_CONST = -99.0;
        public double EPSLON = 1.0e-6;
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
        readonly double _unbias = 1.0;
        #endregion
        #region Constructor
        const int SimpleKriging = 0;
        public SgsKrigingHelper(SgsModelHelper model, SgsSearchHelper search, GslibVariogram variogram)
        {
            _model = model;
            _search = search;
            _variogram = variogram;
            ktype = _model.ktype;
            // Largest possible system: ndmax samples, maxnod nodes and one unbiasedness row.
            MAXKR1 = search.ndmax + search.maxnod + 1;
            MAXKR2 = MAXKR1 * MAXKR1;
        }

        #endregion

        #region Public Methods
        public void IniOutPut(out double est, out double estv)
        {
            est = UNEST; estv = UNEST;
        }
        /// <summary>
        /// Returns {mean, standard deviation}. When there are no conditioning points or the matrix
        /// is singular it returns {0, 1}, so the caller draws from a standard normal distribution.
        /// </summary>
        public double[] KrigeKSOLSIM(int[] ixyz, double[] x, double[] y, double[] z, double[] vr,
            double[] centre, double[] datclose, int  nclose, int[] icnode, double[] cnodex, 
            double[] cnodey,double[] cnodez, double[] cnodev)
        {
            double est = 0.0;
            double estv = 1.0;
            double[] result = new double[2] { est, estv };
            double cbb = 0.0;
            double cb1 = 0.0;
            int _TestResult;
            double _IndexKriging = 0;
            int[] indmin = new int[3];
            int[] indmi = new int[3];
            int nicnode = 0;
            if (icnode != null)
                nicnode = icnode.Length;
            int npt = nclose + nicnode;
            if (npt < 1)
                return result;
            int nsb = npt;
            // ktype 1 (ordinary kriging) adds one row and one column of ones for the unbiasedness
            // constraint.
            if (ktype == 1)
                nsb++;
            double[] vra = new double[npt];
            double[] rr = new double[nsb];
            double[] rhs = new double[nsb];
            double[] s = new double[nsb];
            double[] a = new double[nsb * nsb];
            double[] cnodevm = new double[3];
           double[] cnodexm = new double[3];
            int na = 0; //this is a counter of values in vector a
            // Row j of the lower triangle is appended as C(j,0)..C(j,j), so na ends at
            // npt(npt+1)/2 with the diagonal of row j at position j(j+3)/2; the point positions
            // are looked up again for every pair.
            for (int j = 0; j < npt; j++)
            {
                cnodevm = ConditioningData(j, ixyz, x, y, z, vr, datclose, nclose, ref indmin, out var index1, icnode, cnodex, cnodey, cnodez, cnodev);

                if (j < nclose)
                {
                    vra[j] = vr[index1];
                }
                else
                {
                    vra[j] = cnodev[index1];
                }
                for (var i = 0; i <= j; i++)
                {
                    cnodexm = ConditioningData(i, ixyz, x, y, z, vr, datclose,
                         nclose, ref indmi, out var index2,
                        icnode, cnodex, cnodey, cnodez, cnodev);
                    cbb = GetCov(j, i, indmin, indmi, cnodevm, cnodexm, nclose);
                    na++;
                    a[na - 1] = cbb;
                }
                // The right-hand side is the covariance between point j and the node being
                // simulated; rr keeps a copy because the solver overwrites rhs.
                cb1 = GetCov(j, ixyz, indmin, cnodevm, centre, nclose);
                rr[j] = cb1; rhs[j] = cb1;
            }
            if (ktype == 1)
            {
                // The last row gets npt ones, and its diagonal entry keeps the array's default of
                // 0.
                for (var i = 0; i < npt; i++)
                    a[na++] = _unbias;
                rr[npt] = rhs[npt] = _unbias;
            }
            if (nsb == 1)
            {
                s[0] = rhs[0] / a[0];
            }
            else
            {
                // A positive ising marks a zero pivot, and the default {0, 1} is returned.
                KsolSim(1, nsb, 1, a, rhs, out s, out _TestResult);
                _IndexKriging = _TestResult;
            }
            if (_IndexKriging > 0.0)
                return result;
            est = 0.0;
            estv = 1.0;
            // The variance starts from a unit sill; for one sample with covariance 0.6 to the
            // target and 1 to itself, the weight is 0.6, the variance 1 - 0.36 = 0.64 and the
            // deviation 0.8.
            for (var i = 0; i < npt; i++)
            {
                est = est + s[i] * vra[i];
                estv = estv - s[i] * rr[i];
            }
            // The last solution entry is the Lagrange multiplier of the ordinary kriging
            // constraint.
            if (ktype == 1)
                estv -= s[npt];
            // A variance slightly below zero from rounding becomes a deviation of 0.
            estv = Math.Sqrt(Math.Max(estv, 0.0));
            result = new double[2] { est, estv };
            return result;
        }
		/// <summary>
		/// The node search always runs, and dataOnNode reports how many nodes it found. Samples are
		/// searched only with sstrat 0, and at most ndmax of them are kept; otherwise datclose
		/// stays null and nclose 0, so kriging uses nodes only.
		/// </summary>
		public void SetCloseData(int[] ixyz, double[] centre, double[] sim, double[] x, double[] y, double[] z, double[] vr,
			out double[] datclose, out int nclose, out int infoct, out int[] icnode, out double[] cnodex, out double[] cnodey,
			out double[] cnodez, out double[] cnodev, out int dataOnNode)
		{
			int _NCNode;
			_search.Srchnd(ixyz, sim, out icnode, out cnodex, out cnodey, out cnodez, out cnodev, out _NCNode);
			nclose = 0;
			infoct = 0;
			datclose = null;
			dataOnNode = _NCNode;
			if (_search.sstrat == 0)
			{
				_search.Srchsupr(x, y, z, centre, out datclose, out nclose, out infoct);
				if (nclose > _search.ndmax)
					nclose = _search.ndmax;
				var minSecured = nclose;
				if (minSecured < _search.ndmin)
					return;
			}
		}
		#endregion

		#region Private Fynctions
		/// <summary>
		/// Get condition Data for a simulation. Sim will always have less than ndmax in nclose
		/// </summary>
		/// <param name="j">Node index</param>
		/// <param name="ixyz">Index in i,j,k of the simblock</param>
		/// <param name="x">Rock sample x coordinate</param>
		/// <param name="y">Rock sample y coordinate</param>
		/// <param name="z">Rock sample z coordinate</param>
		/// <param name="vr">Rock sample attribute</param>
		/// <param name="datclose">Sorted number of rock sample in this estimation</param>
		/// <param name="nclose">Total number of rock sample with compromised by search range and search octant</param>
		/// <param name="icnode">Node number to be used in the simulation</param>
		/// <param name="cnodex">X Coordinate of the node to be used in the simulation</param>
		/// <param name="cnodey">Y Coordinate of the node to be used in the simulation</param>
		/// <param name="cnodez">Z Coordinate of the node to be used in the simulation</param>
		/// <param name="cnodev">Attribute of the node to be used in the simulation</param>
		/// <param name="ixyz1">In/Out Relative distance to the origin of the defined search window</param>
		/// <param name="index">In/Out attribute index, nothing to do with Ixyz</param>
		/// <returns></returns>
		private double[] ConditioningData(int j, int[] ixyz, double[] x, double[] y, double[] z, double[] vr, double[] datclose, int nclose, ref int[] ixyz1, out int index, int[] icnode, double[] cnodex, double[] cnodey, double[] cnodez, double[] cnodev)
        {
            // For a sample, datclose holds the sample index as a double, which is rounded; ixyz1
            // is left unchanged because sample covariances never use it.
            if (j < nclose)
            {
                index = Convert.ToInt32(Math.Floor(datclose[j] + 0.5));
                return new double[] { x[index], y[index], z[index] };
            }
            else
            {
                // Node entries follow the samples, so j - nclose indexes the node lists. The
                // template offset of the entry, minus the table centre nctx, is added to the
                // target's grid index to give the node's own i, j, k.
                index = j - nclose;
                int ind = icnode[index];
				int ixsim = ixyz[0] + Convert.ToInt32(_search.ixnode[ind]) - _search.nctx;
                int iysim = ixyz[1] + Convert.ToInt32(_search.iynode[ind]) - _search.ncty;
                int izsim = ixyz[2] + Convert.ToInt32(_search.iznode[ind]) - _search.nctz;
                ixyz1 = new int[] { ixsim, iysim, izsim };
                return new double[] { cnodex[index], cnodey[index], cnodez[index] };
            }
        }

		/// <summary>
		/// Takes the point covariance when either point is a sample. For two nodes it indexes
		/// CovTab at the centre plus their grid offset, for example nctx 5 and an x offset of 2
		/// give ix1 7, and it falls back to the point covariance when the offset leaves the table.
		/// </summary>
		private double GetCov(int j, int i, int[] ixyz1, int[] ixyz2, double[] point1, double[] point2, int nclose)
		{
			double _Cbb = 0;
			double cco = 0;
			if (j < nclose || i < nclose)
			{
				GslibUtils.PointCovariance(_variogram, point1, point2, out cco, out _Cbb);
			}
			else
			{
				int ix1 = _search.nctx + (ixyz1[0] - ixyz2[0]);
				int iy1 = _search.ncty + (ixyz1[1] - ixyz2[1]);
				int iz1 = _search.nctz + (ixyz1[2] - ixyz2[2]);
				//in case any of this value is negative or greater than _search.MAXCTX.. this means it is exceeding the boundaries
				if (ix1 < 0 || ix1 >= _search.MAXCTX || iy1 < 0 || iy1 >= _search.MAXCTY || iz1 < 0 || iz1 >= _search.MAXCTZ)
				{
					GslibUtils.PointCovariance(_variogram, point1, point2, out cco, out _Cbb);
				}
				else
				{ _Cbb = _search.CovTab[ix1, iy1, iz1]; }
			}
			return _Cbb;
		}

		/// <summary>
		/// Same lookup as above, for point j against the target node; only j decides whether a
		/// sample is involved.
		/// </summary>
		private double GetCov(int j, int[] ixyz1, int[] ixyz2, double[] point1, double[] point2, int nclose)
		{
			double _Cbb = 0;
			double cco = 0;
			if (j < nclose)
			{
				GslibUtils.PointCovariance(_variogram, point1, point2, out cco, out _Cbb);
			}
			else
			{
				int ix1 = _search.nctx + (ixyz1[0] - ixyz2[0]);
				int iy1 = _search.ncty + (ixyz1[1] - ixyz2[1]);
				int iz1 = _search.nctz + (ixyz1[2] - ixyz2[2]);
				//in case any of this value is negative or greater than _search.MAXCTX.. this means it is exceeding the boundaries
				if (ix1 < 0 || ix1 >= _search.MAXCTX || iy1 < 0 || iy1 >= _search.MAXCTY || iz1 < 0 || iz1 >= _search.MAXCTZ)
				{
					GslibUtils.PointCovariance(_variogram, point1, point2, out cco, out _Cbb);
				}
				else
				{ _Cbb = _search.CovTab[ix1, iy1, iz1]; }
			}
			return _Cbb;
		}

		/// <summary>
		/// Solves a symmetric system stored as a packed triangle by Gaussian elimination without
		/// pivoting, using 1-based positions (hence every -1). a and r are overwritten. ising is 0
		/// on success, the step number when a pivot is below 1e-7, or -1 when neq is 1 or less, in
		/// which case s stays zero.
		/// </summary>
		private void KsolSim(int nright, int neq, int nsb, double[] a, double[] r, out double[] s, out int ising)
        {
            /* Declarations */
            int nn, m, mr, m1;
            int i, ii, j, k, l, kk, ll, iw;
            int j2, j3;
            int jj, kj, kl, kkk, lk;
            double diag, amax, temp;

            s = new double[neq];
            if (neq <= 1)
            {
                ising = -1;
                return;
            }

            double eps = 0.0000001;
            // m is the packed size per right-hand side, and mr the length of the right-hand side
            // block.
            m = neq * (neq + 1) / 2;
            mr = nsb * neq;
            nn = neq - 1;
            m1 = 0;
            int jjj = 0;
            ising = 0;

            // m1 steps through the diagonal positions 1, 3, 6, ... (0-based 0, 2, 5), which match
            // the row packing built by KrigeKSOLSIM.
            for (j = 1; j <= nn; j++)
            {
                m1 = m1 + j;
                if (Math.Abs(a[m1 - 1]) < eps)
                {
                    ising = j;
                    return;
                }
                else
                {
                    ii = j - 1;
                    for (k = 1; k <= nright; k++)
                    {
                        l = mr * (k - 1);
                        kk = m1 + m * (k - 1);
                        diag = 1.0 / a[kk - 1];
                        kj = 0;

                        // Each row below the pivot has its multiple of the pivot row removed, both
                        // in the packed matrix and in the right-hand side.
                        for (i = j; i <= nn; i++)
                        {
                            ll = kk;
                            kk = kk + i;
                            amax = a[kk - 1] * diag;
                            kj++;
                            jjj = kk - ii;
                            for (jj = i; jj <= nn; jj++)
                            {
                                jjj = jjj + jj;
                                ll = ll + jj;
                                a[jjj - 1] = a[jjj - 1] - amax * a[ll - 1];
                            }
                            for (jj = j; jj <= mr; jj = jj + neq)
                            {
                                j2 = jj + kj + l;
                                j3 = jj + l;
                                r[j2 - 1] = r[j2 - 1] - amax * r[j3 - 1];
                            }
                        }
                    }
                }
            }

            // After elimination jjj points at the last diagonal entry, the final pivot; for neq 2
            // this is 1-based position 3.
            iw = jjj - m * (nright - 1);
            if (Math.Abs(a[iw - 1]) < eps)
            {
                ising = neq;
                return;
            }
            // Back substitution: the last unknown is found first, then each earlier row subtracts
            // the terms already solved and divides by its own pivot.
            for (k = 1; k <= nright; k++)
            {
                l = mr * (k - 1);
                jjj = iw + m * (k - 1);
                diag = 1.0 / a[jjj - 1];
                for (kk = neq; kk <= mr; kk = kk + neq)
                {
                    kkk = kk + l;
                    s[kkk - 1] = r[kkk - 1] * diag;
                }
                kj = neq;
                m1 = jjj;
                for (ii = 1; ii <= nn; ii++)
                {
                    m1 = m1 - kj;
                    diag = 1.0 / a[m1 - 1];
                    kj = kj - 1;
                    for (kk = kj; kk <= mr; kk = kk + neq)
                    {
                        kl = kk + l;
                        lk = kl;
                        temp = r[lk - 1];
                        jjj = m1;
                        for (ll = kj; ll <= nn; ll++)
                        {
                            jjj = jjj + ll;
                            lk = lk + 1;
                            temp = temp - a[jjj - 1] * s[lk - 1];
                        }
                        s[kl - 1] = temp * diag;
                    }
                }
            }
        }
        #endregion
    }

}
