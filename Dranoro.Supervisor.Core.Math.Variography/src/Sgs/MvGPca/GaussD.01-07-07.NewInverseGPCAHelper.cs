/*
 * Reads back the tables that GPCATransform writes and rebuilds simulated factor values together
 * with their coordinates. The constructor first parses the DomainName file to get the domain, the
 * table length, the iteration count and the variable count. It then uses the domain to load every
 * coordinate string of XYZDom{domain} into Xc, Yc and Zc; that order is required because the
 * coordinate file name depends on the domain. The matrix and lookup readers find one iteration's
 * block in BackTransformMatrix.csv, LookupXkArray.csv or LookupPhiXkArray.csv by skipping a fixed
 * number of lines for each earlier block, so they depend on the exact block layout the writer
 * produces. GetSimFactors and AddCoorToFactors pair the i-th coordinate string with the i-th
 * double in each F{k}sim{isim} file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using Dranoro.Supervisor.Core.Math.Variography.Sgs.Multivariate;

namespace Dranoro.Supervisor.Core.Math.Variography.Sgs.MvGPca
{
    public class InverseGPCAHelper
    {
        public double[] rawTab;
        public double[] gaussTab; 
        public double[] Xc; 
        public double[] Yc; 
        public double[] Zc; 
        public double[,] vrg;
        /// <summary>
        /// invMat[i, j, k] holds file row i, column j of the block for iteration k+1, where k is
        /// zero-based. The file rows are the transpose of the matrix GPCATransform multiplies by,
        /// so invMat[i, j, k] equals that matrix's entry [j, i].
        /// </summary>
        public double[, ,] invMat;
        /// <summary>
        /// XkArray[i, j, k] is the i-th smallest value of variable j before the normal-score step
        /// of iteration k+1, because each file column was sorted on its own.
        /// </summary>
        public double[, ,] XkArray;
        public int nvars;
        public int simLength;
        /// <summary>
        /// Set from the second field of the DomainName data row, which GPCAHelper writes as the
        /// sample count, so it equals the number of rows in each lookup block.
        /// </summary>
        public int tabLength;
        public int numnumIteration;
        /// <summary>
        /// Number of stored iterations; GetAllInverseMatrix and GetAllXkArray read exactly this
        /// many blocks.
        /// </summary>
        public int numIteration;
        public string domain;
        private string BasePath;

        private string folder = SgsStorageFoder.TempSimFolderPath;
        private string XYZfolder = SgsStorageFoder.CoordinatesFolderPath; 

        public InverseGPCAHelper(int numsim, string basePath)
        {
            BasePath = basePath;
            GetDomainInformation(); 
            GetInputLength();
        }

        #region
        public double[,] GetInverseMatrix(int iter)
        {
            double[,] matrix = new double[nvars, nvars];
            StreamReader file = new StreamReader(Path.Combine(BasePath + folder, "BackTransformMatrix.csv"));
            int index = (iter - 1) * (nvars + 1);
            for (int i = 0; i < index; i++) { file.ReadLine(); }
            file.ReadLine();
            string[] str;
            for (int i = 0; i < nvars; i++)
            {
                str = file.ReadLine().Trim().Split(',');
                for (int j = 0; j < nvars; j++)
                {
                    // A field that fails to parse leaves the entry at 0 instead of throwing.
                    double.TryParse(str[j], out matrix[i, j]); 
                }
            }
            file.Close();
            return matrix; 
        }

        public void GetAllInverseMatrix()
        {
            // Reads every block in one sequential pass, using the same layout as GetInverseMatrix
            // but without the skip arithmetic; the third index is the zero-based iteration.
            invMat = new double[nvars, nvars, numIteration];
            string[] str;
            StreamReader file = new StreamReader(Path.Combine(BasePath + folder, "BackTransformMatrix.csv"));
            for (int k = 0; k < numIteration; k++)
            {
                file.ReadLine();
                for (int i = 0; i < nvars; i++)
                {
                    str = file.ReadLine().Trim().Split(',');
                    for (int j = 0; j < nvars; j++)
                    {
                        double.TryParse(str[j], out invMat[i, j, k]);
                    }
                }
            }
            file.Close();
        }

        /// <summary>
        /// Blocks in this file have two header lines (the label and the data-count line) plus
        /// tabLength rows, hence the stride tabLength + 2. With tabLength = 100 and iter = 3, 204
        /// lines are skipped before the two headers of the third block.
        /// </summary>
        public double[,] GetPhiXkArray(int iter)
        {
            double[,] PhiXk = new double[tabLength, nvars];

            StreamReader file = new StreamReader(Path.Combine(BasePath + folder, "LookupPhiXkArray.csv"));
            int index = (iter - 1) * (tabLength + 2);
            for (int i = 0; i < index; i++) { file.ReadLine(); }
            file.ReadLine();
            file.ReadLine();
            string[] str;
            for (int i = 0; i < tabLength; i++)
            {
                str = file.ReadLine().Trim().Split(',');
                for (int j = 0; j < nvars; j++)
                {
                    double.TryParse(str[j], out PhiXk[i, j]);
                }
            }
            file.Close();
            return PhiXk; 
        }

        /// <summary>
        /// Uses the same block arithmetic as GetPhiXkArray, applied to the values stored before
        /// each iteration's normal-score step.
        /// </summary>
        public double[,] GetXkArray(int iter)
        {
            double[,] Xk = new double[tabLength, nvars];

            StreamReader file = new StreamReader(Path.Combine(BasePath + folder, "LookupXkArray.csv"));
            int index = (iter - 1) * (tabLength + 2);
            for (int i = 0; i < index; i++) { file.ReadLine(); }
            file.ReadLine();
            file.ReadLine();
            string[] str;
            for (int i = 0; i < tabLength; i++)
            {
                str = file.ReadLine().Trim().Split(',');
                for (int j = 0; j < nvars; j++)
                {
                    double.TryParse(str[j], out Xk[i, j]);
                }
            }
            file.Close();
            return Xk; 
        }

        public void GetAllXkArray()
        {
            XkArray = new double[tabLength, nvars, numIteration];
            string[] str;
            StreamReader file = new StreamReader(Path.Combine(BasePath + folder,"LookupXkArray.csv"));
            for (int k = 0; k < numIteration; k++)
            {
                // Both header lines of each block are consumed before its tabLength rows, which
                // keeps the reader aligned on the next block.
                file.ReadLine(); file.ReadLine();
                for (int i = 0; i < tabLength; i++)
                {
                    str = file.ReadLine().Trim().Split(',');
                    for (int j = 0; j < nvars; j++)
                    {
                        double.TryParse(str[j], out XkArray[i, j, k]);
                    }
                }
            }
            file.Close();
        }
        #endregion


        /// <summary>
        /// Counts the coordinate strings to set the simLength field, then reads simLength doubles
        /// from each factor file F{k+1}sim{isim} and places factor k in column k. The nvars and
        /// domain parameters hide the fields of the same names, so the caller chooses the variable
        /// count. Each factor file must hold at least simLength doubles, or ReadDouble throws
        /// EndOfStreamException.
        /// </summary>
        public double[,] GetSimFactors(int isim, int nvars, string domain)
        {
            var sfileName = BasePath + SgsStorageFoder.CoordinatesFolderPath;
            var sfileName1 = BasePath + SgsStorageFoder.TempSimFolderPath; 
            var filename = Path.Combine(sfileName, "XYZDom" + domain);
            
            BinaryReader reader = new BinaryReader(File.Open(filename, FileMode.Open));
            simLength = 0;
            // Each ReadString consumes one length-prefixed string, so the loop counts records, not
            // bytes.
            while (reader.BaseStream.Position != reader.BaseStream.Length)
            {
                reader.ReadString();
                simLength++;
            }
            reader.Close();
            reader = new BinaryReader(File.Open(filename, FileMode.Open));

          
            BinaryReader readern;
            double[,] simFactors = new double[simLength, nvars];
            for (int k = 0; k < nvars; k++)
            {
                readern = new BinaryReader(File.Open(Path.Combine(sfileName1, "F" + (k + 1).ToString() + "sim" + isim.ToString()), FileMode.Open));

                for (int i = 0; i < simLength; i++)
                {
                    simFactors[i, k] = readern.ReadDouble();
                }
                readern.Close();
            }
            reader.Close();

            return simFactors;
        }

        /// <summary>
        /// Builds one MultivariateDatum per coordinate record, pairing that record's x, y and z
        /// with the factor values in the same row from GetSimFactors. The coordinate file is read a
        /// second time here because GetSimFactors only counts its records.
        /// </summary>
        public IEnumerable<MultivariateDatum> AddCoorToFactors(int isim, int nvars, string domain) 
        {
            List<MultivariateDatum> backTransform = new List<MultivariateDatum>(); 
            var sfileName = BasePath + SgsStorageFoder.CoordinatesFolderPath;
            var filename = Path.Combine(sfileName, "XYZDom"+ domain);
            double[,] tempsimFactors = GetSimFactors(isim, nvars, domain);
            int simLength = tempsimFactors.GetLength(0);
            int nvars1 = nvars;
            double x, y, z;
            double[] value = new double[nvars1]; 
           

            BinaryReader reader = new BinaryReader(File.Open(filename, FileMode.Open));
            for (int i = 0; i < simLength; i++)
            {
                // Each record is a comma-separated "x,y,z" string, and only its first three fields
                // are used.
                string[] str = reader.ReadString().Split(',');
                double.TryParse(str[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x);
                double.TryParse(str[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y);
                double.TryParse(str[2], NumberStyles.Float, CultureInfo.InvariantCulture, out z);
                for (int j = 0; j < nvars1; j++)
                {
                    value[j] = tempsimFactors[i, j];
                }
                backTransform.Add(new MultivariateDatum(x,y,z, domain, value));
            }
            reader.Close();

            return backTransform; 

        }

        /// <summary>
        /// The file holds a header line, skipped here, and one data line of domain, sample count,
        /// iteration count and variable count, as written by GPCAHelper.StoreDomainInformation. An
        /// integer field that fails to parse leaves its field at 0.
        /// </summary>
        private void GetDomainInformation()
            
        {
            var path = BasePath + XYZfolder;
   
            StreamReader my_reader = new StreamReader(Path.Combine(path, "DomainName"));
            my_reader.ReadLine();
            string[] line = my_reader.ReadLine().Split(',');
            domain = line[0].Trim(); 
            int.TryParse(line[1], out tabLength);
            int.TryParse(line[2], out numIteration);
            int.TryParse(line[3], out nvars);
            my_reader.Close(); 

        }

        /// <summary>
        /// Makes two passes over the same file: the first counts records so the arrays can be
        /// sized, and the second parses them. Each later GetSimFactors call overwrites the
        /// simLength set here.
        /// </summary>
        private void GetInputLength()

        {
            // Get sim coordinates
            var path = BasePath + XYZfolder;
            var filename = Path.Combine(path, "XYZDom" + domain);
            BinaryReader reader = new BinaryReader(File.Open(filename, FileMode.Open));
            simLength = 0;
            while (reader.BaseStream.Position != reader.BaseStream.Length)
            {
                reader.ReadString();
                simLength++;
            }
            reader.Close();

            Xc = new double[simLength];
            Yc = new double[simLength];
            Zc = new double[simLength];

            string[] str;
            reader = new BinaryReader(File.Open(filename, FileMode.Open));
            for (int i = 0; i < simLength; i++)
            {
                str = reader.ReadString().Split(',');
                double.TryParse(str[0], NumberStyles.Float, CultureInfo.InvariantCulture, out Xc[i]);
                double.TryParse(str[1], NumberStyles.Float, CultureInfo.InvariantCulture, out Yc[i]);
                double.TryParse(str[2], NumberStyles.Float, CultureInfo.InvariantCulture, out Zc[i]);
            }
            reader.Close();
        }
    }
}
