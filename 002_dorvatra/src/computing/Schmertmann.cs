/*
 * Estimates pile bearing capacity from the layers of a cone penetration test, and a spacing
 * between two test places from how alike their qc profiles are. Schmertmann.Compute walks the
 * layers top to bottom. For each layer it appends one value to each of the pile's lists: depth,
 * cumulative side friction, tip resistance and capacity. OptimalTestDistance scales the
 * straight-line distance between test places by (1.5 - hvi), where hvi compares the qc series of
 * two places down to their shared depth. Both read project data through App.prj, and Compute also
 * reads App.soiltypes.
 */
using dorvatra.models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace dorvatra.computing
{
	/// <summary>
	/// Row-major view over a flat array: element (r, c) is at r * ColsCount + c, so with 3 columns
	/// [1, 2] maps to index 5. The only bounds check is the array's own.
	/// </summary>
	public class WrapperAroundArrayThatInterpretsItAsMatrix
	{
		public double[] Buffer { get; set; }
		public int RowsCount { get; set; }
		public int ColsCount { get; set; }

		public WrapperAroundArrayThatInterpretsItAsMatrix(double[] buffer, int rows, int cols)
		{
			Buffer = buffer;
			RowsCount = rows;
			ColsCount = cols;
		}

		public double this[int row, int col]
		{
			get
			{
				int index = row * ColsCount + col;
				return Buffer[index];
			}
			set
			{
				int index = row * ColsCount + col;
				Buffer[index] = value;
			}
		}
	}

	class MethodInapplicableException : Exception
	{
		public MethodInapplicableException(string message) : base(message)
		{
		}

		/// <summary>
		/// True when the exception was built with a null or empty message.
		/// </summary>
		public bool IsSilent => string.IsNullOrEmpty(Message);
	}

	static class OptimalTestDistance
	{
		interface ITestPlace
		{
			int? link_buildings { get; }
			double x { get; }
			double y { get; }
			double testdepth { get; }
			IReadOnlyList<double> depths { get; }
			IReadOnlyList<double> qcs { get; }
		}

		/// <summary>
		/// Each read of depths or qcs queries the project again and builds a new list, so Hvi
		/// rebuilds them on every indexed access inside its loops.
		/// </summary>
		class RealTestPlace : ITestPlace
		{
			private TestPlace testPlace;

			public RealTestPlace(TestPlace testPlace)
			{
				this.testPlace = testPlace;
			}

			public IReadOnlyList<double> depths => App.prj.GetTestByTestplace(testPlace.id).layers.Select(x => x.depth).ToList();
			public IReadOnlyList<double> qcs => App.prj.GetTestByTestplace(testPlace.id).layers.Select(x => x.GetParamVal("qc")).ToList();
			public int? link_buildings => testPlace.link_buildings;
			public double x => testPlace.x;
			public double y => testPlace.y;
			public double testdepth => testPlace.testdepth;
		}

		public static double Linear(TestPlace a, TestPlace b)
		{
			var first = new RealTestPlace(a);
			var second = new RealTestPlace(b);
			return Linear(first, second);
		}

		private static double Linear(ITestPlace a, ITestPlace b)
		{
			var dist = DistanceBetween(a, b);
			var hvi = Hvi(a, b, dist);
			return OptimalDistance(dist, hvi);
		}

		public static double Flat(TestPlace a, TestPlace b)
		{
			var first = new RealTestPlace(a);
			var second = new RealTestPlace(b);
			return Flat(first, second);
		}

		/// <summary>
		/// Averages hvi over every unordered pair of test places in the building linked to a; b's
		/// building is not consulted. A null link makes .Value throw, and with fewer than two
		/// places pairscount is 0 and the average becomes NaN.
		/// </summary>
		private static double Flat(ITestPlace a, ITestPlace b)
		{
			var b1 = App.prj.GetBuilding(a.link_buildings.Value);

			var bld = b1.TestPlaces;

			double totalhvi = 0;

			for (int i = 0; i < bld.Count; i++)
			{
				for (int j = i + 1; j < bld.Count; j++)
				{
					var one = new RealTestPlace(bld[i]);
					var two = new RealTestPlace(bld[j]);
					var dist = DistanceBetween(one, two);
					totalhvi += Hvi(one, two, dist);
				}
			}

			var straightdist = DistanceBetween(a, b);
			//на сколько пар можно разделить точки
			int pairscount = bld.Count * (bld.Count - 1) / 2;
			var averagehvi = totalhvi / pairscount;
			return OptimalDistance(straightdist, averagehvi);
		}

		/// <summary>
		/// Example: distance 10 with hvi 0.5 gives 10; hvi 1 shrinks it to half the distance, hvi 0
		/// stretches it to 1.5 times.
		/// </summary>
		private static double OptimalDistance(double distance, double hvi)
		{
			return distance * (1.5 - hvi);
		}

		private static double DistanceBetween(ITestPlace a, ITestPlace b)
		{
			var deltaX = a.x - b.x;
			var deltaY = a.y - b.y;
			return Math.Sqrt(deltaX * deltaX + deltaY * deltaY);
		}

		/// <summary>
		/// Compares both qc series over the first n layers, where n is the smaller count of layers
		/// at or above the shallower test depth. Identical places at distance 0 give hvi 1, and a
		/// larger distance or larger difference lowers it.
		/// </summary>
		private static double Hvi(ITestPlace a, ITestPlace b, double dist)
		{
			int n, first, second;
			double mean1, mean2, std1, std2, cov2, r, num, d, ave_abs_dev, hvi;
			{
				double depth = Math.Min(a.testdepth, b.testdepth);
				first = a.depths.Count(x => x <= depth);
				second = b.depths.Count(x => x <= depth);
				n = Math.Min(first, second);
				mean1 = Mean(a.qcs, n);
				mean2 = Mean(b.qcs, n);
				std1 = Stdev(a.qcs, n, mean1);
				std2 = Stdev(b.qcs, n, mean2);
				var cov = 0.0;
				for (int q = 0; q < n; q++)
				{
					var dif_1 = a.qcs[q] - mean1;
					var dif_2 = b.qcs[q] - mean2;
					cov += dif_1 * dif_2;
				}
				// Covariance divides by n while Stdev divides by n - 1, so r is built from these
				// two differing normalisations.
				cov2 = cov / n;
				r = cov2 / std1 / std2;
				var abs_dev = 0.0;
				for (int q = 0; q < n; q++)
				{
					var qc1 = a.qcs[q];
					var qc2 = b.qcs[q];
					abs_dev += Math.Abs(qc1 - qc2);
				}
				ave_abs_dev = abs_dev / n;
				// The deviation scale depends only on depth; at depth 1 it is 0.1 * (23.86 - 4.3)
				// = 1.956.
				d = 0.1 * (23.86 * Math.Pow((depth) / (1.0), 0.46) - 4.3);
			}
			// Capped at 1 so the deviation term never goes negative.
			var deviationRatio = Math.Min(1, ave_abs_dev / d);
			var correlationTerm = 0.5 * (r + 1.0);
			var distanceTerm = 1.0 - Math.Exp(-0.25 * dist);
			hvi = 1.0 - distanceTerm * (0.8 * (1.0 - deviationRatio) + 0.2 * correlationTerm);
			return hvi;
		}
		private static double Mean(IEnumerable<double> source, int num)
		{
			var sum = source.Take(num).Sum();
			// Divides by num, not by the count actually taken; num 0 yields NaN.
			return sum / num;
		}

		private static double Stdev(IEnumerable<double> source, int num, double mean)
		{
			var sum = source.Take(num).Select(x => x - mean).Select(x => x * x).Sum();
			// Sample variance with num - 1; num 1 divides by zero.
			var var = sum / (num - 1);
			return Math.Sqrt(var);
		}
	}

	public static class Schmertmann
	{
		//таблица 15.4. Выбрал 1, qc<=2, пологие, погружение
		private static double[] _timberOrConcretePolynomial = new double[]
		{
			1.252036,
			-1.018812,
			-0.5273434,
			1.414578,
			-0.7783976,
			0.1382887
		};
		/// <summary>
		/// Coefficients in ascending power order, constant first, as QuinticPolynomial reads them;
		/// the timber/concrete set above uses the same layout.
		/// </summary>
		private static double[] _steelPolynomial = new double[]
		{
			1.249057,
			0.9582148,
			-1.133679,
			2.118541,
			-1.105052,
			0.1917603
		};

		/// <summary>
		/// AddZerothLayer runs first, before any list is appended to. If a
		/// MethodInapplicableException is thrown partway, the per-layer lists stay filled only up
		/// to the failing layer.
		/// </summary>
		public static void Compute(int testPlaceId, Pile pile)
		{
			pile.AddZerothLayer();
			var layers = App.prj.GetTestByTestplace(testPlaceId).layers;
			double sideLength;
			double area;
			double perimeter;
			if (pile.section == 0)
			{
				// Rectangular section: side is the mean of width and height; otherwise the
				// diameter is used.
				sideLength = 0.5 * (pile.width + pile.height);
				area = pile.width * pile.height;
				perimeter = pile.width + pile.width + pile.height + pile.height;
			}
			else
			{
				sideLength = pile.diametr;
				area = pile.diametr * pile.diametr * Math.PI / 4.0;
				perimeter = pile.diametr * Math.PI;
			}
			// Depth below which the sand coefficient is scaled down linearly.
			double constant = 8 * sideLength;

			double F = 0d;
			for (int i = 0; i < layers.Count; i++)
			{
				var layer = layers[i];
				double currentDepth = layer.depth;
				pile.depths.Add(currentDepth);
				double fs = layer.GetParamVal("fs");
				// fs is capped at 120 before dividing by 98.0665, the kPa-per-kgf/cm² factor, so
				// 120 becomes about 1.224.
				fs = Math.Min(120, fs);
				double fsInKsc = fs / 98.0665;
				fsInKsc = Math.Min(2, fsInKsc);
				var polynomial = GetPolynomialForPileTypeIndex(pile.PileTypeIndex);
				double q = QuinticPolynomial(fsInKsc, polynomial);
				double c;
				switch (App.soiltypes.GetSoilTypeClass(layer.soiltype))
				{
					case 1:
						c = 1;
						break;
					case 2:
						if (pile.section != 0 || pile.PileTypeIndex != (int)PileType.Concrete)
							throw new MethodInapplicableException("Если в грунте встречаются пески, то допускается использовать только бетонные прямоугольные сваи");
						double koef = currentDepth / Math.Max(pile.width, pile.height);
						double d = SandCoefficientApproximation(koef);
						// Example: sideLength 0.3 gives constant 2.4, so at depth 2 c = d * 2 /
						// 2.4; beyond 2.4 the full d applies.
						c = currentDepth > constant ? d : d * currentDepth / constant;
						break;
					default:
						throw new MethodInapplicableException("Метод неприменим для мерзлых грунтов");
				}
				// F accumulates over layers, so each Flist entry is the side friction down to that
				// layer times the perimeter.
				F += q * fs * layer.thickness * c;
				pile.Flist.Add(F * perimeter);

				var Qc = QcTip(i, sideLength, layers);
				pile.Rlist.Add(0.5 * Qc * area);

				var f_i = pile.Rlist.Last();
				var f_f = pile.Flist.Last();
				// Capacity multiplies by CapCf_1 and divides by CapCf_2, applied to the sum of tip
				// and side values.
				var capacity = pile.CapCf_1 * (f_i + f_f) / pile.CapCf_2;
				pile.capacitys.Add(capacity);
			}
		}

		private static IReadOnlyList<double> GetPolynomialForPileTypeIndex(int idx)
		{
			switch ((PileType)idx)
			{
				case PileType.Wooden:
				case PileType.Concrete:
					return _timberOrConcretePolynomial;
				case PileType.SteelPipeLight:
					return _steelPolynomial;
				default:
					throw new ArgumentException();
			}
		}

		public static double QcTip(int layerIndex, double diameter, IReadOnlyList<Layer> layers)
		{
			var qc1 = Qc_1(layerIndex, diameter, layers, out double minQcBelow);
			var qc2 = Qc_2(layerIndex, diameter, minQcBelow, layers);
			// An unfilled Qc_1 stays +Infinity, so this cap of 30000 also bounds that case.
			return Math.Min(30000d, qc1 + qc2);
		}

		private static double Qc_1(int from, double diameter, IReadOnlyList<Layer> layers, out double minQcBelow)
		{
			// The first loop skips layers shallower than 0.7 diameters below the current one,
			// stopping at the last layer at most. The second loop then takes the minimum
			// DutchAvgQc over ranges ending within 4 diameters.
			double rangeNearBottom = 0.7 * diameter;
			double rangeBelowBottom = 4 * diameter;

			var currentLayer = layers[from];
			var currentDepth = currentLayer.depth;

			int index = from;
			for (; index < layers.Count - 1 && layers[index].depth < currentDepth + rangeNearBottom; ++index)
			{
			}

			double Qc_1 = double.PositiveInfinity;
			for (; index < layers.Count && layers[index].depth < currentDepth + rangeBelowBottom; ++index)
			{
				var avgLocal = DutchAvgQc(from, index, layers);
				if (avgLocal < Qc_1)
					Qc_1 = avgLocal;
			}

			// Qc_1 в 15.46, она равна этому минимуму и Qc_3/2, Qc_3 в 15.42
			minQcBelow = double.PositiveInfinity;
			// Runs from the current layer through index, which after the loop above is the first
			// layer past the averaged range when one exists.
			for (int i = from; i <= index && i < layers.Count; ++i)
			{
				var qc = 1000 * layers[i].GetParamVal("qc");
				minQcBelow = Math.Min(minQcBelow, qc);
			}
			return Qc_1;
		}

		private static double Qc_2(int from, double diameter, double threshold, IReadOnlyList<Layer> layers)
		{
			double r = 8 * diameter;
			// Finds the first layer at or below 8 diameters above the current depth, never past
			// the current one. The sum is then spread over the full 8-diameter height.
			double ranger = layers[from].depth - r;

			int index = 0;
			for (; index < from && layers[index].depth < ranger; ++index)
			{
			}

			double sum = SumQcH_ShortestBackwardsPath(index, from, threshold, layers);
			return sum / r;
		}

		private static double DutchAvgQc(int from, int to, IReadOnlyList<Layer> layers)
		{
			// формула голландського конуса 15.42
			double sum = 0;

			for (int i = from; i <= to; ++i)
			{
				sum += layers[i].GetParamVal("qc");
			}

			double localMin = double.PositiveInfinity;
			// Second pass walks upward keeping a running minimum. Example: qc 3, 1, 2 gives 6 + (2
			// + 1 + 1) = 10 over 6, times 1000 ≈ 1666.7.
			for (int i = to; i >= from; --i)
			{
				localMin = Math.Min(localMin, layers[i].GetParamVal("qc"));
				sum += localMin;
			}

			// умножаем на 1000, потому что qc_m и фи должны быть в кПА
			return 1000 * sum / ((to - from + 1) * 2);
		}

		private static double SumQcH_ShortestBackwardsPath(int target, int start, double minSoFar, IReadOnlyList<Layer> layers)
		{
			//движемся назад от ближнего к объекту грунта, пока не дойдём до места рассчёта
			//циклы из соображения скорости

			//суммируем в кПа, для того чтоб немного увеличить выразительность
			double sum = 0;
			// The minimum carries upward, so a weak layer lowers every layer above it. Example:
			// seed 5000 with qc 4 and 6 (thickness 1, bottom first) adds 4000 + 4000.
			for (int i = start; i >= target; --i)
			{
				double currentQc = 1000 * layers[i].GetParamVal("qc");
				minSoFar = Math.Min(currentQc, minSoFar);

				sum += minSoFar * layers[i].thickness;
			}

			return sum;
		}

		private static double SandCoefficientApproximation(double x)
		{
			//формула найдена методом линии тренда в MS Excel по табл 15.1
			double result = 197.7348 + 369.2226 * Math.Exp(-0.1067138 * x);
			// At x = 0 this is about 2.007, and for large x it tends toward about 0.700.
			return result / 282.5;
		}

		/// <summary>
		/// Needs at least six coefficients; powers are built by repeated multiplication.
		/// </summary>
		private static double QuinticPolynomial(double x, IReadOnlyList<double> polynomial)
		{
			double x2 = x * x;
			double x3 = x * x2;
			double x4 = x * x3;
			double x5 = x * x4;
			return polynomial[0] +
			   polynomial[1] * x +
			   polynomial[2] * x2 +
			   polynomial[3] * x3 +
			   polynomial[4] * x4 +
			   polynomial[5] * x5;
		}
	}
}
