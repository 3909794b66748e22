/*
 * Holds the parameters of one variogram model and evaluates it at a lag distance h, with Code
 * choosing among seven formulas in GetVal. Nugget C0 and sill C1 give the partial sill C, which
 * codes 0 to 5 use; Code 6 uses k instead. The string Frm properties expose the numbers as text
 * for binding and parse input with Helper.getDbl.
 */
using System;
using DBUtil;
using System.ComponentModel;

namespace dorvatra.common
{
    public class ApproxyVariogramType : INotifyPropertyChanged
    {
        public int Code
        {
            get;
            set;
        }
        public string Nm
        {
            get;
            set;
        }
        public double C0
        {
            get;
            set;
        }
        /// <summary>
        /// Derived as sill minus nugget, e.g. C0 = 1, C1 = 4 gives C = 3; it has no setter, so it
        /// moves only through C0 or C1.
        /// </summary>
        public double C
        {
            get
            {
                return C1 - C0;
            }
        }
        public double C1
        {
            get;
            set;
        }
        public double a
        {
            get;
            set;
        }
        public double k
        {
            get;
            set;
        }
        public double m
        {
            get;
            set;
        }
        public double minVal
        {
            get;
            set;
        }
        public double maxVal
        {
            get;
            set;
        }

        public string C0Frm
        {
            get
            {
                return C0.ToString();
            }
            set
            {
                C0 = Helper.getDbl(value);
            }
        }
        /// <summary>
        /// Despite its name, this reads and writes C1, the total sill, not the derived C.
        /// </summary>
        public string CFrm
        {
            get
            {
                return C1.ToString();
            }
            set
            {
                C1 = Helper.getDbl(value);
            }
        }
        public string aFrm
        {
            get
            {
                return a.ToString();
            }
            set
            {
                a = Helper.getDbl(value);
            }
        }
        public string kFrm
        {
            get
            {
                return k.ToString();
            }
            set
            {
                k = Helper.getDbl(value);
            }
        }
        public string mFrm
        {
            get
            {
                return m.ToString();
            }
            set
            {
                m = Helper.getDbl(value);
            }
        }
        public ApproxyVariogramType(int pCode, string pNm, double pC0, double pC1, double pa, double pk, double pm, double pminVal, double pmaxVal)
        {
            this.Code = pCode;
            this.Nm = pNm;
            this.C0 = pC0;
            this.C1 = pC1;
            this.a = pa;
            this.k = pk;
            this.m = pm;
            this.minVal = pminVal;
            this.maxVal = pmaxVal;
        }
        /// <summary>
        /// A Code outside 0 to 6 matches no branch and yields 0.
        /// </summary>
        public double GetVal(double h)
        {
            double res = 0;
            if (this.Code == 0)
            {
                // At h = a the bracket is 3/2 − 1/2 = 1, so the curve meets the plateau C0 + C
                // without a jump; a negative h matches neither test and returns 0.
                if (h >= 0 && h <= this.a)
                {
                    res = this.C0 + this.C * (3 * h / (2 * this.a) - Math.Pow(h, 3) / (2 * Math.Pow(this.a, 3)));
                }
                if (h > this.a)
                {
                    res = this.C0 + this.C;
                }
            }
            if (this.Code == 1)
            {
                res = this.C0 + this.C * (1 - Math.Exp(-h / this.a));
            }
            if (this.Code == 2)
            {
                res = this.C0 + this.C * (1 - Math.Exp(-Math.Pow(h / this.a, 2.0)));
            }
            if (this.Code == 3)
            {
                // The argument is h/a scaled by π/180; h = 0 is handled separately because
                // sin(x)/x there is 0/0 and would give NaN.
                res = h == 0 ? this.C0 : this.C0 + this.C * (1.0 - Math.Sin(h / this.a / 180.0 * System.Math.PI) / (h / this.a / 180.0 * System.Math.PI));
            }
            if (this.Code == 4)
            {
                // At h = a this gives C0 + C/2.
                res = this.C0 + this.C * ((h * h / (Math.Pow(this.a, 2))) / (1 + h * h / (Math.Pow(this.a, 2))));
            }
            if (this.Code == 5)
            {//Сферическая дырочная модель
                if (h >= 0 && h <= this.a)
                {
                    // At h = 0, acos(0) = π/2 cancels the leading 1 to give C0; at h = a, acos(1)
                    // and the root are both 0, giving C0 + C.
                    res = this.C0 + this.C * (1.0 - 2.0 / Math.PI * Math.Acos(h / this.a) + 2.0 * h / (Math.PI * this.a) * Math.Sqrt(1.0 - Math.Pow(h, 2.0) / Math.Pow(this.a, 2.0)));
                }
                if (h > this.a)
                {
                    res = this.C0 + this.C;
                }
            }
            if (this.Code == 6)
            {//Степенная модель
                // Clamping writes back to the m field, so the stored exponent itself changes on a
                // call with an out-of-range value.
                if (this.m < 0)
                {
                    this.m = 0;
                }
                if (this.m > 2)
                {
                    this.m = 2;
                }

                // Here k sets the plateau height, and h = 0 matches neither test, so it returns 0
                // rather than C0.
                if (h > 0 && h <= this.a)
                {
                    res = this.C0 + this.k * Math.Pow(h / this.a, this.m);
                }

                if (h > this.a)
                {
                    res = this.C0 + this.k;
                }
            }
            return res;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills prop with the calling member's name, so a setter can call this
        /// without arguments.
        /// </summary>
        public void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string prop = "")
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }

    }
}
