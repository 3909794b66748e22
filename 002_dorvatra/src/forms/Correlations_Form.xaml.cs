/*
 * Shows per-layer values of a chosen characteristic for one test place as a DataGrid and depth
 * charts. The constructor loads tst and tp and builds the building/test-place tree. Picking a tp:
 * node reloads both, rebuilds the characteristic list through FillCorrelations and sets menu
 * visibility by test type. Picking a ct: node stores idCharType and runs TrvCorrelationsSelect,
 * which builds a table whose columns depend on tst.link_testtypes and eqtype, adds one row per
 * layer, binds grid and calls a LoadReport* method that plots from grid. Node Tags pack kind and
 * ids into ':'/';' strings that the handlers split, so tag formats and column orders must stay in
 * step.
 */
using DBUtil;
using dorvatra.common;
using dorvatra.models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Controls;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Media;
using Color = System.Drawing.Color;
namespace dorvatra.forms
{
    public partial class Correlations_Form : Window
    {
        /// <summary>
        /// Id of the test place whose data is shown. The constructor sets it, and
        /// TrvTestPlaces_SelectedItemChanged replaces it whenever a tp: node is picked. Process and
        /// the temperature-test reload in TrvCorrelationsSelect read it, so it must always agree
        /// with tst and tp.
        /// </summary>
        public int TestPlaceId { get; set; }
        /// <summary>
        /// Test bound to TestPlaceId through App.prj.GetTestByTestplace. It is null when that
        /// lookup finds no test; FillTP, FillCorrelations and Process check for null before using
        /// it.
        /// </summary>
        private Test tst;
        /// <summary>
        /// TestPlace for TestPlaceId. Its GetTPCM and GetTPCMid lookups choose which calculation
        /// method applies to a given class and characteristic, so every per-layer value in the grid
        /// depends on it.
        /// </summary>
        private TestPlace tp;
        /// <summary>
        /// chartArea draws into the zgc control and holds the depth plots from every LoadReport*
        /// method. chartArea1 draws into zgc1 and is filled only by the STN, DRTN and DTN loaders
        /// with the statistical graph.
        /// </summary>
        private ChartArea chartArea, chartArea1;
        /// <summary>
        /// Set only in TrvCorrelations_SelectedItemChangedOld from the third part of a cm: tag, and
        /// read by FillCorrelationsOld to keep just the matching class row. Until then it holds 0,
        /// which lets no row through.
        /// </summary>
        private int currentSoiltypeclass;
        private List<Border> lLayer = new List<Border>();
        /// <summary>
        /// Equipment type id shared across methods. TrvCorrelationsSelect and FillCorrelationsOld
        /// assign it, and the LoadReportDT/DRT/DTN/DRTN methods read it to choose which charts to
        /// draw, so it has to be set before they run.
        /// </summary>
        private int eqtype { get; set; }

        /// <summary>
        /// Runs InitializeComponent first because zgc, zgc1 and the tree controls exist only
        /// afterwards. tst and tp are loaded before FillTP because FillTP reads tst to pre-select
        /// the node of the current test place.
        /// </summary>
        public Correlations_Form(int pTestPlaceId)
        {
            InitializeComponent();
            TestPlaceId = pTestPlaceId;
            chartArea = new ChartArea(zgc);
            chartArea1 = new ChartArea(zgc1);
            tst = App.prj.GetTestByTestplace(TestPlaceId);
            tp = App.prj.GetTestPlace(TestPlaceId);
            FillTP();
        }

        /// <summary>
        /// Builds a three-level tree: a project root, one node per building, and test-place nodes
        /// under it. Each name is joined with its equipment type name by the query. The method
        /// relies on the query sorting rows by building id, so all rows of one building arrive
        /// together.
        /// </summary>
        void FillTP()
        {
            // Clearing first lets the tree be rebuilt without piling up duplicate project roots.
            TrvTestPlaces.Items.Clear();
            TreeViewItem itmProject = new TreeViewItem();
            TreeViewItem itmBuilding = null;
            TreeViewItem itmTestPlace = null;
            itmProject.Header = App.prj.nm;
            // The root's "0" tag has no ':' prefix that any handler recognises, so selecting it
            // rebuilds nothing; only the menu switch on the current tst runs.
            itmProject.Tag = "0";

            // The left joins keep test places that have no test or equipment. A place with several
            // tests returns one row per test and so gets one tree node per row.
            ResultData db = App.db.OpenSQLP(@"select b.id as idBld, tp.id as idTp, b.nm as nmBld, tp.nm || ' - ' || et.nm as nmTp 
	from testplaces tp join buildings b on b.id = tp.link_buildings
	left join tests t2 on t2.link_testplaces = tp.id
	left join equipment eq on t2.link_equipment = eq.id
	left join equiptypes et on eq.link_equiptypes = et.id
	where b.link_projects = @p1
	order by b.id", new object[] { App.prj.id });

            // Starting at -1 makes the first row always open a building node, as long as no
            // building has id -1.
            int oldidbld = -1;
            foreach (DataRow row in db.Data.Rows)
            {
                // A new building node is created only when idBld differs from the previous row.
                // For example, rows with idBld 4, 4, 7 give two building nodes, the first holding
                // two test places.
                if (oldidbld != Int32.Parse(row["idBld"].ToString()))
                {
                    itmBuilding = new TreeViewItem();
                    itmBuilding.Header = row["nmBld"].ToString();
                    // The bld: prefix matches no branch in the selection handler, so picking a
                    // building only re-applies the menu visibility for the current tst.
                    itmBuilding.Tag = "bld:" + row["idBld"].ToString();
                    itmProject.Items.Add(itmBuilding);
                }
                itmTestPlace = new TreeViewItem();
                itmTestPlace.Header = row["nmTp"].ToString();
                // TrvTestPlaces_SelectedItemChanged splits this "tp:<id>" tag on ':' and parses
                // the second part as the new TestPlaceId.
                itmTestPlace.Tag = "tp:" + row["idTp"].ToString();
                itmBuilding.Items.Add(itmTestPlace);
                // Marks the node of the test place that tst belongs to as selected, so the opening
                // place is highlighted. When tst is null, no node is marked.
                if (tst != null && tst.link_testplaces == Int32.Parse(row["idTp"].ToString())) itmTestPlace.IsSelected = true;
                oldidbld = Int32.Parse(row["idBld"].ToString());
            }
            TrvTestPlaces.Items.Add(itmProject);
            // Expands the whole tree at once so every building and test place is visible without
            // clicking.
            itmProject.ExpandSubtree();
        }

        /// <summary>
        /// Sets colour and weight of a method node. A non-empty isdefault makes the text black for
        /// "1" and green for anything else, and an empty one leaves the colour alone. A selected
        /// node is then forced to black bold, and an unselected node only loses bold. For example,
        /// isdefault "0" with sel false gives green normal text, while isdefault "0" with sel true
        /// gives black bold.
        /// </summary>
        private void updateTrvItem(TreeViewItem itm, bool sel, string isdefault = "")
        {
            if (isdefault != "") itm.Foreground = isdefault == "1" ? Brushes.Black : Brushes.Green;

            if (sel)
            {
                itm.Foreground = Brushes.Black;
                itm.FontWeight = FontWeights.Bold;
            }
            else
            {
                itm.FontWeight = FontWeights.Normal;
            }
        }

        /// <summary>
        /// Resets every sibling of itm to normal weight, so that only one method per group can then
        /// be bolded. It casts the parent to TreeViewItem, so itm must sit under another tree item
        /// and not directly under the TreeView.
        /// </summary>
        private void ClearFontWeightInGroup(TreeViewItem itm)
        {
            foreach (TreeViewItem elm in ((TreeViewItem)itm.Parent).Items)
            {
                elm.FontWeight = FontWeights.Normal;
            }
        }

        /// <summary>
        /// Fills TrvCorrelations with a flat list of characteristic nodes for the equipment type of
        /// the current test's equipment. When tst or its equipment link is null, the list is only
        /// cleared and stays empty.
        /// </summary>
        private void FillCorrelations()
        {
            TrvCorrelations.Items.Clear();
            if (tst != null && tst.link_equipment != null)
            {
                // The equipment id is passed to Equipment.Select as a string; the resulting
                // equiptype is the only filter for the characteristic query.
                var eqTypeID = Equipment.Select(tst.link_equipment.ToString()).equiptype;

                TreeViewItem itmCharstype = null;
                // DISTINCT collapses rows of v_chartypes that repeat the same id and mnemo, so
                // each characteristic appears once.
                ResultData db = App.db.OpenSQLP(@"select distinct id, mnemo from v_chartypes where eqtype = @p1", new object[] { eqTypeID });
                foreach (DataRow row in db.Data.Rows)
                {
                    itmCharstype = new TreeViewItem();
                    // The header is the dictionary text for the mnemo, not the raw mnemo.
                    itmCharstype.Header = App.Dict.GetValue(row["mnemo"].ToString(), "", false);
                    // The tag "ct:<id>;" carries only the characteristic id.
                    // TrvCorrelations_SelectedItemChanged reads the part before the first ';' and
                    // ignores the empty rest.
                    itmCharstype.Tag = "ct:" + row["id"].ToString() + ";";
                    itmCharstype.FontWeight = FontWeights.Bold;
                    itmCharstype.FontStyle = FontStyles.Italic;

                    TrvCorrelations.Items.Add(itmCharstype);
                }
            }
        }


        /// <summary>
        /// Builds a three-level tree of class, then characteristic, then default calculation
        /// methods for the current test's equipment. It keeps only the class row whose id equals
        /// currentSoiltypeclass. Method tags take the form
        /// "cm:&lt;id&gt;;default:&lt;flag&gt;;&lt;stc&gt;" and characteristic tags the form
        /// "ct:&lt;id&gt;;&lt;stc&gt;", which is the layout TrvCorrelations_SelectedItemChangedOld
        /// and mnuDefineCorr_Click parse.
        /// </summary>
        private void FillCorrelationsOld()
        {
            TrvCorrelations.Items.Clear();
            TreeViewItem lastExpandItem = null;
            // Stays 0 when there is no test or no equipment link, so the query then looks for
            // equipment with id 0.
            int link_equipment = 0;
            if (tst != null && tst.link_equipment != null)
                link_equipment = (int)tst.link_equipment;
            ResultData data = App.db.OpenSQLP(@"select distinct cmstc.id, cmstc.mnemo, cmstc.eqtype from v_calcmethstc cmstc join equipment eq on eq.link_equiptypes = eqtype where eq.id = @p1", new object[] { link_equipment });
            foreach (DataRow soiltype in data.Data.Rows)
            {
                // ItemArray[0] is the first selected column, cmstc.id, compared against the class
                // remembered from the last cm: selection.
                if (Convert.ToInt32(soiltype.ItemArray[0]) == currentSoiltypeclass)
                {
                    TreeViewItem itmSoiltype = new TreeViewItem();
                    TreeViewItem itmChartype = null;
                    TreeViewItem itmCharMethod = null;
                    itmSoiltype.Header = App.Dict.GetValue(soiltype["mnemo"].ToString(), "", false);
                    itmSoiltype.FontWeight = FontWeights.Bold;
                    itmSoiltype.Tag = "0";

                    // Writes the shared eqtype field as a side effect. Later code, such as the ct:
                    // branch of the old selection handler, relies on this value.
                    eqtype = Convert.ToInt32(soiltype["eqtype"]);
                    int stc = Convert.ToInt32(soiltype["id"]);
                    // Characteristics are fetched per equipment type and class, so the same
                    // characteristic can appear under several class rows with different stc
                    // suffixes in its tag.
                    ResultData chartypes = App.db.OpenSQLP(@"select distinct id, mnemo from v_chartypes where eqtype = @p1 and soiltypeclass = @p2", new object[] { eqtype, stc });

                    foreach (DataRow chartype in chartypes.Data.Rows)
                    {
                        itmChartype = new TreeViewItem();
                        itmChartype.Header = App.Dict.GetValue(chartype["mnemo"].ToString(), "", false);
                        itmChartype.Tag = "ct:" + chartype["id"].ToString() + ";" + stc;
                        itmChartype.FontWeight = FontWeights.Bold;
                        itmChartype.FontStyle = FontStyles.Italic;
                        int chartypeId = Convert.ToInt32(chartype["id"]);
                        ResultData calcmethods = App.db.OpenSQLP(@"select id, mnemo, isdefault, addprmnm, addprmval from v_calcmethods where eqtype = @p1 and soiltypeclass = @p2 and chartype = @p3 order by ord", new object[] { eqtype, stc, chartypeId });

                        foreach (DataRow calcmethod in calcmethods.Data.Rows)
                        {
                            // Only default methods become nodes, so the default flag stored in
                            // every method tag is "1", and updateTrvItem paints these nodes black.
                            if (calcmethod["isdefault"].ToString() == "1")
                            {
                                itmCharMethod = new TreeViewItem();
                                itmCharMethod.Tag = "cm:" + calcmethod["id"].ToString() + ";default:" + calcmethod["isdefault"].ToString() + ";" + stc;
                                itmCharMethod.Header = App.Dict.GetValue(calcmethod["mnemo"].ToString(), "", false);
                                itmCharMethod.FontStyle = FontStyles.Normal;
                                itmCharMethod.Selected += new RoutedEventHandler(itemCalcmethods_Selected);
                                itmCharMethod.Unselected += new RoutedEventHandler(itemCalcmethods_Unselected);
                                // The node is shown bold when its id equals the method that tp has
                                // recorded for this class and characteristic through GetTPCMid.
                                updateTrvItem(itmCharMethod, Convert.ToInt32(calcmethod["id"]) == tp.GetTPCMid(stc, Convert.ToInt32(chartype["id"])), calcmethod["isdefault"].ToString());
                                itmChartype.Items.Add(itmCharMethod);
                            }
                        }
                        // A characteristic node with no default methods is dropped, so empty
                        // characteristics never appear in the tree.
                        if (itmChartype.Items.Count > 0)
                        {
                            // Holds the first non-empty characteristic node in the whole tree; it
                            // is expanded and scrolled into view at the end.
                            if (lastExpandItem == null) lastExpandItem = itmChartype;
                            itmSoiltype.Items.Add(itmChartype);
                        }
                    }

                    TrvCorrelations.Items.Add(itmSoiltype);
                }
            }

            // Expands every characteristic node, walking the lists from last to first, so all
            // method leaves are visible before the first characteristic is brought into view.
            for (int i = TrvCorrelations.Items.Count - 1; i >= 0; i--)
            {
                for (int j = ((TreeViewItem)TrvCorrelations.Items[i]).Items.Count - 1; j >= 0; j--)
                {
                    ((TreeViewItem)((TreeViewItem)TrvCorrelations.Items[i]).Items[j]).ExpandSubtree();
                }
            }
            if (lastExpandItem != null)
            {
                lastExpandItem.ExpandSubtree();
                lastExpandItem.BringIntoView();
            }
        }

        /// <summary>
        /// Restores the colour a method node had before selection turned it white. Green is the
        /// fallback; cm: tags whose default flag is "1" go back to black. For the tag
        /// "cm:15;default:1;2", the second ';' part is "default:1", whose value after ':' is "1",
        /// so the node turns black.
        /// </summary>
        private void itemCalcmethods_Unselected(object sender, RoutedEventArgs e)
        {
            TreeViewItem item = sender as TreeViewItem;
            item.Foreground = Brushes.Green;
            string[] val0 = item.Tag.ToString().Split(';');
            string typ = val0[0].Split(':')[0];
            if (typ == "cm")
            {
                string[] val1 = item.Tag.ToString().Split(';');
                string isdefault = val1[1].Split(':')[1];
                if (isdefault == "1")
                {
                    item.Foreground = Brushes.Black;
                }
                else
                {
                    item.Foreground = Brushes.Green;
                }
            }
        }

        /// <summary>
        /// While selected, a method node's text turns white; itemCalcmethods_Unselected restores
        /// black or green afterwards.
        /// </summary>
        private void itemCalcmethods_Selected(object sender, RoutedEventArgs e)
        {
            TreeViewItem item = sender as TreeViewItem;
            item.Foreground = Brushes.White;
        }

        /// <summary>
        /// Responds to a new selection in the test-place tree. Only tp: nodes switch the shown test
        /// place; other nodes fall through to the menu switch, which still uses the previous tst.
        /// </summary>
        void TrvTestPlaces_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if ((TreeViewItem)e.NewValue != null)
            {
                string val = ((TreeViewItem)e.NewValue).Tag.ToString();
                string typ = val.Split(':')[0];
                if (typ == "tp")
                {
                    // The tag "tp:<id>" is split on ':' and its second part parsed; for example
                    // "tp:12" gives TestPlaceId 12.
                    TestPlaceId = Int32.Parse(val.Split(':')[1]);
                    tst = App.prj.GetTestByTestplace(TestPlaceId);
                    tp = App.prj.GetTestPlace(TestPlaceId);
                    // FillCorrelations must run after tst is reloaded because it reads
                    // tst.link_equipment to build the new characteristic list.
                    FillCorrelations();
                    LoadReport();
                    // Clearing the grid and hiding the chart host stops the previous place's
                    // characteristic from staying on screen until a new one is picked.
                    grid.ItemsSource = null;
                    wfh.Visibility = Visibility.Hidden;

                }

                // Shows only the menu entries that fit the current test type. A null tst or a type
                // not listed here leaves every menu with its previous visibility. Type 6 hides
                // both cohesion menus; types 1, 2 and 3 show them and differ only in which
                // correlation-equation entry is visible.
                switch (tst?.link_testtypes)
                {
                    case 1:
                        mnuTPmethodsCohession.Visibility = System.Windows.Visibility.Visible;
                        mnuTPmethodsNonCohession.Visibility = System.Windows.Visibility.Visible;
                        mnuCorrelationEquationsSt.Visibility = System.Windows.Visibility.Visible;
                        mnuCorrelationEquationsFSt.Visibility = System.Windows.Visibility.Collapsed;
                        mnuCorrelationEquationsDt.Visibility = System.Windows.Visibility.Collapsed;
                        mnuCorrelationEquationsDrt.Visibility = System.Windows.Visibility.Collapsed;
                        break;
                    case 2:
                        mnuTPmethodsCohession.Visibility = System.Windows.Visibility.Visible;
                        mnuTPmethodsNonCohession.Visibility = System.Windows.Visibility.Visible;
                        mnuCorrelationEquationsSt.Visibility = System.Windows.Visibility.Collapsed;
                        mnuCorrelationEquationsFSt.Visibility = System.Windows.Visibility.Visible;
                        mnuCorrelationEquationsDt.Visibility = System.Windows.Visibility.Collapsed;
                        mnuCorrelationEquationsDrt.Visibility = System.Windows.Visibility.Collapsed;
                        break;
                    case 3:
                        mnuTPmethodsCohession.Visibility = System.Windows.Visibility.Visible;
                        mnuTPmethodsNonCohession.Visibility = System.Windows.Visibility.Visible;
                        mnuCorrelationEquationsSt.Visibility = System.Windows.Visibility.Collapsed;
                        mnuCorrelationEquationsFSt.Visibility = System.Windows.Visibility.Collapsed;
                        mnuCorrelationEquationsDt.Visibility = System.Windows.Visibility.Collapsed;
                        mnuCorrelationEquationsDrt.Visibility = System.Windows.Visibility.Visible;
                        break;
                    case 6:
                        mnuTPmethodsCohession.Visibility = System.Windows.Visibility.Collapsed;
                        mnuTPmethodsNonCohession.Visibility = System.Windows.Visibility.Collapsed;
                        mnuCorrelationEquationsSt.Visibility = System.Windows.Visibility.Collapsed;
                        mnuCorrelationEquationsFSt.Visibility = System.Windows.Visibility.Visible;
                        mnuCorrelationEquationsDt.Visibility = System.Windows.Visibility.Collapsed;
                        mnuCorrelationEquationsDrt.Visibility = System.Windows.Visibility.Collapsed;
                        break;
                    }
            }
        }
        /// <summary>
        /// Characteristic id taken from the last ct: node picked. Its default 0 makes
        /// TrvCorrelationsSelect return at once. The value survives switching test places and is
        /// reused by the TPCalcMethods menu handlers.
        /// </summary>
        private int idCharType { get; set; }

        /// <summary>
        /// Builds the result table for idCharType on the current test. The columns depend on
        /// tst.link_testtypes and, for some types, on eqtype. Each layer's method comes from
        /// tp.GetTPCM for the layer's class, and ProcessByMethod computes the value. Any exception
        /// while handling a layer shows MSG_NEEDTORECALC and leaves without binding grid or drawing
        /// charts.
        /// </summary>
        private void TrvCorrelationsSelect()
        {
            if (idCharType <= 0) return;
            // eqtype is refreshed from the test's equipment on every call, so the chart loaders
            // called at the end see the current equipment type.
            Equipment eqp = Equipment.Select(tst.link_equipment.ToString());
            eqtype = Convert.ToInt32(eqp.equiptype);

            // Only row 0 is read, so the characteristic id must exist in CHARTYPES. datatype "S"
            // switches the value column to text filled from flagrule.
            ResultData rslt = App.db.OpenSQLP("select utfnm, mnemo, UNITSMNEMO, datatype from CHARTYPES where id = @p1", new object[] { idCharType });
            string sCharDataType = rslt.Data.Rows[0]["datatype"].ToString();
            string s_CharNm = rslt.Data.Rows[0]["utfnm"].ToString();
            string s_CharName0 = App.Dict.GetValue(rslt.Data.Rows[0]["mnemo"].ToString(), "", false).ToString();
            string s_CharName1 = rslt.Data.Rows[0]["mnemo"].ToString();
            // A unit suffix is added to both names only when UNITSMNEMO is set. For example, utfnm
            // "X" with unit "U" gives s_CharNm "X, " followed by the dictionary text for "U".
            if (rslt.Data.Rows[0]["UNITSMNEMO"].ToString() != "")
            {
                s_CharNm += ", " + App.Dict.GetValue(rslt.Data.Rows[0]["UNITSMNEMO"].ToString(), "", false).ToString();
                s_CharName0 += ", " + App.Dict.GetValue(rslt.Data.Rows[0]["UNITSMNEMO"].ToString(), "", false).ToString();
            }
            // The fallback applies only when utfnm and the unit are both empty. With an empty
            // utfnm but a unit, s_CharNm already starts with ", " and is kept as it is.
            if (s_CharNm == "") s_CharNm = s_CharName0;

            // Each test-type branch below adds its own columns to this one table; the chart
            // loaders later read grid columns by position, so column order must not change without
            // updating them.
            DataView dTable = new DataView { Table = new DataTable("Data") };



            // For test type 1, the table has ten columns. VAL holds the layer's computed value,
            // and CMT_NORMATIVE takes the last entry of the layer's normative array.
            if (tst.link_testtypes == 1)
            {
                dTable.Table.Columns.Add("DEPTH", typeof(double));
                dTable.Table.Columns.Add("SOILTYPE", typeof(string));
                dTable.Table.Columns.Add("QC", typeof(double));
                dTable.Table.Columns.Add("FS", typeof(double));
                dTable.Table.Columns.Add("SIGMAV", typeof(double));
                dTable.Table.Columns.Add("SIGMAV2", typeof(double));
                dTable.Table.Columns.Add("Ic", typeof(double));
                dTable.Table.Columns.Add("Rf", typeof(double));
                if (sCharDataType != "S")
                {
                    dTable.Table.Columns.Add("VAL", typeof(double));
                }
                else
                {
                    dTable.Table.Columns.Add("VAL", typeof(string));
                }
                dTable.Table.Columns.Add("CMT_NORMATIVE", typeof(double));

                // charmnemos gathers the mnemos of default methods for this equipment type and
                // characteristic, first for class id 2 (db) and then for class id 1 (db1). db and
                // db1 are also passed to GetNormativeParamValues according to each layer's class.
                List<string> charmnemos = new List<string>();
                List<double[]> valslist = new List<double[]>();
                ResultData db = App.db.OpenSQLP("SELECT id FROM calcmethods WHERE id IN(SELECT link_calcmethods from rmm_eqtypes_calcmethods WHERE link_eqtypes = @p1) AND id IN(SELECT link_calcmethods from rmm_stc_calcmethods WHERE link_soiltypeclasses = @p2) AND link_chartypes = @p3 AND ISDEFAULT=1", new object[] { eqtype, 2, idCharType });
                for (int i = 0; i < db.Data.Rows.Count; i++)
                {
                    CalcMethods temp = new CalcMethods();
                    temp.Select(DBUtil.Helper.getInt(db.Data.Rows[i]["id"].ToString()));
                    charmnemos.Add(temp.mnemo);
                }
                ResultData db1 = App.db.OpenSQLP("SELECT id FROM calcmethods WHERE id IN(SELECT link_calcmethods from rmm_eqtypes_calcmethods WHERE link_eqtypes = @p1) AND id IN(SELECT link_calcmethods from rmm_stc_calcmethods WHERE link_soiltypeclasses = @p2) AND link_chartypes = @p3 AND ISDEFAULT=1", new object[] { eqtype, 1, idCharType });
                for (int i = 0; i < db1.Data.Rows.Count; i++)
                {
                    CalcMethods temp = new CalcMethods();
                    temp.Select(DBUtil.Helper.getInt(db1.Data.Rows[i]["id"].ToString()));
                    charmnemos.Add(temp.mnemo);
                }
                // Distinct removes mnemos that appear under both classes, so each series name
                // occurs once for LoadReportSTN.
                charmnemos = charmnemos.ToArray().Distinct().ToList();
                // vals starts empty and is replaced only for layers of class 1 or 2. A layer of
                // any other class reuses the previous layer's array. For a first layer of another
                // class, vals[vals.Length - 1] throws, and the catch shows the recalculation
                // message.
                double[] vals = new double[0];
                foreach (Layer lr in tst.layers)
                {
                    string flagrule = "";
                    CalcPlan cp = null;
                    // currstc picks both the method (through tp.GetTPCM) and which of db and db1
                    // supplies the normative values.
                    int currstc = App.soiltypes.GetSoilTypeClass(lr.soiltype);

                    CalcMethods cm = tp.GetTPCM(currstc, idCharType);
                    try
                    {
                        double depth = lr.depth;
                        string soiltype = lr.soiltype_s;
                        // The raw inputs are rounded to two decimals for display only;
                        // ProcessByMethod works from the layer itself, not from these copies.
                        double qc = Math.Round(lr.GetParamVal("qc"), 2);
                        double fs = Math.Round(lr.GetParamVal("fs"), 2);
                        double SigmaV = Math.Round(lr.GetParamVal("SigmaV"), 2);
                        double SigmaV2 = Math.Round(lr.GetParamVal("SigmaV2"), 2);
                        double Ic = Math.Round(lr.GetParamVal("Ic"), 2);
                        double Rf = Math.Round(lr.GetParamVal("Rf"), 2);
                        if (currstc == 2)
                        {
                            vals = lr.GetNormativeParamValues(idCharType, eqtype, db, charmnemos);
                        }
                        else if (currstc == 1)
                        {
                            vals = lr.GetNormativeParamValues(idCharType, eqtype, db1, charmnemos);
                        }
                        // The array is added for every layer, so valslist ends up holding one
                        // entry per layer, in layer order, for LoadReportSTN to transpose.
                        valslist.Add(vals);
                        if (cm != null)
                        {
                            // cp is passed as null, and flagrule receives the dictionary key that
                            // is shown when the characteristic is text-valued.
                            double cmhval = lr.ProcessByMethod(cm, out flagrule, cp, false);
                            // Rounding depends on the method's chartype. The listed ids round to
                            // whole numbers and 24 rounds to one decimal. For 11 and 28, values
                            // above 10 become whole numbers, so 12.46 becomes 12 and 8.456 becomes
                            // 8.46. Every other id rounds to two decimals.
                            if (cm.chartype == 35 || cm.chartype == 32 || cm.chartype == 31 || cm.chartype == 20 || cm.chartype == 30 || cm.chartype == 19 || cm.chartype == 17)
                                cmhval = Math.Round(cmhval);
                            else if (cm.chartype == 24)
                                cmhval = Math.Round(cmhval, 1);
                            else if (cm.chartype == 11 || cm.chartype == 28)
                            { if (cmhval > 10) cmhval = Math.Round(cmhval); else cmhval = Math.Round(cmhval, 2); }
                            else if (cm.chartype == 60)
                                cmhval = Math.Round(cmhval, 2);
                            else cmhval = Math.Round(cmhval, 2);
                            if (sCharDataType != "S")
                            {
                                // Ten values line up with the ten columns, the last being the
                                // normative array's final entry.
                                dTable.Table.Rows.Add(depth, soiltype, qc, fs, SigmaV, SigmaV2, Ic, Rf, cmhval, vals[vals.Length - 1]);
                            }
                            else
                            {
                                // Only nine values are given, so the CMT_NORMATIVE cell of a text
                                // row stays empty.
                                dTable.Table.Rows.Add(depth, soiltype, qc, fs, SigmaV, SigmaV2, Ic, Rf, App.Dict.GetValue(flagrule, "", false).ToString());
                            }
                        }
                        else
                        {
                            // A layer whose class has no method configured still gets a row, with
                            // 0 as its value.
                            double rslt0 = 0;
                            dTable.Table.Rows.Add(depth, soiltype, qc, fs, SigmaV, SigmaV2, Ic, Rf, rslt0, vals[vals.Length - 1]);
                        }
                    }
                    catch
                    {
                        // The message replaces the whole result: returning here skips binding the
                        // grid and drawing the charts for this characteristic.
                        MessageBox.Show(App.Dict.GetValue("MSG_NEEDTORECALC", "", false).ToString());
                        return;
                    }
                }
                // The captions are passed in column order, one per column of the type 1 table, and
                // come from the dictionary apart from the characteristic name.
                DBUtil.Helper.LoadDataGrid(grid, dTable,
                   new string[] { App.Dict.GetValue("LBL_DEPTH", "", false).ToString(),
                                  App.Dict.GetValue("LBL_SOILTYPE", "", false).ToString(),
                                  App.Dict.GetValue("LBL_CHR_QC", "", false).ToString(),
                                  App.Dict.GetValue("LBL_CHR_FS", "", false).ToString(),
                                  App.Dict.GetValue("LBL_CHR_SIGMAV", "", false).ToString(),
                                  App.Dict.GetValue("LBL_CHR_SIGMAV2", "", false).ToString(),
                                  App.Dict.GetValue("LBL_ICM", "", false).ToString(),
                                  App.Dict.GetValue("LBL_CHR_RF", "", false).ToString(), s_CharName0, App.Dict.GetValue("CMT_NORMATIVE", "", false).ToString() },
                                  true
                   );

                // Column 7 is widened when values are text so longer dictionary strings fit.
                if (sCharDataType == "S")
                {
                    grid.Columns[7].Width = 200;
                }
                // Receives the per-layer normative arrays and the mnemo names, so each method
                // becomes its own series in the statistical chart.
                LoadReportSTN(s_CharNm, s_CharName0, s_CharName1, valslist, charmnemos.ToArray());
            }
            // Test type 2 builds four columns, whose second and third depend on eqtype 5 or 6. Any
            // other equipment type gets no columns, and its layers add no rows.
            if (tst.link_testtypes == 2)
            {
                if (eqtype == 5)
                {
                    dTable.Table.Columns.Add("DEPTH", typeof(double));
                    dTable.Table.Columns.Add("N60", typeof(double));
                    dTable.Table.Columns.Add("C", typeof(double));
                    if (sCharDataType != "S")
                    {
                        dTable.Table.Columns.Add("VAL", typeof(double));
                    }
                    else
                    {
                        dTable.Table.Columns.Add("VAL", typeof(string));
                    }
                }
                if (eqtype == 6)
                {
                    dTable.Table.Columns.Add("DEPTH", typeof(double));
                    dTable.Table.Columns.Add("PD", typeof(double));
                    dTable.Table.Columns.Add("n", typeof(double));
                    if (sCharDataType != "S")
                    {
                        dTable.Table.Columns.Add("VAL", typeof(double));
                    }
                    else
                    {
                        dTable.Table.Columns.Add("VAL", typeof(string));
                    }
                }
                foreach (Layer lr in tst.layers)
                {
                    string flagrule = "";
                    CalcPlan cp = null;
                    int currstc = App.soiltypes.GetSoilTypeClass(lr.soiltype);
                    CalcMethods cm = tp.GetTPCM(currstc, idCharType);
                    try
                    {
                        if (eqtype == 6)
                        {
                            double depth = lr.depth;
                            double Pd = Math.Round(lr.GetParamVal("Pd"), 2);
                            // n is rounded to a whole number, unlike the other inputs, which keep
                            // two decimals.
                            double n = Math.Round(lr.GetParamVal("n"), 0);
                            if (cm != null)
                            {
                                double cmhval = Math.Round(lr.ProcessByMethod(cm, out flagrule, cp, false), 2); ;
                                if (sCharDataType != "S")
                                {
                                    dTable.Table.Rows.Add(depth, Pd, n, cmhval);
                                }
                                else
                                {
                                    dTable.Table.Rows.Add(depth, Pd, n, App.Dict.GetValue(flagrule, "", false).ToString());
                                }
                            }
                            else
                            {
                                double rslt0 = 0;
                                dTable.Table.Rows.Add(depth, Pd, n, rslt0);
                            }
                        }
                        if (eqtype == 5)
                        {
                            double depth = lr.depth;
                            double N60 = Math.Round(lr.GetParamVal("N60"), 2);
                            // Shows the product of Ce, Cb, Cs and Cr rounded to two decimals. For
                            // example, 1.0 × 1.05 × 1.0 × 0.95 = 0.9975, which becomes 1.0.
                            double Cecccs = Math.Round(lr.GetParamVal("Ce") * lr.GetParamVal("Cb") * lr.GetParamVal("Cs") * lr.GetParamVal("Cr"), 2);
                            if (cm != null)
                            {
                                double cmhval = Math.Round(lr.ProcessByMethod(cm, out flagrule, cp, false), 2);
                                if (sCharDataType != "S")
                                {
                                    dTable.Table.Rows.Add(depth, N60, Cecccs, cmhval);
                                }
                                else
                                {
                                    dTable.Table.Rows.Add(depth, N60, Cecccs, App.Dict.GetValue(flagrule, "", false).ToString());
                                }
                            }
                            else
                            {
                                double rslt0 = 0;
                                dTable.Table.Rows.Add(depth, N60, Cecccs, rslt0);
                            }
                        }
                    }
                    catch
                    {
                        MessageBox.Show(App.Dict.GetValue("MSG_NEEDTORECALC", "", false).ToString());
                        return;
                    }
                }
                if (eqtype == 5)
                {
                    DBUtil.Helper.LoadDataGrid(grid, dTable,
                      new string[] { App.Dict.GetValue("LBL_DEPTH", "", false).ToString(),
                                  App.Dict.GetValue("LBL_N60", "", false).ToString(),
                                  App.Dict.GetValue("LBL_CC", "", false).ToString(),
                                  s_CharNm, " " },
                                      true
                      );
                }
                if (eqtype == 6)
                {
                    DBUtil.Helper.LoadDataGrid(grid, dTable,
                        new string[] { App.Dict.GetValue("LBL_DEPTH", "", false).ToString(),
                                   App.Dict.GetValue("LBL_PD", "", false).ToString(),
                                   App.Dict.GetValue("LBL_NN", "", false).ToString(),

                                  s_CharNm, " " },
                            true
                        );
                }

                // LoadReportDT reads eqtype to choose the N60 or Pd chart layout.
                LoadReportDT(s_CharNm, s_CharName1);
            }
            // Test type 3 is handled only with equipment type 9. Force and moment are rounded to
            // whole numbers, frequency and speed to two decimals, and the computed value to a
            // whole number.
            if (tst.link_testtypes == 3 && eqtype == 9)
            {
                dTable.Table.Columns.Add("DEPTH", typeof(double));
                dTable.Table.Columns.Add("FORCE", typeof(double));
                dTable.Table.Columns.Add("MOMENT", typeof(double));
                dTable.Table.Columns.Add("FREC", typeof(double));
                dTable.Table.Columns.Add("SPEED", typeof(double));
                if (sCharDataType != "S")
                {
                    dTable.Table.Columns.Add("VAL", typeof(double));
                }
                else
                {
                    dTable.Table.Columns.Add("VAL", typeof(string));
                }
                foreach (Layer lr in tst.layers)
                {
                    string flagrule = "";
                    CalcPlan cp = null;
                    int currstc = App.soiltypes.GetSoilTypeClass(lr.soiltype);
                    CalcMethods cm = tp.GetTPCM(currstc, idCharType);
                    try
                    {
                        {
                            double depth = lr.depth;
                            double vforce = Math.Round(lr.GetParamVal("vforce"), 0);
                            double moment = Math.Round(lr.GetParamVal("moment"), 0);
                            double freq = Math.Round(lr.GetParamVal("freq"), 2);
                            double speed = Math.Round(lr.GetParamVal("speed"), 2);
                            if (cm != null)
                            {
                                double cmhval = Math.Round(lr.ProcessByMethod(cm, out flagrule, cp, false), 0);
                                if (sCharDataType != "S")
                                {
                                    dTable.Table.Rows.Add(depth, vforce, moment, freq, speed, cmhval);
                                }
                                else
                                {
                                    dTable.Table.Rows.Add(depth, vforce, moment, freq, speed, App.Dict.GetValue(flagrule, "", false).ToString());
                                }
                            }
                            else
                            {
                                double rslt0 = 0;
                                dTable.Table.Rows.Add(depth, vforce, moment, freq, speed, rslt0);
                            }
                        }
                    }
                    catch
                    {
                        MessageBox.Show(App.Dict.GetValue("MSG_NEEDTORECALC", "", false).ToString());
                        return;
                    }
                }
                DBUtil.Helper.LoadDataGrid(grid, dTable,
                  new string[] { App.Dict.GetValue("LBL_DEPTH", "", false).ToString(),
                                  App.Dict.GetValue("LBL_CHR_FORCE", "", false).ToString(),
                                  App.Dict.GetValue("LBL_CHR_MOMENT", "", false).ToString(),
                                  App.Dict.GetValue("LBL_CHR_FREC", "", false).ToString(),
                                  App.Dict.GetValue("LBL_CHR_SPEED", "", false).ToString(),
                                  s_CharName0,
                                 " "
                  },
                      true);
                // LoadReportDRT plots grid columns 1 to 5, which match this table's FORCE to VAL
                // columns.
                LoadReportDRT(s_CharNm, s_CharName1);
            }
            // Columns for test type 6 are defined only with equipment type 12; the row loop below
            // runs for every type 6 test.
            if (tst.link_testtypes == 6 && eqtype == 12)
            {
                dTable.Table.Columns.Add("DEPTH", typeof(double));
                dTable.Table.Columns.Add("QC", typeof(double));
                dTable.Table.Columns.Add("FS", typeof(double));
                dTable.Table.Columns.Add("TEMP", typeof(double));
                dTable.Table.Columns.Add("TN", typeof(double));
                dTable.Table.Columns.Add("FREEZETYPE", typeof(string));
                if (sCharDataType != "S")
                {
                    dTable.Table.Columns.Add("VAL", typeof(double));
                }
                else
                {
                    dTable.Table.Columns.Add("VAL", typeof(string));
                }
            }
            if (tst.link_testtypes == 6)
            {
                // Reloads the temperature tests for this test place before the loop, because
                // getTempStabTestByDepth and LoadReportFST both read tst.tempstabtests.
                tst.tempstabtests = TempStabTest.getByTestPlace(TestPlaceId);
                foreach (Layer lr in tst.layers)
                {
                    string flagrule = "";
                    CalcPlan cp = null;
                    // Every layer uses class 3 here, instead of the class from GetSoilTypeClass
                    // that the other test types use.
                    CalcMethods cm = tp.GetTPCM(3, idCharType);
                    try
                    {
                        double depth = lr.depth;
                        double qc = Math.Round(lr.GetParamVal("qc"), 2);
                        double fs = Math.Round(lr.GetParamVal("fs"), 2);
                        double temp = Math.Round(lr.GetParamVal("temp"), 2);
                        // Takes the temperature test matched to the layer's depth and refits it
                        // with its own a and b coefficients before they are compared.
                        TempStabTest temptest = tst.getTempStabTestByDepth(lr.depth);
                        temptest.ApproxyTn(temptest.a, temptest.b);
                        double Tn;
                        // Tn uses whichever fit has the higher maxR2. When the a-fit wins, Tn =
                        // temp + a/180; for example, temp −2 and a 36 give −1.8. When the b-fit
                        // wins, Tn = temp × e^(b/180); for example, temp −2 and b 18 give about
                        // −2.21.
                        if (temptest.maxR2a > temptest.maxR2b)
                        { Tn = Math.Round(lr.GetParamVal("temp") + temptest.a / 180, 2); }
                        else
                        { Tn = Math.Round(lr.GetParamVal("temp") * Math.Exp(temptest.b / 180), 2); }
                        double rslt1;
                        if (cm != null)
                        {
                            // The computed value is rounded to a whole number; a layer with no
                            // method gets 0.
                            rslt1 = Math.Round(lr.ProcessByMethod(cm, out flagrule, cp, false));
                        }
                        else
                        {
                            rslt1 = 0;
                        }
                        // The text from UpdateFreezeType, based on tst.c1, goes into the
                        // FREEZETYPE column.
                        string lcondition = temptest.UpdateFreezeType(tst.c1);
                        dTable.Table.Rows.Add(depth, qc, fs, temp, Tn, lcondition, rslt1);
                    }
                    catch
                    {
                        MessageBox.Show(App.Dict.GetValue("MSG_NEEDTORECALC", "", false).ToString());
                        return;
                    }
                    // This call sits inside the layer loop, so grid is rebound and LoadReportFST
                    // redrawn after each layer. The last pass shows the complete table.
                    DBUtil.Helper.LoadDataGrid(grid, dTable,
                            new string[] { App.Dict.GetValue("LBL_DEPTH", "", false).ToString(),
                                          App.Dict.GetValue("LBL_CHR_QC", "", false).ToString(),
                                          App.Dict.GetValue("LBL_CHR_FS", "", false).ToString(),
                                          "Tcs, °С",
                                          "Tn, °С",
                                          App.Dict.GetValue("LBL_SOILTYPE", "", false).ToString(), s_CharName0
                            },
                              true);
                    if (sCharDataType == "S")
                    {
                        // Column 5 is FREEZETYPE in the type 6 table; it is widened when values
                        // are text.
                        grid.Columns[5].Width = 200;
                    }
                    LoadReportFST(s_CharNm, s_CharName0, s_CharName1);
                }
                // Right-aligns every cell of grid; in this method, only the type 6 branch sets the
                // style.
                Style style = new Style(typeof(DataGridCell));
                style.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, System.Windows.TextAlignment.Right));
                grid.CellStyle = style;
            }
        }
        /// <summary>
        /// A ct: node updates idCharType, parsed from the part before the first ';'; for example,
        /// "ct:42;" gives 42. Any other node keeps the previous id, and the table is rebuilt either
        /// way.
        /// </summary>
        private void TrvCorrelations_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if ((TreeViewItem)e.NewValue != null)
            {
                string val = ((TreeViewItem)e.NewValue).Tag.ToString();
                string typ = val.Split(':')[0];
                if (typ == "ct")
                {
                    string[] val0 = val.Split(';');
                    idCharType = int.Parse(val0[0].Split(':')[1]);
                }
                TrvCorrelationsSelect();
            }
        }
        /// <summary>
        /// Older selection handler that works from cm: method tags and "ct:&lt;id&gt;;&lt;stc&gt;"
        /// characteristic tags. For a method it builds the table with that method for layers of its
        /// own class and with tp's method for other layers. For a characteristic, with tp.testtype
        /// 1, 3 or 7, it builds a normative table with one column per default-method mnemo.
        /// </summary>
        private void TrvCorrelations_SelectedItemChangedOld(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Collapsing the side column first means only the ct: branch, which calls
            // ShowingDefinition, leaves it open.
            HidingDefinition();
            if ((TreeViewItem)e.NewValue != null)
            {
                string val = ((TreeViewItem)e.NewValue).Tag.ToString();
                string typ = val.Split(':')[0];
                if (typ == "cm")
                {
                    HidingDefinition();
                    // The tag "cm:15;default:1;2" gives method id 15 from the first part and stc 2
                    // from the third. The stc value becomes currentSoiltypeclass, which
                    // FillCorrelationsOld filters on.
                    int id_calcmethod = int.Parse(val.Split(';')[0].Split(':')[1]);
                    int id_stcmethod = int.Parse(val.Split(';')[2]);
                    currentSoiltypeclass = id_stcmethod;
                    // The characteristic id comes from the chosen method's link_chartypes, and
                    // this local shadows the idCharType property.
                    ResultData rslt0 = App.db.OpenSQLP("select link_chartypes from calcmethods where id = @p1", new object[] { id_calcmethod });
                    int idCharType = DBUtil.Helper.getInt(rslt0.Data.Rows[0]["link_chartypes"].ToString());
                    ResultData rslt = App.db.OpenSQLP("select utfnm, mnemo, UNITSMNEMO, datatype from CHARTYPES where id = @p1", new object[] { idCharType });
                    // cc is loaded once and used directly for layers whose class equals
                    // id_stcmethod.
                    CalcMethods cc = new CalcMethods();
                    cc.Select(id_calcmethod);
                    string sCharDataType = rslt.Data.Rows[0]["datatype"].ToString();
                    string s_CharNm = rslt.Data.Rows[0]["utfnm"].ToString();
                    string s_CharName0 = App.Dict.GetValue(rslt.Data.Rows[0]["mnemo"].ToString(), "", false).ToString();
                    string s_CharName1 = rslt.Data.Rows[0]["mnemo"].ToString();
                    if (rslt.Data.Rows[0]["UNITSMNEMO"].ToString() != "")
                    {
                        s_CharNm += ", " + App.Dict.GetValue(rslt.Data.Rows[0]["UNITSMNEMO"].ToString(), "", false).ToString();
                        s_CharName0 += ", " + App.Dict.GetValue(rslt.Data.Rows[0]["UNITSMNEMO"].ToString(), "", false).ToString();
                    }
                    if (s_CharNm == "") s_CharNm = s_CharName0;

                    DataView dTable = new DataView { Table = new DataTable("Data") };



                    // These tables leave out SOILTYPE and CMT_NORMATIVE, so the type 1 table here
                    // has eight columns and LoadReportST works with that layout.
                    if (tst.link_testtypes == 1)
                    {
                        dTable.Table.Columns.Add("DEPTH", typeof(double));
                        dTable.Table.Columns.Add("QC", typeof(double));
                        dTable.Table.Columns.Add("FS", typeof(double));
                        dTable.Table.Columns.Add("SIGMAV", typeof(double));
                        dTable.Table.Columns.Add("SIGMAV2", typeof(double));
                        dTable.Table.Columns.Add("Ic", typeof(double));
                        dTable.Table.Columns.Add("Rf", typeof(double));
                        if (sCharDataType != "S")
                        {
                            dTable.Table.Columns.Add("VAL", typeof(double));
                        }
                        else
                        {
                            dTable.Table.Columns.Add("VAL", typeof(string));
                        }
                    }
                    if (tst.link_testtypes == 2)
                    {
                        if (eqtype == 5)
                        {
                            dTable.Table.Columns.Add("DEPTH", typeof(double));
                            dTable.Table.Columns.Add("N60", typeof(double));
                            dTable.Table.Columns.Add("C", typeof(double));
                            if (sCharDataType != "S")
                            {
                                dTable.Table.Columns.Add("VAL", typeof(double));
                            }
                            else
                            {
                                dTable.Table.Columns.Add("VAL", typeof(string));
                            }
                        }
                        if (eqtype == 6)
                        {
                            dTable.Table.Columns.Add("DEPTH", typeof(double));
                            dTable.Table.Columns.Add("PD", typeof(double));
                            dTable.Table.Columns.Add("n", typeof(double));
                            if (sCharDataType != "S")
                            {
                                dTable.Table.Columns.Add("VAL", typeof(double));
                            }
                            else
                            {
                                dTable.Table.Columns.Add("VAL", typeof(string));
                            }
                        }
                    }
                    if (tst.link_testtypes == 3 && eqtype == 9)
                    {
                        dTable.Table.Columns.Add("DEPTH", typeof(double));
                        dTable.Table.Columns.Add("FORCE", typeof(double));
                        dTable.Table.Columns.Add("MOMENT", typeof(double));
                        dTable.Table.Columns.Add("FREC", typeof(double));
                        dTable.Table.Columns.Add("SPEED", typeof(double));
                        if (sCharDataType != "S")
                        {
                            dTable.Table.Columns.Add("VAL", typeof(double));
                        }
                        else
                        {
                            dTable.Table.Columns.Add("VAL", typeof(string));
                        }
                    }
                    if (tst.link_testtypes == 6 && eqtype == 12)
                    {
                        dTable.Table.Columns.Add("DEPTH", typeof(double));
                        dTable.Table.Columns.Add("QC", typeof(double));
                        dTable.Table.Columns.Add("FS", typeof(double));
                        dTable.Table.Columns.Add("TEMP", typeof(double));
                        dTable.Table.Columns.Add("TN", typeof(double));
                        dTable.Table.Columns.Add("FREEZETYPE", typeof(string));
                        if (sCharDataType != "S")
                        {
                            dTable.Table.Columns.Add("VAL", typeof(double));
                        }
                        else
                        {
                            dTable.Table.Columns.Add("VAL", typeof(string));
                        }
                    }


                    // One try covers the whole loop here, so a failure in any layer drops every
                    // row.
                    if (tst.link_testtypes == 6 && eqtype == 12)
                    {
                        try
                        {
                            tst.tempstabtests = TempStabTest.getByTestPlace(TestPlaceId);
                            foreach (Layer lr in tst.layers)
                            {
                                string flagrule = "";
                                CalcPlan cp = null;
                                int currstc = App.soiltypes.GetSoilTypeClass(lr.soiltype);
                                // cm is always cc in this branch, whatever class the layer has.
                                CalcMethods cm = cc;
                                double depth = lr.depth;
                                double qc = Math.Round(lr.GetParamVal("qc"), 2);
                                double fs = Math.Round(lr.GetParamVal("fs"), 2);
                                double temp = Math.Round(lr.GetParamVal("temp"), 2);
                                TempStabTest temptest = tst.getTempStabTestByDepth(lr.depth);
                                temptest.ApproxyTn(temptest.a, temptest.b);
                                double Tn;
                                if (temptest.maxR2a > temptest.maxR2b)
                                { Tn = Math.Round(lr.GetParamVal("temp") + temptest.a / 180, 2); }
                                else
                                { Tn = Math.Round(lr.GetParamVal("temp") * Math.Exp(temptest.b / 180), 2); }
                                double rslt1;
                                if (cm != null)
                                {
                                    rslt1 = Math.Round(lr.ProcessByMethod(cm, out flagrule, cp, false));
                                }
                                else
                                {
                                    rslt1 = 0;
                                }
                                string lcondition = temptest.UpdateFreezeType(tst.c1);
                                dTable.Table.Rows.Add(depth, qc, fs, temp, Tn, lcondition, rslt1);

                            }
                        }
                        catch
                        {
                            MessageBox.Show(App.Dict.GetValue("MSG_NEEDTORECALC", "", false).ToString());
                            return;
                        }
                    }
                    else
                    {
                        foreach (Layer lr in tst.layers)
                        {
                            string flagrule = "";
                            CalcPlan cp = null;
                            int currstc = App.soiltypes.GetSoilTypeClass(lr.soiltype);
                            CalcMethods cm = cc;
                            // Layers of a different class than the chosen method switch to tp's
                            // method for the same characteristic, so one table can mix several
                            // methods.
                            if (id_stcmethod != currstc)
                            {
                                cm = tp.GetTPCM(currstc, cc.chartype);
                            }
                            try
                            {
                                if (tst.link_testtypes == 1)
                                {
                                    double depth = lr.depth;
                                    double qc = Math.Round(lr.GetParamVal("qc"), 2);
                                    double fs = Math.Round(lr.GetParamVal("fs"), 2);
                                    double SigmaV = Math.Round(lr.GetParamVal("SigmaV"), 2);
                                    double SigmaV2 = Math.Round(lr.GetParamVal("SigmaV2"), 2);
                                    double Ic = Math.Round(lr.GetParamVal("Ic"), 2);
                                    double Rf = Math.Round(lr.GetParamVal("Rf"), 2);
                                    if (cm != null)
                                    {
                                        double cmhval = lr.ProcessByMethod(cm, out flagrule, cp, false);
                                        // Uses the same rounding by chartype as
                                        // TrvCorrelationsSelect: whole numbers for the listed ids,
                                        // one decimal for 24, a threshold at 10 for 11 and 28, and
                                        // two decimals otherwise.
                                        if (cm.chartype == 35 || cm.chartype == 32 || cm.chartype == 31 || cm.chartype == 20 || cm.chartype == 30 || cm.chartype == 19 || cm.chartype == 17)
                                            cmhval = Math.Round(cmhval);
                                        else if (cm.chartype == 24)
                                            cmhval = Math.Round(cmhval, 1);
                                        else if (cm.chartype == 11 || cm.chartype == 28)
                                        { if (cmhval > 10) cmhval = Math.Round(cmhval); else cmhval = Math.Round(cmhval, 2); }
                                        else if (cm.chartype == 60)
                                            cmhval = Math.Round(cmhval, 2);
                                        else cmhval = Math.Round(cmhval, 2);
                                        if (sCharDataType != "S")
                                        {
                                            dTable.Table.Rows.Add(depth, qc, fs, SigmaV, SigmaV2, Ic, Rf, cmhval);
                                        }
                                        else
                                        {
                                            dTable.Table.Rows.Add(depth, qc, fs, SigmaV, SigmaV2, Ic, Rf, App.Dict.GetValue(flagrule, "", false).ToString());
                                        }
                                    }
                                    else
                                    {
                                        double rslt1 = 0;
                                        dTable.Table.Rows.Add(depth, qc, fs, SigmaV, SigmaV2, Ic, Rf, rslt1);
                                    }
                                }
                                if (tst.link_testtypes == 2)
                                {
                                    if (eqtype == 6)
                                    {
                                        double depth = lr.depth;
                                        double Pd = Math.Round(lr.GetParamVal("Pd"), 2);
                                        double n = Math.Round(lr.GetParamVal("n"), 0);
                                        if (cm != null)
                                        {
                                            double cmhval = Math.Round(lr.ProcessByMethod(cm, out flagrule, cp, false), 2); ;
                                            if (sCharDataType != "S")
                                            {
                                                dTable.Table.Rows.Add(depth, Pd, n, cmhval);
                                            }
                                            else
                                            {
                                                dTable.Table.Rows.Add(depth, Pd, n, App.Dict.GetValue(flagrule, "", false).ToString());
                                            }
                                        }
                                        else
                                        {
                                            double rslt1 = 0;
                                            dTable.Table.Rows.Add(depth, Pd, n, rslt1);
                                        }
                                    }
                                    if (eqtype == 5)
                                    {
                                        double depth = lr.depth;
                                        double N60 = Math.Round(lr.GetParamVal("N60"), 2);
                                        double Cecccs = Math.Round(lr.GetParamVal("Ce") * lr.GetParamVal("Cb") * lr.GetParamVal("Cs") * lr.GetParamVal("Cr"), 2);
                                        if (cm != null)
                                        {
                                            double cmhval = Math.Round(lr.ProcessByMethod(cm, out flagrule, cp, false), 2);
                                            if (sCharDataType != "S")
                                            {
                                                dTable.Table.Rows.Add(depth, N60, Cecccs, cmhval);
                                            }
                                            else
                                            {
                                                dTable.Table.Rows.Add(depth, N60, Cecccs, App.Dict.GetValue(flagrule, "", false).ToString());
                                            }
                                        }
                                        else
                                        {
                                            double rslt1 = 0;
                                            dTable.Table.Rows.Add(depth, N60, Cecccs, rslt1);
                                        }
                                    }
                                }
                                if (tst.link_testtypes == 3 && eqtype == 9)
                                {
                                    {
                                        double depth = lr.depth;
                                        double vforce = Math.Round(lr.GetParamVal("vforce"), 0);
                                        double moment = Math.Round(lr.GetParamVal("moment"), 0);
                                        double freq = Math.Round(lr.GetParamVal("freq"), 2);
                                        double speed = Math.Round(lr.GetParamVal("speed"), 2);
                                        if (cm != null)
                                        {
                                            double cmhval = Math.Round(lr.ProcessByMethod(cm, out flagrule, cp, false), 0);
                                            if (sCharDataType != "S")
                                            {
                                                dTable.Table.Rows.Add(depth, vforce, moment, freq, speed, cmhval);
                                            }
                                            else
                                            {
                                                dTable.Table.Rows.Add(depth, vforce, moment, freq, speed, App.Dict.GetValue(flagrule, "", false).ToString());
                                            }
                                        }
                                        else
                                        {
                                            double rslt1 = 0;
                                            dTable.Table.Rows.Add(depth, vforce, moment, freq, speed, rslt1);
                                        }
                                    }
                                }
                            }
                            catch
                            {
                                MessageBox.Show(App.Dict.GetValue("MSG_NEEDTORECALC", "", false).ToString());
                                return;
                            }
                        }
                    }
                    // The captions and LoadReportST follow the eight-column type 1 layout built
                    // above.
                    if (tst.link_testtypes == 1)
                    {
                        DBUtil.Helper.LoadDataGrid(grid, dTable,
                           new string[] { App.Dict.GetValue("LBL_DEPTH", "", false).ToString(),
                                  App.Dict.GetValue("LBL_CHR_QC", "", false).ToString(),
                                  App.Dict.GetValue("LBL_CHR_FS", "", false).ToString(),
                                  App.Dict.GetValue("LBL_CHR_SIGMAV", "", false).ToString(),
                                  App.Dict.GetValue("LBL_CHR_SIGMAV2", "", false).ToString(),
                                  App.Dict.GetValue("LBL_ICM", "", false).ToString(),
                                  App.Dict.GetValue("LBL_CHR_RF", "", false).ToString(), s_CharName0, " " },
                                  true
                           );

                        if (sCharDataType == "S")
                        {
                            grid.Columns[7].Width = 200;
                        }
                        LoadReportST(s_CharNm, s_CharName0, s_CharName1);
                    }
                    if (tst.link_testtypes == 2)
                    {
                        if (eqtype == 5)
                        {
                            DBUtil.Helper.LoadDataGrid(grid, dTable,
                              new string[] { App.Dict.GetValue("LBL_DEPTH", "", false).ToString(),
                                  App.Dict.GetValue("LBL_N60", "", false).ToString(),
                                  App.Dict.GetValue("LBL_CC", "", false).ToString(),
                                  s_CharNm, " " },
                                      true
                              );
                        }
                        if (eqtype == 6)
                        {
                            DBUtil.Helper.LoadDataGrid(grid, dTable,
                                new string[] { App.Dict.GetValue("LBL_DEPTH", "", false).ToString(),
                                   App.Dict.GetValue("LBL_PD", "", false).ToString(),
                                   App.Dict.GetValue("LBL_NN", "", false).ToString(),

                                  s_CharNm, " " },
                                    true
                                );
                        }

                        LoadReportDT(s_CharNm, s_CharName1);
                    }
                    // The type 3 grid is bound whatever eqtype is; the rows exist only when eqtype
                    // was 9.
                    if (tst.link_testtypes == 3)
                    {
                        DBUtil.Helper.LoadDataGrid(grid, dTable,
                          new string[] { App.Dict.GetValue("LBL_DEPTH", "", false).ToString(),
                                  App.Dict.GetValue("LBL_CHR_FORCE", "", false).ToString(),
                                  App.Dict.GetValue("LBL_CHR_MOMENT", "", false).ToString(),
                                  App.Dict.GetValue("LBL_CHR_FREC", "", false).ToString(),
                                  App.Dict.GetValue("LBL_CHR_SPEED", "", false).ToString(),
                                  s_CharName0,
                                 " "
                          },
                              true);
                        LoadReportDRT(s_CharNm, s_CharName1);
                    }
                    if (tst.link_testtypes == 6)
                    {
                        DBUtil.Helper.LoadDataGrid(grid, dTable,
                        new string[] { App.Dict.GetValue("LBL_DEPTH", "", false).ToString(),
                                      App.Dict.GetValue("LBL_CHR_QC", "", false).ToString(),
                                      App.Dict.GetValue("LBL_CHR_FS", "", false).ToString(),
                                      "Tcs, °С",
                                      "Tn, °С",
                                      App.Dict.GetValue("LBL_SOILTYPE", "", false).ToString(), s_CharName0
                        },
                          true);
                        if (sCharDataType == "S")
                        {
                            grid.Columns[5].Width = 200;
                        }
                        LoadReportFST(s_CharNm, s_CharName0, s_CharName1);
                    }
                    Style style = new Style(typeof(DataGridCell));
                    style.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, System.Windows.TextAlignment.Right));
                    grid.CellStyle = style;
                }
                else
                {
                    if (((TreeViewItem)e.NewValue).Tag.ToString().Split(':')[0] == "ct")
                    {
                        // The normative view is offered only for tp.testtype 1, 3 or 7; other
                        // types do nothing for a ct: node.
                        if (tp.testtype == 1 || tp.testtype == 3 || tp.testtype == 7)
                        {
                            ShowingDefinition();
                            // The splash image stays up while the tables and charts are built, and
                            // closes at the end.
                            System.Windows.SplashScreen tmpsplashscreen = new System.Windows.SplashScreen("Resources/SplashScreen.png");
                            tmpsplashscreen.Show(false);

                            List<double[]> valslist = new List<double[]>();
                            double[] vals = null;

                            int id_chartype = int.Parse(val.Split(';')[0].Split(':')[1]);
                            // The class comes from the second ';' part, so this branch expects the
                            // "ct:<id>;<stc>" tags that FillCorrelationsOld creates.
                            int id_stc = int.Parse(val.Split(';')[1]);

                            ResultData rslt = App.db.OpenSQLP("select utfnm, mnemo, UNITSMNEMO, datatype from CHARTYPES where id = @p1", new object[] { id_chartype });
                            string sCharDataType = rslt.Data.Rows[0]["datatype"].ToString();
                            string s_CharNm = rslt.Data.Rows[0]["utfnm"].ToString();
                            string s_CharName0 = App.Dict.GetValue(rslt.Data.Rows[0]["mnemo"].ToString(), "", false).ToString();
                            string s_CharName1 = rslt.Data.Rows[0]["mnemo"].ToString();
                            if (rslt.Data.Rows[0]["UNITSMNEMO"].ToString() != "")
                            {
                                s_CharNm += ", " + App.Dict.GetValue(rslt.Data.Rows[0]["UNITSMNEMO"].ToString(), "", false).ToString();
                                // The normative caption is built as translated name, a space, the
                                // CMT_NORMATIVE text, ", " and the unit.
                                s_CharName0 += " " + App.Dict.GetValue("CMT_NORMATIVE", "", false).ToString() + ", " + App.Dict.GetValue(rslt.Data.Rows[0]["UNITSMNEMO"].ToString(), "", false).ToString();
                            }
                            if (s_CharNm == "") s_CharNm = s_CharName0;

                            DataView dTable = new DataView { Table = new DataTable("Data") };

                            List<string> charmnemos = new List<string>();
                            // These queries read the shared eqtype left by an earlier
                            // FillCorrelationsOld or TrvCorrelationsSelect call, not one refreshed
                            // here.
                            ResultData db = App.db.OpenSQLP("SELECT id FROM calcmethods WHERE id IN(SELECT link_calcmethods from rmm_eqtypes_calcmethods WHERE link_eqtypes = @p1) AND id IN(SELECT link_calcmethods from rmm_stc_calcmethods WHERE link_soiltypeclasses = @p2) AND link_chartypes = @p3 AND ISDEFAULT=1", new object[] { eqtype, 2, id_chartype });
                            for (int i = 0; i < db.Data.Rows.Count; i++)
                            {
                                CalcMethods temp = new CalcMethods();
                                temp.Select(DBUtil.Helper.getInt(db.Data.Rows[i]["id"].ToString()));
                                charmnemos.Add(temp.mnemo);
                            }
                            ResultData db1 = App.db.OpenSQLP("SELECT id FROM calcmethods WHERE id IN(SELECT link_calcmethods from rmm_eqtypes_calcmethods WHERE link_eqtypes = @p1) AND id IN(SELECT link_calcmethods from rmm_stc_calcmethods WHERE link_soiltypeclasses = @p2) AND link_chartypes = @p3 AND ISDEFAULT=1", new object[] { eqtype, 1, id_chartype });
                            for (int i = 0; i < db1.Data.Rows.Count; i++)
                            {
                                CalcMethods temp = new CalcMethods();
                                temp.Select(DBUtil.Helper.getInt(db1.Data.Rows[i]["id"].ToString()));
                                charmnemos.Add(temp.mnemo);
                            }
                            charmnemos = charmnemos.ToArray().Distinct().ToList();

                            // The table has the base columns, then one column per mnemo, then VAL.
                            // A row fits only when vals holds one entry per mnemo followed by the
                            // entry for VAL.
                            if (tst.link_testtypes == 1)
                            {
                                dTable.Table.Columns.Add("DEPTH", typeof(double));
                                dTable.Table.Columns.Add("QC", typeof(double));
                                dTable.Table.Columns.Add("FS", typeof(double));
                                foreach (string charmnemo in charmnemos)
                                    dTable.Table.Columns.Add(charmnemo, typeof(double));

                                if (sCharDataType != "S")
                                {
                                    dTable.Table.Columns.Add("VAL", typeof(double));
                                }
                                else
                                {
                                    dTable.Table.Columns.Add("VAL", typeof(string));
                                }
                            }
                            if (tst.link_testtypes == 2)
                            {
                                if (eqtype == 5)
                                {
                                    dTable.Table.Columns.Add("DEPTH", typeof(double));
                                    dTable.Table.Columns.Add("N60", typeof(double));
                                    dTable.Table.Columns.Add("C", typeof(double));
                                    foreach (string charmnemo in charmnemos)
                                        dTable.Table.Columns.Add(charmnemo, typeof(double));
                                    if (sCharDataType != "S")
                                    {
                                        dTable.Table.Columns.Add("VAL", typeof(double));
                                    }
                                    else
                                    {
                                        dTable.Table.Columns.Add("VAL", typeof(string));
                                    }
                                }
                                if (eqtype == 6)
                                {
                                    dTable.Table.Columns.Add("DEPTH", typeof(double));
                                    dTable.Table.Columns.Add("PD", typeof(double));
                                    dTable.Table.Columns.Add("n", typeof(double));
                                    foreach (string charmnemo in charmnemos)
                                        dTable.Table.Columns.Add(charmnemo, typeof(double));
                                    if (sCharDataType != "S")
                                    {
                                        dTable.Table.Columns.Add("VAL", typeof(double));
                                    }
                                    else
                                    {
                                        dTable.Table.Columns.Add("VAL", typeof(string));
                                    }
                                }
                            }
                            if (tst.link_testtypes == 3)
                            {
                                dTable.Table.Columns.Add("DEPTH", typeof(double));
                                dTable.Table.Columns.Add("FORCE", typeof(double));
                                dTable.Table.Columns.Add("MOMENT", typeof(double));
                                dTable.Table.Columns.Add("FREC", typeof(double));
                                dTable.Table.Columns.Add("SPEED", typeof(double));
                                foreach (string charmnemo in charmnemos)
                                    dTable.Table.Columns.Add(charmnemo, typeof(double));
                                if (sCharDataType != "S")
                                {
                                    dTable.Table.Columns.Add("VAL", typeof(double));
                                }
                                else
                                {
                                    dTable.Table.Columns.Add("VAL", typeof(string));
                                }
                            }
                            foreach (Layer lr in tst.layers)
                            {
                                string flagrule = "";
                                int currstc = App.soiltypes.GetSoilTypeClass(lr.soiltype);
                                try
                                {
                                    if (tst.link_testtypes == 1)
                                    {
                                        double depth = lr.depth;
                                        double qc = Math.Round(lr.GetParamVal("qc"), 2);
                                        double fs = Math.Round(lr.GetParamVal("fs"), 2);
                                        if (rslt.Data.Rows.Count != 0)
                                        {
                                            if (currstc == 2)
                                            {
                                                vals = lr.GetNormativeParamValues(id_chartype, eqtype, db, charmnemos);
                                            }
                                            else if (currstc == 1)
                                            {
                                                vals = lr.GetNormativeParamValues(id_chartype, eqtype, db1, charmnemos);
                                            }

                                            // Only the last entry, the normative value, is
                                            // rounded. The listed ids round to whole numbers and
                                            // 24 rounds to one decimal. For 11 and 28, values
                                            // above 10 become whole numbers. Every other id rounds
                                            // to two decimals.
                                            if (id_chartype == 35 || id_chartype == 32 || id_chartype == 20 || id_chartype == 19 || id_chartype == 17)
                                                vals[vals.Length - 1] = Math.Round(vals[vals.Length - 1]);
                                            else if (id_chartype == 24)
                                                vals[vals.Length - 1] = Math.Round(vals[vals.Length - 1], 1);
                                            else if (id_chartype == 11 || id_chartype == 28)
                                            { if (vals[vals.Length - 1] > 10) vals[vals.Length - 1] = Math.Round(vals[vals.Length - 1]); else vals[vals.Length - 1] = Math.Round(vals[vals.Length - 1], 2); }
                                            else
                                                vals[vals.Length - 1] = Math.Round(vals[vals.Length - 1], 2);
                                            if (sCharDataType != "S")
                                            {
                                                // The row is built as depth, qc and fs followed by
                                                // every entry of vals, so its length is 3 plus
                                                // vals.Length.
                                                var row = new List<object>();
                                                row.Add(depth);
                                                row.Add(qc);
                                                row.Add(fs);
                                                foreach (var val0 in vals)
                                                {
                                                    double rcc = (double)val0;
                                                    row.Add(rcc);
                                                }
                                                dTable.Table.Rows.Add(row.ToArray());
                                            }
                                            else
                                            {
                                                dTable.Table.Rows.Add(depth, qc, fs, App.Dict.GetValue(flagrule, "", false).ToString());
                                            }
                                        }
                                        else
                                        {
                                            // With no characteristic row, each layer still gets
                                            // depth, qc, fs and 0.
                                            dTable.Table.Rows.Add(depth, qc, fs, 0);
                                        }
                                    }
                                    if (tst.link_testtypes == 2)
                                    {
                                        if (eqtype == 6)
                                        {
                                            double depth = lr.depth;
                                            double Pd = Math.Round(lr.GetParamVal("Pd"), 2);
                                            double n = Math.Round(lr.GetParamVal("n"), 0);
                                            if (currstc == 2)
                                            {
                                                vals = lr.GetNormativeParamValues(id_chartype, eqtype, db, charmnemos);
                                            }
                                            else if (currstc == 1)
                                            {
                                                vals = lr.GetNormativeParamValues(id_chartype, eqtype, db1, charmnemos);
                                            }
                                            if (rslt.Data.Rows.Count != 0)
                                            {
                                                if (sCharDataType != "S")
                                                {
                                                    dTable.Table.Rows.Add(depth, Pd, n, vals[vals.Length - 1]);
                                                }
                                                else
                                                {
                                                    dTable.Table.Rows.Add(depth, Pd, n, App.Dict.GetValue(flagrule, "", false).ToString());
                                                }
                                            }
                                            else
                                            {
                                                dTable.Table.Rows.Add(depth, Pd, n, 0);
                                            }
                                        }
                                        if (eqtype == 5)
                                        {
                                            double depth = lr.depth;
                                            double N60 = Math.Round(lr.GetParamVal("N60"), 2);
                                            double Cecccs = Math.Round(lr.GetParamVal("Ce") * lr.GetParamVal("Cb") * lr.GetParamVal("Cs") * lr.GetParamVal("Cr"), 2);
                                            if (currstc == 2)
                                            {
                                                vals = lr.GetNormativeParamValues(id_chartype, eqtype, db, charmnemos);
                                            }
                                            else if (currstc == 1)
                                            {
                                                vals = lr.GetNormativeParamValues(id_chartype, eqtype, db1, charmnemos);
                                            }
                                            if (rslt.Data.Rows.Count != 0)
                                            {
                                                if (sCharDataType != "S")
                                                {
                                                    dTable.Table.Rows.Add(depth, N60, Cecccs, vals[vals.Length - 1]);
                                                }
                                                else
                                                {
                                                    dTable.Table.Rows.Add(depth, N60, Cecccs, App.Dict.GetValue(flagrule, "", false).ToString());
                                                }
                                            }
                                            else
                                            {
                                                dTable.Table.Rows.Add(depth, N60, Cecccs, 0);
                                            }
                                        }
                                    }
                                    if (tst.link_testtypes == 3 && eqtype == 9)
                                    {
                                        double depth = lr.depth;
                                        double vforce = Math.Round(lr.GetParamVal("vforce"), 0);
                                        double moment = Math.Round(lr.GetParamVal("moment"), 0);
                                        double freq = Math.Round(lr.GetParamVal("freq"), 2);
                                        double speed = Math.Round(lr.GetParamVal("speed"), 2);
                                        if (currstc == 2)
                                        {
                                            vals = lr.GetNormativeParamValues(id_chartype, eqtype, db, charmnemos);
                                        }
                                        else if (currstc == 1)
                                        {
                                            vals = lr.GetNormativeParamValues(id_chartype, eqtype, db1, charmnemos);
                                        }
                                        if (rslt.Data.Rows.Count != 0)
                                        {
                                            if (sCharDataType != "S")
                                            {
                                                dTable.Table.Rows.Add(depth, vforce, moment, freq, speed, vals[vals.Length - 1]);
                                            }
                                            else
                                            {
                                                dTable.Table.Rows.Add(depth, vforce, moment, freq, speed, App.Dict.GetValue(flagrule, "", false).ToString());
                                            }
                                        }
                                        else
                                        {
                                            dTable.Table.Rows.Add(depth, vforce, moment, freq, speed, 0);
                                        }
                                    }
                                    // The array is added after the row, so valslist and the table
                                    // rows stay in the same layer order that the chart loaders
                                    // pair with the grid's depth column.
                                    valslist.Add(vals);
                                }
                                catch
                                {
                                    MessageBox.Show(App.Dict.GetValue("MSG_NEEDTORECALC", "", false).ToString());
                                    return;
                                }
                            }
                            if (tst.link_testtypes == 1)
                            {
                                // Captions are built to match the dynamic columns: depth, qc, fs,
                                // one translated name per mnemo, then the normative name.
                                List<string> rslt0 = new List<string>();
                                rslt0.Add(App.Dict.GetValue("LBL_DEPTH", "", false).ToString());
                                rslt0.Add(App.Dict.GetValue("LBL_CHR_QC", "", false).ToString());
                                rslt0.Add(App.Dict.GetValue("LBL_CHR_FS", "", false).ToString());
                                foreach (var charmnemo in charmnemos)
                                    rslt0.Add(App.Dict.GetValue(charmnemo, "", false).ToString());
                                rslt0.Add(App.Dict.GetValue(s_CharName0, "", false).ToString());
                                DBUtil.Helper.LoadDataGrid(grid, dTable,
                                  rslt0.ToArray(),
                                         true
                                  );

                                if (sCharDataType == "S")
                                {
                                    grid.Columns[7].Width = 200;
                                }
                                // Receives valslist and charmnemos so each mnemo becomes its own
                                // series beside the black normative line.
                                LoadReportSTN(s_CharNm, s_CharName0, s_CharName1, valslist, charmnemos.ToArray());
                            }
                            if (tst.link_testtypes == 2)
                            {
                                if (eqtype == 5)
                                {
                                    DBUtil.Helper.LoadDataGrid(grid, dTable,
                                      new string[] { App.Dict.GetValue("LBL_DEPTH", "", false).ToString(),
                                  App.Dict.GetValue("LBL_N60", "", false).ToString(),
                                  App.Dict.GetValue("LBL_CC", "", false).ToString(),
                                  s_CharNm, " " },
                                      true
                              );
                                }
                                if (eqtype == 6)
                                {
                                    DBUtil.Helper.LoadDataGrid(grid, dTable,
                                        new string[] { App.Dict.GetValue("LBL_DEPTH", "", false).ToString(),
                                   App.Dict.GetValue("LBL_PD", "", false).ToString(),
                                   App.Dict.GetValue("LBL_NN", "", false).ToString(),
                                  s_CharNm, " " },
                                    true
                                );
                                }

                                // LoadReportDTN draws the N60/Pd plots and puts the method series
                                // into the statistical chart.
                                LoadReportDTN(s_CharNm, s_CharName1, valslist, charmnemos.ToArray());
                            }
                            if (tst.link_testtypes == 3)
                            {
                                if (eqtype == 9)
                                {
                                    DBUtil.Helper.LoadDataGrid(grid, dTable,
                                      new string[] { App.Dict.GetValue("LBL_DEPTH", "", false).ToString(),
                                  App.Dict.GetValue("LBL_FORCE", "", false).ToString(),
                                  App.Dict.GetValue("LBL_MOMENT", "", false).ToString(),
                                  App.Dict.GetValue("LBL_FREQUENCY", "", false).ToString(),
                                  App.Dict.GetValue("LBL_SPEED", "", false).ToString(),
                                  s_CharNm, " " },
                                      true
                              );
                                }

                                LoadReportDRTN(s_CharNm, s_CharName1, valslist, charmnemos.ToArray());
                            }
                            Style style = new Style(typeof(DataGridCell));
                            style.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, System.Windows.TextAlignment.Right));
                            grid.CellStyle = style;
                            // Closes the splash with a 500 ms fade and moves focus back to the
                            // picked node.
                            tmpsplashscreen.Close(TimeSpan.FromMilliseconds(500));
                            ((TreeViewItem)e.NewValue).Focus();
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Draws the type 6 view. Indexes 1, 2, 3 and 6 match the QC, FS, TEMP and VAL columns of
        /// that table. The Tn curve is taken from tst.tempstabtests, not from grid. chartArea1 is
        /// not touched.
        /// </summary>
        void LoadReportFST(string s_Char, string s_CharNm, string s_CharMnemo)
        {
            wfh.Visibility = Visibility.Visible;

            chartArea.Clear();

            Chart.LoadChart(chartArea, grid, 1 + 0, 0, Chart.getXLabel("qc"), App.Dict.GetValue("LBL_DEPTH", "", false).ToString(),
                             Chart.getChartTitle("qc"), Settings.ReadC("SET_DE_QC_COLOR"), null);
            Chart.LoadChart(chartArea, grid, 2 + 0, 0, Chart.getXLabel("fs"), App.Dict.GetValue("LBL_DEPTH", "", false).ToString(),
            Chart.getChartTitle("fs"), Settings.ReadC("SET_DE_FS_COLOR"), null);
            Chart.LoadTempProbingChart(chartArea, grid, 3, 0, "Tcs, °С", App.Dict.GetValue("LBL_DEPTH", "", false).ToString(),
            Chart.getChartTitle("temp"), Settings.ReadC("SET_DE_FS_COLOR"),null);
            // Copies tn and depth of each temperature test in list order into parallel arrays for
            // LoadChartTempNature.
            var tn = new double[tst.tempstabtests.Count];
            var tnd = new double[tst.tempstabtests.Count];
            int i = 0;
            foreach (TempStabTest lyr in tst.tempstabtests)
            {
                tn[i] = tst.tempstabtests[i].tn;
                tnd[i] = tst.tempstabtests[i].depth;
                i++;
            }
            Chart.LoadChartTempNature(chartArea, tn, tnd, grid, "Tn, °С", App.Dict.GetValue("LBL_DEPTH", "", false).ToString(), "");
            Chart.LoadChartFreezeColumn(chartArea, grid, "Состояние грунта", App.Dict.GetValue("LBL_DEPTH", "", false).ToString());
            Chart.LoadChart(chartArea, grid, 6, 0, s_Char, App.Dict.GetValue("LBL_DEPTH", "", false).ToString(), s_CharNm, Color.Black);
            chartArea.SetLayout();
        }

        /// <summary>
        /// Draws a lithology column for tst from v_lithology and then depth plots from grid
        /// columns. Each plot carries tst's groundwater levels. The last plot's colour comes from
        /// the setting SET_DE_&lt;mnemo&gt;_COLOR, so mnemo "X" reads SET_DE_X_COLOR.
        /// </summary>
        void LoadReportST(string s_Char, string s_CharNm, string s_CharMnemo)
        {
            wfh.Visibility = Visibility.Visible;

            chartArea.Clear();

            Chart.LoadChartLayers(chartArea, tst.id, "v_lithology", "LBL_LITHOLOGY", false, 0f, tst.GetGwLevels(), 2);
            Chart.LoadChart(chartArea, grid, 3, 0, Chart.getXLabel("qc"), App.Dict.GetValue("LBL_DEPTH", "", false).ToString(),
                            Chart.getChartTitle("qc"), Settings.ReadC("SET_DE_QC_COLOR"), tst.GetGwLevels());
            Chart.LoadChart(chartArea, grid, 3, 0, Chart.getXLabel("fs"), App.Dict.GetValue("LBL_DEPTH", "", false).ToString(),
                            Chart.getChartTitle("fs"), Settings.ReadC("SET_DE_FS_COLOR"), tst.GetGwLevels());
            Chart.LoadChart(chartArea, grid, 4, 0, Chart.getXLabel("SigmaV"), App.Dict.GetValue("LBL_DEPTH", "", false).ToString(),
                            Chart.getChartTitle("SigmaV"), default(Color), tst.GetGwLevels());
            Chart.LoadChart(chartArea, grid, 5, 0, Chart.getXLabel("SigmaV2"), App.Dict.GetValue("LBL_DEPTH", "", false).ToString(),
                            Chart.getChartTitle("SigmaV2"), default(Color), tst.GetGwLevels());
            Chart.LoadChart(chartArea, grid, 8, 0, s_Char, App.Dict.GetValue("LBL_DEPTH", "", false).ToString(),
                            s_CharNm, Settings.ReadC("SET_DE_" + s_CharMnemo + "_COLOR"), tst.GetGwLevels());
            chartArea.SetLayout();
        }

        /// <summary>
        /// Turns valslist, which holds one array per layer, into one series per method. Series i
        /// takes entry i from every layer, and the last entry of each array forms the black
        /// normative series. For example, layers [1.0, 2.0, 1.5] and [1.2, 2.2, 1.7] with names A
        /// and B give A = [1.0, 1.2], B = [2.0, 2.2] and normative [1.5, 1.7].
        /// </summary>
        void LoadReportSTN(string s_Char, string s_CharNm, string s_CharMnemo, List<double[]> valslist, string[] names)
        {
            wfh.Visibility = Visibility.Visible;

            // Series colours repeat after ten through j % 10, so an eleventh method reuses the
            // first colour.
            Color[] colorlist = new Color[] { Color.DarkGreen,
                            Color.DarkOrange,
                            Color.DarkRed,
                            Color.DarkMagenta,
                            Color.DarkGoldenrod,
                            Color.DarkCyan,
                            Color.LightSkyBlue,
                            Color.DarkBlue,
                            Color.Aqua,
                            Color.DarkViolet
            };

            List<StatGraphData> dataset = new List<StatGraphData>();
            // Depths are grid column 0 cast to double, so that column must hold doubles. Each
            // series pairs these depths with one value per layer, so the table needs one row per
            // entry in valslist.
            double[] depths = Array.ConvertAll<object, double>(DBUtil.Helper.getDataColumnFromGrid(grid, 0), (object o) => { return (double)o; });
            double[] vals = new double[valslist.Count];
            int j = 0;
            // The first layer's array sets the series count to its length minus one, so valslist
            // must not be empty and names must have at least that many entries.
            double[] column = valslist[0];
            List<double> tempvals = new List<double>();

            for (int i = 0; i < column.Length - 1; i++)
            {
                foreach (double[] lr in valslist)
                {
                    // j advances together with i, so both index the same method position.
                    tempvals.Add(lr[j]);
                }
                vals = tempvals.ToArray();
                tempvals.Clear();
                dataset.Add(new StatGraphData(vals, depths, colorlist[j % 10], App.Dict.GetValue(names[i], "", false).ToString(), "line", App.Dict.GetValue("LBL_DEPTH", "", false).ToString(), s_CharNm));
                j++;
            }
            vals = new double[valslist.Count];
            foreach (double[] lr in valslist)
            {
                tempvals.Add(lr[lr.Length - 1]);
            }
            vals = tempvals.ToArray();
            tempvals.Clear();
            // Remove(0, 1) drops the first character of the CMT_NORMATIVE text before it is used
            // as the series label.
            dataset.Add(new StatGraphData(vals, depths, Color.Black, App.Dict.GetValue("CMT_NORMATIVE", "", false).ToString().Remove(0, 1), "line", App.Dict.GetValue("LBL_DEPTH", "", false).ToString(), s_CharNm));


            chartArea.Clear();

            Chart.LoadChart(chartArea, grid, 1 + 0, 0, Chart.getXLabel("qc"), App.Dict.GetValue("LBL_DEPTH", "", false).ToString(),
                             Chart.getChartTitle("qc"), Settings.ReadC("SET_DE_QC_COLOR"), tst.GetGwLevels());
            Chart.LoadChart(chartArea, grid, 2 + 0, 0, Chart.getXLabel("fs"), App.Dict.GetValue("LBL_DEPTH", "", false).ToString(),
                Chart.getChartTitle("fs"), Settings.ReadC("SET_DE_FS_COLOR"), tst.GetGwLevels());

            // The same dataset feeds both chartArea, beside the qc and fs plots, and chartArea1,
            // as the standalone statistical graph.
            Chart.LoadChartNormative2(chartArea, s_Char, dataset);
            chartArea.SetLayout();
            chartArea1.Clear();
            Chart.LoadChartNormative(chartArea1, App.Dict.GetValue("MSG_STATGRAPH", "", false).ToString(), dataset);
            chartArea1.SetLayout();
        }

        /// <summary>
        /// Draws three plots for the type 2 table: columns 1 and 2 (N60 and C, or Pd and n) and
        /// column 3 (VAL). The setup depends on eqtype 5 or 6. For any other eqtype, only the chart
        /// host is made visible, and the old charts stay.
        /// </summary>
        void LoadReportDT(string s_Char, string s_CharMnemo)
        {
            wfh.Visibility = Visibility.Visible;
            if (eqtype == 5)
            {
                chartArea.Clear();
                Chart.LoadChart(chartArea, grid, 1, 0, Chart.getXLabel("N60"), App.Dict.GetValue("LBL_DEPTH", "", false).ToString(),
                                Chart.getChartTitle("N60"), Settings.ReadC("SET_DE_QC_COLOR"), tst.GetGwLevels());
                Chart.LoadChart(chartArea, grid, 2, 0, Chart.getXLabel("C"), App.Dict.GetValue("LBL_DEPTH", "", false).ToString(),
                                Chart.getChartTitle("C"), Settings.ReadC("SET_DE_QC_COLOR"), tst.GetGwLevels());
                Chart.LoadChart(chartArea, grid, 3, 0, s_Char, App.Dict.GetValue("LBL_DEPTH", "", false).ToString(),
                                "", Settings.ReadC("SET_DE_" + s_CharMnemo + "_COLOR"), tst.GetGwLevels());
                chartArea.SetLayout();
            }
            if (eqtype == 6)
            {
                chartArea.Clear();
                Chart.LoadChart(chartArea, grid, 1, 0, Chart.getXLabel("Pd"), App.Dict.GetValue("LBL_DEPTH", "", false).ToString(),
                                Chart.getChartTitle("Pd"), Settings.ReadC("SET_DE_QC_COLOR"), tst.GetGwLevels());
                Chart.LoadChart(chartArea, grid, 2, 0, " ", App.Dict.GetValue("LBL_DEPTH", "", false).ToString(),
                                App.Dict.GetValue("LBL_NN", "", false).ToString(), Settings.ReadC("SET_DE_QC_COLOR"), tst.GetGwLevels());
                Chart.LoadChart(chartArea, grid, 3, 0, s_Char, App.Dict.GetValue("LBL_DEPTH", "", false).ToString(),
                                "", Settings.ReadC("SET_DE_" + s_CharMnemo + "_COLOR"), tst.GetGwLevels());
                chartArea.SetLayout();
            }
        }


        /// <summary>
        /// Draws the five type 3 columns (force, moment, frequency, speed and the value) with fixed
        /// axis captions, and only when eqtype is 9.
        /// </summary>
        void LoadReportDRT(string s_Char, string s_CharMnemo)
        {
            wfh.Visibility = Visibility.Visible;
            if (eqtype == 9)
            {
                chartArea.Clear();
                Chart.LoadChart(chartArea, grid, 1, 0, "Осевая нагрузка, Н", App.Dict.GetValue("LBL_DEPTH", "", false).ToString(),
                                "", Settings.ReadC("SET_DE_QC_COLOR"), tst.GetGwLevels());
                Chart.LoadChart(chartArea, grid, 2, 0, "Крутящий момент, Нм", App.Dict.GetValue("LBL_DEPTH", "", false).ToString(),
                                "", Settings.ReadC("SET_DE_QC_COLOR"), tst.GetGwLevels());
                Chart.LoadChart(chartArea, grid, 3, 0, "Частота оборотов, Гц", App.Dict.GetValue("LBL_DEPTH", "", false).ToString(),
                               "", Settings.ReadC("SET_DE_QC_COLOR"), tst.GetGwLevels());
                Chart.LoadChart(chartArea, grid, 4, 0, "Линейная скорость, м/с", App.Dict.GetValue("LBL_DEPTH", "", false).ToString(),
                               "", Settings.ReadC("SET_DE_QC_COLOR"), tst.GetGwLevels());
                Chart.LoadChart(chartArea, grid, 5, 0, s_Char, App.Dict.GetValue("LBL_DEPTH", "", false).ToString(),
                                "", Settings.ReadC("SET_DE_" + s_CharMnemo + "_COLOR"), tst.GetGwLevels());
                chartArea.SetLayout();
            }
        }

        /// <summary>
        /// Draws the same depth plots as LoadReportDRT, then transposes valslist into method series
        /// as LoadReportSTN does. Colours here repeat after seven entries, and the series go only
        /// into chartArea1.
        /// </summary>
        void LoadReportDRTN(string s_Char, string s_CharMnemo, List<double[]> valslist, string[] names)
        {
            wfh.Visibility = Visibility.Visible;
            if (eqtype == 9)
            {
                chartArea.Clear();
                Chart.LoadChart(chartArea, grid, 1, 0, "Осевая нагрузка, Н", App.Dict.GetValue("LBL_DEPTH", "", false).ToString(),
                                "", Settings.ReadC("SET_DE_QC_COLOR"), tst.GetGwLevels());
                Chart.LoadChart(chartArea, grid, 2, 0, "Крутящий момент, Нм", App.Dict.GetValue("LBL_DEPTH", "", false).ToString(),
                                "", Settings.ReadC("SET_DE_QC_COLOR"), tst.GetGwLevels());
                Chart.LoadChart(chartArea, grid, 3, 0, "Частота оборотов, Гц", App.Dict.GetValue("LBL_DEPTH", "", false).ToString(),
                               "", Settings.ReadC("SET_DE_QC_COLOR"), tst.GetGwLevels());
                Chart.LoadChart(chartArea, grid, 4, 0, "Линейная скорость, м/с", App.Dict.GetValue("LBL_DEPTH", "", false).ToString(),
                               "", Settings.ReadC("SET_DE_QC_COLOR"), tst.GetGwLevels());
                Chart.LoadChart(chartArea, grid, 5, 0, s_Char, App.Dict.GetValue("LBL_DEPTH", "", false).ToString(),
                                "", Settings.ReadC("SET_DE_" + s_CharMnemo + "_COLOR"), tst.GetGwLevels());
                chartArea.SetLayout();
            }

            Color[] colorlist = new Color[] { Color.DarkGreen,
                            Color.DarkOrange,
                            Color.DarkRed,
                            Color.DarkMagenta,
                            Color.DarkGoldenrod,
                            Color.DarkCyan,
                            Color.LightSkyBlue
            };

            List<StatGraphData> dataset = new List<StatGraphData>();
            double[] depths = Array.ConvertAll<object, double>(DBUtil.Helper.getDataColumnFromGrid(grid, 0), (object o) => { return (double)o; });
            double[] vals = new double[valslist.Count];
            int j = 0;
            double[] column = valslist[0];
            List<double> tempvals = new List<double>();

            for (int i = 0; i < column.Length - 1; i++)
            {
                foreach (double[] lr in valslist)
                {
                    tempvals.Add(lr[j]);
                }
                vals = tempvals.ToArray();
                tempvals.Clear();
                dataset.Add(new StatGraphData(vals, depths, colorlist[j % colorlist.Length], App.Dict.GetValue(names[i], "", false).ToString(), "line", App.Dict.GetValue("LBL_DEPTH", "", false).ToString(), s_Char));
                j++;
            }
            vals = new double[valslist.Count];
            foreach (double[] lr in valslist)
            {
                tempvals.Add(lr[lr.Length - 1]);
            }
            vals = tempvals.ToArray();
            tempvals.Clear();
            dataset.Add(new StatGraphData(vals, depths, Color.Black, App.Dict.GetValue("CMT_NORMATIVE", "", false).ToString().Remove(0, 1), "line", App.Dict.GetValue("LBL_DEPTH", "", false).ToString(), s_Char));

            chartArea1.Clear();
            Chart.LoadChartNormative(chartArea1, App.Dict.GetValue("MSG_STATGRAPH", "", false).ToString(), dataset);
            chartArea1.SetLayout();
        }

        /// <summary>
        /// Draws only the two input plots for eqtype 5 or 6 in chartArea. The characteristic's
        /// method and normative series go to chartArea1 in the same way as LoadReportDRTN.
        /// </summary>
        void LoadReportDTN(string s_Char, string s_CharMnemo, List<double[]> valslist, string[] names)
        {
            wfh.Visibility = Visibility.Visible;
            if (eqtype == 5)
            {
                chartArea.Clear();
                Chart.LoadChart(chartArea, grid, 1, 0, Chart.getXLabel("N60"), App.Dict.GetValue("LBL_DEPTH", "", false).ToString(),
                                Chart.getChartTitle("N60"), Settings.ReadC("SET_DE_QC_COLOR"), tst.GetGwLevels());
                Chart.LoadChart(chartArea, grid, 2, 0, Chart.getXLabel("C"), App.Dict.GetValue("LBL_DEPTH", "", false).ToString(),
                                Chart.getChartTitle("C"), Settings.ReadC("SET_DE_QC_COLOR"), tst.GetGwLevels());
                chartArea.SetLayout();
            }
            if (eqtype == 6)
            {
                chartArea.Clear();
                Chart.LoadChart(chartArea, grid, 1, 0, Chart.getXLabel("Pd"), App.Dict.GetValue("LBL_DEPTH", "", false).ToString(),
                                Chart.getChartTitle("Pd"), Settings.ReadC("SET_DE_QC_COLOR"), tst.GetGwLevels());
                Chart.LoadChart(chartArea, grid, 2, 0, " ", App.Dict.GetValue("LBL_DEPTH", "", false).ToString(),
                                App.Dict.GetValue("LBL_NN", "", false).ToString(), Settings.ReadC("SET_DE_QC_COLOR"), tst.GetGwLevels());
                chartArea.SetLayout();
            }

            Color[] colorlist = new Color[] { Color.DarkGreen,
                            Color.DarkOrange,
                            Color.DarkRed,
                            Color.DarkMagenta,
                            Color.DarkGoldenrod,
                            Color.DarkCyan,
                            Color.LightSkyBlue
            };

            List<StatGraphData> dataset = new List<StatGraphData>();
            double[] depths = Array.ConvertAll<object, double>(DBUtil.Helper.getDataColumnFromGrid(grid, 0), (object o) => { return (double)o; });
            double[] vals = new double[valslist.Count];
            int j = 0;
            double[] column = valslist[0];
            List<double> tempvals = new List<double>();

            for (int i = 0; i < column.Length - 1; i++)
            {
                foreach (double[] lr in valslist)
                {
                    tempvals.Add(lr[j]);
                }
                vals = tempvals.ToArray();
                tempvals.Clear();
                dataset.Add(new StatGraphData(vals, depths, colorlist[j % colorlist.Length], App.Dict.GetValue(names[i], "", false).ToString(), "line", App.Dict.GetValue("LBL_DEPTH", "", false).ToString(), s_Char));
                j++;
            }
            vals = new double[valslist.Count];
            foreach (double[] lr in valslist)
            {
                tempvals.Add(lr[lr.Length - 1]);
            }
            vals = tempvals.ToArray();
            tempvals.Clear();
            dataset.Add(new StatGraphData(vals, depths, Color.Black, App.Dict.GetValue("CMT_NORMATIVE", "", false).ToString().Remove(0, 1), "line", App.Dict.GetValue("LBL_DEPTH", "", false).ToString(), s_Char));

            chartArea1.Clear();
            Chart.LoadChartNormative(chartArea1, App.Dict.GetValue("MSG_STATGRAPH", "", false).ToString(), dataset);
            chartArea1.SetLayout();
        }

        /// <summary>
        /// Opens column 2 of globalgrid to 200 and widens the window to 1400. HidingDefinition
        /// reverses this with 0 and 1200, and both need at least three column definitions.
        /// </summary>
        private void ShowingDefinition()
        {
            ColumnDefinition gridCol = globalgrid.ColumnDefinitions[2];
            gridCol.Width = new GridLength(200);
            this.Width = 1400;
        }
        private void HidingDefinition()
        {
            ColumnDefinition gridCol = globalgrid.ColumnDefinitions[2];
            gridCol.Width = new GridLength(0);
            this.Width = 1200;
        }

        void LoadReport()
        {
        }

        private void mnuSettings_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Opens the correlation dialog for test type 1 modally, then rebuilds the characteristic
        /// list once it closes. The three handlers below do the same with codes 6, 2 and 3.
        /// </summary>
        private void mnuCorrelationEquationsSt_Click(object sender, RoutedEventArgs e)
        {
            CorrelationToUse_Form correlationsForm = new CorrelationToUse_Form(1);
            correlationsForm.ShowDialog();
            FillCorrelations();
        }
        private void mnuCorrelationEquationsFSt_Click(object sender, RoutedEventArgs e)
        {
            CorrelationToUse_Form correlationsForm = new CorrelationToUse_Form(6);
            correlationsForm.ShowDialog();
            FillCorrelations();
        }

        private void mnuCorrelationEquationsDt_Click(object sender, RoutedEventArgs e)
        {
            CorrelationToUse_Form correlationsForm = new CorrelationToUse_Form(2);
            correlationsForm.ShowDialog();
            FillCorrelations();
        }

        private void mnuCorrelationEquationsDrt_Click(object sender, RoutedEventArgs e)
        {
            CorrelationToUse_Form correlationsForm = new CorrelationToUse_Form(3);
            correlationsForm.ShowDialog();
            FillCorrelations();
        }

        /// <summary>
        /// Exports grid through exportDatagrid, starting in the folder from SET_REPORTPATH and
        /// using the dictionary texts for the save dialog's title and filter.
        /// </summary>
        private void BTN_XLS_Click(object sender, RoutedEventArgs e)
        {
            string p = (string)Settings.Read("SET_REPORTPATH");
            DBUtil.Helper.exportDatagrid(new DataGrid[1] { grid }, p, App.Dict.GetValue("LBL_EXCELSAVE", "", false).ToString(), App.Dict.GetValue("LBL_EXCELFILTER", "", false).ToString());
        }

        /// <summary>
        /// Runs tst.Process, GetAllIds and SaveChars in that order on the current test. When there
        /// is no test, it reports tp's name between the two parts of the no-test message, which is
        /// the only use of the freshly loaded tp.
        /// </summary>
        private void Process()
        {
            Test tst = this.tst;
            TestPlace tp = App.prj.GetTestPlace(TestPlaceId);
            if (tst != null)
            {
                tst.Process();
                tst.GetAllIds();
                tst.SaveChars();
                LoadReport();
            }
            else
            {
                MessageBox.Show(App.Dict.GetValue("MSG_NO_TEST1", "", false).ToString() + " " + tp.nm + " " + App.Dict.GetValue("MSG_NO_TEST2", "", false).ToString());
            }
        }
        private void BTN_EXP_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Saves only the main chart in zgc; the statistical chart in chartArea1 is not included.
        /// </summary>
        private void BTN_SAVEGRAPH_CLICK(object sender, RoutedEventArgs e)
        {
            chartArea.zgc.SaveAs();
        }

        /// <summary>
        /// Acts only on cm: nodes and expects a selected item. When tp.DefineTPCMid accepts the
        /// method for its class, every sibling loses bold and this node is bolded as the one in
        /// use.
        /// </summary>
        private void mnuDefineCorr_Click(object sender, RoutedEventArgs e)
        {
            TreeViewItem item = TrvCorrelations.SelectedItem as TreeViewItem;
            string val = item.Tag.ToString();
            string typ = val.Split(':')[0];
            if (typ == "cm")
            {
                int id_calcmethod = int.Parse(val.Split(';')[0].Split(':')[1]);
                int id_stcmethod = int.Parse(val.Split(';')[2]);
                if (tp.DefineTPCMid(id_calcmethod, id_stcmethod))
                {
                    ClearFontWeightInGroup(item);
                    updateTrvItem(item, true);
                }
            }
        }

        /// <summary>
        /// Focuses the tree item under the mouse, found by walking up from the clicked element, so
        /// a right click acts on the item it lands on.
        /// </summary>
        private void TrvRightButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {

            TreeViewItem treeViewItem = VisualUpwardSearch<TreeViewItem>(e.OriginalSource as DependencyObject) as TreeViewItem;

            if (treeViewItem != null)
            {
                treeViewItem.Focus();
            }
        }

        /// <summary>
        /// Climbs visual parents until it reaches an element whose exact runtime type is T, or null
        /// at the top. A subclass of T does not match.
        /// </summary>
        static DependencyObject VisualUpwardSearch<T>(DependencyObject source)
        {
            while (source != null && source.GetType() != typeof(T))
                source = VisualTreeHelper.GetParent(source);
            return source;
        }

        /// <summary>
        /// Processing runs on the UI thread between showing the splash and a 500 ms fade-out, so
        /// the window does not respond until it finishes.
        /// </summary>
        private void BTN_PRC_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.SplashScreen tmpsplashscreen = new System.Windows.SplashScreen("Resources/SplashScreen.png");
            tmpsplashscreen.Show(false);
            Process();
            tmpsplashscreen.Close(TimeSpan.FromMilliseconds(500));
        }

        /// <summary>
        /// Opens TPCalcMethods_Form modally for the current test place with code 1, then rebuilds
        /// the table so method choices made there are applied. Codes 2 and 3 in the next two
        /// handlers follow the same path.
        /// </summary>
        private void mnuCorrelationCohession_Click(object sender, RoutedEventArgs e)
        {
            TPCalcMethods_Form freezeForm = new TPCalcMethods_Form(tst.link_testplaces.Value, 1);
            freezeForm.ShowDialog();
            TrvCorrelationsSelect();
        }
        private void mnuCorrelationNonCohession_Click(object sender, RoutedEventArgs e)
        {
            TPCalcMethods_Form freezeForm = new TPCalcMethods_Form(tst.link_testplaces.Value, 2);
            freezeForm.ShowDialog();
            TrvCorrelationsSelect();
        }
        private void mnuCorrelationFreeze_Click(object sender, RoutedEventArgs e)
        {
            TPCalcMethods_Form freezeForm = new TPCalcMethods_Form(tst.link_testplaces.Value, 3);
            freezeForm.ShowDialog();
            TrvCorrelationsSelect();
        }

        /// <summary>
        /// The splash is closed at once, before the help dialog is shown modally.
        /// </summary>
        private void Help_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.SplashScreen tmpsplashscreen = new System.Windows.SplashScreen("Resources/SplashScreen.png");
            tmpsplashscreen.Show(false);
            info_help_Form DynamicForm = new info_help_Form("Correlations_Form", 1);
            tmpsplashscreen.Close(TimeSpan.FromMilliseconds(0));
            DynamicForm.ShowDialog();
            DynamicForm = null;
        }
    }
}
