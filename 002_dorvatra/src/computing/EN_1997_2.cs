/*
 * Turns a cone penetration profile and pile parameters into base resistance, shaft resistance and
 * bearing capacity for each probing row. Input holds rows ordered by increasing depth and can clip
 * cone resistance in place beforehand. Compute walks the rows from index 1 down. For each row,
 * ComputeLayer combines mean cone values over a zone below the tip (Qs_1, then an upward
 * minimum-capped mean) with one over a zone above it (Qs_3), and adds the friction accumulated so
 * far. Cone stress is capped at 15000 kPa at several steps, and a NaN base resistance is replaced
 * by the previous row's value.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace dorvatra.computing
{
    public static class EN_1997_2
    {
        /// <summary>
        /// Passed by ref, so ComputeLayer and the helpers read it without copying, while
        /// ClipConeResistance changes the ProbingData elements themselves.
        /// </summary>
        public struct Input
        {
            public ProbingDataElement[] ProbingData;
            public PileParameters PileParameters;
            /// <summary>
            /// Bearing capacity is CfInNumerator · (base + shaft) / CfInDenominator.
            /// </summary>
            public double CfInNumerator;
            public double CfInDenominator;

            /// <summary>
            /// Works in place from top to bottom. Clipped values never fall below 12000 kPa, so
            /// clipping earlier rows does not change the run lengths measured for later rows.
            /// </summary>
            public void ClipConeResistance()
            {
                for (int i = 0; i < ProbingData.Length; i++)
                {
                    ProbingData[i].ConeResistance_kPa = ComputeClippedConeResistance(i);
                }
            }
            private double ComputeClippedConeResistance(int index)
            {
                double resistance = ProbingData[index].ConeResistance_kPa;
                const double threshold1 = 12.0 * 1000.0;
                const double threshold2 = 15.0 * 1000.0;
                // Values under 12000 kPa pass unchanged. Higher values in a run thinner than 1 m
                // become 12000, and the rest are capped at 15000. Example: rows at 2.0, 2.2 and
                // 2.4 m, each 0.2 m thick and all above 12000, form a 0.6 m run, so each becomes
                // 12000.
                if (resistance < threshold1) return resistance;
                double rangeThis = RangeWhereEverythingIsGreaterThanThreshold(index, threshold1);
                if (rangeThis < 1.0) return threshold1;
                return Math.Min(threshold2, resistance);
            }
            private double RangeWhereEverythingIsGreaterThanThreshold(int index, double threshold)
            {
                int iFrom = index;
                // Both scans stop before the first element below the threshold, so iFrom and iTo
                // stay within ProbingData.
                for (; iFrom > 0 && ProbingData[iFrom - 1].ConeResistance_kPa >= threshold; iFrom--) { }
                int iTo = index;
                for (; iTo < ProbingData.Length - 1 && ProbingData[iTo + 1].ConeResistance_kPa >= threshold; iTo++) { }
                // Adding the first row's thickness makes a lone row count its own thickness, so
                // one 0.5 m row gives 0.5.
                return ProbingData[iTo].Depth_m - ProbingData[iFrom].Depth_m + ProbingData[iFrom].Thickness_m;
            }
        }

        public struct Output
        {
            public IReadOnlyList<LayerDataElement> LayersData;
            public struct LayerDataElement
            {
                public double Depth_m;
                public double MaxBaseResistance_kN;
                public double MaxShaftResistance_kN;
                public double BearingCapacity_kN;
            }
        }
        public struct ProbingDataElement
        {
            public double Depth_m;
            public double Thickness_m;
            public double ConeResistance_kPa;
            public SoilType SoilType;
        }
        public struct PileParameters
        {
            public double ShaftDiameter_m;
            /// <summary>
            /// WideShaftDiameter_m sets the base area and the sizes of the zones below and above
            /// the tip, while ShaftDiameter_m sets the perimeter.
            /// </summary>
            public double WideShaftDiameter_m;
            public PileType PileType;
        }

        public enum SoilType
        {
            FineOrCoarseSand,
            VeryCoarseSand,
            Gravel,
            Clay,
            Silt,
            Peat
        }
        public enum PileType
        {
            DrivenPrefabricated,
            HollowDrivenWithClosedEnd,
            FlightAuger_CptCarriedBeforeInstallation,
            FlightAuger_InstallationInVicinityOfCpt,
            Bored
        }

        public static Output Compute(ref Input input)
        {
            Output result;
            result = default;
            // Index 0 is never computed and stays default, because shaft friction for row i needs
            // row i-1.
            var layersData = new Output.LayerDataElement[input.ProbingData.Length];
            double frictionSoFar = 0;
            double sectionDiameter = input.PileParameters.ShaftDiameter_m;
            double sectionPerimeter = sectionDiameter * Math.PI;
            double wideSectionDiameter = input.PileParameters.WideShaftDiameter_m;
            double sectionArea = wideSectionDiameter * wideSectionDiameter * Math.PI * 0.25;
            double betaFactor = BetaFactor(input.PileParameters.ShaftDiameter_m, input.PileParameters.WideShaftDiameter_m);
            // Row 1 has no earlier base resistance, so a NaN there becomes 0.
            double prev = 0;
            for (int layerIndex = 1; layerIndex < input.ProbingData.Length; layerIndex++)
            {
                // frictionSoFar is carried by ref from row to row, so the rows must be processed
                // in increasing index order.
                var layerData = ComputeLayer(layerIndex, sectionArea, sectionPerimeter, betaFactor, prev, ref frictionSoFar, ref input);
                layersData[layerIndex] = layerData;
                prev = layerData.MaxBaseResistance_kN;
            }
            result.LayersData = layersData;
            return result;
        }

        private static Output.LayerDataElement ComputeLayer(int layerIndex, double sectionArea, double sectionPerimeter, double beta, double prevR, ref double fSoFar, ref Input input)
        {
            Output.LayerDataElement result;
            result = default;
            var curr = input.ProbingData[layerIndex];
            int critDepthLayerIndex;
            double threshold;
            // Qs_1 also returns the critical-depth row and the minimum cone value down to it; Qs_3
            // uses that minimum to seed its running minimum.
            double qs1 = Qs_1(layerIndex, ref input, out critDepthLayerIndex, out threshold);
            // qc,II: mean upward from the critical depth to the pile tip, each value capped by
            // the running minimum.
            double qs2 = ComputeDefiniteIntegralOfConeResistance_TakeMinEachTime_Upwards(layerIndex, critDepthLayerIndex, input.ProbingData[critDepthLayerIndex].ConeResistance_kPa, ref input) / (input.ProbingData[critDepthLayerIndex].Depth_m - curr.Depth_m);
            //Формально нижняя строчка не нужна, т.к. в самой ф-ии ниже проверка уже есть,
            //но для совместимости со старыми прогонами оставлено min(qc, 15 * 1000)
            qs2 = Math.Min(15000, qs2);
            double qs3 = Qs_3(layerIndex, threshold, ref input);
            double nBasePossiblyFlight = BaseFactor(input.PileParameters.PileType);
            // Combined as 0.5·(0.5·(qI + qII) + qIII), then multiplied by the pile type factor;
            // 10000, 8000 and 6000 kPa with factor 1 give 0.5·(9000 + 6000) = 7500.
            double maxBaseResistance = 0.5 * (0.5 * (qs1 + qs2) + qs3);
            maxBaseResistance *= nBasePossiblyFlight;
            maxBaseResistance = Math.Min(maxBaseResistance, 15 * 1000);
            // fSoFar is both input and output and now holds the friction summed down to this row.
            fSoFar = ShaftFriction(layerIndex, fSoFar, ref input);
            result.Depth_m = curr.Depth_m;
            // The 15000 cap applies to the stress before it is multiplied by area and beta.
            result.MaxBaseResistance_kN = maxBaseResistance * sectionArea * beta;
            result.MaxShaftResistance_kN = fSoFar * sectionPerimeter;
            // NaN arises when Qs_1 or Qs_3 finds no zone; in the Qs_1 case qs2 also becomes 0/0.
            if (double.IsNaN(result.MaxBaseResistance_kN))
            {//не лучше, но хоть как-то
                result.MaxBaseResistance_kN = prevR;
            }
            var rSum = result.MaxBaseResistance_kN + result.MaxShaftResistance_kN;
            var nc = input.CfInNumerator;
            var dc = input.CfInDenominator;
            result.BearingCapacity_kN = nc * rSum / dc;
            return result;
        }

        private static double BetaFactor(double smallDiameter, double largeDiameter)
        {
            // Ratio of squared diameters, which is the ratio of base area to shaft area. Shaft 0.4
            // and wide 0.6 give 2.25 and beta 0.9; equal diameters give 1, which is also 0.9.
            double Frst = largeDiameter * largeDiameter / smallDiameter / smallDiameter;
            if (Frst < 0.5) return 1.0;
            if (Frst < 3.75) return 0.9;
            return 0.6;
        }

        private static double ShaftFriction(int layerIndex, double soFar, ref Input input)
        {
            int i = layerIndex;
            // Trapezoid between this row and the one above, both capped at 15000 kPa, times this
            // row's thickness; 8000 and 10000 over 0.2 m give 1800 before the factor.
            double cone0 = Math.Min(input.ProbingData[i - 1].ConeResistance_kPa, 15000);
            double cone1 = Math.Min(input.ProbingData[i].ConeResistance_kPa, 15000);
            double thickness = input.ProbingData[layerIndex].Thickness_m;
            var coneApprox = 0.5 * (cone0 + cone1) * thickness;
            var pileType = input.PileParameters.PileType;
            var soilType = input.ProbingData[layerIndex].SoilType;
            // The factor depends on this row's soil type and on its capped cone value, and the
            // product is added to the running sum.
            double factor = ShaftFactor(soilType, pileType, cone1);
            return soFar + factor * coneApprox;
        }

        private static double ShaftFactor(SoilType soilType, PileType pileType, double coneResistance_kPa)
        {
            switch (soilType)
            {
                case SoilType.FineOrCoarseSand:
                    // Sand factors depend on pile type, and VeryCoarseSand and Gravel reuse them
                    // scaled by 0.75 and 0.5.
                    switch (pileType)
                    {
                        case PileType.DrivenPrefabricated:
                            return 1.0 / 100.0;
                        case PileType.HollowDrivenWithClosedEnd:
                            return 1.2 / 100.0;
                        case PileType.FlightAuger_CptCarriedBeforeInstallation:
                            return 0.6 / 100.0;
                        case PileType.FlightAuger_InstallationInVicinityOfCpt:
                            return 1.0 / 100.0;
                        case PileType.Bored:
                            return 0.5 / 100.0;
                    }
                    break;
                case SoilType.VeryCoarseSand:
                    return 0.75 * ShaftFactor(SoilType.FineOrCoarseSand, pileType, coneResistance_kPa);
                case SoilType.Gravel:
                    return 0.5 * ShaftFactor(SoilType.FineOrCoarseSand, pileType, coneResistance_kPa);
                case SoilType.Clay:
                    // Clay uses 0.02 at or below 3000 kPa and 0.03 above.
                    return (coneResistance_kPa <= 3.0 * 1000.0) ? 0.02 : 0.03;
                case SoilType.Silt:
                    return 0.025;
                case SoilType.Peat:
                    return 0;
            }
            // Reached for a soil type value not handled above, or for an unlisted pile type on
            // sand.
            throw new ArgumentException();
        }

        private static double BaseFactor(PileType pileType)
        {
            switch (pileType)
            {
                case PileType.DrivenPrefabricated:
                case PileType.HollowDrivenWithClosedEnd:
                    return 1.0;
                case PileType.FlightAuger_CptCarriedBeforeInstallation:
                case PileType.FlightAuger_InstallationInVicinityOfCpt:
                    return 0.8;
                case PileType.Bored:
                    return 0.6;
            }
            // Reached for any pile type value outside the five handled.
            throw new ArgumentException();
        }

        private static double Qs_1(int layerIndex, ref Input input, out int critDepthLayerIndex, out double threshold)
        {
            critDepthLayerIndex = layerIndex;
            threshold = +double.PositiveInfinity;
            ProbingDataElement me = input.ProbingData[layerIndex];
            double from = me.Depth_m;
            double wideDiameter = input.PileParameters.WideShaftDiameter_m;
            // The zone below the tip spans depth + 0.7·D to depth + 4·D, where D is the wide
            // diameter; D = 0.4 at 10 m gives 10.28 to 11.6 m.
            double thresholdPosition1 = from + wideDiameter * 0.7;
            double thresholdPosition2 = from + wideDiameter * 4;

            int i;
            // Both loops stop at the last row, so i and j stay in range. i is the first row at or
            // past the upper bound, and j is the first at or past the lower bound, or the last
            // row.
            for (i = layerIndex + 1; i < input.ProbingData.Length - 1; i++)
            {
                double curr = input.ProbingData[i].Depth_m;
                if (curr >= thresholdPosition1) break;
            }
            int j;
            for (j = i; j < input.ProbingData.Length - 1; j++)
            {
                double curr = input.ProbingData[j].Depth_m;
                if (curr >= thresholdPosition2) break;
            }
            // No zone exists when both bounds land on the same row, for example near the end of
            // the profile; callers treat the NaN as missing.
            if (i == j)
            {
                return double.NaN;
            }
            double result = double.PositiveInfinity;
            // For each candidate depth k, the mean cone value from the tip down to k is computed.
            // The smallest mean wins, and on ties the shallowest k is kept.
            for (int k = i; k <= j; k++)
            {
                double definiteIntegral = ComputeDefiniteIntegralOfConeResistance(layerIndex, k, ref input);
                // Divides by distance from the tip, giving the mean over tip..depth.
                double div = input.ProbingData[k].Depth_m - from;
                double curr = definiteIntegral / div;
                if (curr < result)
                {
                    critDepthLayerIndex = k;
                    result = curr;
                }
            }
            // threshold becomes the smallest cone value from the zone start down to the critical
            // depth.
            for (int k = i; k <= critDepthLayerIndex; k++)
            {
                var resistanceK = input.ProbingData[k].ConeResistance_kPa;
                threshold = Math.Min(threshold, resistanceK);
            }
            return result;
        }

        private static double Qs_3(int layerIndex, double threshold, ref Input input)
        {
            ProbingDataElement me = input.ProbingData[layerIndex];
            double from = me.Depth_m;
            double wideDiameter = input.PileParameters.WideShaftDiameter_m;
            // The zone above the tip starts 8·D shallower, so D = 0.4 at 10 m gives 6.8 m.
            double doFrom = from + wideDiameter * (-8);
            int indexOfLayerDo = 0;
            for (; indexOfLayerDo < input.ProbingData.Length - 1; indexOfLayerDo++)
            {
                double curr = input.ProbingData[indexOfLayerDo].Depth_m;
                if (curr >= doFrom) break;
            }
            // Returns NaN when the zone start is the tip row itself, as near the top of the
            // profile.
            if (indexOfLayerDo == layerIndex)
            {
                return double.NaN;
            }
            double definiteIntegral = ComputeDefiniteIntegralOfConeResistance_TakeMinEachTime_Upwards(indexOfLayerDo, layerIndex, threshold, ref input);
            // Divides by the nominal 8·D, not by the depth span between the rows found.
            double divisor = 8 * wideDiameter;
            var result = definiteIntegral / divisor;
            return Math.Min(result, 15000);
        }

        private static double ComputeDefiniteIntegralOfConeResistance(int from, int to, ref Input input)
        {
            double result = 0;
            // Trapezoid rule over rows from+1 to to, each using its own thickness; it gives 0 when
            // to ≤ from.
            for (int i = from + 1; i <= to; i++)
            {
                double coneI_1 = input.ProbingData[i - 1].ConeResistance_kPa;
                double coneI = input.ProbingData[i].ConeResistance_kPa;
                double thickness = input.ProbingData[i].Thickness_m;
                result += 0.5 * (coneI_1 + coneI) * thickness;
            }
            return result;
        }

        private static double ComputeDefiniteIntegralOfConeResistance_TakeMinEachTime_Upwards(int from, int to, double threshold, ref Input input)
        {
            double result = 0;
            double minTillNow = threshold;  //Так в MathCAD'е, не учитывается первый слой
            // Walks from row to up to row from+1, replacing both ends of each step by the running
            // minimum seeded with threshold, so values never rise on the way up. Example:
            // threshold 8000 with rows to, to-1 and to-2 at 9000, 7000 and 7500 makes both steps
            // use 7000 at each end.
            for (int i = to; i > from; i--)
            {
                double coneI_1 = input.ProbingData[i - 1].ConeResistance_kPa;
                minTillNow = Math.Min(minTillNow, coneI_1);
                coneI_1 = minTillNow;

                double coneI = input.ProbingData[i].ConeResistance_kPa;
                minTillNow = Math.Min(minTillNow, coneI);
                coneI = minTillNow;

                double thickness = input.ProbingData[i].Thickness_m;
                result += 0.5 * (coneI_1 + coneI) * thickness;
            }
            return result;
        }
    }
}
