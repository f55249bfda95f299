namespace Dranoro.Supervisor.Core.Math.ContactPlot
{
    public class ContactPlotMeanMed
    {
        public ContactPlotMeanMed() { }
        /// <summary>
        /// All three arrays get the same length, so index i refers to the same entry in each one.
        /// </summary>
        public ContactPlotMeanMed(int arrayLength)
        {
            Distance = new double[arrayLength];
            Centre = new double[arrayLength];
            InBin = new int[arrayLength];
        }

        public double[] Distance { set; get; }
        public double[] Centre { set; get; }
        public int[] InBin { set; get; }
    }
}
