/*
 * Turns compositional samples into log-ratio coordinates, using the additive, centred or isometric
 * form set by the parameters' transform type. Each datum's Variables array is read component by
 * component, and a new Datum is built from the transformed values. The component count lives in a
 * static field that every transform overwrites on entry, and the centred transform leaves the last
 * row's geometric mean in another static field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dranoro.Supervisor.Core.Math.Processing;
using Dranoro.Supervisor.Core.Data;

namespace Dranoro.Supervisor.Core.Math.LogRatioTransform
{
    public class RawToLogTransform
    {
        static int numvar;         //number of chemical components

        static double _filler;
        static double _centre;
        static double sum;

        public static IEnumerable<Datum> TransformToLog(IEnumerable<Datum> sample, RawToLogParms parms)
        {
            // When the transform type matches none of the three cases, this empty list is
            // returned.
            IEnumerable<Datum> result = new List<Datum>();

            if (parms.TransformType == LRTransformType.Alr)
            {
                result = AdditiveLogRatio(sample, parms);
            }
            if (parms.TransformType == LRTransformType.Clr)
            {
                result = CenteredLogRatio(sample, parms);
            }
            if (parms.TransformType == LRTransformType.Ilr)
            {
                result = IsometricLogRatio(sample, parms);
            }

            return result;
        }

        private static IEnumerable<Datum> AdditiveLogRatio(IEnumerable<Datum> sample, RawToLogParms parms)
        {
            List<Datum> result = new List<Datum>();
            // The component count comes from the first datum, so an empty sample makes First throw
            // InvalidOperationException.
            numvar = sample.First().Variables.Length;
            double[] logRatio = new double[numvar];

            foreach (var d in sample)
            {
                // Each of the first numvar - 1 components is divided by the last one. Example: [2,
                // 4, 8] gives ln 0.25 and ln 0.5, and the array's final element is never written,
                // so it stays 0.
                for (int i = 0; i < numvar - 1; i++)
                    logRatio[i] = System.Math.Log(d.Variables[i] / d.Variables[numvar - 1]); //divide by filler
                result.Add(new Datum(logRatio));
            }

            return result;
        }

        private static IEnumerable<Datum> CenteredLogRatio(IEnumerable<Datum> sample, RawToLogParms parms)
        {

            List<Datum> result = new List<Datum>();

            numvar = sample.First().Variables.Length;               //number of chemical components
            double[] rawValue = new double[numvar];
            double[] logRatio = new double[numvar];

            foreach (var d in sample)
            {
                for (int i = 0; i < numvar; i++)
                    rawValue[i] = d.Variables[i];
                // Each datum is centred on its own geometric mean. Example: [1, 4, 16] has product
                // 64 and centre 4, giving ln 0.25, 0 and ln 4.
                _centre = GeometricMean(rawValue);
                for (int i = 0; i < numvar; i++)
                    logRatio[i] = System.Math.Log(d.Variables[i] / _centre); //the fold of the geometric mean
                result.Add(new Datum(logRatio));
            }

            return result;

        }

        private static IEnumerable<Datum> IsometricLogRatio(IEnumerable<Datum> sample, RawToLogParms parms)
        {

            List<Datum> result = new List<Datum>();

            // Here the component count comes from the parameters rather than the sample, so each
            // datum needs at least that many variables or indexing throws.
            numvar = parms.NumVar;  //number of chemical components
            double[] LogAssayValue = new double[numvar];
            double[] LogRatio = new double[numvar];
            double[,] iso = IsoMatrix(numvar);
            double[] rh = RighHandMatrix(numvar);

            foreach (var d in sample)
            {

                // A zero component gives negative infinity and a negative one gives NaN, and
                // either value then spreads through the sums below.
                for (int i = 0; i < numvar; i++)
                    LogAssayValue[i] = System.Math.Log(d.Variables[i]); //log transformed assay

                //determine the Isometric Log Ratio orthonormal transform
                for (int i = 0; i < numvar; i++)
                {
                    LogRatio[i] = 0.0;
                    for (int j = 0; j < numvar; j++)
                        LogRatio[i] = LogRatio[i] + (LogAssayValue[j] * iso[i, j]);
                }

                // Dividing by rh[i] scales row i by sqrt((i + 1) / (i + 2)); for three components
                // the first coordinate is (ln x0 - ln x1) / sqrt 2.
                for (int i = 0; i < numvar; i++)
                    LogRatio[i] = LogRatio[i] / rh[i];
                result.Add(new Datum(LogRatio));
            }

            return result;
        }

        private static double Sum(double[] value)
        {

            double result = 0;

            for (int i = 0; i < value.Length; i++)
            {
                result = result + value[i];
            }

            return result;
        }

        /// <summary>
        /// Multiplies all values together, then takes the n-th root of the product, where n is the
        /// array length.
        /// </summary>
        private static double GeometricMean(double[] value)
        {

            double result = 1;

            for (int i = 0; i < value.Length; i++)
            {
                result = result * value[i];
            }

            return System.Math.Pow(result, 1.0 / value.Length);
        }


        /// <summary>
        /// Each row i before the last holds 1/(i + 1) in columns 0 to i and -1 in column i + 1, and
        /// the last row has a single 1 on the diagonal. For numvar 3 the rows are [1, -1, 0], [0.5,
        /// 0.5, -1] and [0, 0, 1].
        /// </summary>
        private static double[,] IsoMatrix(int numvar)
        {
            double[,] isoMatrix = new double[numvar, numvar];    

            for (int i = 0; i < numvar - 1; i++)
                isoMatrix[i, i + 1] = -1;

            for (int i = 0; i < numvar - 1; i++)
                for (int j = 0; j <= i; j++)
                    isoMatrix[i, j] = (double)1 / (i + 1);

            isoMatrix[numvar - 1, numvar - 1] = 1;

            return isoMatrix;
        }

        /// <summary>
        /// Entry i is sqrt(i + 2) / sqrt(i + 1), the divisor applied to row i of the iso matrix;
        /// for numvar 3 the entries are sqrt 2, sqrt 1.5 and sqrt(4/3).
        /// </summary>
        private static double[] RighHandMatrix(int numvar)
        {

            double[] rightHand = new double[numvar];

            for (int i = 0; i < numvar; i++)
                rightHand[i] = System.Math.Sqrt(i + 2) / System.Math.Sqrt(i + 1);
            return rightHand;

        }
    }
}
