namespace Dranoro.Supervisor.Core.Math.Variography.Sgs
{
    using System;

    using Dranoro.Supervisor.Core.Math.Variography.Gslib;
    using Dranoro.Supervisor.Core.Math.Variography.Kna;

    /// <summary>
    /// Maps coordinates and flat indices between the simulation grid and a coarser reblock grid
    /// whose cells each hold a whole number of grid nodes.
    /// </summary>
    public class SisReblockHelper
    {
        /// <summary>
        /// xorigin of reblock
        /// </summary>
        public double xmno;

        /// <summary>
        /// yorigin of reblock
        /// </summary>
        public double ymno;

        /// <summary>
        /// zorigin of reblock
        /// </summary>
        public double zmno;

        /// <summary>
        /// Copied from the model during initialisation, so any value set before construction is
        /// overwritten.
        /// </summary>
        public int Numsim = 1;

        /// <summary>
        /// Original number of blocks in X direction
        /// </summary>
        public int nxo = 1;

        /// <summary>
        /// Original number of blocks in Y direction
        /// </summary>
        public int nyo = 1;

        /// <summary>
        /// Original number of blocks in Z direction
        /// </summary>
        public int nzo = 1;

        /// <summary>
        /// Total number of blocks
        /// </summary>
        public int nxyzo = 1;

        /// <summary>
        /// number of blocks in XY
        /// </summary>
        public int nxyo = 1;

        /// <summary>
        /// number of subgrid blocks in one reblock
        /// </summary>
        public int nsublocko = 1;

        /// <summary>
        /// block height
        /// </summary>
        public double xsizo = 1;

        /// <summary>
        /// block depth
        /// </summary>
        public double ysizo = 1;

        /// <summary>
        /// block width
        /// </summary>
        public double zsizo = 1;

        /// <summary>
        /// Tolerance for the ratio test that decides whether a partial reblock is needed at the
        /// grid's far edge.
        /// </summary>
        private double Eps = 0.00001;

        /// <summary>
        /// Intializes a new instance of the <see cref="SisReblockHelper"/> class.
        /// </summary>
        /// <param name="modelParams">
        /// The model params.
        /// </param>
        /// <param name="reBlockparm">
        /// The re blockparm.
        /// </param>
        public SisReblockHelper(ModelParams modelParams, SimReblockParams reBlockparm)
        {
            this.model = new SisModelHelper(modelParams);
            // The model has to be built first because Intialise reads the grid sizes and counts
            // from it.
            this.Intialise(reBlockparm);
        }

        public SisModelHelper model;

        /// <summary>
        /// Flat reblock index with x varying fastest, then y, then z. Example: nxo=4, nxyo=12,
        /// (ix,iy,iz)=(1,2,3) gives 1+8+36=45.
        /// </summary>
        public int IJKGslibBlock(double xc, double yc, double zc)
        {
            
            var ixind = KnaGslibHelper.Getindx(this.nxo, this.xmno, this.xsizo, xc);
            var iyind = KnaGslibHelper.Getindx(this.nyo, this.ymno, this.ysizo, yc);
            var izind = KnaGslibHelper.Getindx(this.nzo, this.zmno, this.zsizo, zc);
            
            return ixind + (iyind * this.nxo) + (izind * this.nxyo);
        }


        public void IxyzBlock(double xc, double yc, double zc, out int ix, out int iy, out int iz)
        {
            ix = KnaGslibHelper.Getindx(this.nxo, this.xmno, this.xsizo, xc);
            iy = KnaGslibHelper.Getindx(this.nyo, this.ymno, this.ysizo, yc);
            iz = KnaGslibHelper.Getindx(this.nzo, this.zmno, this.zsizo, zc);            
        }

        /// <summary>
        /// Same layout as IJKGslibBlock, but it works on the fine model grid instead of the reblock
        /// grid.
        /// </summary>
        public int IJKGslibPoint(double xc, double yc, double zc)
        {
            var ixind = KnaGslibHelper.Getindx(this.model.nx, this.model.xmn, this.model.xsiz, xc);
            var iyind = KnaGslibHelper.Getindx(this.model.ny, this.model.ymn, this.model.ysiz, yc);
            var izind = KnaGslibHelper.Getindx(this.model.nz, this.model.zmn, this.model.zsiz, zc);
            
            return ixind + (iyind * this.model.nx) + (izind * this.model.nxy);
        }

        /// <summary>
        /// Inverse of IJKGslibBlock. Example: ibloc=45, nxo=4, nxyo=12 gives iz=3, iy=(45-36)/4=2,
        /// ix=1. Integer division does the flooring, so ibloc must not be negative.
        /// </summary>
        public void IxyzBlock(int ibloc, out int ix, out int iy, out int iz)
        {
            iz = Convert.ToInt32(ibloc / this.nxyo);
            iy = Convert.ToInt32((ibloc - (iz * nxyo)) / this.nxo);
            ix = (ibloc - (iz * this.nxyo)) - (iy * this.nxo);
        }

        /// <summary>
        /// Returns the reblock centre, since xmno is the centre of the first reblock and not its
        /// corner.
        /// </summary>
        public void XcYcZcBlock(int ix, int iy, int iz, out double xc, out double yc, out double zc)
        {
            xc = this.xmno + (Convert.ToDouble(ix) * this.xsizo);
            yc = this.ymno + (Convert.ToDouble(iy) * this.ysizo);
            zc = this.zmno + (Convert.ToDouble(iz) * this.zsizo);
        }

        /// <summary>
        /// Inverse of IJKGslibPoint on the fine grid, with the same integer-division flooring.
        /// </summary>
        public void IxyzPoint(int ipoint, out int ix, out int iy, out int iz)
        {
            iz = Convert.ToInt32(ipoint / this.model.nxy);
            iy = Convert.ToInt32((ipoint - (iz * this.model.nxy)) / this.model.nx);
            ix = (ipoint - (iz * this.model.nxy)) - (iy * this.model.nx);
        }

        public void XcYcZcPoint(int ix, int iy, int iz, out double xc, out double yc, out double zc)
        {
            xc = this.model.xmn + (Convert.ToDouble(ix) * this.model.xsiz);
            yc = this.model.ymn + (Convert.ToDouble(iy) * this.model.ysiz);
            zc = this.model.zmn + (Convert.ToDouble(iz) * this.model.zsiz);
        }

        /// <summary>
        /// Initialise variable for reblock
        /// </summary>
        /// <param name="reparm">
        /// The reparm.
        /// </param>
        private void Intialise(SimReblockParams reparm)
        {
            // Sizes are compared by their ratio within a small tolerance, so a size such as 0.3
            // against 0.1 counts as a multiple.
            if (!this.IsMultiple(reparm.ReblockSize.InX, this.model.xsiz) || !this.IsMultiple(reparm.ReblockSize.InY, this.model.ysiz) || !this.IsMultiple(reparm.ReblockSize.InZ, this.model.zsiz))
            {
                throw new ArgumentException("Reblock size must be multiple of the grid size");
            }

            var _nxsub = Convert.ToInt32(reparm.ReblockSize.InX / this.model.xsiz);
            var _nysub = Convert.ToInt32(reparm.ReblockSize.InY / this.model.ysiz);
            var _nzsub = Convert.ToInt32(reparm.ReblockSize.InZ / this.model.zsiz);
            this.nsublocko = _nxsub * _nysub * _nzsub;
            // Real-valued ratios are kept so that a grid which does not divide evenly gets one
            // extra, partial reblock below.
            var xratio = Convert.ToDouble(this.model.nx) / _nxsub;
            var yratio = Convert.ToDouble(this.model.ny) / _nysub;
            var zratio = Convert.ToDouble(this.model.nz) / _nzsub;

            // Integer division rounds down. The Eps test then rounds up when a remainder exists.
            // Example: nx=10, nxsub=4 gives ratio 2.5, so nxo becomes 3.
            this.nxo = this.model.nx / _nxsub;
            this.nyo = this.model.ny / _nysub;
            this.nzo = this.model.nz / _nzsub;
            if ((xratio - this.Eps) > this.nxo)
            {
                this.nxo++;
            }

            if ((yratio - this.Eps) > this.nyo)
            {
                this.nyo++;
            }

            if ((zratio - this.Eps) > this.nzo)
            {
                this.nzo++;
            }

            this.xsizo = reparm.ReblockSize.InX;
            this.ysizo = reparm.ReblockSize.InY;
            this.zsizo = reparm.ReblockSize.InZ;
            // Reblock origin is the centre of the first reblock, found by shifting the first node
            // centre by half the reblock minus half a node. Example: nxsub=4, xsiz=10 moves it by
            // 15.
            this.xmno = this.model.xmn + (((Convert.ToDouble(_nxsub) / 2) - 0.5) * this.model.xsiz);
            this.ymno = this.model.ymn + (((Convert.ToDouble(_nysub) / 2) - 0.5) * this.model.ysiz);
            this.zmno = this.model.zmn + (((Convert.ToDouble(_nzsub) / 2) - 0.5) * this.model.zsiz);
            this.nxyo = this.nxo * this.nyo;
            this.nxyzo = this.nxyo * this.nzo;
            this.Numsim = this.model.Numsim;
        }

        private bool IsMultiple(double size, double step)
        {
            var ratio = size / step;
            return Math.Abs(ratio - Math.Round(ratio)) <= this.Eps;
        }
    }
}
