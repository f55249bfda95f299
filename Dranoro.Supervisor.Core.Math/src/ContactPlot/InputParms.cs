/*
 * Holds contact plot settings: the categories, a maximum distance, the left and right domain names
 * and a bin count.
 */
namespace Dranoro.Supervisor.Core.Math.ContactPlot
{
    public class InputParms
    {
        private int nbin = 10;
        public int NumberOfBin { set; get; }
        public int NumberOfCategories { get; private set; }
        public string[] Categories { get; private set; } 
        public double MaxDistance { get; set; }
        public string LeftDomain { get; set; }
        public string RightDomain { get; set; }
        
        public InputParms() { }
        /// <summary>
        /// Copies the first numcat entries of cat into a new array, so later changes to the
        /// caller's array don't reach Categories. A cat array shorter than numcat throws
        /// IndexOutOfRangeException.
        /// </summary>
        public InputParms(int numcat, string[] cat, double maxDist, string leftDomain, string rightDomain, int nbin)
        {
            NumberOfCategories = numcat;

            Categories = new string[numcat];

            for (int i = 0; i < numcat; i++)
            {
                Categories[i] = cat[i];
            }
            MaxDistance = maxDist;
            LeftDomain = leftDomain;
            RightDomain = rightDomain;
            NumberOfBin = nbin;
        }
    }
}
