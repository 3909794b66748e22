using System;
using System.Collections.Generic;
using System.Linq;

namespace dorvatra.computing
{
    /// <summary>
    /// Pile bearing capacity after SP 24.13330.2021 "Свайные фундаменты", section 7.3: the
    /// method of static sounding (CPT with a friction sleeve, probe type II).
    /// </summary>
    public static class СП24_13330_2021
    {
        /// <summary>
        /// How the pile is installed.
        /// </summary>
        public enum ТипУстановкиСваи
        {
            Забивная,
            ВинтоваяНаСжимающуюНагрузку,
            ВинтоваяНаВыдергивающуюНагрузку,
            Буровая
        }

        /// <summary>
        /// How a bored pile is concreted.
        /// </summary>
        public enum Бетонирование
        {
            Насухо,
            ПодВодойПодГлинистымРастворомПриИспользованииОбсадныхИнвентарныхТруб
        }

        public enum ФормаСечения
        {
            Круглая,
            Квадратная
        }

        /// <summary>
        /// Sandy or clayey soil of a sounding layer; Песчанный is another spelling of Песчаный.
        /// </summary>
        public enum ПесчаныйИлиГлинистыйГрунт
        {
            Песчаный = 0,
            Песчанный = Песчаный,
            Глинистый = 1
        }

        /// <summary>
        /// Input of РасчетПоНесущейСпособности_ПоРезультатамСтатическогоЗондирования.
        /// </summary>
        public class InputData_РасчетПоНесущейСпособности_ПоРезультатамСтатическогоЗондирования
        {
            /// <summary>
            /// One sounding interval: its bottom depth, thickness, cone resistance qs and sleeve
            /// friction fs.
            /// </summary>
            public class InputDataElement_ДанныеЗондированияСлоя
            {
                public ПесчаныйИлиГлинистыйГрунт Песчаность { get; set; }
                public double ТолщинаСлоя__м { get; set; }
                /// <summary>
                /// Depth of the bottom of the interval from the surface.
                /// </summary>
                public double Глубина__м { get; set; }
                public double ЛобовоеСопротивление__кПа { get; set; }
                public double БоковоеСопротивление__кПа { get; set; }
            }

            /// <summary>
            /// The pile: embedment depth of the tip, side or diameter of the shaft, blade diameter
            /// of a screw pile.
            /// </summary>
            public class InputDataElement_ПараметрыСваи
            {
                public double ГлубинаПогружения__м { get; set; }
                public double Диаметр__м { get; set; }
                public ТипУстановкиСваи ТипУстановки { get; set; }
                public Бетонирование Бетонирование { get; set; }
                public double ДиаметрЛопасти__м { get; set; }
                public ФормаСечения ФормаСечения { get; set; }
            }

            public InputDataElement_ДанныеЗондированияСлоя[] ДанныеЗондирования { get; set; }
            public InputDataElement_ПараметрыСваи ПараметрыСваи { get; set; }
            /// <summary>
            /// Working condition factor γc.
            /// </summary>
            public double КоэфУсловийРаботыСваи { get; set; }
            /// <summary>
            /// Reliability factor for soil γk (1.25 for static sounding).
            /// </summary>
            public double КоэфНадежностиПоГрунту { get; set; }
            /// <summary>
            /// Depth of the groundwater table; +infinity when there is none.
            /// </summary>
            public double УровеньГрунтовыхВод { get; set; }

            public InputData_РасчетПоНесущейСпособности_ПоРезультатамСтатическогоЗондирования()
            {
                ДанныеЗондирования = new InputDataElement_ДанныеЗондированияСлоя[0];
                ПараметрыСваи = new InputDataElement_ПараметрыСваи();
                КоэфУсловийРаботыСваи = 1.0;
                КоэфНадежностиПоГрунту = 1.25;
                УровеньГрунтовыхВод = double.PositiveInfinity;
            }
        }

        /// <summary>
        /// Result: ultimate tip resistance Rs·A, ultimate shaft resistance f·h·u, and the bearing
        /// capacity Fd = γc·(Rs·A + f·h·u) / γk, all in kN.
        /// </summary>
        public class OutputData_РасчетПоНесущейСпособности_ПоРезультатамСтатическогоЗондирования
        {
            public double НесущаяСпособность__кН { get; set; }
            public double ПредельноеЛобовоеСопротивление__кН { get; set; }
            public double ПредельноеБоковоеСопротивление__кН { get; set; }
            /// <summary>
            /// Mean cone resistance qs over the tip zone.
            /// </summary>
            public double СреднееЛобовоеСопротивление__кПа { get; set; }
            /// <summary>
            /// Mean ultimate shaft resistance f = Σ β2,i·fs,i·hi / h.
            /// </summary>
            public double СреднееБоковоеСопротивление__кПа { get; set; }
        }

        // Table 7.16 (probe type II): β1 against the mean cone resistance qs, kPa.
        private static readonly double[] _qs = { 1000, 2500, 5000, 7500, 10000, 15000, 20000, 30000 };
        private static readonly double[] _β1 = { 0.90, 0.80, 0.65, 0.55, 0.45, 0.35, 0.30, 0.20 };
        // Table 7.16 (probe type II): β2 against the sleeve friction fs, kPa, for sands and clays.
        private static readonly double[] _fs = { 20, 40, 60, 80, 100, 120 };
        private static readonly double[] _β2Sand = { 2.40, 1.65, 1.20, 1.00, 0.85, 0.75 };
        private static readonly double[] _β2Clay = { 1.50, 1.00, 0.75, 0.60, 0.50, 0.40 };

        /// <summary>
        /// Fu = Rs·A + f·h·u with Rs = β1·qs (qs averaged from 1d above to 4d below the tip) and
        /// f·h = Σ β2,i·fs,i·hi over the embedded length. Screw piles bear on the blade (d = blade
        /// diameter; for pulling the zone lies 4d above to 1d below it) and take shaft friction
        /// above the blade only. For bored piles β1 and β2 are reduced: by 0.8 and 0.8 when
        /// concreted dry, by 0.6 and 0.7 under water or clay mud; screw piles in sand below the
        /// groundwater table take β1 and β2 reduced by 0.8.
        /// </summary>
        public static OutputData_РасчетПоНесущейСпособности_ПоРезультатамСтатическогоЗондирования РасчетПоНесущейСпособности_ПоРезультатамСтатическогоЗондирования(
            InputData_РасчетПоНесущейСпособности_ПоРезультатамСтатическогоЗондирования input)
        {
            if (input == null)
                throw new ArgumentNullException(nameof(input));
            var pile = input.ПараметрыСваи;
            if (pile.Диаметр__м <= 0)
                throw new ArgumentOutOfRangeException(nameof(input), "Диаметр сваи должен быть больше нуля");
            if (input.КоэфНадежностиПоГрунту <= 0)
                throw new ArgumentOutOfRangeException(nameof(input), "Коэффициент надежности по грунту должен быть больше нуля");

            var result = new OutputData_РасчетПоНесущейСпособности_ПоРезультатамСтатическогоЗондирования();
            double length = pile.ГлубинаПогружения__м;
            var layers = (input.ДанныеЗондирования ?? new InputData_РасчетПоНесущейСпособности_ПоРезультатамСтатическогоЗондирования.InputDataElement_ДанныеЗондированияСлоя[0])
                .Where(x => x != null && x.ТолщинаСлоя__м > 0)
                .OrderBy(x => x.Глубина__м)
                .ToList();
            if (length <= 0 || layers.Count == 0)
                return result;

            bool screw = pile.ТипУстановки == ТипУстановкиСваи.ВинтоваяНаСжимающуюНагрузку || pile.ТипУстановки == ТипУстановкиСваи.ВинтоваяНаВыдергивающуюНагрузку;
            double d = pile.Диаметр__м;
            double shaftArea, perimeter;
            if (pile.ФормаСечения == ФормаСечения.Квадратная)
            {
                shaftArea = d * d;
                perimeter = 4 * d;
            }
            else
            {
                shaftArea = Math.PI * d * d / 4;
                perimeter = Math.PI * d;
            }

            // Bearing element: the pile tip, or the blade of a screw pile.
            double bearingD = d;
            double bearingArea = shaftArea;
            if (screw && pile.ДиаметрЛопасти__м > 0)
            {
                bearingD = pile.ДиаметрЛопасти__м;
                bearingArea = Math.PI * bearingD * bearingD / 4;
            }

            double zoneTop, zoneBottom;
            if (pile.ТипУстановки == ТипУстановкиСваи.ВинтоваяНаВыдергивающуюНагрузку)
            {
                zoneTop = length - 4 * bearingD;
                zoneBottom = length + bearingD;
            }
            else
            {
                zoneTop = length - bearingD;
                zoneBottom = length + 4 * bearingD;
            }
            double qs = MeanConeResistance(layers, Math.Max(0, zoneTop), zoneBottom);
            var tipLayer = LayerAt(layers, length);
            double kTip = TipReduction(pile, tipLayer, length, input.УровеньГрунтовыхВод);
            double rs = Interpolate(_qs, _β1, qs) * kTip * qs;

            // Screw piles take shaft friction above the blade only.
            double shaftLength = screw ? Math.Max(0, length - bearingD) : length;
            double fh = 0;
            foreach (var layer in layers)
            {
                double bottom = layer.Глубина__м;
                double layerTop = bottom - layer.ТолщинаСлоя__м;
                double h = Math.Min(bottom, shaftLength) - Math.Max(layerTop, 0);
                if (h > 0)
                {
                    double fs = Math.Max(0, layer.БоковоеСопротивление__кПа);
                    double[] table = layer.Песчаность == ПесчаныйИлиГлинистыйГрунт.Глинистый ? _β2Clay : _β2Sand;
                    double kSide = SideReduction(pile, layer, (layerTop + bottom) / 2, input.УровеньГрунтовыхВод);
                    fh += Interpolate(_fs, table, fs) * kSide * fs * h;
                }
            }

            result.СреднееЛобовоеСопротивление__кПа = qs;
            result.СреднееБоковоеСопротивление__кПа = shaftLength > 0 ? fh / shaftLength : 0;
            result.ПредельноеЛобовоеСопротивление__кН = rs * bearingArea;
            result.ПредельноеБоковоеСопротивление__кН = fh * perimeter;
            result.НесущаяСпособность__кН = input.КоэфУсловийРаботыСваи * (result.ПредельноеЛобовоеСопротивление__кН + result.ПредельноеБоковоеСопротивление__кН) / input.КоэфНадежностиПоГрунту;
            return result;
        }

        /// <summary>
        /// Thickness-weighted mean cone resistance over [top, bottom]; where the zone reaches
        /// below the sounding, the part that was sounded is used.
        /// </summary>
        private static double MeanConeResistance(List<InputData_РасчетПоНесущейСпособности_ПоРезультатамСтатическогоЗондирования.InputDataElement_ДанныеЗондированияСлоя> layers, double top, double bottom)
        {
            double sum = 0, h = 0;
            foreach (var layer in layers)
            {
                double layerTop = layer.Глубина__м - layer.ТолщинаСлоя__м;
                double overlap = Math.Min(bottom, layer.Глубина__м) - Math.Max(top, layerTop);
                if (overlap > 0)
                {
                    sum += Math.Max(0, layer.ЛобовоеСопротивление__кПа) * overlap;
                    h += overlap;
                }
            }
            if (h > 0)
                return sum / h;
            // The zone lies wholly below the sounding: the deepest reading is used.
            return Math.Max(0, layers.Last().ЛобовоеСопротивление__кПа);
        }

        private static InputData_РасчетПоНесущейСпособности_ПоРезультатамСтатическогоЗондирования.InputDataElement_ДанныеЗондированияСлоя LayerAt(List<InputData_РасчетПоНесущейСпособности_ПоРезультатамСтатическогоЗондирования.InputDataElement_ДанныеЗондированияСлоя> layers, double depth)
        {
            foreach (var layer in layers)
            {
                if (depth <= layer.Глубина__м)
                    return layer;
            }
            return layers.Last();
        }

        private static double TipReduction(InputData_РасчетПоНесущейСпособности_ПоРезультатамСтатическогоЗондирования.InputDataElement_ПараметрыСваи pile,
            InputData_РасчетПоНесущейСпособности_ПоРезультатамСтатическогоЗондирования.InputDataElement_ДанныеЗондированияСлоя layer, double depth, double groundwater)
        {
            switch (pile.ТипУстановки)
            {
                case ТипУстановкиСваи.Буровая:
                    return pile.Бетонирование == Бетонирование.Насухо ? 0.8 : 0.6;
                case ТипУстановкиСваи.ВинтоваяНаСжимающуюНагрузку:
                case ТипУстановкиСваи.ВинтоваяНаВыдергивающуюНагрузку:
                    return layer.Песчаность != ПесчаныйИлиГлинистыйГрунт.Глинистый && depth > groundwater ? 0.8 : 1.0;
                default:
                    return 1.0;
            }
        }

        private static double SideReduction(InputData_РасчетПоНесущейСпособности_ПоРезультатамСтатическогоЗондирования.InputDataElement_ПараметрыСваи pile,
            InputData_РасчетПоНесущейСпособности_ПоРезультатамСтатическогоЗондирования.InputDataElement_ДанныеЗондированияСлоя layer, double depth, double groundwater)
        {
            switch (pile.ТипУстановки)
            {
                case ТипУстановкиСваи.Буровая:
                    return pile.Бетонирование == Бетонирование.Насухо ? 0.8 : 0.7;
                case ТипУстановкиСваи.ВинтоваяНаСжимающуюНагрузку:
                case ТипУстановкиСваи.ВинтоваяНаВыдергивающуюНагрузку:
                    return layer.Песчаность != ПесчаныйИлиГлинистыйГрунт.Глинистый && depth > groundwater ? 0.8 : 1.0;
                default:
                    return 1.0;
            }
        }

        /// <summary>
        /// Linear interpolation in a table; outside it the end values are kept.
        /// </summary>
        private static double Interpolate(double[] x, double[] y, double value)
        {
            if (value <= x[0])
                return y[0];
            for (int i = 1; i < x.Length; i++)
            {
                if (value <= x[i])
                    return y[i - 1] + (y[i] - y[i - 1]) * (value - x[i - 1]) / (x[i] - x[i - 1]);
            }
            return y[y.Length - 1];
        }
    }
}
