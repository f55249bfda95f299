namespace Dranoro.Supervisor.Core.Math.Variography.Sgs
{
   /// <summary>
   /// Maps the fine simulation grid onto a coarser reblock grid whose block size is a whole
   /// multiple of the fine cell size. Each block holds nsublocko fine cells.
   /// </summary>
   public class SgsReblockHelper
    {
       #region FIELDS
		public double xmno;
		public double ymno;
		public double zmno;
		public SgsModelHelper model;
		public int Numsim = 1;	
		public int  nxo =1;
		public int  nyo =1;
		public int  nzo =1;
		public int  nxyzo= 1;
		public int  nxyo = 1;
		public int  nsublocko =1;
		public double xsizo =1;
		public double ysizo = 1;
		public double zsizo= 1;
		private double Eps = 0.00001d;
		#endregion

		#region CONSTRUCTORS
		public SgsReblockHelper(ModelParams modelParams, SimReblockParams  reBlockparm)
		{
			model= new SgsModelHelper(modelParams);
			
			this.Intialise(reBlockparm);
		}
        #endregion

		#region PUBLIC METHODS
        /// <summary>
        /// Returns the flat reblock index ix + iy*nxo + iz*nxyo, with x varying fastest. Getindx
        /// clamps each axis index into its grid range.
        /// </summary>
        public int IJKGslibBlock(double xc,double yc,double zc)
		{
			//  Given a location index the output from GSLIB's GSTAT program: 

			int ix	= Supervisor.Core.Math.Variography.Kna.KnaGslibHelper.Getindx(nxo,xmno,xsizo,xc);
			int iy	= Supervisor.Core.Math.Variography.Kna.KnaGslibHelper.Getindx(nyo,ymno,ysizo,yc);
			int iz	= Supervisor.Core.Math.Variography.Kna.KnaGslibHelper.Getindx(nzo,zmno,zsizo,zc);

            return  (ix)+(iy)*nxo+(iz)*nxyo;

		}

        /// <summary>
        /// Same flattening as the block version but on the fine model grid, so it depends on
        /// model.nxy being nx*ny.
        /// </summary>
        public int IJKGslibPoint(double xc, double yc, double zc)
        {
            //  Given a location index the output from GSLIB's GSTAT program: 

            int ix = Supervisor.Core.Math.Variography.Kna.KnaGslibHelper.Getindx(model.nx, model.xmn, model.xsiz, xc);
            int iy = Supervisor.Core.Math.Variography.Kna.KnaGslibHelper.Getindx(model.ny, model.ymn, model.ysiz, yc);
            int iz = Supervisor.Core.Math.Variography.Kna.KnaGslibHelper.Getindx(model.nz, model.zmn, model.zsiz, zc);

            return (ix) + (iy) * model.nx + (iz) * model.nxy;

        }
      
        /// <summary>
        /// Inverse of IJKGslibBlock. Integer division peels off z, then y, and x is the remainder.
        /// </summary>
        public void IxyzBlock(int ibloc, out int ix, out int iy, out int iz)
		{   
			//Given the index co-ordinate of a block in the reblock model and return the x,y and z node

			iz=System.Convert.ToInt32((ibloc)/nxyo);
			iy =System.Convert.ToInt32 ((ibloc-iz*nxyo)/nxo);
			ix =ibloc -(iz)*nxyo -(iy)*nxo;		
		}
        /// <summary>
        /// Returns the block centre, because xmno is already shifted to the centre of the first
        /// block.
        /// </summary>
        public void XcYcZcBlock(int ix, int iy, int iz, out double xc, out double yc, out double zc)
		{   		  
			//Given the index co-ordinate of a block in the reblock model and return the x,y and z node
			xc=xmno+System.Convert.ToDouble(ix)*xsizo;
			yc=ymno+System.Convert.ToDouble(iy)*ysizo;
			zc=zmno+System.Convert.ToDouble(iz)*zsizo;		
		}

        public void IxyzPoint(int ipoint, out int ix, out int iy, out int iz)
        {
            //Given the index co-ordinate of a block in the reblock model and return the x,y and z node

            iz = System.Convert.ToInt32((ipoint) / model.nxy);
            iy = System.Convert.ToInt32((ipoint - iz * model.nxy) / model.nx);
            ix = ipoint - (iz) * model.nxy - (iy) * model.nx;
        }
        public void XcYcZcPoint(int ix, int iy, int iz, out double xc, out double yc, out double zc)
        {
            //Given the index co-ordinate of a block in the reblock model and return the x,y and z node
            xc = model.xmn + System.Convert.ToDouble(ix) * model.xsiz;
            yc = model.ymn + System.Convert.ToDouble(iy) * model.ysiz;
            zc = model.zmn + System.Convert.ToDouble(iz) * model.zsiz;
        }
       #endregion

       #region PRIVATE METHODS
        /// <summary>
        /// The size check compares the size ratio to the nearest whole number within Eps, so
        /// multiples that are not exactly representable in binary are still accepted.
        /// </summary>
        private void Intialise(SimReblockParams  reparm)
		{
            if (NotMultiple(reparm.ReblockSize.InX, model.xsiz) || NotMultiple(reparm.ReblockSize.InY, model.ysiz) || NotMultiple(reparm.ReblockSize.InZ, model.zsiz))
            {
                throw new System.ArgumentException("Reblock size must be multiple of the grid size");
            }
            int xAdd=System.Convert.ToInt32( reparm.ReblockSize.InX/model.xsiz);
            int yAdd=System.Convert.ToInt32( reparm.ReblockSize.InY/model.ysiz);
            int zAdd= System.Convert.ToInt32 (reparm.ReblockSize.InZ/model.zsiz);
			 
			// Example: 10 x 10 x 5 blocks over 5 x 5 x 5 cells give xAdd=2, yAdd=2, zAdd=1, so
			// nsublocko=4.
			nsublocko = xAdd * yAdd * zAdd;

            double frx = System.Convert.ToDouble(model.nx) / xAdd;
            double fry = System.Convert.ToDouble(model.ny) / yAdd;
            double frz = System.Convert.ToDouble(model.nz) / zAdd;

            nxo = model.nx / xAdd; nyo = model.ny / yAdd; nzo = model.nz / zAdd;
            // Rounds the block count up when the fine grid does not divide evenly, so a partial
            // block still covers the leftover cells. Eps absorbs rounding in the ratio.
            if (frx - Eps > nxo) nxo++;
            if (fry - Eps > nyo) nyo++;
            if (frz - Eps > nzo) nzo++;
			// Set the discretization of the high resolution grid :
		
			xsizo	= reparm.ReblockSize.InX;
			ysizo	= reparm.ReblockSize.InY;
			zsizo	= reparm.ReblockSize.InZ;
			
			// Set the grid network parameters :
			
			xmno	= (model.xmn) + ((System.Convert.ToDouble(xAdd))/2 - 0.5)*(model.xsiz);
			ymno	= (model.ymn) + ((System.Convert.ToDouble(yAdd))/2 - 0.5)*(model.ysiz);
			zmno	= (model.zmn) + ((System.Convert.ToDouble(zAdd))/2 - 0.5)*(model.zsiz);
			nxyo		= nxo*nyo;
			nxyzo	= nxyo * nzo;
            Numsim = model.Numsim;

       }

        private bool NotMultiple(double size, double cell)
        {
            double ratio = size / cell;
            return System.Math.Abs(ratio - System.Math.Round(ratio)) > Eps;
        }
        #endregion
    }
}
