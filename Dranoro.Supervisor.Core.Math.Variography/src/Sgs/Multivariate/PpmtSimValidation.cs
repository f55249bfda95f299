/*
 * Reads back saved multivariate simulation results for one domain and pairs them with that
 * domain's coordinates. The constructor counts the coordinate records, sizes X, Y and Z from that
 * count and then fills them. Each realisation is stored as one binary file of doubles per factor,
 * named F, the one-based factor number, sim, then the realisation index. The getters read those
 * files and attach coordinates by position, so value i always takes X[i], Y[i], Z[i].
 */
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Globalization;

namespace Dranoro.Supervisor.Core.Math.Variography.Sgs.Multivariate
{
    public class PpmtSimValidation
    {
        private MultivariateSgsModelHelper model;
        public string Domain;
        public int Numsim;
        public int NumPoint;
        public int Numfactors;
        public double[] X;
        public double[] Y;
        public double[] Z;

        public PpmtSimValidation(ModelParams modelParams, BppmtParms bppmtParms, string domain)
        {
            model = new MultivariateSgsModelHelper(modelParams);
            Domain = domain;
            Numsim = model.Numsim;
            // The order matters here: GetNumpoint needs model and Domain, and the coordinate
            // arrays must be sized before GetCoordinates fills them.
            NumPoint = GetNumpoint();
            Numfactors = bppmtParms.Nvars;

            X = new double[NumPoint];
            Y = new double[NumPoint];
            Z = new double[NumPoint];

            GetCoordinates();
        }

        #region get simulation
        /// <summary>
        /// Retrieve saved simulation of one realisation with coordinates
        /// </summary>
        /// <param name="isim">The index of simulation</param>
        /// <returns>List of post simulation result.</returns>
        public IEnumerable<PostSimResult> GetOneSimWithCoor(int isim)
        {
            // Row i of Arr is point i in the coordinate file's order, so each result gets the
            // coordinates at the same index.
            double[,] Arr = BinaryGetOneSimAllFactorsNoCoor(isim);
            var simStore = new List<PostSimResult>();

            var tmpArr = new double[Numfactors];
            for (int i = 0; i < NumPoint; i++)
            {
                for (int j = 0; j < Numfactors; j++)
                {
                    tmpArr[j] = Arr[i, j];
                }

                simStore.Add(new PostSimResult(X[i], Y[i], Z[i], Domain, tmpArr));
            }

            return simStore;
        }

        /// <summary>
        /// Retrieve saved simulation for a particular factor dimension of one realisation without coordinates
        /// </summary>
        /// <param name="isim">The index of simulation</param>
        /// <param name="factorIndex">The index of if factor</param>
        /// <returns>List of post simulation result.</returns>
        public IEnumerable<PostSimResult> GetOneSimOneFactor(int isim, int factorIndex)
        {
            // factorIndex goes into the file name unchanged, so it is one-based here (1 reads
            // F1...). The loop assumes the file holds at least NumPoint values.
            double[] Arr = BinaryGetOneFactorNoCoordinates(isim, factorIndex);
            var simStore = new List<PostSimResult>();

            for (int i = 0; i < NumPoint; i++)
            {
                simStore.Add(new PostSimResult(X[i], Y[i], Z[i], Domain, Arr[i]));
            }

            return simStore;
        }

        /// <summary>
        /// The binary get one sim all factors with no coordinates.
        /// </summary>
        /// <param name="isim">The isim.</param>
        /// <returns>The resulting 2-dimensional array.</returns>
        public double[,] BinaryGetOneSimAllFactorsNoCoor(int isim)
        {
            // The base path and folder are joined by plain concatenation, not Path.Combine.
            string path1 = model.BasePath + SgsStorageFoder.TempSimFolderPath;
            string fileName;
            string filePath;

            // Every factor file is checked before any is read, so a missing one throws
            // ArgumentException before reading starts. For example, isim = 3 with two factors
            // needs F1sim3 and F2sim3.
            for (int i = 0; i < Numfactors; i++)
            {
                fileName = "F" + System.Convert.ToString(i + 1) + "sim" + System.Convert.ToString(isim);
                filePath = Path.Combine(path1, fileName);
                if (!File.Exists(filePath))
                {
                    throw new System.ArgumentException("Simulation factor" + filePath + " does not exist!");
                }
            }

            var Arr = new double[NumPoint, Numfactors];
            for (int i = 0; i < Numfactors; i++)
            {
                fileName = "F" + System.Convert.ToString(i + 1) + "sim" + System.Convert.ToString(isim);
                filePath = Path.Combine(path1, fileName);
                using (var binaryReader = new BinaryReader(File.Open(filePath, FileMode.Open)))
                {
                    // Exactly NumPoint doubles are read per file; a shorter file raises
                    // EndOfStreamException, and extra values are ignored.
                    for (int j = 0; j < NumPoint; j++)
                    {
                        Arr[j, i] = binaryReader.ReadDouble();
                    }

                    binaryReader.Close();
                }
            }

            return Arr;
        }

        private double[] BinaryGetOneFactorNoCoordinates(int isim, int factorIndex)
        {
            string path1 = model.BasePath + SgsStorageFoder.TempSimFolderPath;
            string fileName = "F" + System.Convert.ToString(factorIndex) + "sim" + System.Convert.ToString(isim);
            string filePath = Path.Combine(path1, fileName);

            var arrReal = new List<double>();

            if (File.Exists(filePath))
            {
                using (var binaryReader = new BinaryReader(File.Open(filePath, FileMode.Open)))
                {
                    // Reads every double up to the end of the stream, so the array length follows
                    // the file, not NumPoint.
                    while (binaryReader.BaseStream.Position != binaryReader.BaseStream.Length)
                    {
                        arrReal.Add(binaryReader.ReadDouble());
                    }

                    binaryReader.Close();
                }

                return arrReal.ToArray();
            }

            throw new System.ArgumentException("Simulation " + filePath + " does not exist!");
        }

        #endregion

        #region validation with declustered data
        private int GetNumpoint()
        {
            string path1 = model.BasePath + SgsStorageFoder.CoordinatesFolderPath;
            string fileName = "XYZDom" + Domain.Trim();
            string filePath = Path.Combine(path1, fileName);
            var numPoint = 0;
            if (!File.Exists(filePath))
            {
                throw new System.ArgumentException("Simulation " + filePath + " does not exist!");
            }

            using (var binaryReader = new BinaryReader(File.Open(filePath, FileMode.Open)))
            {
                // Each record is a length-prefixed string, so counting ReadString calls up to the
                // end of the stream gives the point count.
                while (binaryReader.BaseStream.Position != binaryReader.BaseStream.Length)
                {
                    binaryReader.ReadString();
                    numPoint++;
                }

                binaryReader.Close();
            }

            return numPoint;
        }
        private void GetCoordinates()
        {
            string path1 = model.BasePath + SgsStorageFoder.CoordinatesFolderPath;
            string fileName = "XYZDom" + Domain.Trim();
            string filePath = Path.Combine(path1, fileName);
            int i = 0;

            // No existence check is needed when this is called from the constructor, because
            // GetNumpoint has already thrown if the file is missing.
            using (var binaryReader = new BinaryReader(File.Open(filePath, FileMode.Open)))
            {
                for (i = 0; i < NumPoint; i++)
                {
                    // Each record is "x,y,z" parsed with the invariant culture. A field that fails
                    // to parse becomes 0, since TryParse sets its output to zero, and a record
                    // with fewer than three fields throws IndexOutOfRangeException.
                    var arrFromTxt = binaryReader.ReadString().Split(',');
                    double.TryParse(arrFromTxt[0], NumberStyles.Float, CultureInfo.InvariantCulture, out X[i]);
                    double.TryParse(arrFromTxt[1], NumberStyles.Float, CultureInfo.InvariantCulture, out Y[i]);
                    double.TryParse(arrFromTxt[2], NumberStyles.Float, CultureInfo.InvariantCulture, out Z[i]);
                }

                binaryReader.Close();
            }
        }

        #endregion
    }



}
