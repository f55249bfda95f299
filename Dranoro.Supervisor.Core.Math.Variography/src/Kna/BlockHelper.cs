/*
 * Builds a grid of blocks from block parameters and computes three things for it: the
 * discretisation points inside one block, the average covariance between those points, and the
 * coordinates of a block from its linear index. The constructor sets the grid counts, sizes and
 * discretisation counts. Bloc_Var calls Block_Partition itself, so ndb, xdb, ydb and zdb are
 * rebuilt on every Bloc_Var call. Bloc_centre does not use the discretisation; it reads only the
 * origin, the counts and the sizes.
 */
using System;
using Dranoro.Supervisor.Core.Math.Variography.Gslib;

namespace Dranoro.Supervisor.Core.Math.Variography.Kna
{
    public class BlockHelper
    {
        //Declaration of Global variables
        public int nx;
        public int ny;
        public int nz;
        /// <summary>
        /// Total number of blocks, nx*ny*nz. It is 1 when the helper is built for a single block.
        /// </summary>
        public int nxyz;
        public int nxy;
        /// <summary>
        /// Copied from the block centroid. Bloc_centre treats xmn, ymn and zmn as the position of
        /// the block with index 0.
        /// </summary>
        public double xmn;
        public double ymn;
        public double zmn;
        public double xsiz;
        public double ysiz;
        public double zsiz;
        /// <summary>
        /// Set once at construction from the capped counts; Block_Partition does not update it.
        /// </summary>
        public int MAXDIS;          //Number of discretization points for a block.


        //New variables declared
        public int Max_nxdis = 10;
        public int Max_nydis = 10; //max dis is 10x10x10
        public int Max_nzdis = 10;
        public int nxdis;
        public int nydis;
        public int nzdis;
        public int ndb;             //number of discretization points per block.
        /// <summary>
        /// Point offsets inside one block, measured from its lower corner, so each lies between 0
        /// and the block size. Block_Partition fills them with k (z) varying fastest, then j, then
        /// i.
        /// </summary>
        public double[] xdb;
        public double[] ydb;
        public double[] zdb;
        public BlockHelper(KnaBlockParams blockParams,bool isMultiblock)
        {
            Initialise(blockParams,isMultiblock);
        }

        public void Block_Partition()
        {
            //Computes the nxdis by nydis by nzdis points which discetize the panel.
            if (nxdis < 1) nxdis = 1;
            if (nydis < 1) nydis = 1;
            if (nzdis < 1) nzdis = 1;
            if (nxdis > Max_nxdis) nxdis = Max_nxdis;
            if (nydis > Max_nydis) nydis = Max_nydis;
            if (nzdis > Max_nzdis) nzdis = Max_nzdis;

            ndb = nxdis * nydis * nzdis;
            xdb = new double[ndb];
            ydb = new double[ndb];
            zdb = new double[ndb];
            double xdis = xsiz / System.Math.Max(Convert.ToDouble(nxdis), 1.0);
            double ydis = ysiz / System.Math.Max(Convert.ToDouble(nydis), 1.0);
            double zdis = zsiz / System.Math.Max(Convert.ToDouble(nzdis), 1.0);
            int idb = -1;
            // Starting half a step before the first sub-cell places each point at a sub-cell
            // centre. For example, with xsiz=10 and nxdis=2, xdis=5 and xloc starts at -7.5, then
            // moves to -2.5 and 2.5; adding 0.5*xsiz stores 2.5 and 7.5.
            double xloc = -0.5 * (xsiz + xdis);
            for (int i = 0; i < nxdis; i++)
            {
                xloc = xloc + xdis;
                double yloc = -0.5 * (ysiz + ydis);
                for (int j = 0; j < nydis; j++)
                {
                    yloc = yloc + ydis;
                    double zloc = -0.5 * (zsiz + zdis);
                    for (int k = 0; k < nzdis; k++)
                    {
                        zloc = zloc + zdis;
                        idb = idb + 1;
                        xdb[idb] = xloc + 0.5 * xsiz;
                        ydb[idb] = yloc + 0.5 * ysiz;
                        zdb[idb] = zloc + 0.5 * zsiz;
                    }
                }
            }
        }


        public double Bloc_Var(GslibVariogram variogram)
        {

            double cov, cov1;
            double bv = variogram.TotalSill;
            Block_Partition();
            var p1 = new double[3];
            var p2 = new double[3];
            // A block with a single point keeps TotalSill as its variance and skips the pair loop.
            if (ndb > 1)
            {
                bv = 0.0;
                for (int i = 0; i < ndb; i++)
                {
                    p1[0] = xdb[i];
                    p1[1] = ydb[i];
                    p1[2] = zdb[i];
                    for (int j = 0; j < ndb; j++)
                    {
                        p2[0] = xdb[j];
                        p2[1] = ydb[j];
                        p2[2] = zdb[j];
                        GslibUtils.PointCovariance(variogram, p1, p2, out cov, out cov1);
                        if (i == j)
                        {
                            // The nugget is removed only when a point is paired with itself (i ==
                            // j).
                            cov1 = cov1 - variogram.Nugget;
                        }
                        bv = bv + cov1;
                    }
                }
                // Averages over all ordered pairs. For example, 2x2x2 points give 64 pairs, 8 of
                // which are self-pairs.
                bv = bv / Convert.ToDouble(ndb * ndb);
            }
            return bv;
        }
        public void Bloc_centre(int index, out double[] XYZCentre)
        {
            nxy = nx * ny;
            // Splits the index with x varying fastest. For example, with nx=4 and ny=3, index 17
            // gives nxy=12, iz=1, iy=(17-12)/4=1 and ix=1. This call also overwrites the nxy
            // field.
            var iz = index / nxy;
            var iy = (index - (iz * nxy)) / nx;
            var ix = index - (iz * nxy) - (iy * nx);
            var x = xmn + Convert.ToDouble(ix) * xsiz;
            var y = ymn + Convert.ToDouble(iy) * ysiz;
            var z = zmn + Convert.ToDouble(iz) * zsiz;
            XYZCentre = new double[]{x,y,z};

        }

        private void Initialise(KnaBlockParams blockParams,bool isMultiblock)
        {
            // A single block forces nx, ny and nz to 1, so every index maps to that block's own
            // position.
            nx = isMultiblock ? blockParams.NxNyNz.InX : 1;
            xmn = blockParams.Centroid.X;
            xsiz = blockParams.Size.InX;
            ny = isMultiblock ? blockParams.NxNyNz.InY : 1;
            ymn = blockParams.Centroid.Y;
            ysiz = blockParams.Size.InY;
            nz = isMultiblock ? blockParams.NxNyNz.InZ : 1;
            zmn = blockParams.Centroid.Z;
            zsiz = blockParams.Size.InZ;
            // Min caps the counts at 10 only; values below 1 are raised later by Block_Partition.
            nxdis = System.Math.Min(Max_nxdis, blockParams.Discretisation.InX);
            nydis = System.Math.Min(Max_nydis, blockParams.Discretisation.InY);
            nzdis = System.Math.Min(Max_nzdis, blockParams.Discretisation.InZ);
            MAXDIS = nxdis * nydis * nzdis;
            nxyz = nx * ny * nz;
        }


    }


}
