/*
 * Estimates pile bearing capacity layer by layer from cone penetration data. Compute walks the
 * layers in order. At each depth it averages cone resistance over a window of plus or minus 1.5
 * shaft diameters, clamps the samples to within 30% of that mean and averages again. That value
 * becomes a base resistance through a K factor and a unit shaft friction through an alpha divisor
 * capped by a maximum. Shaft friction accumulates over layer thicknesses, so each depth's result
 * depends on every shallower layer. The tables take soil indexes 0..7 in SoilType order and pile
 * indexes from the two Map methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace dorvatra.computing
{
    static class LCPC
    {
        /// <summary>
        /// Compute reads LayersInfo in list order and treats each depth as the bottom of its layer,
        /// so depths should increase; a smaller depth gives a negative thickness and lowers the
        /// accumulated shaft value.
        /// </summary>
        public struct Input
        {
            public double ShaftDiameter_m;
            /// <summary>
            /// Column selector for _ks, taken modulo 2; MapPileTypeIndex_Base yields only 0 or 1.
            /// </summary>
            public int BasePileTypeIndex;
            /// <summary>
            /// Column index into _alphas and _maxFs; MapPileTypeIndex_Shaft yields 0..3, within the
            /// four columns of _alphas.
            /// </summary>
            public int ShaftPileTypeIndex;
            public IReadOnlyList<LayerInfo> LayersInfo;

            /// <summary>
            /// Each total is (Qb + Qs) times CfNumerator divided by CfDenominator; a zero
            /// denominator gives infinity or NaN under double arithmetic.
            /// </summary>
            public double CfNumerator;
            public double CfDenominator;
            public double SectionPerimeter;
            public double SectionArea;

            public struct LayerInfo
            {
                public double Depth_m;
                public double ConeResistance_kPa;
                /// <summary>
                /// Row index into the tables in SoilType order; a value outside 0..7, including
                /// Unsupported (-1), throws IndexOutOfRangeException.
                /// </summary>
                public int SoilTypeIndex;
            }
        }

        /// <summary>
        /// Four parallel lists of layersCount + 1 entries: entry 0 is a depth-0 row of zeros and
        /// entry i + 1 belongs to layer i.
        /// </summary>
        public struct Output
        {
            public List<double> Depths;
            public List<double> Bases;
            public List<double> Shafts;
            public List<double> Totals;
        }

        public enum SoilType
        {
            SoftClayAndMud = 0,
            ModeratelyCompactClay = 1,
            SiltAndLooseSand = 2,
            CompactToStiffClayAndCompactSilt = 3,
            SoftChalk = 4,
            ModeratelyCompactSandAndGravel = 5,
            WeatheredToFragmentedChalk = 6,
            CompactToVeryCompactSandAndGravel = 7,
            Unsupported = -1
        }

        public static Output Compute(ref Input input)
        {
            int layersCount = input.LayersInfo.Count;
            var output = new Output()
            {
                Depths = InitialList(layersCount),
                Bases = InitialList(layersCount),
                Shafts = InitialList(layersCount),
                Totals = InitialList(layersCount),
            };

            // Half-width of the averaging window. With a non-negative diameter the current layer
            // always lies in its own window, so the sample set is never empty.
            double rang = 1.5 * input.ShaftDiameter_m;
            double A = input.SectionArea;
            double U = input.SectionPerimeter;
            double fSum = 0;

            for (int i = 0; i < layersCount; i++)
            {
                var z = input.LayersInfo[i].Depth_m;
                var layersBeingSearched = SelectSamplesForDepth(z, rang, input.LayersInfo);

                double r;
                double qc = ComputeQc(input.BasePileTypeIndex, layersBeingSearched, z, out r);

                // Depths[i] still holds the previous layer's depth, or the seeded 0 for the first
                // layer, so dH is this layer's thickness; depths 2 and 5 give dH 2, then 3.
                var dH = z - output.Depths[i];
                // Friction uses this layer's own soil type but the window-averaged qc.
                var f_unit = ComputeFUnit(input.ShaftPileTypeIndex, input.LayersInfo[i].SoilTypeIndex, qc);

                fSum += f_unit * dH;

                // Base resistance depends only on the current window, while shaft resistance uses
                // the running sum over this layer and all layers above it.
                double Qb = r * A;
                double Qs = fSum * U;

                output.Depths.Add(z);
                output.Bases.Add(Qb);
                output.Shafts.Add(Qs);
                output.Totals.Add(input.CfNumerator * (Qb + Qs) / input.CfDenominator);
            }

            return output;
        }

        /// <summary>
        /// Each band includes its upper bound: with min 1 and max 5, a value of 1 gives ifLow, 5
        /// gives ifMid and 5.1 gives ifHigh.
        /// </summary>
        private static SoilType SelectFrom3(double value, double min, double max, SoilType ifLow, SoilType ifMid, SoilType ifHigh)
        {
            if (value <= min)
            {
                return ifLow;
            }
            if (value <= max)
            {
                return ifMid;
            }
            return ifHigh;
        }

        /// <summary>
        /// Chooses the category from the soil mnemonic group and the layer's qc parameter;
        /// mnemonics outside both groups give Unsupported, which the tables cannot index.
        /// </summary>
        public static SoilType SoilTypeIndexOf(models.Layer layer)
        {
            var SoilTypeID = layer.soiltype;
            var soilType = App.soiltypes.GetSoilType(SoilTypeID);

            double qc = layer.GetParamVal("qc");
            switch(soilType.mnemo)
            {
                // клаи и пылеватый грунты
                case "ST_CLAY":
                case "ST_VERY_STIFF_FINE_GRAINED_SOIL": // очень жесткие грунты мелкозернистые
                case "ST_SENSITIVE_FINE_GRAINED":       // чувствительные грунты мелкозернистые
                case "ST_SILT_MIXTURE":                 // смесь грунтов пылеватая
                case "ST_ORGANIC_SOIL_TO_CLAY":         // глинистый органический грунт
                    return SelectFrom3(qc, 1, 5, SoilType.SoftClayAndMud, SoilType.ModeratelyCompactClay, SoilType.CompactToStiffClayAndCompactSilt);

                // пески, дошли до гравия и малопрочных скальных грунтов
                case "ST_SAND":                         // песок
                case "ST_DENSE_TO_GRAVELLY_SAND":       // плотные до гравелистого грунты
                case "ST_VERY_DENSE_STIFF_SOIL":        // очень плотные жесткие грунты
                case "ST_SAND_MIXTURE":                 // смесь грунтов песчанистая
                    return SelectFrom3(qc, 5, 12, SoilType.SiltAndLooseSand, SoilType.ModeratelyCompactSandAndGravel, SoilType.CompactToVeryCompactSandAndGravel);

                default:
                    return SoilType.Unsupported;
            }
        }

        /// <summary>
        /// Example: 1 and 8 map to 1; 0 and 3 map to 0.
        /// </summary>
        public static int MapPileTypeIndex_Base(int initial)
        {
            if (initial == 1 || initial >=8) // Забивные или Буронабивные и выше
            {
                return 1;
            }
            return 0;
        }

        public static int MapPileTypeIndex_Shaft(int initial)
        {
            // An input outside 0..12 throws IndexOutOfRangeException.
            return _shaftPileIndexesMap[initial];
        }
        
        private static LCPC.Input.LayerInfo[] SelectSamplesForDepth(double z, double a, IReadOnlyList<LCPC.Input.LayerInfo> all)
        {
            // The window [z - a, z + a] is inclusive at both ends; it scans every layer and keeps
            // input order.
            return all.Where(x => x.Depth_m >= z - a && x.Depth_m <= z + a).ToArray();
        }

        private static double ComputeQc(int pileTypeIndex, IReadOnlyList<LCPC.Input.LayerInfo> samples, double z, out double r)
        {
            // Example: samples 10, 10 and 40 average 20. Clamping to [14, 26] gives 14, 14 and 26,
            // and their average of 18 is returned.
            double avg = samples.Sum(x => x.ConeResistance_kPa) / samples.Count;

            var clampedToAvg = samples.Select(x => Clamp(x.ConeResistance_kPa, avg * 0.7, avg * 1.3)).ToArray();
            avg = clampedToAvg.Sum() / clampedToAvg.Length;

            // r is the clamped average times the mean K of the samples' soil types; if every
            // sample has K 0.50 and the average is 18, r is 9.
            r = samples.Sum(x => FetchK(pileTypeIndex, x.SoilTypeIndex) * avg) / (double)samples.Count;
            return avg;
        }

        private static double ComputeF(int pileTypeIndex, double avgQc, IReadOnlyList<LCPC.Input.LayerInfo> samples)
        {
            // Mean over the samples of each sample's capped friction, min(maxF, avgQc / alpha).
            var sum = samples.Sum(x => Math.Min(FetchMaxF(pileTypeIndex, x.SoilTypeIndex), avgQc / FetchAlpha(pileTypeIndex, x.SoilTypeIndex)));
            return sum / samples.Count;
        }

        private static double ComputeFUnit(int pileTypeIndex, int soilTypeIndex, double qc)
        {
            var alpha = FetchAlpha(pileTypeIndex, soilTypeIndex);
            var maxF = FetchMaxF(pileTypeIndex, soilTypeIndex);

            // Example: soil 0 with pile 0 gives alpha 30 and maxF 15; qc 300 yields 10, and qc 900
            // yields 30, capped to 15.
            return Math.Min(maxF, qc / alpha);
        }

        /// <summary>
        /// Rows follow SoilType order 0..7; the base pile index selects one of the two columns.
        /// </summary>
        static double[,] _ks = new[,]
        {
            {0.40, 0.50},
            {0.35, 0.45},
            {0.40, 0.50},
            {0.45, 0.55},
            {0.20, 0.30},
            {0.40, 0.50},
            {0.20, 0.40},
            {0.30, 0.40},
        };

        private static double FetchK(int pileTypeIndex, int soilTypeIndex)
        {
            return _ks[soilTypeIndex, pileTypeIndex % 2];
        }

        /// <summary>
        /// Rows by soil type, columns by shaft pile index 0..3; qc is divided by the selected
        /// value.
        /// </summary>
        static double[,] _alphas = new double[,]
        {
            { 30,  90,  90,  30},
            { 40,  80,  40,  80},
            { 60, 150,  60, 120},
            { 60, 120,  60, 120},
            {100, 120, 100, 120},
            {100, 200, 100, 200},
            { 60,  80,  60,  80},
            {150, 300, 150, 200},
        };

        private static double FetchAlpha(int pileTypeIndex, int soilTypeIndex)
        {
            return _alphas[soilTypeIndex, pileTypeIndex];
        }

        /// <summary>
        /// Rows by soil type, columns by shaft pile index; FetchMaxF scales the entries by 1000.
        /// Math.Min returns NaN when either argument is NaN, so reading a NaN entry gives NaN
        /// friction.
        /// </summary>
        static double[,] _maxFs = new[,]
        {
            {0.015, 0.015, 0.015, 0.015, 0.035,   double.NaN},
            {0.035, 0.035, 0.035, 0.035,  0.08,   0.120     },
            {0.035, 0.035, 0.035, 0.035,  0.08,   double.NaN},
            {0.035, 0.035, 0.035, 0.035,  0.08,     0.20    },
            {0.035, 0.035, 0.035, 0.035,  0.08,   double.NaN},
            {0.080, 0.035, 0.080, 0.080,  0.12,     0.20    },
            {0.120, 0.080, 0.120, 0.120,  0.15,     0.20    },
            {0.120, 0.080, 0.120, 0.120,  0.15,     0.20    },
        };

        private static double FetchMaxF(int pileTypeIndex, int soilTypeIndex)
        {
            return _maxFs[soilTypeIndex, pileTypeIndex] * 1000;
        }

        /// <summary>
        /// Maps the 13 pile kinds (index 0..12) to shaft columns 0..3.
        /// </summary>
        static int[] _shaftPileIndexesMap =
        {
            0, // "Задавливаемая"
            1, // "Забивная железобетонная призматическая"
            0, // "Забивная железобетонная цилиндрическая"
            0, // "Винтовая"
            1, // "Буронабивная с уширением и заделкой острия в скальнmй грунт"
            0, // "Буронабивная с уширением и заделкой острия в дисперсный грунт"
            0, // "Буронабивная с уширением и отсутствием заделки в несущий грунт"
            0, // "Буронабивная без уширения и отсутствием заделки в несущий грунт"
            2, // "Призматическая висячая вставная железобетонная, с заделкой в дисперсный грунт"
            2, // "Призматическая висячая вставная буронабивная с уширением, с заделкой в дисперсный грунт"
            3, // "Буроопускная"
            3, // "Буроопускная с ростверком в уровне спланированной поверхности земли (грунта)"
            2, // "Составная металлическая трубчатая из труб диаметром 273 мм в соответствии ГОСТ 8731-74"
        };

        private static double Clamp(double val, double min, double max)
        {
            // If min exceeds max, the result is min.
            return Math.Max(Math.Min(val, max), min);
        }

        private static List<double> InitialList(int layersCount)
        {
            // Seeds the list with the depth-0 row; the capacity covers that row plus one entry per
            // layer.
            return new List<double>(layersCount + 1) { 0 };
        }
    }
}
