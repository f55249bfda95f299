/*
 * Maps between flattened cell indices, per-axis indices and cell-centre coordinates of a regular
 * 3D grid configured from ModelParams, and writes per-domain coordinate, index, simulation and
 * path arrays to binary files under a base folder. The constructor copies grid size, origin,
 * spacing and simulation settings and derives one random seed per simulation. Every index
 * conversion then reads those shared fields, with a flattened index laid out as ix + iy*nx +
 * iz*nx*ny. BinaryPutAllDomXYZTogether must run after BinaryStoreXYZ has written a file for every
 * listed domain, since it reads those files back and merges them with the domain name appended.
 * SgsOutputModelCell holds one output cell's centre, domain, grade, probability and density.
 */
#region

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Dranoro.Supervisor.Core.Math.Variography.Kna;

#endregion

namespace Dranoro.Supervisor.Core.Math.Variography.Sgs
{
    /// <summary>
    /// Grid state lives in public mutable fields, so callers may read or change nx, ny, nz, origins
    /// and sizes directly. The index methods use whatever values are current, but nxy is refreshed
    /// only by Initialise and CellCentre.
    /// </summary>
    public class SgsModelHelper
    {
        /// <summary>
        /// Replaced by modelParams.Numsim in Initialise, where it also sets the length of SimSeed.
        /// </summary>
        public int Numsim = 1;

        public int[] SimSeed; //random seed for number generation
        /// <summary>
        /// Cell counts along each axis; nxy and nxyz are products of these, set in Initialise.
        /// </summary>
        public int nx;
        public int ny;
        public int nz;
        public int nxyz;
        public int nxy;
        /// <summary>
        /// Grid origin taken from the model centroid: a cell with axis index 0 has its centre
        /// exactly here, and index k lies at the origin plus k times the cell size.
        /// </summary>
        public double xmn;
        public double ymn;
        public double zmn;
        /// <summary>
        /// Cell sizes default to 1.0, but Initialise replaces them with the model grid spacing.
        /// </summary>
        public double xsiz = 1.0;
        public double ysiz = 1.0;
        public double zsiz = 1.0;
        public List<string> DomainName;
        public int ktype;
        public int Seed = 1111;
        public double[] irockKJI;
        public double[] Xc;
        public double[] Yc;
        public double[] Zc;
        private readonly double[] dum = new double[1];
        /// <summary>
        /// Filled by DataIndex with one row per data point: columns 0 to 2 hold the per-axis
        /// indices and column 3 the flattened index.
        /// </summary>
        public int[,] dataIndex;
        /// <summary>
        /// Filled by DataIndex with the centre of the cell holding each data point, one x, y, z row
        /// per point.
        /// </summary>
        public double[,] IJKCoor;

 
        public int NumPoint;
         
        private double TolDistance = 1.0E+21;

        public StreamWriter MeanVarianceWriter;
        private bool isSubcell;

        /// <summary>
        ///     Constructor
        /// </summary>
        /// <param name="modelParams"></param>
        public SgsModelHelper(ModelParams modelParams)
        {
            // Grid and seeds are set before BasePath, which only the file methods use.
            Initialise(modelParams);
            BasePath = modelParams.BasePath;
        }

        /// <summary>
        /// When null or empty, the file methods fall back to SgsStorageFoder.BasePath as the root
        /// folder.
        /// </summary>
        public string BasePath { get; set; }

        /// <summary>
        /// Put all coordinate together for model rebuild
        /// </summary>
        public void BinaryPutAllDomXYZTogether(List<string> domainName)
        {
            // Both the input and output folders resolve to the same coordinates folder, so the
            // merged file sits beside the per-domain files it reads.
            string path = string.IsNullOrEmpty(BasePath)
                          ? SgsStorageFoder.BasePath + SgsStorageFoder.CoordinatesFolderPath
                          : BasePath + SgsStorageFoder.CoordinatesFolderPath;
            string binaryXYZAllDomFilePath = path;

            string path2 = string.IsNullOrEmpty(BasePath)
                          ? SgsStorageFoder.BasePath + SgsStorageFoder.CoordinatesFolderPath
                          : BasePath + SgsStorageFoder.CoordinatesFolderPath;
            string binaryXYZDomFilePath = path2;

            const string file = "XYZAllDomain";
            string combineDel = Path.Combine(binaryXYZAllDomFilePath, file);

            if (!Directory.Exists(binaryXYZAllDomFilePath))
                Directory.CreateDirectory(binaryXYZAllDomFilePath);
            // FileMode.Create truncates any earlier merged file, so a rerun does not append
            // duplicate records.
            var writeAllDom = new BinaryWriter(File.Open(combineDel, FileMode.Create));
            for (int i = 0; i < domainName.Count(); i++)
            {
                // Names are trimmed to match the file names BinaryStoreXYZ builds, which also
                // trims the domain.
                string domainName1 = domainName[i].Trim();
                var domain = "XYZDom" + domainName1;
                string combine = Path.Combine(binaryXYZDomFilePath, domain);

                // Every listed domain must already have a coordinate file; the first missing one
                // stops the merge with an ArgumentException.
                if (!File.Exists(combine))
                    throw new ArgumentException("Coordinate file " + combine + " does not exist!");

                using (var reader = new BinaryReader(File.Open(combine, FileMode.Open)))
                {
                    // Each record is a length-prefixed string as written by
                    // BinaryWriter.Write(string), and reading stops at end of stream. For example,
                    // record "10.5,20,3" from domain "A" is written out as "10.5,20,3,A".
                    while (reader.BaseStream.Position != reader.BaseStream.Length)
                    {
                        writeAllDom.Write(reader.ReadString() + "," + domainName1);
                    }
                    reader.Close();
                }
            }
            writeAllDom.Close();
        }

        /// <summary>
        /// Writes each value as an 8-byte double, with no count or header, to IJKDom plus the
        /// trimmed domain under the temporary coordinates folder, replacing any earlier file. The
        /// value count is therefore the file length divided by 8.
        /// </summary>
        public void BinaryStoreIJK(double[] ijk, string domain)
        {
            int intnum = ijk.Length;
            string path = string.IsNullOrEmpty(BasePath) ? SgsStorageFoder.BasePath + SgsStorageFoder.TempCoordinatesFolderPath : BasePath + SgsStorageFoder.TempCoordinatesFolderPath;
            if (!Directory.Exists(path)) Directory.CreateDirectory(path);
            string file2 = "IJKDom" + domain.Trim();
            string combCordi = Path.Combine(path, file2);

            using (var cordiBinWriter = new BinaryWriter(File.Open(combCordi, FileMode.Create)))
            {
                for (int i = 0; i < intnum; i++)
                {
                    cordiBinWriter.Write(ijk[i]);
                }
                cordiBinWriter.Close();
            }
        }

        /// <summary>
        /// Writes realisation isim of one domain as raw 8-byte doubles to
        /// Dom&lt;domain&gt;sim&lt;isim&gt; in the temporary simulation folder. Unlike the
        /// coordinate files, the domain is used untrimmed, so " A" and "A" give different files.
        /// </summary>
        public void BinaryStoreSim(int isim, double[] sim, string domain)
        {
            int intnum = sim.Length;
            string path = string.IsNullOrEmpty(BasePath) ? SgsStorageFoder.BasePath + SgsStorageFoder.TempSimFolderPath : BasePath + SgsStorageFoder.TempSimFolderPath;
            if (!Directory.Exists(path)) Directory.CreateDirectory(path);
            string file2 = "Dom" + domain + "sim" + Convert.ToString(isim);
            string combCordi = Path.Combine(path, file2);

            using (var cordiBinWriter = new BinaryWriter(File.Open(combCordi, FileMode.Create)))
            {
                for (int i = 0; i < intnum; i++)
                {
                    cordiBinWriter.Write(sim[i]);
                }
                cordiBinWriter.Close();
            }
        }

        /// <summary>
        /// Same layout as BinaryStoreSim but for a realisation's order array, stored as
        /// PathDom&lt;domain&gt;sim&lt;isim&gt; in the same folder. Only the PathDom prefix
        /// separates these names from the simulation files.
        /// </summary>
        public void BinaryStorePath(int isim, double[] order, string domain)
        {
            int intnum = order.Length;
            string path = string.IsNullOrEmpty(BasePath) ? SgsStorageFoder.BasePath + SgsStorageFoder.TempSimFolderPath : BasePath + SgsStorageFoder.TempSimFolderPath;
            if (!Directory.Exists(path)) Directory.CreateDirectory(path);
            string file2 = "PathDom" + domain + "sim" + Convert.ToString(isim);
            string combCordi = Path.Combine(path, file2);

            using (var cordiBinWriter = new BinaryWriter(File.Open(combCordi, FileMode.Create)))
            {
                for (int i = 0; i < intnum; i++)
                {
                    cordiBinWriter.Write(order[i]);
                }
                cordiBinWriter.Close();
            }
        }

        public void BinaryStoreXYZ(double[] xc, double[] yc, double[] zc, string domain)
        {
            // xc drives the count; yc and zc must be at least as long. Values are written in the
            // invariant culture, so a decimal comma never splits a record's fields.
            int intnum = xc.Length;
            string path = string.IsNullOrEmpty(BasePath) ? SgsStorageFoder.BasePath + SgsStorageFoder.CoordinatesFolderPath : BasePath + SgsStorageFoder.CoordinatesFolderPath;
            if (!Directory.Exists(path)) Directory.CreateDirectory(path);
            string file2 = "XYZDom" + domain.Trim();

            string combCordi = Path.Combine(path, file2);

            using (var cordiBinWriter = new BinaryWriter(File.Open(combCordi, FileMode.Create)))
            {
                for (int i = 0; i < intnum; i++)
                {
                    // Each record is one "x,y,z" string, the format BinaryPutAllDomXYZTogether
                    // reads back.
                    cordiBinWriter.Write(xc[i].ToString(CultureInfo.InvariantCulture) + "," + yc[i].ToString(CultureInfo.InvariantCulture) + "," + zc[i].ToString(CultureInfo.InvariantCulture));
                }
                cordiBinWriter.Close();
            }
        }

        /// <summary>
        /// Overload taking flattened cell indices: each value is truncated to int and turned into
        /// its cell centre, giving the same record format as the coordinate overload. With nx=10,
        /// ny=5, origin 0 and sizes 1, index 123 is written as "3,2,2".
        /// </summary>
        public void BinaryStoreXYZ(double[] ijk, string domain)
        {
            int intnum = ijk.Length;
            string path = string.IsNullOrEmpty(BasePath) ? SgsStorageFoder.BasePath + SgsStorageFoder.CoordinatesFolderPath : BasePath + SgsStorageFoder.CoordinatesFolderPath;
            if (!Directory.Exists(path)) Directory.CreateDirectory(path);
            string file2 = "XYZDom" + domain.Trim();
            string combCordi = Path.Combine(path, file2);
            double xc, yc, zc;
            using (var cordiBinWriter = new BinaryWriter(File.Open(combCordi, FileMode.Create)))
            {
                for (int i = 0; i < intnum; i++)
                {
                    CellCentre((int)ijk[i], out xc, out yc, out zc);
                    cordiBinWriter.Write(xc.ToString(CultureInfo.InvariantCulture) + "," + yc.ToString(CultureInfo.InvariantCulture) + "," + zc.ToString(CultureInfo.InvariantCulture));
                }
                cordiBinWriter.Close();
            }
        }

        /// <summary>
        /// Decodes a flattened index by integer division: layer = index / (nx*ny), row = remainder
        /// / nx, and column is what is left. Each index is then scaled by the cell size from the
        /// origin. With nx=10 and ny=5, index 123 gives ix=3, iy=2, iz=2. An nx or ny of zero
        /// throws DivideByZeroException.
        /// </summary>
        public void CellCentre(int index, out double[] XYZCentre)
        {
            // Recomputed on each call so nxy follows any change to nx or ny after construction;
            // this also rewrites the shared field.
            nxy = nx*ny;
            int iz = index/nxy;
            int iy = (index - iz*nxy)/nx;
            int ix = index - iz*nxy - iy*nx;
            double xc = xmn + Convert.ToDouble(ix)*xsiz;
            double yc = ymn + Convert.ToDouble(iy)*ysiz;
            double zc = zmn + Convert.ToDouble(iz)*zsiz;
            XYZCentre = new[] {xc, yc, zc};
        }

        /// <summary>
        /// Same decoding as the array overload, but returns the centre through out parameters and
        /// allocates no array per call.
        /// </summary>
        public void CellCentre(int index, out double xc, out double yc, out double zc)
        {
            nxy = nx * ny;
            int iz = index / nxy;
            int iy = (index - iz * nxy) / nx;
            int ix = index - iz * nxy - iy * nx;
            xc = xmn + Convert.ToDouble(ix) * xsiz;
            yc = ymn + Convert.ToDouble(iy) * ysiz;
            zc = zmn + Convert.ToDouble(iz) * zsiz;
        }

        /// <summary>
        /// Returns, in InputModel order, the IJK value of each entry whose trimmed Domain equals
        /// the trimmed domain. The result is empty when none match, and an entry with a null Domain
        /// throws.
        /// </summary>
        public double[] CopyDomainGrid(ModelParams modelParams, string domain)
        {
            var dompoint = new List<double>();
            foreach (var kn in modelParams.InputModel)
                {
                    if (kn.Domain.Trim() == domain.Trim()) dompoint.Add(kn.IJK);
                }
            return dompoint.ToArray();
        }

        /// <summary>
        /// Find the grid indices and cell centres of the data points
        /// </summary>
        /// <param name="data"></param>
        /// <param name="model"></param>
        public void DataIndex(Data data, SgsModelHelper model)
        {
            // data.x sets the point count, so data.y and data.z must be at least as long.
            int nump = data.x.Length;

            dataIndex = new int[nump, 4];
            IJKCoor = new double[nump, 3];

            for (int i = 0; i < nump; i++)
            {
                int[] ixyz1 = IxyzSample(i, data.x, data.y, data.z, model);
                dataIndex[i, 0] = ixyz1[0];
                dataIndex[i, 1] = ixyz1[1];
                dataIndex[i, 2] = ixyz1[2];
                // Flattened with model's nx and nxy, while the centres below use this instance's
                // origin and sizes; the two agree when model shares this helper's grid.
                dataIndex[i, 3] = ixyz1[0] + ixyz1[1]*model.nx + ixyz1[2]*model.nxy;
                IJKCoor[i, 0] = XcYcZc(ixyz1)[0];
                IJKCoor[i, 1] = XcYcZc(ixyz1)[1];
                IJKCoor[i, 2] = XcYcZc(ixyz1)[2];
            }
        }

        public int IJKGslibPoint(double xc, double yc, double zc)
        {
            int iz = KnaGslibHelper.Getindx(nx, xmn, xsiz, xc);
            int iy = KnaGslibHelper.Getindx(ny, ymn, ysiz, yc);
            int ix = KnaGslibHelper.Getindx(nz, zmn, zsiz, zc);
            return iz + iy*nx + ix*nxy;
        }

        /// <summary>
        /// Returns the axis indices in x, y, z order: first the position within a row, then the
        /// row, then index / nxy. It relies on nxy already being set.
        /// </summary>
        public int[] IxyzPoint(int index)
        {
            int ix = Convert.ToInt32(index/nxy);
            int iy = Convert.ToInt32((index - ix*nxy)/nx);
            int iz = index - ix*nxy - iy*nx;
            return new[] {iz, iy, ix};
        }

         
        /// <summary>
        /// Out-parameter form of the same decoding. It does not recompute nxy, so an nxy of zero
        /// throws DivideByZeroException.
        /// </summary>
        public void IxyzPoint(int index, out int ix, out int iy, out int iz)
        {
            iz = Convert.ToInt32(index / nxy);
            iy = Convert.ToInt32((index - iz * nxy) / nx);
            ix = index - iz * nxy - iy * nx;
        }

         
        /// <summary>
        /// Each coordinate goes to KnaGslibHelper.Getindx with that axis's count, origin and cell
        /// size; the results are per-axis, not flattened.
        /// </summary>
        public void IxyzPoint(double xc, double yc, double zc, out int ix, out int iy, out int iz)
        {
            ix = KnaGslibHelper.Getindx(nx, xmn, xsiz, xc);
            iy = KnaGslibHelper.Getindx(ny, ymn, ysiz, yc);
            iz = KnaGslibHelper.Getindx(nz, zmn, zsiz, zc);
        }

        /// <summary>
        /// Turns axis indices into a cell centre without any range check, so indices outside the
        /// grid give points outside it.
        /// </summary>
        public void XcYcZcPoint(int ix, int iy, int iz, out double x, out double y, out double z)
        {
            x = xmn + Convert.ToDouble(ix)*xsiz;
            y = ymn + Convert.ToDouble(iy)*ysiz;
            z = zmn + Convert.ToDouble(iz)*zsiz;
        }

        private void Initialise(ModelParams modelParams)
        {
            Numsim = modelParams.Numsim;
            ktype = modelParams.Ktype;
            Seed = modelParams.Seed;

            // The seed sequence depends only on Seed: the first 1000 draws are discarded and the
            // next Numsim become SimSeed, so the same Seed always gives the same per-simulation
            // seeds. A Numsim of zero gives an empty array, and a negative one throws when the
            // array is created.
            var rand = new Random(Seed);
            for (int i = 0; i < 1000; i++)
            {
                rand.Next();
            }
            SimSeed = new int[Numsim];
            for (int i = 0; i < Numsim; i++)
            {
                SimSeed[i] = rand.Next();
            }
            xsiz = modelParams.GridSpacing.InX;
            ysiz = modelParams.GridSpacing.InY;
            zsiz = modelParams.GridSpacing.InZ;
            // Replaces the 1.0E+21 default.
            TolDistance = modelParams.TolDistance;

            DomainName = modelParams.DomainName;

            nx = modelParams.NxNyNz.InX;
            xmn = modelParams.Centroid.X;

            ny = modelParams.NxNyNz.InY;
            ymn = modelParams.Centroid.Y;

            nz = modelParams.NxNyNz.InZ;
            zmn = modelParams.Centroid.Z;

            // These products are fixed here; later changes to nx, ny or nz do not update them,
            // except where CellCentre refreshes nxy.
            nxy = nx*ny;
            nxyz = nx*ny*nz;
        }

        /// <summary>
        /// Combines the per-axis indices as ix + iy*nx + iz*nxy, the same layout CellCentre
        /// decodes.
        /// </summary>
        private int IJKGslib(double xc, double yc, double zc)
        {
           
            int ix = KnaGslibHelper.Getindx(nx, xmn, xsiz, xc);
            int iy = KnaGslibHelper.Getindx(ny, ymn, ysiz, yc);
            int iz = KnaGslibHelper.Getindx(nz, zmn, zsiz, zc);
            return ix + iy*nx + iz*nxy;
        }

        /// <summary>
        /// Looks up point id in the coordinate arrays against the grid of the model argument. Being
        /// static, it reads no field of this instance.
        /// </summary>
        private static int[] IxyzSample(int id, double[] x, double[] y, double[] z, SgsModelHelper model)
        {
            return new[]
                       {
                           KnaGslibHelper.Getindx(model.nx, model.xmn, model.xsiz, x[id]),
                           KnaGslibHelper.Getindx(model.ny, model.ymn, model.ysiz, y[id]),
                           KnaGslibHelper.Getindx(model.nz, model.zmn, model.zsiz, z[id])
                       };
        }

        /// <summary>
        /// Linear scan from the first element; an empty array throws IndexOutOfRangeException.
        /// </summary>
        private double Min(double[] array)
        {
            double min = array[0];
            for (int j = 1; j < array.Length; j++)
            {
                if (array[j] < min)
                    min = array[j];
            }
            return min;
        }

        /// <summary>
        /// Scan for the largest value; an empty array throws IndexOutOfRangeException.
        /// </summary>
        private double Max(double[] array)
        {
            double max = array[0];
            for (int i = 0; i < array.Length; i++)
            {
                if (array[i] > max)
                    max = array[i];
            }
            return max;
        }

        /// <summary>
        /// Same decoding as IxyzPoint, with elements returned in x, y, z order.
        /// </summary>
        private int[] IxyzBlock(int ibloc)
        {
            int ix = Convert.ToInt32(ibloc/nxy);
            int iy = Convert.ToInt32((ibloc - ix*nxy)/nx);
            int iz = ibloc - ix*nxy - iy*nx;
            return new[] {iz, iy, ix};
        }

        /// <summary>
        /// Out-parameter form; relies on nxy already being set.
        /// </summary>
        private void IxyzBlock(int ibloc, out int ix, out int iy, out int iz)
        {
            iz = Convert.ToInt32(ibloc / nxy);
            iy = Convert.ToInt32((ibloc - iz * nxy) / nx);
            ix = ibloc - iz * nxy - iy * nx;
        }

        /// <summary>
        /// Expects indices in x, y, z order, as IxyzSample produces.
        /// </summary>
        private double[] XcYcZc(int[] _Ixyz)
        {          
            return new[] {xmn + Convert.ToDouble(_Ixyz[0])*xsiz, ymn + Convert.ToDouble(_Ixyz[1])*ysiz, zmn + Convert.ToDouble(_Ixyz[2])*zsiz};
        }

        private void XcYcZc(int ix, int iy, int iz, out double x, out double y, out double z)
        {
            x = xmn + Convert.ToDouble(ix)*xsiz;
            y = ymn + Convert.ToDouble(iy)*ysiz;
            z = zmn + Convert.ToDouble(iz)*zsiz;
        }
    }

    /// <summary>
    /// Value holder for one output cell; only the constructors set Density, and Grade and Prob stay
    /// zero until assigned.
    /// </summary>
    public class SgsOutputModelCell
    {
        public SgsOutputModelCell()
        {
        }

        /// <summary>
        /// The domain is trimmed, so padded names compare equal; a null domain throws
        /// NullReferenceException.
        /// </summary>
        public SgsOutputModelCell(double _xc, double _yc, double _zc, double _den, string _dom)
        {
            Xc = _xc;
            Yc = _yc;
            Zc = _zc;
            Density = _den;
            Domain = _dom.Trim();
        }

        /// <summary>
        /// Density defaults to 1 when the caller has no density value.
        /// </summary>
        public SgsOutputModelCell(double _xc, double _yc, double _zc, string _dom)
        {
            Xc = _xc;
            Yc = _yc;
            Zc = _zc;
            Density = 1;
            Domain = _dom.Trim();
        }

        public double Xc { get; set; }

        public double Yc { get; set; }

        public double Zc { get; set; }

        public string Domain { get; set; }

        public double Grade { get; set; }

        public double Prob { get; set; }

        public double Density { get; set; }

        /// <summary>
        /// Builds a full SgsModelHelper on each call, repeating seed generation. It then flattens
        /// the cell holding centre as ix + iy*nx + iz*nxy.
        /// </summary>
        private int IJKGslib(double[] centre, ModelParams _params)
        {

            SgsModelHelper model = new SgsModelHelper(_params);

                int ix = KnaGslibHelper.Getindx(model.nx, model.xmn, model.xsiz, centre[0]);
                int iy = KnaGslibHelper.Getindx(model.ny, model.ymn, model.ysiz, centre[1]);
                int iz = KnaGslibHelper.Getindx(model.nz, model.zmn, model.zsiz, centre[2]);
                return ix + iy * model.nx + iz * model.nxy;
           
        }

        private int IJKDataMine(double[] centre, ModelParams _params, string domain)
        {

            SgsModelHelper model = new SgsModelHelper(_params);

            int ix = KnaGslibHelper.Getindx(model.nx, model.xmn, model.xsiz, centre[0]);
            int iy = KnaGslibHelper.Getindx(model.ny, model.ymn, model.ysiz, centre[1]);
            int iz = KnaGslibHelper.Getindx(model.nz, model.zmn, model.zsiz, centre[2]);
            return iz + iy * model.nz + ix * model.nxy;
        }
    }
}
