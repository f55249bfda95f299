/*
 * Derives a coarser block grid from the model's fine point grid and converts between coordinates,
 * i,j,k indices and linear indices on either grid. The constructor builds the model helper first,
 * and Intialise then reads its cell sizes and counts, so the fields below describe the coarse grid
 * only after construction. Linear indices on both grids run x fastest, then y, then z.
 */
using System;
using Dranoro.Supervisor.Core.Math.Variography.Kna;

namespace Dranoro.Supervisor.Core.Math.Variography.Sgs.Multivariate
{
    public class MultivariateReblockHelper
    {
        /// <summary>
        /// Coordinates of the centre of the first coarse block, placed at the middle of the fine
        /// nodes that block covers.
        /// </summary>
        public double xmno, ymno, zmno;
        /// <summary>
        /// Coarse block counts per axis, their xy and xyz products, and nsublocko, the number of
        /// fine nodes in one block; each stays 1 until Intialise sets it.
        /// </summary>
        public int Numsim=1,nxo = 1, nyo = 1, nzo = 1, nxyzo = 1, nxyo = 1,
                    nsublocko = 1;
        public double xsizo = 1.0, ysizo = 1.0, zsizo = 1.0;

        public MultivariateSgsModelHelper model = null;
        private double Eps = 0.00001; // Value used to enforce accurate rounding

        public MultivariateReblockHelper(
            ModelParams modelParams,
            SimReblockParams reBlockparm)
        {
            model = new MultivariateSgsModelHelper(modelParams);
            Intialise(reBlockparm);
        }

        /// <summary>
        /// Returns the linear coarse-block index for a point, x fastest; for example ix=2, iy=1,
        /// iz=0 with nxo=3 gives 2+1*3=5.
        /// </summary>
        public int IJKGslibBlock(double xc, double yc, double zc)
        {
            var ix = KnaGslibHelper.Getindx(nxo, xmno, xsizo, xc);
            var iy = KnaGslibHelper.Getindx(nyo, ymno, ysizo, yc);
            var iz = KnaGslibHelper.Getindx(nzo, zmno, zsizo, zc);
            return (ix + iy * nxo + iz * nxyo);
        }

        public int IJKGslibPoint(double xc, double yc, double zc)
        {
            var ix = KnaGslibHelper.Getindx(model.nx, model.xmn, model.xsiz, xc);
            var iy = KnaGslibHelper.Getindx(model.ny, model.ymn, model.ysiz, yc);
            var iz = KnaGslibHelper.Getindx(model.nz, model.zmn, model.zsiz, zc);
            return (ix + iy * model.nx + iz * model.nxy);
        }

        /// <summary>
        /// Inverts IJKGslibBlock by integer division: with nxo=3, nyo=2 (nxyo=6), ibloc=11 gives
        /// iz=1, iy=(11-6)/3=1, ix=11-6-3=2.
        /// </summary>
        public void IxyzBlock(int ibloc, out int ix, out int iy, out int iz)
        {
            iz = Convert.ToInt32(ibloc / nxyo);
            iy = Convert.ToInt32((ibloc - iz * nxyo) / nxo);
            ix = ibloc - iz * nxyo - iy * nxo;
        }

        /// <summary>
        /// Returns the block centre, because xmno, ymno and zmno are already centres.
        /// </summary>
        public void XcYcZcBlock(int ix, int iy, int iz, out double xc, out double yc, out double zc)
        {
            xc = xmno + Convert.ToDouble(ix) * xsizo;
            yc = ymno + Convert.ToDouble(iy) * ysizo;
            zc = zmno + Convert.ToDouble(iz) * zsizo;
        }

        public void IxyzPoint(int ipoint,out int ix, out int iy, out int iz)
        {
            iz = Convert.ToInt32(ipoint / model.nxy);
            iy = Convert.ToInt32((ipoint - iz * model.nxy) / model.nx);
            ix = ipoint - iz * model.nxy - iy * model.nx;
        }

        public void XcYcZcPoint(int ix, int iy, int iz, out double xc, out double yc, out double zc)
        {
            xc = model.xmn + Convert.ToDouble(ix) * model.xsiz;
            yc = model.ymn + Convert.ToDouble(iy) * model.ysiz;
            zc = model.zmn + Convert.ToDouble(iz) * model.zsiz;
        }

        private void Intialise(SimReblockParams reparm)
        {

            // Each block size divided by the fine cell size must be within Eps of a whole number,
            // so that every block spans whole fine cells.
            if ((System.Math.Abs(reparm.ReblockSize.InX / model.xsiz - System.Math.Round(reparm.ReblockSize.InX / model.xsiz)) > Eps) ||
                (System.Math.Abs(reparm.ReblockSize.InY / model.ysiz - System.Math.Round(reparm.ReblockSize.InY / model.ysiz)) > Eps) ||
                (System.Math.Abs(reparm.ReblockSize.InZ / model.zsiz - System.Math.Round(reparm.ReblockSize.InZ / model.zsiz)) > Eps))
                throw new System.ArgumentException("Reblock size must be multiple of the grid size");

            var nxsubsize = Convert.ToInt32(reparm.ReblockSize.InX / model.xsiz);
            var nysubsize = Convert.ToInt32(reparm.ReblockSize.InY / model.ysiz);
            var nzsubsize = Convert.ToInt32(reparm.ReblockSize.InZ / model.zsiz);
            nsublocko = nxsubsize*nysubsize*nzsubsize;
            var sx = Convert.ToDouble(model.nx) / nxsubsize;
            var sy = Convert.ToDouble(model.ny) / nysubsize;
            var sz = Convert.ToDouble(model.nz) / nzsubsize;

            // Integer division floors, and the checks below round up so a partial block at the far
            // edge is kept; for example nx=10 with 4 cells per block gives sx=2.5, nxo=2, then 3.
            nxo = model.nx / nxsubsize;
            nyo = model.ny / nysubsize;
            nzo = model.nz / nzsubsize;

            if (Convert.ToDouble(sx) - Eps > nxo)
                nxo = nxo + 1;
            if (Convert.ToDouble(sy) - Eps > nyo)
                nyo = nyo + 1;
            if (Convert.ToDouble(sz) - Eps > nzo)
                nzo = nzo + 1;


            xsizo = reparm.ReblockSize.InX;
            ysizo = reparm.ReblockSize.InY;
            zsizo = reparm.ReblockSize.InZ;

            // Centre of the first block: with 4 fine cells of size 1 and xmn=0, the fine nodes sit
            // at 0 to 3, so xmno = 0 + (2 - 0.5) * 1 = 1.5.
            xmno = model.xmn + (Convert.ToDouble(nxsubsize) / 2.0 - 0.5) * model.xsiz;
            ymno = model.ymn + (Convert.ToDouble(nysubsize) / 2.0 - 0.5) * model.ysiz;
            zmno = model.zmn + (Convert.ToDouble(nzsubsize) / 2.0 - 0.5) * model.zsiz;

            
            nxyo = nxo*nyo;
            nxyzo = nxyo*nzo;
            Numsim = model.Numsim;
        }




    }
}
