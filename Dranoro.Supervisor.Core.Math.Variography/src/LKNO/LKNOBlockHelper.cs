/*
 * Holds the block grid read from LKNOBlockParams and derives the within-block geometry used for
 * kriging. Initialise copies counts, origin and sizes, and caps the discretisation counts at the
 * Max_ fields. BlockPartition builds the discretisation points, and BlocVar calls it before using
 * them. Callers that read xdb, ydb or zdb need BlockPartition or BlocVar to have run first.
 * BlocCentre maps a flat block index to coordinates.
 */
using System;
using System.Linq;
using Dranoro.Supervisor.Core.Math.Variography.Gslib;

namespace Dranoro.Supervisor.Core.Math.Variography.LKNO
{
    public class LKNOBlockHelper
    {
        public int nx = 0;
        public int ny = 0;
        public int nz = 0;
        public int nxyz = 0;
        public int nxy = 0;
        public double xmn, ymn, zmn;
        public double xsiz, ysiz, zsiz;


        public bool IsSubBlock = false;
        public bool IsUserModel = false;

        public int Max_nxdis = 10;
        public int Max_nydis = 10;
        public int Max_nzdis = 10;

        /// <summary>
        /// Product of the capped discretisation counts, set in Initialise. It can differ from ndb,
        /// which BlockPartition computes after also raising zero or negative counts to 1.
        /// </summary>
        public int MAXDIS = 0;
        public int nxdis = 1;
        public int nydis = 1;
        public int nzdis = 1;

        public int ndb = 0;
        public double[] xdb;
        public double[] ydb;
        public double[] zdb;



        public double[] Xc;
        public double[] Yc;
        public double[] Zc;
        public double[] Xinc;
        public double[] Yinc;
        public double[] Zinc;
        public double[] Den;
        public int[] IJK;

        //local variables
        double[] dum = new double[1];

        public LKNOBlockHelper(LKNOBlockParams blockParams)
        {
            Initialise(blockParams);
        }

        /// <summary>
        /// Clamps each discretisation count to the range 1 to its Max_ field. It then fills xdb,
        /// ydb and zdb with the centres of equal sub-cells, measured from the block's lower corner.
        /// </summary>
        public void BlockPartition()
        {
            if (nxdis < 1) nxdis = 1;
            if (nydis < 1) nydis = 1;
            if (nzdis < 1) nzdis = 1;

            if (nxdis > Max_nxdis) { nxdis = Max_nxdis; }
            if (nydis > Max_nydis) { nydis = Max_nydis; }
            if (nzdis > Max_nzdis) { nzdis = Max_nzdis; }
            ndb = nxdis * nydis * nzdis;
            xdb = new double[ndb];
            ydb = new double[ndb];
            zdb = new double[ndb];
            double xloc, yloc, zloc;
            double hxsize = xsiz / System.Math.Max(Convert.ToDouble(nxdis), 1.0);
            double hysize = ysiz / System.Math.Max(Convert.ToDouble(nydis), 1.0);
            double hzsize = zsiz / System.Math.Max(Convert.ToDouble(nzdis), 1.0);
            int ddb = -1;

            // Starts one and a half sub-cells below centre so the first increment lands on the
            // first sub-cell centre. For example, xsiz=10 and nxdis=2 gives hxsize=5 and a start
            // of -7.5. The loop then gives xloc values of -2.5 and 2.5, stored as 2.5 and 7.5.
            xloc = -0.5f * (xsiz + hxsize);

            for (int ix = 0; ix < nxdis; ix++)
            {
                xloc = xloc + hxsize;
                yloc = -0.5f * (ysiz + hysize);
                for (int iy = 0; iy < nydis; iy++)
                {
                    yloc = yloc + hysize;
                    zloc = -0.5f * (zsiz + hzsize);
                    for (int iz = 0; iz < nzdis; iz++)
                    {
                        zloc = zloc + hzsize;
                        // The z index varies fastest, so point ddb sits at ix*nydis*nzdis +
                        // iy*nzdis + iz.
                        ddb = ddb + 1;
                        xdb[ddb] = xloc + 0.5f * xsiz;
                        ydb[ddb] = yloc + 0.5f * ysiz;
                        zdb[ddb] = zloc + 0.5f * zsiz;
                    }
                }
            }


        }

        /// <summary>
        /// Averages the point covariance over every ordered pair of discretisation points. With a
        /// single point there are no pairs, and the variogram's total sill is returned instead.
        /// </summary>
        public double BlocVar(GslibVariogram variogram)
        {
            double cmax;
            double cov;

            double avg = variogram.TotalSill;

            BlockPartition();

            double[] p1 = new double[3];
            double[] p2 = new double[3];

            if (ndb > 1)
            {
                avg = 0;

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

                        GslibUtils.PointCovariance(variogram, p1, p2, out cmax, out cov);

                        // Removes the nugget from each point's pairing with itself, so the
                        // within-block average does not count it at zero separation.
                        if (i == j) cov = cov - variogram.Nugget;

                        avg = avg + cov;
                    }
                }
                // Divides by ndb squared, which is the number of ordered pairs summed above.
                avg = avg / Convert.ToDouble(ndb * ndb);
            }
            return avg;
        }

        /// <summary>
        /// Decomposes the index with x fastest, then y, then z. For example, nx=10, ny=5 and
        /// index=123 give iz=2, iy=2 and ix=3. The result is then xmn+3*xsiz, ymn+2*ysiz and
        /// zmn+2*zsiz.
        /// </summary>
        public void BlocCentre(int index, out double[] XYZCentre)
        {
            nxy = nx * ny;
            int iz = index / nxy;
            int iy = (index - iz * nxy) / nx;
            int ix = index - iz * nxy - iy * nx;

            double lx = xmn + Convert.ToDouble(ix) * xsiz;
            double ly = ymn + Convert.ToDouble(iy) * ysiz;
            double lz = zmn + Convert.ToDouble(iz) * zsiz;

            XYZCentre = new double[] { lx, ly, lz };
        }

        void Initialise(LKNOBlockParams blockParams)
        {
            this.nx = blockParams.NxNyNz.InX;
            this.xmn = blockParams.Centroid.X;
            this.xsiz = blockParams.Size.InX;
            this.ny = blockParams.NxNyNz.InY;
            this.ymn = blockParams.Centroid.Y;
            this.ysiz = blockParams.Size.InY;
            this.nz = blockParams.NxNyNz.InZ;
            this.zmn = blockParams.Centroid.Z;
            this.zsiz = blockParams.Size.InZ;
            this.nxdis = System.Math.Min(Max_nxdis, blockParams.Discretisation.InX);
            this.nydis = System.Math.Min(Max_nydis, blockParams.Discretisation.InY);
            this.nzdis = System.Math.Min(Max_nzdis, blockParams.Discretisation.InZ);
            this.MAXDIS = this.nxdis * this.nydis * this.nzdis;
            this.nxyz = this.nx * this.ny * this.nz;
        }
    }
}
