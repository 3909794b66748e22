/*
 * Fits and scores a linear regression of one criterion column on the predictor columns of its
 * members, over the rows of the layers it accepts. CheckIGE decides which layers of
 * varCrit.IGEs.IGEs count: all of them when IGEids is empty, otherwise only those listed. CalcCoef
 * builds covariance matrices through Getkxy, derives each member's coef from determinant ratios,
 * and sets a0 from the means that Getkxy leaves in avgVal. CalcVal then gives the fitted values
 * that R2, R2adj, s21, F and d compare with the criterion. GetFTable and GetdTable fetch the
 * reference values for F and d.
 */
using DBUtil;
using dorvatra.common;
using dorvatra.framework;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

namespace dorvatra.models
{
    public class StatModel
    {
        public StatVarCrit varCrit { get; set; }
        /// <summary>
        /// When set, CalcVal uses linkDep.Calculate on the first member's predictor and ignores a0
        /// and every coef.
        /// </summary>
        public StatLinearDependency linkDep { get; set; }
        public int id { get; set; }
        /// <summary>
        /// CalcCoef sets this to the criterion mean minus each coef times its predictor mean.
        /// </summary>
        public double a0 { get; set; }
        /// <summary>
        /// Residual variance SS/(n−p−1). n is the number of rows in the layers that CheckIGE
        /// accepts. Example: SS 12, n 10, p 2 gives 12/7 ≈ 1.71.
        /// </summary>
        public double s21
        {
            get
            {
                if (modelMembers.Count > 0)
                {
                    double ss = 0;
                    int n = 0;
                    int p = modelMembers.Count;
                    foreach (StatIGE ige in varCrit.IGEs.IGEs)
                    {
                        if (CheckIGE(ige))
                        {
                            foreach (int mrownum in ige.MatrixRowNums)
                            {
                                n++;
                                double val = varCrit.varsPredict[0].critCol[mrownum];
                                double calcVal = CalcVal(mrownum);
                                ss += Math.Pow(val - calcVal, 2);
                            }
                        }
                    }
                    // With n equal to p+1 the divisor is zero, so the double result becomes
                    // infinite or NaN instead of throwing, and F then divides by it.
                    ss = ss / (n - p - 1);
                    return ss;
                }
                return 0;
            }
        }

        public ObservableCollection<StatVarCrit> varsCrit { get; set; }
        public ObservableCollection<StatVarCrit> varCritForGrid { get; set; }
        /// <summary>
        /// The order of the members fixes each one's row and column in MatrixK and its index k in
        /// CalcCoef.
        /// </summary>
        public ObservableCollection<StatModelMember> modelMembers { get; set; }

        public string equation { get; set; }
        public string extEquation { get; set; }

        /// <summary>
        /// CheckIGE accepts the layer ids listed here; the constructor leaves the list empty, which
        /// accepts every checked layer.
        /// </summary>
        public List<int> IGEids { get; set; }
        private ObservableCollection<StatIGE> modelIGEs;
        public ObservableCollection<StatIGE> ModelIGEs
        {
            get
            {
                // Rebuilt on every read, so it follows the current IGEids and the current chkd
                // flags.
                UpdateModelIGES();

                return modelIGEs;
            }
        }

        public ObservableCollection<StatVarCrit> VarCrit
        {
            get
            {
                // The result always holds just varCrit, as a collection with one item.
                UpdateVarCrit();

                return varCritForGrid;

            }
        }

        private void UpdateModelIGES()
        {
            // Reusing the one instance keeps any existing bindings to it, and Clear and Add raise
            // change notifications.
            if (modelIGEs == null)
            {
                modelIGEs = new ObservableCollection<StatIGE>();
            }
            modelIGEs.Clear();
            foreach (StatIGE ige in varCrit.IGEs.IGEs)
            {
                if (IGEids.Count == 0 || IGEids.IndexOf(ige.id) >= 0)
                {
                    modelIGEs.Add(ige);
                }
            }

        }

        private void UpdateVarCrit()
        {
            if (varCritForGrid == null)
            {
                varCritForGrid = new ObservableCollection<StatVarCrit>();
            }
            varCritForGrid.Clear();
            varCritForGrid.Add(varCrit);
        }

        /// <summary>
        /// The p×p matrix of Getkxy covariances between member predictors, which is symmetric. Each
        /// read builds it afresh, and the build also refreshes each predictor's avgVal.
        /// </summary>
        private double[][] MatrixK
        {
            get
            {
                double[][] res = new double[modelMembers.Count][];
                for (int j = 0; j < modelMembers.Count; j++)
                {
                    res[j] = new double[modelMembers.Count];
                    for (int jj = 0; jj < modelMembers.Count; jj++)
                    {
                        res[j][jj] = Getkxy(j, jj);
                    }
                }
                return res;
            }
        }

        /// <summary>
        /// Replaces column i with each member's covariance against the criterion. MatrixK returns a
        /// new array on each read, so the change does not carry into later reads. Example: K =
        /// [[4,1],[1,2]] and kx = [6,3] give [[6,1],[3,2]] for i = 0.
        /// </summary>
        public double[][] GetMatrixKi(int i)
        {
            double[][] res = MatrixK;
            for (int j = 0; j < modelMembers.Count; j++)
            {
                res[j][i] = Getkx(j);
            }
            return res;
        }

        /// <summary>
        /// Passing -1 makes Getkxy pair predictor i with that member's own critCol.
        /// </summary>
        public double Getkx(int i)
        {
            return Getkxy(i, -1);
        }

        public bool CheckIGE(StatIGE ige)
        {
            bool chk = IGEids.Count > 0;
            return (!chk) || (IGEids.IndexOf(ige.id) > -1);
        }

        /// <summary>
        /// Covariance over the accepted rows. It sums both columns over every MatrixRowNums index,
        /// divides the sums by the total rowcount of those layers to get the means, and divides the
        /// cross-product sum by the same total. Example: x = 1,2,3 and y = 2,4,6 with rowcount 3
        /// give means 2 and 4, products 2, 0 and 2, and a result of 4/3. With no accepted rows the
        /// result is 0/0, which is NaN.
        /// </summary>
        public double Getkxy(int i, int j)
        {
            double res = 0;

            int n = modelMembers.Count;

            StatVarPredict xi = modelMembers[i].varPredict;
            StatVarPredict xj = null;
            double[] xicol = xi.predictCol;
            double[] xjcol = null;
            if (j > -1)
            {
                xj = modelMembers[j].varPredict;
                xjcol = xj.predictCol;
            }
            else
            {
                xjcol = modelMembers[i].varPredict.critCol;
            }

            double xiavg = 0;
            double xjavg = 0;
            double ss = 0;
            double rowsU = 0;

            foreach (StatIGE ige in varCrit.IGEs.IGEs)
            {
                if (CheckIGE(ige))
                {
                    rowsU += ige.rowcount;
                    foreach (int rownum in ige.MatrixRowNums)
                    {
                        xiavg += xicol[rownum];
                        xjavg += xjcol[rownum];
                    }
                }
            }
            xiavg /= rowsU;
            // CalcCoef reads avgVal after MatrixK has called this method for every member, so each
            // predictor mean is already current when a0 is computed.
            xi.avgVal = xiavg;
            xjavg /= rowsU;

            foreach (StatIGE ige in varCrit.IGEs.IGEs)
            {
                if (CheckIGE(ige))
                {
                    foreach (int rownum in ige.MatrixRowNums)
                    {
                        // Each product counts once, then the sum is divided by the plain row total.
                        ss += (xicol[rownum] - xiavg) * (xjcol[rownum] - xjavg);
                    }
                }
            }
            res = ss / (rowsU);

            return res;
        }

        /// <summary>
        /// Adjusted R² over the selected row count, capped at R². Example: R² 0.8, 10 rows,
        /// 2 members gives 1−0.2·9/7 ≈ 0.743.
        /// </summary>
        public double R2adj
        {
            get
            {
                // This local igeCount counts rows, not layers, and stays 0 when there are no
                // members.
                double igeCount = 0;
                foreach (StatIGE ige in varCrit.IGEs.IGEs)
                {
                    if (CheckIGE(ige) && modelMembers.Count > 0)
                    {
                        foreach (int rownum in ige.MatrixRowNums)
                        {
                            igeCount++;
                        }
                    }
                }
                double memberCount = modelMembers.Count;

                double res = 0;
                // A row count equal to the member count plus one would divide by zero, so the
                // result stays 0 before the cap.
                if ((igeCount - memberCount - 1) != 0)
                {
                    res = 1 - ((1 - R2) * (igeCount - 1) / (igeCount - memberCount - 1));
                }
                // The cap also covers a row count below p+1, where the formula can rise above R2.
                // Example: R² 0.5, 3 rows and 3 members give 1−0.5·2/(−1) = 2, which is capped to
                // 0.5.
                if (res > R2)
                {
                    res = R2;
                }
                return res;
            }
        }

        public double R2
        {
            get
            {
                // Computes 1 − residual SS / total SS about the mean of the accepted criterion
                // values. The result stays 0 with no members, a null varCrit, a constant criterion
                // (ss2 of 0) or a fit worse than the mean. Example: ss1 2 and ss2 10 give 0.8.
                double r = 0;
                if (modelMembers.Count > 0 && varCrit != null)
                {
                    double ss1 = 0;
                    double ss2 = 0;
                    int n = 0;
                    double ysum = 0;
                    foreach (StatIGE ige in varCrit.IGEs.IGEs)
                    {
                        if (CheckIGE(ige) && modelMembers.Count > 0)
                        {
                            foreach (int mrownum in ige.MatrixRowNums)
                            {
                                ysum += varCrit.varsPredict[0].critCol[mrownum];
                                n++;
                            }
                        }
                    }
                    double avg = 0;
                    if (n > 0)
                    {
                        avg = ysum / n;
                    }

                    foreach (StatIGE ige in varCrit.IGEs.IGEs)
                    {
                        if (CheckIGE(ige) && modelMembers.Count > 0)
                        {
                            foreach (int mrownum in ige.MatrixRowNums)
                            {
                                double val = varCrit.varsPredict[0].critCol[mrownum];
                                double calcVal = CalcVal(mrownum);
                                ss1 += Math.Pow(val - calcVal, 2);
                                ss2 += Math.Pow(val - avg, 2);
                            }
                        }
                    }
                    if (ss2 > 0)
                    {
                        r = 1 - ss1 / ss2;
                    }
                    if (r < 0)
                    {
                        r = 0;
                    }
                }
                return r;
            }
        }


        public int igeCount
        {
            get
            {
                // Gives the number of listed ids when IGEids has any, even ids that match no
                // layer; otherwise gives the number of checked layers.
                int res = 0;
                if (IGEids.Count > 0)
                {
                    res = IGEids.Count;
                }
                else
                {
                    res = varCrit.IGEs.Count;
                }
                return res;
            }
        }

        /// <summary>
        /// Returns a0 plus each coef times its predictor value at the row. Example: a0 1, coefs 2
        /// and 3, and predictors 4 and 5 give 1+8+15 = 24. With linkDep set and no members the
        /// result is 0.
        /// </summary>
        public double CalcVal(int matrixRowNum)
        {
            if (linkDep == null)
            {
                double y = a0;
                foreach (StatModelMember sm in modelMembers)
                {
                    y += sm.coef * sm.varPredict.predictCol[matrixRowNum];
                }
                return y;
            }
            else
            {
                if (modelMembers.Count > 0)
                {
                    return linkDep.Calculate(modelMembers[0].varPredict.predictCol[matrixRowNum]);
                }
            }

            return 0;
        }

        /// <summary>
        /// An id of 0 draws a new id from App.db.GetId("stat_model"). modelMembers and IGEids start
        /// empty, so the model uses every checked layer until ids are added.
        /// </summary>
        public StatModel(int pid, StatVarCrit pvarCrit, ObservableCollection<StatVarCrit> pvarsCrit, double pa0, StatLinearDependency plinkDep)
        {
            id = pid;
            if (id == 0)
            {
                id = App.db.GetId("stat_model");
            }
            varCrit = pvarCrit;
            varsCrit = pvarsCrit;
            modelMembers = new ObservableCollection<StatModelMember>();
            a0 = pa0;
            IGEids = new List<int>();
            linkDep = plinkDep;
        }

        /// <summary>
        /// Each coef is the ratio of MathMatrix.MatrixDeterminant for GetMatrixKi(k) to that for
        /// MatrixK, which is the form of Cramer's rule for K·coef = kx. Example with one member:
        /// variance 2 and covariance 4 give coef 2, and a criterion mean of 10 with a predictor
        /// mean of 3 gives a0 = 10−2·3 = 4.
        /// </summary>
        public void CalcCoef()
        {
            // yAvg divides by the number of MatrixRowNums entries, while avgVal comes from Getkxy,
            // which divides by rowcount.
            double yavg = yAvg;
            
            for(int k=0; k<modelMembers.Count; k++)
            {
               modelMembers[k].coef = MathMatrix.MatrixDeterminant(GetMatrixKi(k)) / MathMatrix.MatrixDeterminant(MatrixK);
               yavg -= modelMembers[k].coef * modelMembers[k].varPredict.avgVal;
            }
            a0 = yavg;
        }

        public double yAvg
        {
            get
            {
                // Averages varCrit.varsPredict[0].critCol over the accepted rows and returns 0
                // when varCrit is null or no row is accepted.
                double sum = 0;
                int n = 0;
                if (varCrit != null)
                {
                    foreach (StatIGE ige in varCrit.IGEs.IGEs)
                    {
                        if (CheckIGE(ige))
                        {
                            foreach (int rownum in ige.MatrixRowNums)
                            {
                                sum += varCrit.varsPredict[0].critCol[rownum];
                                n++;
                            }
                        }
                    }
                }
                if (n > 0)
                {
                    return sum / n;
                }
                
                return 0;
            }
        }

        /// <summary>
        /// Explained sum of squares per member divided by s21; infinite or NaN when s21 is 0.
        /// </summary>
        public double F
        {
            get
            {
                double res = 0;
                double yavg = yAvg;
                double Q = 0;
                foreach (StatIGE ige in varCrit.IGEs.IGEs)
                {
                    if (CheckIGE(ige))
                    {
                        foreach (int rownum in ige.MatrixRowNums)
                        {
                            Q += Math.Pow(CalcVal(rownum) - yavg, 2);
                        }
                    }
                }
                // Example: Q 40, 2 members and s21 2 give 10; with no members Q is divided by
                // zero.
                res = Q / modelMembers.Count / s21;
                return res;
            }
        }

        /// <summary>
        /// Durbin–Watson statistic over residuals in layer and row order. Rows of excluded layers
        /// are skipped without resetting the previous residual.
        /// </summary>
        public double d
        {
            get
            {
                double res = 0;
                bool frst = true;
                double prevDiff = 0;
                double diff = 0;
                double sumDiff = 0;
                double sumPrevDiff = 0;
                foreach (StatIGE ige in varCrit.IGEs.IGEs)
                {
                    foreach (int rownum in ige.MatrixRowNums)
                    {
                        // The residual is the fitted value minus the observed one, and it is
                        // computed for every row before CheckIGE filters.
                        diff = (CalcVal(rownum) - varCrit.varsPredict[0].critCol[rownum]);
                        if (CheckIGE(ige))
                        {
                            if (!frst)
                            {
                                sumDiff += Math.Pow(diff - prevDiff, 2);
                            }
                            sumPrevDiff += Math.Pow(diff, 2);

                            frst = false;
                            prevDiff = diff;
                        }
                    }
                }
                // Example: residuals 1, −1 and 1 give sumDiff 8 and sumPrevDiff 3, so d ≈ 2.67; if
                // every residual is zero the result stays 0.
                if (sumPrevDiff != 0)
                {
                    res = sumDiff / sumPrevDiff;
                }
                return res;
            }
        }

        public double GetFTable(double alpha = 0.1)
        {
            // n is varCrit.IGEs.RowCount, the rowcount total of all checked layers, whatever
            // IGEids holds. Example: n 20 and p 2 call App.fTable.GetF0(0.1, 2, 17).
            int n = varCrit.IGEs.RowCount;
            int p = modelMembers.Count;
            // Looks up the given alpha with p and n−p−1 degrees of freedom.
            double f0 = App.fTable.GetF0(alpha, p, n - p - 1);
            return f0;
        }

        public double GetdTable(out double pdu, double palpha = 0.05)
        {
            // Returns GetDl's value and passes GetDu's value out through pdu, both at n = RowCount
            // and k = member count. Example: 30 rows, 2 members and alpha 0.05 call GetDl(0.05,
            // 30, 2).
            int n = varCrit.IGEs.RowCount;
            int p = modelMembers.Count;
            var dl = App.dwTable.GetDl(palpha, n, p);
            pdu = App.dwTable.GetDu(palpha, n, p);
            return dl;
        }
    }
}
