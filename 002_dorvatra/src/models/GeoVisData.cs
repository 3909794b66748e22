using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
using dorvatra.common;

namespace dorvatra.models
{
    /// <summary>
    /// Data behind a visualization of a geo model: the model box, the conversion between plan
    /// coordinates and model coordinates, the measured values of the test places and the
    /// approximations built on them.
    /// </summary>
    /// <remarks>
    /// Model coordinates: x and y are measured from the model corner (GeoModel.XShift/YShift) along
    /// the model axes, z is the elevation minus NullPointZ, so the model spans 0..Width,
    /// 0..Length and 0..Depth. Plan coordinates are the site coordinates with absolute elevations.
    /// </remarks>
    public class GeoVisData
    {
        private bool _BoundsReady;
        private double _Width;
        private double _Length;
        private double _Depth;
        private double _NullPointZ;

        /// <summary>
        /// Tops of the test places in model coordinates (x, y, z); the fallback ground surface when
        /// the project has no relief.
        /// </summary>
        private List<double[]> _TPTops = new List<double[]>();

        public GeoVisData(GeoVisualization pVisualization)
        {
            Visualization = pVisualization;
            ApproxyList = new List<ApproxyInfo>();
            DataEntries = new List<ApproxyEntry>();
            IcDataEntries = new List<ApproxyEntry>();
            ObjectList = new List<Building>();
            TestPlaces = new List<TestPlace>();
            ModelSection = new ModelSection(this);
        }

        #region Properties

        /// <summary> Visualization the data belongs to </summary>
        public GeoVisualization Visualization { get; private set; }

        private GeoModelSettings Settings
        {
            get { return Visualization.Settings; }
        }

        /// <summary> Approximations of the values; the first one is the source value of the model </summary>
        public List<ApproxyInfo> ApproxyList { get; private set; }

        /// <summary>
        /// Approximation method of the model settings for the additional approximations (the FEA
        /// soil properties); a random field (code -1) stands only for the model's source value, so
        /// then, as without a method, the properties are approximated by Shepard's method.
        /// </summary>
        public GeomApproxyType ApprType
        {
            get { return Settings.ApproxyType != null && Settings.ApproxyType.code != -1 ? Settings.ApproxyType : new GeomApproxyType(0, "Shepard") { ShepardNum = 4 }; }
        }

        /// <summary> Colour bands of the model settings </summary>
        public List<GeometrizationColor> ColorsList
        {
            get { return Settings.Colors; }
        }

        /// <summary> Source value type of the model </summary>
        public IGeoModelSrcData SrcDataType
        {
            get { return Settings.SrcValType; }
        }

        /// <summary> Measured values of the source value type, model coordinates </summary>
        public List<ApproxyEntry> DataEntries { get; private set; }

        /// <summary> Measured Ic values, model coordinates </summary>
        public List<ApproxyEntry> IcDataEntries { get; private set; }

        /// <summary>
        /// Surfaces bounding the measured data, plan coordinates with absolute heights: [0] the
        /// tops of the test places, [1] their bottoms.
        /// </summary>
        public List<Surface> DataSurfaces
        {
            get
            {
                if (_DataSurfaces == null)
                    _DataSurfaces = new List<Surface>();
                return (List<Surface>)_DataSurfaces;
            }
        }

        /// <summary>
        /// Ground water surfaces in pairs, plan coordinates with absolute heights: the even index
        /// is the water level, the odd index the bottom of the water-bearing zone.
        /// </summary>
        public List<Surface> GWSurfaces
        {
            get
            {
                if (_GWSurfaces == null)
                    _GWSurfaces = new List<Surface>();
                return (List<Surface>)_GWSurfaces;
            }
        }

        // The surfaces (WPF-based vertices) are kept as object, so that the class also loads
        // where WPF does not run (the FEA is tested under Mono).
        private object _DataSurfaces;
        private object _GWSurfaces;

        /// <summary> Objects (buildings) of the model </summary>
        public List<Building> ObjectList { get; private set; }

        /// <summary> Test places of the model </summary>
        public List<TestPlace> TestPlaces { get; private set; }

        /// <summary> Current section of the model </summary>
        public ModelSection ModelSection { get; set; }

        /// <summary> True after FillData until ResetData </summary>
        public bool IsFilled { get; private set; }

        /// <summary> Model size along x </summary>
        public double Width
        {
            get { EnsureBounds(); return _Width; }
        }

        /// <summary> Model size along y </summary>
        public double Length
        {
            get { EnsureBounds(); return _Length; }
        }

        /// <summary> Model height </summary>
        public double Depth
        {
            get { EnsureBounds(); return _Depth; }
        }

        /// <summary> Absolute elevation of the model bottom (model z = 0) </summary>
        public double NullPointZ
        {
            get { EnsureBounds(); return _NullPointZ; }
        }

        /// <summary> Element size along x </summary>
        public double StepX
        {
            get { return Settings.ElementSizeX > 0 ? Settings.ElementSizeX : 1; }
        }

        /// <summary> Element size along y </summary>
        public double StepY
        {
            get { return Settings.ElementSizeY > 0 ? Settings.ElementSizeY : 1; }
        }

        /// <summary> Element size along z </summary>
        public double StepZ
        {
            get { return Settings.ElementSizeZ > 0 ? Settings.ElementSizeZ : 1; }
        }

        /// <summary> Number of grid nodes of a 2D section </summary>
        public int Resolution
        {
            get { return Settings.Resolution > 0 ? Settings.Resolution : 10000; }
        }

        /// <summary> Model z of the foundation base (FEA) </summary>
        public double Embedment { get; set; }

        /// <summary> Distance along the section where the FEA mesh starts </summary>
        public double LeftBound { get; set; }

        #endregion

        #region Coordinates

        /// <summary>
        /// Plan point to model point.
        /// </summary>
        public Point ConvertCoordinates2D(Point p)
        {
            if (Settings.Model == null)
                return p;
            return Settings.Model.ConvXY2Plan(p);
        }

        public void ConvertCoordinates2D(double px, double py, out double x, out double y)
        {
            Point p = ConvertCoordinates2D(new Point(px, py));
            x = p.X;
            y = p.Y;
        }

        /// <summary>
        /// Model point to plan point.
        /// </summary>
        public Point DecodeCoordinates2D(Point p)
        {
            if (Settings.Model == null)
                return p;
            return Settings.Model.ConvXYFromPlan(p);
        }

        /// <summary>
        /// Plan point with absolute elevation to model point.
        /// </summary>
        public Point3D ConvertCoordinates(Point3D p)
        {
            Point p2 = ConvertCoordinates2D(new Point(p.X, p.Y));
            return new Point3D(p2.X, p2.Y, p.Z - NullPointZ);
        }

        public void ConvertCoordinates(double px, double py, double pz, out double x, out double y, out double z)
        {
            Point p = ConvertCoordinates2D(new Point(px, py));
            x = p.X;
            y = p.Y;
            z = pz - NullPointZ;
        }

        /// <summary>
        /// Model point to plan point with absolute elevation.
        /// </summary>
        public void DecodeCoordinates(double px, double py, double pz, out double x, out double y, out double z)
        {
            Point p = DecodeCoordinates2D(new Point(px, py));
            x = p.X;
            y = p.Y;
            z = pz + NullPointZ;
        }

        /// <summary>
        /// Model z of the ground surface at a model point: the project relief when there is one,
        /// otherwise the tops of the test places weighted by inverse squared distance.
        /// </summary>
        public double GetHeight(double x, double y)
        {
            EnsureBounds();
            Point plan = DecodeCoordinates2D(new Point(x, y));
            if (App.prj != null && App.prj.PrjSurface != null && App.prj.PrjSurface.TINFaceList.Count > 0)
                return App.prj.PrjSurface.GetHeight(plan.X, plan.Y) - _NullPointZ;
            if (_TPTops.Count == 0)
                return _Depth;
            double sw = 0, sv = 0;
            foreach (double[] t in _TPTops)
            {
                double d2 = (t[0] - x) * (t[0] - x) + (t[1] - y) * (t[1] - y);
                if (d2 < 1e-12)
                    return t[2];
                sw += 1 / d2;
                sv += t[2] / d2;
            }
            return sv / sw;
        }

        #endregion

        #region Sections

        /// <summary>
        /// Points of a section in model coordinates; with pClip the polyline is cut to the model
        /// rectangle (the pieces inside are joined in order).
        /// </summary>
        public List<Point> GetSectionModelPoints(ModelSection pSection, bool pClip = false)
        {
            List<Point> pts = new List<Point>();
            if (pSection == null)
                return pts;
            foreach (Point p in pSection.SectionPoints)
                pts.Add(ConvertCoordinates2D(p));
            if (!pClip || pts.Count < 2)
                return pts;

            List<Point> res = new List<Point>();
            for (int i = 1; i < pts.Count; i++)
            {
                Point a = pts[i - 1];
                Point b = pts[i];
                if (ClipSegment(ref a, ref b, 0, Width, 0, Length))
                {
                    if (res.Count == 0 || (res[res.Count - 1] - a).Length > 1e-9)
                        res.Add(a);
                    res.Add(b);
                }
            }
            // A section that misses the model entirely is left as drawn.
            if (res.Count < 2)
                return pts;
            return res;
        }

        /// <summary>
        /// Liang–Barsky clipping of a segment to a rectangle; false when nothing is inside.
        /// </summary>
        private static bool ClipSegment(ref Point a, ref Point b, double xmin, double xmax, double ymin, double ymax)
        {
            double t0 = 0, t1 = 1;
            double dx = b.X - a.X, dy = b.Y - a.Y;
            double[] p = { -dx, dx, -dy, dy };
            double[] q = { a.X - xmin, xmax - a.X, a.Y - ymin, ymax - a.Y };
            for (int i = 0; i < 4; i++)
            {
                if (Math.Abs(p[i]) < 1e-12)
                {
                    if (q[i] < 0)
                        return false;
                }
                else
                {
                    double t = q[i] / p[i];
                    if (p[i] < 0)
                    {
                        if (t > t1) return false;
                        if (t > t0) t0 = t;
                    }
                    else
                    {
                        if (t < t0) return false;
                        if (t < t1) t1 = t;
                    }
                }
            }
            Point na = new Point(a.X + t0 * dx, a.Y + t0 * dy);
            Point nb = new Point(a.X + t1 * dx, a.Y + t1 * dy);
            a = na;
            b = nb;
            return true;
        }

        /// <summary>
        /// Length of a section in model units.
        /// </summary>
        public double GetSectionLength(ModelSection pSection, bool pClip = false)
        {
            List<Point> pts = GetSectionModelPoints(pSection, pClip);
            double len = 0;
            for (int i = 1; i < pts.Count; i++)
                len += (pts[i] - pts[i - 1]).Length;
            return len;
        }

        /// <summary>
        /// Model point at a distance along a section; beyond the ends the first or last segment
        /// is extended.
        /// </summary>
        public Point GetPointOnSection(double pDist, ModelSection pSection, bool pClip = false)
        {
            List<Point> pts = GetSectionModelPoints(pSection, pClip);
            if (pts.Count == 0)
                return new Point(pDist, 0);
            if (pts.Count == 1)
                return pts[0];
            double passed = 0;
            for (int i = 1; i < pts.Count; i++)
            {
                Vector seg = pts[i] - pts[i - 1];
                double len = seg.Length;
                bool last = i == pts.Count - 1;
                if (pDist <= passed + len || last)
                {
                    if (len < 1e-12)
                        return pts[i];
                    seg.Normalize();
                    return pts[i - 1] + seg * (pDist - passed);
                }
                passed += len;
            }
            return pts[pts.Count - 1];
        }

        /// <summary>
        /// Distance along a section of the projection of a model point onto it.
        /// </summary>
        public double GetSectionDistance(Point pModelPoint, ModelSection pSection, bool pClip, out double pOffset)
        {
            List<Point> pts = GetSectionModelPoints(pSection, pClip);
            pOffset = double.MaxValue;
            double best = 0, passed = 0;
            for (int i = 1; i < pts.Count; i++)
            {
                Vector seg = pts[i] - pts[i - 1];
                double len = seg.Length;
                double t = 0;
                if (len > 1e-12)
                    t = Math.Max(0, Math.Min(1, Vector.Multiply(pModelPoint - pts[i - 1], seg) / (len * len)));
                Point proj = pts[i - 1] + seg * t;
                double off = (pModelPoint - proj).Length;
                if (off < pOffset)
                {
                    pOffset = off;
                    best = passed + t * len;
                }
                passed += len;
            }
            return best;
        }

        #endregion

        #region Data

        /// <summary>
        /// Drops the loaded data; the next use loads it again.
        /// </summary>
        public void ResetData()
        {
            DataEntries.Clear();
            IcDataEntries.Clear();
            ApproxyList.Clear();
            DataSurfaces.Clear();
            GWSurfaces.Clear();
            IsFilled = false;
            _BoundsReady = false;
            // The cached Ic interpolators were built on the old data.
            Settings.IcKriging = null;
            Settings.IcShepard = null;
        }

        /// <summary>
        /// Loads the measured data of the model test places and builds the approximations.
        /// pErr lists the test places without data for the source value type; pPrepareColors
        /// rebuilds the colour bands from the data range; pFillIc also loads the Ic values.
        /// </summary>
        public void FillData(out string pErr, bool pPrepareColors, bool pFillIc)
        {
            // Value types of additional approximations are kept and loaded again.
            List<IGeoModelSrcData> extra = ApproxyList.Where(x => x.SrcDataType != null && x.SrcDataType != SrcDataType).Select(x => x.SrcDataType).ToList();
            ResetData();

            TestPlaces.Clear();
            TestPlaces.AddRange(Settings.TestPlaces);
            ObjectList.Clear();
            ObjectList.AddRange(Settings.Objects);
            EnsureBounds();
            BuildSurfaces();

            List<string> missing = new List<string>();
            if (SrcDataType != null)
                FillEntries(DataEntries, SrcDataType, missing);
            if (pFillIc)
            {
                Paramtype ic = App.ParamtypeList.GetParamtype("Ic");
                if (ic != null)
                    FillEntries(IcDataEntries, ic, null);
            }

            Approxy main = Visualization.CreateApproxy(DataEntries);
            if (main != null)
                ApproxyList.Add(new ApproxyInfo() { SrcDataType = SrcDataType, approxy = main });
            foreach (IGeoModelSrcData src in extra)
            {
                List<ApproxyEntry> entries = new List<ApproxyEntry>();
                FillEntries(entries, src, null);
                ApproxyList.Add(new ApproxyInfo() { SrcDataType = src, approxy = new Approxy(entries, ApprType, Settings) });
            }

            IsFilled = true;
            if (pPrepareColors || ColorsList.Count == 0)
                Visualization.PrepareColors(true);

            pErr = string.Join(", ", missing);
        }

        /// <summary>
        /// Fills a list of data entries with the measured values of a value type (used for the
        /// additional approximations of the FEA and the slope calculations).
        /// </summary>
        public void FillDataFem(List<ApproxyEntry> pEntries, IGeoModelSrcData pSrcType)
        {
            if (pEntries == null)
                return;
            pEntries.Clear();
            if (TestPlaces.Count == 0)
                TestPlaces.AddRange(Settings.TestPlaces);
            EnsureBounds();
            if (pSrcType != null)
                FillEntries(pEntries, pSrcType, null);
        }

        /// <summary>
        /// One entry per layer of each test place, placed at the middle of the layer.
        /// </summary>
        private void FillEntries(List<ApproxyEntry> pEntries, IGeoModelSrcData pSrcType, List<string> pMissing)
        {
            foreach (TestPlace tp in TestPlaces)
            {
                Test t = tp.GetTest();
                bool found = false;
                if (t != null && t.layers != null)
                {
                    double prev = 0;
                    foreach (Layer l in t.layers.OrderBy(x => x.depth))
                    {
                        double val;
                        if (GetLayerValue(tp, l, pSrcType, out val))
                        {
                            double x, y, z;
                            ConvertCoordinates(tp.x, tp.y, tp.z - (prev + l.depth) / 2, out x, out y, out z);
                            pEntries.Add(new ApproxyEntry(x, y, z, val));
                            found = true;
                        }
                        prev = l.depth;
                    }
                }
                if (!found && pMissing != null)
                    pMissing.Add(tp.nm);
            }
        }

        /// <summary>
        /// Value of a parameter or a calculated characteristic in a layer; false when the layer
        /// has none.
        /// </summary>
        public static bool GetLayerValue(TestPlace pTP, Layer pLayer, IGeoModelSrcData pSrcType, out double pVal)
        {
            pVal = 0;
            if (pSrcType is Paramtype)
            {
                Paramtype pt = (Paramtype)pSrcType;
                if (pLayer.TestParams == null || !App.ParamTypes.ContainsKey(pt.nm))
                    return false;
                int ptid = App.ParamTypes[pt.nm];
                TestParam prm = pLayer.TestParams.FirstOrDefault(x => x.paramtype == ptid);
                if (prm == null)
                    return false;
                pVal = prm.val;
                return true;
            }
            if (pSrcType is Chartype)
            {
                Chartype ct = (Chartype)pSrcType;
                if (ct.paramNM != null && ct.paramNM != "")
                {
                    if (pLayer.TestParams == null || !App.ParamTypes.ContainsKey(ct.paramNM))
                        return false;
                    int ptid = App.ParamTypes[ct.paramNM];
                    TestParam prm = pLayer.TestParams.FirstOrDefault(x => x.paramtype == ptid);
                    if (prm == null)
                        return false;
                    pVal = prm.val;
                    return true;
                }
                if (pLayer.calcplan == null || pLayer.calcplan.calculations == null || pLayer.calcplan.calculations.FirstOrDefault(x => x.chartype == ct.id) == null)
                    return false;
                int cm = pTP.GetTPCMid(App.soiltypes.GetSoilTypeClass(pLayer.soiltype), ct.id);
                pVal = pLayer.GetCharValByCM(cm, ct.id);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Model box: plan size from the geo model, heights from the test places and the margins
        /// of the settings.
        /// </summary>
        private void EnsureBounds()
        {
            if (_BoundsReady)
                return;
            _BoundsReady = true;

            _Width = Settings.Model != null ? Settings.Model.Width : 0;
            _Length = Settings.Model != null ? Settings.Model.Length : 0;

            List<TestPlace> tps = TestPlaces.Count > 0 ? TestPlaces : Settings.TestPlaces;
            double top = double.MinValue, bottom = double.MaxValue;
            foreach (TestPlace tp in tps)
            {
                double depth = tp.testdepth;
                Test t = tp.GetTest();
                if (t != null)
                    depth = Math.Max(depth, t.GetTestDepth());
                top = Math.Max(top, tp.z);
                bottom = Math.Min(bottom, tp.z - depth);
            }
            if (top == double.MinValue)
            {
                top = 0;
                bottom = -10;
            }
            top += Settings.TopMarginZ;
            bottom -= Settings.BottomMarginZ;
            if (top - bottom < 0.1)
                bottom = top - 1;
            _NullPointZ = bottom;
            _Depth = top - bottom;
            if (_Width <= 0) _Width = 1;
            if (_Length <= 0) _Length = 1;

            _TPTops.Clear();
            foreach (TestPlace tp in tps)
            {
                Point p = ConvertCoordinates2D(new Point(tp.x, tp.y));
                _TPTops.Add(new double[] { p.X, p.Y, tp.z - _NullPointZ });
            }
        }

        /// <summary>
        /// Data surfaces (tops and bottoms of the test places) and ground water surfaces.
        /// </summary>
        private void BuildSurfaces()
        {
            DataSurfaces.Clear();
            GWSurfaces.Clear();
            List<Point3D> tops = new List<Point3D>();
            List<Point3D> bottoms = new List<Point3D>();
            List<List<Point3D>> gwTops = new List<List<Point3D>>();
            List<List<Point3D>> gwBottoms = new List<List<Point3D>>();
            foreach (TestPlace tp in TestPlaces)
            {
                Test t = tp.GetTest();
                double depth = tp.testdepth;
                if (t != null)
                    depth = Math.Max(depth, t.GetTestDepth());
                tops.Add(new Point3D(tp.x, tp.y, tp.z));
                bottoms.Add(new Point3D(tp.x, tp.y, tp.z - depth));
                if (t != null && t.groundwaters != null)
                {
                    List<GroundWater> gws = t.groundwaters.OrderBy(x => x.finaldepth).ToList();
                    for (int i = 0; i < gws.Count; i++)
                    {
                        while (gwTops.Count <= i)
                        {
                            gwTops.Add(new List<Point3D>());
                            gwBottoms.Add(new List<Point3D>());
                        }
                        gwTops[i].Add(new Point3D(tp.x, tp.y, tp.z - gws[i].finaldepth));
                        gwBottoms[i].Add(new Point3D(tp.x, tp.y, tp.z - depth));
                    }
                }
            }
            DataSurfaces.Add(MakeSurface(tops));
            DataSurfaces.Add(MakeSurface(bottoms));
            for (int i = 0; i < gwTops.Count; i++)
            {
                GWSurfaces.Add(MakeSurface(gwTops[i]));
                GWSurfaces.Add(MakeSurface(gwBottoms[i]));
            }
        }

        /// <summary>
        /// Triangulated surface through points (one point per plan position). Four far corners
        /// at the mean height are added, so the triangulation covers the whole model and is not
        /// degenerate for few or collinear points.
        /// </summary>
        private Surface MakeSurface(List<Point3D> pPoints)
        {
            Surface s = new Surface();
            s.Init();
            List<Point3D> pts = new List<Point3D>();
            foreach (Point3D p in pPoints)
                if (!pts.Any(x => Math.Abs(x.X - p.X) < 1e-6 && Math.Abs(x.Y - p.Y) < 1e-6))
                    pts.Add(p);
            if (pts.Count == 0)
                return s;
            // A loop rather than a lambda over Point3D: the class's shared lambdas must load where
            // WPF does not run.
            double mz = 0;
            foreach (Point3D p in pts)
                mz += p.Z / pts.Count;
            double margin = Math.Max(Width, Length) * 2;
            foreach (Point c in new Point[] { new Point(-margin, -margin), new Point(Width + margin, -margin), new Point(Width + margin, Length + margin), new Point(-margin, Length + margin) })
            {
                Point pc = DecodeCoordinates2D(c);
                pts.Add(new Point3D(pc.X, pc.Y, mz));
            }
            foreach (Point3D p in pts)
                s.AddVertex(new Vertex(p.X, p.Y, p.Z));
            s.Triangulate();
            return s;
        }

        #endregion
    }
}
