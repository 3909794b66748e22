/*
 * A WPF window for slope-stability input. For the selected test place it builds a per-layer table
 * of depth, Ic, unit weight, c and phi, shows it in a grid, and plots the checked parameters
 * against depth with the lithology columns. It reads the calculation settings into a
 * StabilitySlope object and passes it to the view model, then opens a section view or a
 * visualization window. The dt table and the two checklists (chart parameters and calculation
 * methods) are shared state: Preparegrd and listflag rebuild them, and the chart, statistics and
 * build commands read them. Nearly every handler first closes the methods popup through
 * IsFocus(false).
 */
using DBUtil;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Linq;
using dorvatra.models;
using System.Windows.Forms.Integration;
using System.Windows.Documents;
using System.ComponentModel;

namespace dorvatra.forms
{
    public partial class StabilitySlope_Form : Window
    {
        /// <summary>
        /// View model taken from DataContext; it is read again when the startup timer ticks.
        /// </summary>
        GeoModel_ViewModel vm;
        /// <summary>
        /// Chart wrapper over the zgc control; ZGPaint_Graph replaces it on every redraw.
        /// </summary>
        dorvatra.common.ChartArea chartArea;
        /// <summary>
        /// Per-layer table for the current test place, with columns height, Ic, Gamma, c and phi in
        /// that order; Preparegrd replaces it, and the chart, the point-click lookup and the
        /// statistics read it.
        /// </summary>
        public DataTable dt;
        /// <summary>
        /// Holds the table while Preparegrd fills it; dt is then taken from it with ToTable.
        /// </summary>
        DataView dv = new DataView();
        /// <summary>
        /// Checklist behind the methods popup. Row id 0 is the "all" entry; every other row has id
        /// equal to its index in list plus one. It is handed to GeomCalc when a section is built.
        /// </summary>
        List<CheckList> SelectedMethods = new List<CheckList>();
        /// <summary>
        /// Localized headers in the same order as dt's columns (depth, Ic, gamma, c, phi). They
        /// serve as grid headers, chart series titles, chart checklist names from index 1 on, and
        /// statistics labels.
        /// </summary>
        string[] colname = new string[] { App.Dict.GetValue("LBL_DEPTH").ToString(), App.Dict.GetValue("PRM_IC").ToString(), "" + App.Dict.GetValue("CHR_GAMMA") + ", " + App.Dict.GetValue("UNT_KNM3"), "" + App.Dict.GetValue("LBL_C") + ", " + App.Dict.GetValue("UNT_KPA"), "" + App.Dict.GetValue("LBL_PHI") + ", °" };
        /// <summary>
        /// Dictionary keys of the soil types. The order matches the index used by listsoiltype,
        /// GetSoilBarrier and GetSoil(int).
        /// </summary>
        string[] soils = new string[] { "ST_ORGANIC_SOIL_TO_CLAY", "ST_CLAY", "ST_SILT_MIXTURE", "ST_SAND_MIXTURE", "ST_SAND", "ST_DENSE_TO_GRAVELLY_SAND" };
        /// <summary>
        /// Preparegrd resets this field to empty; the layer processing inside it writes to a local
        /// of the same name.
        /// </summary>
        string err = "";
        /// <summary>
        /// Localized calculation method names. Index 1 is the default in both the combo box and the
        /// popup checklist.
        /// </summary>
        string[] list = new string[]{App.Dict.GetValue("SLP_CALC_METHOD0").ToString(), App.Dict.GetValue("SLP_CALC_METHOD1").ToString(), App.Dict.GetValue("SLP_CALC_METHOD2").ToString(),
        App.Dict.GetValue("SLP_CALC_METHOD3").ToString(), App.Dict.GetValue("SLP_CALC_METHOD4").ToString(), App.Dict.GetValue("SLP_CALC_METHOD5").ToString(), App.Dict.GetValue("SLP_CALC_METHOD6").ToString()};
        /// <summary>
        /// Calculation type names; the selected index is copied into StabilitySlope.CalcType.
        /// </summary>
        string[] list1 = new string[] { App.Dict.GetValue("SLP_HALFPROB").ToString(), App.Dict.GetValue("SLP_DETERM").ToString() };
        /// <summary>
        /// Calculation settings object; CalcRefresh replaces it with a new instance each time it
        /// runs.
        /// </summary>
        public dorvatra.models.StabilitySlope GeomCalc;
        /// <summary>
        /// Mirrors Popup.IsOpen so chselector_Click can toggle the popup.
        /// </summary>
        private bool popup_bool;
        /// <summary>
        /// Ids of the selected building and test place. They stay 0 until something is selected,
        /// and the menu commands check for a value above 0.
        /// </summary>
        int ObjectId, TPId;

        //Формы
        public StabilitySlope_Form(models.Projects pprj, int pObjectId = 0)
        {

            InitializeComponent();

            chartArea = new dorvatra.common.ChartArea(zgc);
            vm = this.DataContext as GeoModel_ViewModel;
            listflag();
            AddTextBox();
            // The rest of setup is deferred to the dispatcher by at least 0.1 s. Attaching Tick
            // after Start still works because ticks are raised later on the dispatcher.
            DispatcherTimer timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromSeconds(0.1);
            timer.Start();
            timer.Tick += (sender, args) =>
            {
                // Stopping first makes the handler run only once.
                timer.Stop();
                vm = this.DataContext as GeoModel_ViewModel;
                vm.OnAddSettings();
                // OnAddSettings appends an entry, so the last item is the one just added.
                vm.SelectedSettings = vm.Settings[vm.Settings.Count - 1];
                cmbProperties.SelectedIndex = 18;
                
                // Preselects the first test place and fills the grid and chart for it, so the form
                // opens with data when any test place exists.
                if (listTPs.Items.Count > 0)
                {
                    listTPs.SelectedIndex = 0;
                    TPInfo TPInfo = listTPs.SelectedItem as TPInfo;
                    if (TPInfo != null)
                    {
                                       
                        TPId = TPInfo.TP.id;
                        Preparegrd(TPInfo.TP.id);
                    }
                }
                // Preselects the first building only to record its id for the object-parameters
                // menu.
                if (listBLds.Items.Count > 0)
                {
                    listBLds.SelectedIndex = 0;
                    BuildingInfo BuildingInfo = listBLds.SelectedItem as BuildingInfo;
                    if (BuildingInfo != null)
                    {
                        
                        ObjectId = BuildingInfo.Building.id;
                    }
                }
            };

        }

        /// <summary>
        /// Numeric entry filter for the seven settings text boxes. Every key except Backspace and
        /// the top-row digits is marked handled and so swallowed. Comma, period and Oem2 are then
        /// turned into a "." inserted at the caret, and minus toggles a sign.
        /// </summary>
        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            IsFocus(false);
            TextBox textBox = sender as TextBox;
            int position = textBox.CaretIndex;
            if (e.Key != Key.Back &&
            e.Key != Key.D0 && e.Key != Key.D1 && e.Key != Key.D2 && e.Key != Key.D3 && e.Key != Key.D4 && e.Key != Key.D5 &&
            e.Key != Key.D6 && e.Key != Key.D7 && e.Key != Key.D8 && e.Key != Key.D9)
            {
                e.Handled = true;
            }
            // All three separator keys insert ".", so input is written with a point whatever
            // separator key is pressed.
            if ((e.Key == Key.OemComma) || (e.Key == Key.OemPeriod) || (e.Key == Key.Oem2))
            {
                textBox.Text = textBox.Text.Insert(position, ".");
                textBox.CaretIndex = position + 1;
            }

            if (e.Key == Key.OemMinus)
            {
                // A second minus press removes every "-" in the text. For example, "-2.5" becomes
                // "2.5".
                if (textBox.Text.Contains("-") == true)
                {
                    string txt = textBox.Text.Replace("-", "");
                    textBox.Text = txt;
                    e.Handled = true;
                    return;
                }
                // Prepending one character shifts the text right by one, so the caret moves by one
                // to stay next to the same digit.
                textBox.Text = "-" + textBox.Text;
                textBox.CaretIndex = position + 1;
            }

        }

        //Рефреш визуальной части
        private void CalcRefresh()
        {
            // Copies every calculation setting from the controls into a fresh StabilitySlope and
            // passes it to the view model. OnBuildSection depends on this running first, because
            // it then works with the new GeomCalc.
            if (vm != null)
            {
                GeomCalc = new dorvatra.models.StabilitySlope();
                GeomCalc.CalcType = listCalcType.SelectedIndex;
                GeomCalc.Val_Step = Helper.getDbl(Val_Step.Text);
                GeomCalc.min_cci = Helper.getDbl(min_ci.Text);
                GeomCalc.min_phi = Helper.getDbl(min_phi.Text);
                // IsChecked.Value throws if a checkbox is in the indeterminate (null) state.
                GeomCalc.bool_cci = chci.IsChecked.Value;
                GeomCalc.bool_phi = chphi.IsChecked.Value;
                GeomCalc.bool_Section = cbslices.IsChecked.Value;
                GeomCalc.SectionCount = Helper.getInt(SectionCount.Text);
                GeomCalc.Step = Helper.getDbl(Step.Text);
                GeomCalc.Margin = Helper.getDbl(Margin.Text);
                GeomCalc.showall = cbshowall.IsChecked.Value;
                GeomCalc.MaxCount = Helper.getInt(MaxCount.Text);
                vm.OnGeomCalc(GeomCalc);
            }
        }

        //Выбор при нажатии мыши объекта
        private void listBox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            IsFocus(false);
            // One handler serves both lists. ContainerFromElement returns null when the clicked
            // element is not inside the given list, so only the matching branch runs.
            ListBoxItem item = ItemsControl.ContainerFromElement(listTPs, e.OriginalSource as DependencyObject) as ListBoxItem;
            if (item != null)
            {
                TPInfo TPInfo = item.Content as TPInfo;
        
                TPId = TPInfo.TP.id;
                // Selecting a test place rebuilds the grid and chart, and through listflag it also
                // resets both checklists to their defaults.
                Preparegrd(TPInfo.TP.id);
            }

            ListBoxItem item1 = ItemsControl.ContainerFromElement(listBLds, e.OriginalSource as DependencyObject) as ListBoxItem;
            if (item1 != null)
            {
                BuildingInfo BuildingInfo = item1.Content as BuildingInfo;
                ObjectId = BuildingInfo.Building.id;
            }


        }

        //Построение 
        private void RibbonButton_Click(object sender, RoutedEventArgs e)
        {
            IsFocus(false);
            // The sections command needs exactly one checked section and no empty fields.
            // Otherwise it shows a warning and builds nothing.
            if (sender == sect)
            {
                int cntr = 0;
                // Counts the checked sections; cntr ends equal to count.Count.
                var count = (from x in vm.Sections where x.Checked == true select x).ToList();
                foreach (var c in count)
                {
                    cntr++;
                }
                if (cntr == 1)
                {
                    if (CheckText() == 0)
                    {
                        OnBuildSection();
                    }
                    else
                        System.Windows.Forms.MessageBox.Show("Заполните поля корректно", "Сообщение", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                }
                else
                    System.Windows.Forms.MessageBox.Show("Выберите один разрез", "Сообщение", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);

            }
            if (sender == digm)
            {
                OnBuildCIGM();
            }
        }

        //Проверка вводимых значений
        private int CheckText()
        {
            // Counts the settings boxes that are empty or hold only "-", which is what the minus
            // toggle can leave behind. Zero means every box has some content; the text is not
            // checked for being a valid number.
            int txt_nms = 0;
            TextBox[] textbox = new TextBox[] { SectionCount, Margin, MaxCount, Step, min_ci, min_phi, Val_Step };
            for (int i = 0; i < textbox.Length; i++)
            {
                if (textbox[i].Text == "-" || textbox[i].Text == "")
                {
                    txt_nms++;
                }
            }
            return txt_nms;
        }

        //Построение кривых
        public void OnBuildCIGM()
        {
            // Opens the 3D visualization for the current settings. It needs source data and at
            // least one checked row in SelectedMethods; the "all" row counts too.
            IsFocus(false);
            if (vm.SrcData != null)
            {
                if (SelectedMethods.Where(itm => itm.IsChecked == true).Count() > 0)
                {
        
                    // The splash screen covers the scene build and fades out over 500 ms before
                    // the modal window opens.
                    SplashScreen splashScreen = new SplashScreen("Resources/SplashScreen.png");
                    splashScreen.Show(false);

                    dorvatra.models.GeoVisualization visualization = vm.SelectedSettings.Settings.Visualization;
                    Visualization_Form vis = new Visualization_Form(vm.SelectedSettings.Settings, 1);
                    string VisType;
                    visualization.VisData.FillData(out VisType, false, true);
                    ((dorvatra.forms.Fea_ViewModel)vis.DataContext).BuildScene(0, true, dorvatra.models.Model3DType.Null);
                    splashScreen.Close(TimeSpan.FromMilliseconds(500));
                    vis.ShowDialog();
                    vis = null;

                }
                else
                {
                    string messageBoxText = "Выберите как минимум один 'Метод расчета'";
                    string caption = "Сообщение"; 
                    MessageBoxButton button = MessageBoxButton.OK;
                    MessageBoxImage icon = MessageBoxImage.Warning;
                    MessageBox.Show(messageBoxText, caption, button, icon);
                   
                }
            }
            else
            {
                var messageBoxText = "Выберите 'Параметр или характеристику'";
                string caption = "Сообщение";
                MessageBoxButton button = MessageBoxButton.OK;
                MessageBoxImage icon = MessageBoxImage.Warning;
                MessageBox.Show(messageBoxText, caption, button, icon);
            }
        }

        /// <summary>
        /// Builds the section geometry. It needs source data and selected settings; when
        /// SelectedSettings is null nothing happens and no message is shown. The order matters:
        /// CalcRefresh creates GeomCalc, SaveSettings stores the settings, and only then does
        /// GeomCalc get the method list.
        /// </summary>
        public void OnBuildSection()
        { 
            IsFocus (false);
            if (vm.SrcData != null)
            {
                if (vm.SelectedSettings != null)
                {
                    if (SelectedMethods.Where(itm => itm.IsChecked == true).Count() > 0)
                    {
                        //геометризация разрезов

                        CalcRefresh();
                        //сохраняем настройки
                        vm.SaveSettings();
                        // Passes the list object itself. listflag later creates a new list, so
                        // this one is no longer updated by the popup after that.
                        GeomCalc.SelectedMethods = SelectedMethods;
                        vm.SelectedSettings.Settings.Settings2D.NeedIsolineNums = false;
                        GeometrizationView_Form vis = new GeometrizationView_Form(vm.SelectedSettings.Settings, GeomCalc, 1);
                        vis.OnDrawIsolines(0, 0, false, false, true, false);
                        vis.ShowDialog();
                        // Copies the view result from the closed dialog back into GeomCalc.
                        GeomCalc.vis = vis.vis;
                    }
                    else
                    {
                        string messageBoxText = "Выберите как минимум один 'Метод расчета'";
                        string caption = "Сообщение";
                        MessageBoxButton button = MessageBoxButton.OK;
                        MessageBoxImage icon = MessageBoxImage.Warning;
                        MessageBox.Show(messageBoxText, caption, button, icon);
                    }
                }
            }
            else
            {
                var messageBoxText = "Выберите 'Параметр или характеристику'";
                string caption = "Сообщение";
                MessageBoxButton button = MessageBoxButton.OK;
                MessageBoxImage icon = MessageBoxImage.Warning;
                MessageBox.Show(messageBoxText, caption, button, icon);
            }
        }
        
        //Отображение справки
        private void Help_Click(object sender, RoutedEventArgs e)
        {
            IsFocus(false);
            SplashScreen splashScreen = new SplashScreen("Resources/SplashScreen.png");
            splashScreen.Show(false);
            dorvatra.forms.info_help_Form Help_Form = new info_help_Form("StabilitySlope", 1);
            // Closes the splash as soon as the help form has been constructed, before it is shown.
            splashScreen.Close(TimeSpan.Zero);
            Help_Form.ShowDialog();
            Help_Form = null;
        }
        
        // Чекбокс
        private void chselector_Click(object sender, RoutedEventArgs e)
        {
            // Toggles the methods popup by flipping the mirrored flag.
            if (popup_bool)
            {
                IsFocus(false);
            }
            else
            {
                IsFocus(true);
            }
        }

        /// <summary>
        /// Sets the popup open state and keeps popup_bool in step. It does nothing while Popup is
        /// still null.
        /// </summary>
        private void IsFocus(Boolean bl)
        {
            if (Popup != null)
            {
                Popup.IsOpen = bl;
                popup_bool = bl;
            }
        }

        private void mnuObjectParams_Click(object sender, RoutedEventArgs e)
        {
            IsFocus(false);
            // Opens the buildings form only after a building has been selected; the id is not
            // passed to it.
            if (ObjectId > 0)
            {
                dorvatra.forms.Buildings_Form Buildings_Form = new dorvatra.forms.Buildings_Form();
                Buildings_Form.ShowDialog();
            }
        }

        private void mnuTestPlaceParams_Click(object sender, RoutedEventArgs e)
        {
            IsFocus(false);
            // Opens the test-place form for TPId, or asks the user to choose a test place first.
            if (TPId > 0)
            {
                dorvatra.forms.TestPlaces_Form TestPlaces_Form = new dorvatra.forms.TestPlaces_Form(TPId);
                TestPlaces_Form.ShowDialog();
            }
            else
                System.Windows.Forms.MessageBox.Show("" + App.Dict.GetValue("MSG_MUSTCHOOSETP") + "");

        }

        //Рисуем кривую
        private void BTN_RESET_Click(object sender, RoutedEventArgs e)
        {
            // Restores both checklists to their defaults (all parameters checked, only the second
            // method checked), then redraws the chart.
            IsFocus(false);
            listflag();
            ZGPaint_Graph();
        }

        //Заполнение комбоксов и заполнение первоначальных значений
        private void AddTextBox()
        {
            // Binds the combo boxes and sets their defaults. Method index 1 matches the row that
            // listflag checks by default.
            listCalcMethodType.ItemsSource = list;
            listCalcType.ItemsSource = list1;
            listCalcMethodType.SelectedIndex = 1;
            listCalcType.SelectedIndex = 0;
            // Soil keys are translated through the dictionary, so the displayed index lines up
            // with the soils array and GetSoilBarrier.
            listsoiltype.ItemsSource = soils.Select(itm => App.Dict.GetValue(itm).ToString());
            listsoiltype.SelectedIndex = 0;
             
            //Обработчик для текстовых полей ввода
            TextBox[] textbox = new TextBox[] { SectionCount, Margin, MaxCount, Step, min_ci, min_phi, Val_Step };
            for (int i = 0; i < textbox.Length;i++)
                {
                  textbox[i].KeyDown += TextBox_KeyDown;
                }
          
        }

        //Вывод данных в грид
        private void Preparegrd(int tpId)
        {
            // Rebuilds dt for one test place: one row per layer of its test, with every value
            // rounded to two decimals. A test place with no test gives an empty table that still
            // has the five columns.
            TestPlace prTestPlace = App.prj.GetTestPlace(tpId);
            err = "";
            // Internal column names, separate from the localized colname field; Gamma, for
            // example, is looked up on the layer by its internal name.
            string[] colname = new string[5] { "height", "Ic", "Gamma", "c", "phi" };
            dv.Table = new DataTable("Data");
            DataColumn col;
            int i, j;
            for (i = 0; i < 5; i++)
            {
                col = new DataColumn(colname[i], typeof(System.Double));
                col.ReadOnly = true;
                dv.Table.Columns.Add(col);
            }

            Test test = App.prj.GetTestByTestplace(tpId);
            int n = test != null ? test.layers.Count : 0;
            for (j = 0; j < n; j++)
            {
                // Each layer is prepared before its values are read.
                test.layers[j].PrepareData("", 0);
                dorvatra.models.Layer layer = test.layers[j];
                DataRow dr = dv.Table.NewRow();
                dr[0] = layer.depth; //глубина
                string err = "";
                dorvatra.models.CalcPlan calcPlan = null;
                // The soil-type class selects which calculation method GetTPCM returns for this
                // test place.
                int sy = App.soiltypes.GetSoilTypeClass(layer.soiltype); 
                dr[1] = Math.Round(layer.GetParamVal(colname[1]), 2);
                dr[2] = Math.Round(layer.GetParamVal(colname[2]), 2);
                // c comes from the method GetTPCM returns for code 20, and phi from code 17.
                // Neither is stored on the layer; both are computed here through ProcessByMethod.
                dorvatra.models.CalcMethods calcMethod =prTestPlace.GetTPCM(sy, 20);
                double val = layer.ProcessByMethod(calcMethod, out err, calcPlan, false);
                
                dr[3] = Math.Round(val, 2);
                calcMethod = prTestPlace.GetTPCM(sy, 17);
                val = layer.ProcessByMethod(calcMethod, out err, calcPlan, false);
                dr[4] = Math.Round(val, 2);
                {
                   dv.Table.Rows.Add(dr);
                }
            }
            // dt is a separate table taken from the view. The grid shows it with the localized
            // headers, and then the checklists and chart are rebuilt.
            dt = dv.ToTable();
            Helper.LoadDataGrid(lithcol, dt.DefaultView, this.colname);
            listflag();
            ZGPaint_Graph();
           
        }

        private void combobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            IsFocus(false);
        }

        private void ch_checked(object sender, RoutedEventArgs e)
        {
            IsFocus(false);
            // The null guard covers Checked events raised while the XAML is still loading and some
            // named controls are not yet assigned.
            if (cbshowall != null && chphi != null && min_ci != null && min_phi != null && chci != null)
            {
                if (sender == chphi)
                {
                    // Each minimum field is editable only while its checkbox is checked.
                    min_phi.IsEnabled = chphi.IsChecked.Value;
                }
                if (sender == chci)
                {
                    min_ci.IsEnabled = chci.IsChecked.Value;
                }
            }
        }

        //Построение графика
        private void ZGPaint_Graph()
        {
            // Redraws the chart from dt by walking the parameter checklist. The "all" row sets the
            // column index k to 1, and every other row advances k by one whether or not it is
            // plotted. This keeps k equal to the dt column: rows for Ic, gamma, c and phi map to
            // columns 1 to 4. Depth (column 0) is always the vertical axis.
            if (dt != null)
            {
                try
                {
                    dorvatra.models.Test test = App.prj.GetTestByTestplace(TPId);
                    chartArea.Clear();
                    // A new chart area is created on the same control, so no series from the
                    // previous draw remain.
                    chartArea = new dorvatra.common.ChartArea(zgc);
                    double[] val_y = new double[dt.Rows.Count];
                    double[] val_x = new double[dt.Rows.Count];
                    int k = 0;
                    //установка осей
                    foreach (dorvatra.models.CheckList itm in (lst.ItemsSource as List<dorvatra.models.CheckList>))
                    {
                        if (itm.id != 0)
                        {
                            if ((itm.IsChecked == true) && (itm.IsEnabled == true))
                            {
                                for (int i = 0; i < dt.Rows.Count; i++)
                                {
                                    try
                                    {
                                        // A value that fails to convert stops filling this series;
                                        // the arrays are reused between series.
                                        val_y[i] = Convert.ToDouble(dt.Rows[i].ItemArray[k]);
                                        val_x[i] = Convert.ToDouble(dt.Rows[i].ItemArray[0]);
                                    }
                                    catch { break; }
                                }
                                try
                                {
                                    // Ic is drawn from the grid with its own chart routine and a
                                    // configured color. The other parameters are plotted in black
                                    // from the arrays.
                                    if (k == 1) //Ic
                                    {
                                        common.Chart.LoadChartSBTI(chartArea, lithcol, k, 0, "", "" + App.Dict.GetValue("LBL_DEPTH") + "", common.Chart.getChartTitle("Ic"), models.Settings.ReadC("SET_DE_IC_COLOR"));
                                    }
                                    else
                                    {
                                        common.Chart.LoadChartLab(chartArea, val_y, val_x, "", "" + App.Dict.GetValue("LBL_DEPTH") + "", colname[k], System.Drawing.Color.Black);
                                    }
                                }
                                catch
                                { }
                            }
                            k++;
                        }
                        else
                        {
                            k = 1;
                        }
                    }
                    //Слои
                    if (test != null)
                    {
                        // Lithology layers are added only when the test place has a test.
                        common.Chart.LoadChartLayers(chartArea, test.id, "v_lithology", "LBL_LITHOLOGY", true, 0f, null, 4);
                    }
                    chartArea.SetLayout();
                }
                catch
                { }
            }
        }

        //Клик по графику
        private void zedGraph_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            try
            {
                ZedGraph.CurveItem item;
                int index;

                ZedGraph.GraphPane pane = chartArea.zgc.GraphPane;
                if (pane != null)
                {
                    //Обработчик выделения точек графика
                    ZedGraph.GraphPane.Default.NearestTol = 10;
                    bool isPointFound = pane.FindNearestPoint(e.Location, out item, out index);
                    if (isPointFound)
                    {
                        tablyr.IsSelected = true;
                        // The point index is used as the grid row index. This matches series that
                        // were filled row by row from dt in row order.
                        lithcol.SelectedIndex = index;
                        lithcol.ScrollIntoView(lithcol.SelectedItem);
                    }
                }
            }
            catch { System.Windows.MessageBox.Show("" + App.Dict.GetValue("MSG_ERRZGRAPH") + ""); }

        }

        //Чекбоксы
        private void listflag()
        {
            // Rebuilds both checklists with defaults. The parameter list has an "all" row (id 0)
            // followed by colname[1..4], all checked. The methods list has an unchecked "all" row
            // followed by each method with id i+1.
            List<dorvatra.models.CheckList> slst = new List<dorvatra.models.CheckList>();
            lst.ItemsSource = slst;
            slst.Clear();
            slst.Add(new dorvatra.models.CheckList { id = 0, Name = App.Dict.GetValue("LBL_CALCALL").ToString(), IsChecked = true, IsEnabled = true });
            for (int i = 1; i < colname.Length; i++)
            {
                slst.Add(new dorvatra.models.CheckList { id = i, Name = colname[i], IsChecked = true, IsEnabled = true });
            }
            lst.ItemsSource = slst;
            //инициализация списка методов расчета

            SelectedMethods = new List<CheckList> ();
            Popuplst.ItemsSource = SelectedMethods;
            SelectedMethods.Clear();
            SelectedMethods.Add(new dorvatra.models.CheckList { id = 0, Name = App.Dict.GetValue("LBL_CALCALL").ToString(), IsChecked = false, IsEnabled = true });


            for (int i = 0; i < list.Length; i++)
            {
                // Only the second method (id 2) starts checked, matching listCalcMethodType's
                // default index 1.
                if (i == 1)
                {
                    SelectedMethods.Add(new dorvatra.models.CheckList { id = i + 1, Name = list[i], IsChecked = true, IsEnabled = true });
                }
                else SelectedMethods.Add(new dorvatra.models.CheckList { id = i + 1, Name = list[i], IsChecked = false, IsEnabled = true });
            }

            Popuplst.ItemsSource = SelectedMethods;
            // Refreshes the popup button caption from the new method list.
            SelectPopup();

        }


        /// <summary>
        /// Opens statistics for the layers whose Ic falls within the selected soil type's range.
        /// With chstat checked it gathers rows from every test place. Each Preparegrd call replaces
        /// dt and redraws the grid and chart, so afterwards they show the last test place while
        /// TPId is unchanged.
        /// </summary>
        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            Stat_Form win = new Stat_Form();
            DataTable new_dt = new DataTable();
            if (chstat.IsChecked == true)
            {
                List<DataTable> dtb = new List<DataTable>();
                foreach(TPInfo tpi in listTPs.Items)
                {
                    if (tpi != null)
                    {
                        Preparegrd(tpi.TP.id);
                        dtb.Add(dt);
                    }
                }
                new_dt = AddDataTbles(dtb);
                if (new_dt.Rows.Count > 0)
                {
                    // Column 1 is Ic. The filter keeps rows with lower < Ic <= upper; for clay
                    // (index 1) that is 2.95 < Ic <= 3.6.
                    string columname = new_dt.Columns[1].ColumnName;
                    DataRow[] foundRows = new_dt.Select(columname + " > '" + GetSoilBarrier(listsoiltype.SelectedIndex,0) + "' AND " + columname + "  <= '" + GetSoilBarrier(listsoiltype.SelectedIndex, 1) + "'");
                    if (foundRows.Length > 0)
                    {
                        new_dt = foundRows.CopyToDataTable();
                        win = new Stat_Form(new_dt, colname.ToList(), App.Dict.GetValue("MFC_TAB10").ToString() + " Несколько выработок",-1,0);
                        win.ShowDialog();
                    }
                    else System.Windows.Forms.MessageBox.Show("Значений для данного типа грунта не найдено");
                }
            }
            else
            {
                new_dt = dt;
                if (new_dt != null && new_dt.Rows.Count > 0)
                {
                    string columname = new_dt.Columns[1].ColumnName;
                    DataRow[] foundRows = new_dt.Select(columname + " > '" + GetSoilBarrier(listsoiltype.SelectedIndex, 0) + "' AND " + columname + "  <= '" + GetSoilBarrier(listsoiltype.SelectedIndex, 1) + "'");
                    if (foundRows.Length > 0)
                    {
                        new_dt = foundRows.CopyToDataTable();
                        win = new Stat_Form(new_dt, colname.ToList(), App.Dict.GetValue("MFC_TAB10").ToString(), -1, 0);
                        win.ShowDialog();
                    }
                    else System.Windows.Forms.MessageBox.Show("Значений для данного типа грунта не найдено");
                }

            }
        }

        /// <summary>
        /// Merging into an empty table copies the first table's schema and then appends rows.
        /// Nothing is matched, because none of the tables has a primary key. An empty input list
        /// gives a table with no columns and no rows.
        /// </summary>
        private DataTable AddDataTbles(List<DataTable> dtb)
        {
            DataTable dt2 = new DataTable();
            foreach (DataTable itm in dtb)
            {
                dt2.Merge(itm, true);

            }
           return dt2;
        }

        /// <summary>
        /// Classifies an Ic value into a soil key using the same boundaries as GetSoilBarrier. For
        /// example, 2.7 falls in (2.6, 2.95] and gives ST_SILT_MIXTURE. Any value that passes none
        /// of the tests, such as NaN, also gets the last key.
        /// </summary>
        private string GetSoil(double val)
        {
            //ST_ORGANIC_SOIL_TO_CLAY
            if (val > 3.6)
            { return "ST_ORGANIC_SOIL_TO_CLAY"; }
            if ((val > 2.95) && (val <= 3.6))
            { return "ST_CLAY"; }
            if ((val > 2.6) && (val <= 2.95))
            { return "ST_SILT_MIXTURE"; }
            if ((val > 2.05) && (val <= 2.6))
            { return "ST_SAND_MIXTURE"; }
            if ((val > 1.31) && (val <= 2.05))
            { return "ST_SAND"; }
            if (val <= 1.31)
            { return "ST_DENSE_TO_GRAVELLY_SAND"; }
            return "ST_DENSE_TO_GRAVELLY_SAND";
        }

        /// <summary>
        /// Returns the Ic range bounds for soil index 0 to 5: sf holds the lower bound (k == 0) and
        /// ss the upper bound. For index 0 the range is (3.6, 9], and for index 5 it is (0, 1.31].
        /// An index outside the arrays, including -1 when nothing is selected, throws.
        /// </summary>
        private double GetSoilBarrier(int soil, int k)
        {
            //ST_ORGANIC_SOIL_TO_CLAY
            double[] sf = new double [6]{3.6,2.95,2.6,2.05,1.31,0.0};
            double[] ss = new double[7] { 9, 3.6, 2.95, 2.6, 2.05, 1.31, 0.0 };
            if (k == 0)
            {
                return sf[soil];
            }
            else
            {
                return ss[soil];
            }
        }

        /// <summary>
        /// Maps a soil index to its key in the same order as the soils field. An index outside 0 to
        /// 5 throws.
        /// </summary>
        public string GetSoil(int val)
        {
            string[] soil_str = new string[6] { "ST_ORGANIC_SOIL_TO_CLAY", "ST_CLAY", "ST_SILT_MIXTURE", "ST_SAND_MIXTURE", "ST_SAND", "ST_DENSE_TO_GRAVELLY_SAND" };
            return soil_str[val];

        }

        //Отметка всех меток - Popup
        #region CheckboxPlan
        private void CheckBoxChanged(object sender, RoutedEventArgs e)
        {
            // Keeps the parameter checklist's "all" row in sync with the other rows. Clicking
            // "all" copies its state to every other row. Clicking another row compares each row
            // with "all": if every other row differs from it, "all" flips; otherwise "all" is
            // cleared. The chart is then redrawn.
            CheckBox cb = (CheckBox)sender;

            dorvatra.models.CheckList topCheckBox = new dorvatra.models.CheckList();

            // The clicked box is recognized by its displayed text matching the localized "all"
            // label.
            if (cb.Content.ToString() == "" + App.Dict.GetValue("LBL_CALCALL") + "")
            {
                foreach (dorvatra.models.CheckList itm in (lst.ItemsSource as List<dorvatra.models.CheckList>))
                {
                    if (itm.id == 0)
                    {
                        topCheckBox = itm;
                    }
                    else
                    {
                        itm.IsChecked = topCheckBox.IsChecked;
                    }
                }
                lst.Items.Refresh();

            }
            else
            {
                int k = 0;
                foreach (dorvatra.models.CheckList itm in (lst.ItemsSource as List<dorvatra.models.CheckList>))
                {
                    if (itm.id == 0)
                    {
                        topCheckBox = itm;
                    }
                    // This relies on the id 0 row coming first, as listflag builds it, so
                    // topCheckBox is already set before any comparison.
                    if ((itm.IsChecked != topCheckBox.IsChecked) && (itm.id != 0))
                    {
                        k++;
                    }
                }

                // Example with "all" unchecked: if all four parameters become checked, k is 4,
                // which equals Count - 1, so "all" becomes checked. If one parameter is then
                // unchecked, k is 1 and "all" is cleared.
                if (k == lst.Items.Count - 1)
                {
                    topCheckBox.IsChecked = !topCheckBox.IsChecked;
                }
                else
                {
                    topCheckBox.IsChecked = false;
                }
                lst.Items.Refresh();
            }
            ZGPaint_Graph();
        }
        #endregion

        #region CheckboxPlan
        private void CheckBoxChanged0(object sender, RoutedEventArgs e)
        {
            // Same "all"-row synchronization as CheckBoxChanged, applied to the methods popup. It
            // refreshes the popup caption instead of the chart.
            CheckBox cb = (CheckBox)sender;

            dorvatra.models.CheckList topCheckBox = new dorvatra.models.CheckList();

            if (cb.Content.ToString() == "" + App.Dict.GetValue("LBL_CALCALL") + "")
            {
                foreach (dorvatra.models.CheckList itm in (Popuplst.ItemsSource as List<dorvatra.models.CheckList>))
                {
                    if (itm.id == 0)
                    {
                        topCheckBox = itm;
                    }
                    else
                    {
                        itm.IsChecked = topCheckBox.IsChecked;
                    }
                }
                Popuplst.Items.Refresh();

            }
            else
            {
                int k = 0;
                foreach (dorvatra.models.CheckList itm in (Popuplst.ItemsSource as List<dorvatra.models.CheckList>))
                {
                    if (itm.id == 0)
                    {
                        topCheckBox = itm;
                    }
                    if ((itm.IsChecked != topCheckBox.IsChecked) && (itm.id != 0))
                    {
                        k++;
                    }
                }

                if (k == Popuplst.Items.Count - 1)
                {
                    topCheckBox.IsChecked = !topCheckBox.IsChecked;
                }
                else
                {
                    topCheckBox.IsChecked = false;
                }
                Popuplst.Items.Refresh();
            }
            SelectPopup();
        }

        private void SelectPopup()
        {
            // Builds the caption from the checked methods joined by "; ". If the "all" row is
            // checked it comes first, so the caption is just its name. For example, only methods 2
            // and 4 checked gives "name2; name4".
            string plan = "";
            foreach (dorvatra.models.CheckList itm in (Popuplst.ItemsSource as List<dorvatra.models.CheckList>))
            {
                if (itm.IsChecked == true)
                {
                    if (itm.Name == "" + App.Dict.GetValue("LBL_CALCALL") + "")
                    {
                        plan =  itm.Name;
                        break;
                    }
                    else
                    {
                        if (plan != "")
                        {
                            plan = plan + "; ";
                        }
                        plan = plan + itm.Name;
                    }
                }
            }
            chselector.Content = plan;
        }

        #endregion

        /// <summary>
        /// Clicks elsewhere in the window close the methods popup.
        /// </summary>
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            IsFocus(false);
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            IsFocus(false);
        }

        private void btnOpenFieldSettings_Click(object sender, RoutedEventArgs e)
        {
            IsFocus(false);
        }

        private void cmbSelectedModel_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            IsFocus(false);
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Empties CanvObj when the window closes.
            CanvObj.Children.Clear();
        }
    }


}
