/*
 * Interpolates a value at any 3-D point by ordinary kriging over sample entries split into groups,
 * each group solved with its own variogram. The constructor sorts the entries into groups, either
 * by bands of z or, when the model settings ask for multiple variograms, by which variogram range
 * a point falls into. Init then builds and inverts each non-empty group's kriging matrix and keeps
 * the pairwise distances. GetVal needs Init to have run: it picks a group through GetPntIdx, fills
 * that group's shared D vector, multiplies it by the stored inverse and returns the weighted sum
 * of sample values. GetGraphData bins the stored pairs into an experimental semivariogram, which
 * needs Init(true) so that squared value differences are recorded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;

namespace dorvatra.common
{
    public class Kriging : ApproxyMethodBase
    {
        private List<dorvatra.models.TestPlace> TPList;
        /// <summary>
        /// Maps a point to an index in Settings. Without multiple variograms, the index is z's
        /// position across [minZ, maxZ], scaled to groupNum and rounded half to even. With minZ 0,
        /// maxZ 10 and 5 groups, z = 7 gives 3.5 and index 4, while z = 5 gives 2.5 and index 2.
        /// </summary>
        private int GetPntIdx(Point3D p, bool isInit = false)
        {
            int res = 0;
            if (ModelSettings == null || !ModelSettings.MultipleVariograms)
            {
                double zc = p.Z;
                double dres = ((zc - minZ) / (maxZ - minZ)) * groupNum;
                res = Convert.ToInt32(Math.Round(dres, 0));
                if (res >= groupNum) res = groupNum - 1;
                if (res < 0) res = 0;

                // After construction the index is moved off empty groups. It first searches upward
                // for a group with points, and only if it runs past the end does it step back and
                // search downward; if all groups are empty it ends at 0. While the constructor is
                // still filling the groups (isInit), this search is skipped.
                if (!isInit)
                {
                    while (res < groupNum && Settings[res].matrixSize == 0) res++;
                    if (res >= groupNum) res = res - 1;
                    while (res >= 0 && Settings[res].matrixSize == 0) res--;
                    if (res < 0) res = 0;
                }
            }
            else
            {
                double Ic = ModelSettings.GetPointIc(p, isInit);
                // Picks the first variogram whose closed range [minVal, maxVal] contains Ic, so
                // Settings index i always pairs with VariogramList[i].
                res = ModelSettings.VariogramList.IndexOf(ModelSettings.VariogramList.Where(x => x.minVal <= Ic && x.maxVal >= Ic).FirstOrDefault());
                // No range contains Ic. The entry whose (maxVal + minVal) / 2 lies nearest to Ic
                // is taken instead, and the first one wins ties.
                if (res == -1)
                {
                    double delta = 9.999999999999e12;
                    ApproxyVariogramType vt = null;
                    foreach (var vv in ModelSettings.VariogramList)
                    {
                        if (Math.Abs((vv.maxVal + vv.minVal) / 2.0 - Ic) < delta)
                        {
                            delta = Math.Abs((vv.maxVal + vv.minVal) / 2.0 - Ic);
                            vt = vv;
                        }
                    }
                    res = ModelSettings.VariogramList.IndexOf(vt);
                }
            }

            return res;
        }

        /// <summary>
        /// Holds one entry per group, indexed by the values GetPntIdx returns.
        /// </summary>
        List<KrigingSettings> Settings = new List<KrigingSettings>();
        List<ApproxyVariogramType> Variograms;
        bool Multivariogram;
        dorvatra.models.GeoModelSettings ModelSettings = null;

        /// <summary>
        /// Builds the groups from the entries. With an empty entry list nothing is set up and
        /// Settings stays empty.
        /// </summary>
        public Kriging(List<ApproxyEntry> pdataEntries, ApproxyVariogramType pvt, int pgroupNum, dorvatra.models.GeoModelSettings pSettings)
        {
            groupNum = pgroupNum;
            // Captured before groupNum is replaced below. A requested count of 0 without multiple
            // variograms selects the overlapping, per-location grouping further down.
            bool usegr = groupNum == 0 && (pSettings == null || !pSettings.MultipleVariograms);
            ModelSettings = pSettings;

            if (pdataEntries.Count > 0)
            {
                minZ = pdataEntries.Min(x => x.z);
                maxZ = pdataEntries.Max(x => x.z);
                double minspacing = 9.99999999999e11;
                if (minZ == maxZ)
                {
                    // Equal z values would make the range zero and divide by zero in GetPntIdx, so
                    // the range is widened by 1e-5 on each side.
                    minZ -= (0.00001);
                    maxZ += 0.00001;
                    minspacing = 0.00002;
                }

                if (ModelSettings == null || !ModelSettings.MultipleVariograms)
                {
                    if (groupNum == 0)
                    {
                        // Gaps up to 1e-5 count as equal z. minspacing becomes the smallest larger
                        // gap between consecutive sorted z values, and groupNum is the range
                        // divided by it, rounded up. For example, z values 0, 0.5 and 2 give gaps
                        // 0.5 and 1.5, minspacing 0.5 and 4 groups.
                        double gap = 0.00001;
                        double prevl = 0;
                        bool first = true;
                        foreach (ApproxyEntry entry in pdataEntries.OrderBy(xx => xx.z))
                        {
                            if (!first)
                            {
                                double curgap = Math.Abs(prevl - entry.z);
                                if (curgap > gap && curgap < minspacing)
                                    minspacing = curgap;
                            }
                            else
                                first = false;
                            prevl = entry.z;
                        }
                        groupNum = Convert.ToInt32(Math.Ceiling((maxZ - minZ) / minspacing));
                    }
                    else
                    {
                        // A fixed group count splits the range evenly, and minspacing becomes the
                        // band height.
                        minspacing = (maxZ - minZ) / (float)(groupNum);
                    }
                }
                else
                    groupNum = ModelSettings.VariogramList.Count;

                KrigingSettings s;
                for (int i = 0; i < groupNum; i++)
                {
                    s = new KrigingSettings();

                    if (ModelSettings == null || !ModelSettings.MultipleVariograms)
                    {
                        s.inpvt = pvt;
                        // Each group's minZ is the lower edge of its band, which the overlapping
                        // grouping below relies on.
                        double curZ = minZ + i * minspacing;
                        s.minZ = curZ;
                    }
                    else
                        s.inpvt = ModelSettings.VariogramList[i];

                    Settings.Add(s);
                }
                if (!usegr)
                {
                    // Each entry goes to exactly one group. Sorting by z, x and then y fixes the
                    // row order of each group's matrix.
                    foreach (ApproxyEntry entr in pdataEntries.OrderBy(xx => xx.z).ThenBy(xx => xx.x).ThenBy(xx => xx.y))
                    {
                        Point3D currentPoint = new Point3D(entr.x, entr.y, entr.z);
                        int idx = GetPntIdx(currentPoint, true);

                        Settings[idx].usedPoints.Add(currentPoint);
                        Settings[idx].usedEntries.Add(entr);
                    }
                }
                else
                {
                    foreach (KrigingSettings s2 in Settings)
                    {
                        // In the overlapping grouping, every group takes all entries at or above
                        // its minZ and keeps only the first, lowest-z entry at each (x, y)
                        // position. So group 0 sees every location once, and higher groups see
                        // fewer.
                        foreach (ApproxyEntry entr in pdataEntries.Where(xx => xx.z >= s2.minZ).OrderBy(xx => xx.z).ThenBy(xx => xx.x).ThenBy(xx => xx.y))
                        {
                            Point p2 = new Point(entr.x, entr.y);
                            if (s2.usedPoints2D.IndexOf(p2) < 0)
                            {
                                s2.usedPoints2D.Add(p2);
                                Point3D currentPoint = new Point3D(entr.x, entr.y, entr.z);
                                s2.usedPoints.Add(currentPoint);
                                s2.usedEntries.Add(entr);
                            }
                        }
                    }
                }
                foreach (KrigingSettings s2 in Settings)
                {
                    // A matrixSize of 0 marks an empty group, which Init skips and GetPntIdx steps
                    // past.
                    s2.matrixSize = s2.usedPoints.Count();
                }
            }
        }

        /// <summary>
        /// For each non-empty group with n points, builds the (n + 1) by (n + 1) ordinary kriging
        /// matrix. It holds variogram values between points with 0 on the diagonal, a last column
        /// of ones, and a last row of ones ending in 0. For n = 2 the rows are [0, g, 1], [g, 0, 1]
        /// and [1, 1, 0], where g is the variogram value at the distance between the two points.
        /// </summary>
        public void Init(bool forGraph = false)
        {
            foreach (KrigingSettings m in Settings)
            {
                if (m.matrixSize > 0)
                {
                    m.lC = new List<double[]>();
                    m.lDistances = new List<double[][]>();

                    for (int i = 0; i < m.matrixSize; i++)
                    {
                        double[] C = new double[m.matrixSize + 1];
                        double[][] Distance = new double[m.matrixSize][];

                        for (int j = 0; j < m.matrixSize; j++)
                        {
                            if (i == j)
                            {
                                C[j] = 0.0;
                                Distance[j] = new double[2];
                                Distance[j][0] = 0.0; Distance[j][1] = 0.0;
                            }
                            else
                            {
                                // The distance h also goes into Distances and the running maxH.
                                // The squared difference of the two sample values is stored only
                                // when forGraph is set; otherwise it stays 0.
                                double h = GeoUtils.PointToPointDist(m.usedPoints[i], m.usedPoints[j]);

                                C[j] = m.inpvt.GetVal(h);

                                Distance[j] = new double[2];
                                Distance[j][0] = h;
                                if(forGraph)
                                    Distance[j][1] = Math.Pow(m.usedEntries[i].val-m.usedEntries[j].val,2.0);
                                if (h > m.maxH)
                                    m.maxH = h;
                            }
                        }
                        m.lDistances.Add(Distance);
                        C[m.matrixSize] = 1.0;
                        m.lC.Add(C);
                    }
                    double[] C2 = new double[m.matrixSize + 1];
                    for (int j = 0; j < m.matrixSize; j++)
                    {
                        C2[j] = 1.0;
                    }
                    C2[m.matrixSize] = 0.0;
                    m.lC.Add(C2);
                    // The inverse is kept so that each GetVal needs only a matrix-vector product.
                    // D is allocated once here and reused by every GetVal call on this group.
                    m.Cinv = MathMatrix.MatrixInverse(m.lC.ToArray());
                    m.Distances = m.lDistances.ToArray();
                    m.D = new double[m.matrixSize + 1];
                }
            }
        }


        /// <summary>
        /// Returns the kriging estimate at (x, y, z). The group's right-hand side D gets the
        /// variogram value from each sample to the point, plus a trailing 1. W = Cinv * D gives the
        /// weights, and the sample values are summed using the first n of them; the last weight
        /// belongs to the unbiasedness constraint and is not used.
        /// </summary>
        public double GetVal(double x, double y, double z)
        {
            int n = GetPntIdx(new Point3D(x, y, z), false);
            double temp = 0.0;

            // A group without D was skipped by Init because it had no points, so the first group
            // that has one is used instead.
            if (Settings[n].D == null)
                for (int i = 0; i < Settings.Count; i++)
                    if (Settings[i].D != null)
                    {
                        n = i;
                        break;
                    }

            for (int i = 0; i < Settings[n].matrixSize; i++)
            {
                Settings[n].D[i] = Settings[n].inpvt.GetVal(GeoUtils.PointToPointDist(Settings[n].usedPoints[i], new Point3D(x, y, z)));
            }

            if (Settings[n].D != null)
            {
                Settings[n].D[Settings[n].matrixSize] = 1.0;
                Settings[n].W = MathMatrix.MatrixVectorProduct(Settings[n].Cinv, Settings[n].D);
                for (int i = 0; i < Settings[n].matrixSize; i++)
                {
                    temp += Settings[n].usedEntries[i].val * Settings[n].W[i];
                }
            }

            return temp;
        }

        /// <summary>
        /// Builds the experimental semivariogram for the groups whose variogram matches pcurrvst,
        /// or for all groups when it is null. Pair distances are binned by pStep, and each bin's
        /// value is the sum of squared value differences divided by twice its pair count. pmaxH is
        /// the largest pair distance over all groups, filtered or not.
        /// </summary>
        public void GetGraphData(double pStep,  out double[] pxrealCol, out double[] pyrealCol, out double pmaxH, dorvatra.forms.VarSoilType pcurrvst)
        {
            double maxH = 0;
            foreach (KrigingSettings m in Settings.Where(x => pcurrvst == null || x.inpvt == pcurrvst.variogramType))
            {
                if (m.maxH > maxH)
                    maxH = m.maxH;
            }

            double Step = pStep;
            // maxH 10 and pStep 3 give np 4. Bins i = 0..2 cover [i*3, (i+1)*3), and i = 3
            // takes distances in [9, 10].
            int np = Convert.ToInt32(Math.Ceiling(maxH / pStep));
            double maxR = maxH;
            double minR = 0;
            foreach (KrigingSettings s in Settings.Where(x => pcurrvst == null || x.inpvt == pcurrvst.variogramType))
            {
                s.xrealCol.Clear();
                s.yrealCol.Clear();
                s.Ncol.Clear();
                // cur advances only when a bin received a pair, so each group's lists hold only
                // non-empty bins, labelled by their lower edge rounded to 3 decimals.
                int cur = 0;
                for (int i = 0; i < np + 1; i++)
                {
                    bool cont = false;
                    // All ordered pairs are visited, so each unordered pair enters twice, and the
                    // k = l pairs, with distance 0, fall into the first bin.
                    for (int k = 0; k < s.matrixSize; k++)
                        for (int l = 0; l < s.matrixSize; l++)
                        {
                            if (i < np - 1)
                            {
                                if (s.Distances[k][l][0] >= minR + i * Step && s.Distances[k][l][0] < minR + (i + 1) * Step)
                                {
                                    if (s.xrealCol.Count < cur + 1)
                                    {
                                        s.xrealCol.Add(Math.Round(minR + i * Step, 3));
                                        s.yrealCol.Add(s.Distances[k][l][1]);
                                        s.Ncol.Add(1);
                                    }
                                    else
                                    {
                                        s.yrealCol[cur] += s.Distances[k][l][1];
                                        s.Ncol[cur]++;
                                    }
                                    cont = true;
                                }
                            }
                            else if (i == np - 1)
                            {
                                // The last bin is closed on the right, so a distance equal to maxH
                                // is still counted.
                                if (s.Distances[k][l][0] >= minR + i * Step && s.Distances[k][l][0] <= maxR)
                                {
                                    if (s.xrealCol.Count < cur + 1)
                                    {
                                        s.xrealCol.Add(Math.Round(minR + i * Step, 3));
                                        s.yrealCol.Add(s.Distances[k][l][1]);
                                        s.Ncol.Add(1);
                                    }
                                    else
                                    {
                                        s.yrealCol[cur] += s.Distances[k][l][1];
                                        s.Ncol[cur]++;
                                    }
                                    cont = true;
                                }
                            }
                        }

                    if (cont)
                        cur++;
                }
            }
            List<double> yrealCol2 = new List<double>();
            List<double> xrealCol2 = new List<double>();
            List<double> ncol2 = new List<double>();
                    
            int curr = 0;
            for (int i = 0; i < np + 1; i++)
            {
                double currX = Math.Round(minR + i * Step, 3);
                bool cont = false;
                foreach (KrigingSettings s in Settings.Where(x => pcurrvst == null || x.inpvt == pcurrvst.variogramType))
                {
                    // Group lists are merged by matching bin labels within 1e-4, which absorbs the
                    // rounding of the labels.
                    int ord = s.xrealCol.FindIndex(x => Math.Abs(currX - x) < 0.0001);
                    if (ord >= 0)
                    {
                        if (yrealCol2.Count < (curr + 1))
                        {
                            xrealCol2.Add(currX);
                            yrealCol2.Add(s.yrealCol[ord]);
                            ncol2.Add(s.Ncol[ord]);
                        }
                        else
                        {
                            yrealCol2[curr] += s.yrealCol[ord];
                            ncol2[curr] += s.Ncol[ord];
                        }
                        cont = true;
                    }
                }
                if (cont)
                {
                    // This gives the semivariance per bin. For example, squared differences 4 and
                    // 6 over 2 pairs give (4 + 6) / (2 * 2) = 2.5.
                    if (ncol2[curr] != 0)
                        yrealCol2[curr] = yrealCol2[curr] / (2 * ncol2[curr]);
                    curr++;

                }
            }
            pxrealCol = xrealCol2.ToArray();
            pyrealCol = yrealCol2.ToArray();
            pmaxH = Settings.Max(x => x.maxH);
        }

    }
}
namespace dorvatra.common
{
    /// <summary>
    /// Holds one group's points, its kriging system and its semivariogram bins. Kriging's
    /// constructor fills the point lists, Init fills the matrices and GetGraphData fills the bins.
    /// </summary>
    public class KrigingSettings
    {
        /// <summary>
        /// Holds the rows of the kriging matrix while Init builds it; the last row is the row of
        /// ones.
        /// </summary>
        public List<double[]> lC;
        public List<double[][]> lDistances;
        /// <summary>
        /// Holds the inverse of that matrix, used by every GetVal on this group.
        /// </summary>
        public double[][] Cinv;
        /// <summary>
        /// Distances[i][j] holds the distance between points i and j and, after Init(true), the
        /// squared difference of their values.
        /// </summary>
        public double[][][] Distances;
        /// <summary>
        /// Holds the right-hand side of length matrixSize + 1, overwritten on each GetVal. It stays
        /// null for groups that Init skipped.
        /// </summary>
        public double[] D;
        /// <summary>
        /// Holds the weights from the last GetVal; the final entry is the constraint multiplier.
        /// </summary>
        public double[] W;
        public List<System.Windows.Media.Media3D.Point3D> usedPoints = new List<System.Windows.Media.Media3D.Point3D>();
        /// <summary>
        /// Used only by the overlapping grouping, to keep one entry per (x, y).
        /// </summary>
        public List<System.Windows.Point> usedPoints2D = new List<System.Windows.Point>();
        public List<ApproxyEntry> usedEntries = new List<ApproxyEntry>();
        public List<double> xrealCol = new List<double>();
        public List<double> yrealCol = new List<double>();
        /// <summary>
        /// Holds the pair counts for the bins in xrealCol and yrealCol, matched index by index.
        /// </summary>
        public List<double> Ncol = new List<double>();
        /// <summary>
        /// Holds the number of points in the group; the system matrix is one larger in each
        /// direction.
        /// </summary>
        public int matrixSize;
        public dorvatra.common.ApproxyVariogramType inpvt;
        /// <summary>
        /// Holds the largest distance between two points of the group, as set by Init.
        /// </summary>
        public double maxH;
        /// <summary>
        /// Holds the lower z edge of the group's band; it is left at 0 when multiple variograms are
        /// used.
        /// </summary>
        public double minZ;
    }
}
