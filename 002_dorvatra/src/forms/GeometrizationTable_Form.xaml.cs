/*
 * Shows the stability results held by a StabilitySlope as a grid of sections, each with a factor
 * Kf, its iteration history, its slices and its layers. The user switches between result variants
 * through listCalc, filters rows by a Kf range, runs the reduced-parameter calculation in the
 * background, exports a grid to Excel and opens statistics. Fill maps list positions to
 * CollectGeomSett indices through listIdx. listCalc_SelectionChanged and RibbonButton_Click then
 * set GeomCalc.GeomSett and rebind SlopesDG to it. The grid's selection handler rebuilds slices
 * and headers. The fields index, step, bool_lock and cancelTokenSource carry the current surface
 * id, the view mode and the running-calculation state between handlers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Remoting;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using DBUtil;
using dorvatra.common;
using dorvatra.models;
using System.Data;
using System.Windows.Media.Effects;
using FastReport;
using System.Threading.Tasks;
using System.Threading;
using System.Drawing;
using ZedGraph;
using System.Windows.Threading;
using ClosedXML.Excel.Drawings;
using System.Data.SqlTypes;
using DataTable = System.Data.DataTable;
using Color = System.Windows.Media.Color;
using Point = System.Windows.Point;
using System.Xml.Linq;

namespace dorvatra.forms
{
    /// <summary>
    /// Interaction logic for GeometrizationTable_Form.xaml
    /// </summary>
    public partial class GeometrizationTable_Form : Window
    {
        /// <summary>
        /// Position in listCalc chosen at construction, 1 by default. Fill clamps it to the last
        /// item when it exceeds the item count.
        /// </summary>
        public int indx = 1;
        public DataTable dt;
        public DataTable dt0;
        DataView dv = new DataView();
        List<string> header = new List<string>();
        List<Gradient> gr;
        GeoModelSettings gs;
        /// <summary>
        /// Id of the selected section, not a row position. Stat and listCalc_SelectionChanged use
        /// it to find the same surface again after the grid's source changes.
        /// </summary>
        public int index;
        GeoVisualization gv;
        public StabilitySlope GeomCalc;
        Canvas cv;
        string title;
        ChartArea chartArea;
        public StatProject statPrj;
        /// <summary>
        /// View mode of SlopesDG: 0 shows the variant's sections and 1 shows the ReducedList
        /// iterations of one surface. Set only in RibbonButton_Click.
        /// </summary>
        int step = 0;
        /// <summary>
        /// Lower Kf bound for the sort filter in BTN_OK_Click. Together with max it starts as the
        /// range 0 to 10 and keeps its old value when the text box cannot be parsed.
        /// </summary>
        double min = 0d;
        bool canv_vis = true;
        string selectcolumn = "";
        /// <summary>
        /// True from the start of a calculation until it ends or the progress dialog confirms.
        /// While true, closing the window asks for confirmation.
        /// </summary>
        bool bool_lock = false;
        /// <summary>
        /// Used as an index into list0 by SetTitle, so only 0 and 1 give a valid title.
        /// </summary>
        int CalcType;
        string[] colname = { "id", "wi", "a", "wdth", "theta", "f", "l", "c", "d", "D", "r", "e", "u", "N", "x" };
        string[] list = {
            App.Dict.GetValue("SLP_CALC_METHOD0", "", false).ToString(),
            App.Dict.GetValue("SLP_CALC_METHOD1", "", false).ToString(),
            App.Dict.GetValue("SLP_CALC_METHOD2", "", false).ToString(),
            App.Dict.GetValue("SLP_CALC_METHOD3", "", false).ToString(),
            App.Dict.GetValue("SLP_CALC_METHOD4", "", false).ToString(),
            App.Dict.GetValue("SLP_CALC_METHOD5", "", false).ToString(),
            App.Dict.GetValue("SLP_CALC_METHOD6", "", false).ToString()
        };
        /// <summary>
        /// Two localized labels chosen by CalcType in the title: index 0 takes SLP_HALFPROB and
        /// index 1 takes SLP_DETERM.
        /// </summary>
        string[] list0 =
        {
            App.Dict.GetValue("SLP_HALFPROB", "", false).ToString(),
            App.Dict.GetValue("SLP_DETERM", "", false).ToString()
        };
        /// <summary>
        /// Id of the section whose slices FillShowData generated last. It is -1 until the first
        /// selection, so there is nothing to release yet.
        /// </summary>
        int last_id = -1;
        /// <summary>
        /// listIdx[p] is the CollectGeomSett index shown at listCalc position p. Every lookup into
        /// CollectGeomSett from the list selection goes through this map.
        /// </summary>
        List<int> listIdx = new List<int>();
        string[] cols = {
                "LBL_NAME",
                "LBL_QUANTITY",
                "LBL_AVG",
                "LBL_DISP",
                "LBL_S",
                "LBL_CVAR",
                "LBL_CASSYM",
                "LBL_EXCESS",
                "LBL_PROBDESTR",
                "LBL_RELIABINDX",
                "LBL_PROBDESTR0"
            };
        double[][] M = new double[2][];
        double max = 10d;
        /// <summary>
        /// Replaced with a new source before each calculation in mnuCalc0_Click, because a source
        /// that has already been cancelled cannot be reused.
        /// </summary>
        private CancellationTokenSource cancelTokenSource = new CancellationTokenSource();
        /// <summary>
        /// Stat draws charts only when this table has rows.
        /// </summary>
        DataTable StatDesc = new DataTable();
        public GeometrizationTable_Form(GeoVisualization _gv, Canvas _cv, StabilitySlope _GeomCalc, List<Gradient> _gr, GeoModelSettings _gs, int _index = 0, int _indx = 1)
        {
            gv = _gv;
            cv = _cv;
            gr = _gr;
            gs = _gs;
            index = _index;
            GeomCalc = _GeomCalc;
            indx = _indx;
            // CalcType is copied from the calculation before the UI is built, because SetTitle,
            // called at the end of the constructor, indexes list0 with it.
            CalcType = GeomCalc.CalcType;
            InitializeComponent();
            // Fill must run after InitializeComponent because it fills listCalc and binds
            // SlopesDG, which exist only once the XAML is loaded.
            Fill();
            // Queued at ContextIdle so the scroll runs after the grid has been laid out with its
            // rows. Scrolling earlier would have no containers to bring into view.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle, new Action(() => {
                if (SlopesDG.SelectedItem != null)
                {
                    SlopesDG.ScrollIntoView(SlopesDG.SelectedItem);
                }
            }));

            // The XAML title is kept as the base text, so later SetTitle calls append to it
            // instead of to the previous composite title.
            title = Title; SetTitle("");
        }
        /// <summary>
        /// Builds listCalc with one entry per non-empty variant. Slot 0 is always labelled
        /// "Заданный", and only the first "Оригинал" entry is added. Because empty and duplicate
        /// "Оригинал" variants are skipped, list positions can drift away from CollectGeomSett
        /// indices; listIdx maps each list position to its CollectGeomSett index.
        /// </summary>
        private void Fill()
        {
            DataSlopes.IsSelected = true;
            // Clearing the map keeps it aligned with listCalc when Calc clears the items and calls
            // Fill again. Example: counts [5, 0, 3, 6] with the last titled "Снижение (ci)" and
            // the third "Детерминированный" give the items "Заданный", "Детерминированный",
            // "Снижение (ci)" and listIdx [0, 2, 3].
            listIdx.Clear();
            int k = 0;
            for (int j = 0; j < GeomCalc.CollectGeomSett.Count; j++)
            {
                if (GeomCalc.CollectGeomSett[j].Count > 0)
                {
                    if (j != 0)
                    {
                        ObservableCollection<GeomSection> gss = GeomCalc.CollectGeomSett[j];
                        if (gss.Count > 0)
                        {
                            string str = GetTitle(gss[0]);
                            if (str == "Оригинал")
                            {
                                if (k == 0)
                                {
                                    listCalc.Items.Add(str);
                                    listIdx.Add(j);
                                }
                                k++;
                            }
                            else
                            {
                                listCalc.Items.Add(str);
                                listIdx.Add(j);
                            }
                        }

                    }
                    else
                    {
                        listCalc.Items.Add("Заданный");
                        listIdx.Add(j);
                    }
                }
            }
            // Setting SelectedIndex raises listCalc_SelectionChanged, which binds SlopesDG and
            // selects a row before the code below runs.
            if (indx > listCalc.Items.Count)
            {
                listCalc.SelectedIndex = listCalc.Items.Count - 1;
            }
            else
            {
                listCalc.SelectedIndex = indx;
            }

            // The iteration and original-view buttons are enabled only when the calculation holds
            // more than two variants. This is the case after a reduced calculation has added its
            // results.
            if (GeomCalc.CollectGeomSett.Count > 2)
            {
                dataiteration.IsEnabled = true;
                datastand.IsEnabled = true;
            }
            // Headers are collected after the list selection has already cascaded into
            // SlopesDG_SelectionChanged. That is why the handlers check header.Count before they
            // use it.
            SlopesDG.ItemsSource = GeomCalc.GeomSett;
            var items = GeomCalc.GeomSett.Skip(0 * 200).Take(200);
            header.Add(DataSlopes.Header.ToString());
            header.Add(DataCalcs.Header.ToString());
            header.Add(DataSlices.Header.ToString());
            header.Add(DataLayer.Header.ToString());

        }
        private void Stat()
        {
            // Reselects the row whose id equals index, so the chart follows the same surface after
            // the grid's source changes. If no row has that id, the selection is cleared.
            if (GeomCalc.GeomSett != null && GeomCalc.GeomSett.Count > 0)
            {
                SlopesDG.SelectedItem = GeomCalc.GeomSett.Where(x => x.id == index).FirstOrDefault();


                chartArea.Clear();

                // Charts are drawn only when a variant past "Заданный" is selected and statistics
                // exist.
                if (listCalc.SelectedIndex - 1 >= 0)
                {
                    if (StatDesc.Rows.Count > 0)
                    {
                        // listIdx turns the list position into the CollectGeomSett index, because
                        // skipped variants shift the positions.
                        ObservableCollection<GeomSection> coll = GeomCalc.CollectGeomSett[listIdx[listCalc.SelectedIndex]];

                        double[] arr1 = coll.Select(item => item.Kf).ToArray();
                        double[] arr2;
                        if (step == 0)
                        {
                            arr2 = arr1;
                        }
                        // In iteration view (step 1) the reduced flags of the variant's first
                        // section decide which charts are drawn. The data always comes from the
                        // section with the same id in CollectGeomSett[1].
                        if (step == 1)
                        {
                            if (coll[0].BoolCi == false && coll[0].BoolPhi == false)
                            {
                                arr2 = arr1;
                            }
                            if (coll[0].BoolCi || coll[0].BoolPhi)
                            {
                                var itm = GeomCalc.CollectGeomSett[1].Where(item => item.id == index).FirstOrDefault();
                                if (itm != null)
                                {
                                    DrawGraph(itm);
                                }
                            }
                            if (coll[0].BoolCi)
                            {
                                var itm = GeomCalc.CollectGeomSett[1].Where(item => item.id == index).FirstOrDefault();
                                if (itm != null)
                                {
                                    // For a ci-only reduction, the iteration entry with only
                                    // BoolCi set is plotted as average ci against Kf.
                                    var itm0 = itm.ReducedList.Where(item => item.BoolCi == true && item.BoolPhi == false).FirstOrDefault();
                                    if (itm0 != null)
                                    {
                                        List<double> x = itm0.ReducedList.Select(itm0 => itm0.avg_ci).ToList();
                                        List<double> y = itm0.ReducedList.Select(itm0 => itm0.Kf).ToList();
                                        DrawGraph0(x, y, itm0, "ci", "K");

                                    }
                                }
                            }
                            if (coll[0].BoolPhi)
                            {
                                var itm = GeomCalc.CollectGeomSett[1].Where(item => item.id == index).FirstOrDefault();
                                if (itm != null)
                                {
                                    // For a phi-only reduction, the entry with only BoolPhi set is
                                    // plotted as average phi against Kf.
                                    var itm0 = itm.ReducedList.Where(item => item.BoolCi == false && item.BoolPhi == true).FirstOrDefault();
                                    if (itm0 != null)
                                    {
                                        List<double> x = itm0.ReducedList.Select(itm0 => itm0.avg_phi).ToList();
                                        List<double> y = itm0.ReducedList.Select(itm0 => itm0.Kf).ToList();
                                        DrawGraph0(x, y, itm0, "phi", "K");

                                    }
                                }
                            }
                            // When both flags are set, the phi and ci branches above still run and
                            // look for their single-flag entries. This block adds the combined
                            // entry, plotted as average phi against average ci.
                            if (coll[0].BoolPhi && coll[0].BoolCi)
                            {
                                var itm = GeomCalc.CollectGeomSett[1].Where(item => item.id == index).FirstOrDefault();
                                if (itm != null)
                                {
                                    var itm0 = itm.ReducedList.Where(item => item.BoolCi == true && item.BoolPhi == true).FirstOrDefault();
                                    if (itm0 != null)
                                    {
                                        List<double> x = itm0.ReducedList.Select(itm0 => itm0.avg_phi).ToList();
                                        List<double> y = itm0.ReducedList.Select(itm0 => itm0.avg_ci).ToList();
                                        DrawGraph0(x, y, itm0, "phi", "ci");

                                    }
                                }
                            }
                        }

                    }
                }
                chartArea.SetLayout();
            }
        }
        /// <summary>
        /// Regenerates the slices of one section for display through GeomCalc.GetSlices, using the
        /// section's radius, centre, reduction flags and Kred with a factor of 1. For null input it
        /// returns an empty GeomSection.
        /// </summary>
        private GeomSection FillShowData(GeomSection GeomSet)
        {
            GeomSection gs1;
            GeomSection Section;
            // Before new slices are built, the slice list of the previously shown section is
            // replaced with an empty collection. This way at most one section at a time holds
            // generated slices.
            if (last_id != -1)
            {
                GeomSection gs0 = GeomCalc.GeomSett.Where(x => x.id == last_id).FirstOrDefault();
                if (gs0 != null)
                    gs0.SliceList = new ObservableCollection<GeomSlice>();
            }
            gs1 = new GeomSection();
            Section = GeomSet;
            if (Section != null)
            {
                string str = "";
                // The nullable flags are cast to bool here, so each one must hold a value for the
                // selected section. The message text returned through str is discarded.
                gs1 = GeomCalc.GetSlices(Section.radius, Section.Center.SectionPoint, Section.id, out str, (bool)Section.BoolCi, (bool)Section.BoolPhi, (bool)Section.BoolYi, 1d, Section.Kred);
                last_id = Section.id;
            }
            return gs1;
        }
        /// <summary>
        /// Shared by the OK and sort buttons: OK closes the window, and sort filters the grid by
        /// the Kf range typed into Min and Max.
        /// </summary>
        private void BTN_OK_Click(object sender, RoutedEventArgs e)
        {
            if (sender == BTN_OK)
            {
                Close();
            }
            if (sender == sort)
            {
                // Commas are replaced by dots and the invariant culture is used, so "0,5" and
                // "0.5" both parse as 0.5. Example: Min "0,5" and Max "1.5" keep the rows with 0.5
                // ≤ Kf ≤ 1.5.
                if (double.TryParse(Max.Text.Replace(',', '.'), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double mx))
                    max = mx;
                if (double.TryParse(Min.Text.Replace(',', '.'), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double mn))
                    min = mn;
                // Only the grid's source becomes the filtered query. GeomCalc.GeomSett keeps every
                // section, so switching variants or pressing "Исходные" shows all rows again.
                SlopesDG.ItemsSource = GeomCalc.GeomSett.Where(itm => itm.Kf >= min && itm.Kf <= max);
            }

        }
        private void mnuStabSlope_Click(object sender, RoutedEventArgs e)
        {
        }
        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {


        }
        /// <summary>
        /// Runs whenever the selected section changes, including the selections made by Fill and
        /// listCalc_SelectionChanged. It stores the id in index, regenerates slices and retitles
        /// the slice and method tabs.
        /// </summary>
        private void SlopesDG_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DataGrid dg = (DataGrid)sender;
            GeomSection GeomSet = dg.SelectedItem as GeomSection;
            if (GeomSet != null)
            {
                index = GeomSet.id;
                GeomSection gs1 = FillShowData(GeomSet);
                // header is empty while Fill is still running, because the first selection arrives
                // before the headers are collected.
                if (header.Count > 0)
                {
                    DataSlices.Header = header[2] + ": " + "(id: " + GeomSet.id + ")";
                    DataCalcs.Header = header[1] + ": " + "(id: " + GeomSet.id + ")";
                }
                if (GeomSet != null)
                {
                    DataCalcs.DataContext = GeomSet.ListMethods;
                    // The methods tab appears only when the section has results from more than one
                    // method.
                    if (GeomSet.ListMethods.Count > 1)
                    {
                        DataCalcs.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        DataCalcs.Visibility = Visibility.Collapsed;
                    }
                }
            }
            else
            {
                SlicesDG.DataContext = null;
            }

        }
        /// <summary>
        /// Only retitles the layer tab with the slice id. When the selection is cleared, the layer
        /// grid's context is reset instead.
        /// </summary>
        private void SlicesDG_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var GeomSet = SlopesDG.SelectedItem ;
            GeomSlice GeomSl = (sender as DataGrid).SelectedItem as GeomSlice;
            if (GeomSl != null)
            {
                if (header.Count > 0)
                {
                    DataLayer.Header = header[3] + ": " + "(id: " + GeomSl.id + ")";
                }
                int indx = GeomSl.id;
            }
            else
            {
                LayerDG.DataContext = null;
            }
        }
        private void LayerDG_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            GeomSection geomsect = SlopesDG.SelectedItem as GeomSection;
            GeomSlice GeomSl = SlicesDG.SelectedItem as GeomSlice;

            GeomLayer GeomLr = (sender as DataGrid).SelectedItem as GeomLayer;
            if (GeomLr != null)
            {

                int idl = GeomSl.id;
                int id = GeomLr.id;
            }
        }
        /// <summary>
        /// Draws the section outline, its slices and each slice's layers on GeomOnj as polygons,
        /// all grey unless highlighted. step picks what is highlighted: 0 the outline, 1 the slice
        /// numbered slice_id, 2 one layer of that slice.
        /// </summary>
        private void ShowSlope(GeomSection GeomSet, int step = 0, int slice_id = 0, int layer_id = 0)
        {
            GeomOnj.Children.Clear();
            if (canv_vis)
            {
                Polygon poly1, poly2;
                poly1 = new Polygon();
                poly1.StrokeThickness = 1;
                poly1.Stroke = new SolidColorBrush(Colors.LightGray);
                if (step == 0)
                {
                    poly1.Stroke = new SolidColorBrush(Colors.Black);
                    poly1.SetValue(Panel.ZIndexProperty, 11);
                }
                var points1 = GeomSet.Points.Select(p => gv.Plan2Graph(p));
                // Every point is shifted so the leftmost outline point lands at X = 55. Example: a
                // leftmost X of 200 gives min_x 145, so that point is drawn at 55. Points must not
                // be empty, or Min throws.
                double min_x = points1.Min(p => p.X) - 55;
                points1 = points1.Select(p => new Point(p.X - min_x, p.Y)).ToList();
                poly1.Points = new PointCollection(points1);
                GeomOnj.Children.Add(poly1);
                int j = 0;
                foreach (var section in GeomSet.SliceList)
                {
                    poly1 = new Polygon();
                    poly1.StrokeThickness = 0.75;
                    poly1.Stroke = new SolidColorBrush(Colors.LightGray);
                    // Highlighted shapes get a black stroke and ZIndex 11 so they sit above the
                    // grey polygons drawn after them.
                    if (step == 1 && j == slice_id)
                    {
                        poly1.StrokeThickness = 1;
                        poly1.Stroke = new SolidColorBrush(Colors.Black);
                        poly1.SetValue(Panel.ZIndexProperty, 11);
                    }
                    var points = section.Points.Select(p => gv.Plan2Graph(p));
                    points = points.Select(p => new Point(p.X - min_x, p.Y)).ToList();
                    poly1.Points = new PointCollection(points);
                    GeomOnj.Children.Add(poly1);
                    int l = 0;
                    foreach (var layer in section.layers)
                    {
                        poly2 = new Polygon();
                        poly2.StrokeThickness = 0.5;
                        poly2.Stroke = new SolidColorBrush(Colors.LightGray);
                        // A layer is highlighted only when both its own position and its slice's
                        // position match. Its slice outline is then thickened as well.
                        if (step == 2 && l == layer_id && j == slice_id)
                        {
                            poly2.StrokeThickness = 0.75;
                            poly1.StrokeThickness = 1;
                            poly2.Stroke = new SolidColorBrush(Colors.Black);
                            poly2.SetValue(Panel.ZIndexProperty, 11);
                        }
                        var points2 = layer.points.Select(p => gv.Plan2Graph(p));
                        points2 = points2.Select(p => new Point(p.X - min_x, p.Y)).ToList();
                        poly2.Points = new PointCollection(points2);
                        GeomOnj.Children.Add(poly2);
                        l++;
                    }
                    j++;
                }
            }
        }
        /// <summary>
        /// Filters numeric text entry. Any key other than Backspace or a digit is marked handled so
        /// it inserts nothing. The separator and minus keys are then applied by hand.
        /// </summary>
        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            TextBox tb = sender as TextBox;
            int cr = tb.CaretIndex;
            if (!(e.Key == Key.Back ||
                e.Key == Key.D0 || e.Key == Key.D1 || e.Key == Key.D2 || e.Key == Key.D3 || e.Key == Key.D4
                || e.Key == Key.D5 || e.Key == Key.D6 || e.Key == Key.D7 || e.Key == Key.D8 || e.Key == Key.D9
                ))
            {
                e.Handled = true;
            }

            // Comma, period and the slash key all insert "." at the caret. Example: "12" with the
            // caret at 2 becomes "12." with the caret at 3.
            if (e.Key == Key.OemComma || e.Key == Key.OemPeriod || e.Key == Key.Oem2)
            {

                tb.Text = tb.Text.Insert(cr, ".");
                tb.CaretIndex = cr + 1;
            }
            // Minus toggles the sign: "5" becomes "-5", and "-5" becomes "5", with the caret moved
            // by one when the sign is added.
            if (e.Key == Key.OemMinus)
            {

                if (tb.Text.Contains("-"))
                {
                    string s = tb.Text.Replace("-", "");
                    tb.Text = s;
                    e.Handled = true;
                    return;
                }
                tb.Text = "-" + tb.Text;
                tb.CaretIndex = cr + 1;
            }
        }
        /// <summary>
        /// Stores the clicked header text in selectcolumn. Single throws unless exactly one
        /// SlicesDG column has that header text.
        /// </summary>
        private void columnHeader_Click(object sender, RoutedEventArgs e)
        {
            var originalSource = e.OriginalSource as DependencyObject;
            var columnHeader = sender as System.Windows.Controls.Primitives.DataGridColumnHeader;
            if (columnHeader != null)
            {
                selectcolumn = columnHeader.Content.ToString();
                int indx = SlicesDG.Columns.Single(c => c.Header.ToString() == selectcolumn).DisplayIndex;
            }
        }
        /// <summary>
        /// SelectedIndex 0 is "Заданный". Indices above 1 are filtered from CollectGeomSett.
        /// Indices 0 and 1 show their variant unfiltered. The Kred column is shown only for
        /// the filtered variants.
        /// </summary>
        private void listCalc_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender == listCalc)
            {
                // Calc clears listCalc, which raises this handler with no items, so the count
                // check skips that case.
                if (listCalc.Items.Count > 0)
                {
                    // Positions above 1 pass the variant through GeomCalc.Filter with the
                    // calculation's MinVal, MaxVal and MinEveryPoint limits, and the result
                    // replaces GeomSett on the passed-in StabilitySlope.
                    if (listCalc.SelectedIndex > 1)
                    {
                        GeomCalc.GeomSett = GeomCalc.Filter(GeomCalc.CollectGeomSett[listIdx[listCalc.SelectedIndex]], -1, GeomCalc.MinVal, GeomCalc.MaxVal, GeomCalc.MinEveryPoint);
                        SlopesDG.ItemsSource = GeomCalc.GeomSett;
                    }
                    else
                    {
                        GeomCalc.GeomSett = GeomCalc.CollectGeomSett[listIdx[listCalc.SelectedIndex]];
                        SlopesDG.ItemsSource = GeomCalc.GeomSett;
                    }
                    this.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() =>
                    {
                    }));
                    // A single row is selected directly. Otherwise the row with the remembered id
                    // is reselected, and if no row has that id, the selection is left empty.
                    if (SlopesDG.Items.Count == 1)
                    {
                        SlopesDG.SelectedIndex = 0;
                    }
                    else
                    {
                        if (GeomCalc.GeomSett.Count > 1)
                        {
                            SlopesDG.SelectedItem = GeomCalc.GeomSett.Where(x => x.id == index).FirstOrDefault();
                        }
                        else
                        {
                            SlopesDG.SelectedIndex = 0;
                        }
                    }

                    int j0 = listCalc.SelectedIndex;
                    if (listCalc.SelectedIndex > 1)
                    {
                        kred.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        kred.Visibility = Visibility.Collapsed;
                    }
                }
            }
        }
        /// <summary>
        /// Exports the grid of the active tab: SlopesDG while the slopes tab is selected, and
        /// SlicesDG for any other tab. The starting folder comes from the SET_REPORTPATH setting.
        /// </summary>
        private void BTN_XLS_Click(object sender, RoutedEventArgs e)
        {
            string path = (string)Settings.Read("SET_REPORTPATH");
            DataGrid dg = SlopesDG;
            if (DataSlopes.IsSelected)
            {
                dg = SlopesDG;
            }
            else
            {
                dg = SlicesDG;
            }
            DataGrid[] dgs = { dg };
            DBUtil.Helper.exportDatagrid(dgs, path, App.Dict.GetValue("LBL_EXCELSAVE", "", false).ToString(), App.Dict.GetValue("LBL_EXCELFILTER", "", false).ToString());
        }
        /// <summary>
        /// While a calculation runs, closing needs confirmation. Choosing Yes cancels the token so
        /// CalcReduced can stop, and the window then closes.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (bool_lock)
            {
                MessageBoxResult result = MessageBox.Show("Идет расчет. Закрыть данное окно?", "Закрытие", MessageBoxButton.YesNo);
                if (result == MessageBoxResult.No)
                {
                    e.Cancel = true;
                }
                else
                {
                    cancelTokenSource.Cancel();
                }
            }

        }
        /// <summary>
        /// Checking the menu item starts a calculation and opens the progress dialog. Unchecking it
        /// reopens the dialog, and the item goes back to checked unless the dialog reports ok.
        /// </summary>
        private void mnuCalc0_Click(object sender, RoutedEventArgs e)
        {
            if ((bool)mnuCalc0.IsChecked)
            {
                bool_lock = true;
                cancelTokenSource = new CancellationTokenSource();
                // Calc is async void and returns at its first await, so the modal progress dialog
                // below opens while CalcReduced runs on the thread pool.
                Calc();
                if (GeomCalc != null)
                {
                    GeomCalc.bool_lock = bool_lock;
                }
                Progress();
            }
            else
            {
                bool B = Progress();
                if (!B)
                {
                    mnuCalc0.IsChecked = true;
                }
            }
        }
        /// <summary>
        /// Shows the progress dialog modally. When it closes with ok, the lock is cleared and the
        /// token is cancelled. The return value is the dialog's ok flag.
        /// </summary>
        private bool Progress()
        {
            bool B = false;
            GeometrizationProgress_Form geomF = new GeometrizationProgress_Form(GeomCalc);
            geomF.ShowDialog();
            B = geomF.ok;
            if (B)
            {
                bool_lock = false;
                cancelTokenSource.Cancel();
            }
            return B;
        }
        /// <summary>
        /// Opens the settings dialog for the current calculation. Afterwards the grid is rebound
        /// and CalcType is reread, because the dialog may have changed GeomSett and the calculation
        /// type. The title is then rebuilt.
        /// </summary>
        private void BTN_G_Click(object sender, RoutedEventArgs e)
        {
            if (GeomCalc != null)
            {
                GeometrizationSettings_Form GB_Form = new GeometrizationSettings_Form(GeomCalc, gv, cv, gr);
                GB_Form.ShowDialog();
                SlopesDG.ItemsSource = GeomCalc.GeomSett;
                CalcType = GB_Form.GeomCalc.CalcType;
            }
            else
            {
                GeomCalc = new StabilitySlope(gv, gs, cv, GeomCalc.SelectedMethods, CalcType);
                GeometrizationSettings_Form GB_Form = new GeometrizationSettings_Form(GeomCalc, gv, cv, gr);
                GB_Form.ShowDialog();
                SlopesDG.ItemsSource = GeomCalc.GeomSett;
                CalcType = GB_Form.GeomCalc.CalcType;
            }
            SetTitle();
        }
        /// <summary>
        /// Converts the current sections to a table and keeps PointX, PointY and Kf. These columns
        /// are shown in the statistics window under the labels X, Y and K.
        /// </summary>
        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            Stat_Form StatForm = new Stat_Form();
            DataTable dt0 = StatForm.ToDataTable(GeomCalc.GeomSett.ToList());
            dt0 = StatForm.FilterDataTable(dt0, new List<string>() { "PointX", "PointY", "Kf"}, 2);

            StatForm = new Stat_Form(dt0, new List<string>() { "X", "Y", "K" }, "Коэффициент устойчивости", -1, 1);
            StatForm.ShowDialog();
        }
        /// <summary>
        /// "Итерации" swaps the grid to the selected surface's ReducedList and sets step 1.
        /// "Исходные" restores the selected variant and step 0, mapping listCalc.SelectedIndex
        /// through listIdx to the CollectGeomSett index.
        /// </summary>
        private void RibbonButton_Click(object sender, RoutedEventArgs e)
        {
            if (sender == dataiteration)
            {
                // Iteration view needs a selected section with a non-empty ReducedList. If the
                // list is empty, nothing changes, and the warning appears only when no row is
                // selected.
                if (SlopesDG.SelectedItem != null)
                {
                    GeomSection itm = (GeomSection)SlopesDG.SelectedItem;
                    if (itm.ReducedList != null && itm.ReducedList.Count > 0)
                    {
                        SlopesDG.ItemsSource = itm.ReducedList;
                        step = 1;
                        if (header.Count > 0)
                        {
                            DataSlopes.Header = header[0] + " " + "(id: " + itm.id + ") " + itm.Method;
                        }
                    }
                }
                else
                {
                    MessageBox.Show("Выберете поверхность скольжения в 'Склоны'",
                    "Предупреждение", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            if (sender == datastand)
            {
                // Restores the unfiltered variant even for positions above 1, which
                // listCalc_SelectionChanged would filter.
                GeomCalc.GeomSett = GeomCalc.CollectGeomSett[listIdx[listCalc.SelectedIndex]];
                SlopesDG.ItemsSource = GeomCalc.GeomSett;
                step = 0;
                if (header.Count > 0)
                {
                    DataSlopes.Header = header[0];
                }
            }
        }
        /// <summary>
        /// Runs the reduced calculation on the variant selected in listCalc and then rebuilds the
        /// list. The code after the await runs on the UI thread, so it can touch the controls.
        /// </summary>
        private async void Calc()
        {
            string str = "";
            CancellationToken token = cancelTokenSource.Token;
            // The selected variant is filtered first, and CalcReduced works on that filtered set
            // with the step sizes, flags and iteration limit stored on GeomCalc.
            GeomCalc.GeomSett = GeomCalc.Filter(GeomCalc.CollectGeomSett[listIdx[listCalc.SelectedIndex]], -1, GeomCalc.MinVal, GeomCalc.MaxVal, GeomCalc.MinEveryPoint);
            // The token goes both to CalcReduced and to Task.Run. If it is already cancelled
            // before the task starts, the await throws and the code below does not run.
            Task P = Task.Run(() => GeomCalc.CalcReduced(GeomCalc.GeomSett, GeomCalc.bool_cci, GeomCalc.bool_phi, GeomCalc.bool_yyi, GeomCalc.Step_cci, GeomCalc.Step_phi, GeomCalc.Step_yyi, GeomCalc.MaxCount, token, out  str), token);
            await P;
            bool_lock = false;
            mnuCalc0.IsChecked = false;
            // The list is rebuilt because the calculation adds variants to CollectGeomSett. Fill
            // then maps the new positions again.
            listCalc.Items.Clear();
            Fill();
            GeomCalc.stat_calc_reduced = str;
            // Position 2 is selected after the rebuild, and the selection handler binds that
            // variant through the filter.
            listCalc.SelectedIndex = 2;
            GeomSection item = (GeomSection)SlopesDG.SelectedItem;
            dataiteration.IsEnabled = true;
            datastand.IsEnabled = true;
        }
        /// <summary>
        /// Builds the window title as base title, list0 label for CalcType, method names and an
        /// optional suffix. Example: checked methods A and B (ids 2 and 3) give "base: label: A;
        /// B".
        /// </summary>
        public void SetTitle(string str0 = "")
        {
            String str1 = "";
            foreach (CheckList chl in GeomCalc.SelectedMethods)
            {
                // A checked method with id 0 replaces any names collected so far and ends the
                // loop, so the title then shows only that method's name.
                if (chl.IsChecked && chl.id == 0)
                {
                    str1 = chl.Name;
                    break;
                }
                else
                {
                    if (chl.IsChecked)
                    {
                        if (str1 != "")
                        {
                            str1 = str1 + "; ";
                        }
                        str1 = str1 + chl.Name;
                    }
                }
            }
            Title = title + ": " + list0[CalcType] + ": " + str1 + str0;
        }
        /// <summary>
        /// The splash screen stays up only while the help window is constructed, and it is closed
        /// before the help window is shown modally.
        /// </summary>
        private void Help_Click(object sender, RoutedEventArgs e)
        {
            SplashScreen SS = new SplashScreen("Resources/SplashScreen.png");
            SS.Show(false);
            info_help_Form helpf = new info_help_Form("GeometrizationView_Form", 1);
            SS.Close(TimeSpan.Zero);
            helpf.ShowDialog();
            helpf = null;
        }
        /// <summary>
        /// Builds a ZedGraph pane with two curves: a red line through the (x, y) pairs, and grey
        /// 1-point circles for every slice of every iteration in gs.ReducedList. title and title2
        /// choose which slice fields go on the axes: ci or phi against Kf, or phi against ci.
        /// </summary>
        private void DrawGraph0(List<double> x, List<double> y, GeomSection gs, string title = "", string title2 = "K")
        {
            GraphPane profile_pane = new GraphPane();
            profile_pane.CurveList.Clear();
            var Colors = new List<System.Drawing.Color>()
            {
                System.Drawing.Color.Black,System.Drawing.Color.Red,System.Drawing.Color.Green,System.Drawing.Color.Blue,
                System.Drawing.Color.Yellow,System.Drawing.Color.LightBlue,System.Drawing.Color.Purple,System.Drawing.Color.Gray
            };
            PointPairList Profile = new PointPairList();
            // Every slice of an iteration gets its own point, so one iteration gives as many
            // points as it has slices, and all of them share its Kf.
            for (int k = 0; k < gs.ReducedList.Count; k++)
            {
                for (int j = 0; j < gs.ReducedList[k].SliceList.Count; j++)
                {
                    if (title == "ci" && title2 == "K")
                    {
                        Profile.Add(gs.ReducedList[k].SliceList[j].ci, gs.ReducedList[k].Kf);
                    }
                    if (title == "phi" && title2 == "K")
                    {
                        Profile.Add(gs.ReducedList[k].SliceList[j].phi, gs.ReducedList[k].Kf);
                    }
                    if (title == "phi" && title2 == "ci")
                    {
                        Profile.Add(gs.ReducedList[k].SliceList[j].phi, gs.ReducedList[k].SliceList[j].ci);
                    }
                }
            }
            // x and y are paired by position. y must be at least as long as x, and x and y must be
            // non-empty for the Min and Max calls that set the axis ranges.
            PointPairList Profile2 = new PointPairList();
            for (int j = 0; j < x.Count; j++)
            {
                Profile2.Add(x[j], y[j]);
            }

            _ = profile_pane.AddCurve("", Profile2, Colors[1], SymbolType.None);

            LineItem myCurve_profile = profile_pane.AddCurve("", Profile, Colors[7], SymbolType.Circle);
            myCurve_profile.Line.IsVisible = false;
            myCurve_profile.Symbol.Fill.Color = System.Drawing.Color.Gray;
            myCurve_profile.Symbol.Fill.Type = ZedGraph.FillType.Solid;
            myCurve_profile.Symbol.Size = 1f;
            profile_pane.XAxis.Title.Text = title;
            profile_pane.YAxis.Title.Text = title2;
            // Each axis is padded by 0.1 on both sides, so extreme points do not sit on the edge.
            // Example: x from 2 to 5 gives an axis from 1.9 to 5.1.
            profile_pane.XAxis.Scale.Min = x.Min() - 0.1;
            profile_pane.XAxis.Scale.Max = x.Max() + 0.1;
            profile_pane.YAxis.Scale.Min = y.Min() - 0.1;
            profile_pane.YAxis.Scale.Max = y.Max() + 0.1;
        }
        /// <summary>
        /// Builds a ZedGraph pane with one Kf-by-iteration curve per entry in gs.ReducedList, each
        /// named by GetTitle. The X axis runs from 0 to the length of the longest series, and the Y
        /// range covers all values with 0.1 padding.
        /// </summary>
        private void DrawGraph(GeomSection gs)
        {
            GraphPane profile_pane = new GraphPane();
            profile_pane.CurveList.Clear();
            var Colors = new List<System.Drawing.Color>()
            {
                System.Drawing.Color.Black,System.Drawing.Color.Red,System.Drawing.Color.Green,System.Drawing.Color.Blue,
                System.Drawing.Color.Yellow,System.Drawing.Color.LightBlue,System.Drawing.Color.Purple,System.Drawing.Color.Gray
            };
            List<double> arr = new List<double>();
            List<List<double>> gen = new List<List<double>>();
            List<double> y_ = new List<double>();
            for (int k = 0; k < gs.ReducedList.Count; k++)
            {
                GeomSection gs0 = gs.ReducedList[k];
                PointPairList Profile = new PointPairList();
                List<double> arr0 = new List<double>();
                for (int j = 0; j < gs0.ReducedList.Count; j++)
                {
                    Profile.Add(j, gs0.ReducedList[j].Kf);
                    arr.Add(gs0.ReducedList[j].Kf);
                    arr0.Add(gs0.ReducedList[j].Kf);
                    y_.Add(gs0.ReducedList[j].Kf);
                }
                gen.Add(arr0);
                // The colour comes from the eight-colour list by entry position, so a ninth entry
                // would be out of range. GetTitle needs each inner ReducedList to have at least
                // one element.
                _ = profile_pane.AddCurve(GetTitle(gs0.ReducedList[0]), Profile, Colors[k], SymbolType.None);
            }
            // Example: series with 3, 5 and 4 iterations give an X maximum of 5.
            if (gen.Count > 0)
            {
                List<double> m = gen[0].ToList();
                for (int j = 0; j < gen.Count; j++)
                {
                    if (gen[j].Count > m.Count)
                    {
                        m = gen[j];
                    }
                }
                profile_pane.XAxis.Scale.Max = m.Count;
            }
            profile_pane.XAxis.Scale.Min = 0;
            if (y_.Count > 0)
            {
                profile_pane.YAxis.Scale.Min = y_.Min() - 0.1;
                profile_pane.YAxis.Scale.Max = y_.Max() + 0.1;
            }
            profile_pane.XAxis.Title.Text = "Число итераций";
            profile_pane.YAxis.Title.Text = "K";
        }
        /// <summary>
        /// Labels a section by its reduction flags. Example: BoolCi and BoolYi set give "Снижение
        /// (ci, Yi)", and no flags set gives "Детерминированный". Flags that are null count as not
        /// set.
        /// </summary>
        private string GetTitle(GeomSection Section)
        {
            string str = "(";
            List<string> lst = new List<string>();

            if (Section.BoolCi == true)
            {
                lst.Add("ci");
            }
            if (Section.BoolPhi == true)
            {
                lst.Add("Phi");
            }
            if (Section.BoolYi == true)
            {
                lst.Add("Yi");
            }
            if (lst.Count > 0)
            {
                str = "Снижение" + " (" + String.Join(", ", lst) + ")";
            }
            else
            {
                str = "Детерминированный";
            }
            return str;
        }
        /// <summary>
        /// Pearson correlation computed from running sums, using population standard deviations.
        /// Example: Xs {1, 2, 3} and Ys {2, 4, 6} give stdX ≈ 0.8165, stdY ≈ 1.633 and a covariance
        /// of 1.333, so the result is 1.
        /// </summary>
        public static double Correlation(double[] Xs, double[] Ys)
        {
            double sumX = 0, sumX2 = 0, sumY = 0, sumY2 = 0, sumXY = 0;

            // Only the first n pairs are used, where n is the shorter array's length.
            int n = Xs.Length < Ys.Length ? Xs.Length : Ys.Length;
            for (int i = 0; i < n; ++i)
            {
                double x = Xs[i], y = Ys[i];

                sumX += x;
                sumX2 += x * x;
                sumY += y;
                sumY2 += y * y;
                sumXY += x * y;
            }

            // With n = 0 the sums are divided by zero and the result is NaN. When all values of
            // one array are equal, its deviation is 0 and the final division is by zero.
            double stdX = Math.Sqrt(sumX2 / n - (sumX * sumX) / n / n);
            double stdY = Math.Sqrt(sumY2 / n - (sumY * sumY) / n / n);
            double covariance = (sumXY / n - sumX * sumY / n / n);

            return covariance / stdX / stdY;
        }
        /// <summary>
        /// Puts the values on the clipboard, each followed by CRLF, and replaces the clipboard
        /// text. Example: {1.5, 2} gives "1.5\r\n2\r\n".
        /// </summary>
        public void GetClipBoard(List<double> list_pp)
        {       // Выборка данных
            string result = "";
            for (int i = 0; i < list_pp.Count; i++)
            {
                // Values are formatted with the current culture, so the decimal separator follows
                // the user's locale.
                result += list_pp[i] + "\r\n";
            }
            System.Windows.Clipboard.SetText(result);
        }
    }
}
