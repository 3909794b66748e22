/*
 * Computes liquefaction-induced settlement for one test place by summing, over layers of
 * soiltypeclass 2, a volumetric strain times the layer thickness. CalcSettlement picks the strain
 * model by number. Both models read the per-layer rows of tp.LF.outDataDT, with row i belonging to
 * layer i of the first test.
 */
using System;

namespace dorvatra.models
{
    internal class LiqufactionSettlement
    {
        public static double CalcSettlement(int MethNum, int TPid)
        {
            // 0 selects Ishihara and Yoshimine and 1 selects Tokimatsu and Seed; any other number
            // returns 0.
            if (MethNum == 0)
                return CalcIshiharaYoshimine1992(TPid);
            else if (MethNum == 1)
                return CalcTokimatsuSeed1987(TPid);
            return 0;
        }

        /// <summary>
        /// Ishihara & Yoshimine (1992)
        /// </summary>
        /// <param name="TpId"></param>
        /// <returns></returns>
        private static double CalcIshiharaYoshimine1992(int TpId)
        {
            double S = 0;
            TestPlace tp = App.prj.GetTestPlace(TpId);
            // FS is column 9 for CPT and 8 for SPT (Liquifaction.fssNum).
            int fsc = tp.LF.fssNum ?? 9;

            for (int i = 0; i < tp.Tests[0].layers.Count; i++)
            {
                if (tp.Tests[0].layers[i].soiltypeclass == 2)
                {
                    double F35min = 0, F0;
                    // CPT rows convert column 3 through Ic as in HorizontalMove and derive F35min
                    // from column 6 divided by 100; for example, column 6 = 50 gives 0.032 + 2.35
                    // − 1.5 = 0.882. Other test types use column 3 directly and F35min = 0.
                    if (tp.testtype == 1)
                    {
                        double Ic = tp.Tests[0].layers[i].GetParamVal("Ic");

                        if (Ic > 4.6)
                            F0 = Convert.ToDouble(tp.LF.outDataDT.Rows[i][3].ToString()) / 8.5;
                        else
                            F0 = Convert.ToDouble(tp.LF.outDataDT.Rows[i][3].ToString()) / (8.5 * (1 - (Ic / 4.6)));
                        F35min = 0.032 + 4.7 * (Convert.ToDouble(tp.LF.outDataDT.Rows[i][6]) / 100) - 6 * Math.Pow(Convert.ToDouble(tp.LF.outDataDT.Rows[i][6]) / 100, 2);
                    }
                    else
                    {
                        F0 = Convert.ToDouble(tp.LF.outDataDT.Rows[i][3].ToString());
                        F35min = 0;
                    }
                    double i_c = 1.859 * Math.Pow(1.1 - Math.Sqrt(F0 / 46), 3);                            //Коэф. приведения к чистому песку            
                    double Result = 0;

                    // Strain from FS is zero at 2 or above, the 0.035 expression capped at i_c
                    // between F35min and 2, and i_c at or below F35min. The last case also avoids
                    // dividing by zero when FS equals F35min.
                    if (Convert.ToDouble(tp.LF.outDataDT.Rows[i][fsc]) >= 2.0)
                        Result = 0;
                    else if (Convert.ToDouble(tp.LF.outDataDT.Rows[i][fsc]) < 2.0 && Convert.ToDouble(tp.LF.outDataDT.Rows[i][fsc]) > F35min)
                    {
                        Result = 0.035 * (2 - Convert.ToDouble(tp.LF.outDataDT.Rows[i][fsc])) * ((1 - F35min) / (Convert.ToDouble(tp.LF.outDataDT.Rows[i][fsc]) - F35min));
                        if (Result > i_c)
                            Result = i_c;
                    }
                    else
                        Result = i_c;
                    // Worked case: F0 = 10 gives 1.5 × exp(−1.167) ≈ 0.467. With FS = 1 the strain
                    // is 0.035, so the volumetric strain is about 0.0164 and a 2 m layer adds
                    // about 3.3 cm.
                    double efv = 1.5 * Math.Exp(-0.369 * Math.Sqrt(F0));
                    // Volumetric strain 1.5 exp(-0.369 sqrt(N1(60)cs)) min(0.08, gamma max).
                    if (Result > 0.08)
                        efv *= 0.08;
                    else
                        efv *= Result;

                    // Thickness in m times 100 gives the settlement in cm.
                    S += efv * tp.Tests[0].layers[i].thickness * 100;
                }
            }
            return S;
        }

        /// <summary>
        /// Tokimatsu & Seed (1987)
        /// </summary>
        /// <param name="TpId"></param>
        /// <returns></returns>
        private static double CalcTokimatsuSeed1987(int TpId)
        {
            double S = 0;
            TestPlace tp = App.prj.GetTestPlace(TpId);
            double F0 = 0;

            for (int i = 0; i < tp.Tests[0].layers.Count; i++)
            {
                if (tp.Tests[0].layers[i].soiltypeclass == 2)
                {
                    if (tp.testtype == 1)
                    {
                        double Ic = tp.Tests[0].layers[i].GetParamVal("Ic");

                        if (Ic > 4.6)
                            F0 = Convert.ToDouble(tp.LF.outDataDT.Rows[i][3].ToString()) / 8.5;
                        else
                            F0 = Convert.ToDouble(tp.LF.outDataDT.Rows[i][3].ToString()) / (8.5 * (1 - (Ic / 4.6)));
                    }
                    else
                        F0 = Convert.ToDouble(tp.LF.outDataDT.Rows[i][3].ToString());
                    // GetEv is called with column 7 and F0. Dividing by 100 and multiplying the
                    // thickness by 100 cancel, so a GetEv of 2 on a layer 3 thick adds 6.
                    S += App.TableTokimatsu.GetEv(Convert.ToDouble(tp.LF.outDataDT.Rows[i][7]), F0) / 100 * (tp.Tests[0].layers[i].thickness * 100);
                }
            }
            return S;
        }
    }
}
