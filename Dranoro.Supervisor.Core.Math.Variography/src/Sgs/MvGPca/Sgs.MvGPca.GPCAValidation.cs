/*
 * Writes and returns simulation results paired with their coordinates. Validation must run first:
 * it stores the base path, loads every coordinate record of XYZDom{domain} into X, Y and Z, and
 * sets simLength. OneSimFactorsWithCoordinates and OneSimWithCoordinates recount the records and
 * write CSV files for one simulation. GetSimFactorsWithCoordinates and
 * GetBackTransformWithCoordinates build PostSimResult lists from the X, Y and Z arrays and the
 * current simLength. Row i of every factor or simulation file is matched to coordinate record i
 * purely by position.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using Dranoro.Supervisor.Core.Math.Variography.Sgs.Multivariate;

namespace Dranoro.Supervisor.Core.Math.Variography.Sgs.MvGPca
{
    public class GPCAValidation
    {
        public static BinaryReader reader1;
        public static BinaryReader reader2;
        public static BinaryReader reader3;
        public static BinaryReader reader4;
        public static BinaryReader reader5;
        public static BinaryReader reader6;
        public static BinaryReader reader7;
        public static BinaryReader reader8;
        public static BinaryReader reader9;
        public static BinaryReader reader10;
        public static BinaryReader reader11;
        public static BinaryReader reader12;
        public static BinaryReader reader13;
        public static BinaryReader reader14;
        public static BinaryReader reader15;
        public static BinaryReader reader16;
        public static BinaryReader reader17;
        public static BinaryReader reader18;
        public static BinaryReader reader19;
        public static BinaryReader reader20;

        /// <summary>
        /// The array is filled when the class initializes, while the reader fields are still null,
        /// so it starts as twenty null slots. OneSimFactorsWithCoordinates assigns those slots,
        /// which limits the variable count there to 20.
        /// </summary>
        public static BinaryReader[] binreaders = {
                                 reader1, reader2, reader3, reader4, reader5,
                                 reader6, reader7, reader8, reader9, reader10,
                                 reader11, reader12, reader13, reader14, reader15,
                                 reader16, reader17, reader18, reader19, reader20
                             };
        /// <summary>
        /// Shared by every method and reset by both Validation and CalSimLength, so the lists built
        /// later use the count from whichever of those calls ran last.
        /// </summary>
        static int simLength;
        public static double[] X;
        public static double[] Y;
        public static double[] Z;

        static string BasePath;


        /// <summary>
        /// Must be called before the other methods, which read the BasePath and coordinate arrays
        /// it sets.
        /// </summary>
        public static void Validation(string domain, string basePath)
        {
            BasePath = basePath;
            GetCoordinates(domain);
        } 

        /// <summary>
        /// Writes factorsim{isim}.csv with columns X, Y, Z, factor1 to factorN and Domain. One
        /// reader per factor file is opened up front, so each output row can take the next double
        /// from every file in turn.
        /// </summary>
        public static void OneSimFactorsWithCoordinates(int isim, int nvar, string domain)
        {
            var path1 = BasePath + SgsStorageFoder.TempSimFolderPath; 
            var path2 = BasePath + SgsStorageFoder.CoordinatesFolderPath;

            StreamWriter file = new StreamWriter(Path.Combine(path1,"factorsim" + isim.ToString() + ".csv"));
            file.Write("X,Y,Z");
            for (int i = 0; i < nvar; i++)
            { file.Write(",factor" + (i + 1).ToString()); }
            file.WriteLine(",Domain");
            CalSimLength(domain);

            BinaryReader reader = new BinaryReader(File.Open(Path.Combine(path2, "XYZDom" + domain), FileMode.Open));
            for (int i = 0; i < nvar; i++)
            {

                string name = Path.Combine(path1, "F" + (i + 1).ToString() + "sim" + isim.ToString());

                binreaders[i] = new BinaryReader(File.Open(name, FileMode.Open));
            }
            string str;
            for (int i = 0; i < simLength; i++)
            {
                // The raw coordinate string is copied unchanged, so its three fields become the X,
                // Y and Z columns.
                str = reader.ReadString();
                // The last factor is appended outside the loop; with nvar = 1 the loop does
                // nothing and only binreaders[0] is read.
                for (int j = 0; j < nvar - 1; j++)
                {
                    str = str + "," + binreaders[j].ReadDouble().ToString();
                }
                str = str + "," + binreaders[nvar - 1].ReadDouble().ToString();
                file.WriteLine(str + "," + domain);
            }
            for (int i = 0; i < nvar; i++)
            {
                binreaders[i].Close();
            }
            reader.Close();
            file.Close();
        }

        /// <summary>
        /// Writes Sim{isim}.csv into the simulation folder. Each line joins the coordinate string,
        /// the domain and the string stored at the same position in the file s{isim}, so that
        /// string must hold the nvar values that match the header's V columns.
        /// </summary>
        public static void OneSimWithCoordinates(int isim, int nvar, String domain)
        {
            var path = BasePath + SgsStorageFoder.SimFolderPath;
            var sfileName = BasePath + SgsStorageFoder.CoordinatesFolderPath;
            

            StreamWriter file = new StreamWriter(Path.Combine(path, "Sim" + isim.ToString() + ".csv"));
            file.Write("X,Y,Z,Domain");

            for (int i = 0; i < nvar; i++)
            {
                file.Write(",V" + (i + 1).ToString());
            }
            file.WriteLine();
            CalSimLength(domain);

            var filename1 = Path.Combine(sfileName, "XYZDom" + domain);
            var filename2 = Path.Combine(path, "s" + isim.ToString()); 
            BinaryReader reader1 = new BinaryReader(File.Open(filename1, FileMode.Open));
            BinaryReader reader2 = new BinaryReader(File.Open(filename2, FileMode.Open));

            for (int i = 0; i < simLength; i++)
            {
                file.WriteLine(reader1.ReadString() + "," + domain + "," + reader2.ReadString());
            }
            reader2.Close();
            reader1.Close();
            file.Close();
        }

        /// <summary>
        /// Pairs row i of the factor files with X[i], Y[i] and Z[i], which Validation loaded.
        /// </summary>
        public static IEnumerable<PostSimResult> GetSimFactorsWithCoordinates(int isim, int nvar, string domain)
        {
            List<PostSimResult> results = new List<PostSimResult>(); 
            double[,] dx = (GetSimFactors(isim, nvar, domain)); 
            double[] p = new double[nvar]; 
            for (int i = 0; i < simLength; i++)
            {
                for (int j = 0; j < nvar; j++)
                {
                    p[j] = dx[i, j]; 
                }
                results.Add(new PostSimResult(X[i], Y[i], Z[i], domain, p));
            }

            return results; 
        }

        /// <summary>
        /// Works like GetSimFactorsWithCoordinates, but the values come from the comma-separated
        /// strings of s{isim} through GetSim.
        /// </summary>
        public static IEnumerable<PostSimResult> GetBackTransformWithCoordinates(int isim, int nvar, string domain)
        {
            List<PostSimResult> results = new List<PostSimResult>(); 

            double[,] dx = GetSim(isim, nvar, domain);
            double[] p = new double[nvar];
            for (int i = 0; i < simLength; i++)
            {
                for (int j = 0; j < nvar; j++)
                {
                    p[j] = dx[i, j];
                }
                results.Add(new PostSimResult(X[i], Y[i], Z[i], domain, p));
            }
            return results; 
        }
                
        /// <summary>
        /// Counts the length-prefixed strings in the coordinate file to reset simLength. Creating
        /// the folder does not create the file, and FileMode.Open requires the file to exist
        /// already.
        /// </summary>
        private static void CalSimLength(string domain)
        {
            simLength = 0;
            var path = BasePath + SgsStorageFoder.CoordinatesFolderPath;

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            BinaryReader reader = new BinaryReader(File.Open(Path.Combine(path, "XYZDom" + domain), FileMode.Open));

            while (reader.BaseStream.Position != reader.BaseStream.Length)
            {
                reader.ReadString();
                simLength++;
            }
            reader.Close();
        }

        /// <summary>
        /// Counts records first so that X, Y and Z can be sized, then reopens the file and parses
        /// each record.
        /// </summary>
        private static void GetCoordinates(string domain)
        {
            string path = Path.Combine(BasePath + SgsStorageFoder.CoordinatesFolderPath, "XYZDom" + domain);


            BinaryReader reader = new BinaryReader(File.Open(path, FileMode.Open));
            simLength = 0;
            while (reader.BaseStream.Position != reader.BaseStream.Length)
            {
                reader.ReadString();
                simLength++;
            }
            reader.Close();

            X = new double[simLength];
            Y = new double[simLength];
            Z = new double[simLength];

            string[] str;
            reader = new BinaryReader(File.Open(path, FileMode.Open));
            for (int i = 0; i < simLength; i++)
            {
                str = reader.ReadString().Split(',');
                // A field that fails to parse leaves the coordinate at 0. Parsing uses the invariant
                // culture, which the coordinates are written in.
                double.TryParse(str[0], NumberStyles.Float, CultureInfo.InvariantCulture, out X[i]);
                double.TryParse(str[1], NumberStyles.Float, CultureInfo.InvariantCulture, out Y[i]);
                double.TryParse(str[2], NumberStyles.Float, CultureInfo.InvariantCulture, out Z[i]);
            }
            reader.Close();
        }

        /// <summary>
        /// Reads simLength doubles from each factor file F{j+1}sim{isim} and fills column j with
        /// them; simLength must already have been set by Validation or CalSimLength.
        /// </summary>
        private static double[,] GetSimFactors(int isim, int nvar, string domain)
        {
            var sfileName = BasePath + SgsStorageFoder.TempSimFolderPath; 
            
            BinaryReader reader;
            double[,] simCoordinates = new double[simLength, nvar];

            for (int j = 0; j < nvar; j++)
            {
                reader = new BinaryReader(File.Open(Path.Combine(sfileName, "F" + (j + 1).ToString() + "sim" + isim.ToString()), FileMode.Open));
                for (int i = 0; i < simLength; i++)
                {
                    simCoordinates[i, j] = reader.ReadDouble();
                }
                reader.Close();
            }
            return simCoordinates;
        }

        /// <summary>
        /// Reads one comma-separated string per coordinate record from s{isim} and parses its first
        /// nvar fields with the invariant culture; a field that fails to parse stays 0.
        /// </summary>
        private static double[,] GetSim(int isim, int nvar, string domain)
        {
            var sfileName = BasePath + SgsStorageFoder.SimFolderPath;
            BinaryReader reader; 
            double[,] simCoordinates = new double[simLength, nvar];
            reader = new BinaryReader(File.Open(Path.Combine(sfileName, "s" + isim.ToString()), FileMode.Open));
            string[] q;
            for (int i = 0; i < simLength; i++)
            {
                q = reader.ReadString().Split(',');
                for (int j = 0; j < nvar; j++)
                {
                    double.TryParse(q[j], NumberStyles.Float, CultureInfo.InvariantCulture, out simCoordinates[i, j]);
                }
            }
            reader.Close();
            return simCoordinates;
        }
    }
}
