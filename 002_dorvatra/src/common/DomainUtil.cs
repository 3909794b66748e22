using System.Globalization;
using dorvatra.models;

namespace dorvatra.common {
    /// <summary>
    /// Общие алгоритмы, которые опираются на структуры классов app-logic, но являются
    /// независимыми от конкретного интерфейса.
    /// </summary>
    internal static class DomainUtil {

        public static class IgeColumnKeys {

            /// <summary>
            /// Показатель текучести.
            /// </summary>
            public const string LiquidityIndex = "21";

            /// <summary>
            /// Плотность грунта во влажном состоянии.
            /// </summary>
            public const string WetSoilDensity = "22";
        }

        /// <summary>
        /// Получить значение, которое характеризует заданный ИГЕ, и находится в
        /// столбце с заданным ключом.
        /// </summary>
        public static double FetchIgeChar(Ige ige, string columnKey) {
            IgeChar igeChar = null;
            foreach (var c in ige.IgeCharList) {
                if (c.Col_num == columnKey) {
                    igeChar = c;
                    break;
                }
            }

            if (igeChar == null) {
                // не найдено
                return double.NaN;
            }

            if (igeChar is OneChar oneChar) {
                return IgeCharToDouble_One(oneChar);
            }
            if (igeChar is ThreeChar threeChar) {
                return IgeCharToDouble_Three(threeChar);
            }
            // нечитаемый тип
            return double.NaN;
        }

        public static double IgeCharToDouble_One(OneChar c) {
            string strval = c.X.Replace(",", ".");
            if (double.TryParse(strval, NumberStyles.Float, CultureInfo.InvariantCulture, out double val)) {
                return val;
            }
            return double.NaN;
        }

        public static double IgeCharToDouble_Three(ThreeChar c) {
            string sVal1 = c.XI.Replace(",", ".");
            string sVal2 = c.XH.Replace(",", ".");

            if (double.TryParse(sVal1, NumberStyles.Float, CultureInfo.InvariantCulture, out double val1)) {
                return val1; 
            }
            if (double.TryParse(sVal2, NumberStyles.Float, CultureInfo.InvariantCulture, out double val2)) {
                return val2; 
            }
            return double.NaN;
        }

        /// <summary>
        /// Получить имя ИГЕ (обычно выглядит как цифровой код, напр. "15343").
        /// </summary>
        public static string FetchIgeName(Ige ige) {
            foreach (var c in ige.IgeCharList) {
                if (c.Col_num == "4" /* Прочие описания, включая название раздела */) {
                    return (c as OneChar)?.X ?? "";
                }
            }
            return "";
        }
    }
}
