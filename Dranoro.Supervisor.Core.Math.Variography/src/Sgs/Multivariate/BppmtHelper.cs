/*
 * Loads the transformation tables that the static back-transform routines in
 * BppmtUsedForProgressReport need, reading CSV files under a base folder into public fields. The
 * constructor runs Initialise first. Its first read sets nvars and ndata, and every later reader
 * sizes its arrays from these two counts, so the reads must stay in this order. The spatial matrix
 * is read only when the parameters ask for spatial decorrelation; otherwise Csinv stays null and
 * spatialDecorrelation stays false. Coordinates and the combination matrix are read last because
 * they need numInputRow, numSim and nvars.
 */
using System;
using System.IO;
using Dranoro.Supervisor.Core.Math.MultipleLinearRegression;

namespace Dranoro.Supervisor.Core.Math.Variography.Sgs.Multivariate
{
    public class BppmtHelper
    {
        #region variables
        /// <summary>
        /// Number of variables, read from the first line of the data transformation file; it bounds
        /// every column loop and the size of each square matrix.
        /// </summary>
        public int nvars;
        /// <summary>
        /// Number of reference rows, read from the second line of that file; it sizes zd, snorm,
        /// zd2, yd2 and pr.
        /// </summary>
        public int ndata;
        /// <summary>
        /// Count of iteration marker lines in the projection file; it is the third dimension of Us
        /// and the second dimension of pr.
        /// </summary>
        public int numIters;
        /// <summary>
        /// Number of simulated locations taken from the validation result; X, Y, Z and factors have
        /// this many rows.
        /// </summary>
        public int numInputRow;
        public int numSim;
        public bool spatialDecorrelation;

        /// <summary>
        /// Extra value at the end of each data-table row, one per reference row, used as the
        /// partner table for zd and pr in the back-transforms.
        /// </summary>
        public double[] snorm;
        /// <summary>
        /// Reference values in file order, ndata rows by nvars columns; this code does not sort
        /// them.
        /// </summary>
        public double[,] zd;
        /// <summary>
        /// Extra column of the nsc table, sorted ascending after reading.
        /// </summary>
        public double[] yd2;
        /// <summary>
        /// The nsc table, ndata by nvars, with each column sorted ascending on its own.
        /// </summary>
        public double[,] zd2;
        public double[,] Sinv;
        /// <summary>
        /// Loaded only when spatial decorrelation is requested; null otherwise.
        /// </summary>
        public double[,] Csinv;
        /// <summary>
        /// Us[j,k,i] is row j, column k of the square matrix for iteration i.
        /// </summary>
        public double[,,] Us;
        /// <summary>
        /// pr[j,i] is the first field of the j-th data line of iteration i.
        /// </summary>
        public double[,] pr;


        public double[,] factors;
        public string Domain;

        public double[] X;
        public double[] Y;
        public double[] Z;

        /// <summary>
        /// numSim rows by nvars columns; each entry minus one gives the factor file suffix for that
        /// variable in that simulation.
        /// </summary>
        public double[,] CombinationMatrix;
        public bool EnforeceN01;
        public string BasePath;
        #endregion
        /// <summary>
        /// ppmtSimResult must supply at least NumPoint entries in X, Y and Z; the coordinates are
        /// copied into arrays owned by this helper.
        /// </summary>
        public BppmtHelper(BppmtParms bppmtParms, PpmtSimValidation ppmtSimResult, string basePath)
        {
            this.BasePath = basePath;
            // Must come before anything sized by nvars, since this call is what reads nvars and
            // ndata.
            Initialise(bppmtParms);
            
            numInputRow = ppmtSimResult.NumPoint;
            numSim = ppmtSimResult.Numsim;
            factors = new double[numInputRow, nvars];
            Domain = ppmtSimResult.Domain;
            X = new double[numInputRow];
            Y = new double[numInputRow];
            Z = new double[numInputRow];
            for (int i = 0; i < numInputRow; i++)
            {
                X[i] = ppmtSimResult.X[i];
                Y[i] = ppmtSimResult.Y[i];
                Z[i] = ppmtSimResult.Z[i];
            }
            // Needs numSim and nvars, so it runs after both are set.
            GetFatorsCombinationMatrix();
        }

        /// <summary>
        /// GetDataTransTable runs first because the other readers size their arrays from nvars and
        /// ndata.
        /// </summary>
        private void Initialise(BppmtParms invParms)
        {
            GetDataTransTable();
            Sinv = GetSphere();
            GetPpmtNscTable();
            GetPpmtTrn();
            if (invParms.SpatialDecorrelation)
            {
                spatialDecorrelation = true;
                Csinv = GetSpatialMatrix();
            }
        }

        /// <summary>
        /// Reads the first numSim lines of CombinationMatrix.csv in the temp simulation folder,
        /// with no header line. A missing line makes Split throw on null, a line with fewer than
        /// nvars fields throws IndexOutOfRangeException, and a field that fails to parse becomes 0.
        /// </summary>
        private void GetFatorsCombinationMatrix()
        {
            string FileFolder = BasePath + SgsStorageFoder.TempSimFolderPath;
            string filename = @"CombinationMatrix.csv";
            string Filepath = Path.Combine(FileFolder, filename);
            if (!File.Exists(Filepath))
            {
                throw new ArgumentException("Data transformation file does not exist!");
            }
            CombinationMatrix = new double[numSim, nvars];

            StreamReader inFile = new StreamReader(Filepath);
            for (int s = 0; s < numSim; s++)
            {
                var s_line = inFile.ReadLine();
                var s_linedata = s_line.Split(',');
                for (int k = 0; k < nvars; k++)
                {
                    Double.TryParse(s_linedata[k], out CombinationMatrix[s, k]);
                }
            }
            inFile.Close();
        }
        /// <summary>
        /// Layout: nvars on line one, ndata on line two, one skipped line, then ndata rows of nvars
        /// values followed by the snorm value. With nvars 2, the row "1.2,3.4,0.5" gives
        /// zd[s,0]=1.2, zd[s,1]=3.4 and snorm[s]=0.5. If a count fails to parse it becomes 0, so
        /// with ndata 0 no rows are read.
        /// </summary>
        private void GetDataTransTable()
        {
            string FilefolderPath = BasePath;
            string filename = TransFilesFolder.datatrnfl;
            string Filepath = Path.Combine(FilefolderPath, filename);
            if (!File.Exists(Filepath))
            {
                throw new ArgumentException("Data transformation file does not exist!");
            }
            StreamReader inFile = new StreamReader(Filepath);
            int.TryParse(inFile.ReadLine(), out nvars);
            int.TryParse(inFile.ReadLine(), out ndata);
            snorm = new double[ndata];
            zd = new double[ndata, nvars];
            inFile.ReadLine();
            for (int s = 0; s < ndata; s++)
            {

                var s_line = inFile.ReadLine();
                var s_linedata = s_line.Split(',');
                for (int k = 0; k < nvars; k++)
                {
                    Double.TryParse(s_linedata[k], out zd[s, k]);
                }
                Double.TryParse(s_linedata[nvars], out snorm[s]);
            }
            inFile.Close();
        }

        /// <summary>
        /// Skips one header line, then reads nvars lines of nvars comma-separated values; any extra
        /// fields on a line are ignored.
        /// </summary>
        private double[,] GetSphere()
        {
            double[,] Sinv = new double[nvars, nvars];
            string filefolder = BasePath;
            string filename = TransFilesFolder.spherefl;
            string Filepath = Path.Combine(filefolder, filename);
            if (!File.Exists(Filepath))
            {
                throw new ArgumentException("Sphere matrix file does not exist!");
            }
            StreamReader inFile = new StreamReader(Filepath);
            inFile.ReadLine();
            for (int i = 0; i < nvars; i++)
            {
                var s_line = inFile.ReadLine();
                var s_linedata = s_line.Split(',');
                for (int j = 0; j < nvars; j++)
                {
                    Double.TryParse(s_linedata[j], out Sinv[i, j]);
                }

            }
            inFile.Close();
            return Sinv;
        }

        /// <summary>
        /// Same layout as the sphere file: one header line, then an nvars by nvars block.
        /// </summary>
        private double[,] GetSpatialMatrix()
        {

            double[,] csinv = new double[nvars, nvars];
            string filefolder = BasePath;
            string filename = TransFilesFolder.spatialfl;
            string Filepath = Path.Combine(filefolder, filename);
            if (!File.Exists(Filepath))
            {
                throw new ArgumentException("Spatial decorrelation matrix file does not exist!");
            }
            StreamReader inFile = new StreamReader(Filepath);
            inFile.ReadLine();
            for (int i = 0; i < nvars; i++)
            {
                var s_line = inFile.ReadLine();
                var s_linedata = s_line.Split(',');
                for (int j = 0; j < nvars; j++)
                {
                    Double.TryParse(s_linedata[j], out csinv[i, j]);
                }

            }
            inFile.Close();
            return csinv;
        }

        /// <summary>
        /// Skips two header lines, then reads ndata rows, each holding nvars values plus one more
        /// value for yd2.
        /// </summary>
        private void GetPpmtNscTable()
        {
            string filefolder = BasePath;
            string filename = TransFilesFolder.ppmtnscfl;
            string Filepath = Path.Combine(filefolder, filename);
            if (!File.Exists(Filepath))
            {
                throw new ArgumentException("PPMT nsc file does not exist!");
            }

            StreamReader inFile = new StreamReader(Filepath);
          
            yd2 = new double[ndata];
            zd2 = new double[ndata, nvars];
         
          
            inFile.ReadLine();
            inFile.ReadLine();
       
            for (int s = 0; s < ndata; s++)
            {
                var s_line = inFile.ReadLine();
                var s_linedata = s_line.Split(',');
                for (int k = 0; k < nvars; k++)
                {
                    Double.TryParse(s_linedata[k], out zd2[s, k]);
                }
                // Runs exactly once, for k equal to nvars, and reads the field after the last
                // variable.
                for (int k = nvars; k < nvars + 1; k++)
                {
                    Double.TryParse(s_linedata[k], out yd2[s]);
                }
            }
            inFile.Close();
            // Each column and yd2 are sorted separately, so the i-th entries are the i-th smallest
            // of each rather than the values read together on one line. BackTransPpmtFactors takes
            // the first and last entries of a column as its minimum and maximum.
            for (int j = 0; j < nvars; j++)
            {
                double[] x = MatrixOperations.ColCopy(zd2, j);
                Array.Sort(x);
                for (int i = 0; i < ndata; i++)
                {
                    zd2[i, j] = x[i];
                }

            }
            Array.Sort(yd2);
        }


        /// <summary>
        /// Makes two passes over the file: the first counts iterations, and the second reads them.
        /// </summary>
        private void GetPpmtTrn()
        {

            string filefolder = BasePath;
            string filename = TransFilesFolder.ppmtfl;
            string filepath = Path.Combine(filefolder, filename);
            if (!File.Exists(filepath))
            {
                throw new ArgumentException("PPMT projection file does not exist!");
            }

            StreamReader inFile = new StreamReader(filepath);
            string s_line = inFile.ReadLine();
            string[] s_linedata;
            numIters = 0;
            // Every line after the header whose first field parses to 54321 counts as one
            // iteration.
            while ((s_line = inFile.ReadLine()) != null)
            {
                s_linedata = s_line.Split(',');
                int idum;
                int.TryParse(s_linedata[0], out idum);
                if (idum == 54321)
                {
                    numIters++;
                }
            }
            inFile.Close();

            // The second pass assumes each iteration is one marker line, then nvars matrix lines,
            // then ndata lines whose first field is kept. With nvars 3 and ndata 100, that is 104
            // lines per iteration, read back to back after the header.
            Us = new double[nvars, nvars, numIters];
            pr = new double[ndata, numIters];
            inFile = new StreamReader(filepath);
            s_line = inFile.ReadLine(); ;
            for (int i = 0; i < numIters; i++)
            {
                // Marker line; it is not parsed.
                s_line = inFile.ReadLine();
                for (int j = 0; j < nvars; j++)
                {
                    s_line = inFile.ReadLine();
                    s_linedata = s_line.Split(',');
                    for (int k = 0; k < nvars; k++)
                    {
                        Double.TryParse(s_linedata[k], out Us[j, k, i]);
                    }
                }
                for (int j = 0; j < ndata; j++)
                {
                    s_line = inFile.ReadLine();
                    s_linedata = s_line.Split(',');
                    Double.TryParse(s_linedata[0], out pr[j, i]);
                }
            }
            inFile.Close();

        }
    }
}
