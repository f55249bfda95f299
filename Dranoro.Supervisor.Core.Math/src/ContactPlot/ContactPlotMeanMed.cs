/*
 * Per-bin summary for a contact plot: each index holds the bin's centre distance, its mean or
 * median value and its sample count.
 */
using System;

namespace Dranoro.Supervisor.Core.Math.ContactPlot
{
    public partial class ContactPlotMeanMed
    {
        public ContactPlotMeanMed(int arrayLength)
        {
            Distance = new double[arrayLength];
            Centre = new double[arrayLength];
            InBin = new int[arrayLength];
        }
        public double[] Distance { get; set; }

        public double[] Centre { get; set; }

        public int[] InBin { get; set; }
    }
}
