/*
 * Computes per-layer soil values and two summed forces along the side of a foundation from a table
 * of soil layers and a parameter array, then reports whether the two sums satisfy a balance
 * condition. The constructor reads the layer table into parallel arrays in dtb, builds the empty
 * output table in OutputDt, and copies scalar inputs in InitParams. Calc then walks the layers
 * from the surface down to depth z. Layers down to dth add ufn·tfn7 to one sum; deeper layers add
 * a product built from a chain of formulas and database lookup tables to the other. Each visited
 * layer becomes a row of dv.Table, which is copied into dto at the end.
 */
using DBUtil;
using System;
using System.Data;

namespace dorvatra.models
{
    public class FreezeFoundHeave
    {
        /// <summary>
        /// Results of Calc: zfr is the sum over layers below dth, zfr0 the sum over layers down to
        /// dth, and zfr1 the "Да"/"Нет" outcome of fkas comparing them.
        /// </summary>
        public double zfr;
        public double zfr0;
        public double z;
        public double z0;
        public double wdth;
        public double wdth0;
        public double dth;
        public double tbf;
        public double t0;
        public double b;
        public double l;
        public double tthm0;
        public double f;
        public double lng;
        public double lng0;
        /// <summary>
        /// Integer flags read by Calc: cb0 chooses between rafi and thi, cb1 the shape in fu/ffa
        /// and the factor in fyn, cb2 gives kx, cb3 and cb4 give the ftmze case, cb5 the circ
        /// column in fk, cb6 the kts row, and cb7 and cb8 are passed on to mfd and ffb.
        /// </summary>
        public int cb0, cb1, cb2, cb3, cb4, cb5, cb6, cb7, cb8;
        /// <summary>
        /// Parallel per-layer arrays filled by dtb, one entry per row of dt; index i refers to the
        /// same layer in each. They stay null when dt has no rows.
        /// </summary>
        public string[] type;
        public double[] hi;
        public double[] p;
        public double[] ath;
        public double[] mth;
        public double[] il;
        public double[] itot;
        public double[] wtot;
        public double[] wp;
        public double[] wm;
        public double[] ip;
        public double[] dsal;
        public double[] sr;
        public String zfr1;
        /// <summary>
        /// Input layer table: dtb reads column 0 as the layer depth, 1 as the type text, and 2 to
        /// 10 as p, il, itot, wtot, wp, wm, ip, sr and dsal.
        /// </summary>
        public DataTable dt;
        /// <summary>
        /// Copy of dv.Table made by ToTable: empty after construction and replaced at the end of
        /// Calc, so later changes to dv.Table do not reach it until the next copy.
        /// </summary>
        public DataTable dto;
        /// <summary>
        /// Working table that Calc appends rows to. OutputDt creates its table, and a second call
        /// to Calc appends after the rows of the first.
        /// </summary>
        DataView dv = new DataView();

        /// <summary>
        /// The call order matters: dtb needs dt assigned, and OutputDt must create dv.Table before
        /// Calc adds rows. Prm must hold at least 12 values.
        /// </summary>
        public FreezeFoundHeave(double[] Prm, DataTable pdt, int pcb0, int pcb1, int pcb2, int pcb3, int pcb4, int pcb5, int pcb6, int pcb7, int pcb8)
        {
            cb0 = pcb0;
            cb1 = pcb1;
            cb2 = pcb2;
            cb3 = pcb3;
            cb4 = pcb4;
            cb5 = pcb5;
            cb6 = pcb6;
            cb7 = pcb7;
            cb8 = pcb8;
            dt = pdt;//данные по геологии
            dtb();
            OutputDt();
            InitParams(Prm);
        }
        /// <summary>
        /// Reads each row of dt into the arrays at the same index. An empty table leaves every
        /// array null, so Calc adds no rows and both sums stay 0.
        /// </summary>
        private void dtb()
        {
            if (dt.Rows.Count != 0)
            {
                int len = dt.Rows.Count;
                type = new string[len];
                hi = new double[len];
                p = new double[len];
                ath = new double[len];
                mth = new double[len];
                il = new double[len];
                sr = new double[len];
                itot = new double[len];
                wtot = new double[len];
                wp = new double[len];
                wm = new double[len];
                ip = new double[len];
                sr = new double[len];
                dsal = new double[len];

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    type[i] = dt.Rows[i][1].ToString();
                    if (i == 0)
                    {
                        // The first layer has no row above it, so its thickness is taken as the
                        // gap to the second row; a single row is as thick as its depth.
                        // Depths 0, 1.5 and 3 give hi = 1.5, 1.5, 1.5.
                        hi[i] = len > 1 ? Convert.ToDouble(dt.Rows[i + 1][0]) - Convert.ToDouble(dt.Rows[i][0]) : Convert.ToDouble(dt.Rows[i][0]);
                    }
                    else
                    {
                        // Each later layer's thickness is its depth minus the previous row's
                        // depth, so rows must be sorted by increasing depth for hi to stay
                        // positive.
                        hi[i] = Convert.ToDouble(dt.Rows[i][0]) - Convert.ToDouble(dt.Rows[i - 1][0]);
                    }
                    p[i] = Convert.ToDouble(dt.Rows[i][2]);
                    il[i] = Convert.ToDouble(dt.Rows[i][3]);
                    itot[i] = Convert.ToDouble(dt.Rows[i][4]);
                    wtot[i] = Convert.ToDouble(dt.Rows[i][5]);
                    wp[i] = Convert.ToDouble(dt.Rows[i][6]);
                    wm[i] = Convert.ToDouble(dt.Rows[i][7]);
                    ip[i] = Convert.ToDouble(dt.Rows[i][8]);
                    sr[i] = Convert.ToDouble(dt.Rows[i][9]);
                    dsal[i] = Convert.ToDouble(dt.Rows[i][10]);
                }
            }
        }
        /// <summary>
        /// Copies the scalars Calc uses from fixed positions of Prm: indices 0 to 2 and 5 to 11.
        /// </summary>
        private void InitParams(double[] Prm)
        {
            z = Prm[0];
            wdth = Prm[1];
            t0 = Prm[2];
            tthm0 = Prm[5];
            z0 = Prm[6];
            wdth0 = Prm[7];
            dth = Prm[8];
            f = Prm[9];
            lng = Prm[10];
            lng0 = Prm[11];
        }

        public void Calc()
        {
            //Инстанцирование формул
            FreezeMinFoundDepth mfd = new FreezeMinFoundDepth();
            FreezeFoundBear ffb = new FreezeFoundBear();
            //Инициализация локальных переменных
            double fn;
            double u;
            double rafi;
            double thi;
            double depth = 0;
            double afh;
            double afhSum = 0;
            double zfrSum = 0;
            double rz, amze, kts, k, tmze, ti0;
            double tfn7, ufn;
            // Flags are turned into selectors once, before the loop: cb picks the ftmze formula,
            // kx the column in famze and the K rows in fk, kts a factor from z, and fn the divisor
            // used by fkas.
            int cb = fcb(cb3, cb4);
            int kx = fkx(cb2);
            kts = fkts(cb6, z);
            fn = fyn(cb1);
            double tfn = mfd.fttc0(tthm0);
            double mze = ffb.fyaf(cb8);
            // depth is the top of layer i and grows by hi[i] after each layer. The loop ends once
            // depth passes z, so the layer containing z is still processed. With z = 2 and
            // thicknesses of 1.5, layers start at 0 and 1.5, and the third, at 3, stops the loop
            // before its row is added.
            for (int i = 0; type != null && i < type.Length; i++)
            {
                DataRow row = dv.Table.NewRow();
                if (!(z >= depth))
                    break;
                row[0] = depth;

                // Layers whose top is at or above dth only add ufn·tfn7 to afhSum. In their row,
                // column 9 gets ufn, column 10 gets tfn7, and the other columns stay empty.
                if (depth <= dth)
                {
                    tfn7 = tab78(type[i], il[i], sr[i], dth);
                    ufn = ffa(wdth, lng, hi[i], cb1);
                    afh = ufn * tfn7;
                    afhSum += afh;
                    row[9] = Math.Round(ufn, 5);
                    row[10] = Math.Round(tfn7, 5);
                    dv.Table.Rows.Add(row);
                    depth += hi[i];
                }
                else
                {
                    // Chain of values for a deeper layer: wf gives tbf, which is also stored in
                    // the field; tbf and tfn give t2; half of t2 feeds n and kw, which feed w; w
                    // with cw gives cf. lf and cf then set rz.
                    double lf = mfd.tabb8(dsal[i], wtot[i], p[i], type[i], 1);
                    double wf = mfd.fcps(dsal[i], itot[i], wtot[i], wm[i]);
                    tbf = mfd.ftbf(type[i], cb7, wf);
                    double t2 = mfd.ft2(t0, tbf, tfn);
                    double n = mfd.fn(type[i], cb7, ip[i], t2 / 2);
                    double kw = mfd.fkw(type[i], ip[i], t2 / 2);
                    double w = mfd.fww(wp[i], dsal[i], kw, n, wtot[i], t2 / 2, tbf, itot[i], wm[i]);
                    double cw = mfd.fcw(wf, t2, cb7);
                    double cf = mfd.fcf(type[i], p[i], t2, w, wtot[i], cw);

                    // Uses ffb.fti0, not the method of the same name in this class, together with
                    // the field b and cb1.
                    ti0 = ffb.fti0(tbf, t0, z, b, cb1);

                    //Глубина заложения относительно линии нулевых среднегодовых температур
                    rz = fz(z, cf, lf);
                    amze = famze(rz, kx);
                    k = fk(cb5, l, b, z, kx);
                    tmze = ftmze(tbf, t0, ti0, amze, kts, k, cb);

                    // A layer that reaches past z holds the foundation base, so its value is
                    // scaled by mze and rafall gets 0 as its last argument. Layers fully above z
                    // pass 1.
                    if (depth + hi[i] > z)
                    {
                        rafi = mze * ffb.rafall(tmze, dsal[i], type[i], cb7, 0);
                    }
                    else
                    {
                        rafi = ffb.rafall(tmze, dsal[i], type[i], cb7, 1);
                    }
                    // tab72 receives the layer's top depth as its first argument.
                    thi = tab72(depth, il[i], type[i]);

                    // Layers whose top is within z - z0 of the surface use wdth and lng for u;
                    // deeper layers use wdth0 and lng0. With z = 3 and z0 = 1, tops from 0 to 2
                    // use the first pair.
                    if (depth <= z - z0)
                    {
                        u = fu(wdth, lng, cb1);
                    }
                    else
                    {
                        u = fu(wdth0, lng0, cb1);
                    }

                    row[1] = Math.Round(lf, 5);
                    row[2] = Math.Round(cf, 5);
                    row[3] = Math.Round(rz, 5);
                    row[4] = Math.Round(amze, 5);
                    row[5] = Math.Round(k, 5);
                    row[6] = Math.Round(tmze, 5);
                    // cb0 chooses whether column 7 shows rafi or thi, matching the choice ffr
                    // makes for zfrSum.
                    if (cb0 == 0)
                    {
                        row[7] = Math.Round(rafi, 5);
                    }
                    else
                    {
                        row[7] = Math.Round(thi, 5);
                    }
                    row[8] = Math.Round(u, 5);
                    dv.Table.Rows.Add(row);

                    depth += hi[i];
                    // ffr adds u·rafi·hi when cb0 is 0 and u·thi·hi otherwise.
                    zfrSum += ffr(u, rafi, hi[i], thi, cb0);
                }
            }
            dto = dv.ToTable();
            zfr = zfrSum;
            zfr0 = afhSum;
            // zfr1 is "Да" when afhSum - f <= zfrSum / fn. With fn 1.1, afhSum 100, f 20 and
            // zfrSum 90, that is 80 <= 81.8, so "Да".
            zfr1 = fkas(afhSum, f, 1, fn, zfrSum);
        }
        // закладываем в таблицу
        void OutputDt()
        {
            // Column 0 takes its header from App.Dict; the other ten names match the values Calc
            // writes, and every column is typed double.
            string[] _columns = { App.Dict.GetValue("LBL_DEPTH", "", false).ToString(), "lf", "cf", "rz", "amze", "k", "tmze", "rafi", "u", "afh", "thi" };
            dv.Table = new DataTable("Data");
            foreach (var name in _columns)
            {
                DataColumn col = new DataColumn(name, typeof(double));
                col.ReadOnly = true;
                dv.Table.Columns.Add(col);
            }
            // dto starts as an empty copy with the same columns, so it is usable before Calc runs.
            dto = dv.ToTable();
        }


        //коэффициент  расчетного сопротивления смерзшихся грунтов

        double cffi(string type, double il, double depth)
        {
            // Reads a value from TABLEFDH_FI for a depth and a column chosen from il, returning 15
            // when the query yields no rows.
            string[] stype2 = { "ес", "лин" };
            double[] il2 = { 0, 0.2, 0.3, 0.4, 0.50, 0.60, 0.7, 0.8, 0.9, 1.0 };
            double[] ddepth2 = { 1, 2, 3, 4, 5, 6, 7, 8, 10, 15, 20, 25, 30, 35, 40 };
            double cf = 15;

            //аппроксимация до ближайшего значения
            for (int i = 0; i < ddepth2.Length; i++)
            {
                if ((i == 0 && depth < ddepth2[i]) || (i == ddepth2.Length - 1 && depth > ddepth2[i]) || depth == ddepth2[i])
                {
                    depth = ddepth2[i];
                    break;
                }
                if (i < ddepth2.Length - 1)
                {
                    if (Math.Abs(ddepth2[i] - depth) <= Math.Abs(ddepth2[i + 1] - depth))
                    {
                        depth = ddepth2[i];
                        break;
                    }
                    else
                    {
                        depth = ddepth2[i + 1];
                        break;
                    }
                }
            }

            for (int i = 0; i < stype2.Length; i++)
            {
                if (type.Contains(stype2[i]))
                {
                    if (i == 0)
                        il = 0;//песок
                    else
                    {//определение номера комбинации


                        for (int j = 0; j < il2.Length; j++)
                        {
                            if ((j == 0 && il < il2[j]) || (j == il2.Length - 1 && il > il2[j]) || il == il2[j])
                                il = j;
                            else if (j < il2.Length - 1)
                            {
                                if (Math.Abs(il2[j] - il) >= Math.Abs(il2[j + 1] - il))
                                {
                                    il = j + 1;
                                }
                                else
                                {
                                    il = j;
                                }

                            }

                        }


                    }



                }
            }



            // Each returned row overwrites cf, so the last row wins. The il index is capped so
            // that column 1 + il stays at most 9: an index of 9 becomes 8 and reads column 9.
            ResultData rdbl = App.db.OpenSQLP("select * from TABLEFDH_FI where ID00=" + depth);

            foreach (DataRow dr in rdbl.Data.Rows)
            {
                if (il + 1 > 9)
                {
                    il -= 1;
                }
                cf = Convert.ToDouble(dr[1 + (int)il]);
            }
            return cf;
        }
        // TI0
        double fti0(double tbf, double t0, double z, double b, int cb)
        {
            // Clamps z to the range 1 to 10, and to at least 7 when cb is 1, then reads a column
            // from TABLEFDH_TIO. z = 4 picks the first depth not below it, 5 at index 2, so column
            // 4 is read.
            double t0_ = 0;
            double[] ddepth = { 1, 3, 5, 7, 10 };
            if (z < ddepth[0])
                z = ddepth[0];
            if (z > ddepth[ddepth.Length - 1])
                z = ddepth[ddepth.Length - 1];
            if (cb == 1 && z < ddepth[ddepth.Length - 2])
                z = ddepth[ddepth.Length - 2];
            ResultData rdbl = App.db.OpenSQLP("select * from TABLEFDH_TIO");
            // Every row meeting both thresholds overwrites t0_, so the last such row in table
            // order wins; 0 is returned when none matches.
            foreach (DataRow dr in rdbl.Data.Rows)
            {
                if ((t0 - tbf <= Double.Parse(dr["TO_TBF"].ToString())) && (b <= Double.Parse(dr["B"].ToString())))
                {
                    for (int i = 0; i < ddepth.Length; i++)
                    {
                        if (z <= ddepth[i])
                        {
                            t0_ = Convert.ToDouble(dr[2 + i]);
                            break;
                        }
                    }
                }
            }
            return t0_;
        }
        // kb
        int fcb(int cb3, int cb4)
        {
            // A cb3 of 0 passes cb4 through; any other cb3 gives 3, the case ftmze handles with
            // kts.
            if (cb3 == 0)
            {
                return cb4;
            }
            return 3;
        }
        // kts
        double fkts(int c, double z)
        {
            int p = 0;


            // A depth of exactly 2 or exactly 6 uses column 1.
            if (z < 2)
            {
                p = 0;
            }
            else
            {
                if (z >= 2 && z <= 6)
                {
                    p = 1;
                }
                else
                {
                    if (z > 6)
                    {
                        p = 2;
                    }
                }
            }


            // Row index c must be 0 or 1, and column p comes from z: z = 4 with c = 0 gives 0.9.
            double[,] table = new double[,]
            {
                {0.7,0.9,1.0 },
                {0.9,1.0,1.0 }
            };


            return table[c,p];
        }
        // kx
        int fkx(int cb)
        {
            // Maps cb of 1 or less to 0 and anything larger to 1. The result is used as a column
            // offset in famze and a row key in fk.
            if (cb <= 1)
                return 0;
            return 1;
        }
        // rz
        double fz(double z, double cf, double lf)
        {
            // z = 2, cf = 2 and lf = 0.5 give 2 · sqrt(4) = 4. lf must be non-zero.
            return z * Math.Sqrt(cf / lf);
        }
        // tmze
        double ftmze(double tbf, double t0, double ti0, double amze, double kts, double k, int c)
        {
            // c selects the formula. Cases 0 to 2 weight the t0 - ti0 part by k, 0.5·amze + k or
            // 0.75·amze + k; case 3 uses kts and ignores ti0; any other value uses amze alone.
            if (c == 0)
            {
                return (ti0 - tbf) * amze + (t0 - ti0) * k + tbf;
            }
            if (c == 1)
            {
                return (ti0 - tbf) * amze + (t0 - ti0) * (0.5 * amze + k) + tbf;
            }
            if (c == 2)
            {
                return (ti0 - tbf) * amze + (t0 - ti0) * (0.75 * amze + k) + tbf;
            }
            if (c == 3)
            {
                return (t0 - tbf) * amze * kts + tbf;
            }
            return (t0 - tbf) * amze + tbf;

        }
        // k
        double fk(int cb5, double l, double b, double z, int kx)
        {
            // Matches rows whose K equals kx and whose zb equals z/b exactly, so z/b must land on
            // a listed value. A cb5 of 1 takes the circ column. Otherwise the first threshold in
            // zb at or above l/b picks column 3 + m, so l/b = 3 reads column 5. With l/b above 5
            // the row yields nothing and the scan continues; 0.1 is returned when no row answers.
            double l_b = l / b;
            double z_b = z / b;
            double[] zb = { 1, 2, 3, 5 };
            ResultData rdbl = App.db.OpenSQLP("select * from TABLEfdh_k");

            foreach (DataRow dr in rdbl.Data.Rows)
            {
                if (kx == Int32.Parse(dr["K"].ToString()) && z_b == Double.Parse(dr["zb"].ToString()))
                {
                    if (cb5 == 1)
                    {
                        return Convert.ToDouble(dr["circ"]);
                    }

                    for (int m = 0; m < zb.Length; m++)
                        if (l_b <= zb[m])
                        {
                            return Convert.ToDouble(dr[3 + m]);
                        }
                }
            }
            return 0.1;
        }
        // amze
        double famze(double z, int kx)
        {
            // Returns column 1 + kx of the first row, in table order, whose integer column 0 is at
            // least z, or 0.1 when none is. Column 0 must parse as an integer.
            double amze = 0.1;
            ResultData rdbl = App.db.OpenSQLP("select * from TABLEFDH_ZCFLF");
            foreach (DataRow dr in rdbl.Data.Rows)
            {
                if (z <= Int32.Parse(dr[0].ToString()))
                {
                    amze = Convert.ToDouble(dr[1 + kx]);
                    break;
                }
            }
            return amze;
        }
        // Условие: tfn - f0 <= yc/yn*fr
        string fkas(double tfn, double f0, double yc, double yn, double fr)
        {
            if ((tfn - f0) <= ((yc / yn) * fr))
            {
                return "Да";
            }
            else
            {
                return "Нет";
            }
        }
        // Условие: pfh * af <= yc / yn * f
        string fnorm(double pfh, double af, double f, double yc, double yn)
        {
            // Same two-string result as fkas, with the product pfh·af on the left side.
            if (pfh * af <= (yc / yn) * f)
            {
                return "Да";
            }
            else
            {
                return "Нет";
            }
        }
        // kn
        double fyn(int cb)
        {
            // cb must be 0 or 1; 0 gives 1.1 and 1 gives 1.3.
            double[] yn = { 1.1, 1.3 };
            return yn[cb];

        }
        // uf
        double fu(double w, double ln, int cb)
        {
            // A cb of 0 returns the rectangle perimeter 2·(w + ln), so w = 1 and ln = 2 give 6.
            // Otherwise it returns π·ln, so ln = 2 gives about 6.283.
            if (cb == 0)
            {
                return (ln + w) * 2;
            }
            return ln * Math.PI;
        }
        //uf,hi
        double ffa(double w, double ln, double zh, int k)
        {
            // The same perimeter as fu multiplied by the thickness zh, so ffa(w, ln, zh, k) equals
            // fu(w, ln, k)·zh.
            if (k == 0)
            {
                return (w + ln) * 2 * zh;
            }
            return ln * Math.PI * zh;
        }
        //af1 Формула пригодная для всех видов фундаментов (ленточных, свайных, столбчатых)
        double faf(double yn, double yc, double f, double r)
        {
            // Evaluated left to right as (yn·f/yc)·r: yn 1.1, f 10, yc 1 and r 2 give 22.
            return yn * f / yc * r;
        }
        // zfr
        double ffr(double u, double rafi, double hi, double fi, int pr)
        {
            // A pr of 0 uses rafi; any other value uses fi. Calc passes cb0 here.
            if (pr == 0)
            {
                return u * rafi * hi;
            }

            return u * fi * hi;
        }


        //Ш: tfn
        double ftfn(string type, double il, double sr, double dth)
        {
            string[] sType = { "лин", "ес", "звест" };
            double tfn = 50;
            // Convert.ToInt32 rounds dth to the nearest integer, with halves going to even, and
            // the result is held between 1 and 3 to pick column jj - 1. dth 2.5 gives 2, which
            // reads column 1.
            int jj = Convert.ToInt32(dth);
            if (jj < 1)
                jj = 1;
            if (jj > 3)
                jj = 3;
            int typeint = 0;
            int i2 = 0;


            // Bands: text containing "лин" is banded by il at 0.5 and 0.25, and text containing
            // "ес" by sr at 0.95, 0.80 and 0.60. Anything else stays in band 0.
            if (((type.Contains(sType[0]) && il > 0.5) || (type.Contains(sType[1]) && sr > 0.95)))
            {
                typeint = 0;
            }
            else if
            ((type.Contains(sType[0]) && (0.5 >= il && il > 0.25)) || (type.Contains(sType[1]) && (0.95 >= sr && sr > 0.80)))
            {
                typeint = 1;
            }
            else if ((type.Contains(sType[0]) && (0.25 >= il)) || (type.Contains(sType[1]) && (0.80 >= sr && sr > 0.60)))
            {
                typeint = 2;
            }

            ResultData rdbl = App.db.OpenSQLP("select * from TABLEFDH_TFH");


            // Counts rows until the one at position typeint; 50 is kept when the table has fewer
            // rows.
            foreach (DataRow dr in rdbl.Data.Rows)
            {
                if (i2 == typeint)
                {
                    tfn = Convert.ToDouble(dr[jj - 1]);
                    break;
                }
                i2 += 1;
            }
            return tfn;
        }
        //Ш: raf
        double fraf(double t, string s, int k)
        {
            string[] sType = { "лин", "ес", "звест" };
            double raf = 40;
            ResultData rdbl = App.db.OpenSQLP("select * from TABLEfdh_raf");

            // Each row whose TC is at or below t overwrites raf, so the last such row wins. The
            // column is 1 + i + k, where i is the index of the first substring found in s; 40 is
            // returned when nothing matches.
            foreach (DataRow dr in rdbl.Data.Rows)
            {
                if (t >= Double.Parse(dr["TC"].ToString()))
                {
                    for (int i = 0; i < sType.Length; i++)
                    {
                        if (s.Contains(sType[i]))
                        {
                            raf = Convert.ToDouble(dr[1 + i + k]);
                            break;
                        }
                    }
                }
            }
            return raf;
        }
        //По Таблице 7
        private double tab78(string t, double il, double sr, double dth)
        {
            string[] type = { "лин", "ес", "звест" };
            // Uses the same bands as ftfn but closed formulas in dth. With dth 2, band 0 and the
            // fallback give 110, band 1 gives 90 and band 2 gives 70.
            if (((t.Contains(type[0]) && il > 0.5) || (t.Contains(type[1]) && sr > 0.95)))
            {
                return -20 * dth + 150;
            }
            if (((t.Contains(type[0]) && (0.5 >= il && il > 0.25)) || (t.Contains(type[1]) && (0.95 >= sr && sr > 0.80))))
            {
                return -5 * dth * dth + 5 * dth + 100;
            }
            if (((t.Contains(type[0]) && (0.25 >= il)) || (t.Contains(type[1]) && (0.80 >= sr && sr > 0.60))))
            {
                return -5 * dth * dth + 5 * dth + 80;
            }
            return -20 * dth + 150;
        }
        //По таблице 1 определяют удельную касательную силу морозного пучения
        private double tab72(double hi, double il, string s)
        {

            // hi is capped at 35 before the curves are evaluated, and for "лин" text il is held
            // between 0.2 and 1.
            double hipi = hi;
            if (hipi > 35)
            {
                hipi = 35;
            }
            if (s.Contains("лин"))
            {
                if (il < 0.2)
                {
                    il = 0.2;
                }
                if (il > 1)
                {
                    il = 1;
                }
            }
            double[] il2 = { 0.2, 0.3, 0.40, 0.50, 0.60, 0.70, 0.80, 0.90, 1.0 };
            // Each entry is a curve in hi for the matching il value of il2; Math.Log is the
            // natural log. The text checks run in order and the first match decides, and text
            // matching none of them returns 0.
            double[] ath72 = { 34.874 * Math.Pow(hipi, 0.2827), 24.404 * Math.Pow(hipi, 0.2885), 9.3424 * Math.Log(hipi) + 14.173, 6.1194 * Math.Log(hipi) + 12.981, 3.4651 * Math.Log(hipi) + 10.23, 2.1433 * Math.Log(hipi) + 5.421, 1.1151 * Math.Log(hipi) + 5.2361, 1.1151 * Math.Log(hipi) + 4.2361, 1.0673 * Math.Log(hipi) + 3.3348 };
            //песок
            if (s.Contains("песь"))
            { return ath72[2]; }
            if (s.Contains("есо"))
            { return ath72[0]; }
            // il either equals a grid value or is interpolated between neighbours. il 0.45 with hi
            // 1 lies between 0.4 and 0.5 and gives 13.577, midway between 14.173 and 12.981. An il
            // of exactly 1 is caught by the inner check, because the loop stops before the last
            // index.
            if (s.Contains("лин"))
            {
                for (int r = 0; r < il2.Length - 1; r++)
                {

                    if (il == il2[r])
                    {
                        return ath72[r];
                    }
                    if (il == il2[il2.Length - 1])
                    {
                        return ath72[il2.Length - 1];
                    }
                    if (il > il2[r] && il < il2[r + 1])
                    {
                        return intrpl(il2[r], il2[r + 1], il, ath72[r], ath72[r + 1]);
                    }

                }
            }
            return 0;
        }
        //INTRPL
        double intrpl(double x1, double x2, double x, double fx1, double fx2)
        {
            // Straight-line interpolation between (x1, fx1) and (x2, fx2); x1 and x2 must differ.
            // x = 0.45 between 0.4 and 0.5 lands halfway between fx1 and fx2.
            return fx1 + (fx2 - fx1) * (x - x1) / (x2 - x1);
        }
    }
}
