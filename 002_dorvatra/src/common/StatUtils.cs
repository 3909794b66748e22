using System;
using System.Linq;

namespace dorvatra.common
{
    public static class StatUtils
    {
        /// <summary>
        /// Метод вычисляет параметры графика дисперсии исходных данных
        /// </summary>
        public static void GetDispGraph(double[] srcData, out double[] xData, out double[] yData, out double[] yData2,
            out double avg, out double sigma, out double cv, out double min, out double max, out double q1, out double q2, out double q3)
        {
            int n = srcData.Length;
            // Bin count by Sturges' rule: n = 100 gives round(1 + 3.32·2) = 8. srcData must be
            // non-empty, or Max throws.
            int bk = Convert.ToInt32(Math.Round(1.0 + 3.32 * Math.Log10(n)));

            double xMax = srcData.Max();
            double xMin = srcData.Min();
            double bkStep = (xMax - xMin) / bk;

            xData = new double[bk + 1];
            yData = new double[bk + 1];
            yData2 = new double[bk + 1];
            for (int i = 0; i < bk + 1; i++)
            {
                xData[i] = Math.Round(xMin + i * bkStep, 3);
                double cnt = 0;
                for (int j = 0; j < n; j++)
                {
                    // The last bins use the closed interval [xMax − bkStep, xMax] so the maximum
                    // itself is counted. Indices bk − 1 and bk both receive that count.
                    if (i < bk - 1)
                    {
                        if (srcData[j] >= xMin + i * bkStep && srcData[j] < xMin + (i + 1) * bkStep)
                            cnt += 1;
                    }
                    else
                    {
                        if (srcData[j] >= xMax - bkStep && srcData[j] <= xMax)
                            cnt += 1;
                    }
                }
                yData[i] = cnt / n;
            }
            avg = srcData.Average();
            sigma = 0;
            min = srcData.Min();
            max = srcData.Max();
            for (int j = 0; j < n; j++)
                sigma += Math.Pow(srcData[j] - avg, 2);

            // Population deviation, dividing by n. cv is infinite or NaN when avg is 0.
            sigma = Math.Sqrt(sigma / n);

            cv = sigma / avg;

            q1 = 0;
            q2 = 0;
            q3 = 0;

            int i3 = 0;
            foreach (double v in (from x in srcData orderby x select x))
            {
                double srv = (double)v;
                int num = i3++;
                // Quartiles sit at index Convert.ToInt32(n·p), which rounds halves to even: n = 10
                // gives indices 2, 5 and 8. For n = 2 the q3 index is 2, past the end, so q3 stays
                // 0.
                if (num == Convert.ToInt32(n * 0.25))
                {
                    q1 = srv;
                }
                if (num == Convert.ToInt32(n * 0.50))
                {
                    q2 = srv;
                }
                if (num == Convert.ToInt32(n * 0.75))
                {
                    q3 = srv;
                }
            }


            for (int i = 0; i < bk + 1; i++)
            {
                double u = (xData[i] - avg) / sigma;
                double NZ = 1.0 / Math.Sqrt(2 * Math.PI) * Math.Exp(-Math.Pow(u, 2) / 2);
                // Normal density at each edge times bkStep / sigma (the n factors cancel), so it
                // can be plotted against the bin frequencies in yData.
                yData2[i] = (n * bkStep / sigma) * NZ / n;
            }
        }
    }
}
