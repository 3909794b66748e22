using System;
using System.Collections.Generic;
using System.Linq;
using DBUtil;
using dorvatra.common;

namespace dorvatra.models
{
    /// <summary>
    /// Fills the test of a virtual test place with data interpolated, depth by depth, from the
    /// nearest real test places that have a test of the same type, then processes it like
    /// imported data.
    /// </summary>
    public class ImportVirtualData
    {
        private TestPlace tp;

        /// <summary>
        /// How many of the nearest real test places are used.
        /// </summary>
        public int NearestCount { get; set; }
        /// <summary>
        /// Depth step of the virtual data, m.
        /// </summary>
        public double DepthStep { get; set; }
        /// <summary>
        /// Interpolation method; null means inverse distance weighting.
        /// </summary>
        public GeomApproxyType ApprType { get; set; }
        /// <summary>
        /// The test places the data came from (after DoImport).
        /// </summary>
        public List<TestPlace> Sources { get; private set; }

        public string TestPlaceName
        {
            get { return tp != null ? tp.nm : ""; }
        }

        public ImportVirtualData(TestPlace ptp, int pnearestcount, double pdepthstep, GeomApproxyType papprtype)
        {
            tp = ptp;
            NearestCount = pnearestcount > 0 ? pnearestcount : 1;
            DepthStep = pdepthstep > 0 ? pdepthstep : 0.05;
            ApprType = papprtype;
            Sources = new List<TestPlace>();
        }

        /// <summary>
        /// Picks the nearest real test places with data (of the test type of the virtual test
        /// when it has one).
        /// </summary>
        private List<TestPlace> FindSources(Test vt)
        {
            List<TestPlace> res = new List<TestPlace>();
            IEnumerable<TestPlace> all = App.prj.Buildings.SelectMany(b => b.TestPlaces)
                .Where(x => !x.isVirtual && x.id != tp.id)
                .OrderBy(x => GeoUtils.PointToPointDist(tp.x, tp.y, x.x, x.y));
            foreach (TestPlace c in all)
            {
                Test st = c.GetTest();
                if (st.layers == null || st.layers.Count == 0)
                {
                    continue;
                }
                if (vt.link_testtypes != null && st.link_testtypes != vt.link_testtypes)
                {
                    continue;
                }
                res.Add(c);
                if (res.Count >= NearestCount)
                {
                    break;
                }
            }
            return res;
        }

        /// <summary>
        /// Value of a parameter at a depth in a test, linear between the layers around it; null
        /// when the test has no value of it there.
        /// </summary>
        private static double? ValueAt(Test t, int paramtype, double depth)
        {
            Layer above = null;
            Layer below = null;
            foreach (Layer l in t.layers)
            {
                if (!l.TestParams.Any(p => p.paramtype == paramtype))
                {
                    continue;
                }
                if (l.depth <= depth && (above == null || l.depth > above.depth))
                {
                    above = l;
                }
                if (l.depth >= depth && (below == null || l.depth < below.depth))
                {
                    below = l;
                }
            }
            if (above == null && below == null)
            {
                return null;
            }
            if (above == null)
            {
                return below.TestParams.First(p => p.paramtype == paramtype).val;
            }
            double va = above.TestParams.First(p => p.paramtype == paramtype).val;
            if (below == null || below.depth == above.depth)
            {
                return va;
            }
            double vb = below.TestParams.First(p => p.paramtype == paramtype).val;
            return va + (vb - va) * (depth - above.depth) / (below.depth - above.depth);
        }

        /// <summary>
        /// Inverse distance weighting (power 2) of the values at the sources.
        /// </summary>
        private double Idw(List<KeyValuePair<TestPlace, double>> vals)
        {
            double sumw = 0;
            double sumv = 0;
            foreach (KeyValuePair<TestPlace, double> v in vals)
            {
                double d = GeoUtils.PointToPointDist(tp.x, tp.y, v.Key.x, v.Key.y);
                // A source at the place itself gives its own value.
                if (d < 0.001)
                {
                    return v.Value;
                }
                double w = 1 / (d * d);
                sumw += w;
                sumv += w * v.Value;
            }
            return sumw > 0 ? sumv / sumw : 0;
        }

        private double Interpolate(List<KeyValuePair<TestPlace, double>> vals, double depth)
        {
            if (vals.Count == 1 || ApprType == null)
            {
                return Idw(vals);
            }
            switch (ApprType.code)
            {
                case 4:
                    // Nearest point: the value of the closest source.
                    return vals.OrderBy(v => GeoUtils.PointToPointDist(tp.x, tp.y, v.Key.x, v.Key.y)).First().Value;
                case 2:
                case 3:
                case 5:
                    try
                    {
                        // The sources are taken at this depth only, so a 2D method by depth
                        // bands works as its 3D one.
                        GeomApproxyType at = new GeomApproxyType(ApprType.code == 5 ? 3 : ApprType.code, ApprType.nm);
                        at.variogramType = ApprType.variogramType;
                        at.ShepardNum = ApprType.ShepardNum;
                        at.DataStepZ = ApprType.DataStepZ;
                        List<ApproxyEntry> entries = vals.Select(v => new ApproxyEntry(v.Key.x, v.Key.y, depth, v.Value)).ToList();
                        Approxy appr = new Approxy(entries, at, null);
                        double res = appr.GetVal(tp.x, tp.y, depth);
                        if (!double.IsNaN(res) && !double.IsInfinity(res))
                        {
                            return res;
                        }
                    }
                    catch (Exception ex)
                    {
                        SYSTEM_Logging.ErrorLog("ImportVirtualData: " + ex.Message);
                    }
                    return Idw(vals);
                default:
                    return Idw(vals);
            }
        }

        /// <summary>
        /// Builds the virtual test, processes and saves it. Shows a message when no real test
        /// place with data is found.
        /// </summary>
        public void DoImport()
        {
            Test vt = tp.GetTest();
            Sources = FindSources(vt);
            if (Sources.Count == 0)
            {
                System.Windows.MessageBox.Show(App.Dict.GetValue("MSG_NO_TESTPLACES", "Нет данных для виртуальной выработки"));
                return;
            }
            if (ApprType != null && (ApprType.code == 0 || ApprType.code == 1) && ApprType.ShepardNum > 0 && ApprType.ShepardNum < Sources.Count)
            {
                Sources = Sources.Take(ApprType.ShepardNum).ToList();
            }
            List<Test> tests = Sources.Select(s => s.GetTest()).ToList();

            // Equipment, test type and the test coefficients come from the nearest source.
            Test nearest = tests[0];
            if (vt.link_equipment == null)
            {
                vt.link_equipment = nearest.link_equipment;
            }
            if (vt.link_testtypes == null)
            {
                vt.link_testtypes = nearest.link_testtypes;
            }
            vt.gamma = nearest.gamma;
            vt.c1 = nearest.c1;
            vt.c2 = nearest.c2;
            vt.c3 = nearest.c3;
            vt.c4 = nearest.c4;
            vt.c5 = nearest.c5;
            vt.c6 = nearest.c6;
            vt.k2st = nearest.k2st;
            vt.dt = DateTime.Now;
            vt.link_testplaces = tp.id;

            // Only the depths every source reaches are filled.
            double maxdepth = tests.Min(t => t.GetTestDepth());
            List<int> paramtypes = tests.SelectMany(t => t.layers).SelectMany(l => l.TestParams).Select(p => p.paramtype).Distinct().ToList();

            vt.ClearData();
            int n = (int)Math.Floor(maxdepth / DepthStep + 1e-9);
            for (int i = 1; i <= n; i++)
            {
                double depth = Math.Round(i * DepthStep, 4);
                Layer layer = vt.AddLayer(0, depth);
                Layer src = nearest.GetLayerByDepth(depth);
                if (src != null)
                {
                    layer.soiltype = src.soiltype;
                    layer.gensoiltype = src.gensoiltype;
                    layer.soiltype_s = src.soiltype_s;
                }
                foreach (int pt in paramtypes)
                {
                    List<KeyValuePair<TestPlace, double>> vals = new List<KeyValuePair<TestPlace, double>>();
                    for (int k = 0; k < tests.Count; k++)
                    {
                        double? v = ValueAt(tests[k], pt, depth);
                        if (v.HasValue)
                        {
                            vals.Add(new KeyValuePair<TestPlace, double>(Sources[k], v.Value));
                        }
                    }
                    if (vals.Count > 0)
                    {
                        layer.AddParam(0, pt, Math.Round(Interpolate(vals, depth), 4));
                    }
                }
            }

            // The derived parameters and soil types are computed again, as after an import.
            if ((vt.link_testtypes == 1 || vt.link_testtypes == 6) && vt.link_equipment != null)
            {
                vt.CalcIcs();
            }
            if (vt.link_testtypes == 2 && vt.link_equipment != null)
            {
                vt.CalcPds();
            }
            if (vt.link_testtypes == 3 && vt.layers.Count > 0)
            {
                vt.CalcDrs();
            }
            vt.GetAllIds(false);
            vt.SaveParams();

            tp.isVirtual = true;
            tp.Save();
            tp.AddTPCalcMethods();
            tp.PrepareTP();
        }
    }
}
