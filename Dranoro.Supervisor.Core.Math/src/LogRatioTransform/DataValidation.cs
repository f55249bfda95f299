/*
 * Prepares compositional samples for a log-ratio transform and converts log-ratio coordinates
 * (ALR, CLR, ILR) back to raw parts scaled to a fixed total. ValidateData raises every part to at
 * least eps (1e-10) so that later logarithms stay finite. For ALR, when the filler is not the last
 * variable, it also moves the filler's column and name to the end. BackTransformToRaw picks one of
 * three private back-transforms by TransformType; each rebuilds one part vector per datum and
 * scales it to TotalSum. The static fields numvar, _filler and sum are scratch values that every
 * call overwrites, so all callers of the class share them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace Dranoro.Supervisor.Core.Math.LogRatioTransform
{
    public class DataValidation
    {
      

        /// <summary>
        /// Replaces both sample and varNames through ref. First() throws InvalidOperationException
        /// on an empty sample, and the variable count comes from the first datum only. FillerIndex
        /// is 1-based and index is its 0-based form. Example: with 4 variables, FillerIndex 2 gives
        /// index 1, and names [a,b,c,d] become [a,c,d,b].
        /// </summary>
        public static void ValidateData(ref IEnumerable<Datum> sample, RawToLogParms parms, ref string[] varNames)
        {
            
            Datum datum = sample.First();
            List<Datum> sampleList = new List<Datum>();
            int numVar = datum.Variables.Length;
            int index = parms.FillerIndex - 1;
            List<double> varList = new List<double>();
            // Compares FillerIndex with parms.NumVar, not with the variable count read from the
            // data, so both must agree for the reorder to be correct.
            if (parms.FillerIndex != parms.NumVar && parms.TransformType == LRTransformType.Alr)
            {
                List<string> _varlist = new List<string>();
                for (int i = 0; i < numVar; ++i)
                {

                    string name = varNames[i];
                    if (i != index)
                    {
                        _varlist.Add(name);
                    }
                }
                // The filler name is appended last, after all the other names in their original
                // order.
                _varlist.Add(varNames[index]);
                varNames = _varlist.ToArray();
              

                // Each reordered row becomes a new Datum that carries only Variables; BHID, Domain
                // and X, Y, Z of the input datum are not carried over.
                foreach (Datum datum2 in sample)
                {
                    varList = new List<double>();
                    if (parms.FillerIndex != parms.NumVar)
                    {
                        for (int j = 0; j < numVar; ++j)
                        {
                            if (j != index)
                            {
                                // Flooring at eps turns zero or negative parts into 1e-10, so a
                                // later log gives about -23 instead of negative infinity.
                                varList.Add(System.Math.Max(datum2.Variables[j], eps));
                            }
                        }
                        varList.Add(System.Math.Max(datum2.Variables[index], eps));
                    }
                    sampleList.Add(new Datum(varList.ToArray()));
                }

            
            

            }
            else
            {
                // On this path the input datums are changed in place and the same objects are
                // added to the result, so the caller's originals are also floored.
                foreach (Datum datum3 in sample)
                {
                    for (int i = 0; i < numVar; ++i)
                    {
                        datum3.Variables[i] = System.Math.Max(datum3.Variables[i], eps);                        
                    }
                    sampleList.Add(datum3);
                }
            }
            // sample is replaced by a materialised list, so a lazy input sequence is not
            // enumerated again later.
            sample = sampleList.ToList();
        }

        static double eps = 1.0e-10;
    }
    /// <summary>
    /// Constructing a Datum copies the given array element by element, so later changes to the
    /// caller's array do not reach Variables.
    /// </summary>
    public class Datum
    {

        public Datum(double[] var)
        {
            this.Variables = new double[var.Length];
            for(int i = 0; i < var.Length;++i)
            {
                this.Variables[i] = var[i];
            
            }
        }

        public string BHID { get; set; }
        public string Domain { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public double [] Variables { get; set; }
    }
    /// <summary>
    /// NumInputVar is the number of coordinates read from each datum. InputContainFiller decides
    /// whether the back-transform adds an extra filler part.
    /// </summary>
    public class LogToRawParms
    {
        public LogToRawParms(LRTransformType  type, int numvar, double sum, bool inputContainFiller)
        {
            this.TransformType = type;
            this.TotalSum = sum;
            this.NumInputVar = numvar;
            this.InputContainFiller = inputContainFiller;

        }
        public LRTransformType TransformType { get; set; }
        public double TotalSum { get; set; }
        public int NumInputVar { get; set; }
        public bool InputContainFiller { get; set; }
    }
    public class LogToRawTransform
    {
        private static int numvar;
        private static double _filler;
        private static double sum;

        /// <summary>
        /// The three checks are independent. For any transform type other than Alr, Clr or Ilr, an
        /// empty list is returned.
        /// </summary>
        public static IEnumerable<Datum> BackTransformToRaw(IEnumerable<Datum>sample, LogToRawParms parms)
        {
            IEnumerable<Datum> samples = new List<Datum>();
            if(parms.TransformType == LRTransformType.Alr)
            {
                samples = AdditiveLogRatioBackTrans(sample, parms);
            }
            if (parms.TransformType == LRTransformType.Clr)
            {
                samples = CentredLogRatioBackTrans(sample, parms);
            }
            if (parms.TransformType == LRTransformType.Ilr)
            {
                samples = IsometricLogRatioBackTrans(sample, parms);
            }

            return samples;
        }

        /// <summary>
        /// Exponentiates each ALR coordinate to get a ratio to the filler. Without a filler in the
        /// input, the filler's own ratio is exp(0)=1, so the divisor is sum+1 and the last part is
        /// the remainder. Example: coordinates [0, ln2] with TotalSum 100 give [1,2,0] and sum 3.
        /// The parts are then 100/4=25 and 50, and the filler is 100-75=25.
        /// </summary>
        private static IEnumerable<Datum> AdditiveLogRatioBackTrans(IEnumerable<Datum> sample, LogToRawParms parms)
        {
            List<Datum> samples = new List<Datum>();
            numvar = parms.NumInputVar;
            int comp = 0;
            if (parms.InputContainFiller == false)
            {
                comp =  numvar + 1;
            }
            else
            {
                comp = numvar ;
            }
            double[] rawvar;
            foreach (Datum datum in sample)
            {
               
                // A fresh array per datum holds one more slot than numvar when the filler is
                // missing. That slot stays 0 until it is filled last.
                rawvar = new double[comp];
                for (int j = 0; j < numvar; ++j)
                {
                    rawvar[j] = System.Math.Exp(datum.Variables[j]); 
                }
                // This sum includes the still-zero filler slot, so it covers only the
                // exponentiated coordinates.
                sum = Sum(rawvar);
                for (int j = 0; j < numvar; ++j)
                {
                    if (parms.InputContainFiller == false)
                    {
                        rawvar[j] = (parms.TotalSum * rawvar[j]) / (sum + 1.0);
                    }
                    else
                    {
                        rawvar[j] = (parms.TotalSum * rawvar[j]) / sum;
                    }
                }
                if (parms.InputContainFiller == false)
                {
                    // Sum(rawvar) here includes the zero filler slot, so the filler gets exactly
                    // what the scaled parts leave of TotalSum.
                    rawvar[numvar] = parms.TotalSum - Sum(rawvar);
                }
                samples.Add(new Datum(rawvar));
            }


            return samples;
        }

        /// <summary>
        /// The CLR coordinates of a full composition sum to zero, so a missing filler is recovered
        /// as exp of minus the coordinate sum. Example: coordinates [ln2, 0] with no filler give
        /// filler exp(-ln2)=0.5 and raw parts [2,1], for a total of 3.5. With TotalSum 7 the result
        /// is [4,2,1].
        /// </summary>
        private static IEnumerable<Datum> CentredLogRatioBackTrans(IEnumerable<Datum> sample, LogToRawParms parms)
        {
            List<Datum> samples = new List<Datum>();
            numvar = parms.NumInputVar;
            // This local sum hides the static field of the same name within this method.
            double sum;
            int comp;
            // Without the filler in the input, one extra part is added for it, as in ALR.
            if (parms.InputContainFiller)
            {
                comp = numvar;
            }
            else
            {
                comp = numvar + 1;
            }
            double[] rawvar;
            foreach (Datum datum in sample)
            {

                rawvar = new double[comp];
                // Sums every entry of datum.Variables, not only the first numvar, before the array
                // is exponentiated.
                sum = Sum(datum.Variables);
                for (int j = 0; j < numvar; ++j)
                {
                    rawvar[j] = System.Math.Exp(datum.Variables[j]);
                }
                _filler = 0.0;
                if (parms.InputContainFiller == false)
                {
                    _filler = System.Math.Exp(-1.0 * sum);
                }
                sum = Sum(rawvar) + _filler;
                for (int j = 0; j < numvar; ++j)
                {                   
                    // Scales to TotalSum. A filler part missing from the input enters the divisor
                    // and takes the last slot.
                    rawvar[j] = parms.TotalSum * System.Math.Exp(datum.Variables[j]) / sum;
                }
                if (parms.InputContainFiller == false)
                {
                    rawvar[numvar] = parms.TotalSum * _filler / sum;
                }
                samples.Add(new Datum(rawvar));
            }


            return samples;

        }

        /// <summary>
        /// Each ILR coordinate is scaled by sqrt((i+2)/(i+1)) and mapped through the back-matrix. A
        /// normalising log term is appended in the last slot, and each part is TotalSum·exp(matrix
        /// row · coordinates). The output has numvar parts. xrow is reused for every datum, which
        /// is fine because Datum's constructor copies it.
        /// </summary>
        private static IEnumerable<Datum> IsometricLogRatioBackTrans(IEnumerable<Datum> sample, LogToRawParms parms)
        {
            List<Datum> samples = new List<Datum>();
            numvar = parms.NumInputVar;
            double sum;
            int newdata = numvar + 1;
            double[] rawvar, datum;
            double [] xrow = new double[numvar];
            // The matrix and the scale vector depend only on the dimension, so they are built once
            // for the whole sample.
            double[,] isoBackMa = IsoBacktransformMatrix(newdata);
            double[] righHandMatrix = RighHandMatrix(newdata);
            foreach( Datum datum1 in sample)
            {
                datum = new double[newdata];
                for(int i  = 0; i  < numvar;++i)
                {
                    datum[i] = datum1.Variables[i] * righHandMatrix[i];
                }
                sum = 0.0;
               
                // Only the first numvar columns are used here, while datum[numvar] is still 0. The
                // sum of exp(xrow) then feeds the normalising term.
                for (int j  = 0 ;j< numvar;++j)
                {
                    xrow[j] = 0;

                    for (int k = 0; k< numvar; ++k)
                    {
                        xrow[j] += datum[k] * isoBackMa[j, k];                       
                    }
                    sum += System.Math.Exp(xrow[j]);
                }                
               
                // The appended log term makes the exponentiated parts close. With no filler in the
                // input, 1 is added for the filler's own share.
                if (parms.InputContainFiller)
                {
                    datum[numvar] = -1.0 * System.Math.Log(sum);
                }
                else
                {
                    datum[numvar] = -1.0 * System.Math.Log(1.0 + sum);
                }
                double[] onerow; 
                for (int j = 0; j < numvar; ++j)
                {
                    onerow = OneRowMatrix(j,isoBackMa);
                    xrow[j] = parms.TotalSum * System.Math.Exp(DotProduct(onerow,datum)); //--here dotproduct--> g.backmat[j, ] %*% z
                }


                samples.Add(new Datum(xrow));
            }
           
            return samples;

        }
        /// <summary>
        /// The length is taken from A, so B must have at least as many entries.
        /// </summary>
        private static double DotProduct(double[]A,double[]B)
        {
            double product = 0.0;
            int numItem = A.Length;
            for (int i = 0; i < numItem; ++i)
            {
                product += A[i] * B[i];
            }
            return product;
        }

        /// <summary>
        /// Builds a dim×dim back-transform matrix. The last two columns start as all ones, earlier
        /// columns get 1/(i+2) above a diagonal-below entry of -(i+1)/(i+2), and the last row is
        /// cleared except for its final 1. Example with dim 3: rows [0.5,1,1], [-0.5,1,1] and
        /// [0,0,1].
        /// </summary>
        private static double[,] IsoBacktransformMatrix(int dim)
        {
            
            double[,] BackMatrix = new double[dim, dim];
            for (int i = 0; i < dim; ++i)
            {
                
                for (int j = dim - 2; j < dim; ++j)
                {
                    BackMatrix[i, j] = 1.0;
                }
            }
            BackMatrix[dim - 1, dim - 1] = 1.0;
            for (int i = 0; i < dim - 2; ++i)
            {
               
                for (int j = 0; j <= i; ++j)
                {
                    BackMatrix[j, i] =  1.0/(i+2);
                }
                BackMatrix[i + 1, i] =  -1.0 * (i+1) / (i+2) ;
            }
            BackMatrix[dim - 1, dim - 2] = 0;
            return BackMatrix;
        }
        /// <summary>
        /// Despite its name, Nrows is the column count, so the whole row at index is copied.
        /// </summary>
        private static double[] OneRowMatrix(int index, double[,] matrix)
        {
            int Nrows = matrix.GetLength(1);
            double[] row = new double[Nrows];
            for (int i = 0; i < Nrows; ++i)
            {
                row[i] = matrix[index, i];
            }
            return row;
        }
        /// <summary>
        /// Returns dim+1 factors sqrt((i+2)/(i+1)), for example sqrt2≈1.414 and then
        /// sqrt(1.5)≈1.225. The ILR caller reads only the first numvar of them.
        /// </summary>
        private static double[] RighHandMatrix(int dim)
        {
            double[] righerMatrix = new double[dim + 1];
            for (int i = 0; i <= dim; ++i)
            {
                righerMatrix[i] = System.Math.Sqrt((double)(i + 2)) / System.Math.Sqrt((double)(i + 1));
            }
            return righerMatrix;
        }
     
        private static double Sum(double[] value)
        {
            double sum = 0.0;
            for(int i = 0; i < value.Length;++i)
            {
                sum += value[i];
            }
            return sum;
        }
        
    }
    /// <summary>
    /// FillerIndex is 1-based; ValidateData subtracts 1 from it to get a column index. NumVar is
    /// compared with it to decide whether the ALR reorder is needed.
    /// </summary>
    public class RawToLogParms
    {
        public RawToLogParms(LRTransformType type, int numvar, double sum,int index)
        {
            this.TransformType = type;
            this.TotalSum = sum;
            this.NumVar = numvar; 
            this.FillerIndex = index;
            if(this.IsFiller)
            {
                this.FillerIndex = this.NumVar;
            }
        }

        public LRTransformType  TransformType { get; set; }
        public double TotalSum { get; set; }
        public bool IsFiller { get; set; }
        public int FillerIndex { get; set; }   
        public int NumVar { get; set; }
    }
}
