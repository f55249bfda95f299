/*
 * Holds the regular grid geometry and simulation settings taken from ModelParams. It converts
 * between flattened cell indices, (ix, iy, iz) indices and cell coordinates, and it writes
 * per-domain grid indices, coordinates, simulated values and visiting paths as binary files.
 * Initialise sets the counts, spacing, origin and one random seed per realisation, and every cell
 * conversion depends on the nx, nxy and origin it sets. BinaryStoreXYZ writes per-domain
 * coordinate files to a temporary folder, which BinaryPutAllDomXYZTogether later merges, so those
 * files must exist first. Folder roots come from BasePath, or from the storage defaults when
 * BasePath is empty.
 */
using System;
using Dranoro.Supervisor.Core.Math.Utils;

namespace Dranoro.Supervisor.Core.Math.Variography.Sgs
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Dranoro.Supervisor.Core.Math.Variography.Kna;

    public class SisModelHelper
    {
        public string BasePath { get; set; }

        /// <summary>
        /// Initialise fills this with one seed per realisation, derived from the master Seed.
        /// </summary>
        public int[] SimSeed;

        // Grid attributes
        public int nx;
        public int ny;
        public int nz;
        public int nxyz;
        public int nxy;
        public double xmn;
        public double ymn;
        public double zmn;
        public int NumPoint;
        public List<string> DomainName;
        public double[] irockKJI;

        // path attributes
        public int Numsim = 1;
        public int ktype;
        public double xsiz = 1.0;
        public double ysiz = 1.0;
        public double zsiz = 1.0;
        public int Seed = 1111;
        private double[] dum = new double[1];
        public int[,] dataIndex;
        public double[,] IJKCoor;
        public double[] Xc;
        public double[] Yc;
        public double[] Zc;
        /// <summary>
        /// Initialise replaces this default with modelParams.TolDistance.
        /// </summary>
        private double TolDistance = 1e21;
        private bool isSubcell;
        public IEnumerable<SgsDatum> Sample;

        /// <summary>
        /// Initialise runs before BasePath is assigned, and nothing it does reads BasePath.
        /// </summary>
        public SisModelHelper(ModelParams modelParams)
        {
            Initialise(modelParams);
            this.BasePath = modelParams.BasePath;
        }

        /// <summary>
        /// Reads each listed domain's XYZDom file from the temporary coordinates folder as
        /// length-prefixed strings. It appends the trimmed domain name to each entry and writes
        /// them all, in list order, to XYZAllDomain, replacing any earlier file. A missing domain
        /// file throws ArgumentException after the output file has already been created.
        /// </summary>
        public void BinaryPutAllDomXYZTogether(List<string> domainName)
        {
            // Root and subfolder are joined by string concatenation, not Path.Combine, so any
            // separator must already be part of the stored strings.
            string pathBin = string.IsNullOrEmpty(BasePath) ? SisStorageFoder.BasePath + SisStorageFoder.CoordinatesFolderPath : BasePath + SisStorageFoder.CoordinatesFolderPath;
            string pathTemp = string.IsNullOrEmpty(BasePath) ? SisStorageFoder.BasePath + SisStorageFoder.TempCoordinatesFolderPath : BasePath + SisStorageFoder.TempCoordinatesFolderPath;

            string nametotal = "XYZAllDomain";
            string binPathtotal = Path.Combine(pathBin, nametotal);

            if (!Directory.Exists(pathBin))
            {
                Directory.CreateDirectory(pathBin);
            }
            BinaryWriter bw = new BinaryWriter(File.Open(binPathtotal, FileMode.Create));
            List<Point3d> coorList = new List<Point3d>();
            for (int i = 0; i < domainName.Count(); i++)
            {

                string dom = domainName[i].Trim();
                string nametemp = "XYZDom" + dom;
                string tempPath = Path.Combine(pathTemp, nametemp);
                
                if (!File.Exists(tempPath))
                {
                    throw new ArgumentException("Coordinate file " + tempPath + " does not exist!");
                }
                
                // XYZDom file shouldn't be that large to need a share mode
                using (BinaryReader br = new BinaryReader(File.Open(tempPath, FileMode.Open)))
                {
                    while (br.BaseStream.Position != br.BaseStream.Length)
                    {
                        bw.Write(br.ReadString() + "," + dom);
                    }
                    br.Close();
                }
            }
            bw.Close();
        }

        /// <summary>
        /// Each index is written as an 8-byte double with no count or header, so a reader must take
        /// the count from the file length. FileMode.Create replaces any existing file for the same
        /// trimmed domain name.
        /// </summary>
        public void BinaryStoreIJK(double[] ijk , string domain)
        {
            string path = string.IsNullOrEmpty(BasePath) ? SisStorageFoder.BasePath + SisStorageFoder.TempCoordinatesFolderPath : BasePath + SisStorageFoder.TempCoordinatesFolderPath;
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            string nametotal = "IJKDom" + domain.Trim();
            string binPathtotal = Path.Combine(path, nametotal);
            int count = ijk.Length;
            using (BinaryWriter bw = new BinaryWriter(File.Open(binPathtotal, FileMode.Create)))
            {
                for (int i = 0; i < count; i++)
                {
                    bw.Write(ijk[i]);
                }
                bw.Close();
            }
        }
        
        /// <summary>
        /// Uses the same raw double layout; the name joins the untrimmed domain and the realisation
        /// number, so domain A with isim 3 gives DomAsim3.
        /// </summary>
        public void BinaryStoreSim(int isim, double[] sim, string domain)
        {
            string path = string.IsNullOrEmpty(BasePath) ? SisStorageFoder.BasePath + SisStorageFoder.TempSimFolderPath : BasePath + SisStorageFoder.TempSimFolderPath;
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            string nametotal = "Dom" + domain + "sim" + Convert.ToString(isim);
            string binPathtotal = Path.Combine(path, nametotal);
            int count = sim.Length;
            using (BinaryWriter bw = new BinaryWriter(File.Open(binPathtotal, FileMode.Create)))
            {
                for (int i = 0; i < count; i++)
                {
                    bw.Write(sim[i]);
                }
                bw.Close();
            }
        }

        /// <summary>
        /// Stores the visiting order for realisation isim as raw doubles, beside the simulated
        /// values.
        /// </summary>
        public void BinaryStorePath(int isim, double[] order, string domain)
        {
            string path = string.IsNullOrEmpty(BasePath) ? SisStorageFoder.BasePath + SisStorageFoder.TempSimFolderPath : BasePath + SisStorageFoder.TempSimFolderPath;
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            string nametotal = "PathDom" + domain + "sim" + Convert.ToString(isim);
            string binPathtotal = Path.Combine(path, nametotal);
            int count = order.Length;
            using (BinaryWriter bw = new BinaryWriter(File.Open(binPathtotal, FileMode.Create)))
            {
                for (int i = 0; i < count; i++)
                {
                    bw.Write(order[i]);
                }
                bw.Close();
            }
        }
        /// <summary>
        /// Writes one length-prefixed string per point, holding x, y, z and the domain name,
        /// formatted with the current culture; yc and zc must be at least as long as xc.
        /// </summary>
        public void BinaryStoreXYZ(double[] xc, double[] yc, double[] zc, string domain)
        {
            string path = string.IsNullOrEmpty(BasePath) ? SisStorageFoder.BasePath + SisStorageFoder.TempCoordinatesFolderPath : BasePath + SisStorageFoder.TempCoordinatesFolderPath;
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            string nametotal = "XYZDom" + domain.Trim();
            string binPathtotal = Path.Combine(path, nametotal);
            int count = xc.Length;
            using (BinaryWriter bw = new BinaryWriter(File.Open(binPathtotal, FileMode.Create)))
            {
                for (int i = 0; i < count; i++)
                {
                    bw.Write(xc[i].ToString() + "," + yc[i].ToString() + "," + zc[i].ToString() + "," + domain);
                }
                bw.Close();
            }
        }
        
        /// <summary>
        /// Truncates each stored flattened index to int and converts it to its cell position. It
        /// writes x, y and z without the domain name, under the same file name as the other
        /// overload.
        /// </summary>
        public void BinaryStoreXYZ(double[] ijk, string domain)
        {
            string path = string.IsNullOrEmpty(BasePath) ? SisStorageFoder.BasePath + SisStorageFoder.TempCoordinatesFolderPath : BasePath + SisStorageFoder.TempCoordinatesFolderPath;
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            string nametotal = "XYZDom" + domain.Trim();
            string binPathtotal = Path.Combine(path, nametotal);
            int count = ijk.Length;
            double xn, yn, zn;
            using (BinaryWriter bw = new BinaryWriter(File.Open(binPathtotal, FileMode.Create)))
            {
                for (int i = 0; i < count; i++)
                {
                    CellCentre((int)ijk[i], out xn, out yn, out zn);
                    bw.Write(xn.ToString() + "," + yn.ToString() + "," + zn.ToString());
                }
                bw.Close();
            }
        }
        /// <summary>
        /// Splits a flattened index with x varying fastest. For example, nx 10 and ny 5 give nxy
        /// 50, and index 273 becomes iz 5, iy 2 and ix 3; the position is that many cell sizes from
        /// the origin.
        /// </summary>
        public void CellCentre(int index, out double[] XYZCentre)
        {
            
            // nxy is recomputed here from nx and ny, so the field is refreshed as a side effect of
            // every call.
            nxy = nx * ny;
            
            int iz = (index / (nxy));
            int iy = (index - iz * nxy) / nx;
            int ix = (index - iz * nxy - iy * nx);
            
            double x = this.xmn + Convert.ToDouble(ix) * xsiz;
            double y = this.ymn + Convert.ToDouble(iy) * ysiz;
            double z = this.zmn + Convert.ToDouble(iz) * zsiz;
            XYZCentre = new double[] { x, y, z };
        }
        public void CellCentre(int index, out double xc, out double yc, out double zc)
        {
            
            nxy = nx * ny;
            
            int iz = (index / (nxy));
            int iy = (index - iz * nxy) / nx;
            int ix = (index - iz * nxy - iy * nx);
            
            xc = this.xmn + Convert.ToDouble(ix) * xsiz;
            yc = this.ymn + Convert.ToDouble(iy) * ysiz;
            zc = this.zmn + Convert.ToDouble(iz) * zsiz;
        }

        /// <summary>
        /// Collects the IJK value of every input cell whose trimmed domain equals the trimmed
        /// argument, in input order; a domain with no match gives an empty array.
        /// </summary>
        public double[] CopyDomainGrid(ModelParams modelParams, string domain)
        {
            List<double> newIJ = new List<double>();
            foreach (var val in modelParams.InputModel)
            {
                if (val.Domain.Trim() == domain.Trim())
                {
                    newIJ.Add(val.IJK);
                }
            }
            return newIJ.ToArray();
        }

        /// <summary>
        /// For each sample, stores its cell indices and flattened index in dataIndex, and the
        /// position of that cell in IJKCoor. The flattened index uses the passed model's nx and
        /// nxy, while the positions use this instance's origin and spacing.
        /// </summary>
        public void DataIndex(Data data, SisModelHelper model)
        {
            
            int num = data.x.Length;
            dataIndex = new int[num,  4];
            IJKCoor = new double[num, 3];
            for (int i = 0; i < num; i++)
            {
                int[] dummy = IxyzSample(i, data.x, data.y, data.z, model);
                dataIndex[i, 0] = dummy[0];
                dataIndex[i, 1] = dummy[1];
                dataIndex[i, 2] = dummy[2];
                dataIndex[i, 3] = dummy[0] + dummy[1] * model.nx + dummy[2] * model.nxy;

                IJKCoor[i, 0] = XcYcZc(dummy)[0];
                IJKCoor[i, 1] = XcYcZc(dummy)[1];
                IJKCoor[i, 2] = XcYcZc(dummy)[2];
            }
        }

        /// <summary>
        /// Returns ix + iy*nx + iz*nxy for the cell containing the point; nxy must already be set,
        /// as Initialise does.
        /// </summary>
        public int IJKGslibPoint(double xc, double yc, double zc)
        {
            
            int gix = KnaGslibHelper.Getindx(nx, xmn, xsiz, xc);
            int giy = KnaGslibHelper.Getindx(ny, ymn, ysiz, yc);
            int giz = KnaGslibHelper.Getindx(nz, zmn, zsiz, zc);
            
            return gix + giy * nx + giz*nxy;
        }
        /// <summary>
        /// Inverse of the flattening in IJKGslibPoint; integer division already truncates, so the
        /// conversions do not change the values.
        /// </summary>
        public int[] IxyzPoint(int ibloc)
        {

            
            int iz = Convert.ToInt32(ibloc / nxy);
            int iy = Convert.ToInt32((ibloc - iz * nxy) / nx);
            int ix = (ibloc - iz * nxy - iy * nx);
            
            return new int [] {ix, iy, iz};
        }

        public void IxyzPoint(int index, out int ix, out int iy, out int iz)
        {
            iz = Convert.ToInt32((index) / (nxy));
            iy =Convert.ToInt32((index - iz * nxy) / nx);
            ix = (index - iz * nxy - iy * nx);
        }

        /// <summary>
        /// Finds the cell index of a coordinate along each axis, using the same helper as
        /// IJKGslibPoint.
        /// </summary>
        public void IxyzPoint(double xc, double yc, double zc, out int ix, out int iy, out int iz)
        {
            ix = KnaGslibHelper.Getindx(nx, xmn, xsiz, xc);
            iy = KnaGslibHelper.Getindx(ny, ymn, ysiz, yc);
            iz = KnaGslibHelper.Getindx(nz, zmn, zsiz, zc);
        }
        /// <summary>
        /// xmn, ymn and zmn give the position of cell (0, 0, 0); each index step adds one cell
        /// size.
        /// </summary>
        public void XcYcZcPoint(int ix, int iy, int iz, out double x, out double y, out double z)
        {
            x = xmn + Convert.ToDouble(ix) * xsiz;
            y = ymn + Convert.ToDouble(iy) * ysiz;
            z = zmn + Convert.ToDouble(iz) * zsiz;
        }
        private static int[] IxyzSample(int id, double[] x, double[] y, double[] z, SisModelHelper model)
        {
            int Ixyz0 = KnaGslibHelper.Getindx(model.nx, model.xmn, model.xsiz, x[id]);
            int Ixyz1 = KnaGslibHelper.Getindx(model.ny, model.ymn, model.ysiz, y[id]);
            int Ixyz2 = KnaGslibHelper.Getindx(model.nz, model.zmn, model.zsiz, z[id]);
            return new int[] { Ixyz0, Ixyz1, Ixyz2 };
        }

        /// <summary>
        /// Filters samples the same way CopyDomainGrid filters cells, keeping whole records in
        /// input order.
        /// </summary>
        private IEnumerable<SgsDatum> CopyDomainSample(ModelParams modelParams, string domain)
        {
            List<SgsDatum> newIJ = new List<SgsDatum>();
            foreach (var val in modelParams.Sample)
            {
                if (val.Domain.Trim() == domain.Trim())
                {
                    newIJ.Add(val);
                }
            }
            return newIJ;
        }

        /// <summary>
        /// The master Seed drives one generator: its first 1000 draws are discarded and the next
        /// Numsim draws become the per-realisation seeds, so the same Seed and Numsim reproduce the
        /// same seeds.
        /// </summary>
        private void Initialise(ModelParams modelParams)
        {
            Numsim = modelParams.Numsim;
            ktype = modelParams.Ktype;
            Seed = modelParams.Seed;

            Random rnd1 = new Random(Seed);
            for (int ik = 0; ik < 1000; ik++)
            {
                rnd1.Next();
            }
            SimSeed = new int[Numsim]; // since Random work with int32
            for (int isim = 0; isim < Numsim; isim++)
            {
                SimSeed[isim] = rnd1.Next();
            }

            xsiz = modelParams.GridSpacing.InX;
            ysiz = modelParams.GridSpacing.InY;
            zsiz = modelParams.GridSpacing.InZ;
            TolDistance = modelParams.TolDistance;
            DomainName = modelParams.DomainName;

            // The grid origin is taken from the Centroid values; nxy and nxyz are derived last,
            // from the counts.
            nx = modelParams.NxNyNz.InX;
            xmn = modelParams.Centroid.X;
            ny = modelParams.NxNyNz.InY;
            ymn = modelParams.Centroid.Y;
            nz = modelParams.NxNyNz.InZ;
            zmn = modelParams.Centroid.Z;
            nxy = nx * ny;
            nxyz = nx * ny * nz;
        }

        /// <summary>
        /// Both scans read array[0] first, so an empty array throws IndexOutOfRangeException.
        /// </summary>
        private double Min(double[] array)
        {
            double temp = array[0];
            for (int i = 1; i < array.Length; i++)
            {
                if (array[i] < temp) temp = array[i];
            }
            return temp;
        }

        private double Max(double[] array)
        {
            double temp = array[0];
            for (int i = 0; i < array.Length; i++)
            {
                if (array[i] > temp) temp = array[i];
            }
            return temp;
        }

        /// <summary>
        /// Gives a cell's position from its indices, with the same formula as XcYcZcPoint.
        /// </summary>
        private double[] XcYcZc(int[] _Ixyz)
        {
            double x = this.xmn + Convert.ToDouble(_Ixyz[0]) * xsiz;
            double y = this.ymn + Convert.ToDouble(_Ixyz[1]) * ysiz;
            double z = this.zmn + Convert.ToDouble(_Ixyz[2]) * zsiz;
            return new double[] { x, y, z };
        }
    }

}
