using System;
using dorvatra.models;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace dorvatra.computing
{
    public static class API
    {
        /// <summary>
        /// Soil kinds use the low bits and densities use bits 16 to 20, so OR-ing one of each gives
        /// a unique value for the switch in MapSoilFlagsToTableRow.
        /// </summary>
        [Flags]
        private enum SoilFlags
        {
            Sand = 1,
            SandSilt = 2,
            Silt = 4,
            Gravel = 8,

            VeryLoose = 1 << 16,
            Loose = 1 << 17,
            Medium = 1 << 18,
            Dense = 1 << 19,
            VeryDense = 1 << 20
        }
        const int soilTypesNum = 5;
        public struct TableRow
        {
            public readonly double SoilPileFrictionAngle_rad;
            public readonly double MaxSkinFriction_kPa;
            public readonly double CoefficientN;
            public readonly double MaxEndBearing_kPa;
            public TableRow(double angle, double maxF, double n, double maxQ)
            {
                SoilPileFrictionAngle_rad = DegToRad(angle);
                MaxSkinFriction_kPa = maxF;
                CoefficientN = n;
                MaxEndBearing_kPa = maxQ;
            }
        }

        /// <summary>
        /// Only the listed kind and density pairs map to a row. Any other pair, such as Gravel with
        /// Medium, throws MethodInapplicableException.
        /// </summary>
        private static int MapSoilFlagsToTableRow(SoilFlags flags)
        {
            switch (flags)
            {
                case SoilFlags.Sand | SoilFlags.VeryLoose:
                case SoilFlags.SandSilt | SoilFlags.Loose:
                case SoilFlags.Silt | SoilFlags.Medium:
                    return 0;
                case SoilFlags.Sand | SoilFlags.Loose:
                case SoilFlags.SandSilt | SoilFlags.Medium:
                case SoilFlags.Silt | SoilFlags.Dense:
                    return 1;
                case SoilFlags.Sand | SoilFlags.Medium:
                case SoilFlags.SandSilt | SoilFlags.Dense:
                    return 2;
                case SoilFlags.Sand | SoilFlags.Dense:
                case SoilFlags.SandSilt | SoilFlags.VeryDense:
                    return 3;
                case SoilFlags.Gravel | SoilFlags.Dense:
                case SoilFlags.Sand | SoilFlags.VeryDense:
                    return 4;
                default:
                    throw new MethodInapplicableException("Метод неприменим для такого грунта");
            }
        }

        private static SoilFlags MapInternalMnemonicsToSoilType(string mnemonics)
        {
            switch (mnemonics)
            {
                case "ST_SILT_MIXTURE":
                    return SoilFlags.Silt;
                case "ST_SAND":
                    return SoilFlags.Sand;
                case "ST_DENSE_TO_GRAVELLY_SAND":
                    return SoilFlags.Sand;
                case "ST_VERY_DENSE_STIFF_SOIL":
                    return SoilFlags.Gravel;
                case "ST_SAND_MIXTURE":
                    return SoilFlags.SandSilt;

                default:
                    throw new MethodInapplicableException("Метод неприменим для такого грунта");
            }
        }
        /// <summary>
        /// Bands in degrees: below 29 very loose, 29 to under 30 loose, 30 to under 36 medium, 36
        /// to under 40 dense, 40 and up very dense. Example: 33 with Sand gives row 2.
        /// </summary>
        private static SoilFlags MapFrictionAngleToDensity(double frictionAngle)
        {
            if (frictionAngle < 29)
                return SoilFlags.VeryLoose;
            else if (frictionAngle < 30)
                return SoilFlags.Loose;
            else if (frictionAngle < 36)
                return SoilFlags.Medium;
            else if (frictionAngle < 40)
                return SoilFlags.Dense;
            else
                return SoilFlags.VeryDense;
        }

        public const double FrictionCoefficientK = 1;

        /// <summary>
        /// Row order must match the indices returned by MapSoilFlagsToTableRow. Angles are written
        /// in degrees and stored in radians by TableRow.
        /// </summary>
        private static TableRow[] _table = new[]
        {
            new TableRow( 15, 47.8, 8, 1900),
            new TableRow( 20, 67.0, 12, 2900),
            new TableRow( 25, 81.3, 20, 4800),
            new TableRow( 30, 95.7, 40, 9600),
            new TableRow( 35, 114.8, 50, 12000)
        };

        public static TableRow FetchTableRowByInfoFromInternalRepresentation(int testPlaceId, Layer layer)
        {
            string layerSoilMnemonics = App.soiltypes.GetSoilType(layer.soiltype).mnemo;
            // The mnemonic is mapped first, so an unsupported soil kind throws before the friction
            // angle is computed.
            var internalFlags = MapInternalMnemonicsToSoilType(layerSoilMnemonics);
            var frictionAngle = CalcFrictionAngle(testPlaceId, layer);
            var densityFlags = MapFrictionAngleToDensity(frictionAngle);
            var combinedFlags = internalFlags | densityFlags;
            var tableRowIdx = MapSoilFlagsToTableRow(combinedFlags);
            return _table[tableRowIdx];
        }

        private static double CalcFrictionAngle(int testPlaceId, Layer layer)
        {
            TestPlace tp = App.prj.GetTestPlace(testPlaceId);
            CalcMethods meth = tp.GetTPCM(layer.soiltypeclass, 17);
            return layer.ProcessByMethod(meth);
        }

        private static double DegToRad(double deg)
        {
            return deg * System.Math.PI / 180;
        }
    }


    public abstract class Approximation
    {
        public struct Point
        {
            public double X;
            public double Y;

            public Point(double x, double y)
            {
                X = x;
                Y = y;
            }
        }

        public abstract DoubleToDoubleFunction ComputeOptimal(IEnumerable<Point> points);

        public DoubleToDoubleFunction Compute(IEnumerable<double> xs, IEnumerable<double> ys)
        {
            // Zip pairs xs and ys by position and stops at the end of the shorter sequence.
            return ComputeOptimal(
                System.Linq.Enumerable.Zip(xs, ys, (x, y) => new Point(x, y)));
        }
    }

    public class LinearApproximation : Approximation
    {
        public override DoubleToDoubleFunction ComputeOptimal(IEnumerable<Point> points)
        {
            double n = 0, x_sum = 0, y_sum = 0, x2_sum = 0, x_by_y = 0;

            foreach (var p in points)
            {
                n += 1;
                x_sum += p.X;
                x2_sum += p.X * p.X;

                y_sum += p.Y;
                x_by_y += p.X * p.Y;
            }


            // Least-squares line. Example: (0,1), (1,3), (2,5) give xy_co = 12, x2_co = 6, slope
            // 2, intercept 1.
            double xy_co = (n * x_by_y - x_sum * y_sum);
            double x2_co = (n * x2_sum - x_sum * x_sum);

            double slope = xy_co / x2_co;
            // All x equal, or no points, makes x2_co zero. slope then falls back to 0 and the
            // intercept to the mean of y; with no points the intercept is NaN.
            if (Double.IsNaN(slope) || Double.IsInfinity(slope)) slope = 0;
            double slopeLast = (y_sum - slope * x_sum);
            double y_intercept = slopeLast / n;
            // Each ComputeOptimal overwrites this shared static string, so it describes only the
            // most recent fit. ToString uses the current culture.
            GaussianField.s_TrendEquation_Hack = slope.ToString("F2") + " × z + " + y_intercept.ToString("F2");
            return x => slope * x + y_intercept;

        }
    }
    public class QuadraticApproximation : Approximation
    {
        public override DoubleToDoubleFunction ComputeOptimal(IEnumerable<Point> points)
        {
            double n, xSum, x2Sum, x3Sum, x4Sum, y2Sum, xySum, x2ySum;
            n = xSum = x2Sum = x3Sum = x4Sum = y2Sum = xySum = x2ySum = 0;
            foreach (var p in points)
            {
                n++;
                var x = p.X;
                var x2 = x * x;
                var x3 = x2 * x;
                var x4 = x3 * x;
                var y = p.Y;
                // These sums hold other powers than their names suggest: xSum gets x^4, x2Sum x^3,
                // x3Sum x^2, x4Sum x, y2Sum x^2·y, x2ySum y.
                xSum += x4;
                x2Sum += x3;
                x3Sum += x2;
                x4Sum += x;
                y2Sum += x2 * y;
                xySum += x * y;
                x2ySum += y;
            }

            // Normal equations for a0·x^2 + a1·x + a2. The first column multiplies a0, so
            // solutionMatrix[0] is the x^2 coefficient.
            var solution = new LinearEquationSystem(3);
            solution.AddRow(xSum, x2Sum, x3Sum, y2Sum);
            solution.AddRow(x2Sum, x3Sum, x4Sum, xySum);
            solution.AddRow(x3Sum, x4Sum, n, x2ySum);
            var solutionMatrix = solution.Solve();
            double a0 = solutionMatrix[0];
            double a1 = solutionMatrix[1];
            double a2 = solutionMatrix[2];
            GaussianField.s_TrendEquation_Hack = a0.ToString("F2") + " × z^2 + "
                + a1.ToString("F2") + " × z + " + a2.ToString("F2");

            return x => a0 * x * x + a1 * x + a2;
        }
    }

    public class ExponentialApproximation : Approximation
    {
        public override DoubleToDoubleFunction ComputeOptimal(IEnumerable<Point> points)
        {
            double n = 0, x_sum = 0, y_sum = 0, x2_sum = 0, x_by_y = 0;

            foreach (var p in points)
            {
                n += 1;
                x_sum += p.X;
                x2_sum += p.X * p.X;

                // Fits ln y linearly, so every y must be positive: 0 gives negative infinity and
                // negative values give NaN.
                var zz = System.Math.Log(p.Y);
                y_sum += zz;
                x_by_y += p.X * zz;
            }

            // A zero det, meaning all x are equal or there are no points, makes a0 and a1 infinite
            // or NaN.
            double det = (n * x2_sum - x_sum * x_sum);
            // a0 is exp of the intercept of the log fit, so the curve equals a0 at x = 0.
            double a0 = System.Math.Exp((y_sum * x2_sum - x_by_y * x_sum) / det);
            double a1 = (n * x_by_y - y_sum * x_sum) / det;

            GaussianField.s_TrendEquation_Hack =
                a0.ToString("F2") + " × e^(" + a1.ToString("F2") + " × z)";

            return x => a0 * System.Math.Exp(a1 * x);
        }
    }

    public class YEqualsZeroApproximation : Approximation
    {
        public override DoubleToDoubleFunction ComputeOptimal(IEnumerable<Point> points)
        {
            // Points are ignored; the trend is the constant zero.
            GaussianField.s_TrendEquation_Hack = "0";
            return x => 0;
        }
    }
    public class AverageApproximation : Approximation
    {
        public override DoubleToDoubleFunction ComputeOptimal(IEnumerable<Point> points)
        {
            var avg = StatisticalProcessing.Average(points.Select(p => p.Y));

            GaussianField.s_TrendEquation_Hack = avg.ToString("F2");
            // The average is computed once and captured, so the returned function does not re-read
            // points.
            return x => avg;
        }

    }
}
