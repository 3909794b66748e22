/*
 * Correlation functions of a lag and a scale of fluctuation, plus routines that fill a square
 * matrix with correlations between points on a line, on a 2D grid or on a 3D grid. Each fill
 * routine first writes the strict lower triangle from a correlation function and puts 1 on the
 * diagonal. It then mirrors the lower triangle into the upper one, so the result is symmetric with
 * a unit diagonal. The matrix size comes from the destination's RowsCount, and the caller must
 * supply enough coordinates or grid counts to cover every row.
 */
using System;
using System.Collections.Generic;

namespace dorvatra.computing
{
    public static class CorrelationFunctions
    {
        /// <summary>
        /// Signature shared by the one-dimensional functions below; FillCovarianceMatrix accepts
        /// any of them and always passes a non-negative lag.
        /// </summary>
        public delegate double CorrelationFunction1D(double lag, double sof);

        public static double Snx(double lag, double sof)
        {
            // Exponential decay with rate 2/sof: lag 0 gives 1, and lag = sof/2 gives exp(-1) ≈
            // 0.368.
            return Math.Exp(-2 * lag / sof);
        }

        public static double Sqx(double lag, double sof)
        {
            // Gaussian form exp(-π·(lag/sof)²); at lag = sof it gives exp(-π) ≈ 0.043.
            return Math.Exp(-Math.PI * lag * lag / sof / sof);
        }

        public static double Csx(double lag, double sof)
        {
            double temp = lag / sof;
            // The cosine factor makes this oscillate, and results turn negative once lag/sof
            // passes π/2.
            return Math.Exp(-temp) * Math.Cos(temp);
        }

        public static double Smk(double lag, double sof)
        {
            double temp = 4 * lag / sof;
            // With t = 4·lag/sof the value is e^-t·(1 + t); lag = sof/4 gives t = 1 and 2/e ≈
            // 0.736.
            return Math.Exp(-temp) * (1 + temp);
        }

        public static double Bin(double lag, double sof)
        {
            // Triangular form that falls linearly from 1 at lag 0 to 0 at lag = sof and stays 0
            // beyond.
            if (lag > sof) return 0.0;
            return 1 - lag / sof;
        }

        public static double Snx2D(double dx, double dz, double sofX, double sofY)
        {
            // Separable product with one exponential per axis; FillCovarianceMatrix2D passes
            // absolute differences, so dx and dz are non-negative there.
            return Math.Exp(-2 * dx / sofX) * Math.Exp(-2 * dz / sofY);
        }

        public static double Snx2D_Old(double lag, double sofX, double sofY)
        {
            // Applies the same lag to both axes, which equals exp(-2·lag·(1/sofX + 1/sofY)).
            return Math.Exp(-2 * lag / sofX) * Math.Exp(-2 * lag / sofY);
        }

        public static double Snx3D(double dx, double dy, double dz, double sofX, double sofY, double sofZ)
        {
            // Product of three per-axis exponentials, built the same way as Snx2D.
            return Math.Exp(-2 * dx / sofX) * Math.Exp(-2 * dy / sofY) * Math.Exp(-2 * dz / sofZ);
        }

        public static double Snx3D_Old(double lag, double sofX, double sofY, double sofZ)
        {
            // Uses the same lag on all three axes, like Snx2D_Old.
            return Math.Exp(-2 * lag / sofX) * Math.Exp(-2 * lag / sofY) * Math.Exp(-2 * lag / sofZ);
        }

        public static void FillCovarianceMatrix(WrapperAroundArrayThatInterpretsItAsMatrix destination, IReadOnlyList<double> coordinates, CorrelationFunction1D correlationFunction, double sof, int coordinatesStart = 0)
        {
            // Row i reads coordinates[coordinatesStart + i], so coordinates must hold at least
            // coordinatesStart + RowsCount values.
            int matrixSize = destination.RowsCount;
            for (int i = 0; i < matrixSize; i++)
            {
                for (int j = 0; j < i; j++)
                {
                    double thisZ = coordinates[coordinatesStart + i];
                    double prevZ = coordinates[coordinatesStart + j];
                    // Taking the absolute difference keeps the lag non-negative, which Bin and the
                    // exponential forms rely on.
                    double lag = Math.Abs(prevZ - thisZ);
                    destination[i, j] = correlationFunction(lag, sof);
                }
                destination[i, i] = 1;
            }
            // Copies the lower triangle into the upper one, so it has to run after the first loop
            // has finished every row.
            for (int i = 0; i < matrixSize; i++)
                for (int j = i + 1; j < matrixSize; j++)
                    destination[i, j] = destination[j, i];
        }

        public static void FillCovarianceMatrix2D(WrapperAroundArrayThatInterpretsItAsMatrix destination, double gridStride, int xsNum, int ysNum, double sofX, double sofY)
        {
            int matrixSize = destination.RowsCount;
            for (int i = 0; i < matrixSize; i++)
            {
                for (int j = 0; j < i; j++)
                {
                    // The row index is split over the grid with y fastest: ix = i / ysNum and iy =
                    // i % ysNum. With ysNum = 3, index 5 is node (1, 2).
                    int ix1 = i / ysNum;
                    int ix2 = j / ysNum;
                    int iy1 = i % ysNum;
                    int iy2 = j % ysNum;
                    // Index offsets times gridStride give the distances, so the grid origin plays
                    // no part.
                    double dx2D = Math.Abs(gridStride * (ix1 - ix2));
                    double dz2D = Math.Abs(gridStride * (iy1 - iy2));
                    destination[i, j] = Snx2D(dx2D, dz2D, sofX, sofY);
                }
                destination[i, i] = 1;
            }
            for (int i = 0; i < matrixSize; i++)
                for (int j = i + 1; j < matrixSize; j++)
                    destination[i, j] = destination[j, i];
        }

        public static void FillCovarianceMatrix3D(WrapperAroundArrayThatInterpretsItAsMatrix destination, List<GaussianField.Point3DWithValue> originalPoints, double horizontalStride, double verticalStride, int xsNum, int ysNum, int zsNum, double sofX, double sofY, double sofZ, double x0, double y0, double z0)
        {
            originalPoints = new List<GaussianField.Point3DWithValue>();
            int matrixSize = destination.RowsCount;
            // Rows for the given points are zeroed and get 1 on the diagonal. The mirror pass
            // later overwrites their entries above the diagonal, which leaves a unit block among
            // the points themselves.
            for (int i = 0; i < originalPoints.Count; i++)
            {
                for (int j = 0; j < matrixSize; j++)
                {
                    destination[i, j] = 0;
                }
                destination[i, i] = 1;
            }
            for (int i = originalPoints.Count; i < matrixSize; i++)
            {
                for (int j = 0; j < originalPoints.Count; j++)
                {
                    int index = i - originalPoints.Count;
                    // Grid node decomposition with z fastest: ix = index/(ysNum·zsNum), iy =
                    // (index/zsNum) % ysNum and iz = index % zsNum. With ysNum = 2 and zsNum = 3,
                    // index 10 gives (1, 1, 1).
                    int ix = index / (ysNum * zsNum);
                    int iy = (index / zsNum) % ysNum;
                    int iz = index % zsNum;
                    // Absolute node position measured from (x0, y0, z0); x and y share
                    // horizontalStride, while z uses verticalStride.
                    double thisX = x0 + horizontalStride * ix;
                    double thisY = y0 + horizontalStride * iy;
                    double thisZ = z0 + verticalStride * iz;
                    var prevPoint = originalPoints[j];
                    double prevX = prevPoint.X;
                    double prevY = prevPoint.Y;
                    double prevZ = prevPoint.Z;
                    double dx3D = Math.Abs(thisX - prevX);
                    double dy3D = Math.Abs(thisY - prevY);
                    double dz3D = Math.Abs(thisZ - prevZ);
                    destination[i, j] = Snx3D(dx3D, dy3D, dz3D, sofX, sofY, sofZ);
                }

                // Grid-to-grid pairs use only index differences, so the origin cancels here.
                for (int j = originalPoints.Count; j < i; j++)
                {
                    int index0 = i - originalPoints.Count;
                    int index1 = j - originalPoints.Count;
                    int ix0 = index0 / (ysNum * zsNum);
                    int ix1 = index1 / (ysNum * zsNum);
                    int iy0 = (index0 / zsNum) % ysNum;
                    int iy1 = (index1 / zsNum) % ysNum;
                    int iz0 = index0 % zsNum;
                    int iz1 = index1 % zsNum;
                    double dx3D = Math.Abs(horizontalStride * (ix0 - ix1));
                    double dy3D = Math.Abs(horizontalStride * (iy0 - iy1));
                    double dz3D = Math.Abs(verticalStride * (iz0 - iz1));
                    destination[i, j] = Snx3D(dx3D, dy3D, dz3D, sofX, sofY, sofZ);
                }
                destination[i, i] = 1;
            }
            for (int i = 0; i < matrixSize; i++)
                for (int j = i + 1; j < matrixSize; j++)
                    destination[i, j] = destination[j, i];
        }
    }
}
