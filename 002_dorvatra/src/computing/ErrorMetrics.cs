/*
 * Error metrics over pairs of expected and obtained values, each a static method with one shared
 * delegate signature. The static constructor uses reflection to find every public method marked
 * IncludeIntoAllFunctions and sorts them by name. It stores a delegate and a name for each in two
 * parallel arrays: AllDefinedFunctions exposes the delegates, and FindNameOfDefinedFunction
 * searches them for the matching name. Every metric returns NaN for an empty list, either by
 * dividing 0 by 0 or through the MASE count check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace dorvatra.computing
{
    public static class ErrorMetrics
    {
        public delegate double ErrorMetricsFunction(IReadOnlyList<ExpectedGotPair> pairs);
        public struct ExpectedGotPair
        {
            public readonly double Expected;
            public readonly double Got;
            public ExpectedGotPair(double expected, double got)
            {
                Expected = expected;
                Got = got;
            }
        }
        /// <summary>
        /// Marker read only by the static constructor. A marked method must match
        /// ErrorMetricsFunction, or creating its delegate throws while the type initializes.
        /// </summary>
        private class IncludeIntoAllFunctionsAttribute : Attribute { }

        public static IReadOnlyList<ErrorMetricsFunction> AllDefinedFunctions => _allDefinedFunctions;
        private static ErrorMetricsFunction[] _allDefinedFunctions;
        /// <summary>
        /// Indexed in step with _allDefinedFunctions, holding the method name for each delegate.
        /// </summary>
        private static string[] _allDefinedFunctionsNames;

        public static string FindNameOfDefinedFunction(ErrorMetricsFunction function)
        {
            for (int i = 0; i < _allDefinedFunctions.Length; i++)
            {
                // Delegate equality compares target and method, so a separately created delegate
                // for the same static method still matches.
                if (_allDefinedFunctions[i] == function)
                {
                    return _allDefinedFunctionsNames[i];
                }
            }
            return "Unknown";
        }
        static ErrorMetrics()
        {
            var methods = typeof(ErrorMetrics).GetMethods().Where(m =>
                m.GetCustomAttributes(false).Any(a => a is IncludeIntoAllFunctionsAttribute)
                ).OrderBy(m => m.Name).ToArray();
            int length = methods.Length;
            _allDefinedFunctions = new ErrorMetricsFunction[length];
            _allDefinedFunctionsNames = new string[length];
            for (int i = 0; i < length; i++)
            {
                var method = methods[i];
                _allDefinedFunctions[i] = (ErrorMetricsFunction)method.CreateDelegate(typeof(ErrorMetricsFunction));
                _allDefinedFunctionsNames[i] = method.Name;
            }
        }
        [IncludeIntoAllFunctions]
        public static double MAE(IReadOnlyList<ExpectedGotPair> pairs)
        {
            double result = 0.0;
            foreach (var pair in pairs)
            {
                result += Math.Abs(pair.Expected - pair.Got);
            }
            return result / pairs.Count;
        }
        [IncludeIntoAllFunctions]
        public static double MSE(IReadOnlyList<ExpectedGotPair> pairs)
        {
            double result = 0.0;
            foreach (var pair in pairs)
            {
                double diff = Math.Abs(pair.Expected - pair.Got);
                // Squared errors; RMSE takes the square root of this mean, so errors 1 and 3 give
                // MSE 5 and RMSE ≈ 2.236.
                result += diff * diff;
            }
            return result / pairs.Count;
        }

        [IncludeIntoAllFunctions]
        public static double RMSE(IReadOnlyList<ExpectedGotPair> pairs)
        {
            return Math.Sqrt(MSE(pairs));
        }

        [IncludeIntoAllFunctions]
        public static double MAPE(IReadOnlyList<ExpectedGotPair> pairs)
        {
            double result = 0.0;
            foreach (var pair in pairs)
            {
                // Each term is relative to |Expected|, so a zero expected value makes that term
                // infinite or NaN.
                result += Math.Abs(pair.Expected - pair.Got) / Math.Abs(pair.Expected);
            }
            return result / pairs.Count;
        }

        [IncludeIntoAllFunctions]
        public static double SMAPE(IReadOnlyList<ExpectedGotPair> pairs)
        {
            double result = 0.0;
            foreach (var pair in pairs)
            {
                // Divides by half the summed absolute values, so pairs that are both zero give
                // a NaN term.
                result += Math.Abs(pair.Expected - pair.Got) / ((Math.Abs(pair.Expected) + Math.Abs(pair.Got)) * 0.5);
            }
            return result / pairs.Count;
        }

        [IncludeIntoAllFunctions]
        public static double PMAD(IReadOnlyList<ExpectedGotPair> pairs)
        {
            double numerator = 0.0;
            double denominator = 0.0;
            foreach (var pair in pairs)
            {
                numerator += Math.Abs(pair.Expected - pair.Got);
                denominator += Math.Abs(pair.Expected);
            }
            // Ratio of summed absolute errors to summed absolute expected values, so large values
            // weigh more; expected 10 and 2 with errors 1 and 1 give 2/12 ≈ 0.167.
            return numerator / denominator;
        }

        [IncludeIntoAllFunctions]
        public static double MASE(IReadOnlyList<ExpectedGotPair> pairs)
        {
            if (pairs.Count < 2)
            {
                return double.NaN;
            }
            // The first pair's error is counted, but the first pair has no predecessor for the
            // naive one-step difference.
            double numerator = Math.Abs(pairs[0].Expected - pairs[0].Got);
            double denominator = 0.0;
            for (int i = 1; i < pairs.Count; i++)
            {
                var thisPair = pairs[i];
                var prevPair = pairs[i - 1];
                numerator += Math.Abs(thisPair.Expected - thisPair.Got);
                denominator += Math.Abs(thisPair.Expected - prevPair.Expected);
            }
            // Scaling by n/(n-1) turns the ratio into mean absolute error over mean one-step
            // change in Expected; expected 1, 2, 4 with got 1, 3, 3 give 2 / (3·3/2) ≈ 0.444.
            double q = denominator * pairs.Count / (pairs.Count - 1);
            return numerator / q;
        }
    }
}
