/*
 * Builds the flat per-block arrays (centres, sizes, density and a grid index) that estimation
 * walks, for the cells of one domain on a regular grid. The constructor first reads the grid
 * dimensions and, for user models, the domain's cells. It then either generates every cell of the
 * grid, copies the user cells directly, or, for sub-blocked user models, collapses sub-blocks to
 * the distinct parent cells that contain them. The grid index is z-fastest (IJKDataMine), and
 * XcYcZc turns such an index back into a block centre. Because of this, Initialise must set the
 * grid before any index is computed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dranoro.Supervisor.Core.Math.Variography.Kna;

namespace Dranoro.Supervisor.Core.Math.Variography.LKNO
{
    public class LKNOBlankModHelper
    {
        /// <summary>
        /// Cells behind the arrays. For sub-blocked user models it keeps the sub-blocks, while the
        /// arrays hold their parent cells.
        /// </summary>
        public IEnumerable<BlankCell> BlankModel;
        public bool IsUserModel;
        public bool IsSubBlock;

        /// <summary>
        /// Parallel arrays: entry n of each one describes the same block.
        /// </summary>
        public double[] Xc;
        public double[] Yc;
        public double[] Zc;
        public double[] Xinc;
        public double[] Yinc;
        public double[] Zinc;
        public double[] Den;
        public int[] IJK;

        public int nx;
        public int ny;
        public int nz;
        public int nxyz;
        public int nxy;
        /// <summary>
        /// Taken from the model definition's centroid, so coordinates built as xmn + ix * xsiz are
        /// block centres, not corners.
        /// </summary>
        public double xmn;
        public double ymn;
        public double zmn;
        public double xsiz;
        public double ysiz;
        public double zsiz;

        public LKNOBlockHelper _block;

        public LKNOBlankModHelper(LKNOModelDefinition _modeDeff,string domain)
        {
            IsSubBlock = _modeDeff.IsSubBlock;
            IsUserModel = _modeDeff.IsUserModel;
            BlankModel = Initialise(_modeDeff,domain);

            if (!IsUserModel)
            {
                // Initialise returns an empty list when there is no user model, so the whole grid
                // is generated here and BlankModel is replaced.
                MakeBlankModel();

            }
            else
            {
                if (IsSubBlock == false)
                {
                    IEnumerable<BlankCell> bm = BlankModel;
                    // BlankModel is an ordered query, so every array is filled in ascending IJK
                    // order and the arrays stay aligned with each other.
                    Xc = (from v in bm
                          select v.Centroid.X).ToArray<double>();
                    Yc = (from v in bm
                          select v.Centroid.Y).ToArray<double>();
                    Zc = (from v in bm
                          select v.Centroid.Z).ToArray<double>();

                    Xinc = (from v in bm
                            select v.Size.InX).ToArray<double>();
                    Yinc = (from v in bm
                            select v.Size.InY).ToArray<double>();
                    Zinc = (from v in bm
                            select v.Size.InZ).ToArray<double>();
                    Den = (from v in bm
                           select v.Density).ToArray<double>();
                    int length = Xc.Length;
                    IJK = new int[length];
                    for (int i = 0; i < length; i++)
                    {
                        IJK[i] = IJKDataMine(Xc[i], Yc[i], Zc[i]);

                    }// IJK

                }
                else
                {
                    CreateFullBlockModel(BlankModel);
                }
            }

        }

        private void CreateFullBlockModel(IEnumerable<BlankCell> _blankmodel)
        {
            List<BlankCell> fullBlankModel = new List<BlankCell>();
            foreach (BlankCell bl in _blankmodel )
            {
                // Each sub-block maps to the index of the parent grid cell that contains its
                // centroid, so several sub-blocks can share one index.
                int newIJK = IJKDataMine(bl.Centroid.X, bl.Centroid.Y, bl.Centroid.Z);
                Dranoro.Supervisor.Core.Math.Utils.Point3d centroid = new Utils.Point3d(bl.Centroid.X, bl.Centroid.Y, bl.Centroid.Z);
                Dranoro.Supervisor.Core.Math.Utils.Size3<double> size  = new Utils.Size3<double > (bl.Size.InX , bl.Size.InY , bl.Size.InZ); 
                fullBlankModel.Add(new BlankCell(centroid, size, bl.Density, bl.Domain, newIJK));
 
            }
            // Sorted, duplicate-free parent indices give one output block per occupied parent
            // cell; sub-blocks with indices 7, 7 and 3 give 3 and 7.
            int[] arrIJK = (from v in (from v in fullBlankModel
            orderby v.IJK
            select v)
            select v.IJK).Distinct<int>().ToArray<int>();

            int lngth = arrIJK.Length;
            Xc = new double[lngth];
            Yc = new double[lngth];
            Zc = new double[lngth];
            Xinc = new double[lngth];
            Yinc = new double[lngth];
            Zinc = new double[lngth];
            Den = new double[lngth];
            IJK = new int[lngth];

            for (int i = 0; i < lngth; i++)
            {
                // Parent blocks take the grid centre, the full grid cell size and a density of
                // 1.0, not the sub-block values.
                Double[] _centre = XcYcZc(arrIJK[i]);
                Xc[i] = _centre[0];
                Yc[i] = _centre[1];
                Zc[i] = _centre[2];
                Xinc[i] = xsiz;
                Yinc[i] = ysiz;
                Zinc[i] = zsiz;
                Den[i] = 1.0;
                IJK[i] = arrIJK[i];
            }// IJK

        }

        private IEnumerable<BlankCell> Initialise(LKNOModelDefinition _modeDeff, string domain)
        {
            // Set the grid dimensions
            nx = _modeDeff.NxNyNz.InX;
            xmn = _modeDeff.Centroid.X;
            xsiz = _modeDeff.Size.InX;

            ny = _modeDeff.NxNyNz.InY;
            ymn = _modeDeff.Centroid.Y;
            ysiz = _modeDeff.Size.InY;

            nz = _modeDeff.NxNyNz.InZ;
            zmn = _modeDeff.Centroid.Z;
            zsiz = _modeDeff.Size.InZ;

            // Cached products used when encoding and decoding indices.
            nxy = nx * ny;
            nxyz = nxy * nz;

            List<BlankCell> _bc = new List<BlankCell>();
            if (_modeDeff.IsUserModel)
            {

                foreach (BlankCell bm in _modeDeff.UserBlankModel)
                {
                    // Only cells whose Domain equals the requested domain are kept, and their
                    // index is recomputed on this grid.
                    if (bm.Domain == domain)
                    {
                        int newIJK = IJKDataMine(bm.Centroid.X, bm.Centroid.Y, bm.Centroid.Z);
                        BlankCell bc = new BlankCell(bm.Centroid, bm.Size, bm.Density, newIJK);
                        _bc.Add(bc); //User has defined a blank model
                    }
                }
            }
            // Deferred query, so the sort runs again each time BlankModel is enumerated.
            return (from v in _bc
                    orderby v.IJK
                    select v);
        }

        private void MakeBlankModel()
        {
            double[] blkCentre = new double[3];
            Xc = new double[nxyz];
            Yc = new double[nxyz];
            Zc = new double[nxyz];
            Xinc = new double[nxyz];
            Yinc = new double[nxyz];
            Zinc = new double[nxyz];
            Den = new double[nxyz];
            IJK = new int[nxyz];
            List<BlankCell> _blankModel = new List<BlankCell>();
            // Cells are generated with i in x-fastest order (see BlocCentre), while IJK stores the
            // z-fastest index of the same cell. Every generated cell gets domain "1" and density
            // 1.0.
            for (int i = 0; i < nxyz; i++)
            {
                blkCentre = BlocCentre(i);
                Xc[i] = blkCentre[0];
                Yc[i] = blkCentre[1];
                Zc[i] = blkCentre[2];
                Xinc[i] = xsiz;
                Yinc[i] = ysiz;
                Zinc[i] = zsiz;
                Den[i] = 1.0;
                IJK[i] = IJKDataMine(Xc[i],Yc[i],Zc[i]);

                _blankModel.Add(new BlankCell(new Utils.Point3d(Xc[i], Yc[i], Zc[i]),
                    new Utils.Size3<double>(Xinc[i], Yinc[i], Zinc[i]), 1.0, "1", IJK[i]));

            }
            BlankModel = _blankModel;
        }

        /// <summary>
        /// This uses the GSlib IJK code, but not used as yet.
        /// </summary>
        private int IJKGslib(double xc, double yc, double zc)
        {
            int ix = KnaGslibHelper.Getindx(nx, xmn, xsiz, xc);
            int iy = KnaGslibHelper.Getindx(ny, ymn, ysiz, yc);
            int iz = KnaGslibHelper.Getindx(nz, zmn, zsiz, zc);
            // x-fastest index: with nx 3, ny 4, ix 2, iy 1 and iz 1 it gives 2 + 3 + 12 = 17.
            return (ix + (iy) * nx + (iz) * nxy);
        }


        /// <summary>
        /// This Uses the DataMine IJK Code, currently used in the $GRIDDEF work
        /// </summary>
        private int IJKDataMine(double xc, double yc, double zc)
        {
            int ix = KnaGslibHelper.Getindx(nx, xmn, xsiz, xc);
            int iy = KnaGslibHelper.Getindx(ny, ymn, ysiz, yc);
            int iz = KnaGslibHelper.Getindx(nz, zmn, zsiz, zc);
            // z-fastest index: with ny 4, nz 5, ix 2, iy 1 and iz 3 it gives 3 + 5 + 40 = 48.
            // XcYcZc reverses it.
            return (iz + (iy) * nz + (ix) * nz * ny);
            
        }

        /// <summary>
        /// Decodes an x-fastest index into a block centre. With nx 3 and ny 4, index 17 gives iz 17
        /// / 12 = 1, iy 5 / 3 = 1 and ix 2.
        /// </summary>
        private double[] BlocCentre(int index)
        {
            int iz = index / nxy;
            int iy = (index - (iz) * nxy) / nx;
            int ix = (index - (iz) * nxy - iy * nx);

            double xb = xmn + Convert.ToDouble(ix) * xsiz;
            double yb = ymn + Convert.ToDouble(iy) * ysiz;
            double zb = zmn + Convert.ToDouble(iz) * zsiz;
            return new double[] { xb, yb, zb };


        }


        /// <summary>
        /// Inverse of IJKDataMine. With ny 4 and nz 5, index 48 gives ix 48 / 20 = 2, iy 8 / 5 = 1
        /// and iz 3; each is then scaled by the cell size from the grid origin.
        /// </summary>
        public double[] XcYcZc(int ijk)
        {
            int ix = ijk / ( nz * ny );
            int iy = (ijk - (ix) * nz * ny) / nz;
            int iz = (ijk - (ix) * nz * ny - iy * nz);

            double xc = xmn + Convert.ToDouble(ix) * xsiz;
            double yc = ymn + Convert.ToDouble(iy) * ysiz;
            double zc = zmn + Convert.ToDouble(iz) * zsiz;
            return new double[] { xc, yc, zc }; //centre of block
        }
    }
}
