/*
 * Merges per-domain temporary simulation output into combined files and reads them back as point
 * results. SisValidationHelper stores the model in static state and then runs four steps in order.
 * It concatenates the per-domain IJK index files while counting NumPoint, saves that count as
 * text, turns each index into coordinates, and concatenates each realization's per-domain values
 * into file s{jsim}. Point i in PointCoordinates matches the i-th double of every s{jsim} file
 * because both are built in model.DomainName order. The readers depend on the stored model and on
 * these files, so SisValidationHelper must have run first.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Dranoro.Supervisor.Core.Math.Variography.Sgs
{
    /// <summary>
    /// Class with some helper and useful validation methods for the 
    /// sequential indicator simulation results
    /// </summary>
    public class SisValidation
    {
        /// <summary>
        /// Set by SisValidationHelper; every other method reads model.BasePath from it, so it is
        /// null until that call.
        /// </summary>
        private static SisModelHelper model;
        /// <summary>
        /// Realization count, taken from the model or from the ModelParams passed to
        /// OutputAllSimWithCoordinates, whichever set it last.
        /// </summary>
        private static int Numsim;

        /// <summary>
        /// Point count across all domains; counted by BinaryPutAllDomIJKogether and otherwise
        /// reloaded from the Numpoint file by GetNumPoint.
        /// </summary>
        private static int NumPoint;
        /// <summary>
        /// Per-point index values and trimmed domain names, in combined file order, filled by
        /// BinaryStorePointCoordinatesFromPointIJK.
        /// </summary>
        private static int[] KJI;
        private static string[] Domain;
        /// <summary>
        /// Method that sets up space efficient files that can be used
        /// to verify the results of a simulation and which can be used
        /// by other methods.
        /// </summary>
        /// <param name="modelParams">The  model parameters. Please see <see cref="ModelParams"/></param>
        /// <returns>True for success</returns>
        /// <exception cref="ArgumentException"></exception>
        public static bool SisValidationHelper(ModelParams modelParams)
        {
            // The model must be stored before the steps run, because each step builds its paths
            // from model.BasePath.
            model = new SisModelHelper(modelParams);
            var success = true;
            Numsim = model.Numsim;
            //step 1 in verification of simulation results
            var success2 = BinaryPutAllDomIJKogether();

            //step 2 Need numpoint after consolidating the IJK for post per :BinaryPutAllDomIJKogether
            AscciStoreNumpoint(success2);

            //step 3
            var success3 = BinaryStorePointCoordinatesFromPointIJK();
            
            //step 4
            var success4 = BinaryPutAllDomPointTogether();
    
            // The step methods throw on missing input instead of returning false, so a normal
            // return yields true. Temporary simulation files are deleted only after step 4 and
            // temporary coordinates after step 2, because each step consumes them.
            if (success4)
            {
                CleanTempSimFolder();
            }
            if (success2)
            {
                CleanTempXYZ();
            }
            if (!success2 || !success3 || !success4)
            {
                success = false;
            }
            return success;
        }

        /// <summary>
        /// a Method that gets all the coodinates of the points simulated 
        /// </summary>
        /// <param name="isim"></param>
        /// <returns></returns>
        public static IEnumerable<PostSimResult> GetOneSimWithCoor(int isim)
        {
            // Values come from s{isim} and coordinates from PointCoordinates; both are read in the
            // same point order.
            double[] a = BinaryGetOneSimNoCoordinates(isim);
            // An empty model.BasePath falls back to SisStorageFoder.BasePath, as it does in every
            // method here except BinaryStorePointCoordinates.
            var CoordinatesFileName = string.IsNullOrEmpty(model.BasePath)? SisStorageFoder.BasePath : model.BasePath;
            var CoordinatesFolder = CoordinatesFileName + SisStorageFoder.CoordinatesFolderPath;
            string coorderFile = Path.Combine(CoordinatesFolder, "PointCoordinates");
            // Reloaded from the Numpoint file; if that file is absent the count is 0 and an empty
            // list is returned.
            NumPoint = GetNumPoint();
            List<PostSimResult> result = new List<PostSimResult>();
            //Reading the binary file
            BinaryReader coordinate = new BinaryReader(File.Open(coorderFile, FileMode.Open));
            for (int i = 0; i < NumPoint; i++)
            {
                // Each record has the form "x,y,z,domain", so field 3 is the domain name; a comma
                // inside a domain name would shift the fields.
                string[] line = coordinate.ReadString().Split(new[] { ',' });
                double XC, YC, ZC;
                // Coordinates are parsed in invariant culture to match the way step 3 wrote them;
                // a failed parse leaves the value at 0.
                double.TryParse(line[0], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out XC);
                double.TryParse(line[1], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out YC);
                double.TryParse(line[2], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out ZC);
                result.Add(new PostSimResult(XC, YC, ZC, line[3], a[i]));
            }
            coordinate.Close();
            return result;
        }

        /// <summary>
        /// Output one simulation with the file's coordinates.
        /// </summary>
        /// <param name="isim"></param>
        /// <param name="assay"></param>
        /// <param name="outputfile"></param>
        /// <exception cref="ArgumentException"></exception>
        public static void OutputOneSimWithCoor(int isim, string assay, string outputfile)
        {
            var ResultFileName = string.IsNullOrEmpty(model.BasePath) ? SisStorageFoder.BasePath : model.BasePath;
            var ResultFolder = ResultFileName + SisStorageFoder.SimFolderPath;
            var CoordinatesFileName = string.IsNullOrEmpty(model.BasePath) ? SisStorageFoder.BasePath : model.BasePath;
            var CoordinatesFolder = CoordinatesFileName + SisStorageFoder.CoordinatesFolderPath;
            string file = "s" + Convert.ToString(isim);
            string ResultFile = Path.Combine(ResultFolder, file);
            string coorderFile = Path.Combine(CoordinatesFolder, "PointCoordinates");
            // The coordinate file is checked first, so a missing coordinate file throws even when
            // the simulation file exists.
            if (!File.Exists(coorderFile))
            {
                throw new ArgumentException("Coordinates file does not exist!");
            }
            if (File.Exists(ResultFile))
            {
                BinaryReader coordinate = new BinaryReader(File.Open(coorderFile, FileMode.Open));
                StreamWriter output = new StreamWriter(outputfile);
                // The header has four coordinate columns plus one column named by assay, matching
                // the coordinate string followed by one value per line.
                output.WriteLine("XC,YC,ZC,Domain," + assay);
                using (BinaryReader simulation = new BinaryReader(File.Open(ResultFile, FileMode.Open)))
                {
                    // The loop is driven by the simulation file's length, one double per line. It
                    // assumes the coordinate file holds at least as many records.
                    while (simulation.BaseStream.Position != simulation.BaseStream.Length)
                    {
                        // The coordinate string is copied as stored; the simulated value is
                        // formatted with the current culture.
                        output.WriteLine(coordinate.ReadString() + "," +
                            simulation.ReadDouble().ToString());
                    }
                    simulation.Close();
                    coordinate.Close();
                    output.Close();
                }
            }
            else
            {
                throw new ArgumentException("Simulation " + ResultFile + " does not exist!");
            }
        }

        /// <summary>
        /// Method that Outputs all the simulation result with their coordinates in a CSV file that can be easily imported into a visualisation program o database. 
        /// The Etype is also included in the output file
        /// </summary>
        /// <param name="modelParams">The  model parameters. Please see <see cref="ModelParams"/></param>
        /// <param name="outputfile">Out file path and name</param>
        /// <exception cref="ArgumentException"></exception>
        public static void OutputAllSimWithCoordinates(ModelParams modelParams, string outputfile)
        {

            // Paths come from the stored model, while the realization count comes from the
            // modelParams argument.
            var ResultFileName = string.IsNullOrEmpty(model.BasePath) ? SisStorageFoder.BasePath : model.BasePath;
            var ResultFolder = ResultFileName + SisStorageFoder.SimFolderPath;
            NumPoint = GetNumPoint();
            Numsim = modelParams.Numsim;
            // All realization files are opened at once so that each output line can take one value
            // from each file in turn.
            BinaryReader[] simulation = new BinaryReader[Numsim];
            for (int i = 0; i < Numsim; i++)
            {
                // ReSharper disable RedundantAssignment
                string file = "s" + Convert.ToString(i);
                // ReSharper restore RedundantAssignment
                string ResultFile = Path.Combine(ResultFolder, file);
                if (File.Exists(ResultFile))
                {
                    // The read-only access with shared read/write lets these files be read while
                    // another handle has them open for writing.
                    simulation[i] = new BinaryReader(File.Open(ResultFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
                }
                else
                {
                    throw new ArgumentException("Simulation " + ResultFile + " does not exist!");
                }
            }

            var coordinatesFileName = string.IsNullOrEmpty(model.BasePath) ? SisStorageFoder.BasePath : model.BasePath;
            var coordinatesFolder = coordinatesFileName + SisStorageFoder.CoordinatesFolderPath;
            var coordereFile = Path.Combine(coordinatesFolder, "PointCoordinates");
            BinaryReader coordinate = new BinaryReader(File.Open(coordereFile, FileMode.Open));
            StreamWriter output = new StreamWriter(outputfile);
            // Header: four coordinate columns, then Sim1 to SimN, then Etype.
            output.Write("XC,YC,ZC,Domain");
            for (int i = 0; i < Numsim; i++)
            {
                string heading = ",Sim" + Convert.ToString(i + 1);
                output.Write(heading);
            }
            output.WriteLine(",Etype");
            // Each file advances one double per point, so column j of line i is realization j at
            // point i.
            for (int i = 0; i < NumPoint; i++)
            {
                output.Write(coordinate.ReadString());
                double sum = 0;
                for (int j = 0; j < Numsim; j++)
                {
                    double density = simulation[j].ReadDouble();
                    sum += density;
                    output.Write("," + density.ToString());
                }
                // Etype is the mean over realizations; for values 1.2, 1.8 and 3.0 it is 6.0 / 3 =
                // 2.0. Max(1, Numsim) keeps the divisor at least 1, so zero realizations give 0.
                output.WriteLine("," + (sum / System.Math.Max(1, Numsim)).ToString());
            }
            for (int i = 0; i < Numsim; i++)
            {
                simulation[i].Close();
            }

            coordinate.Close();
            output.Close();
        }
        /// <summary>
        /// Method that Get all simulations and their coordinates
        /// </summary>
        /// <returns>List of PostSimResults</returns>
        /// <exception cref="ArgumentException"></exception>
        public static IEnumerable<PostSimResult> AllSimWithCoordinates()
        {
            // NumPoint and Numsim are not reloaded here; they keep whatever an earlier call set,
            // such as SisValidationHelper or GetOneSimWithCoor.
            var resultFileName = string.IsNullOrEmpty(model.BasePath) ? SisStorageFoder.BasePath : model.BasePath;
            var resultFolder = resultFileName + SisStorageFoder.SimFolderPath;

            // Create output (density) variables
            double[,] allsim = new double[NumPoint, Numsim];
           
            // All realizations are loaded into a NumPoint by Numsim matrix first, so each point's
            // values can then be gathered into one array.
            for (int i = 0; i < Numsim; i++)
            {

                    string file = "s" + Convert.ToString(i);
                    string resultFile = Path.Combine(resultFolder, file);
                    if (File.Exists(resultFile))
                    {
                        using (BinaryReader simulation = new BinaryReader(File.Open(resultFile, FileMode.Open)))
                        {
                            // Each file must hold at least NumPoint doubles, or ReadDouble throws
                            // at end of stream.
                            for (int dex = 0; dex < NumPoint; dex++)
                            {
                                double density = simulation.ReadDouble();
                                allsim[dex, i] = density;
                            }
                            simulation.Close();
                        }
                    }
                    else
                    {
                        throw new ArgumentException("Simulation " + resultFile + " does not exist!");
                    }
            }

            List<PostSimResult> allSimList = new List<PostSimResult>();

            // Coordinate records are read in the same point order as the rows of allsim.
            BinaryReader coordinate = new BinaryReader(File.Open(Path.Combine((string.IsNullOrEmpty(model.BasePath) ? SisStorageFoder.BasePath : model.BasePath) + 
                                                                              SisStorageFoder.CoordinatesFolderPath, "PointCoordinates"), FileMode.Open));            
            for (int i = 0; i < NumPoint; i++)
            {
                string[] line = coordinate.ReadString().Split(new[] { ',' });
                double XC, YC, ZC;
                double.TryParse(line[0], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out XC);
                double.TryParse(line[1], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out YC);
                double.TryParse(line[2], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out ZC);
                // A new array for each point gives every result its own values.
                var lineValue = new double[Numsim];
                for (int j = 0; j < Numsim;j++)
                {
                    lineValue[j] = allsim[i,j];
                }
                allSimList.Add(new PostSimResult(XC, YC, ZC, line[3], lineValue));
                
            }
            coordinate.Close();
            allsim = null;
            return allSimList;
        }
        /// <summary>
        /// Output point numbers in ASCII format
        /// </summary>
        /// <param name="istrue"></param>
        private static void AscciStoreNumpoint(bool istrue)
        {
            // Writes the point count as one text line that GetNumPoint later reads back.
            var computeFileName = string.IsNullOrEmpty(model.BasePath) ? SisStorageFoder.BasePath : model.BasePath;
            string coordinatesFolder = computeFileName + SisStorageFoder.CoordinatesFolderPath;
            string file = "Numpoint";
            string coordereFile = Path.Combine(coordinatesFolder, file);
            // Nothing is written when istrue is false, and any Numpoint file from an earlier run
            // is left as it was.
            if (istrue)
            {
                StreamWriter numPoint = new StreamWriter(coordereFile);
                numPoint.WriteLine(NumPoint);
                numPoint.Close();
            }

        }

        /// <summary>
        /// Method that Get one simulation from the simulation folder from their folder
        /// </summary>
        /// <param name="isim"></param>
        /// <returns>All points of a single realization</returns>
        // ReSharper disable once InconsistentNaming
        public static double[] BinaryGetOneSimNoCoordinates(int isim)
        {
            // Returns realization isim as NumPoint doubles in combined point order, and throws if
            // s{isim} is missing.
            var resultFileName = string.IsNullOrEmpty(model.BasePath) ? SisStorageFoder.BasePath : model.BasePath;
            var resultFolder = resultFileName + SisStorageFoder.SimFolderPath;
            string file = "s" + Convert.ToString(isim);
            string resultFile = Path.Combine(resultFolder, file);
            // NumPoint is refreshed from the Numpoint file on every call.
            NumPoint = GetNumPoint();
            double[] density = new double[NumPoint];
            if (File.Exists(resultFile))
            {
                using (BinaryReader simulation = new BinaryReader(File.Open(resultFile, FileMode.Open)))
                {
                    for (int i = 0; i < NumPoint; i++)
                    {
                        density[i] = simulation.ReadDouble();
                    }
                    simulation.Close();
                }
            }
            else
            {
                throw new ArgumentException("Simulation " + resultFile + " does not exist!");
            }
            return density;
        }

        /// <summary>
        /// Method that concatenates all the IJK points in the coordinates into a file without seperating domain.
        /// </summary>
        /// <returns></returns>
        /// <exception cref="ArgumentException"></exception>
        private static bool BinaryPutAllDomIJKogether()
        {
            // Writes one string record "index,domain" for each double in every domain's IJKDom
            // file, in DomainName order, and counts the records into NumPoint.
            bool success = true;
            var outputCoordinatesFileName = string.IsNullOrEmpty(model.BasePath) ? SisStorageFoder.BasePath : model.BasePath;
            var outputCoordinatesFolder = outputCoordinatesFileName + SisStorageFoder.CoordinatesFolderPath;
            var inputCoordinatesFileName = string.IsNullOrEmpty(model.BasePath) ? SisStorageFoder.BasePath : model.BasePath;
            var inputCoordinatesFolder = inputCoordinatesFileName + SisStorageFoder.TempCoordinatesFolderPath;
            // The count restarts at zero because this step defines the point total the later steps
            // depend on.
            NumPoint = 0;
            string outputfile = "IJKAllDomain";
            string outputFilePath = Path.Combine(outputCoordinatesFolder, outputfile);
            // ReSharper disable once AssignNullToNotNullAttribute
            if (!Directory.Exists(outputCoordinatesFolder))
            {
                Directory.CreateDirectory(outputCoordinatesFolder);
            }
            // ReSharper disable once AssignNullToNotNullAttribute
            BinaryWriter ijkCoordinate = new BinaryWriter(File.Open(outputFilePath, FileMode.Create));
            var domains = model.DomainName;
            for (int idom = 0; idom < domains.Count(); idom++)
            {
                // Domain names are trimmed both in the file name and in the record, so padded
                // names map to the same files.
                string dom = domains[idom].Trim();
                string pointfile = "IJKDom" + dom;
                // ReSharper disable once AssignNullToNotNullAttribute
                string inputFilePath = Path.Combine(inputCoordinatesFolder, pointfile);
                if (!File.Exists(inputFilePath))
                {
                    success = false;
                    throw new ArgumentException("IJK file " + inputFilePath + " does not exist!");
                }
                using (BinaryReader idijk = new BinaryReader(File.Open(inputFilePath, FileMode.Open)))
                {
                    while (idijk.BaseStream.Position != idijk.BaseStream.Length)
                    {
                        // The double index is turned into text with the current culture, and step
                        // 3 parses it back with int.TryParse.
                        ijkCoordinate.Write(idijk.ReadDouble() + "," + dom);
                        NumPoint++;
                    }
                    idijk.Close();
                }
            }
            ijkCoordinate.Close();
            return success;
        }

        /// <summary>
        /// Method that Calculate point's coordinate from the point's IJK and store them in one file.
        /// </summary>
        /// <returns></returns>
        /// <exception cref="ArgumentException"></exception>
        private static bool BinaryStorePointCoordinatesFromPointIJK()
        {
            // Reads the NumPoint index records written by the previous step, converts each to J,
            // I, K through the model and then to x, y, z, and writes one "x,y,z,domain" string per
            // point to PointCoordinates.
            bool success = true;
            var computeFileName = string.IsNullOrEmpty(model.BasePath) ? SisStorageFoder.BasePath : model.BasePath;
            var outputfolder = computeFileName + SisStorageFoder.CoordinatesFolderPath;
            string inputfile = "IJKAllDomain";
            string inpfile = Path.Combine(outputfolder, inputfile);
            string[] fields;
            // The combined IJK file must exist; if it does not, this throws.
            if (!File.Exists(inpfile))
            {
                success = false;
                throw new ArgumentException("File  " + inpfile + " does not exist!");
            }
            //Output Combined DDLINE file
            string outputfile = Path.Combine((string.IsNullOrEmpty(model.BasePath) ? SisStorageFoder.BasePath : model.BasePath) + SisStorageFoder.CoordinatesFolderPath , "PointCoordinates");
            BinaryWriter ddline = new BinaryWriter(File.Open(outputfile, FileMode.Create));
            // Sized by NumPoint, so the previous step must have counted the points first.
            KJI = new int[NumPoint];
            Domain = new string[NumPoint];
            int indexPoint;
            int indexJ;
            int indexI;
            int indexK;
            double xValue;
            double yValue;
            double zValue;
            using (BinaryReader pointCoor = new BinaryReader(File.Open(inpfile, FileMode.Open)))
            {
                for (int dex = 0; dex < NumPoint; dex++)
                {
                    fields = pointCoor.ReadString().Split(new[] { ',' });
                    // If parsing fails, indexPoint stays 0, and the point at index 0 is used.
                    int.TryParse(fields[0], out indexPoint);
                    // The index is first split into grid indices and then mapped to coordinates;
                    // both conversions belong to the model.
                    model.IxyzPoint(indexPoint, out indexJ, out indexI, out indexK);
                    model.XcYcZcPoint(indexJ, indexI, indexK, out xValue, out yValue, out zValue);
                    KJI[dex] = indexPoint;
                    Domain[dex] = fields[1].Trim();

                    // Coordinates are written as strings using the invariant culture's number
                    // format, and the readers parse them with the same culture.
                    ddline.Write(xValue.ToString(CultureInfo.InvariantCulture) + "," + yValue.ToString(CultureInfo.InvariantCulture) + "," + zValue.ToString(CultureInfo.InvariantCulture) + "," + fields[1].Trim());
                }
            }
            ddline.Close();
            return success;
        }

        /// <summary>
        /// Method that concatenates all the coordinate into a single coordinate File without seperating by domain.
        /// </summary>
        /// <returns></returns>
        /// <exception cref="ArgumentException"></exception>
        private static bool BinaryStorePointCoordinates()
        {
            bool success = true;
            string inputfolder = SisStorageFoder.TempCoordinatesFolderPath;
            string outputfile = Path.Combine(SisStorageFoder.CoordinatesFolderPath, "PointCoordinates");
            BinaryWriter ddline = new BinaryWriter(File.Open(outputfile, FileMode.Create));
            var domains = model.DomainName;
            // ReSharper disable once ForCanBeConvertedToForeach
            for (int idom = 0; idom < domains.Count(); idom++)
            {
                string dom = domains[idom].Trim();
                string file = "XYZDom" + dom;
                string inpfile = Path.Combine(inputfolder, file);
                if (!File.Exists(inpfile))
                {
                    success = false;
                    throw new ArgumentException("Coordinate file " + inpfile + " does not exist!");
                }
                using (BinaryReader indom = new BinaryReader(File.Open(inpfile, FileMode.Open)))
                {
                    while (indom.BaseStream.Position != indom.BaseStream.Length)
                    {
                        ddline.Write(indom.ReadString() + ',' + dom);
                    }
                    indom.Close();
                }
            }
            ddline.Close();
            return success;
        }

        /// <summary>
        /// Method that puts all the data point numbers in one file
        /// Method will be run by the NumberofRealization
        /// </summary>
        /// <returns></returns>
        private static bool BinaryPutAllDomPointTogether()
        {
            // Builds one file s{jsim} per realization by appending, in DomainName order, every
            // double from that realization's Dom{domain}sim{jsim} temporary file.
            bool success = true;
            var computeFileName = string.IsNullOrEmpty(model.BasePath) ? SisStorageFoder.BasePath : model.BasePath;
            var outputfile = computeFileName + SisStorageFoder.SimFolderPath;
            var infile = computeFileName + SisStorageFoder.TempSimFolderPath;
            // ReSharper disable once ForCanBeConvertedToForeach
            for (int jsim = 0; jsim < Numsim; jsim++)
            {

                var ordir = "s" + Convert.ToString(jsim);
                var orderFileName = Path.Combine(outputfile, ordir);
                if (!Directory.Exists(outputfile))
                {
                    Directory.CreateDirectory(outputfile);
                }
                // FileMode.Create replaces any earlier s{jsim}, so rerunning does not append
                // duplicates.
                BinaryWriter ddline = new BinaryWriter(File.Open(orderFileName, FileMode.Create));
                var domains = model.DomainName;
                // The domain order here matches the one in BinaryPutAllDomIJKogether, which keeps
                // each value aligned with its coordinate record.
                for (int idom = 0; idom < domains.Count(); idom++)
                {
                    var domTrim = domains[idom].Trim();
                    var file = "Dom" + domTrim + "sim" + Convert.ToString(jsim);
                    var inFileName = Path.Combine(infile, file);
                    if (!File.Exists(inFileName))
                    {
                        // Throws with the current s{jsim} still open and partly written.
                        throw new ArgumentException("Simulation file " + inFileName + " does not exist!");
                    }
                    using (BinaryReader simdom = new BinaryReader(File.Open(inFileName, FileMode.Open)))
                    {
                        while (simdom.BaseStream.Position != simdom.BaseStream.Length)
                        {
                            ddline.Write(simdom.ReadDouble());
                        }
                        simdom.Close();
                    }
                }
                ddline.Close();
            }
            return success;
        }

        /// <summary>
        /// Recursively deletes the temporary simulation folder. If the first attempt throws
        /// IOException, one more attempt is made, and a second failure propagates to the caller.
        /// </summary>
        private static void CleanTempSimFolder()
        {
            var tempSimFileName = string.IsNullOrEmpty(model.BasePath) ? SisStorageFoder.BasePath : model.BasePath;
            var tempSimFolder = tempSimFileName + SisStorageFoder.TempSimFolderPath;
            if (Directory.Exists(tempSimFolder))
            {
                try
                {
                    Directory.Delete(tempSimFolder, true);
                }
                catch (IOException)
                {
                    Directory.Delete(tempSimFolder, true);
                }
            }
        }
        /// <summary>
        /// Recursively deletes the temporary coordinate folder, with the same single retry on
        /// IOException.
        /// </summary>
        private static void CleanTempXYZ()
        {
            var tempXyzFileName = string.IsNullOrEmpty(model.BasePath) ? SisStorageFoder.BasePath : model.BasePath;
            string tempcompute = tempXyzFileName + SisStorageFoder.TempCoordinatesFolderPath;
            if (Directory.Exists(tempcompute))
            {
                try
                {
                    Directory.Delete(tempcompute, true);
                }
                catch (IOException)
                {
                    Directory.Delete(tempcompute, true);
                }
            }
        }

        /// <summary>
        /// Get the number of points in the domain
        /// </summary>
        /// <returns></returns>
        private static int GetNumPoint()
        {
            // Returns the count stored by AscciStoreNumpoint, or 0 when the file is missing or its
            // first line does not parse as an integer.
            var computeFileName = string.IsNullOrEmpty(model.BasePath) ? SisStorageFoder.BasePath : model.BasePath;
            string computeFolder = computeFileName + SisStorageFoder.CoordinatesFolderPath;
            string file = "Numpoint";
            string coordereFile = Path.Combine(computeFolder, file);
            int Numpoint = 0;
            if (File.Exists(coordereFile))
            {
                using (StreamReader num = new StreamReader(coordereFile))
                {
                    int.TryParse(num.ReadLine(), out Numpoint);
                }
            }
            return Numpoint;
        }
    }
}
