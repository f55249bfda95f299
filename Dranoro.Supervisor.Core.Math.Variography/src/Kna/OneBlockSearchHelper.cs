/*
 * Speeds up finding the samples near a location by binning them into a coarse grid of super blocks
 * laid over the block model. The constructor sizes the grid from the BlockHelper and builds an
 * anisotropic search structure. Setsupr counts and sorts the samples by super block, and Picksup
 * lists the super-block offsets that can reach within the search range. Srchsupr needs both to
 * have run: it gathers in-range samples into datclose and tmp, the buffers it shares with the
 * octant pass. That pass runs only if noct is raised above zero after construction.
 */
using System;
using Dranoro.Supervisor.Core.Math.Utils;
using Dranoro.Supervisor.Core.Math.Variography.Gslib;

namespace Dranoro.Supervisor.Core.Math.Variography.Kna
{
    public class OneBlockSearchHelper
    {
        #region Fields

        public int ndhmax;
        public int ndmin;
        public int ndmax;
        /// <summary>
        /// Maximum number of samples kept per octant. Initialise sets it to 0, which makes Srchsupr
        /// skip the octant pass.
        /// </summary>
        public int noct;

        /// <summary>
        /// After Setsupr, entry b holds the sample count of super blocks 0 through b.
        /// </summary>
        private int[] nisb;
        /// <summary>
        /// Offsets, in super blocks, of the neighbours worth searching; Picksup fills the first
        /// nsbtosr entries.
        /// </summary>
        private int[] ixsbtosr;  // previously was ixsbtosr[216]
        private int[] iysbtosr;   // same again
        private int[] izsbtosr;     // same again
        private int nsbtosr;

        /// <summary>
        /// Super blocks per axis; cell (ix, iy, iz) has linear index ix + iy·nxsup +
        /// iz·nxsup·nysup.
        /// </summary>
        private int nxsup;
        private int nysup;
        private int nzsup;

        /// <summary>
        /// Centre of the first super block on each axis; the three sizes follow.
        /// </summary>
        private double xmnsup;
        private double ymnsup;
        private double zmnsup;
        private double xsizsup;
        private double ysizsup;
        private double zsizsup;

        /// <summary>
        /// Indices of the samples found by Srchsupr, stored as doubles and kept in step with tmp.
        /// </summary>
        public double[] datclose;
        /// <summary>
        /// Holds each sample's super-block index during Setsupr, then squared search distances
        /// during Srchsupr.
        /// </summary>
        private double[] tmp;
        /// <summary>
        /// Scratch offsets written by Picksup.
        /// </summary>
        private double dx;
        private double dy;
        private double dz;

        private readonly BlockHelper _block;
        /// <summary>
        /// Only its Range1 and rotation coefficients drive the search.
        /// </summary>
        private GslibStructure _searchParams;
        #endregion

        public OneBlockSearchHelper(KnaSearchParams searchParams, BlockHelper block)
        {
            _block = block;
            Initialise(searchParams);
        }

        // building super block search data structures
        public void Setsupr(int nsec, ref double[] x, ref double[] y, ref double[] z, ref double[] vr, ref double[] record)
        {
            // how large should super block be?
            int np = vr.Length;
            // Both buffers are sized to the current sample count on every call.
            tmp = new double[np];
            datclose = new double[np];

            // initialise the super block index
            for (int i = 0; i < nxsup * nysup * nzsup; i++)
            {
                // Counts restart at zero, so a repeated call rebuilds the index.
                nisb[i] = 0;
            }

            // first, go through and count up the number of samples in each
            // super block

            for (int i = 0; i < np; i++)
            {
                // A sample outside the grid gets a negative index and ends the method at once,
                // before the sort and the running sum.
                int ix = KnaGslibHelper.Getindx(nxsup, xmnsup, xsizsup, x[i]);
                int iy = KnaGslibHelper.Getindx(nysup, ymnsup, ysizsup, y[i]);
                int iz = KnaGslibHelper.Getindx(nzsup, zmnsup, zsizsup, z[i]);
                if (ix < 0 || iy < 0 || iz < 0) return;

                // With nxsup 4 and nysup 3, cell (1, 2, 1) has index 1 + 8 + 12 = 21.
                int iii = ix + iy * nxsup + iz * nxsup * nysup;
                tmp[i] = (double)iii;
                nisb[iii] = nisb[iii] + 1;
            }

            // sort by super block index
            int nd = 5 + nsec;
            // Sorting on the super-block index makes each super block's samples one contiguous
            // run, which Srchsupr walks through nisb. The arrays passed by ref come back in this
            // new order.
            KnaGslibHelper.Dsortem(0, np - 1, ref tmp, nd, ref x, ref y, ref z, ref vr, ref record, ref Dummy.dum_g, ref Dummy.dum_h);

            for (int i = 0; i < nxsup * nysup * nzsup - 1; i++)
            {
                // Running sum: per-block counts {2, 0, 3} become {2, 2, 5}. Block b's samples then
                // run from nisb[b−1] to nisb[b] − 1, and block 0's start at index 0.
                nisb[i + 1] = nisb[i] + nisb[i + 1];
            }
        }

        /// <summary>
        /// Collects every sample whose anisotropic squared distance from xyzloc is at most Range1²,
        /// leaving indices in datclose and distances in tmp with numberClose valid entries.
        /// informedCount stays 0 unless the octant pass runs. A location outside the grid returns
        /// nothing. x, y and z must be in the order Setsupr left them.
        /// </summary>
        public void Srchsupr(double[] x, double[] y, double[] z, double[] xyzloc,
           out int numberClose, out int informedCount)
        {
            Point3d xyzLoc = new Point3d(xyzloc[0], xyzloc[1], xyzloc[2]);
            Point3d drlocb = new Point3d();

            // how many close samples?
            numberClose = 0;
            informedCount = 0;

            // array to store what hole the point was in (for sectors search)
            int[] idata = new int[8];

            // which super block does this block belong to?
            int ix = KnaGslibHelper.Getindx(nxsup, xmnsup, xsizsup, xyzloc[0]);
            int iy = KnaGslibHelper.Getindx(nysup, ymnsup, ysizsup, xyzloc[1]);
            int iz = KnaGslibHelper.Getindx(nzsup, zmnsup, zsizsup, xyzloc[2]);
            if (ix < 0 || iy < 0 || iz < 0) return;

            // loop over all the super blocks which might contain samples and 
            // search within them
            double r1sq = _searchParams.Range1 * _searchParams.Range1;
            // Each precomputed offset is applied to the location's super block, and offsets that
            // land outside the grid are skipped.
            for (int i = 0; i < nsbtosr; i++)
            {
                int iix = ix + ixsbtosr[i];
                int iiy = iy + iysbtosr[i];
                int iiz = iz + izsbtosr[i];

                if (iix >= 0 && iix < nxsup
                    && iiy >= 0 && iiy < nysup
                    && iiz >= 0 && iiz < nzsup)
                {

                    int index = iix + iiy * nxsup + iiz * nxsup * nysup;
                    int ii;
                    int ncnt;
                    // ii starts one before the block's run because it is incremented before each
                    // use.
                    if (index == 0)
                    {
                        ncnt = nisb[index];
                        ii = -1;
                    }
                    else
                    {
                        ncnt = nisb[index] - nisb[index - 1];
                        ii = nisb[index - 1] - 1;
                    }

                    // does it contain any samples?
                    for (int j = 0; j < ncnt; j++)
                    {
                        ii = ii + 1;
                        double d = GslibUtils.Sqdist(xyzloc[0] - x[ii], xyzloc[1] - y[ii], xyzloc[2] - z[ii],
                                          _searchParams.RotationMatrix);
                        // The anisotropy is folded into the coefficients, so comparing against
                        // Range1² tests the whole search ellipsoid.
                        if (d > r1sq)
                            continue;
                        numberClose = numberClose + 1;
                        tmp[numberClose - 1] = d;
                        datclose[numberClose - 1] = (double) ii;
                    }
                }
            }
            // The results are ordered on tmp so that the octant pass meets the samples nearest
            // first.
            KnaGslibHelper.Dsortem(0, numberClose - 1, ref tmp, 1, ref datclose, ref Dummy.dum_c, ref Dummy.dum_d, ref Dummy.dum_e, ref Dummy.dum_f, ref Dummy.dum_g, ref Dummy.dum_h);
            if (noct <= 0)
                return;

            // do a full octant search
            Srch_oct(x, y, z, xyzloc, ref numberClose, out informedCount);
        }

        /// <summary>
        /// Lists every offset (ii, j, k) for which the squared anisotropic distance between the
        /// closest corners of the origin super block and the offset super block is under Range1².
        /// It needs the grid and search structure from construction, and must run before Srchsupr.
        /// </summary>
        public void Picksup()
        { // do not change variable names
            double dxv = 0;
            double dyv = 0;
            double dzv = 0;
            double sdmax = 0;
            int ii, j, k, ic, jc, kc, m, n, o;
            double d2min;

            // initialize 
            nsbtosr = 0;
            double r1sq = _searchParams.Range1*_searchParams.Range1;

            // loop over all the admissible super blocks
            for (ii = -(nxsup - 1); ii <= (nxsup - 1); ii++)
            {
                for (j = -(nysup - 1); j <= (nysup - 1); j++)
                {
                    for (k = -(nzsup - 1); k <= (nzsup - 1); k++)
                    {
                        // initialise
                        dxv = ii * xsizsup;
                        dyv = j * ysizsup;
                        dzv = k * zsizsup;
                        d2min = 9.99999999E+08;

                        // loop over all the points in the 2x2x2 cube as this block
                        for (ic = -1; ic <= 1; ic++)
                            for (jc = -1; jc <= 1; jc++)
                                for (kc = -1; kc <= 1; kc++)
                                    for (m = -1; m <= 1; m++)
                                        for (n = -1; n <= 1; n++)
                                            for (o = -1; o <= 1; o++)
                                            {
                                                // Zero steps are skipped, so only the eight ±1
                                                // corners of each block are paired, giving 64 pairs
                                                // per offset.
                                                if (ic == 0 || jc == 0 || kc == 0 || m == 0 || n == 0 || o == 0)
                                                    continue;
                                                // im is −2, 0 or 2, so dx moves the offset by −1, 0
                                                // or +1 super-block widths, which measures the gap
                                                // between corners of the two blocks.
                                                double im = Convert.ToDouble(ic) - Convert.ToDouble(m);
                                                double jn = Convert.ToDouble(jc) - Convert.ToDouble(n);
                                                double ko = Convert.ToDouble(kc) - Convert.ToDouble(o);
                                                dx = im * 0.5 * xsizsup + dxv;
                                                dy = jn * 0.5 * ysizsup + dyv;
                                                dz = ko * 0.5 * zsizsup + dzv;

                                                sdmax = GslibUtils.Sqdist(dx, dy, dz, _searchParams.RotationMatrix);
                                                if (sdmax < d2min)
                                                    d2min = sdmax;
                                            }
                        // is this admissible?
                        if (d2min < r1sq)
                        {
                            // Accepted offsets are appended. At most
                            // (2nxsup−1)(2nysup−1)(2nzsup−1) can be accepted, which fits within
                            // the 8·isizsup slots.
                            ixsbtosr[nsbtosr] = ii;
                            iysbtosr[nsbtosr] = j;
                            izsbtosr[nsbtosr] = k;
                            nsbtosr++;
                        }
                    }
                }
            }
        }

        #region Private methods

        /// <summary>
        /// Copies the sample limits, turns octant search off and sizes the grid, then builds the
        /// search structure. Its type and sill are not read by the search.
        /// </summary>
        private void Initialise(KnaSearchParams searchParams)
        {
            // minimum number of nearest samples
            ndmin = searchParams.MinSamples;
            // maximum number of nearest samples
            ndmax = searchParams.MaxSamples;
            // search with no sectors
            noct = 0;
            // maximum number of samples from one drill hole
            ndhmax = searchParams.MaxSamplesPerDrillHole;

            // set the super block search parameters
            SetSbtosrParm();

            // create the gslib structure
            GslibStructureType type = GslibStructureType.Spherical;
            double sill = 0.0;

            _searchParams = new GslibStructure(type, sill,
                                                searchParams.SearchAngle1,
                                                searchParams.SearchAngle2,
                                                searchParams.SearchAngle3,
                                                searchParams.SearchRange1,
                                                searchParams.SearchRange2,
                                                searchParams.SearchRange3);
        }

        /// <summary>
        /// Each axis gets half its block count in super blocks, capped at 50, or 1 if it has a
        /// single block; 30 blocks of size 10 give 15 super blocks of size 20.
        /// </summary>
        private void SetSbtosrParm()
        {
            int nxsupr = 1;
            if (_block.nx > 1)
            {
                nxsupr = System.Math.Min(_block.nx / 2, 50);
            }
            int nysupr = 1;
            if (_block.ny > 1)
            {
                nysupr = System.Math.Min(_block.ny / 2, 50);
            }
            int nzsupr = 1;
            if (_block.nz > 1)
            {
                nzsupr = System.Math.Min(_block.nz / 2, 50);
            }
            int isizsup = (int)(nxsupr * nysupr * nzsupr);

            nisb = new int[isizsup];
            ixsbtosr = new int[8 * isizsup];
            iysbtosr = new int[8 * isizsup];
            izsbtosr = new int[8 * isizsup];

            // define a super block grid of size about 50x50x50 
            nxsup = System.Math.Min(_block.nx, nxsupr);
            nysup = System.Math.Min(_block.ny, nysupr);
            nzsup = System.Math.Min(_block.nz, nzsupr);
            xsizsup = Convert.ToDouble(_block.nx) * _block.xsiz / nxsup;
            ysizsup = Convert.ToDouble(_block.ny) * _block.ysiz / nysup;
            zsizsup = Convert.ToDouble(_block.nz) * _block.zsiz / nzsup;
            // set min and max limits on the super block grids
            xmnsup = _block.xmn - 0.5 * _block.xsiz + 0.5 * xsizsup;
            ymnsup = _block.ymn - 0.5 * _block.ysiz + 0.5 * ysizsup;
            zmnsup = _block.zmn - 0.5 * _block.zsiz + 0.5 * zsizsup;
        }

        /// <summary>
        /// Keeps at most noct samples from each of eight octants around xyzloc. Kept entries are
        /// compacted in place in datclose and tmp, in their existing order, and the scan stops once
        /// 8·noct are kept. numberClose becomes the kept count.
        /// </summary>
        private void Srch_oct(double[] x, double[] y, double[] z, double[] xyzloc,
            ref int numberClose, out int informedCount)
        {
            int ic, i, iq, maxoc, j;
            int[] nsec = new int[8];

            // init to 0
            for (ic = 0; ic < 8; ic++)
            {
                nsec[ic] = 0;
            }

            maxoc = 8 * noct;
            j = 0;

            for (iq = 0; iq < numberClose; iq++)
            {
                // obviously not the right way to do it, 
                // but there are bigger fish to fry
                i = Convert.ToInt32(datclose[iq]);
                double distance = tmp[iq];
                double dx = x[i] - xyzloc[0];
                double dy = y[i] - xyzloc[1];
                double dz = z[i] - xyzloc[2];

                // determine which octant the point is in
                if (dz < 0.0)
                {
                    // Negative dz selects octants 4 to 7, and dx and dy then pick the quadrant. A
                    // sample with dx = dy = 0 falls through to 3 or 7.
                    ic = 7;
                    if (dx <= 0.0 && dy > 0.0) ic = 4;
                    if (dx > 0.0 && dy >= 0.0) ic = 5;
                    if (dx < 0.0 && dy <= 0.0) ic = 6;
                }
                else
                {
                    ic = 3;
                    if (dx <= 0.0 && dy > 0.0) ic = 0;
                    if (dx > 0.0 && dy >= 0.0) ic = 1;
                    if (dx < 0.0 && dy <= 0.0) ic = 2;
                }

                // The count rises before the limit check, so an octant is informed even if all its
                // samples were dropped. With noct 2, the third sample in an octant is skipped.
                nsec[ic] = nsec[ic] + 1;

                // take no more than the max from an octant
                if (nsec[ic] <= noct)
                {
                    j++;
                    datclose[j - 1] = i;
                    tmp[j - 1] = distance;

                    // if we've reached the max, get out
                    if (j == maxoc)
                        break;
                }
            }

            // return the number of informed octants
            numberClose = j;
            informedCount = 0;
            for (int jj = 0; jj < 8; jj++)
            {
                if (nsec[jj] > 0)
                    informedCount++;
            }
        }

        #endregion
    }
}
