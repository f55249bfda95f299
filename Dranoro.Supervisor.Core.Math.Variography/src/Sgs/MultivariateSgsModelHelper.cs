/*
 * Holds the regular grid used by the simulation: cell counts, cell sizes and the centre of cell
 * (0,0,0). It converts between coordinates, (ix, iy, iz) indices and the flat index ix + iy*nx +
 * iz*nx*ny. The constructor loads these from ModelParams and derives one seed per realisation. The
 * remaining methods write intermediate files under BasePath, or SgsStorageFoder.BasePath when
 * BasePath is empty, creating folders as needed. BinaryPutAllDomXYZTogether reads the per-domain
 * coordinate files, so BinaryStoreXYZ must have run for every listed domain first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Globalization;
using Dranoro.Supervisor.Core.Math.Variography.Kna;
using Dranoro.Supervisor.Core.Math.Utils;

namespace Dranoro.Supervisor.Core.Math.Variography.Sgs
{
    public class MultivariateSgsModelHelper
    {
        public static double UNEST_CONST = -99.0;
        public string BasePath { get; set; }
        public string CoordinatesFolderPath = @"C:\Dranoro\SPVMultivariateSim\SGS\SGS\XYZ";
        public int Numsim = 1; //Number of realisations

        //1.	Grid Definition Parameters
        public int[] SimSeed;

        public int nx;
        public int ny;
        public int nz;
        /// <summary>
        /// nxy = nx*ny and nxyz = nx*ny*nz are set by Initialise, and CellCentre also recomputes
        /// nxy on every call.
        /// </summary>
        public int nxyz;
        public int nxy;
        public double xsiz = 1.0;
        public double ysiz = 1.0;
        public double zsiz = 1.0;
        /// <summary>
        /// xmn, ymn and zmn act as the centre of cell (0,0,0): every index-to-coordinate conversion
        /// here adds index times cell size to them.
        /// </summary>
        public double xmn;
        public double ymn;
        public double zmn;

        public int Seed = 1111;//Seed
        public List<string> DomainName;
        public double[] irockKJI;

        public int ktype;//2.	Kriging Parameters 0=SK; 1=OK

        double[] dum = new double[1];

        public double[] Xc;
        public double[] Yc;
        public double[] Zc;

        /// <summary>
        /// Filled by DataIndex: for each sample, columns 0-2 hold ix, iy, iz and column 3 the flat
        /// cell index.
        /// </summary>
        public int[,] dataIndex;
        /// <summary>
        /// For each sample, the centre coordinates of the cell containing it, filled by DataIndex.
        /// </summary>
        public double[,] IJKCoor;
        public int NumPoint;
        private double TolDistance = 1.0e+21;//Tolerance assuming huge search ranges
        private bool isSubcell;

        /// <summary>
        /// Grid and seeds come from modelParams. BasePath, set afterwards, picks the root folder
        /// that every file method reads at call time.
        /// </summary>
        public MultivariateSgsModelHelper(ModelParams modelParams)
        {
            Initialise(modelParams);
            BasePath = modelParams.BasePath;
        }
        /// <summary>
        /// Merges every domain's XYZDom file into one XYZAllDomain file, in domainName order. Each
        /// record is read as a length-prefixed BinaryWriter string and written back with ',' and
        /// the trimmed domain appended, giving x,y,z,domain. Throws ArgumentException at the first
        /// domain whose file is missing.
        /// </summary>
        public void BinaryPutAllDomXYZTogether(List<string> domainName)
        {
            // Both paths resolve to the same coordinates folder, so the merged file sits beside
            // the per-domain files.
            var coordStorage = string.IsNullOrEmpty(BasePath) ? SgsStorageFoder.BasePath + SgsStorageFoder.CoordinatesFolderPath : BasePath + SgsStorageFoder.CoordinatesFolderPath;
            var outputPath = string.IsNullOrEmpty(BasePath) ? SgsStorageFoder.BasePath + SgsStorageFoder.CoordinatesFolderPath : BasePath + SgsStorageFoder.CoordinatesFolderPath;
            var fileName = "XYZAllDomain";
            var fileToBeWritten = Path.Combine(coordStorage, fileName);
            if (!Directory.Exists(coordStorage))
            {
                Directory.CreateDirectory(coordStorage);
            }
            var wFile = new BinaryWriter(File.Open(fileToBeWritten, FileMode.Create));
            for(var jj =0; jj < domainName.Count(); jj++)
            {
                var domain = domainName[jj].Trim();
                var fileToBeRead = "XYZDom" + domain;
                var inFileCoorPath = Path.Combine(outputPath, fileToBeRead);
                if (!File.Exists(inFileCoorPath))
                    throw new ArgumentException("Coordinate file " + inFileCoorPath + " does not exist!");

                using(var rFile = new BinaryReader(File.Open(inFileCoorPath, FileMode.Open)))
                {
                    // Reads strings until the stream ends, so the file must hold only whole string
                    // records.
                    while(rFile.BaseStream.Position != rFile.BaseStream.Length)
                    {
                        wFile.Write(rFile.ReadString() + "," + domain);
                    }
                    rFile.Close();
                }
            }
            wFile.Close();
        }
        /// <summary>
        /// Writes the cell indices as raw 8-byte doubles with no header to IJKDom plus the trimmed
        /// domain in the temporary coordinates folder, replacing any earlier file.
        /// </summary>
        public void BinaryStoreIJK(double[] ijk, string domain)
        {
            var path = string.IsNullOrEmpty(BasePath) ? SgsStorageFoder.BasePath + SgsStorageFoder.TempCoordinatesFolderPath : BasePath + SgsStorageFoder.TempCoordinatesFolderPath;
            
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            var outFile = "IJKDom" + domain.Trim();
            var outFileIJKPath = Path.Combine(path, outFile);
            var length = ijk.Length;
            using(var bw = new BinaryWriter(File.Open(outFileIJKPath, FileMode.Create)))//#Make it binary 
            {
                for (var ii = 0; ii < length; ii++)
                {
                    bw.Write(ijk[ii]);
                }
                bw.Close();
            }
        }

        /// <summary>
        /// Text form of a realisation: one value per line, formatted with the current culture,
        /// written to &lt;factor&gt;sim&lt;isim&gt; in the temporary simulation folder.
        /// </summary>
        public void AsciiStoreSim(int isim, double[] sim, string factor)
        {
            var path = string.IsNullOrEmpty(BasePath) ? SgsStorageFoder.BasePath + SgsStorageFoder.TempSimFolderPath : BasePath + SgsStorageFoder.TempSimFolderPath;
            
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            var outFile = factor + "sim" + System.Convert.ToString(isim);
            var outFileSimPath = Path.Combine(path, outFile);
            var ncell = sim.Length;
            using (var sw = new StreamWriter(outFileSimPath))
            {
                for (var ii = 0; ii < ncell; ii++)
                {
                    sw.WriteLine(sim[ii]);
                }
                sw.Close();
            }
        }

        /// <summary>
        /// Writes a realisation as raw doubles with no header to &lt;domain&gt;sim&lt;isim&gt;;
        /// unlike the coordinate files, the domain string is not trimmed here.
        /// </summary>
        public void BinaryStoreSim(int isim, double[] sim, string domain)
        {
            var path = string.IsNullOrEmpty(BasePath) ? SgsStorageFoder.BasePath + SgsStorageFoder.TempSimFolderPath : BasePath + SgsStorageFoder.TempSimFolderPath;
            
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            var outFile = domain + "sim" + System.Convert.ToString(isim);
            var outFileSimPath = Path.Combine(path, outFile);
            var ncell = sim.Length;
            using(var bw = new BinaryWriter(File.Open(outFileSimPath, FileMode.Create)))//#Make it binary 
            {
                for (var ii = 0; ii < ncell; ii++)
                {
                    bw.Write(sim[ii]);
                }
                 bw.Close();
            }
           
        }

        /// <summary>
        /// Stores the visiting order of realisation isim as raw doubles in
        /// PathDom&lt;domain&gt;sim&lt;isim&gt;.
        /// </summary>
        public void BinaryStorePath(int isim, double[] order, string domain)
        {
            var path = string.IsNullOrEmpty(BasePath) ? SgsStorageFoder.BasePath + SgsStorageFoder.TempSimFolderPath : BasePath + SgsStorageFoder.TempSimFolderPath;
            
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            var outFile = "PathDom" + domain + "sim" + System.Convert.ToString(isim);
            var outFilePathOrderPath = Path.Combine(path, outFile);
            var ncell = order.Length;
            using(var bw = new BinaryWriter(File.Open(outFilePathOrderPath, FileMode.Create)))//#Make it binary 
            {
                for (var ii = 0; ii < ncell; ii++)
                {
                    bw.Write(order[ii]);
                }
                 bw.Close();
            }
          
        }

        /// <summary>
        /// Writes one length-prefixed string x,y,z per point; yc and zc must be at least as long as
        /// xc. Invariant culture keeps '.' as the decimal separator, so the comma separators stay
        /// unambiguous on any locale.
        /// </summary>
        public void BinaryStoreXYZ(double[] xc, double[] yc, double[] zc, string domain)
        {
            var path = string.IsNullOrEmpty(BasePath) ? SgsStorageFoder.BasePath + SgsStorageFoder.CoordinatesFolderPath : BasePath + SgsStorageFoder.CoordinatesFolderPath;
            
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            var outFile = "XYZDom" + domain.Trim();
            var outFileIJKPath = Path.Combine(path, outFile);
            var length = xc.Length;
            using(var bw = new BinaryWriter(File.Open(outFileIJKPath, FileMode.Create)))//#Make it binary 
            {
                for (var ii = 0; ii < length; ii++)
                {
                    //#Save the coordinates in this format: x, y, z
                    bw.Write(xc[ii].ToString(CultureInfo.InvariantCulture) + "," + yc[ii].ToString(CultureInfo.InvariantCulture) + "," + zc[ii].ToString(CultureInfo.InvariantCulture));
                }
                bw.Close();
            }
        }

        /// <summary>
        /// Same output as the other overload, but from cell indices. Each index is truncated to int
        /// and replaced by its cell centre.
        /// </summary>
        public void BinaryStoreXYZ(double[] ijk, string domain)
        {
            var path = string.IsNullOrEmpty(BasePath) ? SgsStorageFoder.BasePath + SgsStorageFoder.CoordinatesFolderPath : BasePath + SgsStorageFoder.CoordinatesFolderPath;
            
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            var outFile = "XYZDom" + domain.Trim();
            var outFileIJKPath = Path.Combine(path, outFile);
            var length = ijk.Length;
            double xc, yc, zc;
            using(var bw = new BinaryWriter(File.Open(outFileIJKPath, FileMode.Create)))//#Make it binary 
            {
                for (var ii = 0; ii < length; ii++)
                {
                    CellCentre((int)ijk[ii], out xc, out yc, out zc);
                    //#Save the coordinates in this format: x, y, z
                    bw.Write(xc.ToString(CultureInfo.InvariantCulture) + "," + yc.ToString(CultureInfo.InvariantCulture) + "," + zc.ToString(CultureInfo.InvariantCulture));
                }
                bw.Close();
            }
        }

        /// <summary>
        /// A Random seeded with Seed discards 1000 draws, then its next Numsim draws become
        /// SimSeed. The per-realisation seeds therefore repeat for a given Seed.
        /// </summary>
        private void Initialise(ModelParams modelParams)
        {
            Numsim = modelParams.Numsim;
            ktype = modelParams.Ktype;
            Seed = modelParams.Seed;
            
            var randomNumber = new Random(Seed);

            //Allow the simulation to 1000 steps ahead
            for (var ii = 0; ii < 1000; ii++)//Just allow it to jump some steps ahead
            {
                randomNumber.Next();//get a new generated random number value
            }
            SimSeed = new int[Numsim];

            for(var ii = 0; ii < Numsim; ii++)
            {
                SimSeed[ii] = randomNumber.Next();
            }

            xsiz = modelParams.GridSpacing.InX;
            ysiz = modelParams.GridSpacing.InY;
            zsiz = modelParams.GridSpacing.InZ;
            TolDistance = modelParams.TolDistance;
            DomainName = modelParams.DomainName;

            nx = modelParams.NxNyNz.InX;
            xmn = modelParams.Centroid.X;

            ny = modelParams.NxNyNz.InY;
            ymn = modelParams.Centroid.Y;

            nz = modelParams.NxNyNz.InZ;
            zmn = modelParams.Centroid.Z;
            
            // These derived counts are set only here, apart from nxy in CellCentre; changing nx or
            // ny afterwards leaves them stale.
            nxy = nx * ny;
            nxyz=nx*ny*nz;
        }

        /// <summary>
        /// Get cell index for 3d coordinates from gslib 3d model
        /// </summary>
        /// <param name="xc"></param>
        /// <param name="yc"></param>
        /// <param name="zc"></param>
        /// <returns></returns>
        private int IJKGslib(double xc, double yc, double zc)
        {
            var ix = KnaGslibHelper.Getindx(nx, xmn, xsiz, xc);
            var iy = KnaGslibHelper.Getindx(ny, ymn, ysiz, yc);
            var iz = KnaGslibHelper.Getindx(nz, zmn, zsiz, zc);
            // Flat index example: nx=10 and ny=5 give nxy=50, so cell (3,2,2) becomes 3 + 20 + 100
            // = 123.
            return ix + iy * nx + iz * nxy;
        }
        /// <summary>
        /// Get the grid indices of a sample location
        /// </summary>
        /// <param name="id"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="z"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        private static int[] IxyzSample(
            int id,
            double[] x,
            double[] y,
            double[] z,
            MultivariateSgsModelHelper model)
        {
            // Uses the grid of the model argument, not this instance's fields.
            return new[] { 
                KnaGslibHelper.Getindx(model.nx, model.xmn, model.xsiz, x[id]),
                KnaGslibHelper.Getindx(model.ny, model.ymn, model.ysiz, y[id]),
                KnaGslibHelper.Getindx(model.nz, model.zmn, model.zsiz, z[id])};

        }
        #region ##Generic Methods

        /// <summary>
        /// Minimum value of the array
        /// </summary>
        /// <param name="array"></param>
        /// <returns></returns>
        double Min(double[] array)
        {
            // An empty array throws IndexOutOfRangeException, since the scan starts from element
            // 0.
            var vv = array[0];
            for (var i = 1; i < array.Length; i++)
            {
                if (array[i] < vv)
                    vv = array[i];
            }
            return vv;
        }
        /// <summary>
        /// Maximum value of the array
        /// </summary>
        /// <param name="array"></param>
        /// <returns></returns>
        double Max(double[] array)
        {
            // Same as Min; starting the loop at 0 only re-compares the first element with itself.
            var vv = array[0];
            for (var i = 0; i < array.Length; i++)
            {
                if (array[i] > vv)
                    vv = array[i];
            }
            return vv;
        }

        #endregion
        /// <summary>
        /// Get the grid indices of a block index
        /// </summary>
        /// <param name="ibloc"></param>
        private int[] IxyzBlock(int ibloc)
        {
            // Inverse of the flat index, with integer division doing the flooring. Example: nx=10
            // and nxy=50 with ibloc=123 give iz=2, iy=(123-100)/10=2 and ix=3.
            var iz = System.Convert.ToInt32(ibloc / nxy);
            var iy = System.Convert.ToInt32((ibloc - iz * nxy) / nx);
            var ix = ibloc - iz * nxy - iy * nx;
            return new[] { ix, iy, iz };
        }
        private void IxyzBlock(int ibloc, out int ix, out int iy, out int iz)
        {
            iz = System.Convert.ToInt32(ibloc / nxy);
            iy = System.Convert.ToInt32((ibloc - iz * nxy) / nx);
            ix = ibloc - iz * nxy - iy * nx;
        }
        /// <summary>
        /// find the x, y, and z location of a specific grid node
        /// </summary>
        /// <param name="Ixyz"></param>
        private double[] XcYcZc (int[] Ixyz)
        {
            // Maps indices to cell-centre coordinates as origin plus index times cell size; xmn=5,
            // xsiz=10 and ix=3 give 35.
            var x = xmn + System.Convert.ToDouble(Ixyz[0]) * xsiz;
            var y = ymn + System.Convert.ToDouble(Ixyz[1]) * ysiz;
            var z = zmn + System.Convert.ToDouble(Ixyz[2]) * zsiz;
            return new[] { x, y, z };
        }
        private void XcYcZc(int ix, int iy, int iz, out double x, out double y, out double z)
        {
            x = xmn + System.Convert.ToDouble(ix) * xsiz;
            y = ymn + System.Convert.ToDouble(iy) * ysiz;
            z = zmn + System.Convert.ToDouble(iz) * zsiz;
        }

         #region ##Coordinates and Indexing

        /// <summary>
        /// Writes CombinationMatrix.csv with numSim distinct random combinations, one per line,
        /// each holding one realisation number per factor. Values run from 1 to numSimFactor, which
        /// is twice the truncated numSim^(1/nFactors), capped at numSim. For example, numSim=100
        /// and nFactors=2 give 20, so 400 combinations are possible. The cast truncates, so a root
        /// computed as 9.9999 counts as 9.
        /// </summary>
        public void AsciiStoreCombinationMat(int nFactors, int numSim, out int numSimFactor, int seed)
        {
            var index = 1.0/nFactors;
            numSimFactor = (int)(System.Math.Pow(numSim, index)) * 2;//2 is just a scaling factor
            if (numSimFactor > numSim)
            {
                numSimFactor = numSim;
            }
            var random = new Random(seed);
            var iFactorList = new List<string>();
            var iFactorUniqueList = new List<string>();
        
            var path = string.IsNullOrEmpty(BasePath) ? SgsStorageFoder.BasePath + SgsStorageFoder.TempSimFolderPath : BasePath + SgsStorageFoder.TempSimFolderPath;
            
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            var fileToBeWritten = "CombinationMatrix.csv";
            var pathTobeWritten = Path.Combine(path, fileToBeWritten);
            
            var jj = 0;
            // The loop ends only once numSim distinct strings exist, which needs
            // numSimFactor^nFactors to be at least numSim.
            while (jj < numSim)
            {
                var iFactorString = "";
                // Writes nFactors-1 values each followed by a comma, then the last value without
                // one. Random.Next excludes its upper bound, hence numSimFactor + 1.
                for (var kk = 0; kk < nFactors - 1; kk++)
                {
                    iFactorString = iFactorString + random.Next(1, numSimFactor + 1) + ",";
                }
                iFactorString = iFactorString + random.Next(1, numSimFactor + 1).ToString().Trim();

                iFactorUniqueList.Add(iFactorString);
                // Duplicates are dropped after each draw, keeping first-occurrence order, and jj
                // tracks the distinct count.
                iFactorList = iFactorUniqueList.Distinct().ToList();
                iFactorUniqueList = iFactorList;

                jj = iFactorList.Count();
            }

            /*#Write all the combinations to the new location.*/
            using (var streamwriter = new StreamWriter(pathTobeWritten))
            {
                foreach (var item in iFactorList)
                {
                    streamwriter.WriteLine(item);
                }
                streamwriter.Close();
            }
        }

        #endregion

        /// <summary>
        /// Returns the IJK values of InputModel entries whose trimmed Domain equals the trimmed
        /// domain, in input order, or an empty array when none match.
        /// </summary>
        public double[] CopyDomainGrid(ModelParams modelParams, string domain)
        {
            var domainIJK = new List<double>();
            foreach (var key in modelParams.InputModel)
            {
                if (key.Domain.Trim() == domain.Trim())
                {
                    domainIJK.Add(key.IJK);
                }
            }
            return domainIJK.ToArray();
        }

        /// <summary>
        /// For every sample, stores its grid indices and flat index in dataIndex and its cell
        /// centre in IJKCoor, replacing both arrays. Indices use the model argument's grid while
        /// centres use this instance's grid. The two agree when model is this instance or shares
        /// its grid.
        /// </summary>
        public void DataIndex(Data data,MultivariateSgsModelHelper model)
        {
            var noData = data.x.Length;
            dataIndex = new int[noData, 4];
            IJKCoor = new double[noData, 3];
            for (int i = 0; i < noData; i++)
            {
                var  _Ixyz  = IxyzSample(i, data.x, data.y, data.z, model);
                dataIndex[i, 0] = _Ixyz[0];
                dataIndex[i, 1] = _Ixyz[1];
                dataIndex[i, 2] = _Ixyz[2];
                dataIndex[i, 3] = _Ixyz[0] + _Ixyz[1] * model.nx + _Ixyz[2] * model.nxy;
                IJKCoor[i, 0] = XcYcZc(_Ixyz)[0];
                IJKCoor[i, 1] = XcYcZc(_Ixyz)[1];
                IJKCoor[i, 2] = XcYcZc(_Ixyz)[2];
            }

        }

        public int IJKGslibPoint(double xc, double yc, double zc)
        {
            var ix = KnaGslibHelper.Getindx(nx, xmn, xsiz, xc);
            var iy = KnaGslibHelper.Getindx(ny, ymn, ysiz, yc);
            var iz = KnaGslibHelper.Getindx(nz, zmn, zsiz, zc);
            return ix + iy * nx + iz * nxy;
        }

        /// <summary>
        /// Public counterparts of IxyzBlock, with the same flat-index arithmetic and the same
        /// reliance on nxy being current.
        /// </summary>
        public int[] IxyzPoint(int index)
        {
            var iz = System.Convert.ToInt32(index / nxy);
            var iy = System.Convert.ToInt32((index - iz * nxy) / nx);
            var ix = index - iz * nxy - iy * nx;
            return new[] { ix, iy, iz };
        }

        public void IxyzPoint(int index, out int ix, out int iy, out int iz)
        {
            iz = System.Convert.ToInt32(index / nxy);
            iy = System.Convert.ToInt32((index - iz * nxy) / nx);
            ix = index - iz * nxy - iy * nx;
        }
        public void IxyzPoint(double xc, double yc, double zc, out int ix, out int iy, out int iz)
        {
            ix = KnaGslibHelper.Getindx(nx, xmn, xsiz, xc);
            iy = KnaGslibHelper.Getindx(ny, ymn, ysiz, yc);
            iz = KnaGslibHelper.Getindx(nz, zmn, zsiz, zc);
        }
        public void XcYcZcPoint(int ix, int iy, int iz, out double x, out double y, out double z)
        {
            x = xmn + System.Convert.ToDouble(ix) * xsiz;
            y = ymn + System.Convert.ToDouble(iy) * ysiz;
            z = zmn + System.Convert.ToDouble(iz) * zsiz;
        }

        /// <summary>
        /// Recomputes nxy from nx and ny, splits the index as IxyzBlock does, then returns the cell
        /// centre as {x, y, z}.
        /// </summary>
        public void CellCentre(int index, out double[] XYZCentre)
        {
            nxy = nx * ny;
            var k = index / nxy;
            var j = (index - k * nxy) / nx;
            var i = index - k * nxy - j * nx;
            var x = xmn + System.Convert.ToDouble(i) * xsiz;
            var y = ymn + System.Convert.ToDouble(j) * ysiz;
            var z = zmn + System.Convert.ToDouble(k) * zsiz;
            XYZCentre = new[]  { x, y, z };
        }
        public void CellCentre(int index, out double xc,out double yc,out double zc)
        {
            nxy = nx * ny;
            var k = index / nxy;
            var j = (index - k * nxy) / nx;
            var i = index - k * nxy - j * nx;
            xc = xmn + System.Convert.ToDouble(i) * xsiz;
            yc = ymn + System.Convert.ToDouble(j) * ysiz;
            zc = zmn + System.Convert.ToDouble(k) * zsiz;
        }

    }
}
