using System;
using System.Collections.Generic;

namespace dorvatra.models
{
    /// <summary>
    /// One fitted dependency of the criterion on a single predictor (a row of the dependency
    /// grid): its type, the coefficients b0 and b1 and the quality of the fit on the layer
    /// matrix columns x (predictor) and y (criterion).
    /// </summary>
    public class StatLinearDependency
    {
        public int id { get; set; }
        public StatLinearDependencyType depType { get; set; }
        public List<StatLinearDependencyType> depTypesList { get; set; }
        /// <summary>
        /// Readable form, e.g. "y = 1.2 + 0.5 * ln(x)", set by GetCoefs.
        /// </summary>
        public string equation { get; set; }
        public double b0 { get; set; }
        public double b1 { get; set; }
        /// <summary>
        /// Coefficient of determination in the units of y (not of the straight line), 0 when
        /// below 0.
        /// </summary>
        public double r2 { get; set; }
        /// <summary>
        /// Standard error of the estimate, √(Σ(y−ŷ)²/(n−2)).
        /// </summary>
        public double se { get; set; }
        /// <summary>
        /// Number of (x, y) pairs with both values known.
        /// </summary>
        public int n { get; set; }

        private double[] xCol;
        private double[] yCol;

        public StatLinearDependency(int pid, StatLinearDependencyType pdepType, string pequation, double pb0, double pb1, double pr2, double pse, int pn,
            List<StatLinearDependencyType> pdepTypes, double[] pxCol, double[] pyCol)
        {
            id = pid;
            // An id of 0 means a new dependency; it takes a fresh id from the stat_dependency
            // sequence.
            if (id == 0)
            {
                id = App.db.GetId("stat_dependency");
            }
            depTypesList = pdepTypes;
            // The type is taken from the offered list by id, so a grid combo box shows it as
            // selected.
            depType = pdepType;
            if (pdepType != null && pdepTypes != null)
            {
                foreach (StatLinearDependencyType t in pdepTypes)
                {
                    if (t.id == pdepType.id)
                    {
                        depType = t;
                    }
                }
            }
            equation = pequation;
            b0 = pb0;
            b1 = pb1;
            r2 = pr2;
            se = pse;
            n = pn;
            xCol = pxCol ?? new double[0];
            yCol = pyCol ?? new double[0];
        }

        /// <summary>
        /// y of the dependency at x; 0 while no type is chosen.
        /// </summary>
        public double Calculate(double x)
        {
            if (depType == null)
            {
                return 0;
            }
            return depType.Calculate(b0, b1, x);
        }

        /// <summary>
        /// New data (after the predictor column or the layer matrix changed); the coefficients
        /// stay, only r2, se and n are worked out again.
        /// </summary>
        public void SetData(double[] pxCol, double[] pyCol)
        {
            xCol = pxCol ?? new double[0];
            yCol = pyCol ?? new double[0];
            UpdateFit();
        }

        /// <summary>
        /// Least squares on the straight line Y = A + b1·X of the type over the pairs with both
        /// values known; b0 = A, or exp(A) when the type fits ln y. When a pair lies outside the
        /// domain of the type (e.g. x ≤ 0 for the logarithm), fewer than 3 pairs are known or x
        /// does not vary, the type does not apply and b0, b1 and r2 are left at 0.
        /// </summary>
        public void GetCoefs()
        {
            b0 = 0;
            b1 = 0;
            r2 = 0;
            se = 0;
            n = 0;
            equation = "";
            if (depType == null)
            {
                return;
            }
            List<double> X = new List<double>();
            List<double> Y = new List<double>();
            int len = Math.Min(xCol.Length, yCol.Length);
            for (int i = 0; i < len; i++)
            {
                if (!StatProject.IsValue(xCol[i]) || !StatProject.IsValue(yCol[i]))
                {
                    continue;
                }
                double tx, ty;
                if (!depType.TransformX(xCol[i], out tx) || !depType.TransformY(yCol[i], out ty))
                {
                    return;
                }
                X.Add(tx);
                Y.Add(ty);
            }
            int cnt = X.Count;
            if (cnt < 3)
            {
                return;
            }
            double xavg = 0;
            double yavg = 0;
            for (int i = 0; i < cnt; i++)
            {
                xavg += X[i];
                yavg += Y[i];
            }
            xavg /= cnt;
            yavg /= cnt;
            double sxx = 0;
            double sxy = 0;
            for (int i = 0; i < cnt; i++)
            {
                sxx += (X[i] - xavg) * (X[i] - xavg);
                sxy += (X[i] - xavg) * (Y[i] - yavg);
            }
            if (sxx == 0)
            {
                return;
            }
            b1 = sxy / sxx;
            double a = yavg - b1 * xavg;
            b0 = depType.LogY ? Math.Exp(a) : a;
            equation = "y = " + depType.GetEquation(b0, b1, "x");
            UpdateFit();
        }

        /// <summary>
        /// r2, se and n of the current coefficients against the data. Example: y = 2x on
        /// x = 1, 2, 3 with y = 2, 4, 7 gives ŷ = 2, 4, 6, SSres 1, SStot 12.67, r2 ≈ 0.92.
        /// </summary>
        private void UpdateFit()
        {
            n = 0;
            r2 = 0;
            se = 0;
            int len = Math.Min(xCol.Length, yCol.Length);
            double yavg = 0;
            for (int i = 0; i < len; i++)
            {
                if (StatProject.IsValue(xCol[i]) && StatProject.IsValue(yCol[i]))
                {
                    yavg += yCol[i];
                    n++;
                }
            }
            if (n == 0 || depType == null)
            {
                return;
            }
            yavg /= n;
            double ssres = 0;
            double sstot = 0;
            for (int i = 0; i < len; i++)
            {
                if (StatProject.IsValue(xCol[i]) && StatProject.IsValue(yCol[i]))
                {
                    double calc = Calculate(xCol[i]);
                    ssres += Math.Pow(yCol[i] - calc, 2);
                    sstot += Math.Pow(yCol[i] - yavg, 2);
                }
            }
            if (sstot > 0 && StatProject.IsValue(ssres))
            {
                r2 = Math.Max(0, 1 - ssres / sstot);
            }
            if (n > 2 && StatProject.IsValue(ssres))
            {
                se = Math.Sqrt(ssres / (n - 2));
            }
        }
    }
}
