/*
 * Converts a CrossValDataSet into parallel arrays indexed by sample, which form the working state
 * that the kriging and statistics steps read and overwrite.
 */
using System;
using System.Linq;

namespace Dranoro.Supervisor.Core.Math.Variography.CrossValidation
{
    internal class CrossValIntermediateData
    {
        const double UNESTIMATED = -99.0;

        public double SampleVariance { get; set; }

        /// <summary>
        /// est starts at UNESTIMATED, while estv and numpoints start at zero. record holds each
        /// sample's position, 0 to n-1, as a double.
        /// </summary>
        public double[] x, y, z, vr, record, est, estv;
        public string[] dh;
        public int[] numpoints;

        public CrossValIntermediateData(CrossValDataSet dataSet)
        {
            // A data set whose Values is empty rather than null yields zero-length arrays instead
            // of an exception.
            if (dataSet == null || dataSet.Values == null)
            {
                throw new ArgumentException("The Data Set provided must specify sample values", "dataSet");
            }
            Initialise(dataSet);
        }

        private void Initialise(CrossValDataSet dataSet)
        {
            vr = dataSet.Values.Select(v => v.Value).ToArray();
            x = dataSet.Values.Select(v => v.X).ToArray();
            y = dataSet.Values.Select(v => v.Y).ToArray();
            z = dataSet.Values.Select(v => v.Z).ToArray();
            // Drill-hole IDs are trimmed, and a null ID stays null.
            dh = dataSet.Values.Select(v =>
                {
                    if (v.DrillHoleId != null)
                    {
                        return v.DrillHoleId.Trim();
                    }
                    return null;
                }).ToArray();
            est = Enumerable.Repeat(UNESTIMATED, vr.Length).ToArray();
            estv = new double[vr.Length];
            numpoints = new int[vr.Length];
            record = Enumerable.Range(0, vr.Length).Select((i) => (double) i).ToArray();
            SampleVariance = dataSet.SampleVariance;
        }
    }
}
