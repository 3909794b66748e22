using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using dorvatra.common;

namespace dorvatra.models
{
    /// <summary>
    /// A criterion (dependent variable) of the statistic project with its predictors. Its layers
    /// (IGEs) are the project's layers whose matrix row has a value of the criterion and of
    /// every predictor that has a column, so all regressions of the criterion use the same
    /// observations.
    /// </summary>
    public class StatVarCrit
    {
        /// <summary>
        /// Predictors whose variance inflation factor exceeds this are removed by RemoveByVIF
        /// (the usual limit of 10).
        /// </summary>
        public const double VIFLIMIT = 10;

        public int id { get; set; }
        public StatColumn col { get; set; }
        public ObservableCollection<StatColumn> colsList { get; set; }
        public ObservableCollection<StatVarPredict> varsPredict { get; set; }

        private StatIGEs prjIGEs;
        internal StatProject prj { get; private set; }

        /// <summary>
        /// Column letter and parameter name, e.g. "A E".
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
        /// A new set on every read: the project's layers that have a matrix row with the
        /// criterion value (critCol of the first predictor, as StatModel reads it) and the value
        /// of every predictor with a column. Empty while there is no predictor.
        /// </summary>
        public StatIGEs IGEs
        {
            get
            {
                StatIGEs res = new StatIGEs();
                if (prjIGEs == null || varsPredict.Count == 0)
                {
                    return res;
                }
                double[] y = varsPredict[0].critCol;
                foreach (StatIGE ige in prjIGEs.AllIGEs)
                {
                    if (ige.MatrixRowNums.Count == 0)
                    {
                        continue;
                    }
                    bool complete = true;
                    foreach (int k in ige.MatrixRowNums)
                    {
                        if (!IsValue(y, k))
                        {
                            complete = false;
                        }
                        foreach (StatVarPredict vp in varsPredict)
                        {
                            if (vp.col != null && !IsValue(vp.predictCol, k))
                            {
                                complete = false;
                            }
                        }
                    }
                    if (complete)
                    {
                        res.AllIGEs.Add(ige);
                    }
                }
                return res;
            }
        }

        public StatVarCrit(int pid, StatColumn pcol, ObservableCollection<StatColumn> pcolsList, StatIGEs pIGEs, StatProject pprj)
        {
            id = pid;
            // An id of 0 means a new criterion; it takes a fresh id from the stat_varcrit
            // sequence.
            if (id == 0)
            {
                id = App.db.GetId("stat_varcrit");
            }
            col = pcol;
            colsList = pcolsList;
            prjIGEs = pIGEs;
            prj = pprj;
            varsPredict = new ObservableCollection<StatVarPredict>();
        }

        /// <summary>
        /// The project's layer matrix column of pcol; NaN rows when pcol is null or not in the
        /// matrix.
        /// </summary>
        public double[] GetMatrixCol(StatColumn pcol)
        {
            if (prj == null)
            {
                return new double[0];
            }
            return prj.GetMIGECol(pcol == null ? -1 : pcol.MatrixColNum);
        }

        /// <summary>
        /// Removes the predictors whose correlation with the criterion is not significant at 95 %
        /// (StatVarPredict.signif false, also when fewer than 3 rows are known). pexceptedVars
        /// lists them one a line with r, t and the critical t; empty when none was removed.
        /// </summary>
        public void RemoveByR(out string pexceptedVars)
        {
            pexceptedVars = "";
            List<StatVarPredict> remove = new List<StatVarPredict>();
            foreach (StatVarPredict vp in varsPredict)
            {
                if (vp.col != null && !vp.signif)
                {
                    remove.Add(vp);
                }
            }
            foreach (StatVarPredict vp in remove)
            {
                pexceptedVars += vp.nm + ": r = " + Fmt(vp.r) + ", t = " + Fmt(vp.t) + ", tcr = " + Fmt(vp.tcr) + "\n";
                varsPredict.Remove(vp);
            }
        }

        /// <summary>
        /// Removes predictors one at a time, always the one with the largest variance inflation
        /// factor, while that factor exceeds VIFLIMIT and at least two predictors are left.
        /// pexceptedVars lists the removed ones with their VIF; empty when none was removed.
        /// </summary>
        public void RemoveByVIF(out string pexceptedVars)
        {
            pexceptedVars = "";
            while (true)
            {
                List<StatVarPredict> preds = varsPredict.Where(x => x.col != null).ToList();
                if (preds.Count < 2)
                {
                    break;
                }
                double[] vifs = GetVIFs(preds);
                int worst = 0;
                for (int j = 1; j < vifs.Length; j++)
                {
                    if (vifs[j] > vifs[worst])
                    {
                        worst = j;
                    }
                }
                if (!(vifs[worst] > VIFLIMIT))
                {
                    break;
                }
                pexceptedVars += preds[worst].nm + ": VIF = " + Fmt(vifs[worst]) + "\n";
                varsPredict.Remove(preds[worst]);
            }
        }

        /// <summary>
        /// VIF of one predictor among the criterion's predictors with a column; 1 when it is the
        /// only one, 0 when it has no column.
        /// </summary>
        public double GetVIF(StatVarPredict pvp)
        {
            List<StatVarPredict> preds = varsPredict.Where(x => x.col != null).ToList();
            int idx = preds.IndexOf(pvp);
            if (idx < 0)
            {
                return 0;
            }
            if (preds.Count < 2)
            {
                return 1;
            }
            return GetVIFs(preds)[idx];
        }

        /// <summary>
        /// VIFj = 1/(1−Rj²), Rj² of predictor j regressed on the others, worked out from the
        /// correlation matrix R of the predictors over the criterion's layers as
        /// det(R without row and column j)/det(R). Collinear or constant predictors give
        /// +∞. Example: two predictors with r = 0.9 give 1/(1−0.81) ≈ 5.26 each.
        /// </summary>
        private double[] GetVIFs(List<StatVarPredict> preds)
        {
            int p = preds.Count;
            List<int> rows = new List<int>();
            foreach (StatIGE ige in IGEs.IGEs)
            {
                rows.AddRange(ige.MatrixRowNums);
            }
            double[][] R = MathMatrix.MatrixCreate(p, p);
            for (int i = 0; i < p; i++)
            {
                for (int j = 0; j < p; j++)
                {
                    R[i][j] = i == j ? 1 : Corr(preds[i].predictCol, preds[j].predictCol, rows);
                }
            }
            // A constant predictor has no correlation (NaN); its VIF is +∞ and the others are
            // worked out without it.
            List<int> good = new List<int>();
            double[] res = new double[p];
            for (int i = 0; i < p; i++)
            {
                // The self-correlation is NaN exactly when the predictor does not vary.
                bool ok = !double.IsNaN(Corr(preds[i].predictCol, preds[i].predictCol, rows));
                if (ok)
                {
                    good.Add(i);
                }
                else
                {
                    res[i] = double.PositiveInfinity;
                }
            }
            if (good.Count == 1)
            {
                res[good[0]] = 1;
            }
            if (good.Count < 2)
            {
                return res;
            }
            double detR = MathMatrix.MatrixDeterminant(SubMatrix(R, good, -1));
            foreach (int j in good)
            {
                res[j] = detR <= 1e-12 ? double.PositiveInfinity : MathMatrix.MatrixDeterminant(SubMatrix(R, good, j)) / detR;
            }
            return res;
        }

        /// <summary>
        /// The rows and columns of R listed in pidx, leaving out pskip.
        /// </summary>
        private static double[][] SubMatrix(double[][] R, List<int> pidx, int pskip)
        {
            List<int> idx = pidx.Where(x => x != pskip).ToList();
            double[][] res = MathMatrix.MatrixCreate(idx.Count, idx.Count);
            for (int i = 0; i < idx.Count; i++)
            {
                for (int k = 0; k < idx.Count; k++)
                {
                    res[i][k] = R[idx[i]][idx[k]];
                }
            }
            return res;
        }

        /// <summary>
        /// Pearson correlation of a and b over the given rows; NaN when one of them is constant.
        /// </summary>
        private static double Corr(double[] a, double[] b, List<int> rows)
        {
            int n = rows.Count;
            if (n < 2)
            {
                return double.NaN;
            }
            double aavg = 0, bavg = 0;
            foreach (int k in rows)
            {
                aavg += a[k];
                bavg += b[k];
            }
            aavg /= n;
            bavg /= n;
            double sab = 0, saa = 0, sbb = 0;
            foreach (int k in rows)
            {
                sab += (a[k] - aavg) * (b[k] - bavg);
                saa += (a[k] - aavg) * (a[k] - aavg);
                sbb += (b[k] - bavg) * (b[k] - bavg);
            }
            if (saa == 0 || sbb == 0)
            {
                return double.NaN;
            }
            return sab / Math.Sqrt(saa * sbb);
        }

        private static bool IsValue(double[] col, int k)
        {
            return col != null && k >= 0 && k < col.Length && !double.IsNaN(col[k]) && !double.IsInfinity(col[k]);
        }

        private static string Fmt(double v)
        {
            return Math.Round(v, 4).ToString(CultureInfo.CurrentCulture);
        }
    }
}
