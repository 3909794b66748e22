/*
 * Provides a few BLAS-style dense linear-algebra routines on double arrays. DDot and Daxpy compute
 * a dot product and a scaled vector update over strided 1-D arrays. Dsymm computes a symmetric
 * matrix product on 2-D arrays and reads only one triangle of A. LSame does the case-insensitive
 * single-letter tests that Dsymm uses to decode its side and uplo options. The strided routines
 * keep 1-based offsets and subtract one when indexing, so a negative increment walks an array from
 * its far end back to the start.
 */
using System;

using System.Linq;

namespace Library
{
    public class LALib
    {
        /// <summary>
        /// Returns true when the two characters are equal, or equal after lowercase letters are
        /// folded to uppercase. For example, 'b' (98) becomes 66 and matches 'B', while digits and
        /// symbols must match exactly.
        /// </summary>
        public static Boolean LSame(char ca, char cb)
        {
            /***************************************************************************80
             *
             * LSame returns TRUE if CA is the same letter as CB ignoring case.
             *
             */

            bool value1;
            value1 = ca == cb;

            if (value1)
            {
                return value1;
            }

            // The code of 'Z' selects which character table to fold by. A C# char is a UTF-16
            // unit, so 'Z' is 90 here and the ASCII branch is the one applied.
            int val = (int)'Z';
            int inta = ca;
            int intb = cb;

            if ((val == 90) || (val == 122))
            {
                //
                // ASCII character codes.
                //
                if (inta >= 97 && inta <= 122)
                {
                    // Subtracting 32 moves a-z (97 to 122) onto A-Z (65 to 90). Letters outside
                    // plain ASCII are not folded.
                    inta = inta - 32;
                }

                if (intb >= 97 && intb <= 122)
                {
                    intb = intb - 32;
                }
            }
            else if ((val == 233) || (val == 169))
            {
                //
                // EBCDIC character codes.
                //
                if ((inta >= 129 && inta <= 137) || (inta >= 145 && inta <= 153) ||
                     inta >= 162 && inta <= 169)
                {
                    inta += 64;
                }

                if ((intb >= 129 && intb <= 137) || (intb >= 145 && intb <= 153) ||
                     intb >= 162 && intb <= 169)
                {
                    intb += 64;
                }
            }
            else if ((val == 218) || (val == 250))
            {
                //
                // Prime machine character codes.
                //
                if (inta >= 225 && inta <= 250)
                {
                    inta -= 32;
                }

                if (intb >= 225 && intb <= 250)
                {
                    intb -= 32;
                }
            }

            value1 = inta == intb;

            return value1;
        }

        /// <summary>
        /// Returns the sum of dx[ix] * dy[iy] over n steps, with each vector walked by its own
        /// increment. When n is zero or less it returns 0.0 and reads neither array.
        /// </summary>
        public static double DDot(int n, double[] dx, int incx, double[] dy, int incy)
        {
            /***************************************************************************80
             *
             * DDOT forms the dot product of two real vectors.
             *
             */

            double dtemp = 0.0;
            double value1 = 0.0;

            if (n <= 0)
            {
                return value1;
            }
            int i;
            int ix;
            int iy;
            int j;
            int m;

            if (incx == 1 && incy == 1)
            {
                // With unit strides, the first n % 5 products are summed one at a time and the
                // rest in blocks of five. For n = 7, m = 2 covers indices 0 and 1, and one block
                // covers 2 to 6.
                m = n % 5;

                for (i = 0; i < m; i++)
                {
                    dtemp = dtemp + dx[i] * dy[i];
                }

                // When n < 5, m equals n, so the single loop above has already covered every
                // element.
                if (n < 5)
                {
                    value1 = dtemp;
                    return value1;
                }

                int mp1 = m + 1;
                // mp1 - 1 is just m, so the blocks start right after the leftover elements and end
                // exactly at n - 1.
                for (i = mp1 - 1; i < n; i += 5)
                {
                    dtemp = dtemp + dx[i] * dy[i] + dx[i + 1] * dy[i + 1]
                            + dx[i + 2] * dy[i + 2] + dx[i + 3] * dy[i + 3]
                            + dx[i + 4] * dy[i + 4];
                }
            }
            else
            {
                /*
            Code for unequal increments or equal increments not equal
              to 1
                */
                ix = 1;
                // ix and iy are 1-based positions, reduced by one at each access. A negative
                // increment starts at the last used element: n = 3 and incx = -2 give ix = 5, so
                // dx[4], dx[2] and dx[0] are read. Each array must hold at least 1 + (n - 1) *
                // |inc| elements, and an increment of 0 reuses the first element n times.
                iy = 1;
                if (incx < 0)
                {
                    ix = (-n + 1) * incx + 1;
                }
                if (incy < 0)
                {
                    iy = (-n + 1) * incy + 1;
                }

                for (j = 0; j < n; j++)
                {
                    dtemp += dx[ix - 1] * dy[iy - 1];
                    ix += incx;
                    iy += incy;
                }

            }

            value1 = dtemp;

            return value1;
        }

        /// <summary>
        /// Adds da times dx into dy in place, as dy[iy] += da * dx[ix] over n strided steps. When n
        /// is zero or less, or da is exactly 0.0, dy is left untouched.
        /// </summary>
        public static void Daxpy(int n, double da, double[] dx, int incx, ref double[] dy, int incy)
        {
            /***************************************************************************80
             *
             * DAXPY computes constant times a vector plus a vector.
             *
             */

            int i;
            int ix, iy;

            if (n <= 0)
            {
                return;
            }

            if (da == 0.0)
            {
                return;
            }

            if (incx == 1 && incy == 1)
            {
                // With unit strides, the first n % 4 elements are updated singly and the rest in
                // blocks of four. So n = 6 updates indices 0 and 1 first, then 2 to 5 as one
                // block.
                int m = n % 4;

                for (i = 0; i < m; i++)
                {
                    dy[i] = dy[i] + da * dx[i];
                }

                if (n < 4)
                {
                    return;
                }

                int mp1 = m + 1;

                for (i = mp1 - 1; i < n; i += 4)
                {
                    dy[i] = dy[i] + da * dx[i];
                    dy[i + 1] = dy[i + 1] + da * dx[i + 1];
                    dy[i + 2] = dy[i + 2] + da * dx[i + 2];
                    dy[i + 3] = dy[i + 3] + da * dx[i + 3];
                }
            }
            else
            {
                // Uses the same 1-based, far-end-first indexing as DDot. With incy = -1 and n = 4,
                // iy starts at 4, so dy[3] is updated first and dy[0] last.
                ix = 1;
                iy = 1;

                if (incx < 0)
                {
                    ix = (-n + 1) * incx + 1;
                }
                if (incy < 0)
                {
                    iy = (-n + 1) * incy + 1;
                }

                for (i = 0; i < n; i++)
                {
                    dy[iy - 1] = dy[iy - 1] + da * dx[ix - 1];
                    ix += incx;
                    iy += incy;
                }
            }

            return;
        }

        /// <summary>
        /// Computes C := alpha*A*B + beta*C when side is 'L' (A is m by m), or C := alpha*B*A +
        /// beta*C when side is 'R' (A is n by n). Only the triangle of A named by uplo ('U' or 'L',
        /// either case) is read, and A is treated as symmetric. B and C are m by n, and C is
        /// overwritten in place.
        /// </summary>
        public static void Dsymm(char side, char uplo, int m, int n, double alpha, double[,] a,
          int lda, double[,] b, int ldb, double beta, ref double[,] c, int ldc)
        {
            /***************************************************************************80
             *
             * DSYMM  performs the symmetric matrix multiplication
             *
             *  C := alpha*A*B + beta*C,
             *
             *  or
             *
             *  C := alpha*B*A + beta*C,
             *
             *  where alpha and beta are scalars,  A is a symmetric matrix and  B and
             *  C are  m by n matrices.
             *
 
             */

            bool upper;
            int j;
            int k;
            int nrowa;
            //
            //  Set NROWA as the number of rows of A.
            //
            if (LSame(side, 'L'))
            {
                nrowa = m;
            }
            else
            {
                nrowa = n;
            }

            upper = LSame(uplo, 'U');
            //
            //  Test the input parameters.
            //
            int info = 0;

            if (!LSame(side, 'L') && !LSame(side, 'R'))
            {
                info = 1;
            }
            else if ((!upper) && (!LSame(uplo, 'L')))
            {
                info = 2;
            }
            else if (m < 0)
            {
                info = 3;
            }
            else if (n < 0)
            {
                info = 4;
            }
            else if (lda < Math.Max(1, nrowa))
            {
                info = 7;
            }
            else if (ldb < Math.Max(1, m))
            {
                info = 9;
            }
            else if (ldc < Math.Max(1, m))
            {
                info = 12;
            }

            // Any bad argument prints a message and returns with c unchanged; no exception is
            // thrown.
            if (info != 0)
            {
                Console.WriteLine(" ** On entry to DSYMM parameter number 0 had an illegal value");
                return;
            }
            //
            //  Quick return if possible.
            //
            if (m == 0 || n == 0 || (alpha == 0.0 && beta == 1.0))
            {
                // With alpha 0 and beta 1 the result equals C as it stands, so nothing needs
                // writing.
                return;
            }
            //
            //  And when alpha = 0.
            //
            if (alpha == 0.0)
            {
                // When beta is 0, zeros are stored instead of scaling, so NaN or infinite values
                // already in c do not survive, as 0 * NaN would.
                if (beta == 0.0)
                {
                    for (j = 0; j < n; j++)
                    {
                        for (int i = 0; i < m; i++)
                        {
                            c[i, j] = 0.0;
                        }
                    }
                }
                else
                {
                    for (j = 0; j < n; j++)
                    {
                        for (int i = 0; i < m; i++)
                        {
                            c[i, j] = beta * c[i, j];
                        }
                    }
                }
                return;
            }
            //
            //  Start the operations.
            //
            if (LSame(side, 'L'))
            {

                if (upper)
                {
                    //
                    //  Form  C := alpha*A*B + beta*C. A is upper triangular.
                    //
                    for (j = 0; j < n; j++)
                    {
                        for (int i = 0; i < m; i++)
                        {
                            // In the upper case, rows run upward. Row i of B, scaled by alpha, is
                            // added into the rows k < i of C through a[k, i], which stands for
                            // both A[k, i] and its mirror A[i, k]. Meanwhile temp2 collects the
                            // above-diagonal part of row i of A times column j of B.
                            double temp1 = alpha * b[i, j];
                            double temp2 = 0.0;
                            for (k = 0; k < i; k++)
                            {
                                c[k, j] = c[k, j] + temp1 * a[k, i];
                                temp2 = temp2 + b[k, j] * a[k, i];
                            }

                            // Rows k < i were already scaled by beta when their own turn came, so
                            // each later addition lands after that scaling; this is why i must run
                            // upward. The beta == 0 branch never reads the old c[i, j].
                            if (beta == 0.0)
                            {
                                c[i, j] = temp1 * a[i, i] + alpha * temp2;
                            }
                            else
                            {
                                c[i, j] = beta * c[i, j] + temp1 * a[i, i] + alpha * temp2;
                            }
                        }
                    }
                }
                else
                {
                    //
                    //  Form  C := alpha*A*B + beta*C, A is lower triangular.
                    //
                    for (j = 0; j < n; j++)
                    {
                        // The lower case mirrors the upper one. Here i runs downward, so every row
                        // k > i touched through a[k, i] has already had its beta scaling applied.
                        for (int i = m - 1; 0 <= i; i--)
                        {
                            double temp1 = alpha * b[i, j];
                            double temp2 = 0.0;

                            for (k = i + 1; k < m; k++)
                            {
                                c[k, j] = c[k, j] + temp1 * a[k, i];
                                temp2 = temp2 + b[k, j] * a[k, i];
                            }

                            if (beta == 0.0)
                            {
                                c[i, j] = temp1 * a[i, i] + alpha * temp2;
                            }
                            else
                            {
                                c[i, j] = beta * c[i, j] + temp1 * a[i, i] + alpha * temp2;
                            }
                        }
                    }
                }
            }





                //
                //  Form  C := alpha*B*A + beta*C.
                //
            else
            {
                for (j = 0; j < n; j++)
                {
                    // On the right side, C is built one column at a time. Column j first becomes
                    // beta times itself plus alpha * A[j, j] times column j of B. Then every other
                    // column k of B adds alpha * A[k, j] times itself.
                    double temp1 = alpha * a[j, j];

                    if (beta == 0.0)
                    {
                        for (int i = 0; i < m; i++)
                        {
                            c[i, j] = temp1 * b[i, j];
                        }
                    }
                    else
                    {
                        for (int i = 0; i < m; i++)
                        {
                            c[i, j] = beta * c[i, j] + temp1 * b[i, j];
                        }
                    }

                    for (k = 0; k < j; k++)
                    {
                        // For k < j the element A[k, j] lies above the diagonal, so upper storage
                        // reads a[k, j] and lower storage reads its mirror a[j, k]. The loop below
                        // swaps these for k > j.
                        if (upper)
                        {
                            temp1 = alpha * a[k, j];
                        }
                        else
                        {
                            temp1 = alpha * a[j, k];
                        }

                        for (int i = 0; i < m; i++)
                        {
                            c[i, j] = c[i, j] + temp1 * b[i, k];
                        }
                    }

                    for (k = j + 1; k < n; k++)
                    {
                        if (upper)
                        {
                            temp1 = alpha * a[j, k];
                        }
                        else
                        {
                            temp1 = alpha * a[k, j];
                        }

                        for (int i = 0; i < m; i++)
                        {
                            c[i, j] = c[i, j] + temp1 * b[i, k];
                        }
                    }
                }
            }
        }
    }
}
