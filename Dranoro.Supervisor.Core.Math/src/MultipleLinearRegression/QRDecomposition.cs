/*
 * Computes a Householder QR decomposition of an m×n matrix with at least as many rows as columns;
 * otherwise indexing throws IndexOutOfRangeException. For each column a reflector vector is built
 * from the entries at and below the diagonal and applied to the working copy AA. The same
 * reflector is also folded into Q. It returns the first n columns of Q, and R as the top n×n block
 * of AA with entries below 1e-10 in magnitude set to zero. Products, transposes and sums go
 * through MatrixOperations.
 */
using System;

namespace Dranoro.Supervisor.Core.Math.MultipleLinearRegression
{
    public class QRDecomposition
    {

        public static double[,] QR(double[,] A, out double[,] R)
        {


            int m = A.GetLength(0);
            int n = A.GetLength(1);
            double[,] Q = Eye(m); 
            double[,] AA = CopyMatrix(A, m, n);
        


          

            
            for (int i = 0; i < n; ++i)
            {                               
                // ColumnMatrix with rowStart i leaves the rows above i at zero, so the norm covers
                // only the part of the column still to be reduced.
                double normVector = NormColumnMatrix(ColumnMatrix(AA, i, i));
                // Sign gives -1 for zero, so sgn is -1 for a positive diagonal entry and +1
                // otherwise. tao then has the diagonal's sign and adds the norm's magnitude
                // instead of cancelling it. Example: column [3,4] gives norm 5, sgn -1 and tao 8.
                double sgn = -Sign(AA[i, i]);
                double tao = AA[i, i] - sgn * normVector;
                  
                double[,] v = ColumnMatrix(AA, i, i);

                for (int k = 0; k < m; ++k)
                {
                    // Scales v by tao and sets its pivot entry to 1. For [3,4] this gives
                    // v=[1,0.5] and scala=8/5=1.6, and the reflection maps the column to [-5,0].
                    // When the norm is at most 1e-10 the column counts as already zero, v keeps
                    // its raw entries and scala is 1.
                    if (normVector > 1e-10)
                    {
                        v[k, 0] = v[k, 0] / tao;
                        v[i,0] = 1;
                    }

                }

                double scala;
                if (normVector > 1e-10)
                {
                    scala = -1.0 * sgn * tao / normVector;

                }
                else
                {
                    scala = 1.0;
                }
                double[,] VP = ScalaMatrix(scala, v);
                // Applies the reflection to the working matrix: AA becomes AA - scala·v·(vᵀ·AA).
                double[,] B = MatrixOperations.MatrixProduct(MatrixOperations.MatrixTranspose(v), AA);
                double[,] AK = MatrixOperations.MatrixProduct(VP,B);          
                double[,] AKK = ScalaMatrix(-1.0, AK);          
                AA = MatrixOperations.MatrixSum(AA, AKK);


                // Accumulates the reflection on the right of Q: Q becomes Q - (Q·v)·(scala·v)ᵀ.
                double[,] K = MatrixOperations.MatrixProduct(MatrixOperations.MatrixProduct(Q, v), MatrixOperations.MatrixTranspose(VP));
                double[,] QQ = ScalaMatrix(-1.0, K);
                Q = MatrixOperations.MatrixSum(Q, QQ);                             
            }
            R = CopyMatrix(AA, n, n);
            R = RoundOff(R);
            return CopyMatrix(Q, m, n);
        }

        /// <summary>
        /// Copies a whole column as an m×1 matrix; V.Length equals the row count because V has one
        /// column.
        /// </summary>
        private static double[,] ColumnMatrix(double[,] A, int col)
        {
            double[,] V = new double[A.GetLength(0), 1];
            for(int i = 0; i < V.Length;++i)
            {
                V[i,0] = A[i,col];

            }
            return V;
        }
        private static double[,] ColumnMatrix(double[,] A, int rowStart, int col)
        {
            double[,] V = new double[A.GetLength(0), 1];
            for (int i = rowStart; i < V.Length; ++i)
            {
                V[i, 0] = A[i, col];
            }
            return V;
        }

        private static double[,] CopyMatrix(double[,] A, int numrow, int numcol)
        {
            double[,] A2 = new double[numrow, numcol];
            for (int i = 0; i < numrow; ++i)
            {
                for (int j = 0; j < numcol; ++j)
                {
                    A2[i, j] = A[i, j];
                }
            }
            return A2;
        }
        /// <summary>
        /// Copies the rows from rowStart down and leaves the rows above as zeros.
        /// </summary>
        private static double[,] CopyMatrixFromRow(double[,] A, int rowStart)
        {
            double[,] A2 = new double[A.GetLength(0),A.GetLength(1)];
            for (int i = rowStart; i < A.GetLength(0); ++i)
            {
                for (int j = 0; j < A.GetLength(1); ++j)
                {
                    A2[i, j] = A[i, j];
                }
            }
            return A2;
        }
        /// <summary>
        /// Copies the columns from colStart on and leaves the earlier columns as zeros.
        /// </summary>
        private static double[,] CopyMatrixFromCol(double[,] A, int colStart)
        {
            double[,] A2 = new double[A.GetLength(0), A.GetLength(1)];
            for (int j = colStart; j < A.GetLength(1); ++j)
            {
                for (int i = 0; i < A.GetLength(0); ++i)
                {
                    A2[i, j] = A[i, j];
                }
            }
            return A2;

        }
        private static double[,] Eye(int m)
        {
            double[,] E = new double[m, m];
            for (int i = 0; i < m; ++i)
            {
                for (int j = 0; j < m; ++j)
                {
                    if (i == j)
                    {
                        E[i, j] = 1.0;
                    }
                }
            }
            return E;
        }

        private static double NormVector(double[]v)
        {
            double sum = 0.0;
            for(int i = 0; i < v.Length;++i)
            {
                sum += v[i] * v[i];
            }
            
            return System.Math.Sqrt(sum);
        }
        private static double NormColumnMatrix(double[,] v)
        {
            double sum = 0.0;
            for (int i = 0; i < v.Length; ++i)
            {
                sum += v[i, 0] * v[i,0];
            }

            return System.Math.Sqrt(sum);
        }
        private static double[,] ScalaMatrix(double scala, double[,] A)
        {
            double[,] B = new double[A.GetLength(0), A.GetLength(1)];
            for (int i = 0; i < A.GetLength(0); ++i)
            {
                for (int j = 0; j < A.GetLength(1); ++j)
                {
                    B[i, j] = A[i, j] * scala;
                }
            }
            return B;
        }

        /// <summary>
        /// Rounds in place and returns the same array.
        /// </summary>
        private static double[,] RoundOff(double[,] A)
        {
            for(int i = 0; i < A.GetLength(0);++i)
            {
                for(int j = 0; j < A.GetLength(1);++j)
                {
                    if (System.Math.Abs(A[i, j]) < 1.0e-10)
                    {
                        A[i, j] = 0;
                    }
                }
            }
            return A;
        }

        /// <summary>
        /// Zero counts as negative here.
        /// </summary>
        private static double Sign(double x)
        {
            return x > 0 ? 1 : -1;
        }
    }

}
