/*
 * Holds the fixed storage locations and column names for simulation runs: relative folders and zip
 * files for temporary and final results, coordinates and reblocks under an SIS or SGS subfolder,
 * an absolute base directory, and the names of the coordinate, domain, density, element type and
 * simulated-value columns.
 */
namespace Dranoro.Supervisor.Core.Math.Variography.Sgs
{
    public class SisStorageFoder
    {
        
        public static string TempSimFolderPath = @"\SIS\TempSimResult";

        public static string CoordinatesFolderPath = @"\SIS\XYZ";
        public static string TempCoordinatesFolderPath = @"\SIS\TempXYZ";
        public static string SimFolderPath = @"\SIS\SimResult";
        public static string SimZipPath = @"\SIS\SimResult.zip";

        public static string ReblockFolderPath = @"\SIS\Reblock";
        public static string ReblockZipPath = @"\SIS\Reblock.zip";
        public static string PostsimpPath = @"\SIS\Postsim";
        /// <summary>
        /// Modelpath names the same folder as CoordinatesFolderPath.
        /// </summary>
        public static string Modelpath = @"\SIS\XYZ";
        /// <summary>
        /// Both storage classes use this same absolute base directory.
        /// </summary>
        public static string BasePath = @"C:\SupervisorCode\SPVCore\SGS\";   
    }

    public class SgsStorageFoder
    {

        public static string TempSimFolderPath = @"\SGS\TempSimResult";

        public static string CoordinatesFolderPath = @"\SGS\XYZ";
        public static string TempCoordinatesFolderPath = @"\SGS\TempXYZ";
        public static string SimFolderPath = @"\SGS\SimResult";
        public static string SimZipPath = @"\SGS\SimResult.zip";

        public static string ReblockFolderPath = @"\SGS\Reblock";
        public static string ReblockZipPath = @"\SGS\Reblock.zip";

        public static string BasePath = @"C:\SupervisorCode\SPVCore\SGS\";  
    }

    public class ColumnNames
    {
        public const string X = "XC";
        public const string Y = "YC";
        public const string Z = "ZC";
        public const string Domain = "Domain";
        /// <summary>
        /// Density values are read from the column named Fill.
        /// </summary>
        public const string Density = "Fill";
        public const string Etype = "Etype";
        /// <summary>
        /// Only the base of the simulated-value column name is fixed here.
        /// </summary>
        public const string SimValueColumnBase = "Sim";

        
    }
}
