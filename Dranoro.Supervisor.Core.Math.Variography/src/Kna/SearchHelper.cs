/*
 * Finds the samples within an anisotropic search range of a location by binning them into a coarse
 * super-block grid laid over the block model. Construction sizes the grid from the BlockHelper and
 * builds the search structure. Setsupr counts samples per super block and sorts them so that each
 * block's samples are contiguous. Picksup precomputes the neighbouring offsets that can reach
 * within the range. Srchsupr needs both and fills caller-owned lists with the indices and squared
 * distances of in-range samples, optionally filtered per octant.
 */
using System;
using System.Collections.Generic;
using Dranoro.Supervisor.Core.Math.Variography.Gslib;
using Dranoro.Supervisor.Core.Math.Utils;

namespace Dranoro.Supervisor.Core.Math.Variography.Kna
{
    public class SearchHelper
    {
        #region Fields

        public int ndhmax;
        public int ndmin;
        public int ndmax;
        /// <summary>
        /// Maximum number of samples kept per octant in Srchsupr. Initialise sets it to 0, which
        /// turns the octant filter off until a caller raises it.
        /// </summary>
        public int noct;

        /// <summary>
        /// After Setsupr, nisb[b] holds the number of samples in super blocks 0 through b.
        /// </summary>
        public int[] nisb;
        /// <summary>
        /// Super-block offsets to visit, filled by Picksup; only the first nsbtosr entries are
        /// valid.
        /// </summary>
        public int[] ixsbtosr;  // previously was ixsbtosr[216]
        public int[] iysbtosr;   // same again
        public int[] izsbtosr;     // same again
        public int nsbtosr;

        /// <summary>
        /// Super blocks per axis; cell (ix, iy, iz) has linear index ix + iy·nxsup +
        /// iz·nxsup·nysup.
        /// </summary>
        public int nxsup;
        public int nysup;
        public int nzsup;

        /// <summary>
        /// Centres of the first super blocks and the super-block sizes, both set by SetSbtosrParm.
        /// </summary>
        public double xmnsup;
        public double ymnsup;
        public double zmnsup;
        public double xsizsup;
        public double ysizsup;
        public double zsizsup;

        /// <summary>
        /// Scratch arrays sized by Setsupr; tmp1 carries the super-block index used as the sort
        /// key.
        /// </summary>
        public double[] datclose1;
        public double[] tmp1;

        private readonly BlockHelper _block;
        /// <summary>
        /// Only Range1 and the rotation coefficients of this structure drive the search.
        /// </summary>
        private GslibStructure _searchParams;
        #endregion

        public SearchHelper(KnaSearchParams searchParams, BlockHelper block)
        {
            _block = block;
            Initialise(searchParams);
        }

        // building super block search data structures
        public void Setsupr(int nsec, ref double[] x, ref double[] y, ref double[] z, ref double[] vr, ref double[] record)
        {
            // how large should super block be?
            int np = vr.Length;
            // Both arrays are resized to the current sample count on every call.
            tmp1 = new double[np];
            datclose1 = new double[np];

            // initialise the super block index
            for (int i = 0; i < nxsup * nysup * nzsup; i++)
            {
                // Counts restart at zero, so calling Setsupr again rebuilds the index from
                // scratch.
                nisb[i] = 0;
            }

            // first, go through and count up the number of samples in each
            // super block

            for (int i = 0; i < np; i++)
            {
                int ix = KnaGslibHelper.Getindx(nxsup, xmnsup, xsizsup, x[i]);
                int iy = KnaGslibHelper.Getindx(nysup, ymnsup, ysizsup, y[i]);
                int iz = KnaGslibHelper.Getindx(nzsup, zmnsup, zsizsup, z[i]);
                // A sample outside the grid gets a negative index and ends the method at once,
                // skipping the sort and the running sum.
                if (ix < 0 || iy < 0 || iz < 0) return;

                // For example, with nxsup 4 and nysup 3, cell (2, 1, 1) has index 2 + 4 + 12 = 18.
                int iii = ix + iy * nxsup + iz * nxsup * nysup;
                tmp1[i] = (double)iii;
                nisb[iii] = nisb[iii] + 1;
            }

            // sort by super block index
            int nd = 5 + nsec;
            // Sorting on tmp1 places each super block's samples in one contiguous run. The x, y,
            // z, vr and record arrays passed by ref come back in this new order.
            KnaGslibHelper.Dsortem(0, np - 1, ref tmp1, nd, ref x, ref y, ref z, ref vr, ref record, ref Dummy.dum_g, ref Dummy.dum_h);

            for (int i = 0; i < nxsup * nysup * nzsup - 1; i++)
            {
                // Running sum: per-block counts {1, 3, 0, 2} become {1, 4, 4, 6}, so block 3's
                // samples are at indices 4 and 5.
                nisb[i + 1] = nisb[i] + nisb[i + 1];
            }
        }

        /// <summary>
        /// Clears datclose and tmp, then appends the index and squared anisotropic distance of
        /// every sample within Range1² of xyzloc, and sorts them on distance. numberClose is the
        /// number of valid leading entries, and informedCount stays 0 unless noct &gt; 0. A
        /// location outside the grid returns with both lists empty. Setsupr and Picksup must have
        /// run, and x, y and z must be in Setsupr's sorted order.
        /// </summary>
        public void Srchsupr(double[] x, double[] y, double[] z, double[] xyzloc,
            List<int> datclose, List<double> tmp,  // distance
           out int numberClose, out int informedCount)
        {
            // how many close samples?
            datclose.Clear();
            tmp.Clear();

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

            int numToAllocate = 0;
            double r1sq = _searchParams.Range1*_searchParams.Range1;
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
                    int ncnt;
                    if (index == 0)
                    {
                        ncnt = nisb[index];
                    }
                    else
                    {
                        ncnt = nisb[index] - nisb[index - 1];
                    }
                    numToAllocate += ncnt;
                }
            }

            numToAllocate = 0;
            // Each precomputed offset is added to the location's super block, and offsets that
            // leave the grid are skipped.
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
                    // ii starts one below the run's first index because it is incremented before
                    // each read.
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
                        // The anisotropy is already in the coefficients, so this one comparison
                        // tests the whole ellipsoid. Samples at exactly Range1² are kept.
                        if (d > r1sq)
                            continue;

                        numberClose = numberClose + 1;
                        tmp.Add(d);
                        datclose.Add(ii);
                    }
                }
            }
            // Sorted on tmp so that the octant filter sees the nearest samples first.
            KnaGslibHelper.Dsortem(0, numberClose - 1, (tmp), 1, (datclose ), ref Dummy.dum_c, ref Dummy.dum_d, ref Dummy.dum_e, ref Dummy.dum_f, ref Dummy.dum_g, ref Dummy.dum_h);
            if (noct <= 0) return;
            // do a full octant search
            Srch_oct(x, y, z, xyzloc, datclose, tmp, ref numberClose, out informedCount);
        }

        /// <summary>
        /// Records every offset (ii, j, k) for which some corner of the offset super block lies
        /// within Range1² of some corner of the origin super block, under the search anisotropy. It
        /// needs the grid and search structure from construction, and its result is what Srchsupr
        /// iterates over.
        /// </summary>
        public void Picksup()
        { // do not change variable names
            Point3d point3 = new Point3d();
            Point3d drotmat = new Point3d();
            double sdmax = 0;
            int ii, j, k, ic, jc, kc, m, n, o;
            double d2min;

            // initialize 
            nsbtosr = 0;

            // loop over all the admissible super blocks
            double r1sq = _searchParams.Range1*_searchParams.Range1;
            for (ii = -(nxsup - 1); ii <= (nxsup - 1); ii++)
            {
                for (j = -(nysup - 1); j <= (nysup - 1); j++)
                {
                    for (k = -(nzsup - 1); k <= (nzsup - 1); k++)
                    {
                        // initialise
                        d2min = 9.99999999E+08;

                        // loop over all the points in the 2x2x2 cube as this block
                        for (ic = -1; ic <= 1; ic += 2)
                        {
                            for (jc = -1; jc <= 1; jc += 2)
                            {
                                for (kc = -1; kc <= 1; kc += 2)
                                {
                                    for (m = -1; m <= 1; m += 2)
                                    {
                                        // Steps of 2 give only ±1, so ic − m is −2, 0 or 2 and the
                                        // x gap is ii − 1, ii or ii + 1 super-block widths. This
                                        // checks 64 corner pairs per offset.
                                        double tempxEq = ((ic - m)*0.5 + Convert.ToDouble(ii))*xsizsup;
                                        for (n = -1; n <= 1; n += 2)
                                        {
                                            double tempyEq = ((jc - n)*0.5 + Convert.ToDouble(j))*ysizsup;
                                            for (o = -1; o <= 1; o += 2)
                                            {
                                                double tempzEq = ((kc - o)*0.5 + Convert.ToDouble(k))*zsizsup;

                                                // d2min keeps the smallest squared distance over all
                                                // corner pairs.
                                                sdmax = GslibUtils.Sqdist(tempxEq, tempyEq, tempzEq,
                                                    _searchParams.RotationMatrix);
                                                if (sdmax < d2min)
                                                    d2min = sdmax;
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // is this admissible?
                        if (d2min < r1sq)
                        {
                            // Accepted offsets are appended. Their count cannot exceed
                            // (2nxsup−1)(2nysup−1)(2nzsup−1), which is below the 8·isizsup
                            // capacity.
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
        /// Copies the sample limits, disables octant search and sizes the grid before building the
        /// search structure. The spherical type and zero sill are not read by the search.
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
        /// single block; for example, 120 blocks give 50 super blocks, each 2.4 blocks wide.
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
            int isizsup = nxsupr*nysupr*nzsupr;

            // The offset arrays get 8·isizsup slots, which is enough for every offset Picksup can
            // accept.
            nisb = new int[isizsup];
            int eightsizsup = 8*isizsup;
            ixsbtosr = new int[eightsizsup];
            iysbtosr = new int[eightsizsup];
            izsbtosr = new int[eightsizsup];

            // define a super block grid of size about 50x50x50 
            nxsup = System.Math.Min(_block.nx, nxsupr);
            nysup = System.Math.Min(_block.ny, nysupr);
            nzsup = System.Math.Min(_block.nz, nzsupr);
            xsizsup = _block.nx * _block.xsiz / (double)nxsup;
            ysizsup = _block.ny * _block.ysiz / (double)nysup;
            zsizsup = _block.nz * _block.zsiz / (double)nzsup;
            // set min and max limits on the super block grids
            xmnsup = _block.xmn - 0.5*_block.xsiz + 0.5*xsizsup;
            // Each origin is the grid edge, half a block before the first block centre, plus half
            // a super block, which gives the centre of the first super block.
            ymnsup = _block.ymn - 0.5*_block.ysiz + 0.5*ysizsup;
            zmnsup = _block.zmn - 0.5*_block.zsiz + 0.5*zsizsup;
        }

        /// <summary>
        /// Octant filter over the caller's lists. Each sample goes to one of eight octants by the
        /// signs of its offset from xyzloc, and at most noct per octant are kept, in the existing
        /// distance order. Scanning stops once 8·noct are kept. Kept entries are compacted to the
        /// front but the lists keep their length, so only the first numberClose entries are valid
        /// afterwards.
        /// </summary>
        private void Srch_oct(double[] x, double[] y, double[] z, double[] xyzloc, List<int> datclose, List<double> tmp,
            ref int numberClose, out int informedCount)
        {
            int ic, i, iq, maxoc, j;
            int[] nsec = new int[8];

            // init to 0
            for (ic = 0; ic < 8; ic++)
            {
                nsec[ic] = 0;
            }

            maxoc = 8*noct;
            j = 0;

            for (iq = 0; iq < numberClose; iq++)
            {
                // obviously not the right way to do it, 
                // but there are bigger fish to fry
                i =Convert.ToInt32(datclose [iq]);
                double distance = tmp[iq];
                double dx = x[i] - xyzloc[0];
                double dy = y[i] - xyzloc[1];
                double dz = z[i] - xyzloc[2];

                // determine which octant the point is in
                if (dz < 0.0)
                {
                    // Negative dz selects octants 4 to 7 and any other dz selects 0 to 3; dx and
                    // dy then pick one of four quadrants. A sample with dx = dy = 0 falls through
                    // to 3 or 7.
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

                // The octant count rises before the limit check, so an octant counts as informed
                // even if all its samples were dropped. With noct 2, the third sample in an octant
                // is discarded.
                nsec[ic] = nsec[ic] + 1;

                // take no more than the max from an octant
                if (nsec[ic] <= noct)
                {
                    j = j + 1;
                    datclose[j - 1] = i;
                    tmp[j - 1] = distance;

                    // if we've reached the max, get out
                    if (j == maxoc)
                        break;
                }
            }

            // return the number of informed octants
            numberClose = j;
            // Only samples scanned before the early stop contribute to informedCount.
            informedCount = 0;
            for (int jj = 0; jj < 8; jj++)
            {
                if (nsec[jj] > 0)
                    informedCount = informedCount + 1;
            }
        }

        /// <summary>
        /// The same octant filter for plain arrays: entries are compacted in place in datclose and
        /// tmp, and numberClose and informedCount follow the same rules as in the list version.
        /// </summary>
        private void Srch_oct(double[] x, double[] y, double[] z, double[] xyzloc, int[] datclose, double[] tmp,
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
                i = datclose[iq];
                double distance = tmp[iq];
                double dx = x[i] - xyzloc[0];
                double dy = y[i] - xyzloc[1];
                double dz = z[i] - xyzloc[2];

                // determine which octant the point is in
                if (dz < 0.0)
                {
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

                nsec[ic] = nsec[ic] + 1;

                // take no more than the max from an octant
                if (nsec[ic] <= noct)
                {
                    j = j + 1;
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
                    informedCount = informedCount + 1;
            }
        }
        #endregion
    }
}
