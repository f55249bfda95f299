using System;
using System.Collections.Generic;
using Dranoro.Supervisor.Core.Math.Variography.Gslib;
using Dranoro.Supervisor.Core.Math.Variography.Kna;

namespace Dranoro.Supervisor.Core.Math.Variography.LKNO
{
    /// <summary>
    /// Super-block search over a block model: samples are bucketed into a coarse grid, and the grid
    /// cells are visited in an offset order so that only cells that could hold samples within the
    /// rotated search range are scanned.
    /// </summary>
    public class LKNOSearchHelper
    {
        /* Declaration of parameters needed*/
        public int ndhmax;
        public int  ndmin;
        public int  ndmax;
        public int  noct;
        public int[] nisb;
        public int[]  ixsbtosr;
        public int[]  iysbtosr;
        public int[]  izsbtosr;
        public int  nsbtosr;
        public int  nxsup;
        public int  nysup;
        public int  nzsup;
        public double xmnsup;
        public double ymnsup;
        public double zmnsup;
        public double xsizsup;
        public double ysizsup;
        public double zsizsup;
        public double[] datclose1;
        public double[] tmp1;
        private LKNOBlockHelper _block;

        /* Declaration of new variables*/
        public GslibStructure _searchParams;

        /// <summary>
        /// The block helper must be set before Initialise runs, because SetSbtosrParm sizes the
        /// super-block grid from its nx, ny and nz.
        /// </summary>
        public LKNOSearchHelper(LKNOSearchParams searchParams, LKNOBlockHelper block)
        {
            _block = block;
            Initialise(searchParams);
        }

        /* SETSUPR sets up an array of indices which we use to sort the
c----------------------------------------------------------------------
c
c Set up the super block search: note that the max. number of super
c blocks is set internally at 10x by 10y by 10z.
c
c-----------------------------------------------------------------------*/
        public void Setsupr(int nsec, ref double[] x, ref double[] y, ref double[] z, ref double[] vr, ref double[] record)
        {
            // Sorts the sample arrays by super-block index and turns nisb into cumulative end
            // counts, so the samples of cell i lie at positions nisb[i-1] up to nisb[i]-1. It must
            // run again whenever the sample arrays change.
            int i, isup;

            int na = vr.Length;
            // The scratch arrays are reallocated on each call, sized to the sample count taken
            // from vr, so x, y, z and record must be at least that long.
            tmp1 = new double[na];
            datclose1 = new double[na];

            // The counts are cleared first because nisb is left holding cumulative sums from any
            // earlier call.
            for (i = 0; i < nxsup *nysup * nzsup; i++)
            {
                nisb[i] = 0;
            }
            for (i = 0; i < na; i++)
            {
                double newX = x[i];
                double newY = y[i];
                double newZ = z[i];
                int ix = KnaGslibHelper.Getindx(nxsup, xmnsup, xsizsup, newX);
                int iy = KnaGslibHelper.Getindx(nysup, ymnsup, ysizsup, newY);
                int iz = KnaGslibHelper.Getindx(nzsup, zmnsup, zsizsup, newZ);
                // A sample outside the grid ends setup at once. The sort and the cumulative sums
                // are then skipped, so nisb keeps partial per-cell counts.
                if (ix < 0 || iy < 0 || iz < 0)
                {
                    return;
                }
                // Row-major cell index with x varying fastest. For example, with a 4 x 3 x 2 grid,
                // cell (1,2,1) maps to 1 + 2*4 + 1*12 = 21.
                isup = (ix) + (iy ) * nxsup + (iz )  * (nxsup * nysup);
                tmp1[i] = Convert.ToDouble(isup);
                nisb[isup] = nisb[isup] + 1;
            }

            // Tells the sort how many companion arrays to carry along: five fixed arrays plus nsec
            // more.
            isup = 5 + nsec;

            // The keys in tmp1 are the cell indices, so sorting groups the samples by cell in
            // ascending cell order. This matches the layout that the cumulative nisb describes.
            KnaGslibHelper.Dsortem(0, na - 1, ref tmp1, isup,  ref x, ref y, ref z, ref vr, ref record,  ref Dummy.dum_g, ref Dummy.dum_h);

            // Prefix sum over the cells. For example, counts {2,0,3} become {2,2,5}, and each
            // entry becomes the end position of its cell in the sorted arrays.
            for (i = 0; i < nxsup * nysup * nzsup - 1; i++)
            {
                nisb[i + 1] = nisb[i] + nisb[i + 1];
            }
        }

        /* SRCHSUPR searches super blocks
c----------------------------------------------------------------------
c
c Search successive super blocks until we've maxsam or until we can't
c expand the super search any further.
c
c-----------------------------------------------------------------------*/
        public void Srchsupr(double[] x, double[] y, double[] z, double[] xyzloc, List<int> datclose,List<double>tmp,out int numberClose,out int informedCount)
        {   
            // Collects the indices and squared anisotropic distances of samples within Range1 of
            // xyzloc. The result is sorted nearest first and, when noct > 0, thinned to at most
            // noct samples per octant.
            datclose.Clear();
            tmp.Clear();
            numberClose = 0;
            informedCount = 0;
            double sqdist;
            int ijk;
            int ix, iy, iz;

            int nclose = 0;
            
            int ixloc = KnaGslibHelper.Getindx(nxsup, xmnsup, xsizsup, xyzloc[0]);
            int iyloc = KnaGslibHelper.Getindx(nysup, ymnsup, ysizsup, xyzloc[1]);
            int izloc = KnaGslibHelper.Getindx(nzsup, zmnsup, zsizsup, xyzloc[2]);
            // An estimation point outside the super-block grid returns no samples, with
            // numberClose left at 0.
            if (ixloc < 0 || iyloc < 0 || izloc < 0)
            {
                return;
            }

            // The squared range is compared with the squared rotated distance, which avoids taking
            // a square root for each sample.
            var skl = _searchParams.Range1*_searchParams.Range1;

            for (ix = 0; ix < nsbtosr; ix++)
            {
                int iix = ixloc + ixsbtosr[ix];
                int iiy = iyloc + iysbtosr[ix];
                int iiz = izloc + izsbtosr[ix];

                // Offsets from Picksup can point past the grid edge, so those cells are skipped.
                if (iix <= -1 || iix >= nxsup || iiy <= -1 || iiy >= nysup || iiz <= -1 || iiz >= nzsup)
                {
                    continue;
                }
                ijk = iix + (iiy) * nxsup + (iiz) * nxsup * nysup;
                // Cell 0 has no preceding cumulative count, so its samples start at position 0.
                if (ijk == 0)
                {
                    nclose = nisb[ijk];
                    iy = -1;
                }
                else
                {
                    nclose = nisb[ijk] - nisb[ijk - 1];
                    // iy starts one position before the cell's first sample because the loop
                    // increments it before use.
                    iy = nisb[ijk - 1] - 1;
                }
                for (iz = 0; iz < nclose; iz++)
                {
                    iy = iy + 1;
                    sqdist = GslibUtils.Sqdist(xyzloc[0] - x[iy], xyzloc[1] - y[iy], xyzloc[2] - z[iy], _searchParams.RotationMatrix);
                    // A sample exactly on the range limit is kept, because only a strictly larger
                    // distance is rejected.
                    if (sqdist > skl)
                    {
                        continue;
                    }
                    numberClose++;
                    tmp.Add(sqdist);

                    datclose.Add(iy);
                }
            }
            /* We have a set of candidate samples, so pick the nearest samples until
               reach ndmax */
            KnaGslibHelper.Dsortem( 0, numberClose - 1, tmp,1,datclose,ref Dummy.dum_c, ref Dummy.dum_d, ref Dummy.dum_e, ref Dummy.dum_f,ref Dummy.dum_g, ref Dummy.dum_h);
       
            /* We have all the nearby samples, so now look for closest samples in
               noct octants if octant search has been requested */

            if (noct <= 0)
            {
                return;
            }
            // The octant pass relies on the candidates already being sorted by distance, so that
            // the first noct samples it keeps in each octant are the nearest ones.
            Srch_oct(x,y,z,xyzloc, datclose,tmp, ref numberClose,out informedCount);  
        }

        /* PICKSUP builds an array of offsets which we use to sort the
c  super blocks according to distance from the point we are estimating
c----------------------------------------------------------------------
c
c We will search the super blocks in order, so we do them in
c a clever order to speed up the searching for nearby points:
c          o  nearest super block to the one we are estimating
c          o  next nearest block, etc.
c Thus, we need to set up the NSBTOSR offsets: (IXSBTOSR(i),IYSBTOSR(i),
c IZSBTOSR(i)) for I=1,...,NSBTOSR give the offsets to the superblocks
c in the order in which we want to search them. We'll divide the
c distance into 8 parts which will make things easy.  Also, only
c accept a block if it is within the maximum range.
c
c-----------------------------------------------------------------------*/
        public void Picksup()
        {
            // Builds the list of cell offsets (j,k,l) whose closest possible pair of corner
            // points, over the whole rotated metric, lies within Range1. Only these cells are
            // scanned by Srchsupr, in the order this list is built.
            double sqdist = 0.0;
            int j, k, l;
            double temp;
            double tx, ty, tz;
            nsbtosr = 0;
            var skl = _searchParams.Range1*_searchParams.Range1;
            for (j =-(nxsup-1); j <= nxsup-1; j++)
            {
                for (k = -(nysup-1); k <= nysup-1; k++)
                {
                    for (l = -(nzsup-1); l <= nzsup-1; l++)
                    {
                        // Sentinel larger than any realistic squared distance, which the minimum
                        // over all corner pairs then replaces.
                        temp = 9.99999999e08;
                     
                        for (int i = -1; i <= 1; i +=2)
                        {
                            for (int ii = -1; ii <= 1; ii+=2)
                            {
                                for (int iii = -1; iii <= 1; iii+=2)
                                {
                                    for (int jj = -1; jj <= 1; jj+=2)
                                    {
                                        // Pairs the corner i of one cell with the corner jj of the
                                        // offset cell. Along x, (i - jj)*0.5 + j ranges over j-1,
                                        // j and j+1 cell widths.
                                        tx = (Convert.ToDouble(i - jj)) * 0.5
                                             + Convert.ToDouble(j);
                                        tx = tx * xsizsup;
                                        for (int kk = -1; kk <= 1; kk+=2)
                                        {
                                            ty = Convert.ToDouble(ii - kk) * 0.5
                                                 + Convert.ToDouble(k);

                                            ty = ty * ysizsup;
                                            for (int ll = -1; ll <= 1; ll+=2)
                                            {
                                                tz = Convert.ToDouble(iii - ll) * 0.5
                                                     + Convert.ToDouble(l);
                                                tz = tz * zsizsup;
                                                sqdist = GslibUtils.Sqdist(tx, ty, tz, _searchParams.RotationMatrix);
                                                if (sqdist < temp)
                                                {
                                                    temp = sqdist;
                                                }
                                            }
                                            }                              
                                    }
                                }
                             
                            }
                        }
              
                        /* We have searched each block corner, so all we have to do now is
           accept the block if it is close enough. *///范围的平方 平方
                        if (temp >= skl)
                        {
                            continue;
                        }
                        // The offset arrays hold 8*msup entries. This covers every offset (2n-1)^3
                        // for grids up to 2 cells per axis, and the range test usually keeps far
                        // fewer.
                        ixsbtosr[nsbtosr] = j;
                        iysbtosr[nsbtosr] = k;
                        izsbtosr[nsbtosr] = l;
                        nsbtosr=nsbtosr+1;
                    }
                }
            }
        }



        /* Get the search parameters from LKNO and convert from isaaks to gslib.
        c------------------------------------------------------------------------
        c this is the gslib search param set
        c
        c     p3     p2       p1
        c   minsam maxsam maxdh   q3     q2       q1
        c     s3     s2       s1   s1r  s2r      s3r*/
        private void Initialise(LKNOSearchParams searchParams)
        {
            // Takes over the sample limits and builds a rotated anisotropic structure from the
            // search ranges and angles. Only the structure's range and rotation are used for
            // distances.
            ndmin = searchParams.MinSamples;
            ndmax = searchParams.MaxSamples;
            noct = searchParams.MaxPerOctant;
            ndhmax = searchParams.MaxSamplesPerDrillHole;

            // The super-block grid depends only on the block geometry, not on the search ranges.
            SetSbtosrParm();

            // The LKNO search was based on a square, not a ball.
            // This strategy has been maintained.

            var structureType = GslibStructureType.Spherical;
            var nugget = 0;

            _searchParams = new GslibStructure(structureType, nugget, searchParams.SearchAngle1,
                searchParams.SearchAngle2, searchParams.SearchAngle3, searchParams.SearchRange1,
                searchParams.SearchRange2, searchParams.SearchRange3);
        }

        private void SetSbtosrParm()
        {
            int nxsup = 1;
            // Aims for about half as many super blocks as model blocks along each axis, capped at
            // 50. For example, nx = 30 gives 15 super blocks, and nx = 1 gives 1.
            if (_block.nx > 1)
            {
                nxsup = System.Math.Min(_block.nx / 2, 50);
            }
            int nysup = 1;
            if (_block.ny > 1)
            {
                nysup = System.Math.Min(_block.ny / 2, 50);
            }
            int nzsup = 1;
            if (_block.nz > 1)
            {
                nzsup = System.Math.Min(_block.nz / 2, 50);
            }
            int msup = nxsup * nysup * nzsup;
            nisb = new int[msup];
            // The offset arrays are allocated from the local counts before the fields below are
            // narrowed by Min.
            ixsbtosr = new int[8 * msup];
            iysbtosr = new int[8 * msup];
            izsbtosr = new int[8 * msup];
            this.nxsup = System.Math.Min(_block.nx, nxsup);
            this.nysup = System.Math.Min(_block.ny, nysup);
            this.nzsup = System.Math.Min(_block.nz, nzsup);

            // The super-block size divides the full model extent evenly. For example, 30 blocks of
            // 10 m across 15 super blocks gives 20 m super blocks.
            xsizsup = Convert.ToDouble(_block.nx) * _block.xsiz / this.nxsup;
            ysizsup = Convert.ToDouble(_block.ny) * _block.ysiz / this.nysup;
            zsizsup = Convert.ToDouble(_block.nz) * _block.zsiz / this.nzsup;
            // The first super-block centre is set half a super block in from the model's lower
            // edge, which lies half a block below the first block centre.
            xmnsup = _block.xmn - 0.5 * _block.xsiz + 0.5 * xsizsup;
            ymnsup = _block.ymn - 0.5 * _block.ysiz + 0.5 * ysizsup;
            zmnsup = _block.zmn - 0.5 * _block.zsiz + 0.5 * zsizsup;
        }

        private void Srch_oct(double[] x, double[] y, double[] z, double[] xyzloc, 
            List<int> datclose, List<double> tmp, 
            ref int numberClose,out int informedCount)
        {
            // Keeps at most noct samples per octant in nearest-first order and compacts them in
            // place at the front of datclose and tmp. informedCount counts the octants holding any
            // candidate.
            int i, index, j, ncum;

            var inoct=new int[8];
            for (i = 0; i < 8; i++)  
            {
                inoct[i] = 0;    //number used at omestage in each octant
            }
            int mloct = 8 * noct;             
            ncum = 0;                         
            for (j = 0; j < numberClose; j++) 
            {
                i = Convert.ToInt32(datclose[j]); 
                double tmp1 = tmp[j];          
                double dx = x[i] - xyzloc[0];
                double dy = y[i] - xyzloc[1];
                double dz = z[i] - xyzloc[2];
                // The octants split on the sign of dz, then by xy quadrant. Ties on an axis are
                // settled by the <= and >= tests, so every point gets exactly one octant.
                if (dz >= 0)              
                {
                    index = 3;
                    if (dx <= 0 && dy > 0) index = 0;
                    if (dx > 0 && dy >= 0) index = 1;
                    if (dx < 0 && dy <= 0) index = 2;
                }
                else                                          
                {
                    index = 7;
                    if (dx <= 0 && dy > 0) index = 4;
                    if (dx > 0 && dy >= 0) index = 5;
                    if (dx < 0 && dy <= 0) index = 6;
                }
                
                // inoct counts every candidate, including those over the cap. informedCount
                // therefore counts octants that had any candidate, not only octants that kept one.
                inoct[index] = inoct[index] + 1; 
                if (inoct[index] <= noct) 
                {
                    ncum = ncum + 1;  
                    // Writing back in place is only possible because ncum never passes j, so no
                    // unread entry is overwritten.
                    datclose[ncum-1] = (i);   
                    tmp[ncum-1] = (tmp1);
                    // Once every octant is full there are 8*noct samples, so scanning further
                    // could not add more.
                    if (ncum == mloct)
                    {
                        break;    
                    }
                }
            }
            numberClose = ncum;           

            informedCount = 0;

            for (i = 0; i < 8; i++) 
            {
                if (inoct[i] > 0) 
                {
                    informedCount = informedCount + 1;    
                }
            }
        }
        //For gslib data
        private void Srch_oct(double[] x, double[] y, double[] z, double[] xyzloc,
          int[] datclose, double[] tmp,
          ref int numberClose, out int informedCount)
        {
            int i, index, j, ncum;

            var inoct = new int[8];
            for (i = 0; i < 8; i++)
            {
                inoct[i] = 0;    //number used at omestage in each octant
            }
            int mloct = 8 * noct;
            ncum = 0;
            for (j = 0; j < numberClose; j++)
            {
                i = datclose[j];
                double tmp1 = tmp[j];
                double dx = x[i] - xyzloc[0];
                double dy = y[i] - xyzloc[1];
                double dz = z[i] - xyzloc[2];
                if (dz >= 0)
                {
                    index = 3;
                    if (dx <= 0 && dy > 0) index = 0;
                    if (dx > 0 && dy >= 0) index = 1;
                    if (dx < 0 && dy <= 0) index = 2;
                }
                else
                {
                    index = 7;
                    if (dx <= 0 && dy > 0) index = 4;
                    if (dx > 0 && dy >= 0) index = 5;
                    if (dx < 0 && dy <= 0) index = 6;
                }

                inoct[index] = inoct[index] + 1;
                if (inoct[index] <= noct)
                {
                    ncum = ncum + 1;
                    datclose[ncum - 1] = (i);
                    tmp[ncum - 1] = (tmp1);
                    if (ncum == mloct)
                    {
                        break;
                    }
                }
            }
            numberClose = ncum;

            informedCount = 0;

            for (i = 0; i < 8; i++)
            {
                if (inoct[i] > 0)
                {
                    informedCount = informedCount + 1;
                }
            }
        }
    }
}
