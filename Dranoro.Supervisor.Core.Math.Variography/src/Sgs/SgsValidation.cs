/*
 * Merges the per-domain temporary files of an SGS run into one coordinate file and one value file
 * per realisation, then reads them back as CSV text or PostSimResult lists. SisValidationHelper
 * must run first in the process: it sets the static model and counters that every other method
 * reads, and it writes IJKAllDomain, Numpoint, PointCoordinates and the s<isim> files in that
 * order before deleting the temporary folders. Every domain loop walks model.DomainName in the
 * same order, so record i of PointCoordinates and double i of each realisation file describe the
 * same point. All folders are built as model.BasePath, or SgsStorageFoder.BasePath when that is
 * empty, joined by plain string concatenation to a folder path.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Dranoro.Supervisor.Core.Math.Variography.Sgs
{
    public class SgsValidation
    {
        /// <summary>
        /// Set only by SisValidationHelper; every other method reads model.BasePath from it to
        /// build paths, so it must be set before any of them is called.
        /// </summary>
        static SgsModelHelper model;

        /// <summary>
        /// Number of realisations; each one is stored in a file named "s" plus its 0-based index.
        /// </summary>
        static int Numsim;
        /// <summary>
        /// Point count across all domains: counted by BinaryPutAllDomIJKogether, persisted in the
        /// Numpoint file, and re-read by GetNumPoint in the reading methods.
        /// </summary>
        static int NumPoint;
        /// <summary>
        /// Filled by BinaryStorePointCoordinatesFromPointIJK with the point index and the trimmed
        /// domain name for each merged record, in file order.
        /// </summary>
        static int[] KJI;
        static string[] Domain;
        /// <summary>
        /// After out an SIS simulation, we will output simulated value in binary file.
        /// That makes calculating statistics/plotting fater
        /// Material type will also be output.
        /// However, we will need to output IJK index and XYZ coordinate only once, as it is the same 
        /// for all domains, as well as for all realisations
        /// User will need to cross check with IJK if they need any real coordinate
        /// </summary>
        /// <param name="modelParams"></param>
        public static bool SisValidationHelper(ModelParams modelParams)
        {
            // Replaces the shared model, so any later output call uses the paths of these
            // parameters.
            model = new SgsModelHelper(modelParams);
            bool allisok = true;
            //Now read all IJK data file:
            Numsim = model.Numsim;

            // Must run before the next two calls: it counts NumPoint, which AscciStoreNumpoint
            // writes out and BinaryStorePointCoordinatesFromPointIJK uses as its record count.
            bool isput = BinaryPutAllDomIJKogether();
            AscciStoreNumpoint(isput);
            bool isstore = BinaryStorePointCoordinatesFromPointIJK();
            // A missing temporary file makes these helpers throw ArgumentException, which leaves
            // this method before any cleanup runs; the flags only control cleanup and the result
            // when the calls return normally.
            bool isfinished = BinaryPutAllDomPointTogether();
            if (isfinished==true)
            {
                // Per-domain realisation files are deleted only after they have been merged into
                // the s<isim> files.
                CleanTempSimFolder();
            }
            // The temporary IJK folder is removed once the merged IJKAllDomain file exists.
            if (isput == true) { CleanTempXYZ(); }
            if (isput==false || isstore==false || isfinished==false)
            {
                allisok = false;
            }

            return allisok;
        }
        /// <summary>
        /// Output one sim, only print out value, in format x,y,z,d,simreal
        /// </summary>
        /// <param name="isim"></param>
        /// <param name="outputfile"></param>
        public static void OutputOneSimWithCoor(int isim, string outputfile)
        {
            // isim is 0-based: isim 0 reads file "s0" and is labelled "Sim1" in the header.
            string _pathSimFile = string.IsNullOrEmpty(model.BasePath) ? SgsStorageFoder.BasePath + SgsStorageFoder.SimFolderPath :
                model.BasePath + SgsStorageFoder.SimFolderPath;
            string simfile = "s" + Convert.ToString(isim);
            string simfile2 = Path.Combine(_pathSimFile, simfile);
            string simName = "Sim" + Convert.ToString(isim + 1);

            string XYZfile = Path.Combine(string.IsNullOrEmpty(model.BasePath) ? SgsStorageFoder.BasePath + SgsStorageFoder.CoordinatesFolderPath :
                model.BasePath + SgsStorageFoder.CoordinatesFolderPath, "PointCoordinates");
            // The coordinate file is checked first, so this throws even when the realisation file
            // exists.
            if (!File.Exists(XYZfile)) { throw new ArgumentException("Coordinates file does not exist!"); }
            
            //If it exists, start output
            if (File.Exists(simfile2))
            {
                using (BinaryReader binXYZreader = new BinaryReader(File.Open(XYZfile, FileMode.Open)))
                    {
                        using (StreamWriter writerOut = new StreamWriter(outputfile))
                        {
                            
                            writerOut.WriteLine("XC,YC,ZC,Domain," + simName);
                            using (BinaryReader binsimreader = new BinaryReader(File.Open(simfile2, FileMode.Open)))
                            {
                                // Reads until the end of the value file, pairing each double with
                                // the next length-prefixed coordinate string; for example, record
                                // "10.5,20,3,ORE" with value 0.7 gives the line
                                // "10.5,20,3,ORE,0.7".
                                while (binsimreader.BaseStream.Position != binsimreader.BaseStream.Length)
                                {
                                    writerOut.WriteLine(binXYZreader.ReadString() + "," +
                                             binsimreader.ReadDouble().ToString());
                                }
                                binsimreader.Close();
                                binXYZreader.Close();
                                writerOut.Close();
                            }
                        }
                        
                    }
            }
            else
            {
                throw new ArgumentException("Simulation " + simfile2 + " does not exist!");
            }
        }
        /// <summary>
        /// Output all simulations with coordinates
        /// </summary>
        /// <param name="modelParams"></param>
        /// <param name="outputfile"></param>
        public static void OutputAllSimWithCoordinates(ModelParams modelParams, string outputfile)
        {
            // Only Numsim comes from modelParams; the folders still come from the shared model set
            // by SisValidationHelper.
            string pathSimFile = string.IsNullOrEmpty(model.BasePath) ? 
                SgsStorageFoder.BasePath + SgsStorageFoder.SimFolderPath :  
                model.BasePath + SgsStorageFoder.SimFolderPath;
            // If the Numpoint file is missing or unreadable, GetNumPoint returns 0 and only the
            // header line is written.
            NumPoint = GetNumPoint();
            Numsim = modelParams.Numsim;
            string XYZfile = Path.Combine(string.IsNullOrEmpty(model.BasePath) ? SgsStorageFoder.BasePath + SgsStorageFoder.CoordinatesFolderPath :
                model.BasePath + SgsStorageFoder.CoordinatesFolderPath, "PointCoordinates");

                if (!File.Exists(XYZfile)) { throw new ArgumentException("Simulation " + XYZfile + " does not exist!"); }

                // Every realisation file is opened at once, so each output row can take one value
                // from each file in turn.
                BinaryReader[] simReader = new BinaryReader[Numsim];

                for (int isim = 0; isim < Numsim; isim++)
                {
                    string simfile = "s" + Convert.ToString(isim);
                    string fullsimfile = Path.Combine(pathSimFile, simfile);
                    if (File.Exists(fullsimfile))
                    {

                        // Opened read-only with FileShare.ReadWrite, so other readers or writers
                        // of the same file are not locked out.
                        simReader[isim] = new BinaryReader(File.Open(fullsimfile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));

                    }
                    else
                    {
                        throw new ArgumentException("Simulation " + fullsimfile + " does not exist!");
                    }
                }
                
                StreamWriter writerOut=new StreamWriter(outputfile);
                BinaryReader XYZreader = new BinaryReader(File.Open(XYZfile, FileMode.Open));
                //Print header
                writerOut.Write("XC,YC,ZC,Domain");
                for (int isim = 0; isim < Numsim; isim++)
                {
                    string atadd = ",Sim" + Convert.ToString(isim + 1);
                    writerOut.Write(atadd);
                }
                // The last column, Etype, is the mean of the realisation values at that point.
                writerOut.WriteLine(",Etype");
                for (int i = 0; i < NumPoint; i++)
                {
                    double etype = 0.0;
                    writerOut.Write(XYZreader.ReadString());
                    for (int isim = 0; isim < Numsim; isim++)
                    {
                        // Reads the values in file order, so the point's order in the coordinate
                        // file and in every s<isim> file must match.
                        double v = simReader[isim].ReadDouble();
                        etype = etype + v;
                        writerOut.Write("," + v.ToString());
                    }
                    // Max(1, Numsim) prevents a division by zero when there are no realisations;
                    // for example, values 0.2, 0.4 and 0.9 give 1.5 / 3 = 0.5.
                    writerOut.WriteLine("," + (etype / System.Math.Max(1.0, (double)Numsim)).ToString());
                }
                for (int isim = 0; isim < Numsim; isim++)
                {
                    simReader[isim].Close();
                }
                XYZreader.Close(); 
                writerOut.Close(); 
            }

        /// <summary>
        /// This is to visualise all domains at once, with all simulations. This also includes reading all
        /// coordinates and IJK index
        /// </summary>
        /// <returns></returns>

        public static IEnumerable<PostSimResult> AllSimWithCoordinates()
        {
            // Uses NumPoint and Numsim exactly as earlier calls left them and does not re-read
            // Numpoint, so the array size and loop counts depend on which method ran last.
            string pathSimFile = string.IsNullOrEmpty(model.BasePath) ?
                SgsStorageFoder.BasePath + SgsStorageFoder.SimFolderPath : model.BasePath + SgsStorageFoder.SimFolderPath;
            // All realisations are held in memory as a NumPoint by Numsim matrix, so the
            // coordinate file is read only once afterwards.
            double[,] valueStore = new double[NumPoint, Numsim];
            Double datavalue;
            string XYZfile = Path.Combine(string.IsNullOrEmpty(model.BasePath) ?
                SgsStorageFoder.BasePath + SgsStorageFoder.CoordinatesFolderPath : model.BasePath + SgsStorageFoder.CoordinatesFolderPath, "PointCoordinates");
            if (!File.Exists(XYZfile)) { throw new ArgumentException("Simulation " + XYZfile + " does not exist!"); }
            for (int isim = 0; isim < Numsim; isim++)
            {
                string simfile = "s" + Convert.ToString(isim);
                string fullsimfile = Path.Combine(pathSimFile, simfile);
                if (File.Exists(fullsimfile))
                {
                    using (BinaryReader binsimreader = new BinaryReader(File.Open(fullsimfile, FileMode.Open)))
                    {
                        // Reads exactly NumPoint doubles from each file; a shorter file throws
                        // EndOfStreamException, and extra values are ignored.
                        for (int i = 0; i < NumPoint; i++)
                        {

                            datavalue = binsimreader.ReadDouble();
                            valueStore[i, isim] = datavalue;
                        }
                        binsimreader.Close();
                    }
                }
                else
                {
                    throw new ArgumentException("Simulation " + fullsimfile + " does not exist!");
                }
            }

            var ve = new List<PostSimResult>();
            using (BinaryReader XYZreader = new BinaryReader(File.Open(XYZfile, FileMode.Open)))
            {
                for (int i = 0; i < NumPoint; i++)
                {
                    // Each record is "x,y,z,domain"; fields 0 to 2 are parsed with the invariant
                    // culture, and a field that fails to parse leaves that coordinate at 0.
                    string[] getstrings = XYZreader.ReadString().Split(',');
                    double xc, yc, zc;
                    double.TryParse(getstrings[0], NumberStyles.Float, CultureInfo.InvariantCulture, out xc);
                    double.TryParse(getstrings[1], NumberStyles.Float, CultureInfo.InvariantCulture, out yc);
                    double.TryParse(getstrings[2], NumberStyles.Float, CultureInfo.InvariantCulture, out zc);
                    double[] simvalues = new double[Numsim];
                    for (int isim = 0; isim < Numsim; isim++)
                    {
                        simvalues[isim] = valueStore[i, isim];
                    }
                    // Field 3 is the domain name, passed to PostSimResult with the point's value
                    // from each realisation.
                    ve.Add(new PostSimResult(xc, yc, zc, getstrings[3], simvalues));
                }
                XYZreader.Close();
            }
            valueStore = null;
            return ve;
        }

        /// <summary>
        /// Reads the realisation values first, which throws if the s&lt;isim&gt; file is missing,
        /// then pairs value i with coordinate record i.
        /// </summary>
        public static IEnumerable<PostSimResult> GetOneSimWithCoor(int isim)
        {
            var ve = new List<PostSimResult>();
            double[] simvalues = BinaryGetOneSimNoCoordinates(isim);
            // Re-reads the point count from the Numpoint file; BinaryGetOneSimNoCoordinates has
            // already set it the same way.
            NumPoint = GetNumPoint();
            string XYZfile = Path.Combine(string.IsNullOrEmpty(model.BasePath) ?
                SgsStorageFoder.BasePath + SgsStorageFoder.CoordinatesFolderPath : model.BasePath + SgsStorageFoder.CoordinatesFolderPath, "PointCoordinates");

                if (!File.Exists(XYZfile)) { throw new ArgumentException("Simulation " + XYZfile + " does not exist!"); }

                using (BinaryReader XYZreader = new BinaryReader(File.Open(XYZfile, FileMode.Open)))
                {
                    
                    for (int i = 0; i < NumPoint; i++)
                    {
                        string[] getstrings = XYZreader.ReadString().Split(',');
                        double xc, yc, zc;
                        double.TryParse(getstrings[0], NumberStyles.Float, CultureInfo.InvariantCulture, out xc);
                        double.TryParse(getstrings[1], NumberStyles.Float, CultureInfo.InvariantCulture, out yc);
                        double.TryParse(getstrings[2], NumberStyles.Float, CultureInfo.InvariantCulture, out zc);

                        // Unlike AllSimWithCoordinates, each result gets one value, not an array
                        // of values.
                        ve.Add(new PostSimResult(xc, yc, zc, getstrings[3], simvalues[i]));
                    }

                    XYZreader.Close();
                }

                return ve;
        }



        /// <summary>
        /// Writes NumPoint as a single text line in the Numpoint file, which GetNumPoint reads
        /// back; nothing is written when istrue is false, so an older file, if any, is kept.
        /// </summary>
        private static void AscciStoreNumpoint(bool istrue)
        {
            string _path = (string.IsNullOrEmpty(model.BasePath))?
                SgsStorageFoder.BasePath + SgsStorageFoder.CoordinatesFolderPath :
                model.BasePath + SgsStorageFoder.CoordinatesFolderPath;
            string getfilename = "Numpoint";
            string gopath = Path.Combine(_path, getfilename);
            if (istrue) { //If all DOM are okay, we store NumPoint somewhere
                StreamWriter writerout = new StreamWriter(gopath);
                writerout.WriteLine(NumPoint);
                writerout.Close();
            }
        }

        /// <summary>
        /// Returns NumPoint doubles read from file "s" plus isim; the length comes from the
        /// Numpoint file, not from the size of the realisation file.
        /// </summary>
        public static double[] BinaryGetOneSimNoCoordinates(int isim) //Input is 0-index
        {
            string _pathSimFile = string.IsNullOrEmpty(model.BasePath) ? 
                SgsStorageFoder.BasePath + SgsStorageFoder.SimFolderPath :
                model.BasePath + SgsStorageFoder.SimFolderPath;
            string simfile = "s" + Convert.ToString(isim);
            string simfile2 = Path.Combine(_pathSimFile, simfile);
            NumPoint = GetNumPoint();
            double[] simvalue = new double[NumPoint];
            if (File.Exists(simfile2))
            {
                using (BinaryReader binsimreader = new BinaryReader(File.Open(simfile2, FileMode.Open)))
                {
                    for (int i = 0; i < NumPoint; i++)
                    {
                        simvalue[i] = binsimreader.ReadDouble();
                    }
                    binsimreader.Close();
                }
            }
            else
            {
                throw new ArgumentException("Simulation " + simfile2 + " does not exist!");
            }
            return simvalue;
        }

        /// <summary>
        /// Concatenates each domain's temporary "IJKDom&lt;name&gt;" file of doubles into
        /// IJKAllDomain, writing each value as a length-prefixed string
        /// "&lt;value&gt;,&lt;domain&gt;" and counting the records into NumPoint.
        /// </summary>
        private static bool BinaryPutAllDomIJKogether()
        {
            bool allisok = true;
            string _pathrock = string.IsNullOrEmpty(model.BasePath) ? 
                SgsStorageFoder.BasePath + SgsStorageFoder.CoordinatesFolderPath :  
                model.BasePath + SgsStorageFoder.CoordinatesFolderPath;
            string _pathDom = string.IsNullOrEmpty(model.BasePath) ? 
                SgsStorageFoder.BasePath + SgsStorageFoder.TempCoordinatesFolderPath :  
                model.BasePath + SgsStorageFoder.TempCoordinatesFolderPath;
            // Reset here because the count is rebuilt from the records written below.
            NumPoint = 0;
            string Getfilename = "IJKAllDomain";
            string _opath = Path.Combine(_pathrock, Getfilename);
            // Creates the coordinates folder, which later holds IJKAllDomain, Numpoint and
            // PointCoordinates.
            if (!System.IO.Directory.Exists(_pathrock))
            {
                System.IO.Directory.CreateDirectory(_pathrock);
            }
            //No matter what we do, we have all go to final simfile at the end of days
            BinaryWriter finalWriter = new BinaryWriter(File.Open(_opath, FileMode.Create));
            // The order of model.DomainName fixes the record order; BinaryPutAllDomPointTogether
            // loops in the same order, so positions line up across files.
            for (int idom = 0; idom < model.DomainName.Count(); idom++)
            {
                // Names are trimmed, so the temporary file name and the domain tag omit
                // surrounding spaces.
                string getdomain = model.DomainName[idom].Trim();
                string getstring = "IJKDom" + getdomain;
                string getpath = Path.Combine(_pathDom, getstring);
                if (!File.Exists(getpath))
                {
                    allisok = false;
                    throw new ArgumentException("IJK file " + getpath + " does not exist!");
                }
                using (BinaryReader instream = new BinaryReader(File.Open(getpath, FileMode.Open)))
                {
                    // Reads doubles until the end of the stream; each double is one point index.
                    while (instream.BaseStream.Position != instream.BaseStream.Length)
                    {
                        finalWriter.Write(instream.ReadDouble().ToString() + "," + getdomain);//Output IJK and domain
                        NumPoint++;
                    }
                    instream.Close();
                }
            }
            finalWriter.Close();
            return allisok;
        }

        /// <summary>
        /// This is to convert a coordinate file into an binary, and also, remove unused points
        /// </summary>
        /// <returns></returns>
        private static bool BinaryStorePointCoordinatesFromPointIJK()
        {
            // Turns each IJKAllDomain record into real coordinates and writes "xc,yc,zc,domain" to
            // PointCoordinates in the same order, so record i still matches value i in every
            // s<isim> file.
            bool allisok = true;
            string _pathCoordinate = string.IsNullOrEmpty(model.BasePath) ?
                SgsStorageFoder.BasePath + SgsStorageFoder.CoordinatesFolderPath : model.BasePath + SgsStorageFoder.CoordinatesFolderPath;
            string _opath = "IJKAllDomain";
            string _ogeopath = Path.Combine(_pathCoordinate,_opath); //All information IJK + Domain
            // IJKAllDomain must already exist, which BinaryPutAllDomIJKogether guarantees when it
            // runs first.
            if (!File.Exists(_ogeopath))
            {
                allisok = false;
                throw new ArgumentException("File  " + _ogeopath + " does not exist!");
            }
            string[] getstring;
            int ix, iy, iz;
            double xc, yc, zc;

            string finalpath = Path.Combine(string.IsNullOrEmpty(model.BasePath) ? 
                SgsStorageFoder.BasePath + SgsStorageFoder.CoordinatesFolderPath :
                model.BasePath + SgsStorageFoder.CoordinatesFolderPath, "PointCoordinates");
           
            //No matter what we do, we have all go to final simfile at the end of days
            BinaryWriter binfiler = new BinaryWriter(File.Open(finalpath, FileMode.Create));
            // Sized by NumPoint, so BinaryPutAllDomIJKogether must have counted the records first.
            KJI = new int[NumPoint];
            Domain = new string[NumPoint];
            using (BinaryReader readBin=new BinaryReader(File.Open(_ogeopath,FileMode.Open)))
            {
                for (int i = 0; i < NumPoint; i++)
                {
                    getstring = readBin.ReadString().Split(',');//First point is position
                    // Field 0 is the point index written as text; if it does not parse as an int,
                    // TryParse leaves 0.
                    int getpointposition; int.TryParse(getstring[0], out getpointposition);
                    //Ixyz is value 0 in Fortran
                    model.IxyzPoint(getpointposition, out ix, out iy, out iz);
                    model.XcYcZcPoint(ix, iy, iz, out xc, out yc, out zc);
                    KJI[i] = getpointposition;
                    Domain[i] = getstring[1].Trim();
                    // Coordinates are written with the invariant culture, matching the invariant
                    // parsing in the reading methods.
                    binfiler.Write( xc.ToString(CultureInfo.InvariantCulture) + "," + yc.ToString(CultureInfo.InvariantCulture) + "," + zc.ToString(CultureInfo.InvariantCulture)+"," + getstring[1].Trim());//Output XC,YC,ZC and domain name
                }
                readBin.Close();
            }
            binfiler.Close();
            return allisok;
        }


        //Do not assume the order of point is the same!
        private static bool BinaryStorePointCoordinates()
        {
            // Joins each domain's "XYZDom<name>" coordinate strings into PointCoordinates, adding
            // the domain name; its paths come from SisStorageFoder with no base-path prefix.
            bool allisok = true;
            string _pathCoordinate = SisStorageFoder.TempCoordinatesFolderPath;

            string finalpath = Path.Combine(SisStorageFoder.CoordinatesFolderPath, "PointCoordinates");

            //No matter what we do, we have all go to final simfile at the end of days
            BinaryWriter binfiler = new BinaryWriter(File.Open(finalpath, FileMode.Create));
            for (int idom = 0; idom < model.DomainName.Count(); idom++)
            {
                string getdomain = model.DomainName[idom].Trim();
                string getstring = "XYZDom" + getdomain;
                string getpath = Path.Combine(_pathCoordinate, getstring);
                if (!File.Exists(getpath))
                {
                    allisok = false;
                    throw new ArgumentException("Coordinate file " + getpath + " does not exist!");
                }
                using (BinaryReader instream = new BinaryReader(File.Open(getpath, FileMode.Open)))
                {
                    while (instream.BaseStream.Position != instream.BaseStream.Length)
                    {
                        binfiler.Write(instream.ReadString() + "," + getdomain);//Output XC,YC,ZC and domain name
                    }
                    instream.Close();
                }
            }
            binfiler.Close();
            return allisok;
        }


        

        
        /// <summary>
        /// For each realisation isim, writes file "s" plus isim in the sim folder by appending
        /// every double from each domain's temporary "Dom&lt;name&gt;sim&lt;isim&gt;" file in
        /// DomainName order.
        /// </summary>
        private static bool BinaryPutAllDomPointTogether()
        {
            bool allisok = true;
            string _pathDom = string.IsNullOrEmpty(model.BasePath) ?
                SgsStorageFoder.BasePath + SgsStorageFoder.SimFolderPath : model.BasePath + SgsStorageFoder.SimFolderPath;
            string _pathTempDom = string.IsNullOrEmpty(model.BasePath) ?
                SgsStorageFoder.BasePath + SgsStorageFoder.TempSimFolderPath : model.BasePath + SgsStorageFoder.TempSimFolderPath;
            for (int isim = 0; isim < Numsim; isim++)
            {
                string getfilename = "s" + Convert.ToString(isim);
                string gopath = Path.Combine(_pathDom, getfilename);
                if (!System.IO.Directory.Exists(_pathDom))
                {
                    System.IO.Directory.CreateDirectory(_pathDom);
                }
                //No matter what we do, we have all go to final simfile at the end of days
                BinaryWriter finalWriter = new BinaryWriter(File.Open(gopath, FileMode.Create));

                for (int idom = 0; idom < model.DomainName.Count(); idom++)
                {
                    string getdomain = model.DomainName[idom].Trim();
                    string getstring = "Dom" + getdomain + "sim" + Convert.ToString(isim);
                    string getpath = Path.Combine(_pathTempDom, getstring);
                    if (!File.Exists(getpath))
                    {
                        // A missing domain file throws and leaves the current output file open and
                        // only partly written.
                        throw new ArgumentException("Simulation file " + getpath + " does not exist!");
                    }
                    using (BinaryReader stuff = new BinaryReader(File.Open(getpath, FileMode.Open)))
                    {
                        while (stuff.BaseStream.Position != stuff.BaseStream.Length)
                        {
                            finalWriter.Write(stuff.ReadDouble());
                        }
                        stuff.Close();
                    }
                }
                finalWriter.Close();
            }
            return allisok;
        }


        /// <summary>
        /// Deletes the temporary sim folder and everything in it; after an IOException it tries
        /// once more, and a second failure is passed to the caller.
        /// </summary>
        private static void CleanTempSimFolder()
        {
            string _pathDom = string.IsNullOrEmpty(model.BasePath) ? 
                SgsStorageFoder.BasePath + SgsStorageFoder.TempSimFolderPath : 
                model.BasePath + SgsStorageFoder.TempSimFolderPath;
            if (System.IO.Directory.Exists(_pathDom))
            {
                try
                {
                    System.IO.Directory.Delete(_pathDom, true);
                }
                catch (System.IO.IOException)
                {
                    System.IO.Directory.Delete(_pathDom, true);
                }
            }
        }

        /// <summary>
        /// Deletes the temporary coordinates folder in the same way, with one retry after an
        /// IOException.
        /// </summary>
        private static void CleanTempXYZ()
        {
            string _pathDom = string.IsNullOrEmpty(model.BasePath) ? 
                SgsStorageFoder.BasePath + SgsStorageFoder.TempCoordinatesFolderPath :
                model.BasePath + SgsStorageFoder.TempCoordinatesFolderPath;
            if (System.IO.Directory.Exists(_pathDom))
            {
                try
                {
                    System.IO.Directory.Delete(_pathDom, true);
                }
                catch (System.IO.IOException)
                {
                    System.IO.Directory.Delete(_pathDom, true);
                }
            }
        }

        /// <summary>
        /// Returns the count from the first line of the Numpoint file, or 0 when the file is
        /// missing or that line does not parse.
        /// </summary>
        private static int GetNumPoint()
        {
            string _path = string.IsNullOrEmpty(model.BasePath) ? 
                SgsStorageFoder.BasePath + SgsStorageFoder.CoordinatesFolderPath : 
                model.BasePath + SgsStorageFoder.CoordinatesFolderPath;
            string getfilename = "Numpoint";
            string gopath = Path.Combine(_path, getfilename);
            int retnum = 0;
            if (System.IO.File.Exists(gopath))
            {
                using (StreamReader numReader = new StreamReader(gopath))
                {
                    int.TryParse(numReader.ReadLine(), out retnum);
                }
            }
            return retnum;
        }
    }
}
