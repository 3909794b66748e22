/*
 * Turns the approximated source value of a geo model into 3D scene models, a 2D section drawing
 * and FEA meshes. Data is loaded on demand through VisData (EnsureData) and sampled once on a
 * regular grid (PrepareModel). The node values, ground heights and cell averages of that grid feed
 * the block, surface, vertical-section and horizontal-section models. DrawIsoline samples along a
 * section, paints colour bands, isolines, ground, no-data area and test place columns, and records
 * the scale and the above-ground nodes that Plan2Graph, ShowGridNode, ShowScale and BuildGrid
 * reuse later. Separate builders fill NodeList, ElementList and LoadList with a 3D or a 2D mesh,
 * and PerformFeaCalc either delegates to a calculator or runs a thermal analysis on that mesh,
 * appending one FeaData per time step.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;
using DBUtil;
using dorvatra.common;

namespace dorvatra.models
{
    /// <summary>
    /// Visualization of a geo model: the 3D scene (blocks, continuous model, sections, borehole
    /// columns), the 2D vertical section with isolines, the meshes exported for FEA and the FEA
    /// parameters and results.
    /// </summary>
    public class GeoVisualization
    {
        #region Constants

        /// <summary> Left and top margin of the 2D section drawing, pixels </summary>
        private const double GraphMargin = 55;

        /// <summary> Upper limit of grid nodes of the 3D model </summary>
        private const int MaxModelNodes = 40000;

        /// <summary> Upper limit of cells of the exported meshes </summary>
        private const int MaxExportCells = 200000;

        #endregion

        #region Constructor

        /// <summary>
        /// A new instance has empty FEA lists, no sampled grid (_ModelReady is false) and the
        /// default analysis parameters below; nothing is loaded or sampled until a drawing, model
        /// or mesh method asks for data.
        /// </summary>
        public GeoVisualization(GeoModelSettings pSettings)
        {
            Settings = pSettings;
            // VisData receives this instance, and ApproxyList, ModelSection, ObjectList and the
            // sizes and steps below only read through to it, so all of them share VisData's state.
            VisData = new GeoVisData(this);

            ElementList = new List<ElementInfo>();
            NodeList = new List<NodeInfo>();
            LoadList = new List<LoadInfo>();
            ResultList = new List<ResultInfo>();
            NPList = new List<NPInfo>();
            VectorList = new List<System.Windows.Vector>();
            FeaDataList = new List<FeaData>();
            GeomNodesList = new List<GridPoint>();
            cubes = new List<SoilLayer>();
            failure_area = new GeomLayer();

            // Assigned through the property, so CalcType follows it: ClFeaElastic has no case of
            // its own in GetCalcType, so CalcType starts as Loading.
            FeaType = FeaType.ClFeaElastic;
            ElementType = ElementType.Quadrilateral8Nodes;
            NumerateInfo = new NumerateInfo(AxisType.X, AxisType.Z, AxisType.Y, false, false, false, false, false);

            // Starting values of the FEA parameters; the settings window changes them.
            C = 10;
            Phi = 20;
            Ksi = 0;
            Gamma = 18;
            E = 10000;
            Nu = 0.3;
            q = 100;
            qMin = 0;
            qStep = 0.01;
            Currq = 0;
            Tol = 0.0001;
            Limit = 500;
            Incs = 30;
            Presc = -0.00001;
            NpTypes = 1;
            GammaNeeded = true;
            FractureSurfaceStep = 1;

            // With these defaults a thermal run yields 12 results 30 days apart, i.e. 360 days of
            // simulated time, with the ground surface held at −10 °C.
            SurfaceTemperature = -10;
            ThermalDiffusivity = 0.05;
            ThermTimeStep = 30;
            ThermStepsCount = 12;
        }

        #endregion

        #region Model

        /// <summary> Settings of the geo model </summary>
        public GeoModelSettings Settings { get; private set; }

        /// <summary> Data of the visualization </summary>
        public GeoVisData VisData { get; private set; }

        /// <summary> Approximations; the same list as VisData.ApproxyList </summary>
        public List<ApproxyInfo> ApproxyList
        {
            get { return VisData.ApproxyList; }
        }

        /// <summary> Approximation of the source value of the model, null before the data is loaded </summary>
        public Approxy Appr
        {
            // Only this first entry drives colours, the cube and surface models and the initial
            // temperatures; the other entries only add extra values to the mesh nodes, elements
            // and grid cells.
            get { return ApproxyList.Count > 0 ? ApproxyList[0].approxy : null; }
        }

        /// <summary>
        /// When set, creates the approximation of the source value instead of the approximation
        /// method of the settings (e.g. a generated random field).
        /// </summary>
        public Func<Approxy> OverridingApproxyCreationFunction { get; set; }

        /// <summary> Colour bands; the same list as Settings.Colors </summary>
        public List<GeometrizationColor> ColorsList
        {
            get { return Settings.Colors; }
        }

        /// <summary> Current section; the same object as VisData.ModelSection </summary>
        public ModelSection ModelSection
        {
            get { return VisData.ModelSection; }
            set { VisData.ModelSection = value; }
        }

        /// <summary> Objects of the model; the same list as VisData.ObjectList </summary>
        public List<Building> ObjectList
        {
            get { return VisData.ObjectList; }
        }

        /// <summary> Whether the objects are drawn in the 3D scene </summary>
        public bool ObjModelNeeded { get; set; }

        public double Width
        {
            get { return VisData.Width; }
        }

        public double Length
        {
            get { return VisData.Length; }
        }

        public double Depth
        {
            get { return VisData.Depth; }
        }

        public double StepX
        {
            get { return VisData.StepX; }
        }

        public double StepY
        {
            get { return VisData.StepY; }
        }

        public double StepZ
        {
            get { return VisData.StepZ; }
        }

        /// <summary> Margin of the model along x (left) </summary>
        public double XMargin
        {
            get { return Settings.LeftMarginX; }
            set { Settings.LeftMarginX = value; }
        }

        /// <summary> Margin of the model along y (front) </summary>
        public double YMargin
        {
            get { return Settings.FrontMarginY; }
            set { Settings.FrontMarginY = value; }
        }

        /// <summary> Margin of the model along z (bottom) </summary>
        public double ZMargin
        {
            get { return Settings.BottomMarginZ; }
            set { Settings.BottomMarginZ = value; }
        }

        /// <summary> Number of nearest points of the Shepard approximation </summary>
        public int ShepardN
        {
            // Falls back to 4 neighbours when there is no approximation type or its count is zero
            // or negative; without an approximation type the setter does nothing.
            get { return (Settings.ApproxyType != null && Settings.ApproxyType.ShepardNum > 0) ? Settings.ApproxyType.ShepardNum : 4; }
            set { if (Settings.ApproxyType != null) Settings.ApproxyType.ShepardNum = value; }
        }

        /// <summary>
        /// Depths of the horizontal sections, read from the settings text ("1; 2.5; 5"); without
        /// any the single depth of the settings is used.
        /// </summary>
        public List<double> HorSectDepths
        {
            get
            {
                List<double> res = new List<double>();
                string s = Settings.HorSectDepths ?? "";
                // Semicolons, spaces and tabs all separate depths. Example: "1; 2.5;5 2.5 -3"
                // gives [1, 2.5, 5]: the repeated 2.5 is kept once and the negative value is
                // dropped, in the order of first appearance.
                foreach (string part in s.Split(new char[] { ';', ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    double d = Helper.getDbl(part.Trim());
                    if (d >= 0 && res.IndexOf(d) < 0)
                        res.Add(d);
                }
                // When no depth survives, the single HorSectDepth is used, raised to 0 if it is
                // negative, so the list is never empty.
                if (res.Count == 0)
                    res.Add(Math.Max(0, Settings.HorSectDepth));
                return res;
            }
        }

        /// <summary>
        /// True when every point of the current section lies in the model rectangle.
        /// </summary>
        public bool IsSectionInArea
        {
            get
            {
                // Fewer than two points means there is no section line, reported as false.
                List<Point> pts = VisData.GetSectionModelPoints(ModelSection, false);
                if (pts.Count < 2)
                    return false;
                // The 0.01 tolerance lets points lying on the model border count as inside despite
                // rounding of the coordinates.
                double tol = 0.01;
                return pts.All(p => p.X >= -tol && p.X <= Width + tol && p.Y >= -tol && p.Y <= Length + tol);
            }
        }

        #endregion

        #region FEA

        /// <summary> Type of the analysis; setting it also sets CalcType </summary>
        public FeaType FeaType
        {
            get { return _FeaType; }
            set
            {
                // CalcType is recomputed on every assignment, so a CalcType set directly is
                // overwritten by the next change of FeaType.
                _FeaType = value;
                CalcType = GetCalcType(value);
            }
        }
        private FeaType _FeaType;

        /// <summary> Kind of calculation of the analysis </summary>
        public CalcType CalcType { get; set; }

        /// <summary> Element type of the FEA mesh </summary>
        public ElementType ElementType { get; set; }

        /// <summary> Order of numbering of the mesh axes </summary>
        public NumerateInfo NumerateInfo { get; set; }

        /// <summary> Value shown in the graphs </summary>
        public GraphValueInfo GraphValInfo { get; set; }

        public List<ElementInfo> ElementList { get; private set; }
        public List<NodeInfo> NodeList { get; private set; }
        public List<LoadInfo> LoadList { get; private set; }
        public List<ResultInfo> ResultList { get; private set; }
        public List<NPInfo> NPList { get; set; }
        public List<System.Windows.Vector> VectorList { get; private set; }
        public List<FeaData> FeaDataList { get; private set; }

        /// <summary> Cohesion, kPa </summary>
        public double C { get; set; }
        /// <summary> Friction angle, degrees </summary>
        public double Phi { get; set; }
        /// <summary> Dilation angle, degrees </summary>
        public double Ksi { get; set; }
        /// <summary> Unit weight, kN/m3 </summary>
        public double Gamma { get; set; }
        /// <summary> Deformation modulus, kPa </summary>
        public double E { get; set; }
        /// <summary> Poisson's ratio </summary>
        public double Nu { get; set; }
        /// <summary> Surcharge beside the footing of the P63 task, kPa </summary>
        public double q { get; set; }
        /// <summary> First extra load of a stepped loading, MPa </summary>
        public double qMin { get; set; }
        /// <summary> Extra load step, MPa </summary>
        public double qStep { get; set; }
        /// <summary> Current (last applied) extra load, MPa (added to the objects' average loads) </summary>
        public double Currq { get; set; }
        /// <summary> Convergence tolerance of the plastic iterations </summary>
        public double Tol { get; set; }
        /// <summary> Iteration ceiling of the plastic iterations </summary>
        public int Limit { get; set; }
        /// <summary> Number of load increments </summary>
        public int Incs { get; set; }
        /// <summary> Prescribed displacement per increment </summary>
        public double Presc { get; set; }
        /// <summary> Number of soil property types of the mesh </summary>
        public int NpTypes { get; set; }
        /// <summary> True: one soil with the parameters above; false: the properties come from the approximations </summary>
        public bool UseType { get; set; }
        /// <summary> Whether the unit weight is taken into account </summary>
        public bool GammaNeeded { get; set; }

        public double FractureSurfaceLeftBound { get; set; }
        public double FractureSurfaceRightBound { get; set; }
        public double FractureSurfaceDepth { get; set; }
        public double FractureSurfaceStep { get; set; }
        /// <summary> Node fixed for the moduli and slope calculation </summary>
        public Point FractureSurfacePoint { get; set; }

        /// <summary> Temperature held on the ground surface in the thermal analysis, °C </summary>
        public double SurfaceTemperature { get; set; }
        /// <summary> Thermal diffusivity of the ground, m2/day </summary>
        public double ThermalDiffusivity { get; set; }
        /// <summary> Time between the results of the thermal analysis, days </summary>
        public double ThermTimeStep { get; set; }
        /// <summary> Number of results of the thermal analysis </summary>
        public int ThermStepsCount { get; set; }

        /// <summary>
        /// Both thermal types share Freeze; every type without a case of its own, ClFeaElastic
        /// among them, falls back to Loading.
        /// </summary>
        private static CalcType GetCalcType(FeaType pType)
        {
            switch (pType)
            {
                case FeaType.ClFeaSlope: return CalcType.Slope;
                case FeaType.SmithP63: return CalcType.Displacement;
                case FeaType.ClmFeaTherm:
                case FeaType.ClmFeaTherm3D: return CalcType.Freeze;
                case FeaType.StabilitySlope: return CalcType.StabilitySlope;
                case FeaType.RigidRibbonElastic: return CalcType.RigidRibbonElastic;
                case FeaType.CircleFlexibleElastic: return CalcType.CircleFlexibleElastic;
                case FeaType.RigidElasticVariableRigidity: return CalcType.RigidElasticVariableRigidity;
                case FeaType.CircleRigidElasticPlastic: return CalcType.CircleRigidElasticPlastic;
                case FeaType.RoughSmoothElasticPlasticVariableStiffness: return CalcType.RoughSmoothElasticPlasticVariableStiffness;
                default: return CalcType.Loading;
            }
        }

        #endregion

        #region 2D section (geometrization)

        /// <summary> Pixels per metre of the 2D section drawing </summary>
        public double _sc2 { get; private set; }

        /// <summary> Width of the drawn section, metres along the section </summary>
        public double graphWidth { get; private set; }

        /// <summary> Height of the drawn section, metres </summary>
        public double graphHeight { get; private set; }

        /// <summary> Free space above the model in the section drawing, metres </summary>
        public double TopMargin { get; set; }

        /// <summary> Nodes of the section grid (trial centres of the slip surfaces) </summary>
        public List<GridPoint> GeomNodesList { get; set; }

        /// <summary> Cells of the section grid with the approximated values </summary>
        public List<SoilLayer> cubes { get; set; }

        /// <summary>
        /// Part of the section without data (below the bottoms of the test places); x along the
        /// section, y above the model bottom.
        /// </summary>
        public GeomLayer failure_area { get; private set; }

        /// <summary> Outline of the ground of the drawn section, canvas coordinates </summary>
        public Polyline path3
        {
            get
            {
                if (_path3 == null)
                    _path3 = new Polyline();
                return (Polyline)_path3;
            }
            private set { _path3 = value; }
        }

        // The WPF objects are kept as object, so that the class also loads where WPF does not
        // run (the calculations are tested under Mono).
        private object _path3;

        /// <summary> Section of the last drawing </summary>
        private ModelSection _DrawnSection;

        /// <summary> Elements drawn by ShowGridNode </summary>
        private List<object> _GridNodeElements = new List<object>();

        #endregion

        #region Data and colours

        /// <summary>
        /// Approximation of the source value over the given data.
        /// </summary>
        public Approxy CreateApproxy(List<ApproxyEntry> pEntries)
        {
            // The override wins even when the settings have no source value or approximation type;
            // without an override both must be set, otherwise null is returned.
            if (OverridingApproxyCreationFunction != null)
                return OverridingApproxyCreationFunction();
            if (Settings.SrcValType == null || Settings.ApproxyType == null)
                return null;
            return new Approxy(pEntries, Settings.ApproxyType, Settings);
        }

        /// <summary>
        /// Loads the data when it is not loaded yet.
        /// </summary>
        private void EnsureData(out string pMsg)
        {
            pMsg = "";
            // Data is filled when VisData reports itself unfilled or no approximation exists yet;
            // the colour flag passed is true only while there are no colour bands, and pMsg stays
            // empty when nothing had to be loaded.
            if (!VisData.IsFilled || ApproxyList.Count == 0)
                VisData.FillData(out pMsg, ColorsList.Count == 0, true);
        }

        /// <summary>
        /// Central sampling helper: a missing approximation and a NaN or infinite result all become
        /// 0, so grids, meshes and drawings never receive NaN from the approximation itself.
        /// </summary>
        private double ApproxValue(Approxy pAppr, double x, double y, double z)
        {
            if (pAppr == null)
                return 0;
            double v = pAppr.GetVal(x, y, z, ShepardN, 0.001);
            if (double.IsNaN(v) || double.IsInfinity(v))
                return 0;
            return v;
        }

        /// <summary>
        /// Builds the colour bands from the range of the data. Existing bands are kept unless
        /// pRebuild is set.
        /// </summary>
        public void PrepareColors(bool pRebuild)
        {
            // Existing bands survive unless pRebuild is set, so bands loaded from a saved
            // geometrization are not replaced by a plain call.
            if (!pRebuild && ColorsList.Count > 0)
                return;
            double min = 0, max = 1;
            if (VisData.DataEntries.Count > 0)
            {
                min = VisData.DataEntries.Min(x => x.val);
                max = VisData.DataEntries.Max(x => x.val);
            }
            // A constant or missing data set would give a zero step; widening the range by one
            // unit keeps the bands non-empty, e.g. all values equal to 5 give bands over 5–6.
            if (max - min < 1e-9)
                max = min + 1;
            int n = Settings.ColorsNum > 0 ? Settings.ColorsNum : 7;
            ColorsList.Clear();
            // Example: data from 0 to 14 with 7 bands gives step 2 and bands 0–2, 2–4, … 12–14,
            // each coloured by the ramp value at its middle (1, 3, …, 13).
            double step = (max - min) / n;
            for (int i = 0; i < n; i++)
            {
                double lo = min + step * i;
                // The last band ends exactly at max, so rounding in step cannot leave the maximum
                // outside every band.
                double hi = (i == n - 1) ? max : lo + step;
                Color c = GeoUtils.GetMColor(lo + step / 2, min, max);
                ColorsList.Add(new GeometrizationColor(lo, hi, Helper.getColorStr(c), true, i + 1));
            }
            // Writing the count back turns the default of 7 into the stored setting.
            Settings.ColorsNum = n;
        }

        /// <summary>
        /// Colour of a value: the band containing it, the lowest or highest band outside their
        /// range, a colour ramp when there are no bands.
        /// </summary>
        public Color GetColor(double pVal, List<GeometrizationColor> pColors)
        {
            // Without bands the ramp spans the data range, recomputed from DataEntries on each
            // call.
            if (pColors == null || pColors.Count == 0)
            {
                double min = 0, max = 1;
                if (VisData.DataEntries.Count > 0)
                {
                    min = VisData.DataEntries.Min(x => x.val);
                    max = VisData.DataEntries.Max(x => x.val);
                }
                return GeoUtils.GetMColor(pVal, min, max);
            }
            GeometrizationColor lowest = null, highest = null;
            // Bands are searched in list order with inclusive bounds, so a value on a shared
            // border, such as 2 between 0–2 and 2–4, takes whichever of the two bands comes first
            // in the list.
            foreach (GeometrizationColor gc in pColors)
            {
                if (pVal >= gc.minval && pVal <= gc.maxval)
                    return gc.clr;
                if (lowest == null || gc.minval < lowest.minval) lowest = gc;
                if (highest == null || gc.maxval > highest.maxval) highest = gc;
            }
            // A value outside every band takes the lowest band when it is below that band's
            // minimum and the highest band otherwise, which includes values falling into a gap
            // between bands.
            return pVal < lowest.minval ? lowest.clr : highest.clr;
        }

        /// <summary>
        /// Value range covered by the colour bands.
        /// </summary>
        private void GetColorRange(out double pMin, out double pMax)
        {
            // The range comes from the bands first, then from the data, then defaults to 0–1; a
            // zero-width range is widened by 1 so callers can divide by max − min.
            if (ColorsList.Count > 0)
            {
                pMin = ColorsList.Min(x => x.minval);
                pMax = ColorsList.Max(x => x.maxval);
            }
            else if (VisData.DataEntries.Count > 0)
            {
                pMin = VisData.DataEntries.Min(x => x.val);
                pMax = VisData.DataEntries.Max(x => x.val);
            }
            else
            {
                pMin = 0;
                pMax = 1;
            }
            if (pMax - pMin < 1e-9)
                pMax = pMin + 1;
        }

        /// <summary>
        /// Takes the source value, the objects, the section and the colours of a saved
        /// geometrization.
        /// </summary>
        public void SettingsFromGeometrization(Geometrization g)
        {
            // A parameter type takes precedence; the characteristic type is used only when
            // paramType is null.
            Settings.SrcValType = (g.paramType == null) ? (IGeoModelSrcData)g.charType : g.paramType;
            if (g.section != null)
            {
                // Buildings are looked up by id in the project; unknown ids and buildings already
                // in ObjectList are skipped.
                foreach (int id in g.section.bldIds)
                {
                    Building b = App.prj.GetBuilding(id);
                    if (b != null && ObjectList.IndexOf(b) < 0)
                        ObjectList.Add(b);
                }
                // The saved points are appended to the current section; points it already had are
                // not removed.
                foreach (GeoSectionTPInfo tp in g.section.section)
                    ModelSection.AddPoint(tp.planPoint);
            }
            if (g.GeometrizationColors != null && g.GeometrizationColors.Count > 0)
            {
                ColorsList.Clear();
                ColorsList.AddRange(g.GeometrizationColors);
            }
            // Resetting the data and clearing the ready flag make the next model or drawing call
            // reload the data and resample the grid for the new source value.
            VisData.ResetData();
            _ModelReady = false;
            // Data is filled here only when no colour bands came with the geometrization, so the
            // fill may create them; otherwise loading waits for EnsureData.
            if (ColorsList.Count == 0)
            {
                string msg;
                VisData.FillData(out msg, true, true);
            }
        }

        #endregion

        #region 3D model grid

        /// <summary>
        /// _ModelReady says that the grid fields below match the current data; _nx, _ny and _nz
        /// count cells, so every node array has one more entry per axis.
        /// </summary>
        private bool _ModelReady;
        private int _nx, _ny, _nz;
        private double _dx, _dy, _dz;
        private double[,,] _NodeVal;
        /// <summary>
        /// Ground heights per plan node, measured up from the model bottom (z = 0) and clamped to
        /// 0..Depth.
        /// </summary>
        private double[,] _Ground;
        /// <summary>
        /// Average of the eight corner values of each cell; null unless PrepareModel last ran with
        /// cubes.
        /// </summary>
        private double[,,] _CellVal;

        /// <summary>
        /// Samples the approximation of the source value on the model grid. pWithCubes also
        /// computes the values of the cells (block model).
        /// </summary>
        public void PrepareModel(bool pWithCubes)
        {
            string msg;
            // Order matters: the data must be loaded before Appr is read, otherwise Appr can still
            // be null and every node would sample as 0.
            EnsureData(out msg);
            Approxy ap = Appr;

            // The grid uses the steps of the settings, coarsened by MakeGrid so it has at most
            // MaxModelNodes nodes; the spacing is then recomputed so the cells fill the model
            // exactly.
            MakeGrid(StepX, StepY, StepZ, MaxModelNodes, out _nx, out _ny, out _nz);
            _dx = Width / _nx;
            _dy = Length / _ny;
            _dz = Depth / _nz;

            _Ground = new double[_nx + 1, _ny + 1];
            _NodeVal = new double[_nx + 1, _ny + 1, _nz + 1];
            for (int i = 0; i <= _nx; i++)
                for (int j = 0; j <= _ny; j++)
                {
                    double x = i * _dx, y = j * _dy;
                    // Heights outside 0..Depth are clamped, so the ground never leaves the model
                    // box.
                    _Ground[i, j] = Math.Max(0, Math.Min(Depth, VisData.GetHeight(x, y)));
                    // Values are sampled at every level, including levels above the ground,
                    // because interpolation at points just below the ground needs the node above
                    // them.
                    for (int k = 0; k <= _nz; k++)
                        _NodeVal[i, j, k] = ApproxValue(ap, x, y, k * _dz);
                }

            _CellVal = null;
            if (pWithCubes)
            {
                // Example: four lower corners of 1 and four upper corners of 3 give a cell value
                // of 2.
                _CellVal = new double[_nx, _ny, _nz];
                for (int i = 0; i < _nx; i++)
                    for (int j = 0; j < _ny; j++)
                        for (int k = 0; k < _nz; k++)
                            _CellVal[i, j, k] = (_NodeVal[i, j, k] + _NodeVal[i + 1, j, k] + _NodeVal[i, j + 1, k] + _NodeVal[i + 1, j + 1, k] +
                                                 _NodeVal[i, j, k + 1] + _NodeVal[i + 1, j, k + 1] + _NodeVal[i, j + 1, k + 1] + _NodeVal[i + 1, j + 1, k + 1]) / 8;
            }
            // Set last, so an exception during sampling leaves the grid marked as not ready.
            _ModelReady = true;
        }

        /// <summary>
        /// Cell counts of a grid with the given steps; the steps grow evenly when the grid would
        /// have more than pMaxNodes nodes.
        /// </summary>
        private void MakeGrid(double pStepX, double pStepY, double pStepZ, int pMaxNodes, out int nx, out int ny, out int nz)
        {
            // Example: a 100 × 100 × 30 model with steps of 1 has 101·101·31 = 316,231 nodes; the
            // factor grows to 1.25, 1.5625, 1.953 and 2.441, where 41·41·12 cells give 42·42·13 =
            // 22,932 nodes, within 40,000.
            double f = 1;
            while (true)
            {
                nx = Math.Max(1, (int)Math.Round(Width / (pStepX * f)));
                ny = Math.Max(1, (int)Math.Round(Length / (pStepY * f)));
                nz = Math.Max(1, (int)Math.Round(Depth / (pStepZ * f)));
                // The node count is multiplied in double, so large counts cannot overflow int.
                if ((double)(nx + 1) * (ny + 1) * (nz + 1) <= pMaxNodes)
                    return;
                f *= 1.25;
            }
        }

        private void EnsureModel(bool pWithCubes)
        {
            // The grid is resampled when it was never prepared or was reset, and also when cell
            // values are needed but the last preparation ran without them; a call without cubes
            // keeps existing cell values.
            if (!_ModelReady || (pWithCubes && _CellVal == null))
                PrepareModel(pWithCubes);
        }

        /// <summary>
        /// Ground height at a model point, interpolated on the grid.
        /// </summary>
        private double GroundAt(double x, double y)
        {
            // Coordinates are clamped to the grid, and the cell index is capped at the last cell
            // so a point on the far border interpolates inside it. Example with _dx = 2: x = 5
            // gives fi = 2.5, i = 2, tx = 0.5; x = Width gives i = _nx − 1 and tx = 1.
            double fi = Math.Max(0, Math.Min(_nx, x / _dx));
            double fj = Math.Max(0, Math.Min(_ny, y / _dy));
            int i = Math.Min(_nx - 1, (int)fi), j = Math.Min(_ny - 1, (int)fj);
            double tx = fi - i, ty = fj - j;
            // Bilinear interpolation: first along x on the two edges of the cell, then between
            // them along y.
            return (_Ground[i, j] * (1 - tx) + _Ground[i + 1, j] * tx) * (1 - ty) + (_Ground[i, j + 1] * (1 - tx) + _Ground[i + 1, j + 1] * tx) * ty;
        }

        /// <summary>
        /// Value at a model point, trilinear interpolation on the grid.
        /// </summary>
        private double ValueAt(double x, double y, double z)
        {
            // Points outside the model box take the nearest border values. Example with _dz = 2: z
            // = 3 gives fk = 1.5, k = 1 and tz = 0.5, halfway between levels 1 and 2.
            double fi = Math.Max(0, Math.Min(_nx, x / _dx));
            double fj = Math.Max(0, Math.Min(_ny, y / _dy));
            double fk = Math.Max(0, Math.Min(_nz, z / _dz));
            int i = Math.Min(_nx - 1, (int)fi), j = Math.Min(_ny - 1, (int)fj), k = Math.Min(_nz - 1, (int)fk);
            double tx = fi - i, ty = fj - j, tz = fk - k;
            // Interpolates along x on the four x-edges of the cell, then along y, then once along
            // z.
            double c00 = _NodeVal[i, j, k] * (1 - tx) + _NodeVal[i + 1, j, k] * tx;
            double c10 = _NodeVal[i, j + 1, k] * (1 - tx) + _NodeVal[i + 1, j + 1, k] * tx;
            double c01 = _NodeVal[i, j, k + 1] * (1 - tx) + _NodeVal[i + 1, j, k + 1] * tx;
            double c11 = _NodeVal[i, j + 1, k + 1] * (1 - tx) + _NodeVal[i + 1, j + 1, k + 1] * tx;
            double c0 = c00 * (1 - ty) + c10 * ty;
            double c1 = c01 * (1 - ty) + c11 * ty;
            return c0 * (1 - tz) + c1 * tz;
        }

        #endregion

        #region 3D models

        /// <summary>
        /// Block model: the cells below the ground, one model per colour; faces between cells of
        /// one colour are left out.
        /// </summary>
        public List<GeometryModel3D> GetCubeModels()
        {
            // Needs cell values, so a grid prepared without cubes is resampled first.
            EnsureModel(true);
            int[,,] band = new int[_nx, _ny, _nz];
            List<Color> colors = new List<Color>();
            for (int i = 0; i < _nx; i++)
                for (int j = 0; j < _ny; j++)
                {
                    // A cell counts as below the ground when its centre height is at or under the
                    // mean of the four corner ground heights; cells above get band −1 and are
                    // never drawn.
                    double g = (_Ground[i, j] + _Ground[i + 1, j] + _Ground[i, j + 1] + _Ground[i + 1, j + 1]) / 4;
                    for (int k = 0; k < _nz; k++)
                    {
                        if ((k + 0.5) * _dz > g)
                        {
                            band[i, j, k] = -1;
                            continue;
                        }
                        Color c = GetColor(_CellVal[i, j, k], ColorsList);
                        // Colours are compared by value, so all cells whose values fall into one
                        // band share a mesh and a material; the index in colors is the mesh index.
                        int idx = colors.IndexOf(c);
                        if (idx < 0)
                        {
                            colors.Add(c);
                            idx = colors.Count - 1;
                        }
                        band[i, j, k] = idx;
                    }
                }

            MeshGeometry3D[] meshes = new MeshGeometry3D[colors.Count];
            for (int n = 0; n < colors.Count; n++)
                meshes[n] = new MeshGeometry3D();

            // Neighbour offsets in the face order of AddCubeFace: −x, +x, −y, +y, −z, +z.
            int[,] dirs = { { -1, 0, 0 }, { 1, 0, 0 }, { 0, -1, 0 }, { 0, 1, 0 }, { 0, 0, -1 }, { 0, 0, 1 } };
            for (int i = 0; i < _nx; i++)
                for (int j = 0; j < _ny; j++)
                    for (int k = 0; k < _nz; k++)
                    {
                        int b = band[i, j, k];
                        if (b < 0)
                            continue;
                        for (int d = 0; d < 6; d++)
                        {
                            int ni = i + dirs[d, 0], nj = j + dirs[d, 1], nk = k + dirs[d, 2];
                            bool outside = ni < 0 || nj < 0 || nk < 0 || ni >= _nx || nj >= _ny || nk >= _nz;
                            // A face is left out only when its neighbour lies inside the grid and
                            // has the same colour; faces toward cells above the ground (band −1),
                            // other colours or the model border are drawn, so each coloured region
                            // is enclosed by faces.
                            if (!outside && band[ni, nj, nk] == b)
                                continue;
                            AddCubeFace(meshes[b], i * _dx, j * _dy, k * _dz, _dx, _dy, _dz, d);
                        }
                    }

            List<GeometryModel3D> res = new List<GeometryModel3D>();
            for (int n = 0; n < colors.Count; n++)
            {
                if (meshes[n].Positions.Count == 0)
                    continue;
                // The mesh is frozen, i.e. made read-only, once complete; BackMaterial paints the
                // faces seen from behind too, so they show from either side.
                meshes[n].Freeze();
                Material m = new DiffuseMaterial(new SolidColorBrush(colors[n]));
                res.Add(new GeometryModel3D(meshes[n], m) { BackMaterial = m });
            }
            return res;
        }

        /// <summary>
        /// One face of a box: 0 −x, 1 +x, 2 −y, 3 +y, 4 −z, 5 +z; counterclockwise seen from
        /// outside.
        /// </summary>
        private static void AddCubeFace(MeshGeometry3D pMesh, double x, double y, double z, double dx, double dy, double dz, int pFace)
        {
            Point3D p000 = new Point3D(x, y, z), p100 = new Point3D(x + dx, y, z), p010 = new Point3D(x, y + dy, z), p110 = new Point3D(x + dx, y + dy, z);
            Point3D p001 = new Point3D(x, y, z + dz), p101 = new Point3D(x + dx, y, z + dz), p011 = new Point3D(x, y + dy, z + dz), p111 = new Point3D(x + dx, y + dy, z + dz);
            // Each face lists its corners counterclockwise seen from outside the box, which
            // AddQuad needs to make the face point outward.
            switch (pFace)
            {
                case 0: AddQuad(pMesh, p000, p001, p011, p010); break;
                case 1: AddQuad(pMesh, p100, p110, p111, p101); break;
                case 2: AddQuad(pMesh, p000, p100, p101, p001); break;
                case 3: AddQuad(pMesh, p010, p011, p111, p110); break;
                case 4: AddQuad(pMesh, p000, p010, p110, p100); break;
                case 5: AddQuad(pMesh, p001, p101, p111, p011); break;
            }
        }

        private static void AddQuad(MeshGeometry3D pMesh, Point3D a, Point3D b, Point3D c, Point3D d)
        {
            // Each quad gets four vertices of its own, shared with no neighbour, so WPF derives
            // flat normals per quad; the triangles are (a, b, c) and (a, c, d), so the corners
            // must come in order around the quad.
            int n = pMesh.Positions.Count;
            pMesh.Positions.Add(a);
            pMesh.Positions.Add(b);
            pMesh.Positions.Add(c);
            pMesh.Positions.Add(d);
            pMesh.TriangleIndices.Add(n);
            pMesh.TriangleIndices.Add(n + 1);
            pMesh.TriangleIndices.Add(n + 2);
            pMesh.TriangleIndices.Add(n);
            pMesh.TriangleIndices.Add(n + 2);
            pMesh.TriangleIndices.Add(n + 3);
        }

        /// <summary>
        /// Quad coloured by the values of its corners through texture coordinates.
        /// </summary>
        private void AddValueQuad(MeshGeometry3D pMesh, Point3D a, Point3D b, Point3D c, Point3D d, double va, double vb, double vc, double vd, double pMin, double pMax)
        {
            // Texture coordinates are added in the same order as the four positions of AddQuad,
            // keeping one coordinate per vertex; v stays 0.5 because the brush varies only along
            // u.
            int n = pMesh.Positions.Count;
            AddQuad(pMesh, a, b, c, d);
            pMesh.TextureCoordinates.Add(new Point(TexU(va, pMin, pMax), 0.5));
            pMesh.TextureCoordinates.Add(new Point(TexU(vb, pMin, pMax), 0.5));
            pMesh.TextureCoordinates.Add(new Point(TexU(vc, pMin, pMax), 0.5));
            pMesh.TextureCoordinates.Add(new Point(TexU(vd, pMin, pMax), 0.5));
        }

        private static double TexU(double v, double pMin, double pMax)
        {
            // Example with the range 0–14: 7 gives 0.5, −3 is clamped to 0.001 and 20 to 0.999, so
            // values beyond the range take the end colours.
            return Math.Max(0.001, Math.Min(0.999, (v - pMin) / (pMax - pMin)));
        }

        /// <summary>
        /// Brush that maps the texture coordinate u (0..1 over the colour range) to the band
        /// colours: crisp bands with RasterFill, smooth otherwise; thin dark lines at the band
        /// borders with NeedIsolines.
        /// </summary>
        private Brush MakeValueBrush(IsoBarSettings pSet, double pMin, double pMax)
        {
            LinearGradientBrush br = new LinearGradientBrush();
            // Absolute mapping with the axis from (0, 0) to (1, 0) ties gradient offsets directly
            // to texture coordinate u, so u = 0.25 shows the stop at offset 0.25 whatever u range
            // a particular mesh uses.
            br.MappingMode = BrushMappingMode.Absolute;
            br.StartPoint = new Point(0, 0);
            br.EndPoint = new Point(1, 0);
            List<GeometrizationColor> bands = ColorsList.OrderBy(x => x.minval).ToList();
            if (bands.Count == 0)
            {
                // Without bands the brush is an 11-stop ramp at offsets 0, 0.1, … 1, coloured like
                // GetColor's ramp over the same range.
                for (int i = 0; i <= 10; i++)
                    br.GradientStops.Add(new GradientStop(GeoUtils.GetMColor(pMin + (pMax - pMin) * i / 10, pMin, pMax), i / 10.0));
                return br;
            }
            // Crisp bands are the default: only settings that ask for isolines without raster fill
            // get smooth blending between band colours.
            bool raster = pSet == null || pSet.RasterFill || !pSet.NeedIsolines;
            foreach (GeometrizationColor gc in bands)
            {
                double u0 = (gc.minval - pMin) / (pMax - pMin);
                double u1 = (gc.maxval - pMin) / (pMax - pMin);
                if (raster)
                {
                    // Two stops of one colour at both ends of a band make it flat; example with
                    // the range 0–14, the band 2–4 covers u from 0.143 to 0.286.
                    br.GradientStops.Add(new GradientStop(gc.clr, u0));
                    br.GradientStops.Add(new GradientStop(gc.clr, u1));
                }
                else
                    br.GradientStops.Add(new GradientStop(gc.clr, (u0 + u1) / 2));
            }
            // Isolines become black strips of ±0.004 in u around the lower border of every band
            // except the lowest; on a 0–14 range the line at 2 covers about 1.944 to 2.056.
            if (pSet != null && pSet.NeedIsolines)
            {
                double w = 0.004;
                foreach (GeometrizationColor gc in bands.Skip(1))
                {
                    double u = (gc.minval - pMin) / (pMax - pMin);
                    br.GradientStops.Add(new GradientStop(Colors.Black, u - w));
                    br.GradientStops.Add(new GradientStop(Colors.Black, u + w));
                }
            }
            return br;
        }

        private GeometryModel3D MakeValueModel(MeshGeometry3D pMesh, IsoBarSettings pSet, double pMin, double pMax)
        {
            // The mesh is frozen here, so it must be complete before this call; both sides get the
            // value brush.
            pMesh.Freeze();
            Material m = new DiffuseMaterial(MakeValueBrush(pSet, pMin, pMax));
            return new GeometryModel3D(pMesh, m) { BackMaterial = m };
        }

        /// <summary>
        /// Continuous model: ground surface, sides and bottom of the model coloured by value.
        /// </summary>
        public List<GeometryModel3D> GetSurfModels(IsoBarSettings pSet)
        {
            // Only node values are needed, so no cell averages are computed; the colour range is
            // that of the bands, so values beyond it saturate at the end colours.
            EnsureModel(false);
            double min, max;
            GetColorRange(out min, out max);
            MeshGeometry3D mesh = new MeshGeometry3D();

            // ground surface
            for (int i = 0; i < _nx; i++)
                for (int j = 0; j < _ny; j++)
                {
                    // Top quads follow the sampled ground, and their colours come from ValueAt at
                    // the ground height rather than from node values at the grid levels.
                    Point3D a = TopPoint(i, j), b = TopPoint(i + 1, j), c = TopPoint(i + 1, j + 1), d = TopPoint(i, j + 1);
                    AddValueQuad(mesh, a, b, c, d, ValueAt(a.X, a.Y, a.Z), ValueAt(b.X, b.Y, b.Z), ValueAt(c.X, c.Y, c.Z), ValueAt(d.X, d.Y, d.Z), min, max);
                }
            // bottom
            for (int i = 0; i < _nx; i++)
                for (int j = 0; j < _ny; j++)
                {
                    // The bottom corners run first along y, the reverse of the top, so the quad
                    // faces downward; its colours are the node values at level 0.
                    Point3D a = new Point3D(i * _dx, j * _dy, 0), b = new Point3D(i * _dx, (j + 1) * _dy, 0), c = new Point3D((i + 1) * _dx, (j + 1) * _dy, 0), d = new Point3D((i + 1) * _dx, j * _dy, 0);
                    AddValueQuad(mesh, a, b, c, d, _NodeVal[i, j, 0], _NodeVal[i, j + 1, 0], _NodeVal[i + 1, j + 1, 0], _NodeVal[i + 1, j, 0], min, max);
                }
            // sides
            AddWall(mesh, _nx, i => new Point(i * _dx, 0), min, max);
            // The four walls follow y = 0, y = Length, x = 0 and x = Width; the count passed is
            // the number of cells along that side.
            AddWall(mesh, _nx, i => new Point(i * _dx, Length), min, max);
            AddWall(mesh, _ny, j => new Point(0, j * _dy), min, max);
            AddWall(mesh, _ny, j => new Point(Width, j * _dy), min, max);

            return new List<GeometryModel3D>() { MakeValueModel(mesh, pSet, min, max) };
        }

        private Point3D TopPoint(int i, int j)
        {
            return new Point3D(i * _dx, j * _dy, _Ground[i, j]);
        }

        /// <summary>
        /// Vertical wall from the bottom to the ground along pCount steps of a plan line.
        /// </summary>
        private void AddWall(MeshGeometry3D pMesh, int pCount, Func<int, Point> pPoint, double pMin, double pMax)
        {
            // Ground heights at both ends of each segment come from GroundAt, so wall points
            // between grid nodes get an interpolated ground.
            for (int s = 0; s < pCount; s++)
            {
                Point p0 = pPoint(s), p1 = pPoint(s + 1);
                AddWallColumn(pMesh, p0, p1, GroundAt(p0.X, p0.Y), GroundAt(p1.X, p1.Y), pMin, pMax);
            }
        }

        /// <summary>
        /// Vertical strip between two plan points from the bottom up to the ground, split at the
        /// grid levels.
        /// </summary>
        private void AddWallColumn(MeshGeometry3D pMesh, Point p0, Point p1, double g0, double g1, double pMin, double pMax)
        {
            // Example with _dz = 2, g0 = 5, g1 = 3: level 0 gives a full strip 0–2; level 1 gives
            // 2–4 on the left and 2–3 on the right; level 2 gives 4–5 on the left and a
            // zero-height right edge; level 3 starts at 6, above both ends, and stops the loop.
            for (int k = 0; k < _nz; k++)
            {
                double z0 = k * _dz;
                if (z0 >= g0 && z0 >= g1)
                    break;
                double z1 = (k + 1) * _dz;
                // t0 and t1 clip the top edge of the strip to the ground at each end, so the last
                // strip follows the ground line.
                double t0 = Math.Max(z0, Math.Min(z1, g0));
                double t1 = Math.Max(z0, Math.Min(z1, g1));
                Point3D a = new Point3D(p0.X, p0.Y, z0), b = new Point3D(p1.X, p1.Y, z0), c = new Point3D(p1.X, p1.Y, t1), d = new Point3D(p0.X, p0.Y, t0);
                AddValueQuad(pMesh, a, b, c, d, ValueAt(a.X, a.Y, a.Z), ValueAt(b.X, b.Y, b.Z), ValueAt(c.X, c.Y, c.Z), ValueAt(d.X, d.Y, d.Z), pMin, pMax);
            }
        }

        /// <summary>
        /// Vertical section of the model along the current section, from the bottom to the
        /// ground.
        /// </summary>
        public List<GeometryModel3D> GetSect3DModels(IsoBarSettings pSet)
        {
            EnsureModel(false);
            double min, max;
            GetColorRange(out min, out max);
            MeshGeometry3D mesh = new MeshGeometry3D();
            // A section without length yields an empty mesh, still returned as a model.
            double len = VisData.GetSectionLength(ModelSection, true);
            if (len > 0)
            {
                // Segments are no longer than the finer plan step, so the wall follows the section
                // at about grid resolution; example: length 25 with _dx 2 and _dy 3 gives 13
                // segments of about 1.92.
                double step = Math.Min(_dx, _dy);
                int n = Math.Max(1, (int)Math.Ceiling(len / step));
                for (int s = 0; s < n; s++)
                {
                    Point p0 = VisData.GetPointOnSection(len * s / n, ModelSection, true);
                    Point p1 = VisData.GetPointOnSection(len * (s + 1) / n, ModelSection, true);
                    AddWallColumn(mesh, p0, p1, GroundAt(p0.X, p0.Y), GroundAt(p1.X, p1.Y), min, max);
                }
            }
            return new List<GeometryModel3D>() { MakeValueModel(mesh, pSet, min, max) };
        }

        /// <summary>
        /// Horizontal sections at the depths of HorSectDepths below the ground, one model per
        /// depth in that order.
        /// </summary>
        public List<GeometryModel3D> GetHorSect3DModels(IsoBarSettings pSet)
        {
            EnsureModel(false);
            double min, max;
            GetColorRange(out min, out max);
            List<GeometryModel3D> res = new List<GeometryModel3D>();
            // Each depth is measured down from the local ground, so a horizontal section follows
            // the terrain rather than a flat level.
            foreach (double depth in HorSectDepths)
            {
                MeshGeometry3D mesh = new MeshGeometry3D();
                for (int i = 0; i < _nx; i++)
                    for (int j = 0; j < _ny; j++)
                    {
                        Point3D a = new Point3D(i * _dx, j * _dy, _Ground[i, j] - depth);
                        Point3D b = new Point3D((i + 1) * _dx, j * _dy, _Ground[i + 1, j] - depth);
                        Point3D c = new Point3D((i + 1) * _dx, (j + 1) * _dy, _Ground[i + 1, j + 1] - depth);
                        Point3D d = new Point3D(i * _dx, (j + 1) * _dy, _Ground[i, j + 1] - depth);
                        // A quad is dropped when any of its corners would lie below the model
                        // bottom, so a deep section has holes where the ground is low.
                        if (a.Z < 0 || b.Z < 0 || c.Z < 0 || d.Z < 0)
                            continue;
                        AddValueQuad(mesh, a, b, c, d, ValueAt(a.X, a.Y, a.Z), ValueAt(b.X, b.Y, b.Z), ValueAt(c.X, c.Y, c.Z), ValueAt(d.X, d.Y, d.Z), min, max);
                    }
                res.Add(MakeValueModel(mesh, pSet, min, max));
            }
            return res;
        }

        /// <summary>
        /// Columns of the test places: one cylinder per layer, from the layer top downwards,
        /// in the colour of the soil type.
        /// </summary>
        public ObservableCollection<TPCylinderSet> GetTpCylinders()
        {
            ObservableCollection<TPCylinderSet> res = new ObservableCollection<TPCylinderSet>();
            // Test places of the loaded data are preferred; the settings list is used only when
            // none are loaded.
            List<TestPlace> tps = VisData.TestPlaces.Count > 0 ? VisData.TestPlaces : Settings.TestPlaces;
            foreach (TestPlace tp in tps)
            {
                TPCylinderSet set = new TPCylinderSet();
                // The collar is converted into model coordinates so the columns line up with the
                // grid models.
                Point3D top = VisData.ConvertCoordinates(new Point3D(tp.x, tp.y, tp.z));
                Test t = tp.GetTest();
                if (t != null && t.layers != null && t.layers.Count > 0)
                {
                    double prev = 0;
                    // Layers are sorted by depth and each cylinder runs down from the previous
                    // depth; example depths 2, 5, 5, 9 give cylinders 0–2, 2–5 and 5–9, the
                    // repeated 5 being skipped.
                    foreach (Layer l in t.layers.OrderBy(x => x.depth))
                    {
                        if (l.depth <= prev)
                            continue;
                        set.AddCylinder(new TPCylinder(new Vector3D(0, 0, -(l.depth - prev)), new Point3D(top.X, top.Y, top.Z - prev), Helper.getColor(l.color)));
                        prev = l.depth;
                    }
                }
                else if (tp.testdepth > 0)
                    set.AddCylinder(new TPCylinder(new Vector3D(0, 0, -tp.testdepth), top, Helper.getColor(tp.color)));
                // Without layers the whole test depth is one cylinder in the place's colour; a
                // place with neither layers nor a positive test depth yields no set and is left
                // out.
                if (set.CylinderSet.Count > 0)
                    res.Add(set);
            }
            return res;
        }

        #endregion

        #region Meshes for export and FEA

        /// <summary>
        /// 3D mesh of hexahedral elements (the cells below the ground) with the values of all
        /// approximations at the element centres; nodes are numbered from 1 in NodeList order.
        /// </summary>
        public void PrepareModelForExp()
        {
            // Element values only: nodes get no temperatures.
            string msg;
            EnsureData(out msg);
            Build3DMesh(true, false);
        }

        /// <summary>
        /// Mesh for the IFC export: as PrepareModelForExp; also publishes the element size for
        /// the export of the columns.
        /// </summary>
        public void PrepareModelForExpIFC()
        {
            PrepareModelForExp();
            // These steps are the steps of the settings, not the mesh spacing, which MakeGrid may
            // have coarsened.
            dorvatra.FEA.Visualization.StepX = StepX;
            dorvatra.FEA.Visualization.StepY = StepY;
        }

        /// <summary>
        /// 3D nodes with the initial temperatures ("inptemp") for the 3D thermal analysis.
        /// </summary>
        public void PrepareModelForExp3DThermo()
        {
            // The same mesh with initial node temperatures instead of element values; Therm3D
            // needs the index array this build leaves in _Mesh3DIdx.
            string msg;
            EnsureData(out msg);
            Build3DMesh(false, true);
        }

        // Structured node indices of the last mesh, used by the thermal analysis.
        private int[,,] _Mesh3DIdx;
        /// <summary>
        /// _Mesh2DIdx and _Mesh2DTop belong to the section mesh, _Mesh3DIdx to the 3D mesh; each
        /// builder clears the other's index, so PerformFeaCalc can tell which kind of mesh NodeList
        /// holds.
        /// </summary>
        private int[,] _Mesh2DIdx;
        private int[] _Mesh2DTop;
        /// <summary>
        /// Spacing of the last mesh; the 2D builder sets only the x and z spacing, so _MeshDy keeps
        /// its previous value there.
        /// </summary>
        private double _MeshDx, _MeshDy, _MeshDz;

        private void Build3DMesh(bool pElementValues, bool pTemperature)
        {
            ElementList.Clear();
            NodeList.Clear();
            LoadList.Clear();
            // Clearing the 2D index marks NodeList as holding a 3D mesh.
            _Mesh2DIdx = null;

            int nx, ny, nz;
            // The limit here is MaxExportCells, which MakeGrid compares with the node count, so
            // export meshes may be much finer than the display grid.
            MakeGrid(StepX, StepY, StepZ, MaxExportCells, out nx, out ny, out nz);
            double dx = Width / nx, dy = Length / ny, dz = Depth / nz;
            _MeshDx = dx; _MeshDy = dy; _MeshDz = dz;
            double[,] ground = new double[nx + 1, ny + 1];
            for (int i = 0; i <= nx; i++)
                for (int j = 0; j <= ny; j++)
                    ground[i, j] = Math.Max(0, Math.Min(Depth, VisData.GetHeight(i * dx, j * dy)));

            // Only approximations with both a data type and an approximation object contribute
            // values; their order fixes the value numbers.
            List<ApproxyInfo> apprs = ApproxyList.Where(x => x.SrcDataType != null && x.approxy != null).ToList();
            int[,,] idx = new int[nx + 1, ny + 1, nz + 1];
            _Mesh3DIdx = idx;
            int nodeNum = 0, elNum = 0;

            // Nodes are created lazily: index 0 means not numbered yet, so only nodes used by some
            // element exist, and numbers run 1, 2, 3 … in creation order, which is also their
            // order in NodeList.
            Func<int, int, int, int> node = (i, j, k) =>
            {
                if (idx[i, j, k] == 0)
                {
                    nodeNum++;
                    idx[i, j, k] = nodeNum;
                    double x = i * dx, y = j * dy, z = k * dz;
                    List<ValueInfo> vals = new List<ValueInfo>();
                    if (pTemperature)
                        vals.Add(new ValueInfo("inptemp", ApproxValue(Appr, x, y, z), 1));
                    // A node is flagged as top when it lies less than one step below the ground
                    // height of its plan node, or above it.
                    bool onTop = k * dz >= ground[i, j] - dz;
                    // Fixity: x is fixed on the bottom and on both x sides, y on both y sides, z
                    // on the bottom; nodes carry no load.
                    NodeList.Add(NewNode(nodeNum, x, y, z, k == 0 || i == 0 || i == nx, j == 0 || j == ny, k == 0, 0, vals, onTop));
                }
                return idx[i, j, k];
            };

            for (int i = 0; i < nx; i++)
                for (int j = 0; j < ny; j++)
                {
                    // The mean ground of the column decides which cells become elements, as in
                    // GetCubeModels; the break is safe because higher cells only rise further
                    // above the ground.
                    double g = (ground[i, j] + ground[i + 1, j] + ground[i, j + 1] + ground[i + 1, j + 1]) / 4;
                    for (int k = 0; k < nz; k++)
                    {
                        if ((k + 0.5) * dz > g)
                            break;
                        // corner order: 0-3 the upper square, 4-7 the lower one below them
                        List<int> nums = new List<int>()
                        {
                            node(i, j, k + 1), node(i, j + 1, k + 1), node(i + 1, j + 1, k + 1), node(i + 1, j, k + 1),
                            node(i, j, k), node(i, j + 1, k), node(i + 1, j + 1, k), node(i + 1, j, k)
                        };
                        double cx = (i + 0.5) * dx, cy = (j + 0.5) * dy, cz = (k + 0.5) * dz;
                        List<ValueInfo> vals = new List<ValueInfo>();
                        if (pElementValues)
                        {
                            // Value numbers start at 1; a placeholder "inp" of 0 keeps each
                            // element's value list non-empty when no approximation qualifies.
                            int n = 1;
                            foreach (ApproxyInfo a in apprs)
                                vals.Add(new ValueInfo("inp" + a.CharMnemo, ApproxValue(a.approxy, cx, cy, cz), n++));
                            if (vals.Count == 0)
                                vals.Add(new ValueInfo("inp", 0, 1));
                        }
                        elNum++;
                        // An element is on the surface when the cell above it would already lie
                        // above the ground, i.e. it is the top element of its column.
                        ElementList.Add(NewElement(elNum, cx, cy, cz, nums, vals, (k + 1.5) * dz > g));
                    }
                }
        }

        /// <summary>
        /// 2D mesh along the current section: x is the distance along the section, z the height
        /// above the model bottom; quadrilateral elements up to the ground. Nodes carry the values
        /// of the approximations ("inp" + mnemonic), the load of the objects on the surface
        /// ("inpLoad") and, for the thermal analysis, the initial temperature ("inptemp").
        /// With pLight only the geometry is built.
        /// </summary>
        public void PrepareModelForExp2D(bool pLight)
        {
            string msg;
            EnsureData(out msg);
            ElementList.Clear();
            NodeList.Clear();
            LoadList.Clear();
            // Clearing the 3D index marks NodeList as holding a 2D mesh.
            _Mesh3DIdx = null;

            double len = VisData.GetSectionLength(ModelSection, false);
            if (len <= 0)
                return;
            // Unlike the 3D mesh, these counts are not capped. Example: length 100, StepX 2, Depth
            // 30, StepZ 1.5 give nx = 50, nz = 20, dx = 2 and dz = 1.5.
            int nx = Math.Max(1, (int)Math.Round(len / StepX));
            int nz = Math.Max(1, (int)Math.Round(Depth / StepZ));
            double dx = len / nx, dz = Depth / nz;
            _MeshDx = dx; _MeshDz = dz;

            double[] ground = new double[nx + 1];
            int[] topK = new int[nx + 1];
            Point[] plan = new Point[nx + 1];
            for (int i = 0; i <= nx; i++)
            {
                Point p = VisData.GetPointOnSection(i * dx, ModelSection, false);
                plan[i] = p;
                ground[i] = Math.Max(0, Math.Min(Depth, VisData.GetHeight(p.X, p.Y)));
                // first level at or above the ground: the nodes above it are moved onto the ground
                topK[i] = Math.Min(nz, (int)Math.Ceiling(ground[i] / dz - 1e-9));
            }
            _Mesh2DTop = topK;

            List<ApproxyInfo> apprs = ApproxyList.Where(x => x.SrcDataType != null && x.approxy != null).ToList();
            // Temperatures are added for either thermal type, although PerformFeaCalc runs only
            // ClmFeaTherm on this 2D mesh.
            bool therm = FeaType == FeaType.ClmFeaTherm || FeaType == FeaType.ClmFeaTherm3D;
            int[,] idx = new int[nx + 1, nz + 1];
            _Mesh2DIdx = idx;
            int nodeNum = 0, elNum = 0;

            Func<int, int, int> node = (i, k) =>
            {
                // Levels above the column's top are clamped onto it, so all of them map to the
                // single ground node; next to a step in the ground an element can therefore list
                // the same node twice.
                int kk = Math.Min(k, topK[i]);
                if (idx[i, kk] == 0)
                {
                    nodeNum++;
                    idx[i, kk] = nodeNum;
                    // The top node is lowered from its grid level to the ground height itself.
                    double z = Math.Min(kk * dz, ground[i]);
                    bool onTop = kk == topK[i];
                    List<ValueInfo> vals = new List<ValueInfo>();
                    int n = 1;
                    if (!pLight)
                    {
                        foreach (ApproxyInfo a in apprs)
                            vals.Add(new ValueInfo("inp" + a.CharMnemo, ApproxValue(a.approxy, plan[i].X, plan[i].Y, z), n++));
                    }
                    // Only ground nodes carry object load, looked up at their plan point.
                    double load = onTop ? GetObjectLoad(plan[i]) : 0;
                    vals.Add(new ValueInfo("inpLoad", load, n++));
                    if (therm)
                        vals.Add(new ValueInfo("inptemp", pLight ? 0 : ApproxValue(Appr, plan[i].X, plan[i].Y, z), n++));
                    // Node x is the distance along the section and y is 0; x is fixed at both ends
                    // and on the bottom, z on the bottom, and y never.
                    NodeList.Add(NewNode(nodeNum, i * dx, 0, z, i == 0 || i == nx || kk == 0, false, kk == 0, load, vals, onTop));
                }
                return idx[i, kk];
            };

            for (int i = 0; i < nx; i++)
                for (int k = 0; k < nz; k++)
                {
                    // A column stops once the level is at or above both neighbouring tops; while
                    // only one side is below, elements with coinciding corners are still made.
                    if (k >= topK[i] && k >= topK[i + 1])
                        break;
                    List<int> nums = new List<int>() { node(i, k), node(i + 1, k), node(i + 1, k + 1), node(i, k + 1) };
                    double cx = (i + 0.5) * dx;
                    // The element centre height is capped at the mean ground of its two node
                    // columns.
                    double cz = Math.Min((k + 0.5) * dz, (ground[i] + ground[i + 1]) / 2);
                    Point cp = VisData.GetPointOnSection(cx, ModelSection, false);
                    List<ValueInfo> vals = new List<ValueInfo>();
                    int n = 1;
                    if (!pLight)
                    {
                        foreach (ApproxyInfo a in apprs)
                            vals.Add(new ValueInfo("inp" + a.CharMnemo, ApproxValue(a.approxy, cp.X, cp.Y, cz), n++));
                    }
                    // An element is on the surface when its upper level reaches the top of either
                    // node column; only those look up object loads, and each loaded one adds a
                    // load strip from i·dx to (i + 1)·dx along the section.
                    bool onSurface = k + 1 >= topK[i] || k + 1 >= topK[i + 1];
                    double load = onSurface ? GetObjectLoad(cp) : 0;
                    vals.Add(new ValueInfo("inpLoad", load, n++));
                    if (onSurface && load > 0)
                        LoadList.Add(new LoadInfo(i * dx, (i + 1) * dx, load));
                    elNum++;
                    ElementList.Add(NewElement(elNum, cx, 0, cz, nums, vals, onSurface));
                }
        }

        /// <summary>
        /// Load on the ground at a model point: the mean load of the object standing there plus
        /// the current load.
        /// </summary>
        private double GetObjectLoad(Point pModelPoint)
        {
            // The model point is converted back to plan coordinates, the frame of the building
            // polygons; the first containing building wins, so loads of overlapping buildings do
            // not add up.
            Point plan = VisData.DecodeCoordinates2D(pModelPoint);
            foreach (Building b in ObjectList)
            {
                if (b.PlanPolygon != null && b.PlanPolygon.PointInPolygon(plan.X, plan.Y))
                    return b.avgload + Currq;
            }
            return 0;
        }

        private NodeInfo NewNode(int pNum, double x, double y, double z, bool pFixX, bool pFixY, bool pFixZ, double pLoad, List<ValueInfo> pValues, bool pOnSurface)
        {
            // Both mesh builders create their nodes and elements through these two helpers, so
            // they differ only in the arguments passed.
            return new NodeInfo(pNum, x, y, z, pFixX, pFixY, pFixZ, pLoad, pValues, null, pOnSurface, 1, null, true);
        }

        private ElementInfo NewElement(int pNum, double x, double y, double z, List<int> pNodes, List<ValueInfo> pValues, bool pOnSurface)
        {
            return new ElementInfo(pNum, x, y, z, pNodes, pValues, null, pOnSurface, 0, true);
        }

        /// <summary>
        /// Outline of a 2D mesh (x along the section, z up): the lowest and the highest node of
        /// every column of nodes.
        /// </summary>
        public GeoPolygon GetSectionContour(List<NodeInfo> pNodes)
        {
            List<Point> bottom = new List<Point>();
            List<Point> top = new List<Point>();
            if (pNodes != null)
            {
                // Nodes are grouped by x rounded to 6 decimals, so one column's nodes fall
                // together despite tiny floating differences; columns are taken from left to
                // right.
                foreach (var col in pNodes.GroupBy(n => Math.Round(n.X, 6)).OrderBy(g => g.Key))
                {
                    bottom.Add(new Point(col.Key, col.Min(n => n.Z)));
                    top.Add(new Point(col.Key, col.Max(n => n.Z)));
                }
            }
            // The top points are reversed so the outline runs along the bottom from left to right
            // and back along the top. Example: columns at x 0 and 2 spanning z 0–5 and 0–4 give
            // (0,0), (2,0), (2,4), (0,5).
            top.Reverse();
            List<Point> res = bottom.Concat(top).ToList();
            // Fewer than three points, i.e. no nodes or a single column, give a degenerate
            // triangle at the origin.
            if (res.Count < 3)
                res = new List<Point>() { new Point(0, 0), new Point(0, 0), new Point(0, 0) };
            return new GeoPolygon(res.ToArray());
        }

        public GeoPolygon GetSectionContour(FeaData pData)
        {
            // A null FeaData means the current mesh in NodeList.
            return GetSectionContour(pData != null ? pData.NodeList : NodeList);
        }

        /// <summary>
        /// Runs the analysis of FeaType. The mechanical analyses go to their calculators
        /// (FemCalcSmithP63, FemCalcClFeaElastic), which build their own mesh. The 2D and 3D
        /// thermal analyses are computed here (transient heat conduction, explicit finite
        /// differences: the ground surface is held at SurfaceTemperature, the model bottom at its
        /// initial temperature, the sides do not conduct); one result per ThermTimeStep days,
        /// Currq of a result is its time.
        /// </summary>
        public ResultType PerformFeaCalc()
        {
            // Mechanical types are delegated first and return whatever their calculator reports;
            // the lists of this class are not cleared for them.
            FemCalcBase calc = null;
            if (FeaType == FeaType.SmithP63)
                calc = new FemCalcSmithP63(this);
            else if (FeaType == FeaType.ClFeaElastic || FeaType == FeaType.ClFeaSlope || FeaType == FeaType.StabilitySlope)
                calc = new FemCalcClFeaElastic(this);
            if (calc != null)
            {
                calc.PrepareModel(false);
                return calc.PerformFeaCalc();
            }

            // Results of a previous run are dropped before a thermal run.
            FeaDataList.Clear();
            ResultList.Clear();
            VectorList.Clear();
            if (FeaType == FeaType.ClmFeaTherm)
            {
                // An existing 2D mesh in NodeList is reused; otherwise a full 2D mesh with initial
                // temperatures is built.
                if (_Mesh2DIdx == null || NodeList.Count == 0)
                    PrepareModelForExp2D(false);
                return Therm2D() ? ResultType.Res2D : ResultType.ResNone;
            }
            if (FeaType == FeaType.ClmFeaTherm3D)
            {
                // An existing 3D mesh in NodeList is reused; otherwise the 3D mesh with initial
                // temperatures is built.
                if (_Mesh3DIdx == null || NodeList.Count == 0)
                    PrepareModelForExp3DThermo();
                return Therm3D() ? ResultType.Res3D : ResultType.ResNone;
            }
            // Other analysis types, e.g. RigidRibbonElastic, have no calculation here and return
            // ResNone with the result lists cleared.
            return ResultType.ResNone;
        }

        private static double NodeValue(NodeInfo n, string pMnemo)
        {
            // A missing value list or mnemonic reads as 0.
            ValueInfo v = n.values != null ? n.values.FirstOrDefault(x => x.Mnemo == pMnemo) : null;
            return v != null ? v.Value : 0;
        }

        private bool Therm2D()
        {
            int[,] idx = _Mesh2DIdx;
            if (idx == null || NodeList.Count == 0)
                return false;
            int nx = idx.GetLength(0) - 1, nz = idx.GetLength(1) - 1;
            // Temperatures are indexed by node number − 1, which relies on NodeList being in
            // numbering order, as both builders create it.
            double[] t = NodeList.Select(n => NodeValue(n, "inptemp")).ToArray();
            bool[] fixedT = new bool[t.Length];
            // In each column the ground node is held at SurfaceTemperature and the bottom node
            // keeps its initial temperature; where the ground lies at the bottom both are one node
            // and the surface value wins.
            for (int i = 0; i <= nx; i++)
            {
                int top = _Mesh2DTop[i];
                if (idx[i, top] > 0)
                {
                    fixedT[idx[i, top] - 1] = true;
                    t[idx[i, top] - 1] = SurfaceTemperature;
                }
                if (idx[i, 0] > 0)
                    fixedT[idx[i, 0] - 1] = true;
            }
            // A non-positive diffusivity falls back to 0.05.
            double a = ThermalDiffusivity > 0 ? ThermalDiffusivity : 0.05;
            // h is the largest sub-step: a·h·(1/dx² + 1/dz²) = 0.2, below the 0.5 limit of the
            // explicit scheme. Example: a = 0.05 and dx = dz = 1 give h = 2 days, so a 30-day step
            // takes 15 sub-steps.
            double h = 0.2 / a / (1 / (_MeshDx * _MeshDx) + 1 / (_MeshDz * _MeshDz));
            // Positions outside the grid and clamped levels above the ground (index 0) have no
            // node.
            Func<int, int, int> at = (i, k) => (i < 0 || i > nx || k < 0 || k > nz) ? 0 : idx[i, k];

            // At least one result is produced even when ThermStepsCount is zero or negative; each
            // result interval is cut into sub-steps of at most h, the last one possibly shorter.
            for (int step = 1; step <= Math.Max(1, ThermStepsCount); step++)
            {
                double left = Math.Max(ThermTimeStep, 1e-6);
                while (left > 1e-9)
                {
                    double dt = Math.Min(h, left);
                    left -= dt;
                    // Updates read only the old array and write the copy, so every node of a
                    // sub-step uses the same time level.
                    double[] nt = (double[])t.Clone();
                    for (int i = 0; i <= nx; i++)
                        for (int k = 0; k <= nz; k++)
                        {
                            int c = idx[i, k];
                            if (c == 0 || fixedT[c - 1])
                                continue;
                            double tc = t[c - 1];
                            int l = at(i - 1, k), r = at(i + 1, k), d = at(i, k - 1), u = at(i, k + 1);
                            // A missing neighbour takes the centre temperature, so its term
                            // vanishes and no heat crosses that side, i.e. the boundary is
                            // insulated.
                            double tl = l > 0 ? t[l - 1] : tc, tr = r > 0 ? t[r - 1] : tc;
                            double td = d > 0 ? t[d - 1] : tc, tu = u > 0 ? t[u - 1] : tc;
                            // Explicit update T + a·dt·(∂²T/∂x² + ∂²T/∂z²) with central
                            // differences.
                            nt[c - 1] = tc + a * dt * ((tl - 2 * tc + tr) / (_MeshDx * _MeshDx) + (td - 2 * tc + tu) / (_MeshDz * _MeshDz));
                        }
                    t = nt;
                }
                // The result time is the end of the interval, e.g. 30, 60, … days.
                AddThermResult(step * ThermTimeStep, t);
            }
            return true;
        }

        private bool Therm3D()
        {
            int[,,] idx = _Mesh3DIdx;
            if (idx == null || NodeList.Count == 0)
                return false;
            int nx = idx.GetLength(0) - 1, ny = idx.GetLength(1) - 1, nz = idx.GetLength(2) - 1;
            double[] t = NodeList.Select(n => NodeValue(n, "inptemp")).ToArray();
            bool[] fixedT = new bool[t.Length];
            for (int i = 0; i <= nx; i++)
                for (int j = 0; j <= ny; j++)
                {
                    // The top node of a column is its highest existing level; plan nodes used by
                    // no element have no nodes and are skipped.
                    int top = -1;
                    for (int k = nz; k >= 0; k--)
                        if (idx[i, j, k] > 0) { top = k; break; }
                    if (top < 0)
                        continue;
                    fixedT[idx[i, j, top] - 1] = true;
                    t[idx[i, j, top] - 1] = SurfaceTemperature;
                    if (idx[i, j, 0] > 0)
                        fixedT[idx[i, j, 0] - 1] = true;
                }
            double a = ThermalDiffusivity > 0 ? ThermalDiffusivity : 0.05;
            // The factor 0.15 keeps a·dt·(1/dx² + 1/dy² + 1/dz²) below the 0.5 limit in three
            // dimensions; example: a = 0.05 and all spacings 1 give h = 1 day.
            double h = 0.15 / a / (1 / (_MeshDx * _MeshDx) + 1 / (_MeshDy * _MeshDy) + 1 / (_MeshDz * _MeshDz));
            Func<int, int, int, int> at = (i, j, k) => (i < 0 || i > nx || j < 0 || j > ny || k < 0 || k > nz) ? 0 : idx[i, j, k];

            for (int step = 1; step <= Math.Max(1, ThermStepsCount); step++)
            {
                double left = Math.Max(ThermTimeStep, 1e-6);
                while (left > 1e-9)
                {
                    double dt = Math.Min(h, left);
                    left -= dt;
                    double[] nt = (double[])t.Clone();
                    for (int i = 0; i <= nx; i++)
                        for (int j = 0; j <= ny; j++)
                            for (int k = 0; k <= nz; k++)
                            {
                                int c = idx[i, j, k];
                                if (c == 0 || fixedT[c - 1])
                                    continue;
                                double tc = t[c - 1];
                                // Missing neighbours read as the centre temperature, giving
                                // insulated sides as in Therm2D.
                                Func<int, double> tv = (n) => n > 0 ? t[n - 1] : tc;
                                double lap = (tv(at(i - 1, j, k)) - 2 * tc + tv(at(i + 1, j, k))) / (_MeshDx * _MeshDx)
                                           + (tv(at(i, j - 1, k)) - 2 * tc + tv(at(i, j + 1, k))) / (_MeshDy * _MeshDy)
                                           + (tv(at(i, j, k - 1)) - 2 * tc + tv(at(i, j, k + 1))) / (_MeshDz * _MeshDz);
                                nt[c - 1] = tc + a * dt * lap;
                            }
                    t = nt;
                }
                AddThermResult(step * ThermTimeStep, t);
            }
            return true;
        }

        /// <summary>
        /// Result of a thermal step: copies of the nodes with the temperature "temp".
        /// </summary>
        private void AddThermResult(double pTime, double[] pTemp)
        {
            // Each result gets new node objects with copies of the input values, renumbered from
            // 1, plus "temp" rounded to 3 decimals; fixity and loads are not carried over.
            List<NodeInfo> nodes = new List<NodeInfo>();
            for (int n = 0; n < NodeList.Count; n++)
            {
                NodeInfo src = NodeList[n];
                List<ValueInfo> vals = new List<ValueInfo>();
                if (src.values != null)
                    foreach (ValueInfo v in src.values)
                        vals.Add(new ValueInfo(v.Mnemo, v.Value, vals.Count + 1));
                vals.Add(new ValueInfo("temp", Math.Round(pTemp[n], 3), vals.Count + 1));
                nodes.Add(NewNode(src.num, src.X, src.Y, src.Z, false, false, false, 0, vals, false));
            }
            // Currq holds the time of the latest result after a thermal run.
            Currq = pTime;
            // ElementList, LoadList and the other lists are passed as they are; only the nodes are
            // new for each result.
            FeaDataList.Add(new FeaData(pTime, ElementList, nodes, LoadList, ResultList, null, null, VectorList, NPList));
        }

        #endregion

        #region 2D section drawing

        /// <summary>
        /// Section point (distance along the section, absolute elevation) to canvas point.
        /// </summary>
        public Point Plan2Graph(Point pSectionPoint)
        {
            // Canvas y grows downward, so the top of the drawing (NullPointZ + graphHeight) maps
            // to GraphMargin. Example: scale 10, NullPointZ 100, graphHeight 30: elevation 130
            // maps to y 55, elevation 100 to y 355, distance 10 to x 155.
            double sc = _sc2 > 0 ? _sc2 : 1;
            return new Point(GraphMargin + pSectionPoint.X * sc, GraphMargin + (VisData.NullPointZ + graphHeight - pSectionPoint.Y) * sc);
        }

        /// <summary>
        /// Canvas point to section point (distance along the section, absolute elevation).
        /// </summary>
        public Point Graph2Plan(Point pGraphPoint)
        {
            double sc = _sc2 > 0 ? _sc2 : 1;
            // Exact inverse of Plan2Graph with the same scale fallback of 1.
            return new Point((pGraphPoint.X - GraphMargin) / sc, VisData.NullPointZ + graphHeight - (pGraphPoint.Y - GraphMargin) / sc);
        }

        /// <summary>
        /// Canvas point to the distance along the section and the height above the model bottom.
        /// </summary>
        public void GetSectPosByCanv(Point p, out double pX, out double pZ)
        {
            Point s = Graph2Plan(p);
            pX = s.X;
            // The section point's y is an absolute elevation; subtracting NullPointZ gives the
            // height above the model bottom used by the meshes.
            pZ = s.Y - VisData.NullPointZ;
        }

        /// <summary>
        /// Draws the vertical section with the approximated values: colour fill, isolines, ground
        /// line, part without data, test place columns and ground water, axes and title. False
        /// when the section has fewer than two points. pMsg lists the test places without data.
        /// </summary>
        public bool DrawIsoline(Canvas pCanvas, out string pMsg, IsoBarSettings pSet, ModelSection pSection)
        {
            pMsg = "";
            if (pSection == null || pSection.SectionPoints.Count < 2)
                return false;
            EnsureData(out pMsg);
            if (pSet == null)
                pSet = new IsoBarSettings();
            // The section is remembered so BuildGrid later works on the same one.
            _DrawnSection = pSection;

            double len = VisData.GetSectionLength(pSection, true);
            if (len <= 0)
                return false;
            graphWidth = len;
            // The drawing is TopMargin taller than the model, leaving room above the ground for
            // the grid nodes collected below.
            graphHeight = Depth + Math.Max(0, TopMargin);

            // Explicit plan sizes win over canvas sizes from the settings, which win over the
            // canvas's current size; sizes under 300 × 200 are replaced by 1000 × 600.
            double w = pSet.PlanWidth > 0 ? pSet.PlanWidth : (pSet.CanvWidth > 0 ? pSet.CanvWidth : pCanvas.ActualWidth);
            double h = pSet.PlanHeight > 0 ? pSet.PlanHeight : (pSet.CanvHeight > 0 ? pSet.CanvHeight : pCanvas.ActualHeight);
            if (w < 300) w = 1000;
            if (h < 200) h = 600;
            // One scale for both axes: 55 px on the left plus 100 px on the right, 2.5 margins
            // vertically. Example: 1000 × 600 with length 200 and height 35 gives min(845/200,
            // 462.5/35) = 4.225 px per metre.
            _sc2 = Math.Min((w - GraphMargin - 100) / graphWidth, (h - 2.5 * GraphMargin) / graphHeight);
            if (_sc2 <= 0)
                _sc2 = 1;

            // grid of the section, proportional to its sides, about Resolution nodes
            double k1 = graphHeight / graphWidth;
            // The grid keeps the proportions of the drawing with about Resolution nodes, each axis
            // held to 2..300. Example: Resolution 10,000 and k1 = 0.175 give nx = 239 and nz = 42,
            // about 10,038 nodes.
            int nx = Math.Max(2, Math.Min(300, (int)Math.Round(Math.Sqrt(VisData.Resolution / k1))));
            int nz = Math.Max(2, Math.Min(300, (int)Math.Round(nx * k1)));
            // Here nx and nz count nodes, so the spacing divides by nx − 1 and nz − 1, unlike the
            // mesh builders.
            double dx = graphWidth / (nx - 1), dz = graphHeight / (nz - 1);

            Approxy ap = Appr;
            double[] ground = new double[nx];
            double[] dataBottom = new double[nx];
            double[,] val = new double[nx, nz];
            GeomNodesList.Clear();
            for (int i = 0; i < nx; i++)
            {
                Point mp = VisData.GetPointOnSection(i * dx, pSection, true);
                ground[i] = Math.Max(0, Math.Min(Depth, VisData.GetHeight(mp.X, mp.Y)));
                dataBottom[i] = DataBottomAt(mp);
                for (int j = 0; j < nz; j++)
                {
                    double z = j * dz;
                    // Nodes at or below the ground get sampled values; nodes above it get NaN and
                    // become grid points, numbered from 1 column by column.
                    if (z <= ground[i] + 1e-9)
                        val[i, j] = ApproxValue(ap, mp.X, mp.Y, z);
                    else
                    {
                        val[i, j] = double.NaN;
                        Point sp = new Point(i * dx, z + VisData.NullPointZ);
                        GeomNodesList.Add(new GridPoint(Plan2Graph(sp), sp, true) { Id = GeomNodesList.Count + 1 });
                    }
                }
            }

            // The canvas and the tracked node drawing are cleared, so earlier output, including
            // that of ShowGridNode, is gone.
            pCanvas.Children.Clear();
            _GridNodeElements.Clear();
            int W = (int)Math.Ceiling(w), H = (int)Math.Ceiling(h);

            // colour fill of the cells below the ground and above the bottom of the data
            if ((pSet.IsColor || pSet.RasterFill) && ap != null)
            {
                // Cells are rendered off screen into one bitmap instead of thousands of canvas
                // shapes; the bitmap covers the whole drawing at the bottom of the z-order.
                DrawingVisual dv = new DrawingVisual();
                using (DrawingContext dc = dv.RenderOpen())
                {
                    for (int i = 0; i < nx - 1; i++)
                        for (int j = 0; j < nz - 1; j++)
                        {
                            double z0 = j * dz, z1 = (j + 1) * dz;
                            double g0 = ground[i], g1 = ground[i + 1];
                            // Once a cell starts above both ground points, every higher cell of
                            // the column does too, so the column loop stops.
                            if (z0 >= g0 && z0 >= g1)
                                break;
                            // Cells wholly below the data bottom at both ends stay unfilled; the
                            // no-data polygon covers them.
                            if (z1 <= dataBottom[i] && z1 <= dataBottom[i + 1])
                                continue;
                            double t0 = Math.Max(z0, Math.Min(z1, g0)), t1 = Math.Max(z0, Math.Min(z1, g1));
                            double sum = 0;
                            int cnt = 0;
                            // The colour is the mean of the non-NaN corners, so a cell reaching
                            // above the ground uses only its lower corners.
                            foreach (double v in new double[] { val[i, j], val[i + 1, j], val[i, j + 1], val[i + 1, j + 1] })
                                if (!double.IsNaN(v)) { sum += v; cnt++; }
                            if (cnt == 0)
                                continue;
                            Color c = GetColor(sum / cnt, ColorsList);
                            StreamGeometry sg = new StreamGeometry();
                            using (StreamGeometryContext gc = sg.Open())
                            {
                                gc.BeginFigure(SectPoint(i * dx, z0), true, true);
                                gc.LineTo(SectPoint((i + 1) * dx, z0), true, false);
                                gc.LineTo(SectPoint((i + 1) * dx, t1), true, false);
                                gc.LineTo(SectPoint(i * dx, t0), true, false);
                            }
                            sg.Freeze();
                            SolidColorBrush br = new SolidColorBrush(c);
                            // The pen in the fill colour widens each cell by half its thickness,
                            // so neighbouring cells overlap.
                            dc.DrawGeometry(br, new Pen(br, 0.6), sg);
                        }
                }
                // At 96 dpi one bitmap pixel is one device-independent unit, so the image matches
                // canvas coordinates.
                RenderTargetBitmap bmp = new RenderTargetBitmap(W, H, 96, 96, PixelFormats.Pbgra32);
                bmp.Render(dv);
                Image img = new Image() { Source = bmp, Width = W, Height = H, IsHitTestVisible = false };
                Canvas.SetLeft(img, 0);
                Canvas.SetTop(img, 0);
                Panel.SetZIndex(img, 1);
                pCanvas.Children.Add(img);
            }

            // part without data
            failure_area = new GeomLayer();
            for (int i = 0; i < nx; i++)
                failure_area.points.Add(new Point(i * dx, Math.Max(0, Math.Min(ground[i], dataBottom[i]))));
            failure_area.points.Add(new Point(graphWidth, 0));
            failure_area.points.Add(new Point(0, 0));
            // failure_area is recreated on each drawing and keeps section coordinates (distance,
            // height above the bottom), not canvas ones.
            failure_area.area = PolygonArea(failure_area.points);
            failure_area.soil = App.Dict.GetValue("MSG_GRAPHNODATA", "нет данных", false) + "";
            // A data bottom of 0 everywhere gives zero area, and nothing is drawn.
            if (failure_area.area > 1e-6)
            {
                Polygon fa = new Polygon()
                {
                    Fill = new SolidColorBrush(Color.FromArgb(90, 160, 160, 160)),
                    Stroke = Brushes.Gray,
                    StrokeThickness = 0.5,
                    IsHitTestVisible = false
                };
                foreach (Point p in failure_area.points)
                    fa.Points.Add(SectPoint(p.X, p.Y));
                Panel.SetZIndex(fa, 2);
                pCanvas.Children.Add(fa);
            }

            if (pSet.NeedIsolines && ap != null)
                DrawIsolines(pCanvas, val, nx, nz, dx, dz, pSet);

            // ground line and outline of the ground body
            Polyline gl = new Polyline() { Stroke = Brushes.Black, StrokeThickness = 2, IsHitTestVisible = false };
            // path3 outlines the ground body: along the ground, down the right edge, back along
            // the bottom and up the left edge.
            path3 = new Polyline() { Stroke = Brushes.Black, StrokeThickness = 0.5, IsHitTestVisible = false };
            for (int i = 0; i < nx; i++)
            {
                gl.Points.Add(SectPoint(i * dx, ground[i]));
                path3.Points.Add(SectPoint(i * dx, ground[i]));
            }
            path3.Points.Add(SectPoint(graphWidth, 0));
            path3.Points.Add(SectPoint(0, 0));
            path3.Points.Add(SectPoint(0, ground[0]));
            // Z-order of the drawing: fill 1, no-data area 2, isolines 3 and their labels 4,
            // ground 5, test place columns 6–8, axes 9.
            Panel.SetZIndex(gl, 5);
            Panel.SetZIndex(path3, 5);
            pCanvas.Children.Add(path3);
            pCanvas.Children.Add(gl);

            DrawSectionTestPlaces(pCanvas, pSection, pSet);
            DrawSectionAxes(pCanvas);

            if (pSet.NeedTitles || pSet.IsReport)
            {
                string title = "";
                if (Settings.SrcValType != null)
                {
                    title = Settings.SrcValType.Name;
                    if (Settings.SrcValType.unitsName != null && Settings.SrcValType.unitsName != "")
                        title += ", " + Settings.SrcValType.unitsName;
                }
                // The model name, when present, prefixes the value title.
                if (Settings.Model != null && Settings.Model.Name != null)
                    title = Settings.Model.Name + (title != "" ? ": " + title : "");
                TextBlock tb = new TextBlock() { Text = title, FontSize = 14, FontWeight = FontWeights.Bold };
                Canvas.SetLeft(tb, GraphMargin);
                Canvas.SetTop(tb, 8);
                pCanvas.Children.Add(tb);
                // In report mode the legend is drawn on the drawing itself, 90 px left of its
                // right edge.
                if (pSet.IsReport)
                    DrawColorLegend(pCanvas, w - 90, GraphMargin, Settings.SrcValType);
            }

            // The canvas takes the size of the drawing, which differs from its current size when
            // plan or settings sizes were used.
            pCanvas.Width = W;
            pCanvas.Height = H;
            return true;
        }

        /// <summary>
        /// Canvas point of a section point given as distance and height above the model bottom.
        /// </summary>
        private Point SectPoint(double pDist, double pZ)
        {
            // Example: height 5 above a bottom at elevation 100 is drawn at elevation 105.
            return Plan2Graph(new Point(pDist, pZ + VisData.NullPointZ));
        }

        /// <summary>
        /// Height above the model bottom of the bottom of the data at a model point.
        /// </summary>
        private double DataBottomAt(Point pModelPoint)
        {
            // The second data surface is read as the bottom of the data; with fewer than two
            // surfaces or an empty one the bottom is 0, i.e. data everywhere.
            if (VisData.DataSurfaces.Count < 2 || VisData.DataSurfaces[1].TINFaceList.Count == 0)
                return 0;
            Point plan = VisData.DecodeCoordinates2D(pModelPoint);
            // The surface height is absolute, so NullPointZ is subtracted; heights below the model
            // bottom give 0.
            return Math.Max(0, VisData.DataSurfaces[1].GetHeight(plan.X, plan.Y) - VisData.NullPointZ);
        }

        private static double PolygonArea(List<Point> pts)
        {
            // Shoelace formula; the absolute value makes the orientation irrelevant. Example:
            // (0,0), (2,0), (2,2), (0,2) gives 4.
            double a = 0;
            for (int i = 0; i < pts.Count; i++)
            {
                Point p = pts[i], n = pts[(i + 1) % pts.Count];
                a += p.X * n.Y - n.X * p.Y;
            }
            return Math.Abs(a) / 2;
        }

        /// <summary>
        /// Isolines at the borders of the colour bands (marching squares over the grid values).
        /// </summary>
        private void DrawIsolines(Canvas pCanvas, double[,] val, int nx, int nz, double dx, double dz, IsoBarSettings pSet)
        {
            // Levels are the lower bounds of all bands except the lowest, i.e. the borders between
            // bands, each once.
            List<double> levels = ColorsList.OrderBy(x => x.minval).Skip(1).Select(x => x.minval).Distinct().ToList();
            if (levels.Count == 0)
            {
                double min, max;
                GetColorRange(out min, out max);
                // Without bands six levels divide the range into seven equal parts, e.g. 0–14
                // gives 2, 4, … 12.
                for (int i = 1; i < 7; i++)
                    levels.Add(min + (max - min) * i / 7);
            }
            foreach (double lv in levels)
            {
                StreamGeometry sg = new StreamGeometry();
                Point labelAt = new Point();
                double bestLen = -1;
                using (StreamGeometryContext gc = sg.Open())
                {
                    for (int i = 0; i < nx - 1; i++)
                        for (int j = 0; j < nz - 1; j++)
                        {
                            double v00 = val[i, j], v10 = val[i + 1, j], v11 = val[i + 1, j + 1], v01 = val[i, j + 1];
                            // Cells with a corner above the ground are skipped, so isolines stop
                            // below the surface.
                            if (double.IsNaN(v00) || double.IsNaN(v10) || double.IsNaN(v11) || double.IsNaN(v01))
                                continue;
                            List<Point> cross = new List<Point>();
                            AddCross(cross, i * dx, j * dz, v00, (i + 1) * dx, j * dz, v10, lv);
                            AddCross(cross, (i + 1) * dx, j * dz, v10, (i + 1) * dx, (j + 1) * dz, v11, lv);
                            AddCross(cross, (i + 1) * dx, (j + 1) * dz, v11, i * dx, (j + 1) * dz, v01, lv);
                            AddCross(cross, i * dx, (j + 1) * dz, v01, i * dx, j * dz, v00, lv);
                            // Crossings are joined in pairs in edge order; a saddle cell with four
                            // crossings gives two segments.
                            for (int c = 0; c + 1 < cross.Count; c += 2)
                            {
                                Point a = SectPoint(cross[c].X, cross[c].Y), b = SectPoint(cross[c + 1].X, cross[c + 1].Y);
                                gc.BeginFigure(a, false, false);
                                gc.LineTo(b, true, false);
                                double l = (b - a).Length;
                                // The label goes to the midpoint of the longest segment of the
                                // level, where it is most likely to fit.
                                if (l > bestLen)
                                {
                                    bestLen = l;
                                    labelAt = new Point((a.X + b.X) / 2, (a.Y + b.Y) / 2);
                                }
                            }
                        }
                }
                // A level crossing no cell produces neither a path nor a label.
                if (bestLen < 0)
                    continue;
                sg.Freeze();
                System.Windows.Shapes.Path path = new System.Windows.Shapes.Path() { Data = sg, Stroke = Brushes.Black, StrokeThickness = 1, IsHitTestVisible = false };
                Panel.SetZIndex(path, 3);
                pCanvas.Children.Add(path);
                if (pSet.NeedIsolineNums || pSet.NeedIsolineText)
                {
                    TextBlock tb = new TextBlock() { Text = Math.Round(lv, 2).ToString(CultureInfo.CurrentCulture), FontSize = 10, Background = Brushes.White };
                    Canvas.SetLeft(tb, labelAt.X - 8);
                    Canvas.SetTop(tb, labelAt.Y - 7);
                    Panel.SetZIndex(tb, 4);
                    pCanvas.Children.Add(tb);
                }
            }
        }

        private static void AddCross(List<Point> pList, double x0, double z0, double v0, double x1, double z1, double v1, double lv)
        {
            // The half-open test counts a value equal to the level as above it, and guarantees v0
            // ≠ v1, so the division is safe. Example: v0 = 1, v1 = 3, level 2 gives t = 0.5, the
            // edge midpoint.
            if ((v0 < lv && v1 >= lv) || (v0 >= lv && v1 < lv))
            {
                double t = (lv - v0) / (v1 - v0);
                pList.Add(new Point(x0 + (x1 - x0) * t, z0 + (z1 - z0) * t));
            }
        }

        /// <summary>
        /// Columns of the test places of the section (and of those close to it) with their
        /// layers, names and ground water levels.
        /// </summary>
        private void DrawSectionTestPlaces(Canvas pCanvas, ModelSection pSection, IsoBarSettings pSet)
        {
            List<TestPlace> tps = new List<TestPlace>();
            // Test places listed with the section come first, each once.
            foreach (SecTpInfo si in pSection.TPList)
            {
                TestPlace tp = App.prj.GetTestPlace(si.Id);
                if (tp != null && tps.IndexOf(tp) < 0)
                    tps.Add(tp);
            }
            // Example: StepX 5 on a 200 m section gives max(10, 4) = 10 m.
            double near = Math.Max(2 * StepX, graphWidth * 0.02);
            foreach (TestPlace tp in VisData.TestPlaces)
            {
                if (tps.IndexOf(tp) >= 0)
                    continue;
                double off;
                // off is the distance of the place from the section line; only places within that
                // distance are added.
                VisData.GetSectionDistance(VisData.ConvertCoordinates2D(new Point(tp.x, tp.y)), pSection, true, out off);
                if (off <= near)
                    tps.Add(tp);
            }

            double colW = 8;
            foreach (TestPlace tp in tps)
            {
                double off;
                double dist = VisData.GetSectionDistance(VisData.ConvertCoordinates2D(new Point(tp.x, tp.y)), pSection, true, out off);
                Test t = tp.GetTest();
                // The column top is the place's elevation at its distance along the section.
                Point top = Plan2Graph(new Point(dist, tp.z));
                double prev = 0;
                if (t != null && t.layers != null)
                {
                    foreach (Layer l in t.layers.OrderBy(x => x.depth))
                    {
                        if (l.depth <= prev)
                            continue;
                        Point a = Plan2Graph(new Point(dist, tp.z - prev));
                        Point b = Plan2Graph(new Point(dist, tp.z - l.depth));
                        Rectangle r = new Rectangle()
                        {
                            Width = colW,
                            Height = Math.Max(0.5, b.Y - a.Y),
                            Fill = new SolidColorBrush(Helper.getColor(l.color)),
                            Stroke = Brushes.Black,
                            StrokeThickness = 0.3
                        };
                        Canvas.SetLeft(r, a.X - colW / 2);
                        Canvas.SetTop(r, a.Y);
                        Panel.SetZIndex(r, 6);
                        pCanvas.Children.Add(r);
                        prev = l.depth;
                    }
                }
                // The frame spans down to the deeper of the last layer and the test depth.
                double depth = Math.Max(prev, tp.testdepth);
                Point bottom = Plan2Graph(new Point(dist, tp.z - depth));
                Rectangle frame = new Rectangle() { Width = colW, Height = Math.Max(0.5, bottom.Y - top.Y), Stroke = Brushes.Black, StrokeThickness = 1 };
                Canvas.SetLeft(frame, top.X - colW / 2);
                Canvas.SetTop(frame, top.Y);
                Panel.SetZIndex(frame, 7);
                pCanvas.Children.Add(frame);

                if (pSet.NeedTitles || pSet.IsReport)
                {
                    TextBlock tb = new TextBlock() { Text = tp.nm, FontSize = 11 };
                    Canvas.SetLeft(tb, top.X - 10);
                    Canvas.SetTop(tb, top.Y - 18);
                    Panel.SetZIndex(tb, 8);
                    pCanvas.Children.Add(tb);
                }

                // Each ground water level gets a blue line with a downward triangle at its final
                // depth below the collar.
                if (pSet.NeedGroundWaters && t != null && t.groundwaters != null)
                {
                    foreach (GroundWater gw in t.groundwaters)
                    {
                        Point p = Plan2Graph(new Point(dist, tp.z - gw.finaldepth));
                        Line ln = new Line() { X1 = p.X - 14, Y1 = p.Y, X2 = p.X + 14, Y2 = p.Y, Stroke = Brushes.Blue, StrokeThickness = 1.5 };
                        Polygon tri = new Polygon() { Fill = Brushes.Blue };
                        tri.Points.Add(new Point(p.X + 6, p.Y - 8));
                        tri.Points.Add(new Point(p.X + 14, p.Y - 8));
                        tri.Points.Add(new Point(p.X + 10, p.Y));
                        Panel.SetZIndex(ln, 8);
                        Panel.SetZIndex(tri, 8);
                        pCanvas.Children.Add(ln);
                        pCanvas.Children.Add(tri);
                    }
                }
            }
        }

        /// <summary>
        /// Step of the axis ticks: 1, 2 or 5 times a power of ten, about pCount ticks.
        /// </summary>
        private static double NiceStep(double pRange, int pCount)
        {
            // A non-positive range falls back to a step of 1.
            double raw = pRange / Math.Max(1, pCount);
            if (raw <= 0)
                return 1;
            double p = Math.Pow(10, Math.Floor(Math.Log10(raw)));
            double f = raw / p;
            // Example: range 35 with 10 ticks gives raw 3.5, p 1, f 3.5, hence step 5; range 200
            // gives raw 20, p 10, f 2, hence step 20.
            return (f <= 1 ? 1 : f <= 2 ? 2 : f <= 5 ? 5 : 10) * p;
        }

        /// <summary>
        /// Elevation axis on the left and distance axis below the section.
        /// </summary>
        private void DrawSectionAxes(Canvas pCanvas)
        {
            double bottomZ = VisData.NullPointZ, topZ = VisData.NullPointZ + graphHeight;
            Point o = Plan2Graph(new Point(0, bottomZ));
            Point t = Plan2Graph(new Point(0, topZ));
            Point r = Plan2Graph(new Point(graphWidth, bottomZ));
            double off = 8;
            AddAxisLine(pCanvas, o.X - off, o.Y, t.X - off, t.Y);
            AddAxisLine(pCanvas, o.X, o.Y + off, r.X, r.Y + off);

            double sz = NiceStep(graphHeight, 10);
            // Elevation ticks start at the first multiple of the step at or above the bottom, e.g.
            // bottom 103 with step 5 starts at 105.
            for (double z = Math.Ceiling(bottomZ / sz) * sz; z <= topZ + 1e-9; z += sz)
            {
                Point p = Plan2Graph(new Point(0, z));
                AddAxisLine(pCanvas, p.X - off - 5, p.Y, p.X - off, p.Y);
                TextBlock tb = new TextBlock() { Text = Math.Round(z, 2).ToString(CultureInfo.CurrentCulture), FontSize = 10 };
                tb.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                Canvas.SetLeft(tb, p.X - off - 7 - tb.DesiredSize.Width);
                Canvas.SetTop(tb, p.Y - 7);
                pCanvas.Children.Add(tb);
            }
            double sx = NiceStep(graphWidth, 10);
            // Distance ticks start at 0; the 1e-9 keeps a tick that lands exactly on the end after
            // rounding.
            for (double x = 0; x <= graphWidth + 1e-9; x += sx)
            {
                Point p = Plan2Graph(new Point(x, bottomZ));
                AddAxisLine(pCanvas, p.X, p.Y + off, p.X, p.Y + off + 5);
                TextBlock tb = new TextBlock() { Text = Math.Round(x, 2).ToString(CultureInfo.CurrentCulture), FontSize = 10 };
                Canvas.SetLeft(tb, p.X - 6);
                Canvas.SetTop(tb, p.Y + off + 6);
                pCanvas.Children.Add(tb);
            }
            TextBlock zt = new TextBlock() { Text = App.Dict.GetValue("LBL_ZAXIS", "Z", false) + ", " + App.Dict.GetValue("UNT_M", "м", false), FontWeight = FontWeights.Bold, FontSize = 11 };
            Canvas.SetLeft(zt, 4);
            Canvas.SetTop(zt, t.Y - 22);
            pCanvas.Children.Add(zt);
            TextBlock xt = new TextBlock() { Text = App.Dict.GetValue("LBL_XAXIS", "X", false) + ", " + App.Dict.GetValue("UNT_M", "м", false), FontWeight = FontWeights.Bold, FontSize = 11 };
            Canvas.SetLeft(xt, r.X + 6);
            Canvas.SetTop(xt, r.Y + off + 4);
            pCanvas.Children.Add(xt);
        }

        private static void AddAxisLine(Canvas pCanvas, double x1, double y1, double x2, double y2)
        {
            Line l = new Line() { X1 = x1, Y1 = y1, X2 = x2, Y2 = y2, Stroke = Brushes.Black, StrokeThickness = 1 };
            Panel.SetZIndex(l, 9);
            pCanvas.Children.Add(l);
        }

        /// <summary>
        /// Cells of the drawn section (or of the current section) below the ground and above the
        /// bottom of the data, with the values of all approximations at their centres.
        /// </summary>
        public List<SoilLayer> GetGrid(GeoVisualization pVis)
        {
            // The grid is built by the given visualization, or by this one when none is given.
            GeoVisualization vis = pVis ?? this;
            return vis.BuildGrid();
        }

        private List<SoilLayer> BuildGrid()
        {
            List<SoilLayer> res = new List<SoilLayer>();
            // The last drawn section is preferred, so the cells match what DrawIsoline showed.
            ModelSection sect = _DrawnSection ?? ModelSection;
            if (sect == null || sect.SectionPoints.Count < 2)
                return res;
            string msg;
            EnsureData(out msg);
            double len = VisData.GetSectionLength(sect, true);
            if (len <= 0)
                return res;
            // Unlike the drawing, the grid covers only the model height, without TopMargin, and is
            // capped at 150 cells per axis.
            double height = Depth;
            double k1 = height / len;
            int nx = Math.Max(1, Math.Min(150, (int)Math.Round(Math.Sqrt(VisData.Resolution / k1))));
            int nz = Math.Max(1, Math.Min(150, (int)Math.Round(nx * k1)));
            double dx = len / nx, dz = height / nz;

            double[] ground = new double[nx + 1];
            double[] bottom = new double[nx + 1];
            for (int i = 0; i <= nx; i++)
            {
                Point mp = VisData.GetPointOnSection(i * dx, sect, true);
                ground[i] = Math.Max(0, Math.Min(Depth, VisData.GetHeight(mp.X, mp.Y)));
                bottom[i] = DataBottomAt(mp);
            }

            int id = 0;
            for (int i = 0; i < nx; i++)
                for (int k = 0; k < nz; k++)
                {
                    double z0 = k * dz, z1 = (k + 1) * dz;
                    double g0 = ground[i], g1 = ground[i + 1];
                    // The centre height lies halfway between the cell bottom and its top clipped
                    // to the mean ground, e.g. z 4–6 under ground 5 gives 4.5.
                    double cz = (z0 + Math.Min(z1, (g0 + g1) / 2)) / 2;
                    // A cell starting at or above the mean ground ends the column, since higher
                    // cells lie higher still.
                    if (z0 >= (g0 + g1) / 2)
                        break;
                    // Cells wholly below the mean data bottom are skipped but the column goes on
                    // upward.
                    if (z1 <= (bottom[i] + bottom[i + 1]) / 2)
                        continue;
                    double cx = (i + 0.5) * dx;
                    Point mp = VisData.GetPointOnSection(cx, sect, true);
                    SoilLayer sl = new SoilLayer();
                    sl.id = ++id;
                    sl.points = new List<Point>()
                    {
                        new Point(i * dx, z0), new Point((i + 1) * dx, z0),
                        new Point((i + 1) * dx, Math.Max(z0, Math.Min(z1, g1))), new Point(i * dx, Math.Max(z0, Math.Min(z1, g0)))
                    };
                    sl.center = new Point(cx, cz);
                    sl.X = cx;
                    sl.Y = cz;
                    int n = 0;
                    // Every approximation adds a value, numbered from 0 in list order and sampled
                    // at the cell centre.
                    foreach (ApproxyInfo a in ApproxyList)
                    {
                        sl.values.Add(new SlopeValueType()
                        {
                            id = n++,
                            name = a.SrcDataType != null ? a.SrcDataType.Name : "",
                            mnemo = a.SrcDataType != null ? a.SrcDataType.mnemo : "",
                            value = ApproxValue(a.approxy, mp.X, mp.Y, cz)
                        });
                    }
                    if (sl.values.Count > 0)
                    {
                        // The first value, the source value, sets the cell value and its colour,
                        // converted to a System.Drawing colour.
                        sl.value = sl.values[0].value;
                        Color c = GetColor(sl.value, ColorsList);
                        sl.color = System.Drawing.Color.FromArgb(c.A, c.R, c.G, c.B);
                    }
                    // The soil name is set only when an approximation with the mnemonic CHR_IC
                    // exists.
                    SlopeValueType ic = sl.values.FirstOrDefault(x => x.mnemo == "CHR_IC");
                    if (ic != null)
                        sl.soil = App.Dict.GetValue(SoilByIc(ic.value), "", false) + "";
                    sl.water = IsUnderWater(mp, cz);
                    res.Add(sl);
                }
            return res;
        }

        /// <summary>
        /// Soil type key of a soil behaviour type index Ic (Robertson bands).
        /// </summary>
        private static string SoilByIc(double pIc)
        {
            // Bounds are exclusive, so a value equal to a threshold takes the lower band: 2.6
            // gives ST_SAND_MIXTURE, 2.3 too, 3.0 gives ST_CLAY.
            if (pIc > 3.6) return "ST_SOIL_TO_CLAY_ELASTIC";
            if (pIc > 2.95) return "ST_CLAY";
            if (pIc > 2.6) return "ST_SILT_MIXTURE";
            if (pIc > 2.05) return "ST_SAND_MIXTURE";
            if (pIc > 1.31) return "ST_SAND";
            return "ST_DENSE_TO_GRAVELLY_SAND";
        }

        /// <summary>
        /// Whether a model point (height above the model bottom) lies between a water level and
        /// the bottom of its water-bearing zone.
        /// </summary>
        private bool IsUnderWater(Point pModelPoint, double pZ)
        {
            Point plan = VisData.DecodeCoordinates2D(pModelPoint);
            double z = pZ + VisData.NullPointZ;
            // Surfaces come in pairs: water level at even indices, bottom of its zone at the next
            // one; an unpaired last surface is ignored, and pairs with an empty level surface are
            // skipped.
            for (int i = 0; i + 1 < VisData.GWSurfaces.Count; i += 2)
            {
                if (VisData.GWSurfaces[i].TINFaceList.Count == 0)
                    continue;
                double top = VisData.GWSurfaces[i].GetHeight(plan);
                double bottom = VisData.GWSurfaces[i + 1].GetHeight(plan);
                if (z <= top && z >= bottom)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Draws the nodes of GeomNodesList (selected nodes red when pColors) and the grid lines
        /// through them; the previous drawing of the nodes is removed.
        /// </summary>
        public void ShowGridNode(Canvas pCanvas, bool pGrid, bool pNodes, bool pColors)
        {
            // Only elements this method added are removed; other children of the canvas stay.
            foreach (UIElement el in _GridNodeElements)
                pCanvas.Children.Remove(el);
            _GridNodeElements.Clear();
            if (GeomNodesList == null || GeomNodesList.Count == 0)
                return;

            // Canvas positions are recomputed from the section points, since the scale may have
            // changed after the nodes were collected.
            foreach (GridPoint gp in GeomNodesList)
                gp.GraphPoint = Plan2Graph(gp.SectionPoint);

            if (pGrid)
            {
                double minX = GeomNodesList.Min(x => x.GraphPoint.X), maxX = GeomNodesList.Max(x => x.GraphPoint.X);
                double minY = GeomNodesList.Min(x => x.GraphPoint.Y), maxY = GeomNodesList.Max(x => x.GraphPoint.Y);
                // One line per distinct rounded canvas x and y, each spanning the extent of all
                // nodes.
                foreach (double gx in GeomNodesList.Select(x => Math.Round(x.GraphPoint.X, 2)).Distinct())
                    AddGridElement(pCanvas, new Line() { X1 = gx, Y1 = minY, X2 = gx, Y2 = maxY, Stroke = Brushes.Gray, StrokeThickness = 0.3 });
                foreach (double gy in GeomNodesList.Select(x => Math.Round(x.GraphPoint.Y, 2)).Distinct())
                    AddGridElement(pCanvas, new Line() { X1 = minX, Y1 = gy, X2 = maxX, Y2 = gy, Stroke = Brushes.Gray, StrokeThickness = 0.3 });
            }
            if (pNodes)
            {
                foreach (GridPoint gp in GeomNodesList)
                {
                    // With pColors selected nodes are red and the others grey; otherwise all nodes
                    // are black.
                    Brush br = pColors ? (gp.IsSelect ? Brushes.Red : Brushes.Gray) : Brushes.Black;
                    Ellipse el = new Ellipse() { Width = 3, Height = 3, Fill = br };
                    Canvas.SetLeft(el, gp.GraphPoint.X - 1.5);
                    Canvas.SetTop(el, gp.GraphPoint.Y - 1.5);
                    AddGridElement(pCanvas, el);
                }
            }
        }

        private void AddGridElement(Canvas pCanvas, UIElement pEl)
        {
            // Tracked and placed on top (z 14), so the next call can remove exactly these
            // elements.
            pEl.IsHitTestVisible = false;
            Panel.SetZIndex(pEl, 14);
            pCanvas.Children.Add(pEl);
            _GridNodeElements.Add(pEl);
        }

        /// <summary>
        /// Legend of the section: colour bands of the approximation pIndex, the scale bar, and
        /// with pIsoline the colour intervals of the stability factors (and its range over the
        /// given slip surfaces).
        /// </summary>
        public void ShowScale(Canvas pCanvas, double pScale, bool pIsoline, List<Gradient> pGradients, int pIndex, List<GeomSection> pSections = null)
        {
            pCanvas.Children.Clear();
            // The legend starts at 85 % of the canvas width plus 20, using a width of 974 before
            // the canvas has been laid out.
            double x = 20 + (pCanvas.ActualWidth > 0 ? pCanvas.ActualWidth : 974) * 0.85;
            double y = 20;
            // An index outside the approximation list falls back to the source value of the
            // settings.
            IGeoModelSrcData src = (pIndex >= 0 && pIndex < ApproxyList.Count) ? ApproxyList[pIndex].SrcDataType : Settings.SrcValType;
            y = DrawColorLegend(pCanvas, x, y, src, pIndex);

            // one metre at the current scale
            double l = (_sc2 > 0 ? _sc2 : 1) * (pScale > 0 ? pScale : 1);
            // The bar is one metre at the drawing scale times pScale; example: scale 4.225 and
            // pScale 2 give a bar of 8.45 px.
            y += 15;
            TextBlock mt = new TextBlock() { Text = "1 " + App.Dict.GetValue("UNT_M", "м", false), FontSize = 12 };
            Canvas.SetLeft(mt, x);
            Canvas.SetTop(mt, y);
            pCanvas.Children.Add(mt);
            y += 20;
            pCanvas.Children.Add(new Line() { X1 = x, Y1 = y, X2 = x + l, Y2 = y, Stroke = Brushes.Black, StrokeThickness = 2 });
            pCanvas.Children.Add(new Line() { X1 = x, Y1 = y - 3, X2 = x, Y2 = y + 3, Stroke = Brushes.Black, StrokeThickness = 2 });
            pCanvas.Children.Add(new Line() { X1 = x + l, Y1 = y - 3, X2 = x + l, Y2 = y + 3, Stroke = Brushes.Black, StrokeThickness = 2 });

            if (pIsoline && pGradients != null && pGradients.Count > 0)
            {
                y += 20;
                TextBlock kt = new TextBlock() { Text = App.Dict.GetValue("LBL_KU", "Ku", false) + "", FontSize = 14 };
                Canvas.SetLeft(kt, x);
                Canvas.SetTop(kt, y);
                pCanvas.Children.Add(kt);
                y += 25;
                // Stability intervals are listed from the highest lower bound down, each with its
                // message when one is set.
                foreach (Gradient g in pGradients.OrderByDescending(gg => gg.MinValue))
                {
                    Rectangle r = new Rectangle() { Width = 20, Height = 20, Fill = new SolidColorBrush(g.Color), Stroke = Brushes.Black, StrokeThickness = 0.5 };
                    Canvas.SetLeft(r, x);
                    Canvas.SetTop(r, y);
                    pCanvas.Children.Add(r);
                    string txt = Math.Round(g.MinValue, 2) + " – " + Math.Round(g.MaxValue, 2);
                    if (g.Msg != null && g.Msg != "")
                        txt += " " + g.Msg;
                    TextBlock tb = new TextBlock() { Text = txt, FontSize = 12 };
                    Canvas.SetLeft(tb, x + 25);
                    Canvas.SetTop(tb, y + 2);
                    pCanvas.Children.Add(tb);
                    y += 20;
                }
                if (pSections != null && pSections.Count > 0)
                {
                    y += 10;
                    // The overall minimum and maximum stability factor of the given slip surfaces,
                    // rounded to 3 decimals.
                    TextBlock st = new TextBlock()
                    {
                        Text = "Kmin = " + Math.Round(pSections.Min(s => s.Kf), 3) + Environment.NewLine + "Kmax = " + Math.Round(pSections.Max(s => s.Kf), 3),
                        FontSize = 12
                    };
                    Canvas.SetLeft(st, x);
                    Canvas.SetTop(st, y);
                    pCanvas.Children.Add(st);
                }
            }
        }

        /// <summary>
        /// Title and colour bands (highest on top); returns the y below the legend.
        /// </summary>
        private double DrawColorLegend(Canvas pCanvas, double x, double y, IGeoModelSrcData pSrc, int pIndex = 0)
        {
            string title = "";
            if (pSrc != null)
            {
                title = pSrc.Name;
                if (pSrc.unitsName != null && pSrc.unitsName != "")
                    title += ", " + pSrc.unitsName;
            }
            TextBlock tt = new TextBlock() { Text = title, FontSize = 14 };
            tt.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            // The title is right-aligned to x + 25 unless it is wider than x, then it starts at
            // 25. Example: x = 850 and width 120 give left 755.
            Canvas.SetLeft(tt, x + 25 - Math.Min(tt.DesiredSize.Width, x));
            Canvas.SetTop(tt, y);
            pCanvas.Children.Add(tt);
            y += 30;
            // The bands belong to the source value; other approximations get a ramp over their data.
            if (pIndex == 0 || pIndex >= ApproxyList.Count)
            {
                // Bands are listed from the highest down, each labelled with its lower bound.
                foreach (GeometrizationColor gc in ColorsList.OrderByDescending(c => c.minval))
                {
                    Rectangle r = new Rectangle() { Width = 20, Height = 20, Fill = new SolidColorBrush(gc.clr), Stroke = Brushes.Black, StrokeThickness = 0.5 };
                    Canvas.SetLeft(r, x);
                    Canvas.SetTop(r, y);
                    pCanvas.Children.Add(r);
                    TextBlock tb = new TextBlock() { Text = Math.Round(gc.MinVal, 2).ToString(CultureInfo.CurrentCulture), FontSize = 12 };
                    Canvas.SetLeft(tb, x + 25);
                    Canvas.SetTop(tb, y + 2);
                    pCanvas.Children.Add(tb);
                    y += 20;
                }
            }
            else
            {
                // Other approximations get 11 swatches from their data maximum down to the
                // minimum, 0–1 when there is no data.
                List<ApproxyEntry> data = ApproxyList[pIndex].approxy != null ? ApproxyList[pIndex].approxy.dataEntries : null;
                double min = 0, max = 1;
                if (data != null && data.Count > 0)
                {
                    min = data.Min(d => d.val);
                    max = data.Max(d => d.val);
                }
                for (int i = 10; i >= 0; i--)
                {
                    double v = min + (max - min) * i / 10;
                    Rectangle r = new Rectangle() { Width = 20, Height = 20, Fill = new SolidColorBrush(GeoUtils.GetMColor(v, min, max)), Stroke = Brushes.Black, StrokeThickness = 0.5 };
                    Canvas.SetLeft(r, x);
                    Canvas.SetTop(r, y);
                    pCanvas.Children.Add(r);
                    TextBlock tb = new TextBlock() { Text = Math.Round(v, 2).ToString(CultureInfo.CurrentCulture), FontSize = 12 };
                    Canvas.SetLeft(tb, x + 25);
                    Canvas.SetTop(tb, y + 2);
                    pCanvas.Children.Add(tb);
                    y += 20;
                }
            }
            // The returned y lets callers continue below the legend.
            return y;
        }

        #endregion
    }
}
