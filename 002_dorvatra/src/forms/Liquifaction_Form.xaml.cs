/*
 * Runs liquefaction calculations for the test places of the current project. FillTP queries the
 * buildings and their test places and builds a two-level tree whose item tags ("bld:id", "tp:id")
 * drive the selection handler. Selecting a test place loads it into tp and calls InitTP, which
 * creates or updates its Liquifaction object and binds the input and output tables to the two
 * grids. The ribbon buttons set ForceEtId, which both narrows the tree to one equipment type and
 * chooses the form title. Calculation, saving, diagrams, horizontal movement and export all work
 * on the selected tp and do nothing, or show a message, when none is selected.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DBUtil;
using dorvatra.common;
using dorvatra.models;

namespace dorvatra.forms
{
    /// <summary>
    /// Interaction logic for Liquifaction_Form.xaml
    /// </summary>
    public partial class Liquifaction_Form : Window
    {
        /// <summary>
        /// The selected test place and its building. tp is null while a building or nothing is
        /// selected, and that hides the calculation panel.
        /// </summary>
        private TestPlace tp { get; set; }
        private Building bld { get; set; }

        /// <summary>
        /// Ids of the selected building and test place. FillTP reads them to restore the selection
        /// after the tree is rebuilt.
        /// </summary>
        private int ObjectId { get; set; }
        private int TPId { get; set; }
        /// <summary>
        /// Equipment-type id chosen through the ribbon toggles. Null means no type has been forced.
        /// </summary>
        private int? ForceEtId { get; set; }

        public Liquifaction_Form()
        {
            InitializeComponent();
            LFPanel.Visibility = Visibility.Collapsed;
            tp = null;
            bld = null;
            ForceEtId = null;
           
            // The splash screen covers the tree loading, which runs one extra query for each test
            // place.
            var splash = new SplashScreen("Resources/SplashScreen.png");
            splash.Show(false);
            ClearTB();
            FillTP();
            splash.Close(TimeSpan.FromMilliseconds(500));       
        }

        private void FillTP()
        {
            TrvTestPlaces.Items.Clear();

            var root = new TreeViewItem();
            TreeViewItem bldroot = null;
            TreeViewItem tproot = null;

            root.Header = App.prj.nm;
            root.Tag = "0";
            root.IsExpanded = true;

            string strforSQL = "";

            // Only the ids 1, 3, 5 and 6 produce an equipment-type filter. Any other value,
            // including null and 7, leaves the query unfiltered.
            if (ForceEtId == 1 && ForceEtId != null)
            {
                strforSQL = "(1)";
            }
            else
            {
                if (ForceEtId == 3 && ForceEtId != null)
                {
                    strforSQL = "(3)";
                }
                else
                {
                    if (ForceEtId == 5 && ForceEtId != null)
                    {
                        strforSQL = "(5)";
                    }
                    else
                    {
                        if (ForceEtId == 6 && ForceEtId != null)
                        {
                            strforSQL = "(6)";
                        }
                    }
                }
            }

            if (strforSQL != "")
            {
                // Keeps only the test places that have at least one test on equipment of the
                // chosen type.
                strforSQL = "and exists (select 1 from tests t join equipment eq on t.link_equipment = eq.id where t.link_testplaces = tp.id and eq.link_equiptypes in " + strforSQL + ") ";
            }

            // The rows are ordered by building id, so all test places of one building are
            // adjacent. The loop below depends on this order to open a new building node only when
            // the id changes.
            ResultData res = App.db.OpenSQLP("select b.id as idBld, tp.id as idTp, b.nm as nmBld, tp.nm || ' - ' || et.nm as nmTp from buildings b left join testplaces tp on b.id = tp.link_buildings left join tests t2 on t2.link_testplaces = tp.id join equipment eq on t2.link_equipment = eq.id join equiptypes et on eq.link_equiptypes = et.id where b.link_projects =  @p1 " + strforSQL + "order by b.id, tp.nm", new object[] { App.prj.id });

            int curbld = -1;
            foreach (DataRow row in res.Data.Rows)
            {
                if (curbld != Int32.Parse(row["idBld"].ToString()))
                {
                    bldroot = new TreeViewItem();
                    
                    bldroot.Header = row["nmBld"].ToString();
                    bldroot.Tag = "bld:" + row["idBld"].ToString();

                    root.Items.Add(bldroot);  
                }

                if (Int32.Parse(row["idBld"].ToString()) == ObjectId)
                {
                    bldroot.IsSelected = true;
                    bldroot.IsExpanded = true;
                }

                // Buildings without test places come back from the left join with an empty idTp,
                // and they get no child node.
                if (row["idTp"].ToString() != "")
                {
                    // One tree node is added for each row this view returns for the test place, so
                    // a test place can appear more than once or not at all.
                    var tt = App.db.OpenSQLP("select eqtypecode from v_testplaces where id = @p1", new string[] { row["idTp"].ToString() });

                    foreach (DataRow rw in tt.Data.Rows)
                    {
                        tproot = new TreeViewItem();

                        tproot.Header = row["nmTp"].ToString();
                        tproot.Tag = "tp:" + row["idTp"].ToString();

                        bldroot.Items.Add(tproot);

                        // Re-selects the test place that was selected before the tree was rebuilt.
                        if (TPId == Int32.Parse(row["idTp"].ToString()))
                        {
                            tproot.IsSelected = true;
                        }
                    }

                    // Loads the tests of this test place into the project while the tree is built.
                    App.prj.GetTestByTestplace((int)row["idTp"]);
                }
                curbld = Int32.Parse(row["idBld"].ToString());
            }
            TrvTestPlaces.Items.Add(root); 
        }

        private void TrvTestPlaces_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if ((TreeViewItem)e.NewValue != null)
            {
                int tmpObjId = ObjectId;
                string tag = ((TreeViewItem)e.NewValue).Tag.ToString();
                string parentTag;

                // A test-place node's parent is its building node. The building id is read from
                // that parent's tag.
                if (tag.Split(':')[0] == "tp")
                    parentTag = ((TreeViewItem)((TreeViewItem)e.NewValue).Parent).Tag.ToString();
                else
                    parentTag = "";

                if (tag.Split(':')[0] == "tp")
                {             
                    ObjectId = Int32.Parse(parentTag.Split(':')[1]);
                    TPId = Int32.Parse(tag.Split(':')[1]);
                    tp = App.prj.GetTestPlace(TPId);

                    InitTP();
                }

                if (tag.Split(':')[0] == "bld")
                {
                    ObjectId = Int32.Parse(tag.Split(':')[1]);

                    TPId = 0;
                    tp = null;
                }

                // The building is loaded again only when the selection moves to a different
                // building.
                if (ObjectId > 0 && tmpObjId != ObjectId)
                {
                    bld = App.prj.GetBuilding(ObjectId);
                }
            }

            if (tp != null)
            {
                LFPanel.Visibility = Visibility.Visible;
            }
            else
            {
                LFPanel.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Maps an equipment-type id to a dictionary key for the window title. Ids 1 and 3 share
        /// the CPT key. Unknown ids give an empty key.
        /// </summary>
        private string GetTitle(int etId)
        {
            string str = "";

            if (etId == 1 || etId == 3)
                return "LF_CPT";
            else
                if (etId == 7)
                    return "LF_SCPTU";
                else
                    if (etId == 5)
                        return "LF_SPT";
                    else
                        if (etId == 6)
                            return "LF_GOST";

            return str;
        }

        private void InitTP()
        {
            Test test = tp.GetTest();

            // A test place with no liquefaction object gets one built from its test with default
            // parameters. An existing one is switched to the forced equipment type instead.
            if (tp.LF == null)
            {
                tp.LF = new Liquifaction(0, test.link_equipment.Value, 0, 0, 7.5, 0.2, test, 0, 1.0, 0, ForceEtId);
            } else
                tp.LF.SetEtId(ForceEtId);

            if (ForceEtId != null)
                Title = App.Dict.GetValue(GetTitle(ForceEtId.Value)).ToString();
            else
                Title = App.Dict.GetValue(GetTitle(tp.LF.etid)).ToString();

            // Clearing DataContext before setting it again makes the bindings refresh even when
            // the same test place is chosen again.
            this.DataContext = null;
            this.DataContext = tp;

            inpDataDG.ItemsSource = null;

            // Captions are applied through the shared handler once the grid generates its columns.
            // The handler is attached again on each call.
            inpDataDG.AutoGeneratedColumns += grid_AutoGeneratedColumns;

            inpDataDG.ItemsSource = tp.LF.inpDataDT.DefaultView;

            outDataDG.ItemsSource = null;
            outDataDG.AutoGeneratedColumns += grid_AutoGeneratedColumns;
            outDataDG.ItemsSource = tp.LF.outDataDT.DefaultView;
        }

        /// <summary>
        /// Hides the first column and sets each column header by looking up the matching DataTable
        /// column caption in the dictionary. This relies on the grid columns being in the same
        /// order as the table columns.
        /// </summary>
        public static void grid_AutoGeneratedColumns(object sender, EventArgs e)
        {
            var dataGrid = sender as DataGrid;

            var dt = (DataView)dataGrid.ItemsSource;
 
            int i = 0;
            
            foreach (DataGridColumn column in dataGrid.Columns)
            {
                if (i <= 0)
                    column.Visibility = Visibility.Hidden;

                column.Header = App.Dict.GetValue(dt.Table.Columns[i].Caption).ToString();
                i++;
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (tp != null)
                if (tp.LF != null)
                    tp.LF.Save();
        }

        private void GorizontalMoveButton_Click(object sender, RoutedEventArgs e)
        {
            if (tp != null)
            {
                // Horizontal movement needs the FS characteristic on the first layer of the first
                // test, which the liquefaction calculation produces. Otherwise the user is asked
                // to run that calculation first.
                if (tp.Tests[0].layers[0].IsCharExists("FS"))
                {
                    var form = new HorizontalMove_Form(Magnitude.Text, AccelG.Text, TPId);
                    form.ShowDialog();
                }
                else
                {
                    MessageBox.Show(App.Dict.GetValue("MSG_CALCFIRSTLIQ").ToString());
                }
            }
            else
                MessageBox.Show(App.Dict.GetValue("MSG_SELECTTP").ToString());
        }

        private void RibbonButton_Click(object sender, RoutedEventArgs e)
        {
            if (tp != null)
                if (tp.LF != null)
                {
                    var splash = new SplashScreen("Resources/SplashScreen.png");
                    splash.Show(false);

                    // Calculates, then saves, then rebinds the output grid so that the new columns
                    // and values are shown.
                    tp.LF.Calc();
                    tp.LF.Save();

                    outDataDG.ItemsSource = null;
                    outDataDG.AutoGeneratedColumns += grid_AutoGeneratedColumns;
                    outDataDG.ItemsSource = tp.LF.outDataDT.DefaultView;

                    splash.Close(TimeSpan.FromMilliseconds(500));
                }
        }

        private void RibbonButton_Click_1(object sender, RoutedEventArgs e)
        {
            if (tp != null)
                if (tp.LF != null)
                {
                    var form = new LiquefactionDiagram_Form(tp, Title);
                    form.ShowDialog();
                }
        }

        /// <summary>
        /// Exports the output grid to Excel, starting in the report folder read from the settings.
        /// </summary>
        private void RibbonButton_Click_2(object sender, RoutedEventArgs e)
        {
            var dir = (string)Settings.Read("SET_REPORTPATH");

            Helper.exportDatagrid(new DataGrid[] { outDataDG }, dir, App.Dict.GetValue("LBL_EXCELSAVE").ToString(), App.Dict.GetValue("LBL_EXCELFILTER").ToString());
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            if (tp != null)
            {
                // Clears the stored Vs values and reloads the input table, then rebinds the input
                // grid to show the reloaded data.
                tp.ClearParam("Vs");
                if (tp.LF != null)
                {
                    tp.LF.LoadInpData();
                    inpDataDG.ItemsSource = tp.LF.inpDataDT.DefaultView;
                }
            }
        }

        private void ClearTB()
        {
            TB_CPT.IsChecked = false;
            TB_SCPTU.IsChecked = false;
            TB_SPT.IsChecked = false;
            TB_DCPT.IsChecked = false;
        }

        /// <summary>
        /// Each of these four toggle handlers forces one equipment type, leaves only its toggle
        /// checked, sets the title and rebuilds the tree.
        /// </summary>
        private void RibbonButton_Click_4(object sender, RoutedEventArgs e)
        {
            ForceEtId = 1;
            ClearTB();
            TB_CPT.IsChecked = true;
            Title = App.Dict.GetValue(GetTitle((int)ForceEtId)).ToString();
            FillTP();
        }

        private void RibbonButton_Click_5(object sender, RoutedEventArgs e)
        {
            ForceEtId = 7;
            ClearTB();
            TB_SCPTU.IsChecked = true;
            Title = App.Dict.GetValue(GetTitle((int)ForceEtId)).ToString();
            FillTP();
        }

        private void RibbonButton_Click_6(object sender, RoutedEventArgs e)
        {
            ForceEtId = 5;
            ClearTB();
            TB_SPT.IsChecked = true;
            Title = App.Dict.GetValue(GetTitle((int)ForceEtId)).ToString();
            FillTP();
        }

        private void RibbonButton_Click_7(object sender, RoutedEventArgs e)
        {
            ForceEtId = 6;
            ClearTB();
            TB_DCPT.IsChecked = true;
            Title = App.Dict.GetValue(GetTitle((int)ForceEtId)).ToString();
            FillTP();
        }

        /// <summary>
        /// Switches the CRR and qc1N captions between the sand variant and the general variant,
        /// depending on whether the selected CRR method has id 263. The table captions change so
        /// that later column generation uses them, and the visible headers change at once when
        /// columns exist. Any exception here is swallowed.
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (tp != null)
                    if (tp.LF != null)
                        if (tp.LF.CRRCm != null)
                            if (tp.LF.crrNum != null)
                            {
                                if (tp.LF.CRRCm.id == 263)
                                {
                                    tp.LF.outDataDT.Columns[(int)tp.LF.crrNum].Caption = "LBL_CRR_SAND";
                                    if (tp.LF.qc1nNum != null)
                                        tp.LF.outDataDT.Columns[(int)tp.LF.qc1nNum].Caption = "LBL_QC1N_SAND";
                                    if (outDataDG.Columns.Count > 0)
                                    {
                                        outDataDG.Columns[(int)tp.LF.crrNum].Header = App.Dict.GetValue("LBL_CRR_SAND").ToString();
                                        if (tp.LF.qc1nNum != null)
                                            outDataDG.Columns[(int)tp.LF.qc1nNum].Header = App.Dict.GetValue("LBL_QC1N_SAND").ToString();
                                    }
                                }
                                else
                                {
                                    tp.LF.outDataDT.Columns[(int)tp.LF.crrNum].Caption = "LBL_CRR";
                                    if (tp.LF.qc1nNum != null)
                                        tp.LF.outDataDT.Columns[(int)tp.LF.qc1nNum].Caption = "LBL_QC1N";
                                    if (outDataDG.Columns.Count > 0)
                                    {
                                        outDataDG.Columns[(int)tp.LF.crrNum].Header = App.Dict.GetValue("LBL_CRR").ToString();
                                        if (tp.LF.qc1nNum != null)
                                            outDataDG.Columns[(int)tp.LF.qc1nNum].Header = App.Dict.GetValue("LBL_QC1N").ToString();
                                    }
                                }
                            }
            }
            catch
            {
            }
        }

        private void mnuHelp_Click(object sender, RoutedEventArgs e)
        {
            var splash = new SplashScreen("Resources/SplashScreen.png");
            splash.Show(false);
            // The splash is closed before the help dialog opens, so the modal dialog is not hidden
            // behind it.
            info_help_Form form = new info_help_Form("Liquifaction_Form", 1);
            splash.Close(TimeSpan.Zero);

            form.ShowDialog();
            form = null;
        }
    }
}
