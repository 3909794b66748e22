using System;
using System.Collections.Generic;
using System.Globalization;

namespace dorvatra.models
{
    /// <summary>
    /// A two-coefficient dependency y(x) that becomes a straight line Y = A + b1·X after
    /// transforming x and/or y: linear, logarithmic, power, exponential and hyperbolic.
    /// </summary>
    public class StatLinearDependencyType
    {
        public const int LINEAR = 1;
        public const int LOGARITHMIC = 2;
        public const int POWER = 3;
        public const int EXPONENTIAL = 4;
        public const int HYPERBOLIC = 5;

        public int id { get; set; }
        /// <summary>
        /// Dictionary key of the name (STAT_DEPLINEAR ...).
        /// </summary>
        public string mnemo { get; set; }
        /// <summary>
        /// Localised name; the English default when the dictionary has no text.
        /// </summary>
        public string nm
        {
            get { return App.Dict.GetValue(mnemo, defNm, false).ToString(); }
        }

        private string defNm;

        public StatLinearDependencyType(int pid, string pmnemo, string pdefNm)
        {
            id = pid;
            mnemo = pmnemo;
            defNm = pdefNm;
        }

        /// <summary>
        /// The five dependency types, in the order they are offered.
        /// </summary>
        public static List<StatLinearDependencyType> GetList()
        {
            List<StatLinearDependencyType> res = new List<StatLinearDependencyType>();
            res.Add(new StatLinearDependencyType(LINEAR, "STAT_DEPLINEAR", "y = b0 + b1·x"));
            res.Add(new StatLinearDependencyType(LOGARITHMIC, "STAT_DEPLOGARITHMIC", "y = b0 + b1·ln(x)"));
            res.Add(new StatLinearDependencyType(POWER, "STAT_DEPPOWER", "y = b0·x^b1"));
            res.Add(new StatLinearDependencyType(EXPONENTIAL, "STAT_DEPEXPONENTIAL", "y = b0·exp(b1·x)"));
            res.Add(new StatLinearDependencyType(HYPERBOLIC, "STAT_DEPHYPERBOLIC", "y = b0 + b1/x"));
            return res;
        }

        /// <summary>
        /// X of the straight line for x; false when x is outside the domain (x ≤ 0 for the
        /// logarithmic and power types, x = 0 for the hyperbolic one).
        /// </summary>
        public bool TransformX(double x, out double X)
        {
            X = x;
            switch (id)
            {
                case LOGARITHMIC:
                case POWER:
                    if (x <= 0) return false;
                    X = Math.Log(x);
                    break;
                case HYPERBOLIC:
                    if (x == 0) return false;
                    X = 1.0 / x;
                    break;
            }
            return true;
        }

        /// <summary>
        /// Y of the straight line for y; the power and exponential types need y &gt; 0 (Y = ln y).
        /// </summary>
        public bool TransformY(double y, out double Y)
        {
            Y = y;
            if (LogY)
            {
                if (y <= 0) return false;
                Y = Math.Log(y);
            }
            return true;
        }

        /// <summary>
        /// True when the line is fitted to ln y, so b0 = exp(A).
        /// </summary>
        public bool LogY
        {
            get { return id == POWER || id == EXPONENTIAL; }
        }

        /// <summary>
        /// y of the dependency at x; NaN outside the domain of x.
        /// </summary>
        public double Calculate(double b0, double b1, double x)
        {
            switch (id)
            {
                case LINEAR:
                    return b0 + b1 * x;
                case LOGARITHMIC:
                    return x > 0 ? b0 + b1 * Math.Log(x) : double.NaN;
                case POWER:
                    return x > 0 ? b0 * Math.Pow(x, b1) : double.NaN;
                case EXPONENTIAL:
                    return b0 * Math.Exp(b1 * x);
                case HYPERBOLIC:
                    return x != 0 ? b0 + b1 / x : double.NaN;
            }
            return double.NaN;
        }

        /// <summary>
        /// Right-hand side in the syntax of MathParser, with pX standing for x; e.g. the power
        /// type with b0 2, b1 0.5 and " qc " gives "2 * ( qc ) ^ 0.5".
        /// </summary>
        public string GetEquation(double b0, double b1, string pX)
        {
            string sb0 = Num(b0);
            string sb1 = Num(b1);
            switch (id)
            {
                case LINEAR:
                    return sb0 + Signed(b1) + " * " + pX;
                case LOGARITHMIC:
                    return sb0 + Signed(b1) + " * ln(" + pX + ")";
                case POWER:
                    return sb0 + " * (" + pX + ") ^ " + (b1 < 0 ? "(" + sb1 + ")" : sb1);
                case EXPONENTIAL:
                    return sb0 + " * exp(" + sb1 + " * " + pX + ")";
                case HYPERBOLIC:
                    return sb0 + Signed(b1) + " / (" + pX + ")";
            }
            return "";
        }

        /// <summary>
        /// A number as MathParser reads it (invariant culture, 6 significant digits).
        /// </summary>
        public static string Num(double v)
        {
            return v.ToString("G6", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// " + v" or " - |v|", so the equation never holds "+ -".
        /// </summary>
        public static string Signed(double v)
        {
            return (v < 0 ? " - " : " + ") + Num(Math.Abs(v));
        }
    }
}
