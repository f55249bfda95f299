/*
 * Finds the neighbours used to estimate each node of a simulation grid whose domain nodes are
 * listed in the model's irockKJI. Original data are binned into a coarse super-block grid: Setsupr
 * sorts the data by block and keeps running counts, Picksup lists the block offsets that can reach
 * within the search range, and Srchsupr then scans only those blocks and trims the hits by octant.
 * Already simulated nodes come instead from a covariance-ordered offset table that Ctable builds
 * and Srchnd walks. The constructor sizes everything, but Picksup, Setsupr and Ctable must run
 * before the two searches can use their results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dranoro.Supervisor.Core.Math.Variography.Kna;
using Dranoro.Supervisor.Core.Math.Variography.Sgs;
using Dranoro.Supervisor.Core.Math.Variography.Gslib;
using Dranoro.Supervisor.Core.Math.Utils;

namespace Dranoro.Supervisor.Core.Math.Variography.Sgs
{
    public class MultivariateSgsSearchHelper
    {
        #region Variables

        /// <summary>
        /// A sim value at or below this marks a node with no value yet, and Srchnd skips such
        /// nodes.
        /// </summary>
        public const double UNEST_CONST = -99.0;

        // First pass
        public int ndhmax;
        public int ndmax;
        public int ndmin;

        public int sstrat;

        // Number of data per octant
        public int minoct;
        /// <summary>
        /// Maximum data or nodes kept per octant; Initialise replaces the default of 100 with
        /// MaxPerOctant, and zero or less turns octant limits off in both searches. minoct, above,
        /// is the count an octant needs before Srch_oct adds it to informedCount.
        /// </summary>
        public int noct = 100;
        public int minoctInform;
        

        // Sample to search
        public int[] nisb;
        /// <summary>
        /// Offsets, in super blocks, of every block Picksup finds within search range; nsbtosr says
        /// how many are valid. The 8 times block count size always suffices because
        /// (2a-1)(2b-1)(2c-1) is less than 8abc. nisb, above, holds per-block counts that Setsupr
        /// turns into running totals.
        /// </summary>
        public int[] ixsbtosr;
        public int[] iysbtosr;
        public int[] izsbtosr;
        public int nsbtosr;
        /// <summary>
        /// Super-block grid, set by SetSbtosrParm: block counts per axis, centre of the first block
        /// (xmnsup and its partners) and block sizes, chosen so the blocks tile the whole model
        /// grid.
        /// </summary>
        public int nxsup;
        public int nysup;
        public int nzsup;
        public double xmnsup;
        public double ymnsup;
        public double zmnsup;
        public double xsizsup;
        public double ysizsup;
        public double zsizsup;

        // For Multigrid search
        public bool isMulti;
        public int nmult;

        // Second pass
        public int maxnod;
        /// <summary>
        /// Chance that Srchnd accepts each eligible node; NextDouble returns values below 1, so 1.0
        /// accepts every node. Initialise replaces it with ProbAcceptance.
        /// </summary>
        public double prob = 1.0;
        /// <summary>
        /// Number of valid entries in ixnode, iynode and iznode after Ctable, that is, offsets
        /// inside the search radius.
        /// </summary>
        public int nlooku;
        /// <summary>
        /// Half-widths of the covariance table in grid cells; the constructor caps each by the
        /// parameter value, the search range in cells and the domain extent.
        /// </summary>
        public int nctx;
        public int ncty;
        public int nctz;
        public int nxyz;
        /// <summary>
        /// Table sizes of 2n+1 per axis, plus the xy layer size and the total, set by CtableSize;
        /// Ctable packs an offset as iz*MAXCXY + iy*MAXCTX + ix.
        /// </summary>
        public int MAXCTX;
        public int MAXCTY;
        public int MAXCTZ;
        public int MAXCXY;
        public int MAXXYZ;
        /// <summary>
        /// Covariance for each cell offset, indexed by offset plus half-width, so CovTab[nctx,
        /// ncty, nctz] holds the zero offset.
        /// </summary>
        public double[,,] CovTab;
        /// <summary>
        /// Table indices of the nlooku in-range offsets in decreasing covariance order; subtracting
        /// nctx, ncty and nctz gives the signed cell offset.
        /// </summary>
        public int[] ixnode;
        public int[] iynode;
        public int[] iznode;
        /// <summary>
        /// Replaced by the model's Seed in the constructor and used once to create _rand.
        /// </summary>
        public int seed = 11111;
        /// <summary>
        /// Product _nx*_ny*_nz from CalDomainSize; Ctable copies it into nxyz.
        /// </summary>
        public int tmpnxyz;
        /// <summary>
        /// Domain extent in cells from CalDomainSize, at least 1 on each axis.
        /// </summary>
        public int _nx;
        public int _ny;
        public int _nz;
        private MultivariateSgsModelHelper _model;
        /// <summary>
        /// Search ellipsoid built in Initialise; its Range1 and RotationMatrix drive the distance
        /// tests in Picksup, Srchsupr and Ctable.
        /// </summary>
        private GslibStructure _searchParams;
        private int MAXKR1;
        private int MAXKR2;

        // Not changed
        private double[] dum = new double[1];
        /// <summary>
        /// Created on first use by Srchnd from seed.
        /// </summary>
        private Random _rand;

        #endregion

        #region Constructors

        public MultivariateSgsSearchHelper(SgsSearchParams searchParams ,MultivariateSgsModelHelper model)
        {
            // _model must be set first, because CalDomainSize, SetSbtosrParm and both searches
            // read it.
            this._model = model;
            // Calculate the Simulation domain size
            this.CalDomainSize(_model);
            
            // Search ranges in whole cells; Convert.ToInt32 rounds to nearest with ties to even,
            // so a range of 25 over cell size 10 gives 2.5, rounded to 2.
            var dispX = System.Convert.ToInt32(searchParams.SearchRange1 / _model.xsiz);
            var dispY = System.Convert.ToInt32(searchParams.SearchRange2 / _model.ysiz);
            var dispZ = System.Convert.ToInt32(searchParams.SearchRange3 / _model.zsiz);

            // Example: Nctx 15, range 100 over cell size 10 (10 cells) and _nx 8 give nctx 8, so
            // the table spans 17 cells in x.
            nctx = System.Math.Min(System.Math.Min(searchParams.Nctx, dispX), _nx);
            ncty = System.Math.Min(System.Math.Min(searchParams.Ncty, dispY), _ny);
            nctz = System.Math.Min(System.Math.Min(searchParams.Nctz, dispZ), _nz);

            this.seed = this._model.Seed;

            // Initialise needs _nx, _ny and _nz from CalDomainSize, and CtableSize needs the nct
            // values just computed, so this order matters.
            Initialise(searchParams);
            CtableSize(_model);
         }

        #endregion

        #region Methods

        /// <summary>
        /// Bins the data into super blocks and sorts x, y, z and vr in place by block, so the
        /// caller's arrays come back reordered; afterwards nisb[j] is the number of data in blocks
        /// 0 through j, which Srchsupr uses to find each block's slice.
        /// </summary>
        public void Setsupr(int nsec, ref double[] x, ref double[] y, ref double[] z, ref double[] vr)
        {
            int ind;
            int dataNumber = vr.Length;
            double[] order = new double[dataNumber];

            int nsup = nxsup * nysup * nzsup;

            // Counts are cleared because nisb still holds running totals from any earlier call.
            for (int j = 0; j < nsup; j++)
            {
                this.nisb[j] = 0;
            }

            //Reset dataset
            //Recalculate data location and used in sorting algorithm to bin data to sectors
            for (int i = 0; i < dataNumber; i++)
            {
                double x_ptr = x[i];
                double y_ptr = y[i];
                double z_ptr = z[i];

                // Do not consider data outside the grid system
                int nix_ptr = KnaGslibHelper.Getindx(this.nxsup, this.xmnsup, this.xsizsup, x_ptr);
                int niy_ptr = KnaGslibHelper.Getindx(this.nysup, this.ymnsup, this.ysizsup, y_ptr);
                int niz_ptr = KnaGslibHelper.Getindx(this.nzsup, this.zmnsup, this.zsizsup, z_ptr);
                if (nix_ptr < 0 || niy_ptr < 0 || niz_ptr < 0)
                    return;

                // Blocks are numbered with x fastest: with nxsup 4 and nysup 3, block (1, 2, 0) is
                // 1 + 2*4 = 9.
                ind = nix_ptr + (niy_ptr) * nxsup + (niz_ptr) * nxsup * nysup;

                // Allocate sample to a sector and index the array 
                order[i] = System.Convert.ToDouble(ind);
                this.nisb[ind] = this.nisb[ind] + 1;
            }

            // Sort by sector index
            int iv = 4 + nsec;
            // Sorting on the block number makes each block's data contiguous while x, y, z and vr
            // stay aligned.
            KnaGslibHelper.Dsortem(0, dataNumber - 1, ref order, iv, ref x, ref y, ref z, ref vr, ref dum, ref dum, ref dum);


            // Find the cumulate
            for (int i = 0; i < nsup - 1; i++)
            {
                // Example: counts 2, 0, 3 become 2, 2, 5, so block 2's data sit at sorted
                // positions 2 to 4.
                this.nisb[i + 1] = nisb[i] + nisb[i + 1];
            }
        }

        /// <summary>
        /// Returns in datclose the indexes, as doubles, of data inside the search ellipsoid around
        /// xyzloc, closest first, after octant trimming when noct is positive; numberClose counts
        /// them and informedCount counts octants reaching minoct. Picksup and Setsupr must have run
        /// on the same x, y and z. When Getindx gives a negative block index, it returns with
        /// datclose null and both counts zero.
        /// </summary>
        public void Srchsupr(double[] x, double[] y, double[] z, double[] xyzloc,
            out double[] datclose, out int numberClose, out int informedCount)
        {
            int ii;         // Interpolation data index
            int nd = 0;     // Number of current close data
            int jj;         // Grid index

            List<double> search_tmp = new List<double>();
            List<double> simvalue_tmp = new List<double>();

            numberClose = 0;
            informedCount = 0;
            datclose = null;

            int ix = KnaGslibHelper.Getindx(this.nxsup, this.xmnsup, this.xsizsup, xyzloc[0]);
            int iy = KnaGslibHelper.Getindx(this.nysup, this.ymnsup, this.ysizsup, xyzloc[1]);
            int iz = KnaGslibHelper.Getindx(this.nzsup, this.zmnsup, this.zsizsup, xyzloc[2]);

            if (ix < 0 || iy < 0 || iz < 0)
                return;

            // Squared major range; Sqdist with the rotation matrix is compared against it, so the
            // test follows the anisotropic ellipsoid.
            double h_squared = this._searchParams.Range1 * _searchParams.Range1;

            // Find number of close data
            for (int j = 0; j < nsbtosr; j++)
            {
                int iix = ix + ixsbtosr[j];
                int iiy = iy + iysbtosr[j];
                int iiz = iz + izsbtosr[j];
                if (iix >= 0 && iix < nxsup &&
                    iiy >= 0 && iiy < nysup &&
                    iiz >= 0 && iiz < nzsup)
                {
                    jj = iix + iiy * nxsup + iiz * nxsup * nysup;
                    if (jj == 0)
                        nd = nisb[jj];
                    else
                        nd = nisb[jj] - nisb[jj - 1]; // number of data in each sector
                }
            }

            nd = 0;
            // Each listed offset names a neighbouring block; offsets that land off the super-block
            // grid are skipped.
            for (int j = 0; j < nsbtosr; j++)
            {
                int iix = ix + ixsbtosr[j];
                int iiy = iy + iysbtosr[j];
                int iiz = iz + izsbtosr[j];
                if (iix >= 0 && iix < nxsup &&
                    iiy >= 0 && iiy < nysup &&
                    iiz >= 0 && iiz < nzsup)
                {
                    jj = iix + iiy * nxsup + iiz * nxsup * nysup;
                    // ii starts one before the block's first sorted position because it is
                    // incremented before each use; for block 0 that is -1.
                    if (jj == 0)
                    {
                        nd = nisb[jj];
                        ii = -1;
                    }
                    else
                    {
                        nd = nisb[jj] - nisb[jj - 1]; // number of data in each sector
                        ii = nisb[jj - 1] - 1;
                    }

                    // Cacluate squared distance
                    for (int i = 0; i < nd; i++)
                    {
                        ii = ii + 1;
                        double h = GslibUtils.Sqdist(xyzloc[0] - x[ii], xyzloc[1] - y[ii], xyzloc[2] - z[ii], _searchParams.RotationMatrix);
                        // Inclusive test, so a datum exactly on the ellipsoid surface is kept.
                        if (h <= h_squared)
                        {
                            numberClose = numberClose + 1;
                            search_tmp.Add(h);
                            // Indexes are stored as doubles so Dsortem can carry them alongside
                            // the distances.
                            simvalue_tmp.Add(ii);
                        }
                    }
                }
            }

            // As the sorting is by sector, we need here also the sorting by distance in order
            // to apply the octant search
            // Sort data according to distance
            double[] simvalue_tmp_ordered = search_tmp.ToArray();
            datclose = simvalue_tmp.ToArray();
            search_tmp.Clear();
            simvalue_tmp.Clear();
            // Sorts the distances ascending and carries the indexes with them, so the octant pass
            // keeps the nearest data in each octant.
            KnaGslibHelper.Dsortem(0, numberClose - 1, ref simvalue_tmp_ordered, 1, ref datclose, ref dum, ref dum, ref dum, ref dum, ref dum, ref dum);

            // With noct zero or less every hit stays and informedCount remains 0.
            if (noct > 0) // If octant search
                Srch_oct(x, y, z, xyzloc, datclose, simvalue_tmp_ordered, ref numberClose, out informedCount);
            
            simvalue_tmp_ordered = null;
        }

        /// <summary>
        /// Fills ixsbtosr, iysbtosr and izsbtosr with every super-block offset whose two blocks
        /// could hold points closer than the search radius, so Srchsupr never scans a block that
        /// cannot contain a hit. It needs SetSbtosrParm and _searchParams from Initialise and must
        /// run before Srchsupr.
        /// </summary>
        public void Picksup()
        {
            double closest_h;
            double hsqd;

            this.nsbtosr = 0;
            double r_squared = _searchParams.Range1 * _searchParams.Range1;

            // Travers systematically away from the grid node
            for (int k = -(this.nxsup - 1); k <= (this.nxsup - 1); k++)
            {
                // Together with the k and m loops, offsets run from -(n-1) to n-1 on each axis,
                // enough to reach from any block to any other.
                for (int l = -(this.nysup - 1); l <= (this.nysup - 1); l++)
                {
                    for (int m = -(this.nzsup - 1); m <= (this.nzsup - 1); m++)
                    {
                        closest_h = 9.99999999e+8;
                        for (int i = -1; i <= 1; i = i + 2)
                        {
                            for (int j = -1; j <= 1; j = j + 2)
                            {
                                for (int o = -1; o <= 1; o = o + 2)
                                {
                                    for (int p = -1; p <= 1; p = p + 2)
                                    {
                                        // i - p is -2, 0 or 2, so dx1 takes k-1, k and k+1 block
                                        // widths, the corner-to-corner x separations of two blocks
                                        // k apart; y and z are built the same way, and the
                                        // smallest squared distance over all combinations is kept.
                                        double dx1 = (System.Convert.ToDouble(k) + 0.5 * (i - p)) * this.xsizsup;
                                        for (int q = -1; q <= 1; q = q + 2)
                                        {
                                            double dy1 = (System.Convert.ToDouble(l) + 0.5 * (j - q)) * this.ysizsup;
                                            for (int o1 = -1; o1 <= 1; o1 = o1 + 2)
                                            {
                                                double dz1 = (System.Convert.ToDouble(m) + 0.5 * (o - o1)) * this.zsizsup;
                                                hsqd = GslibUtils.Sqdist(dx1, dy1, dz1, this._searchParams.RotationMatrix);
                                                if (hsqd < closest_h)
                                                    closest_h = hsqd;
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Classify the grid cell to see if it refledcts the search neighbourhood
                        if (closest_h < r_squared)
                        {
                            // Only offsets whose closest separation is strictly inside the radius
                            // are listed, unlike the inclusive test Srchsupr applies to data.
                            this.ixsbtosr[nsbtosr] = k;
                            this.iysbtosr[nsbtosr] = l;
                            this.izsbtosr[nsbtosr] = m;
                            this.nsbtosr = this.nsbtosr + 1;
                        }
                    }
                }
            }
        }
                      
        /// <summary>
        /// Fills CovTab with the covariance of _vario for every cell offset up to nct cells on each
        /// axis, then lists the offsets inside the search radius in ixnode, iynode and iznode from
        /// highest to lowest covariance for Srchnd to walk. It relies on CtableSize from the
        /// constructor and on the model's cell sizes.
        /// </summary>
        public void Ctable(MultivariateSgsModelHelper model ,GslibVariogram _vario)
        {
            // Tiny distance weight, so that among equal covariances the closer offset sorts first.
            double eps = 0.000000001;
            double[] b = new double[3];
            double cmax;
            double RSTAR = this._searchParams.Range1 * _searchParams.Range1; //changing range to be square for the point distance hsqd below

            nxyz = tmpnxyz;

            // Re_check the size of CTABLE arrays once using
            double[] temp = new double[MAXXYZ];
            double[] index = new double[MAXXYZ];
            
            // Initialise the CTABLE array to all zeros
            for (int k = 0; k < (2 * nctz + 1); k++)
            {
                for (int j = 0; j < (2 * ncty + 1); j++)
                {
                    for (int i = 0; i < (2 * nctx + 1); i++)
                    {
                        CovTab[i, j, k] = 0.0;
                    }
                }
            }

            nlooku = 0;
            for (int ix = -nctx; ix <= nctx; ix++)
            {
                // Offsets become distances through the model's cell sizes; iix shifts -nctx..nctx
                // to array index 0..2*nctx.
                double dx = System.Convert.ToDouble(ix) * model.xsiz;
                int iix = nctx + ix;

                for (int iy = -ncty; iy <= ncty; iy++)
                {
                    double dy = System.Convert.ToDouble(iy) * model.ysiz;
                    int iiy = ncty + iy;

                    for (int iz = -nctz; iz <= nctz; iz++)
                    {
                        double dz = System.Convert.ToDouble(iz) * model.zsiz;
                        int iiz = nctz + iz;

                        GslibUtils.PointCovariance(_vario, b, new[] { dx, dy, dz }, out cmax, out CovTab[iix, iiy, iiz]);

                        double hsqd = GslibUtils.Sqdist(dx, dy, dz, this._searchParams.RotationMatrix);
                        if (hsqd <= RSTAR)
                        {
                            nlooku = nlooku + 1;
                            // Negated so an ascending sort puts the highest covariance first, with
                            // eps*hsqd added; covariance 0.8 at squared distances 4 and 9 gives
                            // keys -0.8 + 4e-9 and -0.8 + 9e-9, so the nearer offset leads.
                            temp[nlooku - 1] = -(CovTab[iix, iiy, iiz] - eps * hsqd);
                            // Packed table position; nlooku cannot exceed MAXXYZ, the number of
                            // offsets visited, so temp and index are large enough.
                            index[nlooku - 1] = iiz * MAXCXY + iiy * MAXCTX + iix;
                        }
                    }
                }
            }

            // Sort storing indexes as we go along
            KnaGslibHelper.Dsortem(0, nlooku - 1, ref temp, 1, ref index, ref dum, ref dum, ref dum, ref dum, ref dum, ref dum);

            for (int i = 0; i < nlooku; i++)
            {
                int isav = System.Convert.ToInt32(index[i]);

                // Unpacks the position: with MAXCTX 5 and MAXCXY 25, 37 gives k1 1, j1 2, i1 2.
                int k1 = System.Convert.ToInt32(isav / MAXCXY);
                int j1 = System.Convert.ToInt32((isav - k1 * MAXCXY) / MAXCTX);
                int i1 = isav - k1 * MAXCXY - j1 * MAXCTX;

                iznode[i] = k1;
                iynode[i] = j1;
                ixnode[i] = i1;
            }
        }

        /// <summary>
        /// Collects already simulated grid nodes near node _Ixyz, most correlated first, by walking
        /// the Ctable lookup. A node is taken if it lies inside the model grid, is found in
        /// irockKJI, has a sim value above UNEST_CONST, fits its octant quota and passes the random
        /// acceptance test. The outputs hold each node's lookup entry, coordinates and value,
        /// trimmed to ncnode; sim is indexed in step with irockKJI.
        /// </summary>
        public void Srchnd(int[] _Ixyz, double[] sim, out int[] icnode, out double[] cnodex, out double[] cnodey, out double[] cnodez, out double[] cnodev, out int ncnode)
        {
            // Search backwards through the octant search array
            ncnode = 0;
            int iix, jjy, kkz;
            // One Random, seeded once, is shared across calls so that the acceptance sequence
            // continues from block to block.
            Random rand = this._rand ?? (this._rand = new Random(this.seed));
            int[] sumoct = new int[8];
            int irocksize = this._model.irockKJI.Length;
            icnode = null;
            cnodex = null;
            cnodey = null;
            cnodez = null;
            cnodev = null;

            // At most maxnod + 1 nodes are accepted, and never more than the lookup table holds
            int nodeCapacity = System.Math.Max(0, System.Math.Min(nlooku, this.maxnod + 1));
            // The loop starts at entry 1, so at most nlooku - 1 nodes can arrive, which keeps
            // ncnode within these buffers.
            double[] cnodex_local = new double[nodeCapacity];
            double[] cnodey_local = new double[nodeCapacity];
            double[] cnodez_local = new double[nodeCapacity];
            double[] cnodev_local = new double[nodeCapacity];
            int[] icnode_local = new int[nodeCapacity];
            
            
            // Entry 0 is skipped; when the largest covariance is at zero lag, that entry is the
            // node itself.
            for (int i = 1; i < nlooku; i++)
            {
                if (ncnode > this.maxnod)
                    break;
                // Lookup entries store table indices, so subtracting the half-width gives the
                // signed cell offset added to the node's indices.
                int iix1 = _Ixyz[0] + System.Convert.ToInt32(ixnode[i] - nctx);
                int jjy1 = _Ixyz[1] + System.Convert.ToInt32(iynode[i] - ncty);
                int kkz1 = _Ixyz[2] + System.Convert.ToInt32(iznode[i] - nctz);

                if (iix1 >= 0 && jjy1 >= 0 && kkz1 >=0 &&
                   iix1 <= (_model.nx - 1) && jjy1 <= (_model.ny - 1) && kkz1 <= (_model.nz - 1))
                {
                    // Linear node number with i fastest, compared against the entries of irockKJI.
                    int cnode = (int)(iix1 + jjy1 * _model.nx + kkz1 * _model.nxy);

                    // The equality test that follows checks that Locate landed on this very node,
                    // so grid nodes not listed in irockKJI are rejected.
                    int Ldim_find_offset = GslibUtils.Locate(_model.irockKJI, irocksize, 0, irocksize - 1, cnode);
                   
                    if (_model.irockKJI[Ldim_find_offset] == cnode && sim[Ldim_find_offset] > UNEST_CONST)
                    {
                        if (noct > 0)
                        {
                            // Offsets here are node minus neighbour, the opposite sign of the
                            // data-minus-location offsets in Srch_oct, so the octant numbers of
                            // the two searches face opposite ways.
                            iix = _Ixyz[0] - iix1;
                            jjy = _Ixyz[1] - jjy1;
                            kkz = _Ixyz[2] - kkz1;

                            int iq;
                            // kkz of zero or more selects octants 0 to 3 and negative kkz 4 to 7;
                            // the three tests cannot overlap, and a zero x and y offset falls to
                            // octant 3 or 7.
                            if (kkz > -1)
                            {
                                iq = 3;
                                if (iix <= 0 && jjy > 0)
                                    iq = 0;
                                if (iix > 0 && jjy >= 0)
                                    iq = 1;
                                if (iix < 0 && jjy <= 0)
                                    iq = 2;
                            }
                            else
                            {
                                iq = 7;
                                if (iix <= 0 && jjy > 0)
                                    iq = 4;
                                if (iix > 0 && jjy >= 0)
                                    iq = 5;
                                if (iix < 0 && jjy <= 0)
                                    iq = 6;
                            }

                            // The quota counts nodes reaching this point, so nodes later refused
                            // by the random test still use up octant slots.
                            sumoct[iq] = sumoct[iq] + 1;
                            if (sumoct[iq] > noct)
                                continue;
                        }
                        // Check if this block should be informed or can be omitted due to probability
                        if (rand.NextDouble() <= this.prob)
                        {
                            //   Accept this node, increment the data counter and initialise the new weight
                            icnode_local[ncnode] = i;
                            // Coordinates are the grid origin plus index times cell size on each
                            // axis.
                            cnodex_local[ncnode] = _model.xmn + System.Convert.ToDouble(iix1) * _model.xsiz;
                            cnodey_local[ncnode] = _model.ymn + System.Convert.ToDouble(jjy1) * _model.ysiz;
                            cnodez_local[ncnode] = _model.zmn + System.Convert.ToDouble(kkz1) * _model.zsiz;
                            cnodev_local[ncnode] = sim[Ldim_find_offset];

                            ncnode = ncnode + 1;
                        }
                    }
                }
            }

            // Outputs are copied to exact-length arrays, so callers can use Length as the node
            // count.
            icnode = new int[ncnode];
            cnodex = new double[ncnode];
            cnodey = new double[ncnode];
            cnodez = new double[ncnode];
            cnodev = new double[ncnode];

            for(int i = 0; i < ncnode; i++)
            {
                icnode[i] = icnode_local[i];
                cnodex[i] = cnodex_local[i];
                cnodey[i] = cnodey_local[i];
                cnodez[i] = cnodez_local[i];
                cnodev[i] = cnodev_local[i];
            }
        }

        #endregion 

        #region Private Methods
        /// <summary>
        /// Converts the first and last entries of irockKJI to i, j, k with IxyzPoint and takes the
        /// absolute index differences, at least 1, as the domain extent. Example: first (2, 5, 0)
        /// and last (10, 3, 4) give _nx 8, _ny 2, _nz 4 and tmpnxyz 64. An empty irockKJI throws at
        /// the first read.
        /// </summary>
        private void CalDomainSize(MultivariateSgsModelHelper model)
        {
            int i1, j1, k1, i2, j2, k2;
            double init = model.irockKJI[0];
            int ls = model.irockKJI.Length - 1;
            double  last = model.irockKJI[ls];

            model.IxyzPoint(System.Convert.ToInt32(init), out i1, out j1, out k1);
            model.IxyzPoint(System.Convert.ToInt32(last), out i2, out j2, out k2);

            this._nx = System.Math.Max(System.Math.Abs(i2 - i1), 1);
            this._ny = System.Math.Max(System.Math.Abs(j2 - j1), 1);
            this._nz = System.Math.Max(System.Math.Abs(k2 - k1), 1);

            this.tmpnxyz = _nx * _ny * _nz;
        }

        /// <summary>
        /// Each axis spans -n..n cells, hence 2n+1; ixnode, iynode and iznode are sized to the
        /// whole table so Ctable can list every offset.
        /// </summary>
        private void CtableSize(MultivariateSgsModelHelper model)
        {
            MAXCTX = this.nctx * 2 + 1;
            MAXCTY = this.ncty * 2 + 1;
            MAXCTZ = this.nctz * 2 + 1;
            MAXCXY = this.MAXCTX * this.MAXCTY;
            MAXXYZ = this.MAXCTX * this.MAXCTY * this.MAXCTZ;
            CovTab = new double[MAXCTX, MAXCTY, MAXCTZ];
            ixnode = new int[MAXXYZ];
            iynode = new int[MAXXYZ];
            iznode = new int[MAXXYZ];
        }

        /// <summary>
        /// Copies the search settings, then lays out the super blocks and builds the search
        /// ellipsoid; SetSbtosrParm reads the domain extent and _model.
        /// </summary>
        private void Initialise(SgsSearchParams searchParams)
        {
            // Set search parameters
            this.ndmin = searchParams.MinSamples;
            this.ndmax = searchParams.MaxSamples;

            this.maxnod = searchParams.MaxNod;
            this.prob = searchParams.ProbAcceptance;
            this.sstrat = searchParams.SearchStrategy;
            this.isMulti = searchParams.MultigridSearch;
            this.nmult = searchParams.Nmult;

            this.minoct = searchParams.MinPerOctant;
            this.noct = searchParams.MaxPerOctant;
            this.minoctInform = searchParams.MinOctantInform;

            // Set counts
            MAXKR1 = searchParams.MaxSamples + searchParams.MaxNod + 1;
            MAXKR2 = MAXKR1 * MAXKR1;

            SetSbtosrParm();

            // This class reads only Range1 and RotationMatrix from the structure built here.
            GslibStructureType s_type = GslibStructureType.Spherical;
            double nugget = 0;
            _searchParams = new GslibStructure(s_type, nugget, searchParams.SearchAngle1, searchParams.SearchAngle2, searchParams.SearchAngle3,
                        searchParams.SearchRange1, searchParams.SearchRange2, searchParams.SearchRange3);
        }

        /// <summary>
        /// Sets the super-block grid: half the domain extent per axis with integer division, capped
        /// at 50 and at least 1, then limited to the model grid size. Blocks tile the full model
        /// grid, so block size is grid length over count and xmnsup is the first block's centre.
        /// Example: _nx 120, nx 100, xsiz 10, xmn 5 give 50 blocks of 20 with xmnsup 5 - 5 + 10 =
        /// 10.
        /// </summary>
        private void SetSbtosrParm()
        {
            int nxsup_tmp = 1;
            if (this._nx > 1)
                nxsup_tmp = System.Math.Min((this._nx / 2), 50);

            int nysup_tmp = 1;
            if (this._ny > 1)
                nysup_tmp = System.Math.Min((this._ny / 2), 50);

            int nzsup_tmp = 1;
            if (this._nz > 1)
                nzsup_tmp = System.Math.Min((this._nz / 2), 50);

            int nsup = nxsup_tmp * nysup_tmp * nzsup_tmp;

            // Arrays are sized from the counts before the model-size cap, which are never smaller,
            // so they always fit the final grid.
            this.nisb = new int[nsup];
            this.ixsbtosr = new int[8 * nsup];
            this.iysbtosr = new int[8 * nsup];
            this.izsbtosr = new int[8 * nsup];

            this.nxsup = System.Math.Min(_model.nx, nxsup_tmp);
            this.nysup = System.Math.Min(_model.ny, nysup_tmp);
            this.nzsup = System.Math.Min(_model.nz, nzsup_tmp);
            this.xsizsup = System.Convert.ToDouble(_model.nx) * _model.xsiz / this.nxsup;
            this.ysizsup = System.Convert.ToDouble(_model.ny) * _model.ysiz / this.nysup;
            this.zsizsup = System.Convert.ToDouble(_model.nz) * _model.zsiz / this.nzsup;
            this.xmnsup = _model.xmn - 0.5 * _model.xsiz + 0.5 * this.xsizsup;
            this.ymnsup = _model.ymn - 0.5 * _model.ysiz + 0.5 * this.ysizsup;
            this.zmnsup = _model.zmn - 0.5 * _model.zsiz + 0.5 * this.zsizsup;
        }
        
        /// <summary>
        /// List-based twin of the array overload below, applying the same octant trimming to lists.
        /// </summary>
        private void Srch_oct(double[] x, double[] y, double[] z, double[] xyzloc,
            List<int> datclose, List<double> tmp, ref int numberClose, out int informedCount)
        {
            double dx;      // Difference in distance
            double dy;
            double dh;      // Squared distance
            int ic;         // Octant number
            int id;         // Data index
            int[] num = new int[8];     // Working data array
            int noct_tmp;
            int ndt;        // Counter of data

            //  Intialise the local octant counters and trim the search
            for (int ii = 0; ii < 8; ii++)
                num[ii] = 0;

            noct_tmp = 8 * noct;
            ndt = 0;


            // Trim the search to only points
            for (int i = 0; i < numberClose; i++)
            {
                id = System.Convert.ToInt32(datclose[i]);
                dh = tmp[i];

                dx = x[id] - xyzloc[0];
                dy = y[id] - xyzloc[1];

                if ((z[id] - xyzloc[2]) >= 0.0)
                {
                    if (dx <= 0 && dy > 0)
                        ic = 0;
                    else if (dx > 0 && dy >= 0)
                        ic = 1;
                    else if (dx < 0 && dy <= 0)
                        ic = 2;
                    else
                        ic = 3;
                }
                else
                {
                    if (dx <= 0 & dy > 0)
                        ic = 4;
                    else if (dx > 0 && dy >= 0)
                        ic = 5;
                    else if (dx < 0 && dy <= 0)
                        ic = 6;
                    else
                        ic = 7;
                }

                num[ic] = num[ic] + 1;

                // If there are too many in this octant, don't include
                if (num[ic] <= noct)
                {
                    ndt = ndt + 1;
                    datclose[ndt - 1] = id;
                    tmp[ndt - 1] = dh;
                    if (ndt == noct_tmp)
                        break;
                }
            }

            numberClose = ndt;

            informedCount = 0;
            for (int i = 0; i < 8; i++)
            {
                if (num[i] >= minoct)
                    informedCount = informedCount + 1;
            }
        }

        /// <summary>
        /// Keeps at most noct data per octant around xyzloc, compacting datclose and tmp in place
        /// in their existing distance order so the nearest per octant survive, and stops once
        /// 8*noct are kept. informedCount is the number of octants whose count, including data over
        /// the quota, reaches minoct.
        /// </summary>
        private void Srch_oct(double[] x, double[] y, double[] z, double[] xyzloc,
            double[] datclose, double[] tmp, ref int numberClose, out int informedCount)
        {
            double dx;      // Difference in distance
            double dy;
            double dh;      // Squared distance
            int ic;         // Octant number
            int id;         // Data index
            int[] num = new int[8];     // Working data array
            int noct_tmp;
            int ndt;        // Counter of data

            //  Intialise the local octant counters and trim the search
            for (int ii = 0; ii < 8; ii++)
                num[ii] = 0;

            noct_tmp = 8 * noct;
            ndt = 0;

            
            // Trim the search to only points
            for (int i = 0; i < numberClose; i++)
            {
                id = System.Convert.ToInt32(datclose[i]);
                dh = tmp[i];

                dx = x[id] - xyzloc[0];
                dy = y[id] - xyzloc[1];

                // Octants 0 to 3 take data level with or above xyzloc and 4 to 7 those below;
                // within each half the signs of dx and dy choose the quadrant, and a datum
                // directly above or below goes to 3 or 7.
                if ((z[id] - xyzloc[2]) >= 0.0)
                {
                    if (dx <= 0 && dy > 0)
                        ic = 0;
                    else if (dx > 0 && dy >= 0)
                        ic = 1;
                    else if (dx < 0 && dy <= 0)
                        ic = 2;
                    else
                        ic = 3;
                }
                else
                {
                    if (dx <= 0 && dy > 0)
                        ic = 4;
                    else if (dx > 0 && dy >= 0)
                        ic = 5;
                    else if (dx < 0 && dy <= 0)
                        ic = 6;
                    else
                        ic = 7;
                }

                // Example with noct 2: a third datum in octant 1 raises num[1] to 3 and is
                // dropped, yet it still counts toward informedCount.
                num[ic] = num[ic] + 1;

                // If there are too many in this octant, don't include
                if (num[ic] <= noct)
                {
                    ndt = ndt + 1;
                    // ndt never exceeds i + 1, so each write lands on a slot that has already been
                    // read.
                    datclose[ndt - 1] = id;
                    tmp[ndt - 1] = dh;
                    if (ndt == noct_tmp)
                        break;
                }
            }

            numberClose = ndt;

            informedCount = 0;
            for( int i = 0; i < 8; i++)
            {
                if (num[i] >= minoct)
                    informedCount = informedCount + 1;
            }

        }

        #endregion





    }
}
