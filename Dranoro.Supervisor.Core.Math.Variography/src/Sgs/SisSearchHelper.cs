/*
 * Finds conditioning neighbours for a gridded simulation in two ways. Sample data are bucketed
 * into a coarse superblock grid: Setsupr sorts the data by superblock and stores running counts in
 * nisb, Picksup lists the superblock offsets that can reach within the anisotropic search range,
 * and Srchsupr combines both to return in-range samples sorted by distance, optionally thinned per
 * octant. Previously simulated nodes are found through Ctable, which fills covariances and a list
 * of grid offsets sorted by falling covariance, and Srchnd, which walks that list around a node.
 * Each search reads what its setup call built, so those calls must come first.
 */
namespace Dranoro.Supervisor.Core.Math.Variography.Sgs
{
    using System;
    using System.Collections.Generic;

    using Dranoro.Supervisor.Core.Math.Variography.Gslib;
    using Dranoro.Supervisor.Core.Math.Variography.Kna;

    public class SisSearchHelper
    {
        /// <summary>
        /// Simulated values at or below this marker count as not yet simulated, so Srchnd skips
        /// those nodes.
        /// </summary>
        public const double UNEST_CONST = -99;

        public int ndhmax;

        public int ndmax;

        public int ndmin;

        public int sstrat;

        public int minoct;

        public int minoctInform;

        /// <summary>
        /// Per-superblock sample counts, which Setsupr turns into running totals: entry k holds the
        /// number of sorted samples in superblocks 0 through k, so superblock k spans positions
        /// nisb[k-1] to nisb[k]-1.
        /// </summary>
        public int[] nisb;

        /// <summary>
        /// Superblock offsets in x, with iysbtosr and izsbtosr for y and z, filled by Picksup; only
        /// the first nsbtosr entries are valid.
        /// </summary>
        public int[] ixsbtosr;

        public int[] iysbtosr;

        public int[] izsbtosr;

        public int nsbtosr;

        /// <summary>
        /// Superblock counts per axis, set in SetSbtosrParm; a superblock's flat index is x +
        /// y*nxsup + z*nxsup*nysup.
        /// </summary>
        public int nxsup;

        public int nysup;

        public int nzsup;

        /// <summary>
        /// Centre of the first superblock along each axis.
        /// </summary>
        public double xmnsup;

        public double ymnsup;

        public double zmnsup;

        public double xsizsup;

        public double ysizsup;

        public double zsizsup;

        /// <summary>
        /// Upper bound on the number of simulated nodes Srchnd returns.
        /// </summary>
        public int maxnod;

        public bool isMulti;

        public int nmult;

        /// <summary>
        /// Number of valid entries in ixnode, iynode and iznode, set by Ctable.
        /// </summary>
        public int nlooku;

        /// <summary>
        /// Half-widths of the covariance table in grid cells; offsets run from -nctx to nctx.
        /// </summary>
        public int nctx;

        public int ncty;

        public int nctz;

        public int nxyz;

        /// <summary>
        /// Full table widths, 2*nctx+1 and so on; MAXCXY and MAXXYZ are their products, used to
        /// pack and unpack offsets.
        /// </summary>
        public int MAXCTX;

        public int MAXCTY;

        public int MAXCTZ;

        public int MAXCXY;

        public int MAXXYZ;

        /// <summary>
        /// Covariance per table cell and per structure, indexed by the offset shifted by nctx, ncty
        /// and nctz so indices start at zero.
        /// </summary>
        public double[,,,] CovTab;

        /// <summary>
        /// Shifted table offsets in order of falling covariance; Srchnd subtracts the half-widths
        /// to get grid offsets.
        /// </summary>
        public int[] ixnode;

        public int[] iynode;

        public int[] iznode;

        /// <summary>
        /// Per-sample flag from DataAtnode telling whether the sample sits on a grid node.
        /// </summary>
        public bool[] atnode;

        public double[] DataOnNode;

        // from model parameter
        private SisModelHelper _model;

        private GslibStructure _searchParams;

        /// <summary>
        /// One-element placeholder passed in place of the sort's unused companion arrays.
        /// </summary>
        private double[] dum = new double[1];

        /// <summary>
        /// Created on first use in Srchnd from seed and kept for later calls.
        /// </summary>
        private Random _rand;

        private int MAXKR1;

        private int MAXKR2;

        /// <summary>
        /// Product of _nx, _ny and _nz from CalDomainSize; Ctable copies it into nxyz.
        /// </summary>
        public int tmpnxyz;

        /// <summary>
        /// Grid-cell span between the first and last entries of irockKJI along each axis, at least
        /// 1; used to clip the table half-widths.
        /// </summary>
        public int _nx;

        public int _ny;

        public int _nz;

        /// <summary>
        /// Maximum samples or nodes kept per octant; zero or less turns octant filtering off in
        /// Srchsupr and Srchnd.
        /// </summary>
        public int noct = 10;
        public int seed = 11111;

        /// <summary>
        /// Acceptance probability for each candidate node in Srchnd; at 1 every candidate passes,
        /// because NextDouble is always below 1.
        /// </summary>
        public double prob = 1;
        /// <summary>
        /// Order matters: CalDomainSize must run before the half-widths are clipped, Initialise
        /// builds the superblock layout from _model, and CtableSize sizes the tables from the
        /// clipped half-widths. Each half-width is the smallest of the configured value, the search
        /// range in cells and the domain span; for example SearchRange1 100 with xsiz 5 gives 20
        /// cells, and with Nctx 51 and _nx 9 nctx ends up 9.
        /// </summary>
        public SisSearchHelper(SisSearchParams searchParams, SisModelHelper model)
        {
            this._model = model;
            this.CalDomainSize(this._model);
            var _mc1 = Convert.ToInt32(searchParams.SearchRange1 / this._model.xsiz);
            var _mc2 = Convert.ToInt32(searchParams.SearchRange2 / this._model.ysiz);
            var _mc3 = Convert.ToInt32(searchParams.SearchRange3 / this._model.zsiz);

            this.nctx = Math.Min(Math.Min(searchParams.Nctx, _mc1), this._nx);
            this.ncty = Math.Min(Math.Min(searchParams.Ncty, _mc2), this._ny);
            this.nctz = Math.Min(Math.Min(searchParams.Nctz, _mc3), this._nz);
            this.seed = this._model.Seed;
            this.Initialise(searchParams);
            this.CtableSize(this._model);
        }

        /// <summary>
        /// With strategy 1 every sample is flagged as on a node; with strategy 0 a sample is
        /// flagged only when it lies within 0.0001 of the node whose indices Getindx returns.
        /// </summary>
        public void DataAtnode(ref double[] x, ref double[] y, ref double[] z, ref double[] vr)
        {
            this.atnode = new bool[x.Length];
            for (int i = 0; i < x.Length; i++)
            {
                int ix = KnaGslibHelper.Getindx(this._model.nx, this._model.xmn, this._model.xsiz, x[i]);
                int iy = KnaGslibHelper.Getindx(this._model.ny, this._model.ymn, this._model.ysiz, y[i]);
                int iz = KnaGslibHelper.Getindx(this._model.nz, this._model.zmn, this._model.zsiz, z[i]);
                double xcomp = this._model.xmn + (Convert.ToDouble(ix) * this._model.xsiz);
                double ycomp = this._model.ymn + (Convert.ToDouble(iy) * this._model.ysiz);
                double zcomp = this._model.zmn + (Convert.ToDouble(iz) * this._model.zsiz);
                // Sum of absolute coordinate differences to that node. Example: xmn 2.5, xsiz 5
                // and x 7.5 give ix 1, node coordinate 7.5 and difference 0 along x.
                double descomp = Math.Abs(xcomp - x[i]) + Math.Abs(ycomp - y[i]) + Math.Abs(zcomp - z[i]);
                atnode[i] = false;
                if (this.sstrat == 1)
                {
                    atnode[i] = true;
                }

                if (this.sstrat == 0 && descomp <= 0.0001)
                {
                    atnode[i] = true;
                }
            }
        }

        // Set up superblock search informaiton data point is in
        public void Setsupr(int nsec, ref double[] x, ref double[] y, ref double[] z, ref double[] vr)
        {
            // Buckets the samples by superblock: each sample's superblock index is counted in nisb
            // and stored as its sort key, then the coordinate and value arrays are sorted together
            // by that key so each superblock's samples become contiguous.
            int ix, iy;
            var nd = vr.Length;
            double[] order = new double[nd];

            // Counts are cleared first so repeated calls start from zero.
            for (ix = 0; ix < nxsup * nysup * nzsup; ix++)
            {
                this.nisb[ix] = 0;
            }

            for (ix = 0; ix < nd; ix++)
            {
                var ind = KnaGslibHelper.Getindx(this.nxsup, this.xmnsup, this.xsizsup, x[ix]);
                var iyind = KnaGslibHelper.Getindx(this.nysup, this.ymnsup, this.ysizsup, y[ix]);
                var izind = KnaGslibHelper.Getindx(this.nzsup, this.zmnsup, this.zsizsup, z[ix]);
                if (ind < 0 || iyind < 0 || izind < 0)
                {
                    return;
                }

                // iy is reused here as the flat superblock index.
                iy = ind + (iyind * this.nxsup) + (izind * this.nxsup * this.nysup);
                order[ix] = Convert.ToDouble(iy);
                this.nisb[iy] = this.nisb[iy] + 1;
            }

            var ns = 4 + nsec;
            // Sorting by superblock index makes each superblock's samples contiguous, which the
            // running totals below rely on.
            KnaGslibHelper.Dsortem(0, nd - 1, ref order, ns, ref x, ref y, ref z, ref vr, ref this.dum, ref this.dum, ref this.dum);

            // Turns counts into running totals. Example: counts 2, 0, 3 become 2, 2, 5, so
            // superblock 2 covers sorted positions 2 to 4.
            for (ix = 0; ix < (this.nxsup * this.nysup * this.nzsup) - 1; ix++)
            {
                this.nisb[ix + 1] = this.nisb[ix] + this.nisb[ix + 1];
            }
        }

        /*
           optimized searches for the closest data
               Inputs:
                   x,y,z    - data coordinates
                   xyzloc     - coordinates of search center
               Outputs:
                   datclose     -data within search, not bounded by the max per octant  
                   numberClose  - total number of closest after filtered by max per octant in datclose
                   informedCount - number of informed octant
               subGrids index, Samples links
            */
        public void Srchsupr(double[] x, double[] y, double[] z,  double[] xyzloc, out double[] datclose, out int numberClose, out int informedCount)
        {
            // The search centre's superblock is located first; if any of its indices is negative
            // the method returns with datclose null and both counts zero.
            numberClose = 0;
            informedCount = 0;
            int ix, iy, iz, k;
            datclose = null;
            double sqdst;
            List<double> _dists = new List<double>();
            List<double> _locations = new List<double>();
            var ind = KnaGslibHelper.Getindx(this.nxsup, this.xmnsup, this.xsizsup, xyzloc[0]);
            var iyind = KnaGslibHelper.Getindx(this.nysup, this.ymnsup, this.ysizsup, xyzloc[1]);
            var izind = KnaGslibHelper.Getindx(this.nzsup, this.zmnsup, this.zsizsup, xyzloc[2]);
            if (ind < 0 || iyind < 0 || izind < 0)
            {
                return;
            }

            // Squared distances from Sqdist are compared with Range1 squared; Sqdist gets the
            // search rotation matrix, so the cut-off follows the rotated search frame.
            var hsqd = this._searchParams.Range1 * this._searchParams.Range1;

            iy = 0;
            for (k = 0; k < this.nsbtosr; k++)
            {
                var tempx = ind + this.ixsbtosr[k];
                var tempy = iyind + this.iysbtosr[k];
                var tempz = izind + this.izsbtosr[k];
                // Offsets that land outside the superblock grid are skipped.
                if (tempx >= 0 && tempx < this.nxsup && tempy >= 0 && tempy < this.nysup && tempz >= 0 && tempz < this.nzsup)
                {
                    ix = tempx + (tempy * this.nxsup) + (tempz * this.nxsup * this.nysup);

                    // The first superblock has no predecessor in nisb, so its samples start at
                    // position 0; otherwise they start at nisb[ix-1]. iz starts one before the
                    // first position because it is incremented before each use.
                    if (ix == 0)
                    {
                        iy = this.nisb[ix];
                        iz = -1;
                    }
                    else
                    {
                        iy = this.nisb[ix] - this.nisb[ix - 1];
                        iz = this.nisb[ix - 1] - 1;
                    }

                    for (var i = 0; i < iy; i++)
                    {
                        iz++;

                        sqdst = GslibUtils.Sqdist(xyzloc[0] - x[iz], xyzloc[1] - y[iz], xyzloc[2] - z[iz], this._searchParams.RotationMatrix);
                        if (sqdst > hsqd)
                        {
                            continue;
                        }

                        numberClose++;
                        _dists.Add(sqdst);
                        _locations.Add(iz);
                    }
                }
            }

            // output distance and location     
            var tmp = _dists.ToArray();
            // Positions are kept as doubles so they can be sorted alongside the distances.
            datclose = _locations.ToArray();
            _dists.Clear();
            _locations.Clear();

            // Sorts by ascending squared distance, carrying the sample positions along, so the
            // nearest come first; the octant filter depends on this order.
            KnaGslibHelper.Dsortem(0, numberClose - 1, ref tmp, 1, ref datclose, ref this.dum, ref this.dum, ref this.dum, ref this.dum, ref this.dum, ref this.dum);
            // With noct zero or negative every in-range sample is kept and informedCount stays 0.
            if (this.noct <= 0)
            {
                return;
            }
            this.Srch_oct(x, y, z,  xyzloc, datclose, tmp, ref numberClose, out informedCount);
            tmp = null;
        }

        /*
         * Builds the list of super block offsets that lie within the search range
         */
        public void Picksup()
        {
            // The offset list is reset, so each call rebuilds it from scratch.
            var tt = 0.0;
            this.nsbtosr = 0;
            double closest;

            var hsqd = this._searchParams.Range1 * this._searchParams.Range1;
            // Offsets cover every possible pair of superblocks, from -(n-1) to n-1 per axis.
            for (var ix = -(this.nxsup - 1); ix <= this.nxsup - 1; ix++)
            {
                for (var iy = -(this.nysup - 1); iy <= this.nysup - 1; iy++)
                {
                    for (var iz = -(this.nzsup - 1); iz <= this.nzsup - 1; iz++)
                    {
                        closest = 9.99999999e+08;
                        for (int i = -1; i <= 1; i += 2)
                        {
                            for (var j = -1; j <= 1; j += 2)
                            {
                                for (var k = -1; k <= 1; k += 2)
                                {
                                    for (var l = -1; l <= 1; l += 2)
                                    {
                                        // (i - l) * 0.5 is -1, 0 or 1, so the x gap is ix-1, ix or
                                        // ix+1 superblock widths; the y and z loops do the same,
                                        // and the smallest squared distance over these
                                        // corner-to-corner gaps is kept as closest.
                                        var xxl = (((i - l) * 0.5) + ix) * this.xsizsup;
                                        for (var oct = -1; oct <= 1; oct += 2)
                                        {
                                            var xyl = (((j - oct) * 0.5) + iy) * this.ysizsup;
                                            for (var loct = -1; loct <= 1; loct += 2)
                                            {
                                                var xzl = (((k - loct) * 0.5) + iz) * this.zsizsup;

                                                tt = GslibUtils.Sqdist(xxl, xyl, xzl, this._searchParams.RotationMatrix);
                                                if (tt < closest)
                                                {
                                                    closest = tt;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // An offset whose closest gap is at or beyond the range cannot hold an
                        // in-range sample and is left out. The offset arrays hold 8 slots per
                        // superblock, more than the (2nxsup-1)(2nysup-1)(2nzsup-1) possible
                        // offsets.
                        if (closest >= hsqd)
                        {
                            continue;
                        }

                        this.ixsbtosr[this.nsbtosr] = ix;
                        this.iysbtosr[this.nsbtosr] = iy;
                        this.izsbtosr[this.nsbtosr] = iz;
                        this.nsbtosr++;
                    }
                }
            }
        }

        /*
            * Parameter Description Type Value Range Condition on Input Measurement Unit
            * xsiz   X block discretization     r              xsiz>0           -    meter
            * ysiz   Y block discretization     r              xsiz>0           -    meter
            * zsiz   Z block discretization     r              zsiz>0           -    meter
            * vario   Variogram structure       structure      -                -    -
            * nx/ny/nz  Number of grid node/block    i              >0               -    -
            * xmn/ymn/zmn Origin of grid node      r              0,+infi          -    meter
            */
        public void Ctable(SisModelHelper block, GslibVariogram[] vario)
        {
            // Tiny weight that makes nearer offsets sort ahead of farther ones with equal
            // covariance.
            var epsLocal = 0.000000001;
            // set origin location
            var localLoc = new double[3];
            localLoc[0] = 0;
            localLoc[1] = 0;
            localLoc[2] = 0;

            double varRef;
            double closest;
            var hsqd = this._searchParams.Range1 * this._searchParams.Range1;
            // nxyz is refreshed from the domain size found in the constructor.
            this.nxyz = this.tmpnxyz;
            var nf = vario.Length; // number of nested structures plus nugget effect
            // Replaces the two-structure table from CtableSize with one sized to the number of
            // structures.
            this.CovTab = new double[this.MAXCTX, this.MAXCTY, this.MAXCTZ, nf];

            // malloc vario table
            var covtabvec = new double[this.MAXXYZ * nf];
            var orderCtable = new double[this.MAXXYZ * nf];

            // Only the structure at index center feeds the lookup list; other structures only fill
            // CovTab. For example 3 structures give center 1, and 4 give 2.
            var center = Math.Max(nf / 2, 1);

            this.nlooku = 0;
            for (int il = 0; il < nf; il++)
            {
                for (int ix = -this.nctx; ix <= this.nctx; ix++)
                {
                    var xc = Convert.ToDouble(ix) * block.xsiz;
                    var chix = this.nctx + ix;
                    for (int iy = -this.ncty; iy <= this.ncty; iy++)
                    {
                        var yc = Convert.ToDouble(iy) * block.ysiz;
                        var chiy = this.ncty + iy;
                        for (int iz = -this.nctz; iz <= this.nctz; iz++)
                        {
                            var zc = Convert.ToDouble(iz) * block.zsiz;
                            var chiz = this.nctz + iz;
                            // covariance x1 x2
                            GslibUtils.PointCovariance(vario[il], localLoc, new[] { xc, yc, zc }, out varRef, out this.CovTab[chix, chiy, chiz, il]);
                            if (il != center)
                            {
                                continue;
                            }

                            // Only offsets inside the anisotropic search range are listed.
                            closest = GslibUtils.Sqdist(xc, yc, zc, this._searchParams.RotationMatrix);
                            if (closest > hsqd)
                            {
                                continue;
                            }

                            this.nlooku++;

                            // The key is the negated covariance plus a small distance term, so an
                            // ascending sort puts the highest covariance first and breaks ties by
                            // distance.
                            covtabvec[this.nlooku - 1] = -(this.CovTab[chix, chiy, chiz, il] - (epsLocal * closest));
                            // Packs the shifted offset into one number. Example: with nctx = ncty
                            // = 1 and nctz = 0, MAXCTX is 3 and MAXCXY 9, so offset (1, -1, 0)
                            // shifts to (2, 0, 0) and packs to 2.
                            orderCtable[this.nlooku - 1] = (chiz * this.MAXCXY) + (chiy * this.MAXCTX) + chix;
                        }
                    }
                }
            }

            KnaGslibHelper.Dsortem(0, this.nlooku - 1, ref covtabvec, 1, ref orderCtable, ref this.dum, ref this.dum, ref this.dum, ref this.dum, ref this.dum, ref this.dum);

            // Unpacks each sorted code back into shifted x, y and z indices; code 2 from the
            // example above gives (2, 0, 0).
            for (int i = 0; i < this.nlooku; i++)
            {
                var tf = Convert.ToInt32(orderCtable[i]);
                var tc = Convert.ToInt32(tf / this.MAXCXY);
                var tb = Convert.ToInt32((tf - (tc * this.MAXCXY)) / this.MAXCTX);
                var ta = tf - (tc * this.MAXCXY) - (tb * this.MAXCTX);

                this.iznode[i] = tc;
                this.iynode[i] = tb;
                this.ixnode[i] = ta;
            }
        }

        /*
            * Search for at most "maxnod" previously simulated nodes around a grid location,
            * using the sorted covariance lookup table and at most "noct" nodes per octant
            * Input parameters:        _Ixyz    - grid indices of the location
            *                          sim      - simulated values
            * Output parameters:
            *                          ncnode   - number of nodes found
            *                          icnode   - their lookup indices
            *                          cnodex,cnodey,cnodez    - coordinates
            *                          cnodev   - values
            * 
        */
        public void Srchnd(int[] _Ixyz, double[] sim, out int[] icnode, out double[] cnodex, out double[] cnodey, out double[] cnodez, out double[] cnodev, out int ncnode)
        {
            // Walks the sorted offsets from the highest covariance down, stopping once maxnod
            // nodes have been collected.
            ncnode = 0;
            int ix, iy, iz;
            // One Random, seeded once, is shared across calls so that the acceptance sequence
            // continues from call to call.
            Random rand = this._rand ?? (this._rand = new Random(this.seed));
            var octr = new int[8];
            // irockKJI lists the flat indices of the domain's nodes; sim is indexed by position in
            // that list.
            var n = this._model.irockKJI.Length;
            icnode = null;
            cnodex = null;
            cnodey = null;
            cnodez = null;
            cnodev = null;
            List<double> tmpX = new List<double>();
            List<double> tmpY = new List<double>();
            List<double> tmpZ = new List<double>();
            List<double> tmpV = new List<double>();
            List<int> tmpI = new List<int>();
            // Starts at 1, skipping the first sorted entry, which is the zero offset (the node
            // itself) when covariance peaks at zero distance.
            for (var i = 1; i < this.nlooku; i++)
            {
                if (ncnode >= this.maxnod)
                {
                    break;
                }

                // Stored indices are shifted, so subtracting the half-width gives the offset from
                // the centre node.
                var igx = _Ixyz[0] + Convert.ToInt32(this.ixnode[i] - this.nctx);
                var igy = _Ixyz[1] + Convert.ToInt32(this.iynode[i] - this.ncty);
                var igz = _Ixyz[2] + Convert.ToInt32(this.iznode[i] - this.nctz);
                // Neighbours outside the grid are skipped.
                if (igx < 0 || igy < 0 || igz < 0 || igx > this._model.nx - 1 || igy > this._model.ny - 1
                    || igz > this._model.nz - 1)
                {
                    continue;
                }

                var ii = igx + (igy * this._model.nx) + (igz * this._model.nxy);

                // Locate searches the sorted irockKJI; unless the found entry equals ii the node
                // is not in the domain, and values at or below UNEST_CONST are not simulated yet;
                // both cases are skipped.
                var igd = GslibUtils.Locate(this._model.irockKJI, n, 0, n - 1, ii);
                if (this._model.irockKJI[igd] != ii || sim[igd] <= UNEST_CONST)
                {
                    continue;
                }

                if (this.noct > 0)
                {
                    var dx = _Ixyz[0] - igx;
                    var dy = _Ixyz[1] - igy;

                    // Nodes whose z index is no greater than the centre's go to octants 0 to 3,
                    // others to 4 to 7, then split by dx and dy, which are centre minus node.
                    // Example: dx 0 and dy 1 give octant 0; dx 0 and dy 0 fall to 3.
                    if (_Ixyz[2] - igz > -1)
                    {
                        ix = 3;
                        if (dx <= 0 && dy > 0)
                        {
                            ix = 0;
                        }

                        if (dx > 0 && dy >= 0)
                        {
                            ix = 1;
                        }

                        if (dx < 0 && dy <= 0)
                        {
                            ix = 2;
                        }
                    }
                    else
                    {
                        ix = 7;
                        if (dx <= 0 && dy > 0)
                        {
                            ix = 4;
                        }

                        if (dx > 0 && dy >= 0)
                        {
                            ix = 5;
                        }

                        if (dx < 0 && dy <= 0)
                        {
                            ix = 6;
                        }
                    }

                    // The octant count rises before the random test, so a rejected node still uses
                    // up octant quota.
                    octr[ix] = octr[ix] + 1;

                    if (octr[ix] > this.noct)
                    {
                        continue;
                    }
                }

                // Random thinning: a node is kept only when NextDouble is at most prob.
                if ((rand.NextDouble()) > this.prob)
                    continue;
                ncnode = ncnode + 1;
                tmpI.Add(i);
                // Coordinates are rebuilt from grid indices, giving node positions rather than
                // sample positions.
                tmpX.Add(this._model.xmn + (Convert.ToDouble(igx) * this._model.xsiz));
                tmpY.Add(this._model.ymn + (Convert.ToDouble(igy) * this._model.ysiz));
                tmpZ.Add(this._model.zmn + (Convert.ToDouble(igz) * this._model.zsiz));
                tmpV.Add(sim[igd]);
            }
            
            icnode = tmpI.ToArray();
            cnodex = tmpX.ToArray();
            cnodey = tmpY.ToArray();
            cnodez = tmpZ.ToArray();
            cnodev = tmpV.ToArray();
        }

        private void CtableSize(SisModelHelper model)
        {
            // Table widths cover offsets from -nctx to nctx; for example nctx 51 gives 103.
            this.MAXCTX = (this.nctx * 2) + 1;
            this.MAXCTY = (this.ncty * 2) + 1;
            this.MAXCTZ = (this.nctz * 2) + 1;
            this.MAXCXY = this.MAXCTX * this.MAXCTY;
            this.MAXXYZ = this.MAXCTX * this.MAXCTY * this.MAXCTZ; // total number of grid nodes in search array

            // Provisional table with two structures; Ctable reallocates it.
            this.CovTab = new double[this.MAXCTX, this.MAXCTY, this.MAXCTZ, 2];
            // Offset lists are sized for every table cell, the most entries Ctable can list.
            this.ixnode = new int[this.MAXXYZ];
            this.iynode = new int[this.MAXXYZ];
            this.iznode = new int[this.MAXXYZ];
        }

        private void CalDomainSize(SisModelHelper model)
        {
            int a, b, c, d, e, f;
            // The first and last entries of irockKJI are taken as the domain's extreme nodes,
            // which relies on the list being in ascending order.
            double min = model.irockKJI[0];
            var maxlen = model.irockKJI.Length - 1;
            double max = model.irockKJI[maxlen];
            model.IxyzPoint(Convert.ToInt32(min), out a, out b, out c);
            model.IxyzPoint(Convert.ToInt32(max), out d, out e, out f);
            // Example: first node (0,0,0) and last node (9,4,2) give spans 9, 4 and 2; a span of 0
            // becomes 1.
            this._nx = Math.Max(Math.Abs(d - a),1);
            this._ny = Math.Max(Math.Abs(e - b),1);
            this._nz = Math.Max(Math.Abs(f - c),1);
            this.tmpnxyz = this._nx * this._ny * this._nz;    // total number of grid nodes in the super block
        }

        private void Initialise(SisSearchParams searchParams)
        {
            // Copies the search limits; must run after _model is set, because SetSbtosrParm reads
            // it.
            this.ndmin = searchParams.MinSamples;
            this.ndmax = searchParams.MaxSamples;
            this.maxnod = searchParams.MaxNod;
            this.sstrat = searchParams.SearchStrategy;
            this.isMulti = searchParams.MultigridSearch;
            this.nmult = searchParams.Nmult;
            this.minoct = searchParams.MinPerOctant;
            this.noct = searchParams.MaxPerOctant;
            this.minoctInform = searchParams.MinOctantInform;
            this.prob = searchParams.ProbAcceptance;
            // MAXKR1 counts samples plus nodes plus one; MAXKR2 is its square.
            this.MAXKR1 = searchParams.MaxSamples + searchParams.MaxNod + 1;
            this.MAXKR2 = this.MAXKR1 * this.MAXKR1;

            this.SetSbtosrParm();
            // A spherical structure with zero sill is built to carry the search ranges and angles;
            // its RotationMatrix and Range1 drive the distance tests in this class.
            var _tmp = GslibStructureType.Spherical;

            double _cc = 0;
            this._searchParams = new GslibStructure(_tmp, _cc, searchParams.SearchAngle1, searchParams.SearchAngle2, searchParams.SearchAngle3, searchParams.SearchRange1, searchParams.SearchRange2, searchParams.SearchRange3);
        }

        // setup blocks - may be too large
        private void SetSbtosrParm()
        {
            // Each axis gets half its node count in superblocks, capped at 50, or 1 when the axis
            // has a single node. Example: nx 30 gives 15.
            var x = 1;
            if (this._model.nx > 1)
            {
                x = Math.Min((int)this._model.nx / 2, 50);
            }

            var y = 1;
            if (this._model.ny > 1)
            {
                y = Math.Min((int)this._model.ny / 2, 50);
            }

            var z = 1;
            if (this._model.nz > 1)
            {
                z = Math.Min((int)this._model.nz / 2, 50);
            }

            var n = x * y * z;

            // Offset arrays get 8 slots per superblock, enough for every offset Picksup can keep.
            this.nisb = new int[n];
            this.ixsbtosr = new int[8 * n];
            this.iysbtosr = new int[8 * n];
            this.izsbtosr = new int[8 * n];

            this.nxsup = Math.Min(this._model.nx, x);
            this.nysup = Math.Min(this._model.ny, y);
            this.nzsup = Math.Min(this._model.nz, z);

            // Superblocks tile the whole grid: 30 nodes of width 5 in 15 superblocks give a
            // superblock width of 10.
            this.xsizsup = Convert.ToDouble(this._model.nx) * this._model.xsiz / this.nxsup;
            this.ysizsup = Convert.ToDouble(this._model.ny) * this._model.ysiz / this.nysup;
            this.zsizsup = Convert.ToDouble(this._model.nz) * this._model.zsiz / this.nzsup;

            // Origin is the grid's lower edge plus half a superblock, the centre of the first
            // superblock; xmn 2.5, xsiz 5 and width 10 give 5.
            this.xmnsup = this._model.xmn - (0.5 * this._model.xsiz) + (0.5 * this.xsizsup);
            this.ymnsup = this._model.ymn - (0.5 * this._model.ysiz) + (0.5 * this.ysizsup);
            this.zmnsup = this._model.zmn - (0.5 * this._model.zsiz) + (0.5 * this.zsizsup);
        }

        /*
            * keeps at most noct of the closest samples per octant
            * and counts the octants holding at least minoct samples
           */
        private void Srch_oct(double[] x, double[] y, double[] z, double[] xyzloc, List<int> datclose, List<double> tmp, ref int numberClose, out int informedCount)
        {
            // Same filtering as the array overload below, on lists instead of arrays.
            int i, j, dx, imax;
            int[] octr = new int[8];
            for (i = 0; i < 8; i++)
            {
                octr[i] = 0;
            }

            // Once 8*noct entries are kept every octant is full, so the scan can stop.
            imax = 8 * this.noct;
            int ii = 0;
            for (int dy = 0; dy < numberClose; dy++)
            {
                i = Convert.ToInt32(datclose[dy]);          // index
                var d = tmp[dy];       // distance

                // define the octant where the samples are
                var x1 = x[i] - xyzloc[0];
                var y1 = y[i] - xyzloc[1];
                if ((z[i] - xyzloc[2]) >= 0)
                {
                    dx = 3;
                    if (x1 <= 0 && y1 > 0)
                    {
                        dx = 0;
                    }

                    if (x1 > 0 && y1 >= 0)
                    {
                        dx = 1;
                    }

                    if (x1 < 0 && y1 <= 0)
                    {
                        dx = 2;
                    }
                }
                else
                {
                    dx = 7;
                    if (x1 <= 0 && y1 > 0)
                    {
                        dx = 4;
                    }

                    if (x1 > 0 && y1 >= 0)
                    {
                        dx = 5;
                    }

                    if (x1 < 0 && y1 <= 0)
                    {
                        dx = 6;
                    }
                }

                octr[dx] = octr[dx] + 1;
                if (octr[dx] <= this.noct)
                {
                    ii++;
                    datclose[ii - 1] = i; // index
                    tmp[ii - 1] = d;  // distance
                    if (ii == imax)
                    {
                        break;
                    }
                }
            }

            numberClose = ii;
            informedCount = 0;
            for (j = 0; j < 8; j++)
            {
                if (octr[j] >= this.minoct)
                {
                    // count the number of informed octant we will need 
                    informedCount = informedCount + 1;
                }
            }
        }

        /*
           * keeps at most noct of the closest samples per octant
           * and counts the octants holding at least minoct samples
          */
        private void Srch_oct(double[] x, double[] y, double[] z, double[] xyzloc, double[] datclose, double[] tmp, ref int numberClose, out int informedCount)
        {
            int i, j, dx, imax;
            int[] octr = new int[8];
            for (i = 0; i < 8; i++)
            {
                octr[i] = 0;
            }

            imax = 8 * this.noct;
            int ii = 0;
            // Entries arrive sorted by distance, so keeping the first noct per octant keeps the
            // nearest ones.
            for (int dy = 0; dy < numberClose; dy++)
            {
                i = Convert.ToInt32(datclose[dy]);          // index
                var d = tmp[dy];       // distance

                // define the octant where the samples are
                var x1 = x[i] - xyzloc[0];
                var y1 = y[i] - xyzloc[1];
                // Octant from the sample's offset from the centre: z at or above the centre goes
                // to 0 to 3, below to 4 to 7, then split by the x and y signs.
                if ((z[i] - xyzloc[2]) >= 0)
                {
                    dx = 3;
                    if (x1 <= 0 && y1 > 0)
                    {
                        dx = 0;
                    }

                    if (x1 > 0 && y1 >= 0)
                    {
                        dx = 1;
                    }

                    if (x1 < 0 && y1 <= 0)
                    {
                        dx = 2;
                    }
                }
                else
                {
                    dx = 7;
                    if (x1 <= 0 && y1 > 0)
                    {
                        dx = 4;
                    }

                    if (x1 > 0 && y1 >= 0)
                    {
                        dx = 5;
                    }

                    if (x1 < 0 && y1 <= 0)
                    {
                        dx = 6;
                    }
                }

                octr[dx] = octr[dx] + 1;
                // Kept entries are moved to the front in place; ii never passes dy, so no unread
                // entry is overwritten.
                if (octr[dx] <= this.noct)
                {
                    ii++;
                    datclose[ii - 1] = i; // index
                    tmp[ii - 1] = d;  // distance
                    if (ii == imax)
                    {
                        break;
                    }
                }
            }

            // numberClose shrinks to the kept count; entries past it are left over from before.
            numberClose = ii;
            informedCount = 0;
            // An octant counts as informed when at least minoct samples were scanned into it,
            // including those beyond the noct limit.
            for (j = 0; j < 8; j++)
            {
                if (octr[j] >= this.minoct)
                {
                    // count the number of informed octant we will need 
                    informedCount = informedCount + 1;
                }
            }
        }
    }
}
