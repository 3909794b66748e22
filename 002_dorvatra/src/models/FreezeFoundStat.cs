/*
 * Computes a foundation value for frozen soil from a layered soil table. The four-argument
 * constructor sets up the output table, splits the input rows into per-layer thickness, qc and fsi
 * arrays, and reads nine parameters, all of which Calc0 then needs. Calc0 adds up per-layer side
 * friction from the surface down to depth z. It calls tabs to fill dto with one row per qualifying
 * depth, then combines the sum with rc from qcv through ffui and mffu into zfu. The helpers share
 * the layer arrays, the cb0 switch and the working table held in dv.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace dorvatra.models
{
    public class FreezeFoundStat
    {
        public double zfu,//Значение глубины заложения нормативной глубины сезонного промерзания
                      z,//Глубина заложения
                      wdth,//ширина фундамента
                      n,//коэффициент надежности
                      ldwdth,//длина фундамента
                      yt,
                      ym,
                      k,
                      yg,
                      qcv;//(Давление на грунт(кПа))
        /// <summary>
        /// cb0 goes to fab, where 0 drops the length-to-width ratio out of frafci; cb1 is passed to
        /// FreezeFoundBear.fyaf.
        /// </summary>
        public int cb0,//e f_f
                   cb1;//e gamma_f
        /// <summary>
        /// Filled together by dtb, so all three have one entry per input row and stay null for an
        /// empty table.
        /// </summary>
        public double[] hi,
                        qc,
                        fsi;
        /// <summary>
        /// dt keeps the input table; dto is replaced with a copy of the working table by OutputDt
        /// and again by each tabs call.
        /// </summary>
        public System.Data.DataTable dt;
        public System.Data.DataTable dto;
        /// <summary>
        /// Working table that tabs writes into; it only gets a Table in OutputDt, so tabs relies on
        /// the four-argument constructor having run first.
        /// </summary>
        System.Data.DataView dv = new System.Data.DataView();

        /// <summary>
        /// The order matters: OutputDt must come before any tabs call, and dtb fills the arrays
        /// that Calc0 reads.
        /// </summary>
        public FreezeFoundStat(double[] Prm, System.Data.DataTable pdt, int pcb0, int pcb1)
        {
            cb0 = pcb0;
            cb1 = pcb1;
            dt = pdt;
            OutputDt();
            dtb(dt);
            InitParams(Prm);
        }

        /// <summary>
        /// Sets no fields; while hi is null, Calc0 returns without changing zfu.
        /// </summary>
        public FreezeFoundStat() { }


        /// <summary>
        /// Reads column 0 as depth, column 1 as qc and column 2 as fsi from each row. An empty
        /// table leaves the arrays null, and a single row is as thick as its depth.
        /// </summary>
        public void dtb(System.Data.DataTable pdtt)
        {
            if (pdtt.Rows.Count != 0)
            {
                int size = pdtt.Rows.Count;
                hi = new double[size];
                qc = new double[size];
                fsi = new double[size];


                for (int i = 0; i < pdtt.Rows.Count; i++)
                {
                    if (i == 0)
                    {
                        // The first row has no row above it, so its thickness is taken from the
                        // gap to the next row; a single row is as thick as its depth. Depths 0.2,
                        // 0.4, 0.7 give hi = 0.2, 0.2, 0.3.
                        hi[i] = pdtt.Rows.Count > 1 ? Convert.ToDouble(pdtt.Rows[i + 1][0]) - Convert.ToDouble(pdtt.Rows[i][0]) : Convert.ToDouble(pdtt.Rows[i][0]);
                    }
                    else
                    {
                        // Every later row's thickness is the gap to the row above, so the depths
                        // in column 0 are expected to rise from row to row.
                        hi[i] = Convert.ToDouble(pdtt.Rows[i][0]) - Convert.ToDouble(pdtt.Rows[i - 1][0]);
                    }
                    qc[i] = Convert.ToDouble(pdtt.Rows[i][1]);
                    fsi[i] = Convert.ToDouble(pdtt.Rows[i][2]);
                }
            }
        }

        /// <summary>
        /// Prm needs at least nine values, read in the order z, n, wdth, ldwdth, yt, ym, yg, k,
        /// qcv, which differs from the order the fields are declared in.
        /// </summary>
        private void InitParams(double[] Prm)
        {
            z = Prm[0];
            n = Prm[1];
            wdth = Prm[2];
            ldwdth = Prm[3];
            yt = Prm[4];
            ym = Prm[5];
            yg = Prm[6];
            k = Prm[7];
            qcv = Prm[8];
        }

        public void Calc0() //подсчет ffu
        {
            FreezeFoundBear bear = new FreezeFoundBear();
            if (hi != null && hi.Length > 0)
            {
                double hh;
                double H = 0.0;//Глубина заложения наружных и внутренних несущих стен подвалов
                double sum = 0;
                // acp and acpd come from FreezeFoundBear for the width and the length; frafci uses
                // their ratio only when cb0 is not 0.
                double acp = bear.ffa(wdth, 0.0, 1);//коэффициент осеидльного негативного трения грунта об ширину
                double acpd = bear.ffa(ldwdth, 0.0, 1);//коэффициент осевого негативного трения грунта о длину
                double straf = bear.fyaf(cb1);//велечина тепловой инерции
                double fci;
                // H is the top depth of layer i, so a layer counts whole while its top is at or
                // above z. With hi 0.2, 0.2, 0.3 and z 0.3 the tops are 0, 0.2 and 0.4, so only
                // the first two layers are summed.
                for (int i = 0; i < hi.Length; i++)
                {
                    if (!(H <= z)) break;
                    hh = bear.faafi(hi[i], wdth, 0.0, 1);
                    fci = frafci(acpd, acp, fsi[i], cb0);
                    sum += fci * hh;
                    H += hi[i];
                }

                // tabs only rebuilds dto and does not touch sum or zfu.
                tabs();

                // Uses the single qcv parameter, whereas tabs derives rc at each depth from
                // averaged qc values.
                double rc = frc(qcv);
                double ffuiVal = ffui(k, rc, acp, straf, sum);
                double mffuVal = mffu(n, yt, yg, ym, ffuiVal);
                // Taken together, zfu = yt*k*(rc*acp + straf*sum)/(n*yg*ym).
                zfu = mffuVal;
            }

        }

        public void tabs()
        {
            FreezeFoundBear bear = new FreezeFoundBear();
            // Needs at least two layers; with one layer or none, dto stays as it was.
            if (hi != null && hi.Length > 1)
            {
                double[] aafciArr = new double[hi.Length];
                double[] fafciArr = new double[hi.Length];
                double ffu = 1;
                double fhh = 10;
                double fci = 10;
                double aafci;
                double straf = 1;
                double rc = 0;
                double rci = 0;
                double sum1 = 0;

                double acp = bear.ffa(wdth, 0.0, 1);//коэффициент осевого негативного трения грунта о ширину
                double acpd = bear.ffa(ldwdth, 0.0, 1);//коэффициент осевого негативного трения грунта о длину
                for (int i = 0; i < hi.Length; i++)
                {
                    aafci = bear.faafi(hi[i], wdth, 0.0, 1);
                    fci = frafci(acpd, acp, fsi[i], cb0);
                    aafciArr[i] = aafci;
                    fafciArr[i] = fci;
                }

                //список в таблицу
                dv.Table.Rows.Clear();
                double H = 0.0;//навись...откуда начинается применение, просто увеличивается на глубину начала фунта
                straf = bear.fyaf(cb1);
                // A row is written only when the window from H - wdth to H + 4*wdth fits inside
                // the total thickness. With ten 0.5 m layers and wdth 1, only H = 1.0 passes,
                // giving one output row.
                for (int i = 0; i < hi.Length; i++)
                {
                    

                    if (H - wdth >= 0 && H + wdth * 4 <= hi.Sum())
                    {
                        sum1 = fqcv(hi, qc, H, wdth);
                        rc = frc(sum1);
                        // fsum sums the side friction of the layers down to this row's depth H.
                        rci = fsum(aafciArr, fafciArr, H, acpd, acp);
                        ffu = ffui(k, rc, acp, straf, rci);
                        double sum = mffu(n, yt, yg, ym, ffu);
                        System.Data.DataRow dtr = dv.Table.NewRow();

                        // Column order matches OutputDt: depth, rc, rafci of layer i and the mffu
                        // result, each rounded to two decimals except depth.
                        dtr[0] = H;
                        dtr[1] = Math.Round(rc, 2);
                        dtr[2] = Math.Round(frafci(acpd, acp, fsi[i], cb0), 2);
                        dtr[3] = Math.Round(sum, 2);
                        this.dv.Table.Rows.Add(dtr);
                        
                    }
                    H += hi[i];
                }
                // ToTable makes a new table, so a dto handed out earlier keeps its rows after
                // later calls.
                dto = dv.ToTable();
            }
        }

        private void OutputDt()
        {
            // The first header is looked up in App.Dict under LBL_DEPTH; the other three use fixed
            // names.
            string[] parametr = { App.Dict.GetValue("LBL_DEPTH", "Глубина").ToString(), "rc", "rafci", "ffu" };

            dv.Table = new System.Data.DataTable("Data");

            for (int j = 0; j < parametr.Length; j++)
            {
                var column = new System.Data.DataColumn(parametr[j], typeof(double));
                column.ReadOnly = true;
                dv.Table.Columns.Add(column);
            }

            // dto starts as an empty table with these four columns.
            dto = dv.ToTable();
        }

        /// <summary>
        /// Averages qc over the layers whose top depth lies between zz - d and zz + 4d. With ten
        /// 0.5 m layers, zz 1 and d 0.2, the window 0.8 to 1.8 takes the tops 1.0 and 1.5, so the
        /// result is the mean of qc[2] and qc[3].
        /// </summary>
        public double fqcv(double[] hi, double[] qc, double zz, double d)
        {
            List<double> values = new List<double>();
            double sum;
            double H = 0.0;//навись...откуда начинается применение, просто увеличивается на глубину начала фунта
            // Returns -1 when the window would start above the surface or end below the total
            // thickness.
            if (zz - d < 0 || zz + d * 4 > hi.Sum())
            {
                return -1;
            }

            for (int i = 0; i < hi.Length; i++)
            {
                if (H >= zz - d && H <= zz + d * 4)
                {
                    values.Add(qc[i]);
                }
                H += hi[i];
            }

            sum = values.Sum() / values.Count;
            return sum;
        }

        /// <summary>
        /// Same layer walk as in Calc0 but stopping at zz, so tabs gets the friction sum down to
        /// each output depth; it reads hi, fsi, wdth and cb0 from the fields.
        /// </summary>
        private double fsum(double[] aafci, double[] fafci, double zz, double ab, double a)//считает для цикла
        {
            FreezeFoundBear bear = new FreezeFoundBear();
            double sum = 0;
            double hh, fed;
            double H = 0.0;
            for (int n1 = 0; n1 < hi.Length; n1++)
            {
                if (!(H <= zz)) break;
                hh = bear.faafi(hi[n1], wdth, 0.0, 1);
                fed = frafci(ab, a, fsi[n1], cb0);
                sum += fed * hh;
                H += hi[n1];
            }
            return sum;
        }

        /// <summary>
        /// Returns z*sqrt(cf/lf), with a zero lf treated as 1, so fz(2, 4, 0) gives 4.
        /// </summary>
        private double fz(double z, double cf, double lf)//СНИП
        {
            if (lf == 0)
            {
                lf = 1.0;
            }

            return z * Math.Sqrt(cf / lf);
        }

        private double fv(double tbf, double ti0, double am, double o, double dme, double tme, double c)
        {
            return 0.45 * Math.Pow(Math.Abs(tbf - ti0 / am), 0.0) * o * dme / (Math.Abs(tbf - tme - c * Math.Pow(tbf - tme, 0.0)));
        }


        /// <summary>
        /// Reads every row of TABLEfdh_de and keeps column 1 + x of the last row whose Z is not
        /// below z; returns 0 when no row matches.
        /// </summary>
        private double fdme(double z, int x)//36 таблица
        {
            double val = 0;


            DBUtil.ResultData rd = App.db.OpenSQLP("select * from TABLEfdh_de", null);
            foreach (System.Data.DataRow r in rd.Data.Rows)
            {
                if (z <= (double.Parse(r["Z"].ToString())))
                {
                    val = double.Parse(r[1 + x].ToString());
                }

            }
            return val;
        }

        /// <summary>
        /// yt*sum/(n*yg*ym); with all four factors at 1 the sum passes through unchanged.
        /// </summary>
        private double mffu(double n, double yt, double yg, double ym, double sum)
        {
            return yt * (sum) / (n * yg * ym);
        }

        /// <summary>
        /// With fab 0 and fsi 1 the value is |0.95 - 0.45| + 0.45 = 0.95; with fab 1 the first term
        /// vanishes and 0.45*fsi^1.38 remains. A ratio above 1 makes the base of the 0.115 power
        /// negative, for which Math.Pow returns NaN.
        /// </summary>
        private double frafci(double ab, double a, double fsi, int cb)
        {
            double fabVal = fab(cb, ab, a);//е f_f
            double v = Math.Pow(1 - fabVal, 0.115) * Math.Abs(0.95 * Math.Pow(fsi, 1.56) - 0.45 * Math.Pow(fsi, 1.38)) + 0.45 * Math.Pow(fsi, 1.38);

            return v;
        }

        /// <summary>
        /// k*(rc*a + yaf*sum); with k 1, rc 872, a 1, yaf 1 and sum 0.5 it gives 872.5.
        /// </summary>
        private double ffui(double k, double rc, double a, double yaf, double sum)
        {
            return k * (rc * a + yaf * sum);
        }

        /// <summary>
        /// qcv 1 gives 872; a negative qcv, such as the -1 from fqcv, makes Math.Pow return NaN.
        /// </summary>
        private double frc(double qcv)
        {
            return 872 * Math.Pow(qcv, 0.544);
        }

        /// <summary>
        /// In this class ab is acpd and a is acp, so a non-zero cb yields the length-to-width
        /// coefficient ratio.
        /// </summary>
        private double fab(int cb, double ab, double a)//Равна 0 при е f_f=0, 1- при е f_f=1
        {
            if (cb == 0)
            {
                return 0;
            }
            else
            {
                return ab / a;
            }
        }

        /// <summary>
        /// Ratio of the same quadratic taken in |tp| and in |tn|; equal magnitudes give 1.
        /// </summary>
        private double fkqt(double tn, double tp)
        {
            return (0.91 + 26.18 * Math.Abs(tp) - 8.51 * Math.Pow(Math.Abs(tp), 2.0)) / (0.91 + 26.18 * Math.Abs(tn) - 8.51 * Math.Pow(Math.Abs(tn), 2.0));
        }

        /// <summary>
        /// cb 0 ignores tn and tp; otherwise qcv is scaled by the fkqt ratio before the 1.49 power,
        /// so tp equal to tn gives the same result as cb 0.
        /// </summary>
        private double fceg(double qcv, double tn, double tp, int cb)
        {
            if (cb == 0)
            {
                return 3.1 * Math.Pow(qcv, 1.49);
            }
            else
            {
                double f = (0.91 + 26.18 * Math.Abs(tp) - 8.51 * Math.Pow(Math.Abs(tp), 2.0)) / (0.91 + 26.18 * Math.Abs(tn) - 8.51 * Math.Pow(Math.Abs(tn), 2.0));
                return 3.1 * Math.Pow(f * qcv, 1.49);
            }
        }
        /// <summary>
        /// Same scheme as fceg, with factor 7.39 and power 0.49.
        /// </summary>
        private double fef(double qcv, double tn, double tp, int cb)
        {//вдоль стен отапливаемых объектов
            if (cb == 0)
            {
                return 7.39 * Math.Pow(qcv, 0.49);//до 50 лвключительно
            }
            else
            {
                double f = (0.91 + 26.18 * Math.Abs(tp) - 8.51 * Math.Pow(Math.Abs(tp), 2.0)) / (0.91 + 26.18 * Math.Abs(tn) - 8.51 * Math.Pow(Math.Abs(tn), 2.0));
                return 7.39 * Math.Pow(f * qcv, 0.49);
            }
        }

        /// <summary>
        /// Straight-line interpolation between (x1, fx1) and (x2, fx2); an x halfway between them
        /// gives the mean of fx1 and fx2.
        /// </summary>
        private double intrpl(double x1, double x2, double x, double fx1, double fx2)
        {
            return fx1 + (fx2 - fx1) * (x - x1) / (x2 - x1);
        }



    }
}
