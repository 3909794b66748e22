using dorvatra.models;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace dorvatra.common
{
    public class Approxy
    {
        GeoModelSettings modelSettings;
        public GeomApproxyType approxyType { get; private set; }

        Kriging kriging;
        Shepard shepard;
        bool ApproxyInit;

        public List<ApproxyEntry> dataEntries { get; set; }
        public List<ApproxyEntry> dataEntriesFiltered { get; set; }
        /// <summary>
        /// Number of z layers for codes 1 and 5 is ceil(z range / DataStepZ). For example, z from
        /// 10 to 32 with step 5 gives ceil(4.4) = 5. A zero step or a zero range gives 0, and every
        /// other code uses one group.
        /// </summary>
        public int GetGroupNum()
        {
            int cnt = 1;
            if (approxyType.code == 5 || approxyType.code == 1)
            {
                if (dataEntries.Count > 0)
                {
                    double range = dataEntries.Max(x => x.z) - dataEntries.Min(x => x.z);
                    if (approxyType.DataStepZ == 0.0)
                        cnt = 0;
                    else
                        cnt = Convert.ToInt32(Math.Ceiling(range / approxyType.DataStepZ));
                }
            }
            return cnt;
        }
        /// <summary>
        /// Kriging is built for codes 3 and 5, Shepard for codes 0 and 1. With no entries it
        /// returns before setting ApproxyInit, so the GetVal* methods call Init again on each
        /// query. Codes 2 and 4 need no setup and are marked ready at once.
        /// </summary>
        public void Init()
        {
            if (approxyType.code == 3 || approxyType.code == 5)
            {
                if (dataEntries.Count > 0)
                {
                    kriging = new Kriging(dataEntries, approxyType.variogramType, GetGroupNum(), this.modelSettings);
                    kriging.Init(false);
                }
                else
                    return;
            }
            if (approxyType.code == 0 || approxyType.code == 1)
            {
                if (dataEntries.Count > 0)
                    shepard = new Shepard(dataEntries, GetGroupNum());
                else
                    return;
            }
            ApproxyInit = true;
        }
        public Approxy(List<ApproxyEntry> pdataEntries, GeomApproxyType papproxyType, GeoModelSettings pSettings)
        {
            dataEntries = pdataEntries;
            approxyType = papproxyType;
            modelSettings = pSettings;
            dataEntriesFiltered = new List<ApproxyEntry>();
            // Code -1 is tested first, so the null list that Approxy_RandomField passes is never
            // dereferenced. No kriging or Shepard object is built for it.
            if (this.approxyType.code != -1 && dataEntries.Count > 0)
                Init();
        }
        /// <summary>
        /// Returns the value of the nearest entry inside a 5-unit cube centred on the query (±2.5
        /// on each axis), or 0 when the cube is empty. l starts at 1e18 so the first entry found
        /// always wins.
        /// </summary>
        public double GetValNone(double x, double y, double z)
        {
            double val = 0;
            double range = 5.0;
            IEnumerable<ApproxyEntry> finterEntries =
            from xx in dataEntries
            where ((xx.z >= z - range / 2) && (xx.z <= z + range / 2) &&
            (xx.x >= x - range / 2) && (xx.x <= x + range / 2) &&
            (xx.y >= y - range / 2) && (xx.y <= y + range / 2))
            select xx;
            double l = 1e18;
            foreach (ApproxyEntry const_z in finterEntries)
            {
                double curl = GeoUtils.PointToPointDist(x, y, z, const_z.x, const_z.y, const_z.z);
                if (curl < l)
                {
                    val = const_z.val;
                    l = curl;
                }
            }
            return val;
        }
        public double GetValTriangle(double x, double y, double z)
        {
            double val = 0;
            List<System.Windows.Point> points = new List<System.Windows.Point>();
            List<ApproxyEntry> dataPoints = new List<ApproxyEntry>();
            // Only entries at or above the query depth are used. They are sorted by z first, so
            // the dedupe below keeps, for each (x, y), the entry with the smallest z that is not
            // below the query.
            IEnumerable<ApproxyEntry> finterEntries =
                from xx in dataEntries
                where (xx.z >= z)
                orderby (xx.z), (xx.x), (xx.y)
                select xx;
            foreach (ApproxyEntry v in finterEntries)
            {
                System.Windows.Point p = new System.Windows.Point(v.x, v.y);
                if (points.IndexOf(p) < 0)
                {
                    points.Add(p);
                    dataPoints.Add(v);
                }
            }
            int ptsCnt = dataPoints.Count;
            if (ptsCnt > 2)
            {
                List<TriangleWithVal> tlist = new List<TriangleWithVal>();
                for (int i = 0; i < ptsCnt; i++)
                {
                    for (int j = i + 1; j < ptsCnt; j++)
                    {
                        for (int k = j + 1; k < ptsCnt; k++)
                        {
                            TriangleWithVal tr = new TriangleWithVal(dataPoints[i], dataPoints[j], dataPoints[k]);
                            bool trOk = true;
                            // A triangle is kept only if it has non-zero area, covers (x, y), and
                            // has no other data point inside it or on its edges.
                            if (tr.S > 0)
                            {
                                if (tr.isPointInside(new System.Windows.Point(x, y)))
                                {
                                    foreach (ApproxyEntry pt in dataPoints)
                                    {
                                        if (!(pt.x == dataPoints[i].x && pt.y == dataPoints[i].y) &&
                                            !(pt.x == dataPoints[j].x && pt.y == dataPoints[j].y) &&
                                            !(pt.x == dataPoints[k].x && pt.y == dataPoints[k].y))
                                            if (tr.isPointInside(new System.Windows.Point(pt.x, pt.y)))
                                            {
                                                trOk = false;
                                                break;
                                            }
                                    }

                                }
                                else
                                    trOk = false;
                            }
                            else
                                trOk = false;

                            if (trOk)
                            {
                                tr.CalcVal(x, y);
                                tlist.Add(tr);
                            }
                        }
                    }
                }
                // The result is the mean of the plane values of all kept triangles. It stays 0
                // with fewer than three distinct (x, y) points or with no covering triangle. Every
                // triple is tried, so the cost grows with the cube of the point count.
                double vsum = 0;
                foreach (TriangleWithVal v in tlist)
                    vsum += v.Val;
                if (tlist.Count > 0)
                    val = vsum / tlist.Count;
            }
            return val;
        }

        public double GetValShepard2D(double x, double y, double z, double n, double epsilon)
        {
            if (!ApproxyInit)
                Init();

            double val = 0;
            if (shepard != null && dataEntries.Count > 0)
                val = shepard.GetVal(x, y, z, epsilon, n);
            return val;
        }
        /// <summary>
        /// Same body as GetValShepard2D. The two differ only in the group count Shepard receives in
        /// Init: z layers for code 1, one group for code 0. epsilon is passed before n.
        /// </summary>
        public double GetValShepard3D(double x, double y, double z, double n, double epsilon)
        {
            if (!ApproxyInit)
                Init();

            double val = 0;
            if (shepard != null && dataEntries.Count > 0)
                val = shepard.GetVal(x, y, z, epsilon, n);
            return val;
        }
        /// <summary>
        /// Compares only x and y, in order, so a differing z or val does not count as new. On any
        /// change it replaces dataEntriesFiltered with copies and returns true, so a call has a
        /// side effect.
        /// </summary>
        public bool isNewEntries(List<ApproxyEntry> pEntries)
        {
            bool eqflag = true;
            if (pEntries.Count == dataEntriesFiltered.Count)
            {
                for (int i = 0; i < pEntries.Count; i++)
                {
                    if (pEntries[i].x != dataEntriesFiltered[i].x || pEntries[i].y != dataEntriesFiltered[i].y)
                    {
                        eqflag = false;
                        break;
                    }
                }
            }
            else
                eqflag = false;
            if (eqflag)
                return false;
            else
            {
                dataEntriesFiltered.Clear();
                foreach (ApproxyEntry v in pEntries)
                    dataEntriesFiltered.Add(new ApproxyEntry(v.x, v.y, v.z, v.val));
                return true;
            }
        }
        public double GetValKriging(double x, double y, double z)
        {
            if (!ApproxyInit)
                Init();
            if (kriging != null && dataEntries.Count > 0)
                return kriging.GetVal(x, y, z);
            else
                return 0;
        }

        /// <summary>
        /// Dispatch by code: 0 and 1 Shepard, 2 triangles, 3 and 5 kriging, 4 nearest in box, -1
        /// random field. Any other code returns 0. n and epsilon reach only the Shepard paths.
        /// </summary>
        public double GetVal(double x, double y, double z, double n = 2.0, double epsilon = 0.001)
        {
            if (approxyType.code == 0)
                return GetValShepard3D(x, y, z, n, epsilon);
            if (approxyType.code == 1)
                return GetValShepard2D(x, y, z, n, epsilon);
            if (approxyType.code == 2)
                return GetValTriangle(x, y, z);
            if (approxyType.code == 3 || approxyType.code == 5)
                return GetValKriging(x, y, z);
            if (approxyType.code == 4)
                return GetValNone(x, y, z);
            // Code -1 is the type Approxy_RandomField passes to the base constructor, so the cast
            // holds for instances built through it.
            if (approxyType.code == (-1))
            {
                Approxy_RandomField fld = ((Approxy_RandomField)this);
                List<double[,]> samples = fld.PrecomputedSamples;
                GeoVisData visData = fld.AssociatedGeoVisualizationData;
                return computing.GaussianField.InterpolateRandomFieldValue(x, y, z, samples, visData);
            }
            return 0;
        }
    }
    public class TriangleWithVal
    {
        System.Windows.Point A { get; set; }
        System.Windows.Point B { get; set; }
        System.Windows.Point C { get; set; }
        ApproxyEntry Adata { get; set; }
        ApproxyEntry Bdata { get; set; }
        ApproxyEntry Cdata { get; set; }
        public double Val { get; set; }
        public double S { get; set; }
        public TriangleWithVal(ApproxyEntry pAdata, ApproxyEntry pBdata, ApproxyEntry pCdata)
        {
            Adata = pAdata;
            Bdata = pBdata;
            Cdata = pCdata;
            A = new System.Windows.Point(Adata.x, Adata.y);
            B = new System.Windows.Point(Bdata.x, Bdata.y);
            C = new System.Windows.Point(Cdata.x, Cdata.y);
            S = GetSquare(A, B, C);
        }
        /// <summary>
        /// Unsigned area from the cross product of AB and AC; 0 for collinear points.
        /// </summary>
        public double GetSquare(System.Windows.Point pA, System.Windows.Point pB, System.Windows.Point pC)
        {
            return 0.5 * Math.Abs((pB.X - pA.X) * (pC.Y - pA.Y) - (pC.X - pA.X) * (pB.Y - pA.Y));
        }

        /// <summary>
        /// Area-sum test: the three sub-triangles add up to S for points inside or on an edge. The
        /// absolute 1e-7 tolerance does not scale with triangle size.
        /// </summary>
        public bool isPointInside(System.Windows.Point pX)
        {
            return (Math.Abs(S - GetSquare(A, B, pX) - GetSquare(A, C, pX) - GetSquare(B, C, pX)) < 0.0000001);
        }
        private double det3(double a1, double a2, double a3, double b1, double b2, double b3, double c1, double c2, double c3)
        {
            return a1 * b2 * c3 - a1 * b3 * c2 + b1 * a3 * c2 - b1 * a2 * c3 + c1 * a2 * b3 - c1 * a3 * b2;
        }
        /// <summary>
        /// Solves val = c1·x + c2·y + c3 through the three vertices by Cramer's rule; det is twice
        /// the signed area. Example: A(0,0) val 1, B(1,0) val 3, C(0,1) val 5 give c1 = 2, c2 = 4,
        /// c3 = 1, so (0.25, 0.25) yields 2.5.
        /// </summary>
        public void CalcVal(double x, double y)
        {
            double det = det3(A.X, A.Y, 1, B.X, B.Y, 1, C.X, C.Y, 1);
            double det1 = det3(Adata.val, A.Y, 1, Bdata.val, B.Y, 1, Cdata.val, C.Y, 1);
            double det2 = det3(A.X, Adata.val, 1, B.X, Bdata.val, 1, C.X, Cdata.val, 1);
            double det3Val = det3(A.X, A.Y, Adata.val, B.X, B.Y, Bdata.val, C.X, C.Y, Cdata.val);
            double c1 = det1 / det;
            double c2 = det2 / det;
            double c3 = det3Val / det;
            Val = c1 * x + c2 * y + c3;
        }
    }
    public class Approxy_RandomField : Approxy
    {
        public readonly List<double[,]> PrecomputedSamples;
        public readonly GeoVisData AssociatedGeoVisualizationData;
        /// <summary>
        /// Built with code -1 and null data and settings, so only the random-field branch of GetVal
        /// applies to it.
        /// </summary>
        public Approxy_RandomField(List<double[,]> samples, GeoVisData visData)
            : base(null, new GeomApproxyType(-1, "Случайное поле"), null)
        {
            this.PrecomputedSamples = samples;
            this.AssociatedGeoVisualizationData = visData;
        }
    }
}
