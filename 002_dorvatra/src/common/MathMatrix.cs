using System;

namespace dorvatra.common
{
    /// <summary>
    /// Operations on matrices stored as jagged arrays (rows of equal length).
    /// </summary>
    public static class MathMatrix
    {
        /// <summary>
        /// A rows × cols matrix of zeros.
        /// </summary>
        public static double[][] MatrixCreate(int rows, int cols)
        {
            double[][] result = new double[rows][];
            for (int i = 0; i < rows; i++)
            {
                result[i] = new double[cols];
            }
            return result;
        }

        /// <summary>
        /// The transposed matrix.
        /// </summary>
        public static double[][] MatrixTranspose(double[][] matrix)
        {
            int rows = matrix.Length;
            int cols = rows == 0 ? 0 : matrix[0].Length;
            double[][] result = MatrixCreate(cols, rows);
            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < cols; j++)
                {
                    result[j][i] = matrix[i][j];
                }
            }
            return result;
        }

        /// <summary>
        /// The product a · b; the column count of a must equal the row count of b.
        /// </summary>
        public static double[][] MatrixProduct(double[][] a, double[][] b)
        {
            int aRows = a.Length;
            int aCols = aRows == 0 ? 0 : a[0].Length;
            int bRows = b.Length;
            int bCols = bRows == 0 ? 0 : b[0].Length;
            if (aCols != bRows)
            {
                throw new ArgumentException("Non-conformable matrices in MatrixProduct");
            }
            double[][] result = MatrixCreate(aRows, bCols);
            for (int i = 0; i < aRows; i++)
            {
                for (int k = 0; k < aCols; k++)
                {
                    double aik = a[i][k];
                    for (int j = 0; j < bCols; j++)
                    {
                        result[i][j] += aik * b[k][j];
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// The product matrix · vector; the vector length must equal the column count.
        /// </summary>
        public static double[] MatrixVectorProduct(double[][] matrix, double[] vector)
        {
            int rows = matrix.Length;
            int cols = rows == 0 ? 0 : matrix[0].Length;
            if (cols != vector.Length)
            {
                throw new ArgumentException("Non-conformable matrix and vector in MatrixVectorProduct");
            }
            double[] result = new double[rows];
            for (int i = 0; i < rows; i++)
            {
                double sum = 0;
                for (int j = 0; j < cols; j++)
                {
                    sum += matrix[i][j] * vector[j];
                }
                result[i] = sum;
            }
            return result;
        }

        /// <summary>
        /// Determinant of a square matrix by LU decomposition; 0 for a singular matrix.
        /// </summary>
        public static double MatrixDeterminant(double[][] matrix)
        {
            int[] perm;
            int toggle;
            double[][] lum = MatrixDecompose(matrix, out perm, out toggle);
            if (lum == null)
            {
                return 0;
            }
            double result = toggle;
            for (int i = 0; i < lum.Length; i++)
            {
                result *= lum[i][i];
            }
            return result;
        }

        /// <summary>
        /// Inverse of a square matrix by LU decomposition with partial pivoting. A singular
        /// matrix throws InvalidOperationException.
        /// </summary>
        public static double[][] MatrixInverse(double[][] matrix)
        {
            int n = matrix.Length;
            int[] perm;
            int toggle;
            double[][] lum = MatrixDecompose(matrix, out perm, out toggle);
            if (lum == null)
            {
                throw new InvalidOperationException("The matrix is singular and has no inverse");
            }
            double[][] result = MatrixCreate(n, n);
            double[] b = new double[n];
            for (int i = 0; i < n; i++)
            {
                // Column i of the inverse solves L·U·x = P·e_i.
                for (int j = 0; j < n; j++)
                {
                    b[j] = perm[j] == i ? 1.0 : 0.0;
                }
                double[] x = HelperSolve(lum, b);
                for (int j = 0; j < n; j++)
                {
                    result[j][i] = x[j];
                }
            }
            return result;
        }

        /// <summary>
        /// Doolittle LU decomposition with partial pivoting, L and U packed in one matrix (the
        /// unit diagonal of L is implied). perm[i] is the source row of row i, toggle is +1 or -1
        /// by the parity of the row swaps. Null when the matrix is singular.
        /// </summary>
        private static double[][] MatrixDecompose(double[][] matrix, out int[] perm, out int toggle)
        {
            int n = matrix.Length;
            if (n == 0 || matrix[0].Length != n)
            {
                throw new ArgumentException("A square matrix is required");
            }
            double[][] result = MatrixCreate(n, n);
            for (int i = 0; i < n; i++)
            {
                Array.Copy(matrix[i], result[i], n);
            }
            perm = new int[n];
            for (int i = 0; i < n; i++)
            {
                perm[i] = i;
            }
            toggle = 1;
            for (int j = 0; j < n; j++)
            {
                double colMax = Math.Abs(result[j][j]);
                int pRow = j;
                for (int i = j + 1; i < n; i++)
                {
                    if (Math.Abs(result[i][j]) > colMax)
                    {
                        colMax = Math.Abs(result[i][j]);
                        pRow = i;
                    }
                }
                if (pRow != j)
                {
                    double[] rowPtr = result[pRow];
                    result[pRow] = result[j];
                    result[j] = rowPtr;
                    int tmp = perm[pRow];
                    perm[pRow] = perm[j];
                    perm[j] = tmp;
                    toggle = -toggle;
                }
                if (result[j][j] == 0.0)
                {
                    return null;
                }
                for (int i = j + 1; i < n; i++)
                {
                    result[i][j] /= result[j][j];
                    for (int k = j + 1; k < n; k++)
                    {
                        result[i][k] -= result[i][j] * result[j][k];
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Solves L·U·x = b for a packed LU matrix (forward, then back substitution).
        /// </summary>
        private static double[] HelperSolve(double[][] luMatrix, double[] b)
        {
            int n = luMatrix.Length;
            double[] x = new double[n];
            Array.Copy(b, x, n);
            for (int i = 1; i < n; i++)
            {
                double sum = x[i];
                for (int j = 0; j < i; j++)
                {
                    sum -= luMatrix[i][j] * x[j];
                }
                x[i] = sum;
            }
            x[n - 1] /= luMatrix[n - 1][n - 1];
            for (int i = n - 2; i >= 0; i--)
            {
                double sum = x[i];
                for (int j = i + 1; j < n; j++)
                {
                    sum -= luMatrix[i][j] * x[j];
                }
                x[i] = sum / luMatrix[i][i];
            }
            return x;
        }
    }
}
