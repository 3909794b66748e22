using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Text;
using System.Threading.Tasks;
using dorvatra;
using dorvatra.models;

namespace dorvatra.computing
{
    // Inside the namespace, so that ValueTuple here is framework's and not System.ValueTuple.
    using dorvatra.framework;

    /// <summary>
    /// An instance is bound to one fixed array of test places: the row index of PivotValues and
    /// ResidualsCloud, the bit index of SelectedTestPlacesMask and the index into XsByTestPlace and
    /// YsByTestPlace all refer to the same position in AllTestPlaces, so that array must not be
    /// reordered after construction.
    /// </summary>
    public class GaussianField
    {
        /// <summary>
        /// Chooses what ResidualsFlatSorted collects, and through it ResidualsMean, ResidualsStdev
        /// and every normalization: Cloud takes each non-NaN residual of each selected test place
        /// in the depth window, MeanLine takes one residual per depth from the averaged profile.
        /// The constructor selects MeanLine.
        /// </summary>
        public enum ResidualsSource
        {
            Cloud,
            MeanLine
        }
        /// <summary>
        /// A normalized residual placed in space, produced by NormalizedResidualCloud3D and handed
        /// to FillCovarianceMatrix3D.
        /// </summary>
        public struct Point3DWithValue
        {
            public double X;
            public double Y;
            /// <summary>
            /// Set to the depth index times VerticalStride, not to the depth value stored in
            /// Depths.
            /// </summary>
            public double Z;
            /// <summary>
            /// The residual divided by ResidualsStdev.
            /// </summary>
            public double Value;
        }

        public readonly TestPlace[] AllTestPlaces;
        /// <summary>
        /// Greatest GetTestDepth over all test places, including unselected ones; it is the default
        /// MaxZ and the value that SofZ and the horizontal semi-lengths return when the correlation
        /// never falls to zero or below.
        /// </summary>
        public readonly double DeepestZ;
        /// <summary>
        /// Filled once in the constructor in AllTestPlaces order; the grid deductions read these
        /// arrays instead of the test place objects.
        /// </summary>
        public readonly double[] XsByTestPlace;
        public readonly double[] YsByTestPlace;

        /// <summary>
        /// When true, GetValueAtDepth reads the layer parameter named by FieldParameterMnemonics;
        /// when false it looks up a characteristic method by FieldCharId and the layer's soil type
        /// class and evaluates the layer with that method instead.
        /// </summary>
        public readonly Input<bool> FieldPropertyIsParameter = new Input<bool>(true);
        public readonly Input<int> FieldCharId = new Input<int>(-1);
        /// <summary>
        /// One bit per test place, all set at construction. A cleared bit drops that test place
        /// from the trend fit, the means, the residual lists, the grids and the error pairs, while
        /// PivotValues still holds every row, so toggling a bit never changes the table's shape.
        /// </summary>
        public readonly Input<BitArray> SelectedTestPlacesMask;
        public readonly Input<string> FieldParameterMnemonics;
        /// <summary>
        /// Depth window bounds; MinDepthIndex and MaxDepthIndex turn them into inclusive indices
        /// into Depths, and VerticalStridesCount divides their span into slabs. SetMinMaxDepths
        /// sets both from two values given in either order.
        /// </summary>
        public readonly Input<double> MinZ;
        public readonly Input<double> MaxZ;
        /// <summary>
        /// Fitted to the selected (depth, value) points to produce TrendFunction; the constructor
        /// sets a LinearApproximation.
        /// </summary>
        public readonly Input<Approximation> Approximation;
        public readonly Input<int> HistogramBarsCount;
        /// <summary>
        /// Horizontal grid origin and desired end. The cell count is rounded up, so the grid can
        /// extend past the desired end: start 0, end 10 and stride 3 give ceil(3.33) = 4 cells
        /// covering 0 to 12.
        /// </summary>
        public readonly Input<double> XGridStart = new Input<double>(0);
        public readonly Input<double> DesiredXGridEnd = new Input<double>(10);
        public readonly Input<double> YGridStart = new Input<double>(0);
        public readonly Input<double> DesiredYGridEnd = new Input<double>(10);
        /// <summary>
        /// Cell size shared by the X and Y axes; it also sets the bin width used when estimating
        /// SofX and SofY.
        /// </summary>
        public readonly Input<double> HorizontalGridStride = new Input<double>(1);
        public readonly Input<ResidualsSource> SelectedResidualsSource;
        /// <summary>
        /// Extra depths inserted between each pair of neighbouring measured depths in ZsForField;
        /// RandomVector draws this many unconstrained normals before each constrained entry, and
        /// ExpectedGotPairsZ steps through FieldZ by this value plus one.
        /// </summary>
        public readonly Input<int> AmountOfInterpolatedPointsBetweenTwoMeasuredDepths = new Input<int>(2);
        /// <summary>
        /// Third argument of MathEx.Lerp in the random-vector deductions, placed after the free
        /// normal sample and the value that would reproduce the observed residual.
        /// </summary>
        public readonly Input<double> PerfectionFactor = new Input<double>(1);
        /// <summary>
        /// Each random-vector deduction builds a new Random from this seed, so identical inputs
        /// yield identical vectors, and the 1D, 2D and 3D vectors all start from the same sequence.
        /// </summary>
        public readonly Input<int> RandomGeneratorSeed;
        /// <summary>
        /// Thickness of the vertical slabs of the 3D grid; it also scales the depth index into Z in
        /// NormalizedResidualCloud3D and sets the depth at which Field3D samples the trend.
        /// </summary>
        public readonly Input<double> VerticalStride = new Input<double>(1);
        /// <summary>
        /// Only the 1D CovarianceMatrix passes this function to its fill routine; the 2D and 3D
        /// fill calls do not receive it.
        /// </summary>
        public readonly Input<CorrelationFunctions.CorrelationFunction1D> AutocorrelationFunction = new Input<CorrelationFunctions.CorrelationFunction1D>(new CorrelationFunctions.CorrelationFunction1D(CorrelationFunctions.Snx));

        /// <summary>
        /// Inclusive bounds of the depth window as indices into Depths. MinDepthIndex can end up
        /// greater than MaxDepthIndex, e.g. Depths [1, 2, 3.5] with MinZ 1.5 and MaxZ 1.8 give 1
        /// and 0, and then every window loop runs zero times.
        /// </summary>
        public readonly Output<int> MinDepthIndex;
        public readonly Output<int> MaxDepthIndex;

        /// <summary>
        /// Per-depth mean over selected test places across all of Depths, not only the window, with
        /// gaps filled by linear prediction.
        /// </summary>
        public readonly Output<double[]> MeanValues;
        /// <summary>
        /// Depth-to-value trend fitted to the selected points in the window.
        /// </summary>
        public readonly Output<DoubleToDoubleFunction> TrendFunction;
        /// <summary>
        /// TrendFunction evaluated at each depth inside the window, NaN outside it.
        /// </summary>
        public readonly Output<double[]> TrendValues;
        /// <summary>
        /// Pivot value minus trend value for each selected test place at each window depth.
        /// </summary>
        public readonly Output<double[,]> ResidualsCloud;
        /// <summary>
        /// MeanValues minus TrendValues per depth within the window.
        /// </summary>
        public readonly Output<double[]> ResidualsMeanLine;
        /// <summary>
        /// Ascending residuals drawn from the source chosen by SelectedResidualsSource; the base of
        /// ResidualsMean and ResidualsStdev.
        /// </summary>
        public readonly Output<List<double>> ResidualsFlatSorted;
        /// <summary>
        /// Generated residuals of FieldZ_Residuals divided by ResidualsStdev and sorted, for
        /// comparison with NormalizedResidualsFlatSorted.
        /// </summary>
        public readonly Output<List<double>> ResidualsFlatSorted_AfterGeneration;
        /// <summary>
        /// ResidualsFlatSorted divided by ResidualsStdev, still ascending.
        /// </summary>
        public readonly Output<List<double>> NormalizedResidualsFlatSorted;
        /// <summary>
        /// Ascending distinct depths over all test places; the column axis of every depth table.
        /// </summary>
        public readonly Output<double[]> Depths;

        /// <summary>
        /// Rows follow AllTestPlaces and columns follow Depths; a cell is NaN when that test place
        /// has no layer lying exactly at that depth.
        /// </summary>
        public readonly Output<double[,]> PivotValues;

        /// <summary>
        /// Mean and population deviation of every non-NaN pivot value of the selected test places
        /// inside the window.
        /// </summary>
        public readonly Output<double> Mean;
        public readonly Output<double> Stdev;
        /// <summary>
        /// Mean and population deviation of ResidualsFlatSorted; most later steps divide by
        /// ResidualsStdev to normalize and multiply by it to restore scale.
        /// </summary>
        public readonly Output<double> ResidualsMean;
        public readonly Output<double> ResidualsStdev;
        /// <summary>
        /// Entry i is the Pearson autocorrelation of ResidualsMeanLine at a lag of i depth-index
        /// steps inside the window; entry 0 is fixed at 1.
        /// </summary>
        public readonly Output<List<double>> EmpiricalAutocorrelation;
        /// <summary>
        /// Coefficient of determination of TrendValues against the selected pivot values in the
        /// window.
        /// </summary>
        public readonly Output<double> RSqr;

        public readonly Output<double> SofZ;   // Autocorrelation Semi-Length for Z dimension

        public readonly Output<double> SofX;   // Autocorrelation Semi-Length for X dimension
        public readonly Output<double> SofY;   // Autocorrelation Semi-Length for Y dimension

        /// <summary>
        /// Square covariance of the depths in ZsForField and its Cholesky factor, each with side
        /// ZsForField.Count.
        /// </summary>
        public readonly Output<WrapperAroundArrayThatInterpretsItAsMatrix> CovarianceMatrix;
        public readonly Output<WrapperAroundArrayThatInterpretsItAsMatrix> CholeskyMatrix;
        /// <summary>
        /// Standard-normal vector aligned with ZsForField, with the entries at measured depths
        /// solved so that the generated residual reproduces the observed one.
        /// </summary>
        public readonly Output<List<double>> RandomVector;
        /// <summary>
        /// CholeskyMatrix times RandomVector: correlated normalized residuals along ZsForField.
        /// </summary>
        public readonly Output<List<double>> CholeskyDotRandom;
        /// <summary>
        /// Sorted copy of RandomVector.
        /// </summary>
        public readonly Output<List<double>> RandomVector_Sorted;
        /// <summary>
        /// Generated value at each ZsForField depth: trend plus denormalized residual.
        /// </summary>
        public readonly Output<List<double>> FieldZ;
        /// <summary>
        /// CholeskyDotRandom scaled back by ResidualsStdev and shifted by ResidualsMean.
        /// </summary>
        public readonly Output<List<double>> FieldZ_Residuals;

        //Approximation
        public readonly Output<int> HorizontalGridStridesCountX;
        /// <summary>
        /// Number of grid cells along X and Y, each the span divided by HorizontalGridStride and
        /// rounded up.
        /// </summary>
        public readonly Output<int> HorizontalGridStridesCountY;
        /// <summary>
        /// Number of vertical slabs: the MinZ to MaxZ span divided by VerticalStride, rounded up.
        /// </summary>
        public readonly Output<int> VerticalStridesCount;
        /// <summary>
        /// Covariance between every pair of plan-grid cells and its Cholesky factor; a 10 by 10
        /// grid gives a side of 100 and 10,000 entries.
        /// </summary>
        public readonly Output<WrapperAroundArrayThatInterpretsItAsMatrix> CovarianceMatrix2D;
        public readonly Output<WrapperAroundArrayThatInterpretsItAsMatrix> CholeskyMatrix2D;
        /// <summary>
        /// One normalized target per plan cell in X-major order, NaN for cells that hold no
        /// selected test place.
        /// </summary>
        public readonly Output<List<double>> DesiredRandomValues2D;
        /// <summary>
        /// Plan-grid counterpart of RandomVector.
        /// </summary>
        public readonly Output<List<double>> RandomVector2D;
        public readonly Output<List<double>> CholeskyDotRandom2D;
        /// <summary>
        /// Plan-grid realization: denormalized residual plus the overall Mean, with RowsCount X
        /// cells by ColsCount Y cells.
        /// </summary>
        public readonly Output<WrapperAroundArrayThatInterpretsItAsMatrix> Field2D;

        /// <summary>
        /// Depth positions of the 1D field: each measured depth in the window plus the interpolated
        /// ones between them.
        /// </summary>
        public readonly Output<List<double>> ZsForField;

        public readonly Output<List<Point3DWithValue>> NormalizedResidualCloud3D;
        /// <summary>
        /// Cell count of the 3D grid (X times Y times slabs), FakeElementsCount3D, and their sum,
        /// which sizes the 3D matrices and vectors.
        /// </summary>
        public readonly Output<int> RealElementsCount3D;
        public readonly Output<int> FakeElementsCount3D;
        public readonly Output<int> TotalElementsCount3D;
        /// <summary>
        /// 3D counterparts of the covariance matrix, its Cholesky factor and the random vectors,
        /// each indexed in the cell order X, then Y, then slab.
        /// </summary>
        public readonly Output<WrapperAroundArrayThatInterpretsItAsMatrix> CovarianceMatrix3D;
        public readonly Output<WrapperAroundArrayThatInterpretsItAsMatrix> CholeskyMatrix3D;
        public readonly Output<List<double>> RandomVector3D;
        public readonly Output<List<double>> CholeskyDotRandom3D;
        /// <summary>
        /// Normalized per-cell targets for the 3D grid; NaN marks an unconstrained cell.
        /// </summary>
        public readonly Output<List<double>> DesiredRandomValues3D;
        /// <summary>
        /// One xLen by yLen array per vertical slab, top slab first.
        /// </summary>
        public readonly Output<List<double[,]>> Field3D;

        /// <summary>
        /// Pairs of measured pivot value and FieldZ value at the same depth, fed to every function
        /// in ErrorMetrics.AllDefinedFunctions.
        /// </summary>
        public readonly Output<List<ErrorMetrics.ExpectedGotPair>> ExpectedGotPairsZ;
        public readonly Output<Dictionary<ErrorMetrics.ErrorMetricsFunction, double>> ErrorMetricsZ;

        /// <summary>
        /// Bartlett test scores of a residual profile against shifted copies of itself, for the
        /// measured residuals and for the generated ones.
        /// </summary>
        public readonly Output<List<double>> BartlettProfile;
        public readonly Output<List<double>> BartlettProfileField;
        public int TestPlacesCount { get { return AllTestPlaces.Length; } }

        /// <summary>
        /// Each Output below gets a lambda that reads other members only when it runs, so a node
        /// may refer to a field assigned further down, such as ResidualsMeanLine used by
        /// ResidualsFlatSorted, as long as it is not evaluated before the constructor finishes.
        /// </summary>
        public GaussianField(TestPlace[] testPlaces)
        {
            AllTestPlaces = testPlaces;
            // An empty array is rejected before DeepestZ is computed, since Max over an empty
            // sequence throws.
            if (AllTestPlaces.Length == 0)
                throw new MethodInapplicableException("В проекте нет подходящих выработок.");

            DeepestZ = AllTestPlaces.Max(t => t.GetTest().GetTestDepth());
            XsByTestPlace = AllTestPlaces.Select(t => t.x).ToArray();
            YsByTestPlace = AllTestPlaces.Select(t => t.y).ToArray();
            // Inputs whose defaults depend on the test places are created here: MaxZ starts at
            // DeepestZ so the whole depth range is inside the window, and the mask starts with
            // every bit set.
            MinZ = new Input<double>(0);
            MaxZ = new Input<double>(DeepestZ);
            SelectedTestPlacesMask = new Input<BitArray>(new BitArray(AllTestPlaces.Length, true));
            FieldParameterMnemonics = new Input<string>("qc");
            Approximation = new Input<Approximation>(new LinearApproximation());
            HistogramBarsCount = new Input<int>(12);
            SelectedResidualsSource = new Input<ResidualsSource>(ResidualsSource.MeanLine);
            RandomGeneratorSeed = new Input<int>(1337);

            // Collects the depths of every test place, selected or not, so the column set does not
            // change with the selection. Example: depths {1, 2} and {2, 3.5} give [1, 2, 3.5].
            Depths = Output<double[]>.Cached(
                new Output<double[]>.Deduction(gate => AllTestPlaces.SelectMany(t => t.depths)
                    .Distinct()
                    .OrderBy(z => z)
                    .ToArray()),
                InvalidationStrategy.Always
            );

            // Empty starting buffer; its zero column count forces a fresh array on the first run
            // unless Depths is empty.
            var dummy = new double[0, 0];
            PivotValues = Output<double[,]>.CachedInBuffer(
                dummy,
                new Output<double[,]>.DeductionWithBuffer((gate, buffer) =>
                {
                    var parameterMnemonics = gate.Get(FieldParameterMnemonics);
                    var charId = gate.Get(FieldCharId);
                    var propIsParam = gate.Get(FieldPropertyIsParameter);
                    var depths = gate.Get(Depths);
                    // Reuses the previous array when the depth count matches; the row count never
                    // changes because AllTestPlaces is fixed. Every cell is rewritten below, so no
                    // stale value survives.
                    var result = depths.Length == buffer.GetLength(1) ? buffer : new double[AllTestPlaces.Length, depths.Length];
                    // One task per test place, each writing only its own row, so no two tasks
                    // touch the same cell.
                    var tasks = new Task[AllTestPlaces.Length];
                    for (int testIndex = 0; testIndex < AllTestPlaces.Length; testIndex++)
                    {
                        // A for-loop variable is shared across iterations, so each task needs its
                        // own copy of the index or it could read a later value.
                        var currentTestIndex = testIndex;
                        // The layer list is fetched on the calling thread before the task starts.
                        var layers = AllTestPlaces[currentTestIndex].GetTest().layers;
                        tasks[currentTestIndex] = Task.Run(() =>
                        {
                            for (int depthIndex = 0; depthIndex < depths.Length; depthIndex++)
                            {
                                // The gate values were read once above and are captured here, so
                                // the tasks do not call into the gate.
                                result[currentTestIndex, depthIndex] = GetValueAtDepth(AllTestPlaces[currentTestIndex], layers, depths[depthIndex], parameterMnemonics, charId, propIsParam);
                            }
                        });
                    }
                    // Waits for every row before the table is returned; an exception thrown inside
                    // a task surfaces here wrapped in an AggregateException.
                    Task.WaitAll(tasks);
                    return result;
                })
            );

            // Index of the first depth not below MinZ. Example: Depths [1, 2, 3.5] with MinZ 1.5
            // give 1; MinZ 10 passes every depth and returns the last index, 2.
            MinDepthIndex = Output<int>.Cached(
                new Output<int>.Deduction(gate =>
                {
                    double minZ = gate.Get(MinZ);
                    double[] depths = gate.Get(Depths);
                    int depthIndex = 0;
                    while (depths[depthIndex] < minZ)
                    {
                        depthIndex++; // On exit guarantees depths[depthIndex] >= minZ
                        // Every depth is below MinZ, so the last index is returned instead of one
                        // past the end.
                        if (depthIndex == depths.Length)
                            return depthIndex - 1; // Or maximum
                    }
                    return depthIndex;
                }),
                InvalidationStrategy.OnlyIfValueChanged
            );

            // Index of the last depth not above MaxZ, scanning down from the deepest. Example:
            // Depths [1, 2, 3.5] with MaxZ 3 give 1; MaxZ 0.5 passes every depth and returns 0.
            MaxDepthIndex = Output<int>.Cached(
                new Output<int>.Deduction(gate =>
                {
                    double maxZ = gate.Get(MaxZ);
                    double[] depths = gate.Get(Depths);
                    int depthIndex = depths.Length - 1;
                    while (depths[depthIndex] > maxZ)
                    {
                        depthIndex--;
                        if (depthIndex == -1)
                            return 0;
                    }
                    return depthIndex;
                }),
                InvalidationStrategy.OnlyIfValueChanged
            );

            // Fits the Approximation to every non-NaN (depth, value) pair of the selected test
            // places inside the window.
            TrendFunction = Output<DoubleToDoubleFunction>.Cached(
                new Output<DoubleToDoubleFunction>.Deduction(gate =>
                {
                    var approximation = gate.Get(Approximation);
                    // YieldSelectedPoints is an iterator, so its gate reads and its loop run only
                    // while ComputeOptimal enumerates the points.
                    var points = YieldSelectedPoints(gate);
                    return approximation.ComputeOptimal(points);
                }),
                InvalidationStrategy.Always
            );

            var emptyDoubleArray = new double[0];
            TrendValues = Output<double[]>.CachedInBuffer(
                emptyDoubleArray,
                new Output<double[]>.DeductionWithBuffer((gate, buffer) =>
                {
                    var trendFunction = gate.Get(TrendFunction);
                    var depths = gate.Get(Depths);
                    var minDepthIndex = gate.Get(MinDepthIndex);
                    var maxDepthIndex = gate.Get(MaxDepthIndex);
                    // Reuses the buffer when its length matches Depths; every entry is rewritten
                    // below, with NaN outside the window.
                    var result = depths.Length == buffer.Length ? buffer : new double[depths.Length];
                    // Nothing to fill when Depths is empty.
                    if (result.Length == 0) return result;
                    for (int i = 0; i < minDepthIndex; i++)
                    {
                        result[i] = double.NaN;
                    }
                    for (int i = minDepthIndex; i <= maxDepthIndex; i++)
                    {
                        // The trend is evaluated at the actual depth value, not at the index.
                        result[i] = trendFunction(depths[i]);
                    }
                    for (int i = maxDepthIndex + 1; i < depths.Length; i++)
                    {
                        result[i] = double.NaN;
                    }
                    return result;
                })
            );

            // Averages over cells rather than over test places, so a test place with more measured
            // depths weighs more. Example: one place with 2 and 4 and another with 9 give (2 + 4 +
            // 9) / 3 = 5.
            Mean = Output<double>.Cached(
                new Output<double>.Deduction(gate =>
                {
                    var minDepthIndex = gate.Get(MinDepthIndex);
                    var maxDepthIndex = gate.Get(MaxDepthIndex);
                    var depthsCount = GetDepthsCount(gate);
                    var pivotValues = gate.Get(PivotValues);
                    var divisor = 0d;
                    var total = 0d;
                    for (int testIndex = 0; testIndex < AllTestPlaces.Length; testIndex++)
                    {
                        if (!IsTestPlaceSelected(testIndex, gate))
                            continue;
                        for (int depthIndex = minDepthIndex; depthIndex <= maxDepthIndex; depthIndex++)
                        {
                            var value = pivotValues[testIndex, depthIndex];
                            if (double.IsNaN(value))
                                continue;
                            divisor++;
                            total += value;
                        }
                    }
                    // With no counted cell this is 0 / 0, which yields NaN.
                    return total / divisor;
                }),
                InvalidationStrategy.Always
            );

            // Population standard deviation around Mean over the same cells. Example: values 1 and
            // 3 around mean 2 give sqrt((1 + 1) / 2) = 1.
            Stdev = Output<double>.Cached(
                new Output<double>.Deduction(gate =>
                {
                    var minDepthIndex = gate.Get(MinDepthIndex);
                    var maxDepthIndex = gate.Get(MaxDepthIndex);
                    var depthsCount = GetDepthsCount(gate);
                    var pivotValues = gate.Get(PivotValues);
                    var mean = gate.Get(Mean);
                    var divisor = 0d;
                    var total = 0d;
                    for (int testIndex = 0; testIndex < AllTestPlaces.Length; testIndex++)
                    {
                        if (!IsTestPlaceSelected(testIndex, gate))
                            continue;
                        for (int depthIndex = minDepthIndex; depthIndex <= maxDepthIndex; depthIndex++)
                        {
                            var value = pivotValues[testIndex, depthIndex];
                            if (double.IsNaN(value))
                                continue;
                            var diff = value - mean;
                            divisor++;
                            total += diff * diff;
                        }
                    }
                    return Math.Sqrt(total / divisor);
                }),
                InvalidationStrategy.Always
            );

            var emptyDoubleArray2 = new double[0];
            // Builds the mean profile across all depths; a test place with no value at a depth
            // contributes MathEx.LinearPrediction from its own column instead, and is left out
            // when that prediction is NaN as well.
            MeanValues = Output<double[]>.CachedInBuffer(
                emptyDoubleArray2,
                new Output<double[]>.DeductionWithBuffer((gate, buffer) =>
                {
                    var selectedTestPlaces = gate.Get(SelectedTestPlacesMask);
                    var depths = gate.Get(Depths);
                    var pivotValues = gate.Get(PivotValues);
                    // Reuses the buffer when its length matches Depths; each entry is rewritten in
                    // the loop.
                    var result = depths.Length == buffer.Length ? buffer : new double[depths.Length];
                    for (int depthIndex = 0; depthIndex < depths.Length; depthIndex++)
                    {
                        double numerator = 0;
                        double denominator = 0;
                        for (int testPlaceIndex = 0; testPlaceIndex < TestPlacesCount; testPlaceIndex++)
                        {
                            if (!selectedTestPlaces[testPlaceIndex])
                                continue;
                            var actual = pivotValues[testPlaceIndex, depthIndex];
                            if (double.IsNaN(actual))
                            {
                                var predicted = MathEx.LinearPrediction(depths, depthIndex, pivotValues, testPlaceIndex);
                                if (!double.IsNaN(predicted))
                                {
                                    denominator ++;
                                    numerator += predicted;
                                }
                            }
                            else
                            {
                                denominator ++;
                                numerator += actual;
                            }
                        }
                        // A depth with no contribution divides 0 by 0 and stores NaN.
                        result[depthIndex] = numerator / denominator;
                    }
                    return result;
                })
            );

            // Computes 1 - SSres / SStot, where SSres sums squared differences between trend and
            // measurement and SStot sums squared differences between Mean and measurement over the
            // same cells. Example: measurements 1 and 3 with trend 1.5 and 2.5 give SSres 0.5,
            // SStot 2 and R² 0.75.
            RSqr = Output<double>.Cached(
                new Output<double>.Deduction(gate =>
                {
                    var minDepthIndex = gate.Get(MinDepthIndex);
                    var maxDepthIndex = gate.Get(MaxDepthIndex);
                    var pivotValues = gate.Get(PivotValues);
                    var trend = gate.Get(TrendValues);
                    var mean = gate.Get(Mean);
                    var selectedTestPlaces = gate.Get(SelectedTestPlacesMask);
                    var residualSquares = 0d;
                    var meanSquares = 0d;
                    for (int testIndex = 0; testIndex < TestPlacesCount; testIndex++)
                    {
                        if (!selectedTestPlaces[testIndex])
                            continue;
                        for (int depthIndex = minDepthIndex; depthIndex <= maxDepthIndex; depthIndex++)
                        {
                            var actual = pivotValues[testIndex, depthIndex];
                            if (double.IsNaN(actual))
                                continue;
                            var predicted = trend[depthIndex];
                            var residual = predicted - actual;
                            residualSquares += residual * residual;
                            var meanDiff = mean - actual;
                            meanSquares += meanDiff * meanDiff;
                        }
                    }
                    return 1 - residualSquares / meanSquares;
                }),
                InvalidationStrategy.Always
            );

            var dummy1 = new Double[0, 0];
            // Residual of each selected test place at each window depth; a NaN pivot value leaves
            // a NaN residual.
            ResidualsCloud = Output<double[,]>.CachedInBuffer(
                dummy1,
                new Output<double[,]>.DeductionWithBuffer((gate, buffer) =>
                {
                    var minDepthIndex = gate.Get(MinDepthIndex);
                    var maxDepthIndex = gate.Get(MaxDepthIndex);
                    var depths = gate.Get(Depths);
                    // Reuses the previous array when the column count matches. Only selected rows
                    // inside the window are written, so other cells keep what they held before,
                    // which is zero in a fresh array.
                    var result = buffer.GetLength(1) == depths.Length ? buffer : new double[TestPlacesCount, depths.Length];
                    var pivotValues = gate.Get(PivotValues);
                    var trend = gate.Get(TrendValues);
                    for (int testIndex = 0; testIndex < TestPlacesCount; testIndex++)
                    {
                        if (!IsTestPlaceSelected(testIndex, gate))
                            continue;
                        for (int depthIndex = minDepthIndex; depthIndex <= maxDepthIndex; depthIndex++)
                        {
                            result[testIndex, depthIndex] = pivotValues[testIndex, depthIndex] - trend[depthIndex];
                        }
                    }
                    return result;
                })
            );

            // The same list is refilled on each run; the initial capacity is only a size hint.
            var flatResiduals = new List<double>(TestPlacesCount * 10);
            ResidualsFlatSorted = Output<List<double>>.CachedInSameBuffer(
                flatResiduals,
                new Output<List<double>>.DeductionWithSameBuffer((gate, buffer) =>
                {
                    buffer.Clear();
                    var residualsSource = gate.Get(SelectedResidualsSource);
                    var minDepthIndex = gate.Get(MinDepthIndex);
                    var maxDepthIndex = gate.Get(MaxDepthIndex);
                    var selectedTestPlaces = gate.Get(SelectedTestPlacesMask);
                    var residualsCloud = gate.Get(ResidualsCloud);
                    var residualsMeanLine = gate.Get(ResidualsMeanLine);
                    // Both residual nodes are read above whichever source is chosen.
                    switch (residualsSource)
                    {
                        case ResidualsSource.Cloud:
                            {
                                var testCount = residualsCloud.GetLength(0);
                                var depthsCount = residualsCloud.GetLength(1);
                                for (int testPlaceIndex = 0; testPlaceIndex < testCount; testPlaceIndex++)
                                {
                                    if (!selectedTestPlaces[testPlaceIndex])
                                        continue;
                                    for (int depthIndex = minDepthIndex; depthIndex <= maxDepthIndex; depthIndex++)
                                    {
                                        var residual = residualsCloud[testPlaceIndex, depthIndex];
                                        if (!double.IsNaN(residual))
                                            buffer.Add(residual);
                                    }
                                }
                                break;
                            }
                        case ResidualsSource.MeanLine:
                            {
                                // Takes every window entry as it is; unlike the Cloud branch there
                                // is no NaN filter here.
                                for (int depthIndex = minDepthIndex; depthIndex <= maxDepthIndex; depthIndex++)
                                {
                                    buffer.Add(residualsMeanLine[depthIndex]);
                                }
                                break;
                            }
                    }
                    // Sorted ascending; ResidualsMean and ResidualsStdev do not depend on the
                    // order, but NormalizedResidualsFlatSorted relies on it.
                    buffer.Sort();
                })
            );

            var generatedResiduals = new List<double>(TestPlacesCount * 10);
            ResidualsFlatSorted_AfterGeneration = Output<List<double>>.CachedInSameBuffer(
                generatedResiduals,
                new Output<List<double>>.DeductionWithSameBuffer((gate, buffer) =>
                {
                    buffer.Clear();
                    var residualsStdev = gate.Get(ResidualsStdev);
                    var residualsMeanLine = gate.Get(FieldZ_Residuals);
                    // Each generated residual is divided by ResidualsStdev, the deviation of the
                    // measured residuals, so both sorted lists share one scale.
                    buffer.AddRange(residualsMeanLine.Select(r => r / residualsStdev));
                    buffer.Sort();
                })
            );

            var normalizedResiduals = new List<double>(TestPlacesCount * 10);
            // Divides each sorted residual by ResidualsStdev; a positive divisor keeps the
            // ascending order, so no second sort is made.
            NormalizedResidualsFlatSorted = Output<List<double>>.CachedInSameBuffer(
                normalizedResiduals,
                new Output<List<double>>.DeductionWithSameBuffer((gate, buffer) =>
                {
                    var residualsStdev = gate.Get(ResidualsStdev);
                    var residualsFlat = gate.Get(ResidualsFlatSorted);
                    buffer.Clear();
                    foreach (var item in residualsFlat)
                    {
                        buffer.Add(item / residualsStdev);
                    }
                })
            );

            ResidualsMean = Output<double>.Cached(
                new Output<double>.Deduction(gate =>
                {
                    var all = gate.Get(ResidualsFlatSorted);
                    // An empty list gives 0 / 0, i.e. NaN, which then spreads through every
                    // normalization.
                    return all.Sum() / all.Count;
                }),
                InvalidationStrategy.Always
            );

            // Population standard deviation: it divides by the count, not by the count minus one.
            ResidualsStdev = Output<double>.Cached(
                new Output<double>.Deduction(gate =>
                {
                    var all = gate.Get(ResidualsFlatSorted);
                    var mean = gate.Get(ResidualsMean);
                    var square = 0d;
                    foreach (var residual in all)
                    {
                        var diff = residual - mean;
                        square += diff * diff;
                    }
                    return Math.Sqrt(square / all.Count);
                }),
                InvalidationStrategy.Always
            );

            var dummy2 = new Double[0];
            // Sized like TrendValues, one slot per entry of Depths, but only window entries are
            // written; a fresh array holds zero elsewhere and a reused one keeps older values.
            ResidualsMeanLine = Output<double[]>.CachedInBuffer(
                dummy2,
                new Output<double[]>.DeductionWithBuffer((gate, buffer) =>
                {
                    var minDepthIndex = gate.Get(MinDepthIndex);
                    var maxDepthIndex = gate.Get(MaxDepthIndex);
                    var trend = gate.Get(TrendValues);
                    var meanValues = gate.Get(MeanValues);
                    var result = trend.Length == buffer.Length ? buffer : new double[trend.Length];
                    for (int depthIndex = minDepthIndex; depthIndex <= maxDepthIndex; depthIndex++)
                    {
                        result[depthIndex] = meanValues[depthIndex] - trend[depthIndex];
                    }
                    return result;
                })
            );

            var emptyAutocorrelation = new List<double>(TestPlacesCount);
            // The lag-0 coefficient is stored as 1, then lags 1 to maxDepthIndex - minDepthIndex -
            // 1 are computed. Example: window indices 2 to 6 give lags 1, 2 and 3 and a list of
            // four entries.
            EmpiricalAutocorrelation = Output<List<double>>.CachedInSameBuffer(
                emptyAutocorrelation,
                new Output<List<double>>.DeductionWithSameBuffer((gate, buffer) =>
                {
                    buffer.Clear();
                    buffer.Add(1);
                    var minDepthIndex = gate.Get(MinDepthIndex);
                    var maxDepthIndex = gate.Get(MaxDepthIndex);
                    var residuals = gate.Get(ResidualsMeanLine);
                    for (int x = minDepthIndex + 1; x < maxDepthIndex; x++)
                    {
                        var offset = x - minDepthIndex;
                        // The window bounds and the lag are passed along with the whole residual
                        // array rather than a slice.
                        var coefficient = MathEx.PearsonAutocorrelation(residuals, minDepthIndex, maxDepthIndex, offset);
                        buffer.Add(coefficient);
                    }
                })
            );

            // Finds the first lag whose coefficient is not positive and interpolates where the
            // correlation crosses zero, measured as a depth from the top of the window.
            SofZ = Output<double>.Cached(
                new Output<double>.Deduction(gate =>
                {
                    var minDepthIndex = gate.Get(MinDepthIndex);
                    var depths = gate.Get(Depths);
                    var autocorrelation = gate.Get(EmpiricalAutocorrelation);
                    // With fewer than two entries no crossing can be located.
                    if (autocorrelation.Count < 2)
                        return double.NaN;
                    for (int i = 1; i < autocorrelation.Count; i++)
                    {
                        // Written as !(x > 0) so that a NaN coefficient also stops the scan.
                        if (!(autocorrelation[i] > 0))
                        {
                            var prevAutocorrelation = autocorrelation[i - 1];
                            var thisAutocorrelation = autocorrelation[i];
                            var zero = depths[minDepthIndex];
                            var prevZ = depths[minDepthIndex + i - 1] - zero;
                            var thisZ = depths[minDepthIndex + i] - zero;
                            // Remap gets 0 as the value, the two coefficients as its source range
                            // and the two depth offsets as its target range. Example with linear
                            // remapping: coefficients 0.6 and -0.2 at offsets 1 and 2 put the
                            // crossing at 1.75.
                            return MathEx.Remap(0, prevAutocorrelation, thisAutocorrelation, prevZ, thisZ);
                        }
                    }
                    // No crossing within the window: DeepestZ is used as the length.
                    return DeepestZ;
                }),
                InvalidationStrategy.Always
            );

            // Both horizontal semi-lengths share one deduction, differing only in which coordinate
            // is read and which grid start anchors the bins.
            SofX = Output<double>.Cached(this.DeduceHorizontalSof(t => t.x, this.XGridStart), InvalidationStrategy.Always);
            SofY = Output<double>.Cached(this.DeduceHorizontalSof(t => t.y, this.YGridStart), InvalidationStrategy.Always);

            var emptyList = new List<double>(TestPlacesCount);
            var d1 = new WrapperAroundArrayThatInterpretsItAsMatrix(new double[0], 0, 0);
            // Sized to ZsForField.Count squared; the wrapper's array is reused when it is already
            // large enough, so Buffer can be longer than RowsCount times ColsCount and the size
            // fields must be set on each run.
            CovarianceMatrix = Output<WrapperAroundArrayThatInterpretsItAsMatrix>.CachedInSameBuffer(d1, new Output<WrapperAroundArrayThatInterpretsItAsMatrix>.DeductionWithSameBuffer((gate, buffer) => {
                var autocorrelationFunction = gate.Get(AutocorrelationFunction);
                var zsForField = gate.Get(ZsForField);
                var sofZ = gate.Get(SofZ);
                var size = zsForField.Count;
                var totalNeededSize = size * size;
                buffer.Buffer = totalNeededSize <= buffer.Buffer.Length ? buffer.Buffer : new double[totalNeededSize];
                buffer.RowsCount = size;
                buffer.ColsCount = size;
                // Fills the covariances between the ZsForField depths from the chosen correlation
                // function and SofZ.
                CorrelationFunctions.FillCovarianceMatrix(buffer, zsForField, autocorrelationFunction, sofZ, 0);
            }));
            var d2 = new WrapperAroundArrayThatInterpretsItAsMatrix(new double[0], 0, 0);
            // Cholesky factor written into its own buffer, sized the same way as the covariance.
            CholeskyMatrix = Output<WrapperAroundArrayThatInterpretsItAsMatrix>.CachedInSameBuffer(d2, new Output<WrapperAroundArrayThatInterpretsItAsMatrix>.DeductionWithSameBuffer((gate, buffer) =>
            {
                var matrix = gate.Get(CovarianceMatrix);
                var zsForField = gate.Get(ZsForField);
                var sofZ = gate.Get(SofZ);
                var size = zsForField.Count;
                var totalNeededSize = size * size;
                buffer.Buffer = totalNeededSize <= buffer.Buffer.Length ? buffer.Buffer : new double[totalNeededSize];
                buffer.RowsCount = size;
                buffer.ColsCount = size;
                MathEx.ComputeCholeskyDecomposition(buffer, matrix);
            }));

            // For a lower-triangular factor L, entry n of L·v is the sum of L[n,k]·v[k] over k < n
            // plus L[n,n]·v[n], so at each measured depth the code solves v[n] = (y - sum) /
            // L[n,n] to make the generated normalized residual equal the observed y. Between
            // measured depths it appends the configured number of free normals, giving the
            // ZsForField layout: window indices 0 to 2 with 2 extra points give 7 entries,
            // measured depths at positions 0, 3 and 6.
            RandomVector = Output<List<double>>.CachedInSameBuffer(emptyList, new Output<List<double>>.DeductionWithSameBuffer((gate, buffer) =>
            {
                // Passed by ref to the Box-Muller helper so it can carry a value between calls; it
                // starts at null for each new vector.
                Double? secondaryNormal = null;
                var iterationsPerSample = gate.Get(AmountOfInterpolatedPointsBetweenTwoMeasuredDepths);
                var residualsMeanLine = gate.Get(ResidualsMeanLine);
                var residualsStdev = gate.Get(ResidualsStdev);
                var minDepthIndex = gate.Get(MinDepthIndex);
                var maxDepthIndex = gate.Get(MaxDepthIndex);
                var cholesky = gate.Get(CholeskyMatrix);
                var seed = gate.Get(RandomGeneratorSeed);
                // A fresh generator from the seed makes each run of this deduction repeat the same
                // draws.
                var random = new Random(seed);
                var alpha = gate.Get(PerfectionFactor);
                buffer.Clear();
                // The first entry is the observed normalized residual itself, stored without
                // dividing by the diagonal.
                buffer.Add(residualsMeanLine[minDepthIndex] / residualsStdev);
                var totalIterations = maxDepthIndex - minDepthIndex + 1;
                for (int iteration = 1; iteration < totalIterations; iteration++)
                {
                    for (int itFake = 0; itFake < iterationsPerSample; itFake++)
                    {
                        var randomValueFake = MathEx.NextStandardNormalValue_BoxMuller(random, ref secondaryNormal);
                        buffer.Add(randomValueFake);
                    }
                    // lastIndex is the position of the constrained entry about to be appended,
                    // i.e. the row of the factor that produces it.
                    var lastIndex = buffer.Count;
                    var avr = 0d;
                    int innerIter;
                    for (innerIter = 0; innerIter < lastIndex; innerIter++)
                    {
                        // Reads row lastIndex left of the diagonal, treating the factor as lower
                        // triangular.
                        avr += cholesky[lastIndex, innerIter] * buffer[innerIter];
                    }
                    var yi = residualsMeanLine[minDepthIndex + iteration] / residualsStdev;
                    var divider = cholesky[lastIndex, lastIndex];
                    var result = (yi - avr) / divider;
                    var randomValue = MathEx.NextStandardNormalValue_BoxMuller(random, ref secondaryNormal);
                    // A random normal is drawn at every measured depth even when the blend then
                    // discards it, so the draw sequence stays tied to the position.
                    var newRandomValue = MathEx.Lerp(randomValue, result, alpha);
                    buffer.Add(newRandomValue);
                }
            }));
            var emptyListSorted = new List<double>(TestPlacesCount);
            // Copies RandomVector and sorts the copy, leaving RandomVector itself in ZsForField
            // order.
            RandomVector_Sorted = Output<List<double>>.CachedInSameBuffer(emptyListSorted, new Output<List<double>>.DeductionWithSameBuffer((gate, buffer) =>
            {
                var randomVector = gate.Get(RandomVector);
                buffer.Clear();
                buffer.AddRange(randomVector);
                buffer.Sort();
            }));
            var emptyListDot = new List<double>(TestPlacesCount);
            // Writes the factor times RandomVector into the same list on each run.
            CholeskyDotRandom = Output<List<double>>.CachedInSameBuffer(emptyListDot, new Output<List<double>>.DeductionWithSameBuffer((gate, buffer) =>
            {
                var cholesky = gate.Get(CholeskyMatrix);
                var vector = gate.Get(RandomVector);
                MathEx.DotProduct(buffer, cholesky, vector);
            }));

            var emptyList2 = new List<double>();
            // Entry i pairs ZsForField[i] with FieldZ_Residuals[i]; the trend function is
            // evaluated at every depth, interpolated ones included.
            FieldZ = Output<List<double>>.CachedInSameBuffer(emptyList2, new Output<List<double>>.DeductionWithSameBuffer((gate, buffer) =>
            {
                buffer.Clear();
                var sofZs = gate.Get(ZsForField);
                var sofZResiduals = gate.Get(FieldZ_Residuals);
                var trend = gate.Get(TrendFunction);
                for (int i = 0; i < sofZs.Count; i++)
                {
                    var z = sofZs[i];
                    var sfr = sofZResiduals[i];
                    var sft = trend(z);
                    buffer.Add(sft + sfr);
                }
            }));
            var emptyList3 = new List<double>();
            // Restores scale: a normalized value v becomes ResidualsStdev · v + ResidualsMean.
            // Example: deviation 2, mean 0.5 and v = 1.5 give 3.5.
            FieldZ_Residuals = Output<List<double>>.CachedInSameBuffer(emptyList3, new Output<List<double>>.DeductionWithSameBuffer((gate, buffer) =>
            {
                buffer.Clear();
                var cholesky = gate.Get(CholeskyDotRandom);
                var sofZs = gate.Get(ZsForField);
                var zs = sofZs;
                var mean = gate.Get(ResidualsMean);
                var stdev = gate.Get(ResidualsStdev);
                for (int i = 0; i < zs.Count; i++)
                {
                    var z = stdev * cholesky[i] + mean;
                    buffer.Add(z);
                }
            }));

            // Convert.ToInt32 receives a value already rounded up. Example: start 0, end 10 and
            // stride 1 give 10 cells; equal start and end give 0.
            HorizontalGridStridesCountX = Output<int>.Cached(
                new Output<int>.Deduction((gate) =>
                {
                    var minX = gate.Get(XGridStart);
                    var maxX = gate.Get(DesiredXGridEnd);
                    var stride = gate.Get(HorizontalGridStride);
                    var dif = (maxX - minX);
                    var ceil = Math.Ceiling(dif / stride);
                    return Convert.ToInt32(ceil);
                }),
                InvalidationStrategy.Always
            );
            HorizontalGridStridesCountY = Output<int>.Cached(
                new Output<int>.Deduction((gate) =>
                {
                    var minY = gate.Get(YGridStart);
                    var maxY = gate.Get(DesiredYGridEnd);
                    var stride = gate.Get(HorizontalGridStride);
                    var dif = (maxY - minY);
                    var ceil = Math.Ceiling(dif / stride);
                    return Convert.ToInt32(ceil);
                }),
                InvalidationStrategy.Always
            );
            // Example: MinZ 0, MaxZ 7.5 and stride 1 give ceil(7.5) = 8 slabs.
            VerticalStridesCount = Output<int>.Cached(
                new Output<int>.Deduction((gate) =>
                {
                    var minZ = gate.Get(MinZ);
                    var maxZ = gate.Get(MaxZ);
                    var stride = gate.Get(VerticalStride);
                    var ceil = Math.Ceiling((maxZ - minZ) / stride);
                    return Convert.ToInt32(ceil);
                }),
                InvalidationStrategy.Always
            );

            var d3 = new WrapperAroundArrayThatInterpretsItAsMatrix(new double[0], 0, 0);
            // Cells are numbered X-major, sizeX times sizeY of them, and the matrix side equals
            // that count.
            CovarianceMatrix2D = Output<WrapperAroundArrayThatInterpretsItAsMatrix>.CachedInSameBuffer(d3, new Output<WrapperAroundArrayThatInterpretsItAsMatrix>.DeductionWithSameBuffer((gate, buffer) =>
            {
                var sizeX = gate.Get(HorizontalGridStridesCountX);
                var sizeY = gate.Get(HorizontalGridStridesCountY);
                var h = gate.Get(HorizontalGridStride);
                var totalSize = sizeX * sizeY;
                // The array is reused when it is large enough, as in the 1D matrix.
                buffer.Buffer = buffer.Buffer.Length >= totalSize * totalSize ? buffer.Buffer : new double[totalSize * totalSize];
                var sx = gate.Get(SofX);
                var sy = gate.Get(SofY);
                buffer.RowsCount = totalSize;
                buffer.ColsCount = totalSize;
                // The fill receives the cell size, the grid dimensions and both horizontal
                // semi-lengths.
                CorrelationFunctions.FillCovarianceMatrix2D(buffer, h, sizeX, sizeY, sx, sy);
            }));
            var d4 = new WrapperAroundArrayThatInterpretsItAsMatrix(new double[0], 0, 0);
            // Cholesky factor of the plan covariance, sized the same way.
            CholeskyMatrix2D = Output<WrapperAroundArrayThatInterpretsItAsMatrix>.CachedInSameBuffer(d4, new Output<WrapperAroundArrayThatInterpretsItAsMatrix>.DeductionWithSameBuffer((gate, buffer) =>
            {
                var matrix = gate.Get(CovarianceMatrix2D);
                var sizeX = gate.Get(HorizontalGridStridesCountX);
                var sizeY = gate.Get(HorizontalGridStridesCountY);
                var h = gate.Get(HorizontalGridStride);
                var totalSize = sizeX * sizeY;
                buffer.Buffer = buffer.Buffer.Length >= totalSize * totalSize ? buffer.Buffer : new double[totalSize * totalSize];
                buffer.RowsCount = totalSize;
                buffer.ColsCount = totalSize;
                MathEx.ComputeCholeskyDecomposition(buffer, matrix);
            }));

            var emptyList4 = new List<double>(TestPlacesCount);
            // Walks the cells X outer, Y inner, so cell (i, j) lands at index i · yLen + j, the
            // order the random vector and Field2D use.
            DesiredRandomValues2D = Output<List<double>>.CachedInSameBuffer(emptyList4, new Output<List<double>>.DeductionWithSameBuffer((gate, buffer) =>
            {
                var hasPoint = gate.Get(SelectedTestPlacesMask);
                var sDevResiduals = gate.Get(ResidualsStdev);
                var residualsCloud = gate.Get(ResidualsCloud);
                var residualsMinZIndex = gate.Get(MinDepthIndex);
                var residualsMaxZIndex = gate.Get(MaxDepthIndex);
                var residualsMinX = gate.Get(XGridStart);
                var residualsMinY = gate.Get(YGridStart);
                var h = gate.Get(HorizontalGridStride);
                var xLen = gate.Get(HorizontalGridStridesCountX);
                var yLen = gate.Get(HorizontalGridStridesCountY);
                buffer.Clear();
                for (int i = 0; i < xLen; i++)
                {
                    var currentX = residualsMinX + i * h;
                    for (int j = 0; j < yLen; j++)
                    {
                        var currentY = residualsMinY + j * h;
                        var added = double.NaN;
                        // The first selected test place in AllTestPlaces order that falls in the
                        // cell wins; others in the same cell are ignored.
                        for (int k = 0; k < TestPlacesCount; k++)
                        {
                            if (!hasPoint[k])
                                continue;
                            var x = XsByTestPlace[k];
                            var y = YsByTestPlace[k];
                            // Half-open bounds, so a test place exactly on a shared edge belongs
                            // to the higher cell. Example: start 0 and stride 1 put x = 2.5 in
                            // column 2 and x = 3 in column 3.
                            bool xIsValid = x >= currentX && x < currentX + h;
                            bool yIsValid = y >= currentY && y < currentY + h;
                            bool inCell = xIsValid && yIsValid;
                            if (!inCell)
                                continue;
                            // Averages that test place's non-NaN window residuals and normalizes
                            // the result by ResidualsStdev.
                            var averageResidual = ComputeAverageResidualOnTestPlace(k, residualsCloud, residualsMinZIndex, residualsMaxZIndex);
                            added = averageResidual / sDevResiduals;
                            break;
                        }
                        buffer.Add(added);
                    }
                }
            }));
            var emptyList5 = new List<double>(TestPlacesCount);
            // Same conditioning as the 1D RandomVector, but one entry per plan cell and no free
            // points between them; cells with a NaN target keep their raw normal.
            RandomVector2D = Output<List<double>>.CachedInSameBuffer(emptyList5, new Output<List<double>>.DeductionWithSameBuffer((gate, buffer) =>
            {
                var cholesky = gate.Get(CholeskyMatrix2D);
                var perfection = gate.Get(PerfectionFactor);
                var desiredRandomValues = gate.Get(DesiredRandomValues2D);
                Double? secondaryNormal = null;
                buffer.Clear();
                var seed = gate.Get(RandomGeneratorSeed);
                var random = new Random(seed);
                var xLen = gate.Get(HorizontalGridStridesCountX);
                var yLen = gate.Get(HorizontalGridStridesCountY);
                var totalLength = xLen * yLen;
                for (int gridIndex = 0; gridIndex < totalLength; gridIndex++)
                {
                    // Drawn before the NaN check, so every cell consumes one normal and the stream
                    // stays aligned to cell positions whichever cells are constrained.
                    var randomSample = MathEx.NextStandardNormalValue_BoxMuller(random, ref secondaryNormal);
                    var desiredValue = desiredRandomValues[gridIndex];
                    if (double.IsNaN(desiredValue))
                    {
                        buffer.Add(randomSample);
                        continue;
                    }
                    // Position of this cell in the vector; the solve uses that row of the factor.
                    var lastIndex = buffer.Count;
                    var avr = 0d;
                    int innerIter;
                    for (innerIter = 0; innerIter < lastIndex; innerIter++)
                    {
                        avr += cholesky[lastIndex, innerIter] * buffer[innerIter];
                    }
                    var divider = cholesky[lastIndex, lastIndex];
                    var result = (desiredValue - avr) / divider;
                    var newRandomValue = MathEx.Lerp(randomSample, result, perfection);
                    buffer.Add(newRandomValue);
                }
            }));
            var emptyList6 = new List<double>(TestPlacesCount);
            CholeskyDotRandom2D = Output<List<double>>.CachedInSameBuffer(emptyList6, new Output<List<double>>.DeductionWithSameBuffer((gate, buffer) =>
            {
                var cholesky = gate.Get(CholeskyMatrix2D);
                var vector = gate.Get(RandomVector2D);
                MathEx.DotProduct(buffer, cholesky, vector);
            }));

            var d5 = new WrapperAroundArrayThatInterpretsItAsMatrix(new double[0], 0, 0);
            // Denormalizes the correlated plan residuals and adds the overall Mean, a single
            // constant rather than a depth trend.
            Field2D = Output<WrapperAroundArrayThatInterpretsItAsMatrix>.CachedInSameBuffer(d5, new Output<WrapperAroundArrayThatInterpretsItAsMatrix>.DeductionWithSameBuffer((gate, buffer) =>
            {
                var calculatedMean = gate.Get(Mean);
                var xResidualsCount = gate.Get(HorizontalGridStridesCountX);
                var yResidualsCount = gate.Get(HorizontalGridStridesCountY);
                var totalCount = xResidualsCount * yResidualsCount;
                // The array is reused when it is at least totalCount long; values are written in
                // the X-major order of the vectors.
                buffer.Buffer = buffer.Buffer.Length >= totalCount ? buffer.Buffer : new double[totalCount];
                buffer.RowsCount = xResidualsCount;
                buffer.ColsCount = yResidualsCount;
                var residualsDotRandom = gate.Get(CholeskyDotRandom2D);
                var residualsMean = gate.Get(ResidualsMean);
                var residualsStdev = gate.Get(ResidualsStdev);
                for (int i = 0; i < totalCount; i++)
                {
                    var z = residualsStdev * residualsDotRandom[i] + residualsMean;
                    buffer.Buffer[i] = z + calculatedMean;
                }
            }));

            var emptyList7 = new List<double>(TestPlacesCount);
            // Builds the 1D depth positions from the window of Depths; the local named depthsCount
            // holds the Depths array itself.
            ZsForField = Output<List<double>>.CachedInSameBuffer(emptyList7, new Output<List<double>>.DeductionWithSameBuffer((gate, buffer) =>
            {
                var depthsCount = gate.Get(Depths);
                var fromIndex = gate.Get(MinDepthIndex);
                var toIndex = gate.Get(MaxDepthIndex);
                var middlePoints = gate.Get(AmountOfInterpolatedPointsBetweenTwoMeasuredDepths);
                buffer.Clear();
                // Cleared first because FillWithInterpolatedPoints only appends.
                FillWithInterpolatedPoints(buffer, depthsCount, fromIndex, toIndex, middlePoints);
            }));

            var emptyList8 = new List<Point3DWithValue>();
            // One point per non-NaN residual of each selected test place in the window.
            NormalizedResidualCloud3D = Output<List<Point3DWithValue>>.CachedInSameBuffer(emptyList8, new Output<List<Point3DWithValue>>.DeductionWithSameBuffer((gate, buffer) =>
            {
                buffer.Clear();
                var residualsStdev = gate.Get(ResidualsStdev);
                var verticalStride = gate.Get(VerticalStride);
                var minDepthIndex = gate.Get(MinDepthIndex);
                var maxDepthIndex = gate.Get(MaxDepthIndex);
                var pivotValues = gate.Get(ResidualsCloud);
                var hasPoint = gate.Get(SelectedTestPlacesMask);
                for (int i = 0; i < TestPlacesCount; i++)
                {
                    if (!hasPoint[i])
                        continue;
                    for (int j = minDepthIndex; j <= maxDepthIndex; j++)
                    {
                        var value = pivotValues[i, j];
                        if (double.IsNaN(value))
                            continue;

                        var point = new Point3DWithValue();
                        point.X = XsByTestPlace[i];
                        point.Y = YsByTestPlace[i];
                        point.Z = j * verticalStride;
                        point.Value = value / residualsStdev;
                        buffer.Add(point);
                    }
                }

            }));
            // Example: 10 by 10 cells and 8 slabs give 800 cells, so the 3D covariance holds
            // 640,000 entries.
            RealElementsCount3D = Output<int>.Cached(
                new Output<int>.Deduction((gate) =>
                {
                    var xLen = gate.Get(HorizontalGridStridesCountX);
                    var yLen = gate.Get(HorizontalGridStridesCountY);
                    var zLen = gate.Get(VerticalStridesCount);
                    return xLen * yLen * zLen;
                }),
                InvalidationStrategy.Always
            );
            // Always 0, so TotalElementsCount3D equals the real count and Field3D starts reading
            // the random vector at index 0.
            FakeElementsCount3D = Output<int>.Cached(
                new Output<int>.Deduction((gate) =>
                {
                    return 0;
                }),
                InvalidationStrategy.Always
            );
            TotalElementsCount3D = Output<int>.Cached(
                new Output<int>.Deduction((gate) =>
                {
                    var real = gate.Get(RealElementsCount3D);
                    var fake = gate.Get(FakeElementsCount3D);
                    return real + fake;
                }),
                InvalidationStrategy.Always
            );
            var mtx0 = new WrapperAroundArrayThatInterpretsItAsMatrix(new double[0], 0, 0);
            // Covariance over the 3D grid, sized TotalElementsCount3D squared and filled from the
            // normalized residual points, the grid geometry, the three semi-lengths and the grid
            // origin.
            CovarianceMatrix3D = Output<WrapperAroundArrayThatInterpretsItAsMatrix>.CachedInSameBuffer(mtx0, new Output<WrapperAroundArrayThatInterpretsItAsMatrix>.DeductionWithSameBuffer((gate, buffer) =>
            {
                var points = gate.Get(NormalizedResidualCloud3D);
                var x0 = gate.Get(XGridStart);
                var y0 = gate.Get(YGridStart);
                var xLen = gate.Get(HorizontalGridStridesCountX);
                var yLen = gate.Get(HorizontalGridStridesCountY);
                var zLen = gate.Get(VerticalStridesCount);
                var hStride = gate.Get(HorizontalGridStride);
                var vStride = gate.Get(VerticalStride);
                var totalLength = gate.Get(TotalElementsCount3D);
                buffer.Buffer = buffer.Buffer.Length >= totalLength * totalLength ? buffer.Buffer : new double[totalLength * totalLength];
                var Sx = gate.Get(SofX);
                var Sy = gate.Get(SofY);
                var Sz = gate.Get(SofZ);
                buffer.RowsCount = totalLength;
                buffer.ColsCount = totalLength;
                CorrelationFunctions.FillCovarianceMatrix3D(buffer, points, hStride, vStride, xLen, yLen, zLen, Sx, Sy, Sz, x0, y0, 0);
            }));
            var mtx1 = new WrapperAroundArrayThatInterpretsItAsMatrix(new double[0], 0, 0);
            // Cholesky factor of the 3D covariance, sized the same way.
            CholeskyMatrix3D = Output<WrapperAroundArrayThatInterpretsItAsMatrix>.CachedInSameBuffer(mtx1, new Output<WrapperAroundArrayThatInterpretsItAsMatrix>.DeductionWithSameBuffer((gate, buffer) =>
            {
                var covariance = gate.Get(CovarianceMatrix3D);
                var totalLength = gate.Get(TotalElementsCount3D);
                buffer.Buffer = buffer.Buffer.Length >= totalLength * totalLength ? buffer.Buffer : new double[totalLength * totalLength];
                buffer.RowsCount = totalLength;
                buffer.ColsCount = totalLength;
                MathEx.ComputeCholeskyDecomposition(buffer, covariance);
            }));

            var emptyList9 = new List<double>(TestPlacesCount);
            // Same per-cell conditioning as RandomVector2D over TotalElementsCount3D entries,
            // indexed like DesiredRandomValues3D.
            RandomVector3D = Output<List<double>>.CachedInSameBuffer(emptyList9, new Output<List<double>>.DeductionWithSameBuffer((gate, buffer) =>
            {
                var cholesky = gate.Get(CholeskyMatrix3D);
                var perfection = gate.Get(PerfectionFactor);
                var desiredRandomValues = gate.Get(DesiredRandomValues3D);
                Double? secondaryNormal = null;
                buffer.Clear();
                var seed = gate.Get(RandomGeneratorSeed);
                var random = new Random(seed);
                var totalLength = gate.Get(TotalElementsCount3D);
                for (int gridIndex = 0; gridIndex < totalLength; gridIndex++)
                {
                    var randomSample = MathEx.NextStandardNormalValue_BoxMuller(random, ref secondaryNormal);
                    var desiredValue = desiredRandomValues[gridIndex];
                    if (double.IsNaN(desiredValue))
                    {
                        buffer.Add(randomSample);
                        continue;
                    }
                    var lastIndex = buffer.Count;
                    var avr = 0d;
                    int innerIter;
                    for (innerIter = 0; innerIter < lastIndex; innerIter++)
                    {
                        avr += cholesky[lastIndex, innerIter] * buffer[innerIter];
                    }
                    var divider = cholesky[lastIndex, lastIndex];
                    var result = (desiredValue - avr) / divider;
                    var newRandomValue = MathEx.Lerp(randomSample, result, perfection);
                    buffer.Add(newRandomValue);
                }
            }));
            var emptyList10 = new List<double>(TestPlacesCount);
            CholeskyDotRandom3D = Output<List<double>>.CachedInSameBuffer(emptyList10, new Output<List<double>>.DeductionWithSameBuffer((gate, buffer) =>
            {
                var cholesky = gate.Get(CholeskyMatrix3D);
                var vector = gate.Get(RandomVector3D);
                MathEx.DotProduct(buffer, cholesky, vector);
            }));

            var emptyList11 = new List<double>();
            // For each plan cell in X then Y order, the first selected test place inside it adds
            // one value per slab: the mean of its residuals whose depths lie in [MinZ + v·k, MinZ
            // + v·(k+1)), divided by ResidualsStdev. A slab with no such depth gives 0 / 0, NaN,
            // and stays unconstrained. Cells without a test place add zLen NaNs, so the list
            // always holds xLen · yLen · zLen entries ordered (i · yLen + j) · zLen + k.
            DesiredRandomValues3D = Output<List<double>>.CachedInSameBuffer(emptyList11, new Output<List<double>>.DeductionWithSameBuffer((gate, buffer) =>
            {
                var depths = gate.Get(Depths);
                var hasPoint = gate.Get(SelectedTestPlacesMask);
                var sDevResiduals = gate.Get(ResidualsStdev);
                var residualsCloud = gate.Get(ResidualsCloud);
                var residualsMinZIndex = gate.Get(MinDepthIndex);
                var residualsMaxZIndex = gate.Get(MaxDepthIndex);
                var residualsMinX = gate.Get(XGridStart);
                var residualsMinY = gate.Get(YGridStart);
                var residualsMinZ = gate.Get(MinZ);
                var h = gate.Get(HorizontalGridStride);
                var v = gate.Get(VerticalStride);
                var xLen = gate.Get(HorizontalGridStridesCountX);
                var yLen = gate.Get(HorizontalGridStridesCountY);
                var zLen = gate.Get(VerticalStridesCount);
                buffer.Clear();
                for (int i = 0; i < xLen; i++)
                {
                    var currentX = residualsMinX + i * h;
                    for (int j = 0; j < yLen; j++)
                    {
                        var currentY = residualsMinY + j * h;
                        var added = false;
                        for (int k = 0; k < TestPlacesCount; k++)
                        {
                            if (!hasPoint[k])
                                continue;
                            var x = XsByTestPlace[k];
                            var y = YsByTestPlace[k];
                            bool xIsValid = x >= currentX && x < currentX + h;
                            bool yIsValid = y >= currentY && y < currentY + h;
                            bool inCell = xIsValid && yIsValid;
                            if (!inCell)
                                continue;
                            for (int cellZIndex = 0; cellZIndex < zLen; cellZIndex++)
                            {
                                var currentZ = residualsMinZ + v * cellZIndex;
                                // Scans every entry of Depths, not only the window, and keeps
                                // those that fall inside the slab.
                                var averageResidual = ComputeAverageResidualOnTestPlace(k, residualsCloud, depths, currentZ, currentZ + v);
                                buffer.Add(averageResidual / sDevResiduals);
                            }
                            added = true;
                            break;
                        }
                        if (!added)
                        {
                            for (int cellZIndex = 0; cellZIndex < zLen; cellZIndex++)
                            {
                                buffer.Add(double.NaN);
                            }
                        }
                    }
                }
            }));
            // Allocates new arrays on each run, one per slab, and fills them by walking X, Y, then
            // slab, matching the index order of DesiredRandomValues3D and hence of the random
            // vector.
            Field3D = Output<List<double[,]>>.Cached(
                new Output<List<double[,]>>.Deduction((gate) =>
                {
                    var trendFunction = gate.Get(TrendFunction);
                    var xLen = gate.Get(HorizontalGridStridesCountX);
                    var yLen = gate.Get(HorizontalGridStridesCountY);
                    var zLen = gate.Get(VerticalStridesCount);
                    var vStride = gate.Get(VerticalStride);
                    var realElementsCount = gate.Get(FakeElementsCount3D);
                    var list = new List<double[,]>(zLen);
                    for (int i = 0; i < zLen; i++)
                    {
                        list.Add(new double[xLen, yLen]);
                    }
                    var random = gate.Get(CholeskyDotRandom3D);
                    var res = gate.Get(ResidualsMean);
                    var resDev = gate.Get(ResidualsStdev);
                    // Starts at the FakeElementsCount3D value, which is 0.
                    var index = realElementsCount;
                    for (int i = 0; i < xLen; i++)
                    {
                        for (int j = 0; j < yLen; j++)
                        {
                            for (int k = 0; k < zLen; k++)
                            {
                                var residualValue = resDev * random[index] + res;
                                // The trend is sampled at vStride · k, which is the slab's start
                                // depth when MinZ is 0, as Generate3D sets it.
                                var trendSample = trendFunction(vStride * k);
                                var t = residualValue + trendSample;
                                // Slab k first, then x index i and y index j.
                                list[k][i, j] = t;
                                ++index;
                            }
                        }
                    }
                    return list;
                }),
                InvalidationStrategy.Always
            );
            var empty1 = new List<ErrorMetrics.ExpectedGotPair>();
            // Compares each selected test place's measured values against the single generated
            // profile FieldZ.
            ExpectedGotPairsZ = Output<List<ErrorMetrics.ExpectedGotPair>>.CachedInSameBuffer(empty1, new Output<List<ErrorMetrics.ExpectedGotPair>>.DeductionWithSameBuffer((gate, buffer) =>
            {
                buffer.Clear();
                var depthsMinIndex = gate.Get(MinDepthIndex);
                var depthsMaxIndex = gate.Get(MaxDepthIndex);
                var hasPoint = gate.Get(SelectedTestPlacesMask);
                var desiredValues = gate.Get(PivotValues);
                var valuesToCompare = gate.Get(FieldZ);
                var horizontalSteps = gate.Get(AmountOfInterpolatedPointsBetweenTwoMeasuredDepths);
                var depthsCount = depthsMaxIndex - depthsMinIndex + 1;
                var horizontalDelta = horizontalSteps + 1;
                for (int i = 0; i < TestPlacesCount; i++)
                {
                    if (!hasPoint[i])
                        continue;
                    for (int j = 0; j < depthsCount; j++)
                    {
                        var realIndex = depthsMinIndex + j;
                        // Measured depth j of the window sits at FieldZ position j · (extra points
                        // + 1). Example: 2 extra points map j = 0, 1, 2 to positions 0, 3, 6.
                        var adjustedIndex = j * horizontalDelta;
                        var expected = desiredValues[i, realIndex];
                        if (double.IsNaN(expected))
                            continue;
                        var got = valuesToCompare[adjustedIndex];
                        var pair = new ErrorMetrics.ExpectedGotPair(expected, got);
                        buffer.Add(pair);
                    }
                }
            }));

            var empty2 = CreateErrorMetricsFunctionsValuesDictionary();
            // Keys are preset with NaN by the helper; each run overwrites every key with that
            // function's value on the current pairs.
            ErrorMetricsZ = Output<Dictionary<ErrorMetrics.ErrorMetricsFunction, double>>.CachedInSameBuffer(empty2, new Output<Dictionary<ErrorMetrics.ErrorMetricsFunction, double>>.DeductionWithSameBuffer((gate, buffer) =>
            {
                var pairs = gate.Get(ExpectedGotPairsZ);
                foreach (var f in ErrorMetrics.AllDefinedFunctions)
                {
                    var value = f(pairs);
                    buffer[f] = value;
                }
            }));

            var emptyBartlett1 = new List<double>();
            // For each shift, compares the first depthsCount - shift window residuals with the
            // same-length run starting shift steps later, reading the last Slice argument as a
            // length; shift 0 compares the window with itself. The loop keeps at least four values
            // per slice: a window of 6 runs shifts 0, 1, 2 with lengths 6, 5, 4.
            BartlettProfile = Output<List<double>>.CachedInSameBuffer(emptyBartlett1, new Output<List<double>>.DeductionWithSameBuffer((gate, buffer) =>
            {
                buffer.Clear();
                var minDepthIndex = gate.Get(MinDepthIndex);
                var maxDepthIndex = gate.Get(MaxDepthIndex);
                var residuals = gate.Get(ResidualsMeanLine);
                var depthsCount = maxDepthIndex - minDepthIndex + 1;
                for (int shift = 0; shift < depthsCount - 3; shift++)
                {
                    var l = MathEx.Slice(residuals, minDepthIndex, depthsCount - shift);
                    var r = MathEx.Slice(residuals, minDepthIndex + shift, depthsCount - shift);
                    var score = MathEx.BartlettTest(l, r);
                    buffer.Add(score);
                }
            }));
            var emptyBartlett2 = new List<double>();
            // Same profile over the generated residuals, starting at index 0 because
            // FieldZ_Residuals only covers the window.
            BartlettProfileField = Output<List<double>>.CachedInSameBuffer(emptyBartlett2, new Output<List<double>>.DeductionWithSameBuffer((gate, buffer) =>
            {
                buffer.Clear();
                var residuals = gate.Get(FieldZ_Residuals);
                var count = residuals.Count;
                for (int shift = 0; shift < count - 3; shift++)
                {
                    var l = MathEx.Slice(residuals, 0, count - shift);
                    var r = MathEx.Slice(residuals, shift, count - shift);
                    var score = MathEx.BartlettTest(l, r);
                    buffer.Add(score);
                }
            }));
        }

        /// <summary>
        /// Appends each measured depth from fromIndex to toIndexInclusive - 1, each followed by
        /// middlePointsCount evenly spaced depths toward the next one, then the last depth once,
        /// giving (to - from)·(middle + 1) + 1 values. Example: [0, 3] with 2 middle points gives
        /// 0, 1, 2, 3. When the two indices are equal only that single depth is added.
        /// </summary>
        private static void FillWithInterpolatedPoints(List<double> destination, double[] source, int fromIndex,
            int toIndexInclusive, int middlePointsCount)
        {
            // Fraction of an interval per step; the j = 0 point is the lower measured depth
            // itself.
            var stride = 1d / (middlePointsCount + 1);
            for (int i = fromIndex + 1; i <= toIndexInclusive; i++)
            {
                var lowDepth = source[i - 1];
                var highDepth = source[i];
                var delta = (highDepth - lowDepth) * stride;
                for (int j = 0; j < middlePointsCount + 1; j++)
                {
                    var currentDepth = lowDepth + delta * j;
                    destination.Add(currentDepth);
                }
            }
            destination.Add(source[toIndexInclusive]);
        }

        /// <summary>
        /// Looks up one test place's value at an exact depth. It walks the layers until one is not
        /// shallower than the request and returns NaN when the list is empty, when no such layer
        /// exists, or when that layer's depth differs from the request; an exact match is found
        /// only if the list is ordered by depth. Example: layers at 1 and 2 with request 1.5 stop
        /// at 2 and give NaN.
        /// </summary>
        private static double GetValueAtDepth(TestPlace tp, List<Layer> layers, double desiredDepth, string parameterMnemonics,
            int charId, bool propIsParam)
        {
            if (layers.Count == 0)
            {
                return double.NaN;
            }
            // The bit comparison needs identical doubles; unlike ==, it also tells 0.0 apart from
            // -0.0.
            var desiredBits = BitConverter.DoubleToInt64Bits(desiredDepth);
            var layerIndex = 0;
            while (layers[layerIndex].depth < desiredDepth)
            {
                layerIndex++;
                if (layerIndex == layers.Count)
                {
                    return double.NaN;
                }
            }
            var layerDepthBits = BitConverter.DoubleToInt64Bits(layers[layerIndex].depth);
            if (layerDepthBits != desiredBits)
            {
                return double.NaN;
            }
            if (propIsParam)
            {
                return layers[layerIndex].GetParamVal(parameterMnemonics);
            }
            // Characteristic path: resolves a method for the layer's soil type class and the
            // characteristic id, then evaluates the layer with it.
            var cm = tp.GetTPCM(layers[layerIndex].soiltypeclass, charId);
            return layers[layerIndex].ProcessByMethod(cm, null, false, -1e6);
        }

        /// <summary>
        /// Estimates a horizontal autocorrelation semi-length: each selected test place is reduced
        /// to its mean window residual, those means are binned into cells of HorizontalGridStride
        /// along one coordinate and averaged per cell, and the cell averages, ordered by cell
        /// index, form a series whose first negative autocorrelation lag marks the zero crossing.
        /// </summary>
        private Output<double>.Deduction DeduceHorizontalSof(Func<TestPlace, double> coordinateSelector, DataNode<double> gridStartSource)
        {
            return new Output<double>.Deduction((gate) =>
            {
                var pivot = gate.Get(ResidualsCloud);
                var minZIndex = gate.Get(MinDepthIndex);
                var maxZIndex = gate.Get(MaxDepthIndex);
                var hasPoint = gate.Get(SelectedTestPlacesMask);
                var cellSize = gate.Get(HorizontalGridStride);
                var gridStart = gate.Get(gridStartSource);
                // The key is the cell index; Item1 sums the means and Item2 counts them.
                Dictionary<double, ValueTuple<double, double>> data = new Dictionary<double, ValueTuple<double, double>>();
                int testCount = 0;
                for (int i = 0; i < TestPlacesCount; i++)
                {
                    if (!hasPoint[i])
                        continue;
                    // Counted before the NaN check, so a selected test place with no window values
                    // still counts toward the two-place minimum.
                    testCount++;
                    double total = 0;
                    double divisor = 0;
                    for (int depthIndex = minZIndex; depthIndex <= maxZIndex; depthIndex++)
                    {
                        var value = pivot[i, depthIndex];
                        if (!double.IsNaN(value))
                        {
                            divisor++;
                            total += value;
                        }
                    }

                    // 0 / 0 gives NaN when no value was counted.
                    var mean = total / divisor;
                    if (double.IsNaN(mean))
                    {
                        continue;
                    }
                    var coordinate = coordinateSelector(AllTestPlaces[i]);
                    // Floor keeps negative offsets in negative cells. Example: start 0 and size 2
                    // put coordinate 5 in cell 2 and coordinate -1 in cell -1.
                    var cellIndex = Math.Floor((coordinate - gridStart) / cellSize);
                    ValueTuple<double, double> found;
                    if (!data.TryGetValue(cellIndex, out found))
                    {
                        found = new ValueTuple<double, double>(0, 0);
                    }
                    var newSum = found.Item1 + mean;
                    var newCount = found.Item2 + 1;
                    data[cellIndex] = new ValueTuple<double, double>(newSum, newCount);
                }
                // Fewer than two selected test places leave no series to correlate.
                if (testCount < 2)
                {
                    return double.NaN;
                }
                // Ordered by cell index; empty cells have no entry, so neighbours in this array
                // can be several cells apart.
                var normalizedList = data.OrderBy(p => p.Key).ToArray();
                var normalizedSamples = normalizedList.Select(p => p.Value.Item1 / p.Value.Item2).ToArray();
                // Previous-coefficient value for the interpolation; it stays 1.0 on every
                // iteration.
                var zero = 1.0;
                // Lags 1 to count - 2; with two or fewer cells the loop does not run and DeepestZ
                // is returned.
                for (int i = 1; i < normalizedSamples.Length - 1; i++)
                {
                    var autocorrelation = MathEx.PearsonAutocorrelation(normalizedSamples, 0, normalizedSamples.Length - 1, i);
                    if (autocorrelation < 0)
                    {
                        // The zero crossing is placed between the keys of entries i - 1 and i, and
                        // its offset from key i - 1, in cells, is scaled by cellSize. Example with
                        // linear remapping: coefficient -0.5 between keys 0 and 1 gives 2/3 of a
                        // cell, which is 2 with cell size 3.
                        var interpolated = MathEx.Remap(0, zero, autocorrelation, normalizedList[i - 1].Key, normalizedList[i].Key);
                        return cellSize * (interpolated - normalizedList[i - 1].Key);
                    }
                }
                // No negative coefficient: DeepestZ is returned, as in SofZ.
                return DeepestZ;
            });
        }

        public static string s_TrendEquation_Hack = "";

        /// <summary>
        /// Lazily yields (depth, value) for each non-NaN pivot cell of the selected test places in
        /// the window; generic over the cache type so the gate of any deduction can be passed in.
        /// </summary>
        private IEnumerable<Approximation.Point> YieldSelectedPoints<TCacheData>(Output<TCacheData>.Gate gate)
        {
            var depths = gate.Get(Depths);
            var parameterTable = gate.Get(PivotValues);
            var minDepthIndex = gate.Get(MinDepthIndex);
            var maxDepthIndex = gate.Get(MaxDepthIndex);
            for (int testPlaceIndex = 0; testPlaceIndex < this.AllTestPlaces.Length; testPlaceIndex++)
            {
                if (!IsTestPlaceSelected(testPlaceIndex, gate))
                    continue;
                for (int depthIndex = minDepthIndex; depthIndex <= maxDepthIndex; depthIndex++)
                {
                    var depth = depths[depthIndex];
                    var value = parameterTable[testPlaceIndex, depthIndex];
                    if (double.IsNaN(value))
                        continue;
                    yield return new Approximation.Point(depth, value);
                }
            }
        }

        /// <summary>
        /// Reads the mask through the gate on every call; an index outside the mask throws from
        /// BitArray.
        /// </summary>
        public bool IsTestPlaceSelected<TCacheData>(int tpIndex, Output<TCacheData>.Gate gate)
        {
            return gate.Get(SelectedTestPlacesMask)[tpIndex];
        }

        public int GetDepthsCount<TCacheData>(Output<TCacheData>.Gate gate)
        {
            return gate.Get(Depths).Length;
        }

        /// <summary>
        /// Accepts the bounds in either order: a + b - min gives back the other argument, so (5, 2)
        /// yields min 2 and max 5. MinZ is set before MaxZ.
        /// </summary>
        public void SetMinMaxDepths(double a, double b)
        {
            var min = Math.Min(a, b);
            var max = a + b - min;
            MinZ.Set(min);
            MaxZ.Set(max);
        }
        /// <summary>
        /// Changes one bit inside the existing BitArray through Mutate instead of replacing the
        /// mask.
        /// </summary>
        public void SetSelection(int testPlaceIndex, bool value)
        {
            SelectedTestPlacesMask.Mutate(bits =>
            {
                bits[testPlaceIndex] = value;
            });
        }

        /// <summary>
        /// Reads Field3D with MinZ forced to 0 and restores both depth bounds in the finally block,
        /// so a failure during generation still leaves them as they were.
        /// </summary>
        public List<double[,]> Generate3D()
        {
            // Current values are read before they are overridden.
            var oldMinZ = MinZ.ProvideToAnonymousRequester();
            var oldMaxZ = MaxZ.ProvideToAnonymousRequester();
            List<double[,]> result;
            try
            {
                // Set min depth to zero to simplify resulting data structure
                MinZ.Set(0);
                result = Field3D.ProvideToAnonymousRequester();
            }
            finally
            {
                MinZ.Set(oldMinZ);
                MaxZ.Set(oldMaxZ);
            }
            return result;
        }

        /// <summary>
        /// Overrides the grid origin, strides and ends, runs the parameterless Generate3D, and
        /// restores all six inputs afterwards even on failure. The X and Y ends are the origin plus
        /// width and plus length; HorizontalGridStride, shared by both axes, takes dx. Example: x0
        /// 10, width 20 and dx 5 give a grid from 10 to 30 in 4 cells.
        /// </summary>
        public List<double[,]> Generate3D(double x0, double y0, double dx, double dy, double dz, double width, double length, double depth)
        {
            var oldXGridStart = XGridStart.ProvideToAnonymousRequester();
            var oldYGridStart = YGridStart.ProvideToAnonymousRequester();
            var oldHorizontalGridSTride = HorizontalGridStride.ProvideToAnonymousRequester();
            var oldVerticalStride = VerticalStride.ProvideToAnonymousRequester();
            var oldXGridEnd = DesiredXGridEnd.ProvideToAnonymousRequester();
            var oldYGridEnd = DesiredYGridEnd.ProvideToAnonymousRequester();
            try
            {
                this.XGridStart.Set(x0);
                this.YGridStart.Set(y0);
                this.HorizontalGridStride.Set(dx);
                this.VerticalStride.Set(dz);
                this.DesiredXGridEnd.Set(x0 + width);
                this.DesiredYGridEnd.Set(y0 + length);
                return this.Generate3D();
            }
            finally
            {
                this.XGridStart.Set(oldXGridStart);
                this.YGridStart.Set(oldYGridStart);
                this.HorizontalGridStride.Set(oldHorizontalGridSTride);
                this.VerticalStride.Set(oldVerticalStride);
                this.DesiredXGridEnd.Set(oldXGridEnd);
                this.DesiredYGridEnd.Set(oldYGridEnd);
            }
        }

        /// <summary>
        /// Copies only RowsCount by ColsCount values through the indexer, dropping any unused tail
        /// of a reused Buffer.
        /// </summary>
        private static double[,] CloneWrapperToArray2D(WrapperAroundArrayThatInterpretsItAsMatrix matrix)
        {
            var clone = new double[matrix.RowsCount, matrix.ColsCount];
            for (int rowIndex = 0; rowIndex < matrix.RowsCount; rowIndex++)
            {
                for (int colIndex = 0; colIndex < matrix.ColsCount; colIndex++)
                {
                    clone[rowIndex, colIndex] = matrix[rowIndex, colIndex];
                }
            }
            return clone;
        }

        /// <summary>
        /// Mean of one residual row over an inclusive index window, skipping NaN; NaN when nothing
        /// is counted.
        /// </summary>
        private static double ComputeAverageResidualOnTestPlace(int testPlaceIndex, double[,] residuals, int minDepthIndex, int maxDepthIndex)
        {
            var total = 0d;
            var divider = 0d;
            for (int depthIndex = minDepthIndex; depthIndex <= maxDepthIndex; depthIndex++)
            {
                var residual = residuals[testPlaceIndex, depthIndex];
                if (double.IsNaN(residual))
                    continue;
                divider++;
                total += residual;
            }
            return total / divider;
        }

        /// <summary>
        /// Mean of one residual row over the columns whose depth in zs lies in the half-open range
        /// [z0, z1), skipping NaN; zs must be aligned with the residual columns, as Depths is.
        /// </summary>
        private static double ComputeAverageResidualOnTestPlace(int testPlaceIndex, double[,] residuals, double[] zs, double z0, double z1)
        {
            var total = 0d;
            var divider = 0d;
            for (int i = 0; i < zs.Length; i++)
            {
                var z = zs[i];
                if (z < z0 || z >= z1)
                    continue;
                var residual = residuals[testPlaceIndex, i];
                if (double.IsNaN(residual))
                    continue;
                divider++;
                total += residual;
            }
            return total / divider;
        }

        /// <summary>
        /// Floor of value / stride, clamped at 0. Example: 2.7 with stride 1 gives 2; -0.5 gives
        /// -1, clamped to 0.
        /// </summary>
        private static int GetLowGridIndex(double value, double stride)
        {
            var index = Convert.ToInt32(Math.Floor(value / stride));
            return Math.Max(0, index);
        }

        /// <summary>
        /// Samples a Field3D-shaped result, samples[slab][x, y], at a point by linear interpolation
        /// along Z, then X, then Y. Indices are clamped to the grid; at the last row, column or
        /// slab the upper index equals the lower one, so both ends of that interpolation read the
        /// same value. Cell i is treated as starting at i · step.
        /// </summary>
        public static double InterpolateRandomFieldValue(
            double x, double y, double z, List<double[,]> samples, GeoVisData visData)
        {
            // Turns z into a depth measured down from visData.Depth, so slab 0 sits at the top.
            z = visData.Depth - z;
            var indexX0 = GetLowGridIndex(x, visData.StepX);
            var indexY0 = GetLowGridIndex(y, visData.StepY);
            var indexZ0 = GetLowGridIndex(z, visData.StepZ);
            // Indices beyond the grid are pulled back to the last slab, row or column.
            if (indexZ0 >= samples.Count)
            {
                indexZ0 = samples.Count - 1;
            }
            if (indexX0 >= samples[0].GetLength(0))
            {
                indexX0 = samples[0].GetLength(0) - 1;
            }
            if (indexY0 >= samples[0].GetLength(1))
            {
                indexY0 = samples[0].GetLength(1) - 1;
            }
            var indexX1 = indexX0 + 1 == samples[0].GetLength(0) ? indexX0 : indexX0 + 1;
            var indexY1 = indexY0 + 1 == samples[0].GetLength(1) ? indexY0 : indexY0 + 1;
            var indexZ1 = indexZ0 + 1 == samples.Count ? indexZ0 : indexZ0 + 1;

            // Example: StepX 2 and x = 3 give indexX0 1, so x lies halfway between 2 and 4.
            var valueX0 = indexX0 * visData.StepX;
            var valueY0 = indexY0 * visData.StepY;
            var valueZ0 = indexZ0 * visData.StepZ;

            var valueX1 = valueX0 + visData.StepX;
            var valueY1 = valueY0 + visData.StepY;
            var valueZ1 = valueZ0 + visData.StepZ;
            
            // Names read valXYZ: first digit X, second Y, third Z, with 0 for the lower index and
            // 1 for the upper.
            var val000 = samples[indexZ0][indexX0, indexY0];
            var val001 = samples[indexZ1][indexX0, indexY0];
            var mid00 = MathEx.Remap(z, valueZ0, valueZ1, val000, val001);
            var val100 = samples[indexZ0][indexX1, indexY0];
            var val101 = samples[indexZ1][indexX1, indexY0];
            var mid10 = MathEx.Remap(z, valueZ0, valueZ1, val100, val101);
            var val010 = samples[indexZ0][indexX0, indexY1];
            var val011 = samples[indexZ1][indexX0, indexY1];
            var mid01 = MathEx.Remap(z, valueZ0, valueZ1, val010, val011);
            var val110 = samples[indexZ0][indexX1, indexY1];
            var val111 = samples[indexZ1][indexX1, indexY1];
            var mid11 = MathEx.Remap(z, valueZ0, valueZ1, val110, val111);

            // Collapses X between mid00 and mid10 and between mid01 and mid11, leaving only Y.
            var val00 = MathEx.Remap(x, valueX0, valueX1, mid00, mid10);
            var val01 = MathEx.Remap(x, valueX0, valueX1, mid01, mid11);

            var val = MathEx.Remap(y, valueY0, valueY1, val00, val01);
            return val;
        }

        /// <summary>
        /// Creates the dictionary reused by ErrorMetricsZ, with one NaN entry per defined metric.
        /// </summary>
        private static Dictionary<ErrorMetrics.ErrorMetricsFunction, double> CreateErrorMetricsFunctionsValuesDictionary()
        {
            var count = ErrorMetrics.AllDefinedFunctions.Count;
            var d = new Dictionary<ErrorMetrics.ErrorMetricsFunction, double>(count);
            foreach (var function in ErrorMetrics.AllDefinedFunctions)
            {
                d.Add(function, double.NaN);
            }
            return d;
        }

        /// <summary>
        /// Formats a matrix row by row as nested brackets, with a trailing comma after each value
        /// and each row.
        /// </summary>
        public static string MatrixToText(WrapperAroundArrayThatInterpretsItAsMatrix mtx)
        {
            var sb = new StringBuilder();
            sb.Append("[\n");
            var rowsCount = mtx.RowsCount;
            var colsCount = mtx.ColsCount;
            for (int rowIndex = 0; rowIndex < rowsCount; rowIndex++)
            {
                sb.Append("\t[ ");
                for (int colIndex = 0; colIndex < colsCount; colIndex++)
                {
                    var value = mtx[rowIndex, colIndex];
                    // ToString follows the current culture, which may write a comma as the decimal
                    // separator; it is turned into a dot so the commas between values stay
                    // unambiguous.
                    var str = value.ToString().Replace(',', '.');
                    sb.Append(str);
                    sb.Append(", ");
                }
                sb.Append("],\n");
            }
            sb.Append("]");
            return sb.ToString();
        }
    }
}
