using System;
using System.Collections.Generic;

namespace dorvatra.computing
{
    /// <summary>
    /// Small numeric helpers of the random-field and statistics code: interpolation, normal
    /// samples, Cholesky factor, autocorrelation and Bartlett's test.
    /// </summary>
    public static class MathEx
    {
        /// <summary>
        /// Linear interpolation: factor 0 gives min, 1 gives max, other factors extrapolate.
        /// </summary>
        public static double Lerp(double min, double max, double factor)
        {
            return min + (max - min) * factor;
        }

        /// <summary>
        /// The value held inside [min, max].
        /// </summary>
        public static double Clamp(double val, double min, double max)
        {
            return Math.Max(Math.Min(val, max), min);
        }

        /// <summary>
        /// Maps x from the range fromMin..fromMax onto toMin..toMax linearly (no clamping). For
        /// example Remap(0, 0.4, -0.2, 0.5, 1.0) gives 0.5 + 0.5 * 0.4 / 0.6 ≈ 0.833.
        /// </summary>
        public static double Remap(double x, double fromMin, double fromMax, double toMin, double toMax)
        {
            return toMin + (x - fromMin) / (fromMax - fromMin) * (toMax - toMin);
        }

        /// <summary>
        /// Density of the normal distribution with the given mean and standard deviation at x.
        /// </summary>
        public static double NormalDistributionDensity(double x, double mean, double sigma)
        {
            double u = (x - mean) / sigma;
            return Math.Exp(-u * u / 2) / (sigma * Math.Sqrt(2 * Math.PI));
        }

        /// <summary>
        /// A standard normal sample by the Box–Muller transform. Each transform gives two
        /// independent samples: the second is kept in secondary and returned by the next call,
        /// which clears it.
        /// </summary>
        public static double NextStandardNormalValue_BoxMuller(Random random, ref double? secondary)
        {
            if (secondary.HasValue)
            {
                double kept = secondary.Value;
                secondary = null;
                return kept;
            }
            // 1 - NextDouble() lies in (0, 1], so the logarithm is finite.
            double u1 = 1.0 - random.NextDouble();
            double u2 = random.NextDouble();
            double r = Math.Sqrt(-2.0 * Math.Log(u1));
            secondary = r * Math.Sin(2.0 * Math.PI * u2);
            return r * Math.Cos(2.0 * Math.PI * u2);
        }

        /// <summary>
        /// Writes into result the lower triangular factor L of the symmetric matrix source, so
        /// that L·Lᵀ = source. Entries above the diagonal are set to 0. A pivot that is not
        /// positive (a semi-definite matrix) gives a zero column instead of NaN.
        /// </summary>
        public static void ComputeCholeskyDecomposition(WrapperAroundArrayThatInterpretsItAsMatrix result, WrapperAroundArrayThatInterpretsItAsMatrix source)
        {
            int n = source.RowsCount;
            for (int i = 0; i < n; i++)
            {
                for (int j = 0; j < n; j++)
                {
                    result[i, j] = 0;
                }
            }
            for (int j = 0; j < n; j++)
            {
                double sum = source[j, j];
                for (int k = 0; k < j; k++)
                {
                    sum -= result[j, k] * result[j, k];
                }
                if (sum <= 0)
                {
                    continue;
                }
                double diag = Math.Sqrt(sum);
                result[j, j] = diag;
                for (int i = j + 1; i < n; i++)
                {
                    double s = source[i, j];
                    for (int k = 0; k < j; k++)
                    {
                        s -= result[i, k] * result[j, k];
                    }
                    result[i, j] = s / diag;
                }
            }
        }

        /// <summary>
        /// result = matrix · vector. The list is cleared and gets one entry per matrix row;
        /// vector entries past the column count are ignored, missing ones count as 0.
        /// </summary>
        public static void DotProduct(List<double> result, WrapperAroundArrayThatInterpretsItAsMatrix matrix, List<double> vector)
        {
            result.Clear();
            int cols = Math.Min(matrix.ColsCount, vector.Count);
            for (int i = 0; i < matrix.RowsCount; i++)
            {
                double sum = 0;
                for (int j = 0; j < cols; j++)
                {
                    sum += matrix[i, j] * vector[j];
                }
                result.Add(sum);
            }
        }

        /// <summary>
        /// Value of test place column testPlaceIndex at depthIndex, predicted along depth from
        /// its measured (non-NaN) values: linear interpolation between the nearest values above
        /// and below, or linear extrapolation from the two nearest on one side. NaN when fewer
        /// than two values can be used.
        /// </summary>
        public static double LinearPrediction(double[] depths, int depthIndex, double[,] values, int testPlaceIndex)
        {
            int count = Math.Min(depths.Length, values.GetLength(1));
            int above1 = -1, above2 = -1;
            for (int i = depthIndex - 1; i >= 0; i--)
            {
                if (double.IsNaN(values[testPlaceIndex, i])) continue;
                if (above1 < 0) above1 = i;
                else { above2 = i; break; }
            }
            int below1 = -1, below2 = -1;
            for (int i = depthIndex + 1; i < count; i++)
            {
                if (double.IsNaN(values[testPlaceIndex, i])) continue;
                if (below1 < 0) below1 = i;
                else { below2 = i; break; }
            }
            int a, b;
            if (above1 >= 0 && below1 >= 0) { a = above1; b = below1; }
            else if (above1 >= 0 && above2 >= 0) { a = above2; b = above1; }
            else if (below1 >= 0 && below2 >= 0) { a = below1; b = below2; }
            else return double.NaN;
            if (depths[a] == depths[b])
            {
                return double.NaN;
            }
            return Remap(depths[depthIndex], depths[a], depths[b], values[testPlaceIndex, a], values[testPlaceIndex, b]);
        }

        /// <summary>
        /// Pearson correlation of the series from..to (both inclusive) with itself shifted by
        /// lag: pairs (v[i], v[i + lag]) for i = from..to - lag. NaN when a part is constant or
        /// fewer than two pairs exist.
        /// </summary>
        public static double PearsonAutocorrelation(IReadOnlyList<double> values, int from, int to, int lag)
        {
            int n = to - lag - from + 1;
            if (n < 2)
            {
                return double.NaN;
            }
            double meanA = 0, meanB = 0;
            for (int i = from; i <= to - lag; i++)
            {
                meanA += values[i];
                meanB += values[i + lag];
            }
            meanA /= n;
            meanB /= n;
            double cov = 0, varA = 0, varB = 0;
            for (int i = from; i <= to - lag; i++)
            {
                double da = values[i] - meanA;
                double db = values[i + lag] - meanB;
                cov += da * db;
                varA += da * da;
                varB += db * db;
            }
            return cov / Math.Sqrt(varA * varB);
        }

        /// <summary>
        /// Copy of count values of source starting at start.
        /// </summary>
        public static double[] Slice(IReadOnlyList<double> source, int start, int count)
        {
            double[] result = new double[count];
            for (int i = 0; i < count; i++)
            {
                result[i] = source[start + i];
            }
            return result;
        }

        /// <summary>
        /// Bartlett's statistic for equal variances of two samples (chi-square with one degree of
        /// freedom under equal variances; large values mean the variances differ). NaN when a
        /// sample has fewer than two values; infinite when exactly one sample is constant.
        /// </summary>
        public static double BartlettTest(double[] first, double[] second)
        {
            int n1 = first.Length;
            int n2 = second.Length;
            if (n1 < 2 || n2 < 2)
            {
                return double.NaN;
            }
            double v1 = SampleVariance(first);
            double v2 = SampleVariance(second);
            int total = n1 + n2 - 2;
            double pooled = ((n1 - 1) * v1 + (n2 - 1) * v2) / total;
            double numerator = total * Math.Log(pooled) - (n1 - 1) * Math.Log(v1) - (n2 - 1) * Math.Log(v2);
            double correction = 1.0 + (1.0 / (n1 - 1) + 1.0 / (n2 - 1) - 1.0 / total) / 3.0;
            return numerator / correction;
        }

        private static double SampleVariance(double[] values)
        {
            double mean = 0;
            foreach (double v in values)
            {
                mean += v;
            }
            mean /= values.Length;
            double sum = 0;
            foreach (double v in values)
            {
                sum += (v - mean) * (v - mean);
            }
            return sum / (values.Length - 1);
        }
    }
}
