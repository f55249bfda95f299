/*
 * Reshapes samples, which must arrive grouped by drill hole, into per-hole matrices.
 * SeparateDataByHole drives every step. It counts holes and samples per hole from changes in
 * consecutive Dh values, then flattens the samples into the x, y, z, vr and SampleCat arrays and
 * records the grade range. It sizes the matrices as the largest hole by the hole count, then
 * copies each hole's run of samples into its own column sorted by Z. The private steps share these
 * fields, so their order inside SeparateDataByHole matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dranoro.Supervisor.Core.Math.ContactPlot
{
    /// <summary>
    /// intention of this class is to reorganize the raw sample information by drill hole
    /// matrix representation of each sample value = f(sample, drillhole)
    /// </summary>
    public class IntermediateData
    {
        /// <summary>
        /// Every matrix is indexed [position in hole, hole], and rows past a hole's sample count
        /// keep 0 or null.
        /// </summary>
        public string[,] CategoryInEachHole;             //category of each sample
        public int NumberOfHoles;                        //number of drillholes
        public int[] NumberOfDataInEachHole;             //number of data in each drill hole
        public double[,] XInEachHole;                    //x value of each sample
        public double[,] YInEachHole;                    //y value of each sample
        public double[,] ZInEachHole;                    //z value of each sample
        public double[,] ValueInEachHole;                //grade value of each sample

        /// <summary>
        /// Flat per-sample copies in input order; SeparateDataByHole walks them with one running
        /// index, reading each hole's run in turn.
        /// </summary>
        public double[] x;
        public double[] y;
        public double[] z;
        public double[] vr;
        public string[] SampleCat;            
        public double MinGrade;
        public double MaxGrade;

        public int[] ModCat;
        private double[] xmod = null;
        private double[] ymod = null;
        private double[] zmod = null;
        private double[] catmod = null;

        /// <summary>
        /// Rows are sample slots and columns are holes, so the row count must be the largest
        /// per-hole count.
        /// </summary>
        private void InitialArray(int row, int col)
        {
            XInEachHole = new double[row, col];
            YInEachHole = new double[row, col];
            ZInEachHole = new double[row, col];
            ValueInEachHole = new double[row, col];
            CategoryInEachHole = new string[row, col];
        }
        private void IntermediateSampleArrays(IEnumerable<ContactPlotDatum> DrillHoleSortedValues)
        {
            x = DrillHoleSortedValues.Select(v => v.X).ToArray();
            y = DrillHoleSortedValues.Select(v => v.Y).ToArray();
            z = DrillHoleSortedValues.Select(v => v.Z).ToArray();
            vr = DrillHoleSortedValues.Select(v => v.Value).ToArray();
            SampleCat = DrillHoleSortedValues.Select(v => v.Cat).ToArray(); 
            MinGrade = MinMaxGrade(vr)[0];
            MaxGrade = MinMaxGrade(vr)[1];
        }
        /// <summary>
        /// Returns the largest count, starting from -999, so an empty array yields -999.
        /// </summary>
        private int MaxValueInArray(int[] NumberOfPointInEachHole)
        {
            int nn = -999;
            for (int i = 0; i < NumberOfPointInEachHole.Length; i++)
            {
                if (nn < NumberOfPointInEachHole[i])
                {
                    nn = NumberOfPointInEachHole[i];
                }
            }
            return nn;
        }

        /// <summary>
        /// Counts one hole plus one more at each change of Dh between neighbours, so A, A, B, A
        /// gives 3 and ungrouped input splits a hole.
        /// </summary>
        private int NumberOfDrillHole(IEnumerable<ContactPlotDatum> DrillHoleSortedValues)
        {
            int numberOfHoles = 1;
            string[] holeNo = DrillHoleSortedValues.Select(d => d.Dh).ToArray();
            for (int i = 1; i < holeNo.Length; i++)
            {
                if (holeNo[i - 1] != holeNo[i])
                {
                    numberOfHoles++;
                }
            }
            return numberOfHoles;
        }

        private void NumberDataInEachDrillHole(IEnumerable<ContactPlotDatum> DrillHoleSortedValues)
        {
            string[] holeNo = DrillHoleSortedValues.Select(d => d.Dh).ToArray();

            NumberOfHoles = NumberOfDrillHole(DrillHoleSortedValues);
            NumberOfDataInEachHole = new int[NumberOfHoles];

            int d = -1;
            int qq = 0;
            // Each pass adds sample i-1 to the running count qq and, when Dh changes at i, stores
            // that count for the hole. The last sample is never i-1, so it is added after the
            // loop. For A, A, B, B, B the loop stores 2 at i=2, then counts 2 more, and the extra
            // step gives [2, 3].
            for (int i = 1; i < holeNo.Length; i++)
            {
                qq = qq + 1;
                if (holeNo[i - 1] != holeNo[i])
                {
                    d = d + 1;
                    NumberOfDataInEachHole[d] = qq++;
                    qq = 0;
                }
            }
            d = d + 1;
            qq = qq + 1;
            NumberOfDataInEachHole[NumberOfDataInEachHole.Length - 1] = qq++;
        }
        /// <summary>
        /// Returns [min, max] starting from ±1.0E+21, so an empty array returns those sentinels
        /// unchanged.
        /// </summary>
        private double[] MinMaxGrade(double[] grade)
        {
            double[] minmax = { (double)1.0E+21, (double)-1.0E+21 };
            for (int i = 0; i < grade.Length; i++)
            {
                double gradeval = grade[i];
                if (minmax[0] > gradeval)
                {
                    minmax[0] = gradeval;
                }
                if (minmax[1] < gradeval)
                {
                    minmax[1] = gradeval;
                }
            }
            return minmax;
        }

        public void SeparateDataByHole(IEnumerable<ContactPlotDatum> DrillHoleSortedValues)
        {
            //Find the number of data within drill hole
            NumberDataInEachDrillHole(DrillHoleSortedValues);
            // Must follow NumberDataInEachDrillHole, which fills the counts read here.
            int maxPointInDrillHole = MaxValueInArray(NumberOfDataInEachHole);
            IntermediateSampleArrays(DrillHoleSortedValues);
            InitialArray(maxPointInDrillHole, NumberOfDataInEachHole.Length);

            // Starts at -1 because it is incremented before each read. It runs across all holes
            // without reset, so hole i's samples are the run right after hole i-1's.
            int qq = -1;      //qq index in x,y,z,vr arrray
            for (int i = 0; i < NumberOfDataInEachHole.Length; i++)
            {

                // grab this hole
                List<ContactPlotDatum> tmp = new List<ContactPlotDatum>();
                for (int j = 0; j < NumberOfDataInEachHole[i]; j++)
                {
                    qq++;
                    // Dh gets the hole index i as text; nothing below reads it.
                    ContactPlotDatum dum = new ContactPlotDatum( Convert.ToString(i), x[qq], y[qq], z[qq], vr[qq], SampleCat[qq]);
                    tmp.Add(dum);
                }

                // sort the list and extract the hole ordered
                var holeOrdered = tmp.OrderBy(o => o.Z).ToList();
                var j2 = 0;
                foreach (var o in holeOrdered)
                {
                    XInEachHole[j2, i] = o.X;
                    YInEachHole[j2, i] = o.Y;
                    ZInEachHole[j2, i] = o.Z;
                    ValueInEachHole[j2, i] = o.Value;
                    CategoryInEachHole[j2, i] = o.Cat;
                    j2++;
                }
            }
        }
    }
}
