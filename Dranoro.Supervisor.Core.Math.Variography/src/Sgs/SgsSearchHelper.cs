/*
 * Finds neighbours for sequential Gaussian simulation at one grid node. Original data are found
 * through a coarse super-block index, and already simulated nodes through a template ordered by
 * decreasing covariance. The constructor measures the active domain, clips the template
 * half-widths, builds the super-block geometry and allocates the shared arrays. Srchsupr reads
 * nisb and the ixsbtosr offsets, which only Setsupr and Picksup fill, so both must run first.
 * Srchnd walks ixnode, iynode, iznode and nlooku, which only Ctable fills.
 */
using System;
using System.Collections.Generic;
using Dranoro.Supervisor.Core.Math.Utils;
using Dranoro.Supervisor.Core.Math.Variography.Gslib;

namespace Dranoro.Supervisor.Core.Math.Variography.Sgs
{
    public class SgsSearchHelper
    {
        #region FIELDS

        public int ndhmax;
        private SgsModelHelper _model;
        public const double UNEST_CONST = -99.0; /* Unestimated value in sgsim */
        public int ndmax;
        public int ndmin;
        /// <summary>
        /// Maximum number of samples kept per octant; when it is 0 or less, both Srchsupr and
        /// Srchnd skip octant filtering.
        /// </summary>
        public int noct = 100;

        /// <summary>
        /// Acceptance probability used in Srchnd. NextDouble returns values in [0,1), so a value of
        /// 1.0 or more accepts every candidate node.
        /// </summary>
        public double prob = 1.0;
        public int sstrat;

        public int seed = 11111;
        public int minoct;
        public int minoctInform;
        /// <summary>
        /// After Setsupr this holds cumulative counts: nisb[b] is the number of data in super
        /// blocks 0..b. Block b's data therefore sit at indices nisb[b-1] to nisb[b]-1 of the
        /// sorted coordinate arrays.
        /// </summary>
        public int[] nisb;
        /// <summary>
        /// Signed super-block offsets kept by Picksup; only the first nsbtosr entries are valid.
        /// </summary>
        public int[] ixsbtosr;
        public int[] iysbtosr;
        public int[] izsbtosr;
        public int nsbtosr;
        public int nxsup;
        public int nysup;
        public int nzsup;
        public double xmnsup;
        public double ymnsup;
        public double zmnsup;
        public double xsizsup;
        public double ysizsup;
        public double zsizsup;
        public bool isMulti;
        public int nmult;
        public int maxnod;

        public int nlooku;
        public int nctx;
        public int ncty;
        public int nctz;
        public int nxyz;
        public int MAXCTX;
        public int MAXCTY;
        public int MAXCTZ;
        public int MAXCXY;
        public int MAXXYZ;
        /// <summary>
        /// One-element placeholder passed to Dsortem for the array slots that are not being
        /// reordered.
        /// </summary>
        private double[] dum = new double[1];
        private Random _randno;
        /// <summary>
        /// Covariance for each template lag. Each axis index is the signed offset plus that axis's
        /// half-width, so the zero lag sits at the centre.
        /// </summary>
        public double[,,] CovTab;
        /// <summary>
        /// After Ctable these hold template indices in sorted-covariance order; Srchnd subtracts
        /// the half-widths to turn them back into signed offsets.
        /// </summary>
        public int[] ixnode;
        public int[] iynode;
        public int[] iznode;
        public int tmpnxyz;
        private int MAXKR1;
        private int MAXKR2;

        /// <summary>
        /// Extent of the active cells in node counts, from CalDomainSize; each is at least 1.
        /// </summary>
        public int _nx;
        public int _ny;
        public int _nz;

        public double[] DataOnNode;

        private GslibStructure _searchParams;

        #endregion

        #region CONSTRUCTORS

        /// <summary>
        /// The order of calls matters. CalDomainSize sets _nx.._nz, which the half-width clipping
        /// and SetSbtosrParm inside Initialise read. CtableSize must follow once nctx..nctz are
        /// final.
        /// </summary>
        public SgsSearchHelper(SgsSearchParams searchParams, SgsModelHelper model)
        {
            _model = model;
            CalDomainSize(_model);

            int secDiscx1;
            int secDiscx2;
            int secDiscx3;

            // Convert.ToInt32 rounds to the nearest integer, so a range of 100 over 5-unit cells
            // gives 20 cells.
            secDiscx1 = System.Convert.ToInt32(searchParams.SearchRange1 / _model.xsiz);
            secDiscx2 = System.Convert.ToInt32(searchParams.SearchRange2 / _model.ysiz);
            secDiscx3 = System.Convert.ToInt32(searchParams.SearchRange3 / _model.zsiz);

            // Each half-width is the smallest of the requested value, the search range in cells
            // and the domain extent. For example, the minimum of 51, 20 and 8 gives nctx = 8.
            nctx = System.Math.Min(System.Math.Min(searchParams.Nctx, secDiscx1), _nx);
            ncty = System.Math.Min(System.Math.Min(searchParams.Ncty, secDiscx2), _ny);
            nctz = System.Math.Min(System.Math.Min(searchParams.Nctz, secDiscx3), _nz);

            seed = _model.Seed;

            Initialise(searchParams);
            CtableSize(_model);
        }

        #endregion
        #region PUBLIC METHODS

        /// <summary>
        /// Assigns every datum to a super block, sorts x, y, z and vr together by block index so
        /// each block's data form one contiguous run, and then turns the counts into cumulative
        /// offsets.
        /// </summary>
        public void Setsupr(int nsec, ref double[] x, ref double[] y, ref double[] z, ref double[] vr)
        {
            int ii, jj;
            int datnum = vr.Length;
            double[] tmparr = new double[datnum];


            for (ii = 0; ii < nxsup * nysup * nzsup; ii++)
                nisb[ii] = 0;

            for (int i = 0; i < datnum; i++)
            {
                int iix = Supervisor.Core.Math.Variography.Kna.KnaGslibHelper.Getindx(nxsup, xmnsup, xsizsup, x[i]);
                int iiy = Supervisor.Core.Math.Variography.Kna.KnaGslibHelper.Getindx(nysup, ymnsup, ysizsup, y[i]);
                int iiz = Supervisor.Core.Math.Variography.Kna.KnaGslibHelper.Getindx(nzsup, zmnsup, zsizsup, z[i]);

                // A negative index stops the setup here, before the sort and the cumulative pass.
                if (iix < 0 || iiy < 0 || iiz < 0)
                {
                    return;
                }

                // Super blocks are numbered x-fastest: ix + iy*nxsup + iz*nxsup*nysup.
                ii = iix + (iiy * nxsup) + (iiz) * nxsup * nysup;
                tmparr[i] = System.Convert.ToDouble(ii);
                nisb[ii] = nisb[ii] + 1;
            }

            /* Special sorting, by value of tmparr[]: */

            jj = 4 + nsec;

            Supervisor.Core.Math.Variography.Kna.KnaGslibHelper.Dsortem(0, datnum - 1, ref tmparr, jj, ref x, ref y, ref z, ref vr, ref dum, ref dum, ref dum);

            /* Set up array nisb(),  */

            for (ii = 0; ii < nxsup * nysup * nzsup - 1; ii++)
            {
                // Prefix sum over the counts. For example, counts 3, 0, 2 become 3, 3, 5.
                nisb[ii + 1] = (nisb[ii] + nisb[ii + 1]);
            }
        }

        /// <summary>
        /// Collects the data within the anisotropic search radius of xyzloc by scanning only the
        /// super blocks Picksup kept, sorts them by squared distance and, when noct &gt; 0, thins
        /// them per octant. On an out-of-grid location it returns with datclose null and both
        /// counts 0.
        /// </summary>
        public void Srchsupr(double[] x, double[] y, double[] z, double[] xyzloc,
                               out double[] datclose, out int numberClose, out int informedCount)
        {

            numberClose = 0;
            informedCount = 0;
            datclose = null;

            List<double> tmparr = new List<double>();
            List<double> tmpdatclose = new List<double>();

            //update Ixyz first
            int iix = Supervisor.Core.Math.Variography.Kna.KnaGslibHelper.Getindx(nxsup, xmnsup, xsizsup, xyzloc[0]);
            int iiy = Supervisor.Core.Math.Variography.Kna.KnaGslibHelper.Getindx(nysup, ymnsup, ysizsup, xyzloc[1]);
            int iiz = Supervisor.Core.Math.Variography.Kna.KnaGslibHelper.Getindx(nzsup, zmnsup, zsizsup, xyzloc[2]);
            if (iix < 0 || iiy < 0 || iiz < 0)
            {
                return;
            }

            // Squared distances from Sqdist under the search rotation are compared with Range1
            // squared.
            double hsqd = _searchParams.Range1 *_searchParams.Range1;
            int nxyscp = nxsup * nysup;
            int ii;
            int jj;
            int kk;
            int actloc;

            kk = 0;
            for (ii = 0; ii < nsbtosr; ii++)
            {
                int jx = iix + ixsbtosr[ii];
                int jy = iiy + iysbtosr[ii];
                int jz = iiz + izsbtosr[ii];

                if ((jx >= 0) && (jx < nxsup) && (jy >= 0) && (jy < nysup) && (jz >= 0) && (jz < nzsup))
                {
                    jj = jx + (jy * nxsup) + (jz) * nxyscp;

                    // Block 0 starts at data index 0, so actloc begins at -1. Every other block
                    // starts right after the previous cumulative count.
                    if (jj == 0)
                    {
                        kk = nisb[jj];
                        actloc = -1;
                    }
                    else
                    {
                        kk = nisb[jj] - nisb[jj - 1];
                        actloc = nisb[jj - 1] - 1;
                    }
                    for (jj = 0; jj < kk; jj++)
                    {
                        actloc = actloc + 1;

                        // Compute the distance and check against the minimum ndoct found:
                        var unsh = GslibUtils.Sqdist(xyzloc[0] - x[actloc],
                               xyzloc[1] - y[actloc], xyzloc[2] - z[actloc],
                               _searchParams.RotationMatrix);

                        // Points exactly on the radius are kept, since the test is
                        // less-than-or-equal.
                        if (unsh <= hsqd)
                        {
                            numberClose++;
                            tmparr.Add(unsh);
                            tmpdatclose.Add(actloc);
                        }
                    }
                }
            }

            double[] intisq = tmparr.ToArray();
            datclose = tmpdatclose.ToArray();
            tmparr.Clear();
            tmpdatclose.Clear();

            // Sorts the squared distances ascending and carries the data indices along, so
            // datclose lists the nearest data first.
            Supervisor.Core.Math.Variography.Kna.KnaGslibHelper.Dsortem(0, numberClose - 1, ref intisq, 1
                , ref datclose,ref dum
            , ref dum, ref dum, ref dum, ref dum, ref dum);

            /* In case of making octant search */

            if (noct > 0)
            {
                // Srch_oct compacts datclose and intisq in place and may lower numberClose.
                Srch_oct(x, y, z, xyzloc, datclose, intisq, ref numberClose, out informedCount);
            }

            intisq = null;
        }

        /// <summary>
        /// Builds the list of super-block offsets that can hold data within the search radius. For
        /// each offset it takes the smallest rotated squared distance over all corner pairs of two
        /// blocks, and keeps the offset when that minimum is below Range1 squared.
        /// </summary>
        public void Picksup()
        {
            var nxscp = nxsup;
            var nyscp = nysup;
            var nzscp = nzsup;
            int ix; int iy; int iz; int ix1; int iy1; int iz1;
            double hs; double rad;

            rad = _searchParams.Range1 * _searchParams.Range1;
            var xscp = xsizsup;
            var yscp = ysizsup;
            var zscp = zsizsup;
            nsbtosr = 0;

            for (ix = -((nxscp - 1)); ix <= (nxscp - 1); ix++)
            {
                for (iy = -((nyscp - 1)); iy <= (nyscp - 1); iy++)
                {
                    for (iz = -((nzscp - 1)); iz <= (nzscp - 1); iz++)
                    {
                        double hsmin = 9.99999999e+08;
                        for (ix1 = -1; ix1 <= 1; ix1 += 2)
                            for (iy1 = -1; iy1 <= 1; iy1 += 2)
                                for (iz1 = -1; iz1 <= 1; iz1 += 2)
                                    for (int k = -1; k <= 1; k += 2)
                                        for (int j = -1; j <= 1; j += 2)
                                            for (int i = -1; i <= 1; i += 2)
                                            {
                                                // (ix1-k)/2 is -1, 0 or 1, so the x lag spans
                                                // (ix-1)*xscp to (ix+1)*xscp. With ix = 0 that
                                                // covers blocks that touch or overlap.
                                                var xtmp = ((ix1 - k) / 2.0 + ix) * xscp;

                                                var ytmp = ((iy1 - j) / 2.0 + iy) * yscp;

                                                var ztmp = ((iz1 - i) / 2.0 + iz) * zscp;

                                                hs = GslibUtils.Sqdist(xtmp, ytmp, ztmp, _searchParams.RotationMatrix);
                                                if (hs < hsmin) hsmin = hs;
                                            }

                        // At most (2*nxsup-1)(2*nysup-1)(2*nzsup-1) offsets pass, which stays
                        // below the 8*spsize arrays because nxsup, nysup and nzsup never exceed
                        // the factors of spsize.
                        if (hsmin < rad)
                        {
                            ixsbtosr[nsbtosr] = ix;
                            iysbtosr[nsbtosr] = iy;
                            izsbtosr[nsbtosr] = iz;
                            nsbtosr = nsbtosr + 1;
                        }
                    }
                }
            }

            return;
        }

        /// <summary>
        /// Fills CovTab for every template lag from the variogram. It then lists the lags inside
        /// the search radius, sorts them by decreasing covariance and decodes each into the ixnode,
        /// iynode and iznode index triple that Srchnd walks.
        /// </summary>
        public void Ctable(SgsModelHelper model, GslibVariogram _vario)
        {
            double EPSLON = 0.000000001;
            double[] offset = new double[3];
            double cmax;
            double hsqd = _searchParams.Range1 * _searchParams.Range1;
            /* Set nxyz */

            nxyz = tmpnxyz;

            //	Computes the covariance lookup table (ctable) that is used to 
            //even out the effect of the correlation model within the search
            //neighborhood.

            double[] intra = new double[MAXXYZ];
            double[] nums = new double[MAXXYZ];

            for (int k = 0; k < 2 * nctz + 1; k++)
            {
                for (int j = 0; j < 2 * ncty + 1; j++)
                {
                    for (int i = 0; i < 2 * nctx + 1; i++)
                    {
                        CovTab[i, j, k] = 0.0;
                    }
                }
            }

            nlooku = 0;


            // The first lag component uses index kk over ±nctx, the second j over ±ncty and the
            // third i over ±nctz. These match CovTab's dimensions MAXCTX, MAXCTY and MAXCTZ.
            for (int kk = -nctx; kk <= nctx; kk++)
            {
                double zz = System.Convert.ToDouble(kk) * model.xsiz;

                int k = nctx + kk;

                for (int j = -ncty; j <= ncty; j++)
                {
                    double yy = System.Convert.ToDouble(j) * model.ysiz;

                    int jj = ncty + j;

                    for (int i = -nctz; i <= nctz; i++)
                    {
                        double xx = System.Convert.ToDouble(i) * model.zsiz;

                        int ii = nctz + i;

                        GslibUtils.PointCovariance(_vario, offset, new double[] { zz, yy, xx }, out cmax, out CovTab[k, jj, ii]);


                        double hsqd1 = GslibUtils.Sqdist(zz, yy, xx, _searchParams.RotationMatrix);


                        if (hsqd1 <= hsqd)
                        {
                            nlooku++;

                            // Negating the covariance lets an ascending sort put the largest
                            // first. The small EPSLON*distance term orders equal covariances by
                            // smaller distance.
                            intra[nlooku - 1] = -(CovTab[k, jj, ii] - EPSLON * hsqd1);

                            // Packs the three indices into one number. With half-widths of 1
                            // (MAXCTX = 3, MAXCXY = 9), ii = 2, jj = 0 and k = 1 give 19.
                            nums[nlooku - 1] = ii * MAXCXY + jj * MAXCTX + k;
                        }
                    }
                }
            }

            /* Sort the covariance value in descending order */
            Supervisor.Core.Math.Variography.Kna.KnaGslibHelper.Dsortem(0, nlooku - 1, ref intra, 1, ref nums, ref dum,
                                         ref dum, ref dum, ref dum, ref dum, ref dum);

            // Reverses the packing: 19/9 = 2 into iznode, (19-18)/3 = 0 into iynode and 1 into
            // ixnode. nlooku never exceeds MAXXYZ, since each lag is counted at most once.
            for (int j = 0; j < nlooku; j++)
            {
                int kk = System.Convert.ToInt32(nums[j]);

                int kz = System.Convert.ToInt32((kk) / MAXCXY);

                int jy = System.Convert.ToInt32((kk - (kz) * MAXCXY) / MAXCTX);

                int ix = kk - (kz) * MAXCXY - (jy) * MAXCTX;

                iznode[j] = kz;
                iynode[j] = jy;
                ixnode[j] = ix;
            }
        }

        /// <summary>
        /// Gathers previously simulated nodes around the grid node at index triple _Ixyz. It walks
        /// the sorted template and returns their template positions, coordinates and values, up to
        /// maxnod nodes.
        /// </summary>
        public void Srchnd(int[] _Ixyz, double[] sim, out int[] icnode,
            out double[] cnodex, out double[] cnodey, out double[] cnodez, out double[] cnodev, out int ncnode)
        {
            ncnode = 0;
            // One Random, seeded once, is shared across calls so that the acceptance sequence
            // continues from call to call.
            var randno = _randno ?? (_randno = new Random(seed));
            int[] nums = new int[8];
            int smlen = _model.irockKJI.Length;

            icnode = null;
            cnodex = null;
            cnodey = null;
            cnodez = null;
            cnodev = null;

            List<double> i_cnodex = new List<double>();
            List<double> i_cnodey = new List<double>();
            List<double> i_cnodez = new List<double>();
            List<double> i_cnodev = new List<double>();
            List<int> i_cnode = new List<int>();

            // Starts at the second lookup entry, skipping the first, highest-covariance lag.
            for (int i = 1; i < nlooku; i++)
            {
                if (ncnode > maxnod) break;

                if (ncnode < maxnod)
                {
                    // Subtracting the half-width turns the stored template index back into a
                    // signed offset from the centre node.
                    int ixtmp = _Ixyz[0] + System.Convert.ToInt32((ixnode[i]) - nctx);
                    int jytmp = _Ixyz[1] + System.Convert.ToInt32((iynode[i]) - ncty);
                    int kztmp = _Ixyz[2] + System.Convert.ToInt32((iznode[i]) - nctz);

                    // Make sure the location is allow_inoptive, then check
                    // for previously simulated grid nodes and data:

                    if (ixtmp >= 0 && jytmp >= 0 && kztmp >= 0 && ixtmp <= _model.nx - 1 &&
                        jytmp <= _model.ny - 1 && kztmp <= _model.nz - 1)
                    {
                        int actloc = ixtmp + (jytmp) * _model.nx + (kztmp) * _model.nxy;
                        int indkji = GslibUtils.Locate(_model.irockKJI, smlen, 0, smlen - 1, actloc);

                        // Locate gives a position in irockKJI; the node is used only when that
                        // position holds exactly actloc and its sim value is above UNEST_CONST.
                        if (_model.irockKJI[indkji] == actloc && sim[indkji] > UNEST_CONST)
                        {
                            //  accept this node within search circle :  Should it be used?


                            if (noct > 0)
                            {
                                int ii = _Ixyz[0] - ixtmp;
                                int jj = _Ixyz[1] - jytmp;
                                int kk;
                                // Octants use centre-minus-node index differences. The lower four
                                // apply when the node's z index is not above the centre's.
                                if (_Ixyz[2] - kztmp > -1)
                                {
                                    kk = 3;
                                    if (ii <= 0 && jj > 0) kk = 0;
                                    if (ii > 0 && jj >= 0) kk = 1;
                                    if (ii < 0 && jj <= 0) kk = 2;
                                }
                                else
                                {
                                    kk = 7;
                                    if (ii <= 0 && jj > 0) kk = 4;
                                    if (ii > 0 && jj >= 0) kk = 5;
                                    if (ii < 0 && jj <= 0) kk = 6;
                                }
                                nums[kk] = nums[kk] + 1;

                                // Counts the node in its octant before the limit test, so skipped
                                // nodes still fill the octant.
                                if (nums[kk] > noct) continue;
                            }

                            // Random thinning: a draw above prob drops this node.
                            if (randno.NextDouble() > prob) continue;

                            ncnode = ncnode + 1;
                            i_cnode.Add(i);

                            // Coordinates are cell centres, found as the origin plus index times
                            // cell size.
                            i_cnodex.Add(_model.xmn + System.Convert.ToDouble(ixtmp) * _model.xsiz);
                            i_cnodey.Add(_model.ymn + System.Convert.ToDouble(jytmp) * _model.ysiz);
                            i_cnodez.Add(_model.zmn + System.Convert.ToDouble(kztmp) * _model.zsiz);
                            i_cnodev.Add(sim[indkji]);
                        }
                    }
                }
            }

            icnode = i_cnode.ToArray();

            cnodex = i_cnodex.ToArray();
            cnodey = i_cnodey.ToArray();
            cnodez = i_cnodez.ToArray();
            cnodev = i_cnodev.ToArray();
        }

        #endregion

        #region PRIVATES
        /// <summary>
        /// Derives the active extent from the first and last entries of irockKJI. For example,
        /// (2,0,0) and (10,5,3) give _nx = 8, _ny = 5, _nz = 3 and tmpnxyz = 120. The difference is
        /// not incremented, and a zero difference becomes 1.
        /// </summary>
        private void CalDomainSize(SgsModelHelper model)
		{
			var minloc = model.irockKJI[0];
			int maxi =model.irockKJI.Length-1;
			var maxloc =model.irockKJI[maxi];
			 int xmin,ymin,zmin;
            int xmax, ymax, zmax;

            model.IxyzPoint(System.Convert.ToInt32(minloc), out xmin, out ymin, out zmin);
            model.IxyzPoint(System.Convert.ToInt32(maxloc), out xmax, out ymax, out zmax);

			 _nx=System.Math.Max(System.Math.Abs(xmax-xmin),1);
             _ny=System.Math.Max(System.Math.Abs(ymax-ymin),1);
             _nz=System.Math.Max(System.Math.Abs(zmax-zmin),1);
			
			tmpnxyz =_nx*_ny*_nz;
		}
		/// <summary>
		/// Template sizes are 2*half-width+1 per axis. CovTab and the node arrays are sized to hold
		/// every lag.
		/// </summary>
		private void CtableSize(SgsModelHelper model)
		{
			
			MAXCTX =nctx*2+1;
			MAXCTY =ncty*2+1;
			MAXCTZ =nctz*2+1;
			MAXCXY =MAXCTX*MAXCTY;
			MAXXYZ =MAXCTX*MAXCTY*MAXCTZ;
            CovTab = new double[MAXCTX, MAXCTY, MAXCTZ];
            ixnode = new int[MAXXYZ];
            iynode = new int[MAXXYZ];
            iznode = new int[MAXXYZ];

		}
        /// <summary>
        /// Copies the limits from searchParams, then builds the super-block geometry before the
        /// search structure.
        /// </summary>
        private void Initialise(SgsSearchParams searchParams )
        {
            ndmin = searchParams.MinSamples;	/* minimum number of original data to use*/
            ndmax = searchParams.MaxSamples;	/* maximum number of original data to use*/
            maxnod = searchParams.MaxNod;		/* max. number of nodes retained to 
                                                * estimate the value at an unsampled */
			
            prob = searchParams.ProbAcceptance;
            sstrat = searchParams.SearchStrategy;
            isMulti = searchParams.MultigridSearch;
            nmult = searchParams.Nmult;
            minoct = searchParams.MinPerOctant;
            noct = searchParams.MaxPerOctant;
            minoctInform = searchParams.MinOctantInform;

            MAXKR1 =searchParams.MaxSamples +searchParams.MaxNod+1;		
            MAXKR2 =MAXKR1*MAXKR1;

            //Calculate sbtosr parameters;
            SetSbtosrParm();

            GslibStructureType tmpstype = GslibStructureType.Spherical;
            double direct = 0;

            // Builds the search structure whose RotationMatrix drives every Sqdist call here and
            // whose Range1 sets the search radius.
            _searchParams = new GslibStructure(tmpstype, direct, searchParams.SearchAngle1, searchParams.SearchAngle2,
                                            searchParams.SearchAngle3, searchParams.SearchRange1, searchParams.SearchRange2, searchParams.SearchRange3);

		}
		private void SetSbtosrParm()
		{
			
			int xscp = 1;
			// Uses half the domain extent in each direction, capped at 50 and at least 1. For
			// example, _nx = 40 gives 20.
			if(_nx >1) xscp = System.Math.Min(_nx/2, 50);
			int yscp = 1;
			if (_ny > 1) yscp = System.Math.Min(_ny / 2, 50);
			int zscp = 1;
			if(_nz>1)zscp = System.Math.Min(_nz/ 2, 50);

			int spsize =xscp*yscp*zscp;
            nisb = new int[spsize];
            ixsbtosr = new int[8 * spsize];
            iysbtosr = new int[8 * spsize];
            izsbtosr = new int[8 * spsize];
			
			// The super-block count never exceeds the model's node count on that axis.
			nxsup = System.Math.Min( _model.nx, xscp);
			nysup = System.Math.Min( _model.ny,yscp );
			nzsup = System.Math.Min( _model.nz, zscp);

			
			// Each super block spans an equal share of the full grid width. For example, nx = 100
			// with xsiz = 2 over 20 blocks gives 10.
			xsizsup = System.Convert.ToDouble(_model.nx)*_model.xsiz / nxsup;
			ysizsup = System.Convert.ToDouble( _model.ny)*_model.ysiz / nysup;
			zsizsup = System.Convert.ToDouble( _model.nz)*_model.zsiz / nzsup;

			// Moves from the first node centre to the grid's lower edge, then in by half a super
			// block, so xmnsup is the centre of the first super block.
			xmnsup =_model.xmn  - 0.5*_model.xsiz +0.5*xsizsup;
			ymnsup =_model.ymn  - 0.5*_model.ysiz+0.5*ysizsup;
			zmnsup =_model.zmn  - 0.5*_model.zsiz+0.5*zsizsup;
			
			}
		/// <summary>
		/// Takes the same steps as the array overload below, applied to Lists.
		/// </summary>
		private void Srch_oct(double[] x, double[] y, double[] z, double[] xyzloc,
                               List<int> datclose, List<double> tmp, ref int numberClose, out int informedCount)
		{
			 /* Find which of 8 octants that each close sample is in. Delete
                * extra samples in each octant.
				*/
		
			int j=0;
			int k;
			int l;
			int maxnok;
			int[] nums = new int[8];
			for ( j=0; j<8;j++) nums[j]=0;

			  maxnok =  8 * noct;
			  k = 0;
			
			for (l = 0; l < numberClose; l++) 
			{
				j = System.Convert.ToInt32(datclose[l]);
			
				double unsh = tmp[l];
			
			
				double hx = x[j] - xyzloc[0];
				double hy = y[j] - xyzloc[1];
				int ind;

				if ((z[j] - xyzloc[2]) >= 0.0d)
				{
					ind = 3;
				
					if ((hx <= 0.0) && (hy > 0.0)) ind = 0;

					if ((hx > 0.0) && (hy >= 0.0)) ind = 1;

					if ((hx < 0.0) && (hy <= 0.0)) ind = 2;
				}
				else
				{
					ind = 7;
					if ((hx <= 0.0) && (hy > 0.0)) ind = 4;

					if ((hx > 0.0) && (hy >= 0.0)) ind = 5;

					if ((hx < 0.0) && (hy <= 0.0)) ind = 6;
				}			
				nums[ind] = nums[ind] + 1;
			
				if (nums[ind] <= noct)
				{
					k = k + 1;
				
					datclose[k-1]= j;
					tmp[k-1] = unsh;

					if (k == maxnok) break;
				}			
			}

			numberClose =k;
			
			// get the number of actual octants used!
			informedCount = 0;
			for (j = 0; j < 8; j ++)
			{
				if (nums[j] >= minoct)informedCount++;
			}
		}
		/// <summary>
		/// Assigns each close sample to one of eight octants around xyzloc and keeps at most noct
		/// per octant. It compacts datclose and tmp in place while keeping the nearest-first order.
		/// </summary>
		private void Srch_oct(double[] x, double[] y, double[] z, double[] xyzloc,
                               double[] datclose, double[] tmp, ref int numberClose, out int informedCount)
		{
			/* Find which of 8 octants that each close sample is in. Delete
                * extra samples in each octant.
				*/			
			int j = 0;
			int k;
			int l;
			int maxnok;
			int[] nums=new int[8];
			for(j=0;j<8; j++) nums[j]=0;

			 maxnok =8*noct;
			 k=0;
			
	for(l=0;l<numberClose; l++)
				{
					j=System.Convert.ToInt32(datclose[l]);
				
					double unsh = tmp[l];
				
					double hx=x[j]-xyzloc[0];
					double hy=y[j]-xyzloc[1];
					int ind;

					// Samples at or above the centre's z go to octants 0–3 and the rest to 4–7.
					// Within each group the quadrant comes from the signs of hx and hy; when both
					// are zero the sample falls into 3 or 7.
					if( (z[j] - xyzloc[2]) >= 0.0d) 
					{
						ind = 3;
					
						if( (hx <=0.0)&&(hy >0.0) ) ind=0;

						if( (hx >0.0)&&(hy >=0.0) ) ind=1;

						if( (hx <0.0)&&(hy <=0.0) ) ind=2;
					}
					else
					{
						ind=7;
						if( (hx <=0.0)&&(hy >0.0) ) ind=4;

						if( (hx >0.0)&&(hy >=0.0) ) ind=5;

						if( (hx <0.0)&&(hy <=0.0) ) ind=6;
					}			
				nums[ind]=nums[ind]+1;
				
				// Writing at k-1 never overtakes the read index l, since k ≤ l+1, so compaction in
				// place loses nothing still unread.
				if(nums[ind]<=noct) 
				{
					k=k+1;
					
					datclose[k-1]=j;
					tmp[k-1]=unsh;

					// Stops once 8*noct samples are kept, the most all octants can hold.
					if( k==maxnok) break;
				}			
				}		
			numberClose=k;
			
			// get the number of actual octants used!
			informedCount =0;
			// nums counts every sample seen before the loop ended, kept or not. When minoct is 0
			// all 8 octants count as informed.
			for(j = 0; j < 8; j ++)
			{
				if (nums[j] >= minoct)informedCount++;
			}
		}
        #endregion
    }
}
