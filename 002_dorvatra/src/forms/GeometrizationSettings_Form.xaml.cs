/*
 * Settings dialog for a slope stability calculation that edits a StabilitySlope object in place.
 * The constructor copies the object's current values into localized combo boxes, text boxes and
 * check boxes, and shares its list of selected methods with a checkbox popup. The OK button parses
 * the boxes back into the same object, reapplies the result filter when realizations exist, and
 * closes the window. Combo box and slider handlers recompute soil statistics and point values
 * through the StabilitySlope and reload the grids, and the color grid edits the caller's Gradient
 * objects directly. Nearly every handler first closes the method popup through IsFocus.
 */
using DBUtil;
using FirebirdSql.Data.FirebirdClient;
using dorvatra.models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;


namespace dorvatra.forms
{
    /// <summary>
    /// Логика взаимодействия для GeometrizationSettings_Form.xaml
    /// </summary>
    public partial class GeometrizationSettings_Form : Window
    {
        /// <summary>
        /// Calculation object edited by this dialog; the constructor and ListCalc dereference it,
        /// so it must be non-null when the form is built.
        /// </summary>
        public StabilitySlope GeomCalc;
        /// <summary>
        /// After the constructor this is the same list instance as GeomCalc.SelectedMethods, so
        /// popup checkbox edits change the calculation's list directly.
        /// </summary>
        List<CheckList> SelectedMethods = new List<CheckList>();
        /// <summary>
        /// Seven localized method names, bound to listCalcMethodType and also copied into the
        /// filter list in ListCalc.
        /// </summary>
        string[] list = new string[] { App.Dict.GetValue("SLP_CALC_METHOD0", ""), App.Dict.GetValue("SLP_CALC_METHOD1", ""), App.Dict.GetValue("SLP_CALC_METHOD2", ""), App.Dict.GetValue("SLP_CALC_METHOD3", ""), App.Dict.GetValue("SLP_CALC_METHOD4", ""), App.Dict.GetValue("SLP_CALC_METHOD5", ""), App.Dict.GetValue("SLP_CALC_METHOD6", "")};
        /// <summary>
        /// Two localized calculation types; the selected index is stored as GeomCalc.CalcType.
        /// </summary>
        string[] list3 = new string[] { App.Dict.GetValue("SLP_HALFPROB", ""), App.Dict.GetValue("SLP_DETERM", "") };
        /// <summary>
        /// Parameter mnemonics indexed by paramslist.SelectedIndex; they are passed untranslated to
        /// GetValues and translated for display.
        /// </summary>
        string[] mnemolist = new string[] { "CHR_GAMMA", "CHR_C", "CHR_PHI" };
        /// <summary>
        /// Soil type keys indexed by soiltype.SelectedIndex, in the same order as soitype_list.
        /// </summary>
        string[] list5 = new string[] { "ST_CLAY", "ST_SILT_MIXTURE", "ST_SAND_MIXTURE", "ST_SAND" };
        /// <summary>
        /// Column headers for SoilDG: soil type, parameter, mean, standard deviation.
        /// </summary>
        string[] tabl = new string[] { "Тип грунта", "Параметр", "Среднее", "Стандартное отклонение" };
        Canvas cv;
        dorvatra.models.GeoVisualization gv;
        /// <summary>
        /// Same list object the caller passed in, so color changes made in ChooseColor are visible
        /// to the caller.
        /// </summary>
        public List<Gradient> gr;
        /// <summary>
        /// Read only when OK is pressed with GeomCalc null, to build a new StabilitySlope.
        /// </summary>
        public GeoModelSettings ModelSettings;
        List<string> soitype_list = new List<string>();
        /// <summary>
        /// Result of the last GetValues call, kept so Button_Click_3 can show its statistics.
        /// </summary>
        List<SoilLayer> ls = new List<SoilLayer>();
        /// <summary>
        /// Mirrors Popup.IsOpen so the selector button can toggle the popup.
        /// </summary>
        bool popup_bool;

        public GeometrizationSettings_Form(StabilitySlope _GeomCalc, GeoVisualization _gv, Canvas _cv, List<Gradient> _gr)
        {
            // GeomCalc is set before InitializeComponent, so any handler raised while the XAML
            // loads already finds it.
            GeomCalc = _GeomCalc;
            cv = _cv;
            gv = _gv;
            gr = _gr;
            SelectedMethods = GeomCalc.SelectedMethods;
            InitializeComponent();
            // Must run after InitializeComponent because it fills the named controls; listflag
            // then binds the popup to the shared method list and sets the selector caption.
            ListCalc();
            ApproxySettings();
            listflag();
        }

        private void BTN_OK_Click(object sender, RoutedEventArgs e)
        {
            IsFocus(false);
            if (GeomCalc == null)
            {
                SelectedMethods = Popuplst.ItemsSource as List<CheckList>;
                GeomCalc = new StabilitySlope(gv, ModelSettings, cv, SelectedMethods, listCalcType.SelectedIndex);
            }

            // Each box is parsed back into the field ListCalc loaded it from, so a value left
            // untouched is written back unchanged.
            GeomCalc.Val_Step = Helper.getDbl(Val_Step.Text);
            GeomCalc.min_cci = Helper.getDbl(min_ci.Text);
            GeomCalc.min_phi = Helper.getDbl(min_phi.Text);
            GeomCalc.SectionCount = Helper.getInt(SectionCount.Text);
            GeomCalc.Step = Helper.getDbl(Step.Text);
            GeomCalc.Margin = Helper.getDbl(Margin.Text);
            GeomCalc.showall = (bool)cbshowall.IsChecked;
            GeomCalc.MaxCount = Helper.getInt(MaxCount.Text);
            GeomCalc.CalcType = listCalcType.SelectedIndex;
            GeomCalc.showall = (bool)cbshowall.IsChecked;
            GeomCalc.MinEveryPoint = (bool)chmin.IsChecked;
            GeomCalc.bool_cci = (bool)chci.IsChecked;
            GeomCalc.bool_phi = (bool)chphi.IsChecked;
            GeomCalc.bool_Section = (bool)cbslices.IsChecked;
            GeomCalc.MinVal = Helper.getDbl(MinVal.Text);
            GeomCalc.MaxVal= Helper.getDbl(MaxVal.Text);
            GeomCalc.x_max = Helper.getDbl(RightBorder.Text);
            GeomCalc.x_min = Helper.getDbl(LeftBorder.Text);
            GeomCalc.y_max = Helper.getDbl(TopBorder.Text);
            GeomCalc.y_min = Helper.getDbl(BottomBorder.Text);
            GeomCalc.target_X = Helper.getDbl(x.Text);
            GeomCalc.filterMethod = Convert.ToInt32(methodfilter.SelectedIndex);
          
            if (GeomCalc.RealGeomSett.Count > 0)// если есть реализации
            {
                // The filter is reapplied only when realizations exist, using the chosen filter
                // entry and the MinVal to MaxVal range just read from the boxes.
                GeomCalc.GeomSett = GeomCalc.Filter(GeomCalc.RealGeomSett, GeomCalc.filterMethod, GeomCalc.MinVal, GeomCalc.MaxVal, false);
            }

            Close();
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            IsFocus(false);

        }

        private void PolysDG_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            IsFocus(false);
        }

        // выбор методов расчета
        private void chselector_Click(object sender, RoutedEventArgs e)
        {
            if (popup_bool)
            {
                IsFocus(false);
            }
            else
            {
                IsFocus(true);
            }
        }
        private void IsFocus(bool bl)
        {
            // Keeps the popup and popup_bool in step; callers pass false to close the popup before
            // doing their own work.
            Popup.IsOpen = bl;
            popup_bool = bl;

        }

        private void ListCalc()
        {
            listCalcMethodType.ItemsSource = list;
            listCalcType.ItemsSource = list3;
            // Calculation type, filter and text fields are loaded from GeomCalc, so reopening the
            // dialog shows the values last saved by OK.
            listCalcType.SelectedIndex = GeomCalc.CalcType;

            var SoilsParam = from itm in mnemolist select App.Dict.GetValue(itm);
            paramslist.ItemsSource = SoilsParam;
            paramslist.SelectedIndex = 0; 
            
            soitype_list = new List<string>();
            soitype_list.AddRange(from itm in list5 select App.Dict.GetValue(itm));
            soiltype.ItemsSource = soitype_list;
            soiltype.SelectedIndex = 0;

            // Filter entries: index 0 is SLP_NEAR0, 1 to 7 are the seven methods, 8 is SLP_NEAR1,
            // and index 9 (SLP_NEAR2) exists only when CollectGeomSett has more than two entries;
            // filterMethod is stored as this index.
            List<string> itms3 = new List<string>();
            itms3.Add(App.Dict.GetValue("SLP_NEAR0"));
            foreach (string val in list)
                itms3.Add(val.ToString());
            itms3.Add(App.Dict.GetValue("SLP_NEAR1"));
            if (GeomCalc.CollectGeomSett.Count > 2)
            {
                itms3.Add(App.Dict.GetValue("SLP_NEAR2"));
            }
            methodfilter.ItemsSource = itms3;
            methodfilter.SelectedIndex = GeomCalc.filterMethod;

            Step.Text = GeomCalc.Step.ToString();
            SectionCount.Text = GeomCalc.SectionCount.ToString();
            Margin.Text = GeomCalc.Margin.ToString();
            Val_Step.Text = GeomCalc.Val_Step.ToString();
            min_ci.Text = GeomCalc.min_cci.ToString();
            min_phi.Text = GeomCalc.min_phi.ToString();
            cbshowall.IsChecked = GeomCalc.showall;
            chmin.IsChecked = GeomCalc.MinEveryPoint;
            chci.IsChecked = GeomCalc.bool_cci;
            chphi.IsChecked = GeomCalc.bool_phi;
            MaxCount.Text = GeomCalc.MaxCount.ToString();
            RightBorder.Text = GeomCalc.x_max.ToString();
            LeftBorder.Text = GeomCalc.x_min.ToString();
            // The top border is shown as stored, because BTN_OK_Click stores the box value
            // straight into y_max.
            TopBorder.Text = GeomCalc.y_max.ToString();
            BottomBorder.Text = GeomCalc.y_min.ToString();
            MinVal.Text = GeomCalc.MinVal.ToString();
            MaxVal.Text = GeomCalc.MaxVal.ToString();
            cbslices.IsChecked = GeomCalc.bool_Section;
            x.Text = GeomCalc.target_X.ToString();


            // GetSlope runs before slope_points is read so the grid shows the points for the
            // current geometry.
            GeomCalc.GetSlope();
            SlopeDG.ItemsSource = GeomCalc.slope_points.ToList();
            // Lazy LINQ query; IsSelect is evaluated when the grid enumerates it, not at this
            // line.
            CenterDG.ItemsSource = gv.GeomNodesList.Where(y => y.IsSelect);

            // All fourteen numeric boxes share TextBox_KeyDown, which limits typing to digits, a
            // decimal point and a sign.
            TextBox[] collection = { Val_Step, SectionCount, Margin, MaxCount, Step, RightBorder,LeftBorder,TopBorder ,BottomBorder,min_ci,min_phi,MinVal,MaxVal,x};
            foreach (TextBox item in collection)
            {
                item.KeyDown += new KeyEventHandler(TextBox_KeyDown);
            }

        }

        private void Help_Click(object sender, RoutedEventArgs e)
        {
            IsFocus(false);
            SplashScreen splash = new SplashScreen("Resources/SplashScreen.png");
            splash.Show(false);
            info_help_Form info_help = new info_help_Form("GeometrizationSettings",1);
            // The splash is closed at once after the help form has been constructed, so it only
            // covers the construction time.
            splash.Close(TimeSpan.Zero);
            info_help.ShowDialog();
            info_help = null;
        }

        private void ApproxySettings()
        {
            ColorsDG.ItemsSource = gr;
        }  

        private void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            IsFocus(false);
            // Input containing any character other than a digit or '.' is marked handled and so
            // rejected; for example "5" passes and "a" is blocked.
            e.Handled = new Regex("[^0-9.]+").IsMatch(e.Text);
        }

        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            IsFocus(false);

            TextBox tb = sender as TextBox;
            // The caret is read before any edit so an inserted character can be placed at it and
            // the caret moved past it.
            int index = tb.CaretIndex;
            // Every key other than Backspace and the top-row digits is marked handled, including
            // numpad digits, Delete and arrow keys.
            if (e.Key != Key.Back && e.Key != Key.D0 && e.Key != Key.D1 && e.Key != Key.D2 && e.Key != Key.D3 && e.Key != Key.D4 && e.Key != Key.D5 && e.Key != Key.D6 && e.Key != Key.D7 && e.Key != Key.D8 && e.Key != Key.D9)
            {
                e.Handled = true;
            }
            // Comma, period and the OemQuestion key all insert '.' at the caret by hand; the key
            // itself was already marked handled above.
            if (e.Key == Key.OemComma || e.Key == Key.OemPeriod || e.Key == Key.OemQuestion)
            {
                tb.Text = tb.Text.Insert(index, ".");
                tb.CaretIndex = index + 1;
            }
            if (e.Key == Key.OemMinus)
            {
                // Minus toggles the sign: any '-' in the text is removed, otherwise one is
                // prepended and the caret moves right by one; for example "12" becomes "-12" and
                // "-12" becomes "12".
                if (tb.Text.Contains("-"))
                {
                    string nt1 = tb.Text.Replace("-", "");
                    tb.Text = nt1;
                    e.Handled = true;
                }
                else
                {
                    tb.Text = "-" + tb.Text;
                    tb.CaretIndex = index + 1;
                }
            }
        }

        private void ChooseColor(object sender, RoutedEventArgs e)
        {
            IsFocus(false);
            System.Windows.Forms.ColorDialog ColorDlg = new System.Windows.Forms.ColorDialog();
            Gradient grd = ColorsDG.SelectedItem as Gradient;
            if (grd != null)
            {
                if (ColorDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    var sss = ColorDlg.Color;
                    // The alpha channel from the dialog color is kept together with RGB.
                    grd.Color = System.Windows.Media.Color.FromArgb(sss.A, ColorDlg.Color.R, ColorDlg.Color.G, ColorDlg.Color.B);
                    // Gradient raises no change notifications, so the grid is rebound from null to
                    // force it to redraw the changed color.
                    ColorsDG.ItemsSource = null;
                    ColorsDG.ItemsSource = gr;
                }
            }
        }

        private void combobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            IsFocus(false);
            // Step is null until InitializeComponent has assigned the named controls, so
            // selections raised before that are ignored.
            if (Step != null)
            {
                if (sender == listCalcType)
                {
                    halfprob.Visibility = Visibility.Hidden;
                    // Index 1 of the calculation type list shows the halfprob item and selects it;
                    // every other index leaves it hidden.
                    if (listCalcType.SelectedIndex == 1)
                    {
                        halfprob.Visibility = Visibility.Visible;
                        halfprob.IsSelected = true;
                    }
                    else if (mreduced.IsSelected)
                    {
                        mreduced.IsSelected = true;
                    }
                    if (SoilDG != null &&
                        GeomCalc != null)
                    {
                        // Soil statistics are recomputed with the current sigma before the zero
                        // filter below.
                        GeomCalc.SetValues(GeomCalc.vis.cubes.ToList(), 1, GeomCalc.sigma);
                        // Rows whose col2 equals zero are dropped from the soil table;
                        // an empty table with the same columns is kept if no row is left.
                        var rows = GeomCalc.SoilData.AsEnumerable()
                            .Where(r => r.Field<double>("col2") != 0);
                        GeomCalc.SoilData = rows.Any() ? rows.CopyToDataTable() : GeomCalc.SoilData.Clone();
                        Helper.LoadDataGrid(SoilDG, GeomCalc.SoilData.DefaultView, tabl.ToArray(), true);
                    }
                }
                double minValue = 0;
                double maxValue = 1;
                if (sender == soiltype || sender == paramslist)
                {
                    
                    // With no soil type selected, the first soil type key is used.
                    if (soiltype.SelectedIndex < 0)
                    {
                        // minValue and maxValue receive the range from GetValues but are not read
                        // afterwards; the returned points go to PolyDG and are kept in ls.
                        var a1 = GeomCalc.GetValues(GeomCalc.vis.cubes, list5[0], mnemolist[paramslist.SelectedIndex], out minValue, out maxValue);
                        PolyDG.ItemsSource = a1;
                        ls = a1;
                    }
                    else
                    {
                        var a1 = GeomCalc.GetValues(GeomCalc.vis.cubes, list5[soiltype.SelectedIndex], mnemolist[paramslist.SelectedIndex], out minValue, out maxValue);
                        PolyDG.ItemsSource = a1;
                        ls = a1;
                    }   
                }
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            IsFocus(false);
        }

        private void ch_checked(object sender, RoutedEventArgs e)
        {
            IsFocus(false);
            // Skips changes raised before all five controls are assigned.
            if (cbshowall != null && chphi != null && min_ci != null&& min_phi!=null && chci != null)
            {
                if (sender == chphi)
                {
                    // A minimum box is enabled only while its check box is checked.
                    min_phi.IsEnabled = (bool)chphi.IsChecked;
                }
                if (sender == chci)
                {
                    min_ci.IsEnabled = (bool)chci.IsChecked;
                }
            }
        }
        
        private void listflag()
        {
            Popuplst.ItemsSource = SelectedMethods;
            SelectPopup();
        }

        /// <summary>
        /// обработка списка методов расчета
        /// </summary>
        private void CheckBoxChanged0(object sender, RoutedEventArgs e)
        {
            var source = (CheckBox)sender;
            CheckList baseline = new CheckList();
            // The entry whose text equals LBL_CALCALL acts as "all": its state is copied to every
            // other item. baseline is set only on reaching the id 0 entry, so this relies on that
            // entry coming first.
            if (source.Content.ToString() == App.Dict.GetValue("LBL_CALCALL")) // "все" => значит применяем его состояние ко всему списку
            {
                foreach (CheckList val in Popuplst.ItemsSource as List<CheckList>)
                {
                    if (val.id == 0)
                    {
                        baseline = val;
                        continue;
                    }
                    val.IsChecked = baseline.IsChecked;
                }
                Popuplst.Items.Refresh();
            }
            else
            {
                // cnt counts the method items whose state differs from the "all" item; when all of
                // them differ, the "all" item flips, otherwise it is cleared. With seven methods
                // and "all" unchecked, checking the seventh method gives cnt 7, so "all" becomes
                // checked; unchecking one method while "all" is checked gives cnt 1, so "all" is
                // cleared.
                int cnt = 0;
                foreach (CheckList val in Popuplst.ItemsSource as List<CheckList>)
                {
                    if (val.id == 0)
                        baseline = val;
                    if ((bool)val.IsChecked != (bool)baseline.IsChecked && val.id != 0)
                        cnt += 1;
                }
                if (cnt == Popuplst.Items.Count - 1)
                    baseline.IsChecked = !(bool)baseline.IsChecked;
                else
                    baseline.IsChecked = false;
                Popuplst.Items.Refresh();
            }
            SelectPopup();
        }

        private void SelectPopup()
        {   
            // Builds the selector caption: just the "all" name when that item is checked,
            // otherwise checked names joined by "; ", or empty when nothing is checked; for
            // example checked methods A and C give "A; C".
            string currIds = "";
            foreach (CheckList val in Popuplst.ItemsSource as List<CheckList>)
            {
                if ((bool)val.IsChecked == true)
                {
                    if (val.Name == App.Dict.GetValue("LBL_CALCALL"))
                    {
                        currIds = val.Name;
                        break;
                    }
                    else
                    {
                        if (currIds != "")
                            currIds += "; ";
                        currIds += val.Name;
                    }
                }
            }
            chselector.Content = currIds; 
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            IsFocus(false);
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            IsFocus(false);
        }

        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            Stat_Form ss = new Stat_Form();
            // Shows statistics for the points from the last soil or parameter selection; the title
            // uses the current soil type and parameter, so both lists need a selected entry.
            DataTable dt4 = ss.ToDataTable(ls);
            dt4 = ss.FilterDataTable(dt4, new List<string>() { "X", "Y", "value" }, 2);
            ss = new Stat_Form(dt4, new List<string>() { "X", "Y", "Значение" }, soitype_list[soiltype.SelectedIndex] + " : " + App.Dict.GetValue(mnemolist[paramslist.SelectedIndex]), -1, 0);
            ss.ShowDialog();
        }

        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The slider value is stored as sigma and the soil statistics are recomputed with it;
            // rows whose col2 is zero are dropped as in combobox_SelectionChanged.
            GeomCalc.sigma = ((Slider)sender).Value;
            GeomCalc.SetValues(GeomCalc.vis.cubes.ToList(), GeomCalc.sigma);
            var rows = GeomCalc.SoilData.AsEnumerable()
                .Where(r => r.Field<double>("col2") != 0);
            GeomCalc.SoilData = rows.Any() ? rows.CopyToDataTable() : GeomCalc.SoilData.Clone();
            Helper.LoadDataGrid(SoilDG, GeomCalc.SoilData.DefaultView, tabl.ToArray(), true);
            
        }
    }
}

/// <summary>
/// интервал значений и цвето для апроксимации
/// </summary>
public class Gradient
{
    /// <summary>
    /// MinValue and MaxValue bound the value interval this entry covers.
    /// </summary>
    public double MinValue { get; set; }
    public double MaxValue { get; set; }
    public System.Windows.Media.Color Color { get; set; }
    public double StrokeThikness { get; set; }
    public DoubleCollection DashArray { get; set; }
    public string Msg { get; set; }

    public Gradient()
    {
        MinValue = 0;
        MaxValue = 0;
        Color = System.Windows.Media.Color.FromRgb(255, 255, 255); //white
        StrokeThikness = 1; // default thikness
        // An empty dash collection means a solid line; new entries are white with thickness 1.
        DashArray = new DoubleCollection(); // default solid line
    }

    public Gradient Clone()
    {
        // Values are copied as they are, without the rounding the full constructor applies;
        // DashArray is a reference, so the clone shares the same DoubleCollection instance.
        Gradient clone = new Gradient() 
        { 
            StrokeThikness = this.StrokeThikness,
            MinValue = this.MinValue,
            MaxValue = this.MaxValue,
            Color = this.Color,
            DashArray = this.DashArray,
            Msg = this.Msg
        };
        return clone;
    }

    public Gradient(double _MinValue, double _MaxValue, System.Windows.Media.Color _Color, double _StrokeThikness, DoubleCollection _DashArray, string msg)
    {
        // Interval bounds are rounded to five decimals, so 0.1234567 is stored as 0.12346.
        MinValue = Math.Round(_MinValue,5);
        MaxValue= Math.Round(_MaxValue,5);
        Color = _Color;
        StrokeThikness = _StrokeThikness;
        DashArray = _DashArray;
        Msg = msg;
    }
}
