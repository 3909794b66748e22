/*
 * Computes statistics and correlation measures for soundings stored as depth–Qc pairs, and
 * generates random realizations from them. The first stage runs as a chain: MeanLine averages a
 * point cloud into depth bins, LagPearsonSample_Final takes the residuals of that line from a
 * trend and correlates them with shifted copies of themselves, and NaiveFluctuationScale turns the
 * resulting correlation function into one distance. In the second stage, GenerateRandomField
 * builds an Snx correlation matrix over the observed depths plus their midpoints and takes its
 * Cholesky factor. It then emits correlated Gaussian values rescaled to the residual statistics
 * and added to the trend. The class keeps no mutable state, and the normal-number spare value is
 * passed by ref between calls. Several methods are lazy iterators and enumerate their inputs more
 * than once, so deferred queries passed in are re-evaluated each time.
 */
using System;
using System.Collections.Generic;
using dorvatra.models;
using System.Linq;

namespace dorvatra.computing
{
    /// <summary>
    /// Has no fields apart from one constant; every method works only on its arguments, except
    /// CacheCpt, which reads App.prj.
    /// </summary>
    public static class StatisticalProcessing
    {
        #region Нулевое приближение

        #region 1D

        /// <summary>
        /// 1/√(2π), the normalizing factor of the standard normal density, shared by both density
        /// functions below.
        /// </summary>
        private const double InverseSqrt2Pi = 0.3989422804;

        /// <summary>
        /// Used by ComputeLinearApproximation_Temp to zip the two input sequences into one
        /// enumeration.
        /// </summary>
        private struct DoublePair
        {
            public double X;
            public double Y;

            public DoublePair(double x, double y)
            {
                X = x;
                Y = y;
            }
        }

        /// <summary>
        /// Population statistics: variance divides by n, not n−1, and CV is expressed in percent.
        /// </summary>
        public struct StatisticalProperties
        {
            public double Mean;
            public double Stdev;
            public double CV;
            public double Asymmetry;

            /// <summary>
            /// Source is enumerated twice, once for the mean and once for the deviations, so a
            /// deferred query must produce the same values on both passes. An empty source gives n
            /// = 0, and every field becomes NaN through 0/0. Example: {1, 2, 3} gives Mean 2,
            /// variance 2/3, Stdev ≈ 0.816, CV ≈ 40.8 and Asymmetry 0.
            /// </summary>
            public static StatisticalProperties FromSample(IEnumerable<double> source)
            {
                var properties = new StatisticalProperties();

                var n = 0;
                var sum = 0d;
                foreach (var x in source)
                {
                    n++;
                    sum += x;
                }

                properties.Mean = sum / n;

                var diffSqrSum = 0d;
                var diffCubeSum = 0d;
                foreach (var x in source)
                {
                    var diff = x - properties.Mean;
                    var diffSqr = diff * diff;
                    diffSqrSum += diffSqr;
                    diffCubeSum += diffSqr * diff;
                }

                var var = diffSqrSum / n;
                properties.Stdev = Math.Sqrt(var);

                var centralMoment3 = diffCubeSum / n;

                // Third central moment divided by σ³; a constant sample gives 0/0 = NaN here.
                properties.Asymmetry = centralMoment3 / var / properties.Stdev;

                // A zero mean makes this infinite or NaN.
                properties.CV = 100 * properties.Stdev / properties.Mean;

                return properties;
            }
        }

        /// <summary>
        /// One point of a sounding: depth and the Qc value measured there.
        /// </summary>
        public struct DepthQcPair
        {
            public double Depth;
            public double Qc;

            public DepthQcPair(double depth, double qc)
            {
                Depth = depth;
                Qc = qc;
            }
        }

        // Функция принимает выборку в виде перечислимого, в котором хранятся перечислимые, хранящие пары Depth-Qc.
        // Проходит по всем парам выборок. Все пары проверяются на интервал [minDepth; maxDepth], те пары, которые
        // проходят эту проверку, перекладываются в единый поток: пары в рамках одной линии сохраняют
        // свою последовательность, но группировка по линиям утрачивается, на выходе получается один длинный набор пар
        public static IEnumerable<DepthQcPair> MakeCptSample(IEnumerable<IEnumerable<DepthQcPair>> source,
            double minDepth, double maxDepth)
        {
            // Deferred: filtering happens anew on each enumeration of the result.
            foreach (var cptFile in source)
            {
                foreach (var pair in cptFile)
                {
                    // Bounds are inclusive. Written with negations so that a NaN depth, which
                    // fails every comparison, is also skipped.
                    if (!(pair.Depth >= minDepth) || !(pair.Depth <= maxDepth))
                    {
                        continue;
                    }

                    yield return new DepthQcPair(pair.Depth, pair.Qc);
                }
            }
        }


        /// <summary>
        /// Builds a new list on each call from the layers of the test at the given place, one pair
        /// per layer in layer order. Qc is read as the layer's "qc" parameter.
        /// </summary>
        public static IReadOnlyList<DepthQcPair> CacheCpt(int testPlaceId)
        {
            var result = new List<DepthQcPair>();
            TestPlace testPlace = App.prj.GetTestPlace(testPlaceId);
            Test test = testPlace.GetTest();
            List<dorvatra.models.Layer> testLayers = test.layers;
            foreach (dorvatra.models.Layer layer in testLayers)
            {
                double depth = layer.depth;
                double qc = layer.GetParamVal("qc");
                DepthQcPair val = new DepthQcPair(depth, qc);
                result.Add(val);
            }
            return result;
        }
        /// <summary>
        /// Normal density at x. Example: with mean 0 and stdev 1, x = 0 gives ≈ 0.399 and x = 1
        /// gives 0.399·e^−0.5 ≈ 0.242.
        /// </summary>
        public static double NormalDistributionDensity(double x, double mean, double stdev)
        {
            var sd = (x - mean) / stdev;

            var expOperand = Math.Exp(-0.5 * sd * sd);

            var normalizer = InverseSqrt2Pi / stdev;

            return expOperand * normalizer;
        }

        /// <summary>
        /// Here mean and stdev describe ln x, not x. For x = 0, sd is −∞ and the exponential is 0,
        /// while the normalizer is +∞, so the product is NaN. A negative x makes Log return NaN.
        /// Both cases therefore fall through to return 0.
        /// </summary>
        public static double LogNormalDistributionDensity(double x, double mean, double stdev)
        {
            var sd = (Math.Log(x) - mean) / stdev;

            var expOperand = Math.Exp(-0.5 * sd * sd);

            var normalizer = InverseSqrt2Pi / stdev / x;

            var result = expOperand * normalizer;

            if (!double.IsNaN(result))
            {
                return result;
            }

            return 0;
        }

        #endregion

        #region 2D

        /// <summary>
        /// Least-squares line y = a·x + b. Zip stops at the shorter input. Example: xs {0,1,2}, ys
        /// {1,3,5} give Σx = 3, Σx² = 5, Σy = 9, Σxy = 13, so 39−27 = 12 over 15−9 = 6 gives a = 2,
        /// and b = (9−6)/3 = 1.
        /// </summary>
        public static void ComputeLinearApproximation_Temp(
            IEnumerable<double> xs, IEnumerable<double> ys,
            out double a, out double b)
        {
            double sumX = 0, sumSqrX = 0, sumY = 0, sumMulXY = 0;
            int n = 0;

            foreach (var p in xs.Zip(ys, (x, y) => new DoublePair(x, y)))
            {
                n++;
                sumX += p.X;
                sumSqrX += p.X * p.X;
                sumY += p.Y;
                sumMulXY += p.X * p.Y;
            }

            var xyCovariance = n * sumMulXY - sumX * sumY;

            var variance = n * sumSqrX - sumX * sumX;

            a = xyCovariance / variance;

            // If all x are equal, the denominator is 0 and a is NaN or ±∞. Zeroing it leaves b as
            // the plain mean of y.
            if (double.IsNaN(a) || double.IsInfinity(a))
            {
                a = 0;
            }

            var c = sumY - a * sumX;

            // With empty input, n is 0, so b is 0/0 = NaN.
            b = c / n;
        }

        /// <summary>
        /// Evaluates the plane xa·x + ya·y + b, the form whose coefficients
        /// ComputePlaneApproximation produces.
        /// </summary>
        public static double Plane(double x, double y, double xa, double ya, double b)
        {
            return xa * x + ya * y + b;
        }
        /// <summary>
        /// Expects population statistics from FromSample over the same sample, so that the 1/n
        /// scaling here matches theirs and the result lies in [−1, 1]. An empty sample gives NaN.
        /// </summary>
        public static double CptCorrelationCoeffeicient(IEnumerable<DepthQcPair> sample, StatisticalProperties depthProps, StatisticalProperties qcProps)
        {
            var n = 0d;
            var sum = 0d;

            foreach (var pair in sample)
            {
                n++;
                sum += (pair.Depth - depthProps.Mean) * (pair.Qc - qcProps.Mean);
            }

            return sum / n / depthProps.Stdev / qcProps.Stdev;
        }

        // Глубины первого и второго набора д.б. соответственно равны, на это не проверяем - ниже это
        // важно
        public static double PearsonCoefficient(IEnumerable<double> xs, IEnumerable<double> ys)
        {
            // Together with the loop below, each input is enumerated three times (twice inside
            // FromSample), so deferred inputs are re-evaluated.
            var stdevX = StatisticalProperties.FromSample(xs);
            var stdevY = StatisticalProperties.FromSample(ys);

            var n = 0d;
            var sum = 0d;
            var enumeratorX = xs.GetEnumerator();
            var enumeratorY = ys.GetEnumerator();

            // Pairs are formed by position, and the count n comes from xs alone.
            while (enumeratorX.MoveNext()) // Генерируем пары пока можно по одному из наборов
            {
                n++;
                enumeratorY.MoveNext();

                // Принимаем элементы для последовательностей X и Y в парах
                var x = enumeratorX.Current;
                var y = enumeratorY.Current;

                // Аккумулируем сумму произведений отклонений X и Y
                sum += (x - stdevX.Mean) * (y - stdevY.Mean);
            }

            // Covariance over n, divided by both population standard deviations.
            return sum / n / stdevX.Stdev / stdevY.Stdev;
        }

        /// <summary>
        /// Uses one set of statistics for both sequences, so both deviations are taken from
        /// props.Mean and the covariance is normalized by props.Stdev². LagPearsonSample_Final
        /// passes the statistics of the whole residual series here.
        /// </summary>
        public static double PearsonCoefficient(IEnumerable<double> xs, IEnumerable<double> ys,
            StatisticalProperties props)
        {
            var n = 0d;
            var sum = 0d;
            var enumeratorX = xs.GetEnumerator();
            var enumeratorY = ys.GetEnumerator();

            while (enumeratorX.MoveNext()) // Генерируем пары пока можно по одному из наборов
            {
                n++;
                enumeratorY.MoveNext();

                // Принимаем элементы для последовательностей X и Y в парах
                var x = enumeratorX.Current;
                var y = enumeratorY.Current;

                // Аккумулируем сумму произведений отклонений X и Y
                sum += (x - props.Mean) * (y - props.Mean);
            }

            var result = sum / n / props.Stdev / props.Stdev;

            // Only NaN is replaced by 0, which covers empty input or 0/0. A zero Stdev with a
            // non-zero sum still returns an infinity.
            if (!double.IsNaN(result))
            {
                return result;
            }

            return 0;
        }

        #endregion

        #endregion

        #region Алгоритм ACTS

        // Алгоритмы из ACTS для первого этапа обработки

        /// <summary>
        ///  Алгоритм вычисления средней линии для набора единичных реализаций в виде последовательности отсчетов.
        ///  Точки облака разбиваются на интервалы глубины шириной stride, для каждого интервала вычисляется
        ///  среднее значение Qc, которое относится к середине интервала.
        ///  Пустой интервал объединяется со следующим.
        /// </summary>
        /// <param name="cloud"></param>
        /// <param name="stride"></param>
        /// <returns></returns>
        public static IEnumerable<DepthQcPair> MeanLine(IEnumerable<DepthQcPair> cloud, double stride)
        {
            // The cloud is enumerated by Count, Min, Max and once more per interval. The whole
            // cloud is rescanned for each bin, so stride is expected to be positive for from to
            // move past max.
            if (cloud.Count() == 0)
            {
                yield break;
            }

            double min = cloud.Min(x => x.Depth);
            double max = cloud.Max(x => x.Depth);

            var from = min;
            var to = min + stride;
            while (from <= max)
            {
                IEnumerable<double> part = from x in cloud where x.Depth >= @from && x.Depth < to
                    select x.Qc;
                // Average returns NaN for an empty interval. In that case from stays put and only
                // to grows, which merges the empty bin into the next one. Example: depths {0, 0.5,
                // 2.5}, stride 1 gives [0,1) → (0.5, mean) and [1,2) empty, then [1,3) → (2, 2.5's
                // Qc), and then stops.
                var average = Average(part);

                if (!double.IsNaN(average))
                {
                    // Midpoint of the possibly merged interval, so output depths need not be
                    // evenly spaced.
                    var middle = from + (to - from) * 0.5;
                    yield return new DepthQcPair(middle, average);
                    from = to;
                }

                to += stride;
            }
        }


        /// <summary>
        /// В ходе получения корреляционной функции
        /// мы сравниваем исходный трендовый ряд со смещением одной из его частей;
        /// смещение мы эмулируем отбрасыванием первых элементов сравниваемой выборки
        /// </summary>
        /// <param name="cloud"></param>
        /// <param name="lagStride"></param>
        /// <param name="trendFunction"></param>
        /// <returns></returns>
        public static IEnumerable<LagPearsonPair> LagPearsonSample_Final(IEnumerable<DepthQcPair> cloud,
            double lagStride, DoubleToDoubleFunction trendFunction)
        {
            // Materialized once, because it is indexed repeatedly below. Mean-line depths increase
            // with the index, so the lags produced also increase, as NaiveFluctuationScale
            // requires.
            DepthQcPair[] meanLineArray = System.Linq.Enumerable.ToArray<DepthQcPair>(StatisticalProcessing.MeanLine(cloud, lagStride));
            if (meanLineArray.Length == 0)
            {
                yield break;
            }

            // Residuals of the mean line from the trend. Their whole-series mean and Stdev
            // normalize every lag.
            StatisticalProcessing.StatisticalProperties meanLineStdev =
                StatisticalProcessing.StatisticalProperties.FromSample(from p in meanLineArray
                    select p.Qc - trendFunction.Invoke(p.Depth));
            for (int i = 0; i < meanLineArray.Length; i++)
            {
                // The lag is the actual depth distance, which may differ from i·lagStride where
                // bins were merged.
                double lag = System.Math.Abs(meanLineArray[i].Depth - meanLineArray[0].Depth);

                // diffX holds the first n−i residuals, and diffY holds the last n−i, starting at
                // index i. Example with residuals r0…r4 and i = 2: diffX = r0,r1,r2 and diffY =
                // r2,r3,r4, and the lag is d2−d0.
                IEnumerable<double> diffX = from p in System.Linq.Enumerable.Take(meanLineArray, meanLineArray.Length - i)
                    select p.Qc - trendFunction.Invoke(p.Depth);

                IEnumerable<double> diffY =
                    from p in System.Linq.Enumerable.Take(System.Linq.Enumerable.Skip(meanLineArray, i), meanLineArray.Length - i)
                    select p.Qc - trendFunction.Invoke(p.Depth);

                // Lag zero is set to exactly 1 without computing. The last i compares a single
                // pair.
                double pearson =
                    lag == 0
                        ? 1
                        : StatisticalProcessing.PearsonCoefficient(diffX, diffY, meanLineStdev);
                yield return new LagPearsonPair(lag, pearson);

            }
        }


        #endregion

        #region Вторичные вспомогательные функции

        /// <summary>
        /// Вычисление среднего значения данных, хранящихся в перечислимом
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static double Average(IEnumerable<double> source)
        {
            double amount = 0;
            double summ = 0;
            foreach (double item in source)
            {
                amount++;
                summ += item;
            }

            return summ / amount;
        }
        /// <summary>
        ///  Индекс первого элемента, удовлетворяющего условию;
        ///  если такого нет - индекс последнего элемента
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source"></param>
        /// <param name="predicate"></param>
        /// <returns></returns>
        private static int FirstIndex<T>(IEnumerable<T> source, Predicate<T> predicate)
        {
            var index = 0;
            foreach (var item in source)
            {
                if (predicate(item))
                {
                    return index;
                }

                index++;
            }

            return index - 1;
        }

        /// <summary>
        /// No match returns 0, the same as a match only at the first element. An empty source also
        /// returns 0.
        /// </summary>
        private static int LastIndex<T>(IEnumerable<T> source, Predicate<T> predicate)
        {
            var lastIndex = 0;
            var index = 0;
            foreach (var item in source)
            {
                if (predicate(item))
                {
                    lastIndex = index;
                }

                index++;
            }

            return lastIndex;
        }
        #endregion

        /// <summary>
        /// One point of a correlation function: a depth distance and the correlation coefficient at
        /// that distance.
        /// </summary>
        public struct LagPearsonPair
        {
            public double Lag;
            public double Pearson;

            public LagPearsonPair(double lag, double pearson)
            {
                Lag = lag;
                Pearson = pearson;
            }
        }


        #region Naive and practice Fluctuation scale computation

        /// <summary>
        /// Вычисление характерного расстояния изменчивости
        /// Функция:
        /// Принимает автокорреляционную функцию, состоящую из пар (∆h; t)
        /// В корреляционной функции отступы расположены по возрастанию. Находится первый отступ с отрицательной
        /// корреляцией, итоговым значением становится середина между ним и предыдущим отступом
        /// </summary>
        /// <param name="autocorrelation"></param>
        /// <returns></returns>
        public static double NaiveFluctuationScale(IEnumerable<LagPearsonPair> autocorrelation)
        {
            var prevLag = 0d;
            foreach (var pair in autocorrelation)
            {
                if (pair.Pearson < 0)
                {
                    return prevLag + (pair.Lag - prevLag) * 0.5;
                }

                prevLag = pair.Lag;
            }

            // Empty input, or no negative correlation, gives +∞.
            return Double.PositiveInfinity;
        }
        #endregion

        #region R^2 - from ACTS second-step

        /// <summary>
        /// 1 − SSres/SStot, with SStot measured from the supplied mean rather than one computed
        /// here. If every Qc equals that mean, the division is by zero.
        /// </summary>
        public static double RSqr(IEnumerable<DepthQcPair> cloud, double mean, DoubleToDoubleFunction approximation)
        {
            var diffArr = 0d;
            var meanDiffArr = 0d;
            foreach (var pair in cloud)
            {
                var diff = pair.Qc - approximation.Invoke(pair.Depth);
                var meanDiff = pair.Qc - mean;

                diffArr += diff * diff;
                meanDiffArr += meanDiff * meanDiff;
            }

            return 1 - diffArr / meanDiffArr;
        }
        #endregion

        #region ACTS Second stage

        // Алгоритмы ACTS для второго этапа обработки

        #region Вычисление одной единичной реализации

        public static IEnumerable<DepthQcPair> GenerateRandomField(IEnumerable<DepthQcPair> cloud,
            DoubleToDoubleFunction trendFunc, int generationsCount, double sof, Action<double[,], double[,]> matrixFiller)
        {
            // Deferred query; FromSample enumerates it twice, calling trendFunc on every point
            // each time.
            var initialDiffs = from p in cloud
                select p.Qc - trendFunc.Invoke(p.Depth);
            var properties = StatisticalProperties.FromSample(initialDiffs);
            double mean = properties.Mean;
            double stdev = properties.Stdev;

            // Sorted distinct depths with midpoints inserted. Example: depths {3,1,2,2} give 1,
            // 1.5, 2, 2.5, 3, so n = 5 (2m−1 for m distinct depths).
            var sequence = SequenceWithMiddlePoints((from p in cloud
                select p.Depth).Distinct().OrderBy(z => z)).ToArray();
            int n = sequence.Length;

            // A fixed seed makes each enumeration repeat the same values. secondGeneration carries
            // the spare Box–Muller value across fills, so with an odd n it spills into the next
            // realization.
            var random = new Random(1337);
            double? secondGeneration = null;

            var residuumMatrix = new double[n, n];
            // Build Snx
            for (int i = 0; i < n; i++)
            {
                for (int j = 0; j < n; j++)
                {
                    // Snx(0) = 1 on the diagonal, and the matrix is symmetric because the lag is
                    // absolute.
                    var lag = Math.Abs(sequence[j] - sequence[i]);
                    var snxValue = Snx(lag, sof);
                    residuumMatrix[i, j] = snxValue;
                }
            }

            // Lower factor L with L·Lᵀ ≈ the correlation matrix, so L·g turns independent normals
            // into normals with that correlation.
            var choleskyMatrix = Cholesky(residuumMatrix);
            var gVector = new double[n];

            // Receives the same array instances used below, before the first realization.
            matrixFiller(residuumMatrix, choleskyMatrix);

            // 4. Выполняется нужное количество генераций
            for (var generations = 0; generations < generationsCount; generations++)
            {
                // 1. Заполняется вектор g размерности N вероятностными независимыми значениями Z
                FillWithRandomValues(gVector, random, ref secondGeneration);

                // 2. По этому вектору вычисляется вектор Y = L * g, где L - разложение Холецкого
                var yVector = Dot(choleskyMatrix, gVector).ToArray();
                var depthIndex = 0;
                foreach (var y in yVector)
                {
                    // 3. Полученное значение приводится к масштабу выборки и добавляется к значению тренда
                    // для заданной глубины
                    var depth = sequence[depthIndex];


                    // Each y has unit variance because the diagonal is 1, so this rescales it to
                    // the residual mean and Stdev.
                    var randomGroundValue = stdev * y + mean;
                    var hillFromGround = trendFunc.Invoke(depth);
                    var pair = new DepthQcPair(depth,
                        hillFromGround + randomGroundValue);
                    yield return pair;
                    depthIndex++;
                }
            }
        }

        #endregion

        #region Линейная алгебра

        /// <summary>
        /// Fills row by row, columns 0..i, so every element that CholeskyElement reads is already
        /// computed. The upper triangle stays zero. Example: [[1,ρ],[ρ,1]] gives L00 = 1, L10 = ρ
        /// and L11 = √(1−ρ²).
        /// </summary>
        private static double[,] Cholesky(double[,] source)
        {
            var rowsCount = source.GetLength(0);
            var result = new double[rowsCount, rowsCount];

            // Итерируемся по строкам матрицы
            for (var i = 0; i < rowsCount; i++)
            {
                for (var j = 0; j <= i; j++)
                {
                    var prod = CholeskyElement(source, result, i, j);
                    // A NaN comes from the square root of a negative difference, where the matrix
                    // is not positive definite, and is stored as 0.
                    result[i, j] = double.IsNaN(prod) ? 0 : prod;
                }
            }

            return result;
        }

        private static double CholeskyElement(double[,] source, double[,] destination, int row, int column)
        {
            var sum = 0d;
            // The k = column term reads destination[row, column], which is still the array's
            // initial 0 at this point, so including it adds nothing.
            for (var k = 0; k <= column; k++)
            {
                sum += destination[row, k] * destination[column, k];
            }

            var difference = source[row, column] - sum;
            if (row != column)
            {
                // Вычислен элемент, лежащий под диагональю
                var treeDiagonalPart = 1 / destination[column, column] * difference;
                return treeDiagonalPart;
            }

            // Выбран элемент диагонали, вычисляем его.
            var diagonalPart = Math.Sqrt(difference);
            return diagonalPart;
        }

        #region Генерация случайных чисел

        private static void FillWithRandomValues(double[] vector, Random random, ref double? secondGeneration)
        {
            for (var i = 0; i < vector.Length; i++)
            {
                vector[i] = RandomStandardNormal(random, ref secondGeneration);
            }
        }

        /// <summary>
        /// Box–Muller: one call produces two independent N(0,1) values. It returns the first and
        /// stores the second for the next call.
        /// </summary>
        private static double RandomStandardNormal(Random random, ref double? secondGeneration)
        {
            if (secondGeneration != null)
            {
                var returnValue = (double)secondGeneration;
                secondGeneration = null;
                return returnValue;
            }

            // NextDouble is in [0,1), so u lies in (0,1] and Log(u) is never evaluated at 0.
            var u = 1 - random.NextDouble();
            var v = 1 - random.NextDouble();
            var r = Math.Sqrt(-2 * Math.Log(u));
            var theta = 2 * Math.PI * v;
            var z1 = r * Math.Cos(theta);
            var z2 = r * Math.Sin(theta);
            secondGeneration = 0 + 1 * z2;
            return 0 + 1 * z1;
        }
        #endregion

        /// <summary>
        /// Treats the matrix as square: both loops use the row count, so the vector needs at least
        /// that many elements. Deferred; the caller materializes it with ToArray.
        /// </summary>
        private static IEnumerable<double> Dot(double[,] matrix, double[] vector)
        {
            var rowsCount = matrix.GetLength(0);
            for (var j = 0; j < rowsCount; j++)
            {
                var dotProduct = 0d;
                for (var i = 0; i < rowsCount; i++)
                {
                    dotProduct += matrix[j, i] * vector[i];
                }

                yield return dotProduct;
            }
        }

        #region Вспомогательные алгоритмы для второго этапа

        /// <summary>
        /// The source is enumerated by Count, First and Skip, so a deferred OrderBy query is re-run
        /// each time. One value yields just itself, and m values yield 2m−1.
        /// </summary>
        private static IEnumerable<double> SequenceWithMiddlePoints(IEnumerable<double> source)
        {
            if (source.Count() == 0)
            {
                yield break;
            }

            var previous = source.First();
            yield return previous;

            foreach (var next in source.Skip(1))
            {
                yield return previous + (next - previous) * 0.5;
                yield return next;
                previous = next;
            }
        }
        #endregion

        #endregion

        #region Корреляционные функции

        /// <summary>
        /// All five correlation functions equal 1 at lag 0. Snx is the one GenerateRandomField
        /// uses. Example: lag = sof/2 gives e^−1 ≈ 0.368.
        /// </summary>
        public static double Snx(double lag, double sof)
        {
            return Math.Exp(-2 * lag / sof);
        }

        public static double Sqx(double lag, double sof)
        {
            return Math.Exp(-Math.PI * lag * lag / sof / sof);
        }

        public static double Csx(double lag, double sof)
        {
            // Can go negative: the cosine changes sign once lag/sof exceeds π/2.
            var kex = lag / sof;
            return Math.Exp(-kex) * Math.Cos(kex);
        }

        public static double Smk(double lag, double sof)
        {
            var kex = 4 * lag / sof;
            return Math.Exp(-kex) * (1 + kex);
        }

        public static double Bin(double lag, double sof)
        {
            // Falls linearly from 1 to 0 at lag = sof and is 0 beyond. Example: lag = sof/4 gives
            // 0.75.
            return lag <= sof ? 1 - lag / sof : 0;
        }
        #endregion

        #region Двумерное случайное поле

        public static void ComputePlaneApproximation(IEnumerable<double> xs, IEnumerable<double> ys,
            IEnumerable<double> fs, out double xa, out double ya, out double b)
        {
            // fs is enumerated by both fits and by Average. If all xs are equal, xa becomes 0 and
            // bForX becomes the mean of fs, so b reduces to bForY.
            double bForX;
            ComputeLinearApproximation_Temp(xs, fs, out xa, out bForX);

            double bForY;
            ComputeLinearApproximation_Temp(ys, fs, out ya, out bForY);

            // Each slope comes from its own one-variable fit; both intercepts contain the mean
            // level, so it is subtracted once after adding them.
            b = bForX + bForY - Average(fs);
        }

        public static double Snx2D(double lagX, double lagY, double sofX, double sofY)
        {
            // Equals Snx(lagX, sofX)·Snx(lagY, sofY), the product of the two one-axis
            // correlations.
            return Math.Exp(-2 * lagX / sofX) * Math.Exp(-2 * lagY / sofY);
        }


        /// <summary>
        /// A Qc value at a point (X, Y) of a plane.
        /// </summary>
        public struct QcOnPlane
        {
            public double X;
            public double Y;
            public double Qc;

            public QcOnPlane(double x, double y, double qc)
            {
                X = x;
                Y = y;
                Qc = qc;
            }
        }

        private static void FindGridParameters(IEnumerable<double> xs, IEnumerable<double> ys, double stride,
            out int xCount, out int yCount, out double minX, out double minY)
        {
            // Pads the bounds by one stride on each side. Each input is enumerated twice, and LINQ
            // Min throws InvalidOperationException on an empty sequence of double.
            minX = xs.Min() - stride;
            minY = ys.Min() - stride;
            var maxX = xs.Max() + stride;
            var maxY = ys.Max() + stride;
            // Node count covering the padded span. Example: xs from 0 to 10 with stride 2 gives
            // minX −2 and span 14, so 1 + 7 = 8 nodes: −2, 0, …, 12.
            xCount = 1 + Convert.ToInt32(Math.Ceiling((maxX - minX) / stride));
            yCount = 1 + Convert.ToInt32(Math.Ceiling((maxY - minY) / stride));
        }
        #endregion

        #endregion
    }
}
