using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using DBUtil;
using dorvatra.common;
using dorvatra.models;

namespace dorvatra
{
    /// <summary>
    /// The program: its settings, the database, the language, the licence, the reference lists
    /// and tables every window reads, the main window and the open project. Main runs the WPF
    /// application. App itself derives from no WPF type and holds none in its fields, so that the
    /// program's classes also load where WPF does not run (the tests under Mono).
    /// </summary>
    public static class App
    {
        public static IniFile ini { get; set; }
        public static string lng { get; set; }
        public static Db db { get; set; }
        public static int idLng { get; set; }
        /// <summary>
        /// 1 lets the user import and export the dictionary and see all user correlations.
        /// </summary>
        public static int adm { get; set; }
        public static AppDictionary Dict { get; set; }
        public static LicenseInfo LicInfo { get; set; }
        private static object mainWindow;
        public static MainWindow mainWnd { get { return (MainWindow)mainWindow; } set { mainWindow = value; } }
        public static string MainTitle { get; set; }
        public static string AppVer { get; set; }

        public static Projects prj { get; set; }
        public static int idPrj { get; set; }
        /// <summary>
        /// Mercator X and Y of the open project's origin.
        /// </summary>
        public static double prjX { get; set; }
        public static double prjY { get; set; }

        /// <summary>
        /// Plan metres per canvas pixel, and the canvas height that flips the plan's Y axis.
        /// </summary>
        public static double RasterRes { get; set; } = 0.05;
        public static double CanvHeight { get; set; } = 10000;
        public static double LineThickness { get; set; } = 1;
        public static string TestPlaceSize { get; set; } = "10";
        public static string PlanCornerSize { get; set; } = "6";
        public static string PlanLineThickness { get; set; } = "1";
        public static string PlanCorneThickness { get; set; } = "1";
        private static string planLineColor = "255|0|0|255";
        private static string planCornerColor = "255|255|0|0";
        public static Color PlanLineColor { get { return Helper.getColor(planLineColor); } }
        public static Color PlanCornerColor { get { return Helper.getColor(planCornerColor); } }
        public static bool ShowSurfaceGrid { get; set; }
        public static double MinLayerThickness { get; set; }
        public static int SelectedManual { get; set; } = -1;

        public static CalcSettlementsList CSSettings { get; set; }
        public static RepSettings RepSet { get; set; }
        public static RegOptions regOptions { get; set; }
        public static SoilTypesList soiltypes { get; set; }
        public static Paramtypes ParamtypeList { get; set; }
        public static Chartypes ChartypeList { get; set; }
        public static Dictionary<string, int> ParamTypes { get; set; }
        public static Dictionary<int, string> ParamTypes2 { get; set; }
        public static Dictionary<string, int> CharTypes { get; set; }
        public static Dictionary<int, string> CharTypes2 { get; set; }
        public static List<Unit> UnitList { get; set; }
        public static Units units { get; set; }
        public static EquipTypes ETList { get; set; }
        /// <summary>
        /// Equipment names by equipment id.
        /// </summary>
        public static Dictionary<int, string> EqTypes { get; set; }
        public static SoilTypeClasses STCList { get; set; }
        /// <summary>
        /// SPT correction factors offered by the import window: hammer energy, borehole
        /// diameter, sampler and rod length.
        /// </summary>
        public static IEnumerable CeList { get; set; }
        public static IEnumerable CbList { get; set; }
        public static IEnumerable CsList { get; set; }
        public static IEnumerable CrList { get; set; }
        public static Dictionary<int, double> Foundationtypes { get; set; }
        /// <summary>
        /// Longitude degree corrections by latitude, ascending; Coordinates.GetK falls back to its
        /// linear estimate where this has no entries around a latitude.
        /// </summary>
        public static List<KeyValuePair<double, double>> latconv { get; set; } = new List<KeyValuePair<double, double>>();
        public static List<ApproxyVariogramType> approxyVariogramList { get; set; }

        public static TableI2 I2 { get; set; }
        public static TableI3 I3 { get; set; }
        public static TableI4 I4 { get; set; }
        public static TableI5 I5 { get; set; }
        public static TableI7 I7 { get; set; }
        public static TableT58 T58 { get; set; }
        public static FTable fTable { get; set; }
        public static DWTable dwTable { get; set; }
        public static TableChTehHoulsby Ch { get; set; }
        public static List<DynamicTestK1> TableK1 { get; set; }
        public static List<DynamicTestK2> TableK2 { get; set; }
        public static TableKp TableKp { get; set; }
        public static TableGostSoiltypes TableGostSoiltypes { get; set; }
        public static TableMinDepthRegionData TableMinDepthRegionData { get; set; }
        public static TablePeck57 TablePeck57 { get; set; }
        public static TablePeck58 TablePeck58 { get; set; }
        public static TablePileSP24710Lab TablePileSP24710Lab { get; set; }
        public static TablePileSP2472Lab TablePileSP2472Lab { get; set; }
        public static TablePileSP2473Lab TablePileSP2473Lab { get; set; }
        public static TablePileSP2477Lab TablePileSP2477Lab { get; set; }
        public static TablePileSP24T716 TablePileSP24T716 { get; set; }
        public static TablePileSP24T717 TablePileSP24T717 { get; set; }
        public static TableShallowMeyerhof TableShallowMeyerhof { get; set; }
        public static TableShallowSP22 TableShallowSP22 { get; set; }
        public static TableShallowTerzaghi TableShallowTerzaghi { get; set; }
        public static TableSoilResistSP22T54 TableSoilResistSP22T54 { get; set; }
        public static TableSoilResistanceSP22T55 TableSoilResistanceSP22T55 { get; set; }
        public static TableTokimatsu TableTokimatsu { get; set; }
        public static TableReportFEM TableReportFEM { get; set; }
        public static PileReportData PileReportData;
        public static GaussianFieldReportData GaussianFieldReportData;

        /// <summary>
        /// Reads the settings, opens the database, loads the language, the licence and the
        /// reference data, shows the main window and opens the last project.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            Application app = new Application();
            app.ShutdownMode = ShutdownMode.OnMainWindowClose;
            app.DispatcherUnhandledException += (s, args) => Diagnostics.InitiateReportProcedure_FatalError(args.Exception);
            AppDomain.CurrentDomain.UnhandledException += (s, args) => Diagnostics.InitiateReportProcedure_FatalError((Exception)args.ExceptionObject);
            AppVer = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            MainTitle = "dorvatra " + AppVer;
            Init(new IniFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "dorvatra.ini")));
            InitLicence();
            LoadDisplaySettings();
            LoadReferenceData();

            mainWnd = new MainWindow();
            mainWnd.Show();
            object last = db.GetOneIdP("select first 1 id from projects order by date_update desc", null, false, false);
            if (last != null && last.ToString() != "")
            {
                changeProject(Helper.getInt(last), 0, 0, 1);
            }
            app.Run(mainWnd);
        }

        /// <summary>
        /// The start's data path up to the dictionary: settings, language, database, language id
        /// and translations. The database path, user, password and server type come from the
        /// [Common] section of the ini file (DbPath, DbUser, DbPassword, DbServerType); without a
        /// DbPath the path in the application setting FBD is used.
        /// </summary>
        public static void Init(IniFile pIni)
        {
            ini = pIni;
            lng = ini.Read("Common", "Language", "ru-RU");
            string path = ini.Read("Common", "DbPath", "");
            if (path == "")
            {
                foreach (string part in dorvatra.Properties.Settings.Default.FBD.Split(';'))
                {
                    if (part.Trim().StartsWith("dbname=", StringComparison.OrdinalIgnoreCase))
                    {
                        path = part.Trim().Substring(7);
                    }
                }
            }
            db = new Db(path, Helper.getInt(ini.Read("Common", "Trace", "0")), ini.Read("Common", "DbUser", "SYSDBA"),
                ini.Read("Common", "DbPassword", "masterkey"), Helper.getInt(ini.Read("Common", "DbServerType", "0")));
            idLng = Helper.getInt(db.GetOneIdP("select id from languages where locale = @p1", new object[] { lng }, false, false));
            adm = Helper.getInt(ini.Read("Common", "Admin", "0"));
            Dict = new AppDictionary(db, idLng);
        }

        /// <summary>
        /// The licence, read from the licence folder (made here, so that a first start finds
        /// it); the licence server's address is the ini setting AuthUrl.
        /// </summary>
        public static void InitLicence()
        {
            Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "JalrovanField"));
            LicInfo = new LicenseInfo(ini.Read("Common", "AuthUrl", "http://127.0.0.1:8080/auth"));
        }

        /// <summary>
        /// The display settings of the plan, from table SETTINGS.
        /// </summary>
        public static void LoadDisplaySettings()
        {
            object v = Settings.Read(Define.SET_LINETHICKNESS);
            if (v != null)
            {
                LineThickness = Helper.getDbl(v);
                PlanLineThickness = v.ToString();
            }
            v = Settings.Read(Define.SET_CORNER_MARKERS_SIZE);
            if (v != null)
            {
                PlanCornerSize = v.ToString();
            }
            v = Settings.Read(Define.SET_CORNER_MARKERS_COLOR);
            if (v != null)
            {
                planCornerColor = Helper.getColorStr((Color)v);
            }
            v = Settings.Read(Define.SET_LAYER_THICKNESS);
            if (v != null)
            {
                MinLayerThickness = Helper.getDbl(v);
            }
        }

        /// <summary>
        /// The lists and reference tables that the windows read.
        /// </summary>
        public static void LoadReferenceData()
        {
            CSSettings = new CalcSettlementsList();
            regOptions = new RegOptions();
            soiltypes = new SoilTypesList();
            STCList = new SoilTypeClasses();
            ParamtypeList = new Paramtypes();
            ChartypeList = new Chartypes();
            ParamTypes = new Dictionary<string, int>();
            ParamTypes2 = new Dictionary<int, string>();
            foreach (DataRow dr in db.OpenSQLP("select id, nm from paramtypes", null, false, true).Data.Rows)
            {
                ParamTypes[dr["nm"].ToString()] = Helper.getInt(dr["id"]);
                ParamTypes2[Helper.getInt(dr["id"])] = dr["nm"].ToString();
            }
            CharTypes = new Dictionary<string, int>();
            CharTypes2 = new Dictionary<int, string>();
            foreach (DataRow dr in db.OpenSQLP("select id, nm from chartypes", null, false, true).Data.Rows)
            {
                CharTypes[dr["nm"].ToString()] = Helper.getInt(dr["id"]);
                CharTypes2[Helper.getInt(dr["id"])] = dr["nm"].ToString();
            }
            units = new Units();
            UnitList = units.items;
            update_eqtypes();
            Foundationtypes = new Dictionary<int, double>();
            foreach (DataRow dr in db.OpenSQLP("select id, def_tens_ratio from foundationtypes", null, false, true).Data.Rows)
            {
                Foundationtypes[Helper.getInt(dr["id"])] = Helper.getDbl(dr["def_tens_ratio"]);
            }
            CeList = new List<double> { 0.5, 0.6, 0.7, 0.8, 0.9, 1.0, 1.1, 1.2, 1.3 };
            CbList = new List<double> { 1.0, 1.05, 1.15 };
            CsList = new List<double> { 1.0, 1.1, 1.2, 1.3 };
            CrList = new List<double> { 0.75, 0.8, 0.85, 0.95, 1.0 };
            approxyVariogramList = new List<ApproxyVariogramType>();
            foreach (KeyValuePair<int, string> vt in new Dictionary<int, string> { { 0, "APPR_VARTYPE_SPHERICAL" }, { 1, "APPR_VARTYPE_EXPONENTIAL" }, { 2, "APPR_VARTYPE_GAUSSIAN" },
                { 4, "APPR_VARTYPE_QUADRATIC" }, { 5, "APPR_VARTYPE_CIRCULAR" }, { 6, "APPR_VARTYPE_POWER" } })
            {
                approxyVariogramList.Add(new ApproxyVariogramType(vt.Key, Dict.GetValue(vt.Value, ""), 0, 1, 1, 1, 1, 0, 0));
            }

            I2 = new TableI2();
            I3 = new TableI3();
            I4 = new TableI4();
            I5 = new TableI5();
            I7 = new TableI7();
            T58 = new TableT58();
            fTable = new FTable();
            dwTable = new DWTable();
            Ch = new TableChTehHoulsby();
            TableK1 = new List<DynamicTestK1>();
            foreach (DataRow dr in db.OpenSQLP("select mindepth, maxdepth, eqtype, k1 from dynamictest_k1 order by mindepth", null, false, true).Data.Rows)
            {
                TableK1.Add(new DynamicTestK1(Helper.getDbl(dr["mindepth"]), Helper.getDbl(dr["maxdepth"]), Helper.getInt(dr["eqtype"]), Helper.getDbl(dr["k1"])));
            }
            TableK2 = new List<DynamicTestK2>();
            foreach (DataRow dr in db.OpenSQLP("select mindepth, maxdepth, soiltypeclass, k2 from dynamictest_k2 order by mindepth", null, false, true).Data.Rows)
            {
                TableK2.Add(new DynamicTestK2(Helper.getDbl(dr["mindepth"]), Helper.getDbl(dr["maxdepth"]), Helper.getInt(dr["soiltypeclass"]), Helper.getDbl(dr["k2"])));
            }
            TableKp = new TableKp();
            TableGostSoiltypes = new TableGostSoiltypes();
            TableMinDepthRegionData = new TableMinDepthRegionData();
            TablePeck57 = new TablePeck57();
            TablePeck58 = new TablePeck58();
            TablePileSP24710Lab = new TablePileSP24710Lab();
            TablePileSP2472Lab = new TablePileSP2472Lab();
            TablePileSP2473Lab = new TablePileSP2473Lab();
            TablePileSP2477Lab = new TablePileSP2477Lab();
            TablePileSP24T716 = new TablePileSP24T716();
            TablePileSP24T717 = new TablePileSP24T717();
            TableShallowMeyerhof = new TableShallowMeyerhof();
            TableShallowSP22 = new TableShallowSP22();
            TableShallowTerzaghi = new TableShallowTerzaghi();
            TableSoilResistSP22T54 = new TableSoilResistSP22T54();
            TableSoilResistanceSP22T55 = new TableSoilResistanceSP22T55();
            TableTokimatsu = new TableTokimatsu();
            TableReportFEM = new TableReportFEM();
        }

        /// <summary>
        /// Reloads the equipment types and the equipment names after equipment changed.
        /// </summary>
        public static void update_eqtypes()
        {
            ETList = new EquipTypes();
            EqTypes = new Dictionary<int, string>();
            foreach (DataRow dr in db.OpenSQLP("select id, nm from equipment", null, false, true).Data.Rows)
            {
                EqTypes[Helper.getInt(dr["id"])] = dr["nm"].ToString();
            }
        }

        /// <summary>
        /// Opens project id: its origin becomes the plan's origin, the plan is drawn anew and the
        /// view is put at x, y with the given scale.
        /// </summary>
        public static void changeProject(int id, double x, double y, double scale)
        {
            prjX = 0;
            prjY = 0;
            prj = Projects.Select(id);
            idPrj = prj.id;
            prjX = prj.coords.X;
            prjY = prj.coords.Y;
            if (mainWnd != null)
            {
                mainWnd.PlanCanvas.update_plan(prj);
                ZoomBorder border = mainWnd.PlanCanvas.Parent as ZoomBorder;
                if (border != null)
                {
                    border.Reset(scale, x, y);
                }
            }
        }

        /// <summary>
        /// The soil property of a geo model by its short name: a parameter type, else a
        /// characteristic type; null when neither has it.
        /// </summary>
        public static IGeoModelSrcData GetModelSrcData(string nm)
        {
            IGeoModelSrcData res = ParamtypeList.geomItems.FirstOrDefault(p => p.nm == nm);
            if (res == null)
            {
                res = ChartypeList.geomItems.FirstOrDefault(c => c.nm == nm);
            }
            return res;
        }

        /// <summary>
        /// Opens a page of the user manual (0) or of the theory manual (1) from the program's doc
        /// folder; a page starting with '#' is an anchor in the manual's index.
        /// </summary>
        public static void OpenHelp(string page = "", int manual = 0)
        {
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "doc", manual == 1 ? "theory" : "user");
            string file = page.StartsWith("#") || page == "" ? Path.Combine(dir, "index.html") : Path.Combine(dir, page + ".html");
            string anchor = page.StartsWith("#") ? page : "";
            if (!File.Exists(file))
            {
                MessageBox.Show(file);
                return;
            }
            Process.Start(new ProcessStartInfo(new Uri(file).AbsoluteUri + anchor) { UseShellExecute = true });
        }
    }
}
