using System;
using System.Collections.ObjectModel;

namespace dorvatra.models
{
    /// <summary>
    /// A predictor (independent variable) of a criterion: its column, the layer matrix columns of
    /// itself and of the criterion, the correlation with the criterion and its t-test, and the
    /// single-predictor dependencies fitted to it.
    /// </summary>
    public class StatVarPredict
    {
        public int id { get; set; }
        public StatColumn col { get; set; }
        public ObservableCollection<StatColumn> colsList { get; set; }
        public StatVarCrit varCrit { get; set; }
        /// <summary>
        /// The criterion's layer matrix column (one value per matrix row, NaN where the layer has
        /// no value).
        /// </summary>
        public double[] critCol { get; set; }
        /// <summary>
        /// This predictor's layer matrix column, same length as critCol.
        /// </summary>
        public double[] predictCol { get; set; }
        public ObservableCollection<StatLinearDependency> dependencies { get; set; }
        /// <summary>
        /// Mean of predictCol over the rows of the last StatModel.Getkxy call (set there).
        /// </summary>
        public double avgVal { get; set; }

        private StatTcrit95 tcrit;

        /// <summary>
        /// Column letter and parameter name, e.g. "B qc".
        /// </summary>
        public string nm
        {
            get
            {
                if (col == null)
                {
                    return "";
                }
                return (col.colLtr + " " + col.ParamNm).Trim();
            }
        }

        /// <summary>
        /// Number of matrix rows where both the predictor and the criterion are known.
        /// </summary>
        public int n
        {
            get
            {
                int res = 0;
                int len = Math.Min(critCol.Length, predictCol.Length);
                for (int i = 0; i < len; i++)
                {
                    if (StatProject.IsValue(critCol[i]) && StatProject.IsValue(predictCol[i]))
                    {
                        res++;
                    }
                }
                return res;
            }
        }

        /// <summary>
        /// Pearson correlation with the criterion over the rows where both are known; 0 when
        /// fewer than 2 rows or no spread.
        /// </summary>
        public double r
        {
            get
            {
                int len = Math.Min(critCol.Length, predictCol.Length);
                double xs = 0, ys = 0;
                int cnt = 0;
                for (int i = 0; i < len; i++)
                {
                    if (StatProject.IsValue(critCol[i]) && StatProject.IsValue(predictCol[i]))
                    {
                        xs += predictCol[i];
                        ys += critCol[i];
                        cnt++;
                    }
                }
                if (cnt < 2)
                {
                    return 0;
                }
                double xavg = xs / cnt;
                double yavg = ys / cnt;
                double sxy = 0, sxx = 0, syy = 0;
                for (int i = 0; i < len; i++)
                {
                    if (StatProject.IsValue(critCol[i]) && StatProject.IsValue(predictCol[i]))
                    {
                        sxy += (predictCol[i] - xavg) * (critCol[i] - yavg);
                        sxx += Math.Pow(predictCol[i] - xavg, 2);
                        syy += Math.Pow(critCol[i] - yavg, 2);
                    }
                }
                if (sxx == 0 || syy == 0)
                {
                    return 0;
                }
                return sxy / Math.Sqrt(sxx * syy);
            }
        }

        /// <summary>
        /// t statistic of r, |r|·√(n−2)/√(1−r²); infinite for |r| = 1, 0 for n &lt; 3.
        /// </summary>
        public double t
        {
            get
            {
                int cnt = n;
                if (cnt < 3)
                {
                    return 0;
                }
                double rr = r;
                if (Math.Abs(rr) >= 1)
                {
                    return double.PositiveInfinity;
                }
                return Math.Abs(rr) * Math.Sqrt(cnt - 2) / Math.Sqrt(1 - rr * rr);
            }
        }

        /// <summary>
        /// Two-sided 95 % critical t for n−2 degrees of freedom (StatTcrit95 is keyed by degrees
        /// of freedom + 1, so the key is n−1); 0 for n &lt; 3.
        /// </summary>
        public double tcr
        {
            get
            {
                int cnt = n;
                if (cnt < 3 || tcrit == null)
                {
                    return 0;
                }
                return tcrit.GetTcrit(cnt - 1);
            }
        }

        /// <summary>
        /// The correlation is significant at 95 %: t &gt; tcr (never with fewer than 3 rows).
        /// </summary>
        public bool signif
        {
            get
            {
                return n >= 3 && t > tcr;
            }
        }

        /// <summary>
        /// Variance inflation factor among the criterion's predictors, see StatVarCrit.GetVIF.
        /// </summary>
        public double vif
        {
            get
            {
                if (varCrit == null)
                {
                    return 0;
                }
                return varCrit.GetVIF(this);
            }
        }

        public StatVarPredict(int pid, StatColumn pcol, ObservableCollection<StatColumn> pcolsList, StatVarCrit pvarCrit, double[] pcritCol, StatIGEs pIGEs, StatTcrit95 ptcrit)
        {
            id = pid;
            // An id of 0 means a new predictor; it takes a fresh id from the stat_varpredict
            // sequence.
            if (id == 0)
            {
                id = App.db.GetId("stat_varpredict");
            }
            col = pcol;
            colsList = pcolsList;
            varCrit = pvarCrit;
            critCol = pcritCol ?? new double[0];
            // pIGEs (the project's layers) is not kept: the layers a predictor is used on are
            // those of its criterion, varCrit.IGEs.
            tcrit = ptcrit;
            dependencies = new ObservableCollection<StatLinearDependency>();
            avgVal = 0;
            // Without a column the predictor has no values yet: NaN rows of the criterion's
            // length, so both columns always have the same length.
            predictCol = NaNCol(critCol.Length);
            if (col != null && varCrit != null)
            {
                predictCol = varCrit.GetMatrixCol(col);
            }
        }

        /// <summary>
        /// Takes the layer matrix column of a newly chosen predictor column and passes it to the
        /// dependencies.
        /// </summary>
        public void UpdatePredictCol(double[] pcol)
        {
            predictCol = pcol ?? NaNCol(critCol.Length);
            foreach (StatLinearDependency dep in dependencies)
            {
                dep.SetData(predictCol, critCol);
            }
        }

        /// <summary>
        /// Reads both columns again from the project's current layer matrix and hands them to the
        /// dependencies, whose r2 is then recalculated with their coefficients unchanged.
        /// </summary>
        public void Refresh()
        {
            if (varCrit != null)
            {
                critCol = varCrit.col != null ? varCrit.GetMatrixCol(varCrit.col) : varCrit.GetMatrixCol(null);
                predictCol = col != null ? varCrit.GetMatrixCol(col) : NaNCol(critCol.Length);
            }
            foreach (StatLinearDependency dep in dependencies)
            {
                dep.SetData(predictCol, critCol);
            }
        }

        /// <summary>
        /// Fits every dependency of the predictor.
        /// </summary>
        public void GetDepsCoefs()
        {
            foreach (StatLinearDependency dep in dependencies)
            {
                dep.SetData(predictCol, critCol);
                dep.GetCoefs();
            }
        }

        private static double[] NaNCol(int len)
        {
            double[] res = new double[len];
            for (int i = 0; i < len; i++)
            {
                res[i] = double.NaN;
            }
            return res;
        }
    }
}
