/*
 * Dense matrix helpers on double[,] arrays, used by the regression and QR code. They cover
 * product, transpose and sum, with an exception on mismatched shapes, and a Gauss-Jordan inverse
 * with partial pivoting that reports failure through its return value. There are also column
 * copies, a Euclidean norm and a symmetric eigen-decomposition through Math.NET Numerics. The
 * inverse works on a clone, so its input array is left unchanged.
 */
using System.Linq;

namespace Dranoro.Supervisor.Core.Math.MultipleLinearRegression
{
    public class MatrixOperations
    {
        const double TINYDOUBLE = 1e-3;

        public MatrixOperations()
        {
        }
        /// <summary>
        /// Copies column colIndex of B into a new array with one entry per row.
        /// </summary>
        public static double[] ColCopy(double[,] B, int colIndex)
        {
            double[] array = new double[B.GetLength(0)];
            for (int i = 0; i < B.GetLength(0); i++)
            {
                array[i] = B[i, colIndex];
            }
            return array;
        }

        private static double[] RowCopy(double[,] A, int rowIndex)
        {
            double[] array = new double[A.GetLength(1)];
            for (int i = 0; i < A.GetLength(1); i++)
            {
                array[i] = A[rowIndex, i];
            }
            return array;
        }

        /// <summary>
        /// Uses rowA's length, so colB must be at least that long.
        /// </summary>
        private static double ABij(double[] rowA, double[] colB)
        {
            double num = 0.0;
            for (int i = 0; i < rowA.Length; i++)
            {
                num += rowA[i] * colB[i];
            }
            return num;
        }

        private static bool IsSquareMatrix(double[,] A)
        {
            bool result = true;
            if (A.GetLength(0) != A.GetLength(1))
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Returns false when A is not square, in which case invA is the same reference as A. It
        /// also returns false when a zero pivot was met; that pivot is replaced by 1e-3 and a
        /// matrix is still returned, so callers must check the result. Example: [[0,1],[1,0]] swaps
        /// its rows on the first pivot and returns itself as the inverse.
        /// </summary>
        public static bool MatrixInverse(double[,] A, out double[,] invA)
        {
            bool result = true;
            if (!IsSquareMatrix(A))
            {
                invA = A;
                result = false;
                return result;
            }
            int num = A.GetLength(0);
            double[,] array = (double[,])A.Clone();
            double[,] array2 = new double[num, num];
            for (int i = 0; i < num; i++)
            {
                array2[i, i] = 1.0;
            }
            for (int j = 0; j < num; j++)
            {
                int num2 = j;
                double num3 = 0.0;
                int num4 = num2;
                // Partial pivoting picks the row with the largest absolute value in the current
                // column, keeping the first one on ties. If the whole column is zero, the current
                // row stays.
                for (int k = num2; k < num; k++)
                {
                    double num5 = System.Math.Abs(array[k, num2]);
                    if (num5 > num3)
                    {
                        num3 = num5;
                        num4 = k;
                    }
                }
                if (num4 != num2)
                {
                    // In the working matrix only the columns from the pivot on are swapped, since
                    // both rows are already zero to the left. The identity-side rows are swapped
                    // in full.
                    for (int k = num2; k < num; k++)
                    {
                        double num5 = array[num2, k];
                        array[num2, k] = array[num4, k];
                        array[num4, k] = num5;
                    }
                    for (int k = 0; k < num; k++)
                    {
                        double num5 = array2[num2, k];
                        array2[num2, k] = array2[num4, k];
                        array2[num4, k] = num5;
                    }
                }
                for (int k = num2 + 1; k < num; k++)
                {
                    // This zero-pivot check runs only while rows remain below the pivot; the last
                    // diagonal entry is checked in the backward pass.
                    if (array[num2, num2] == 0.0)
                    {
                        result = false;
                        array[num2, num2] = 1e-3;
                    }
                    double num5 = array[k, num2] / array[num2, num2];
                    if (num5 != 0.0)
                    {
                        for (int l = num2; l < num; l++)
                        {
                            array[k, l] -= num5 * array[num2, l];
                        }
                        for (int l = 0; l < num; l++)
                        {
                            array2[k, l] -= num5 * array2[num2, l];
                        }
                    }
                }
            }
            // The backward pass clears the entries above each diagonal from the last column back.
            // Only the pivot column needs zeroing in the working matrix, because later columns of
            // the pivot row are already clear.
            for (int j = num - 1; j >= 0; j--)
            {
                int num2 = j;
                if (array[num2, num2] == 0.0)
                {
                    result = false;
                    array[num2, num2] = 1e-3;
                }
                for (int m = num2 - 1; m >= 0; m--)
                {
                    double num5 = array[m, num2] / array[num2, num2];
                    array[m, num2] = 0.0;
                    if (num5 != 0.0)
                    {
                        for (int l = 0; l < num; l++)
                        {
                            array2[m, l] -= num5 * array2[num2, l];
                        }
                    }
                }
            }
            // Dividing each row by its diagonal entry turns the working matrix into the identity,
            // leaving the inverse in array2.
            for (int n = 0; n < num; n++)
            {
                double num6 = array[n, n];
                for (int l = 0; l < num; l++)
                {
                    array2[n, l] /= num6;
                }
            }
            invA = array2;
            return result;
        }

        /// <summary>
        /// Throws when A's column count differs from B's row count. Each output cell is the dot
        /// product of a copied row and column.
        /// </summary>
        public static double[,] MatrixProduct(double[,] A, double[,] B)
        {
            int numrow = A.GetLength(0);
            int num = A.GetLength(1);
            int num2 = B.GetLength(0);
            int num3 = B.GetLength(1);
            double[,] array = new double[numrow, num3];
            if (num != num2)
            {
                throw new System.Exception("Non-conformable matrices");
            }
            for (int i = 0; i < num3; i++)
            {
                double[] b = ColCopy(B, i);
                for (int j = 0; j < numrow; j++)
                {
                    double[] rowA = RowCopy(A, j);
                    array[j, i] = ABij(rowA, b);
                }
            }
            return array;
        }

        public static double[,] MatrixTranspose(double[,] A)
        {
            int num = A.GetLength(0);
            double[,] array = new double[A.GetLength(1), num];
            for (int i = 0; i < array.GetLength(0); i++)
            {
                for (int j = 0; j < array.GetLength(1); j++)
                {
                    array[i, j] = A[j, i];
                }
            }
            return array;
        }

        /// <summary>
        /// Requires identical shapes and throws otherwise.
        /// </summary>
        public static double[,] MatrixSum(double[,] A, double[,] B)
        {
            int num = A.GetLength(0);
            int num2 = A.GetLength(1);
            int num3 = B.GetLength(0);
            int num4 = B.GetLength(1);
            double[,] array = new double[num, num2];
            if (num2 != num4 || num != num3)
            {
                throw new System.Exception("Non-conformable matrices");
            }
            for (int i = 0; i < num; i++)
            {
                for (int j = 0; j < num2; j++)
                {
                    array[i, j] = A[i, j] + B[i, j];
                }
            }
            return array;
        }

        public static double[] CopyColumn(int colIndex, double[,] A) => ColCopy(A, colIndex);

        public static double[,] CopyMatrix(double[,] A) => (double[,])A.Clone();

        public static double[,] MatMult(double[,] A, double[,] B) => MatrixProduct(A, B);

        public static double[,] MatTranspose(double[,] A) => MatrixTranspose(A);

        /// <summary>
        /// Returns 0 for an empty vector.
        /// </summary>
        public static double EuclideanNorm(double[] v) => System.Math.Sqrt(v.Sum(e => e * e));

        /// <summary>
        /// Eigen-decomposition of a symmetric matrix: eigenvalues ascending, eigenvectors as the
        /// columns of vectors.
        /// </summary>
        public static void Eig(double[,] A, out double[] values, out double[,] vectors)
        {
            var evd = MathNet.Numerics.LinearAlgebra.Matrix<double>.Build.DenseOfArray(A)
                .Evd(MathNet.Numerics.LinearAlgebra.Symmetricity.Symmetric);
            // A symmetric matrix has only real eigenvalues, so only the real part of each complex
            // value is kept.
            values = evd.EigenValues.Select(c => c.Real).ToArray();
            vectors = evd.EigenVectors.ToArray();
        }
    }
}
