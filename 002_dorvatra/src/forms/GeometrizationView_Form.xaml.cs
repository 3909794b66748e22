/*
 * Draws a soil-model cross-section on the GeomObj canvas and overlays slope-stability results from
 * a StabilitySlope object: trial slip circles, the selected circle with its slices, and a colour
 * map of the factor Kf across circle centres. OnDrawIsolines is the main redraw path; it clears
 * the canvas, has the visualization draw isolines, rebuilds approximations in Approx, and, when a
 * calculation object exists, redraws the circles, colour map, standard slope and optional
 * soil-layer image. Ribbon, checkbox and combo handlers change shared fields (refresh_appr, show,
 * gr, zoom_multiply, the selection flags) and then re-run parts of that path. Mouse handlers pan
 * and zoom through the STCanvas and TTCanvas transforms, update the coordinate readout, and let
 * the user pick a search area, a border or one circle centre. Those picks feed Calc, which either
 * runs the full search on a background task while the UI is locked, or builds one circle
 * synchronously.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Ribbon;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using dorvatra.common;
using dorvatra.models;
using System.Windows.Threading;
using System.Drawing.Imaging;

namespace dorvatra.forms
{
  public partial class GeometrizationView_Form : Window
  {
    #region Variables
    /// <summary>
    /// Set to true by handlers whose action makes the approximation data out of date. Approx
    /// rebuilds vis.ApproxyList only while it is true, and OnDrawIsolines sets it back to false at
    /// the end, so only the first redraw after a change pays for the rebuild.
    /// </summary>
    private bool refresh_appr = true;
    /// <summary>
    /// Result of the last colour-map build. DrawColorize sets it to false when building the bitmap
    /// throws, and ShowColorize then leaves the colour map off the canvas.
    /// </summary>
    private bool colorize_bool = true;
    public GeoModelSettings ModelSettings { get; set; }
    /// <summary>
    /// Colour bands built by CreateGradient and read by GetGradientColor. It is also passed to
    /// ShowScale and to the settings and table dialogs, and the settings dialog may hand back a
    /// replacement list.
    /// </summary>
    private List<Gradient> gr = new List<Gradient>();
    /// <summary>
    /// Canvas size factor changed by the zoom buttons (doubled or halved, or reset to 1). Ruler
    /// zoom is this factor multiplied by the render-transform scale, so wheel zoom and button zoom
    /// add up on the rulers.
    /// </summary>
    private double zoom_multiply = 1;
    /// <summary>
    /// Window title captured once in the constructor. SetTitle always builds on this copy, so
    /// repeated calls replace the suffix instead of stacking it.
    /// </summary>
    private string title;
    private System.Windows.Shapes.Polygon colorize_path, slice_poly, failure_area;
    private System.Windows.Shapes.Path Drawed_Cirle, Slice, x_mark, tb_path, Select_mark, Select_circe, Select_circe1;
    private System.Windows.Controls.Image colorize_img, CirclesImage, PolysImage;
    private System.Windows.Controls.TextBlock colorize_tb, radius_tb, Select_radius_tb;
    public GeoVisualization vis { get; set; }
    public StabilitySlope GeomCalc { get; set; }
    private List<Polygon> polys = new List<Polygon>();
    private List<SoilLayer> grid_cubes;
    private double GridScale = 1;
    /// <summary>
    /// calc comes from the constructor: 0 hides the calculation tab, and 1 enables the soil-layer
    /// polygons in DrawCubes. select is passed to the table dialog and read back from it; Calc sets
    /// it to 1 after a full search and to 0 after a single-circle build.
    /// </summary>
    private int calc, select;
    /// <summary>
    /// Whether ShowScale should show the results legend. Ticking either show-calc or show-all sets
    /// it to true, clearing both sets it to false, and CheckRefresh resets it before a calculation.
    /// </summary>
    private bool show;
    /// <summary>
    /// Token source for the background search. mnuCalc0_Click makes a new one before each run,
    /// because a source stays cancelled once Cancel has been called. Progress and Window_Closing
    /// call Cancel.
    /// </summary>
    private CancellationTokenSource cancelTokenSource = new CancellationTokenSource();
    /// <summary>
    /// True while a calculation is in progress. Window_Closing asks for confirmation while it is
    /// set, and IfFill and the selected-circle part of DrawCircle do nothing while it is set.
    /// </summary>
    private bool bool_lock;
    /// <summary>
    /// Node nearest to the cursor, as found by PosRefresh. Clicks and selection use it instead of
    /// the cursor position whenever cbxyz is not on its first item (the cursor).
    /// </summary>
    private System.Windows.Point cp = new System.Windows.Point();
    private System.Windows.Shapes.Path closest_point;
    /// <summary>
    /// Set only by MouseDrag(true), which is called from a right-button press. Every other
    /// MouseDrag() call clears it, so opening a dialog or clicking a control ends a pan.
    /// </summary>
    private bool isDrag;
    /// <summary>
    /// Last mouse position during a pan, in GeomObj coordinates. It is updated on each move so that
    /// the translation changes step by step.
    /// </summary>
    private System.Windows.Point start_p = new System.Windows.Point();
    /// <summary>
    /// start makes CalcPreview run only on the first redraw that has a calculation object. The
    /// three selection flags mirror the area, border and point toggle buttons, and btnstart_Checked
    /// keeps at most one of them true.
    /// </summary>
    private bool start, SelectArea, SelectAreaBorder, SelectStart;
    /// <summary>
    /// First and second click of a selection. The default point (0,0) means that no first click has
    /// happened yet, and MouseDrag resets both points to it.
    /// </summary>
    private System.Windows.Point Select_Start, Select_End;
    private System.Windows.Shapes.Rectangle Select_Rect, Area_Rect;

    /// <summary>
    /// Localized method names, in a fixed order. Canv_MouseLeftButtonDown compares section method
    /// names with these entries to choose how many tabs to put before K in the popup text.
    /// </summary>
    private string[] list = new string[] {
        App.Dict.GetValue("SLP_CALC_METHOD0", "", false) + "",
        App.Dict.GetValue("SLP_CALC_METHOD1", "", false) + "",
        App.Dict.GetValue("SLP_CALC_METHOD2", "", false) + "",
        App.Dict.GetValue("SLP_CALC_METHOD3", "", false) + "",
        App.Dict.GetValue("SLP_CALC_METHOD4", "", false) + "",
        App.Dict.GetValue("SLP_CALC_METHOD5", "", false) + "",
        App.Dict.GetValue("SLP_CALC_METHOD6", "", false) + ""
      };

    /// <summary>
    /// Localized calculation-type names, indexed by GeomCalc.CalcType in SetTitle, so CalcType is
    /// expected to be 0 or 1.
    /// </summary>
    private string[] list0 = new string[] {
        App.Dict.GetValue("SLP_HALFPROB", "", false) + "",
        App.Dict.GetValue("SLP_DETERM", "", false) + ""
      };

    /// <summary>
    /// Binds an existing calculation to this window's canvas and copies its grid scale. The
    /// calculation tab stays visible only when a calculation object is given and _calc is not 0.
    /// </summary>
    public GeometrizationView_Form(GeoModelSettings pSettings, StabilitySlope _GeomCalc = null, int _calc = 0)
    {
      InitializeComponent();

      ModelSettings = pSettings;

      title = this.Title;

      if (_GeomCalc != null)
      {
        GeomCalc = _GeomCalc;

        GeomCalc.canv = this.GeomObj;
        GeomCalc.Margin = _GeomCalc.Margin;
        GeomCalc.vis = this.vis;

        GridScale = GeomCalc.GridScale;

        SetTitle();
      }
      else
      {
        TabCalc.Visibility = Visibility.Collapsed;
      }

      // This check comes after the branch above, so _calc == 0 hides the tab even when a
      // calculation object was passed in.
      if(_calc == 0)
      {
        TabCalc.Visibility = Visibility.Collapsed;
      }

      calc = _calc;
    }

    /// <summary>
    /// Same binding as the first constructor, but ModelSettings is not assigned here. The caller
    /// has to set the public ModelSettings property before any redraw, because OnDrawIsolines reads
    /// it. calc stays 0, so the soil-layer polygons are off.
    /// </summary>
    public GeometrizationView_Form(Geometrization pg, StabilitySlope _GeomCalc = null)
    {
      InitializeComponent();

      title = this.Title;

      if (_GeomCalc != null)
      {
        GeomCalc = _GeomCalc;

        GeomCalc.canv = this.GeomObj;
        GeomCalc.Margin = _GeomCalc.Margin;
        GeomCalc.vis = this.vis;

        GridScale = GeomCalc.GridScale;

        SetTitle();
      }
      else
      {
        TabCalc.Visibility = Visibility.Collapsed;
      }
    }
    #endregion

    /// <summary>
    /// Rebuilds the title as base title, then calculation type, then checked methods, then str0. A
    /// checked method with id 0 replaces the whole list and stops the scan. For example, checked
    /// items [id 2 "A", id 3 "B"] give "A; B", while [id 2 "A", id 0 "C"] give just "C". DrawCircle
    /// passes the current section id as str0.
    /// </summary>
    public void SetTitle(string str0 = "")
    {
      string str1 = "";

      foreach (var itm in GeomCalc.SelectedMethods)
      {
        if (itm.IsChecked && itm.id == 0)
        {
          str1 = itm.Name;
          break;
        }

        if (itm.IsChecked)
        {
          if (str1 != "")
          {
            str1 += "; ";
          }

          str1 += itm.Name;
        }
      }

      if (GeomCalc != null)
        this.Title = title + ": " + list0[GeomCalc.CalcType] + ": " + str1 + str0;
      else
        this.Title = title;
    }

    #region vis method
    /// <summary>
    /// Full redraw. It clears every canvas child, has the visualization draw isolines at the given
    /// canvas size, and then rebuilds approximations, scale and grid nodes. When a calculation
    /// object exists it also redraws the circles, colour map, standard slope and, when calc is 1,
    /// the soil-layer image. The overlay fields still point at removed shapes after Clear, and
    /// later Remove calls on them find nothing to remove.
    /// </summary>
    public void OnDrawIsolines(double pcanvWidth, double pcanvHeight, bool isgrid = false, bool isnode = false, bool iscolor = true, bool approx = true)
    {
      GeomObj.Children.Clear();
      vis = this.ModelSettings.Visualization;

      if (GeomCalc != null)
      {
        // The calculation's margin is copied into the visualization before drawing, so that the
        // section is drawn with the same vertical offset the calculation uses.
        this.ModelSettings.Visualization.TopMargin = GeomCalc.Margin;
      }

      // The splash screen is shown without auto-close during the slow isoline drawing and fades
      // out over 500 ms afterwards.
      SplashScreen ss = new SplashScreen("Resources/SplashScreen.png");
      ss.Show(false);

      ModelSection msect = new ModelSection(ModelSettings, 0);
      string StatCalc = "";

      vis.GeomNodesList = new List<GridPoint>() { };
      // A false result means no section could be drawn; the message then includes StatCalc when it
      // is non-empty. A true result with a non-empty StatCalc still reports that status on its
      // own.
      if (!ModelSettings.Visualization.DrawIsoline(GeomObj, out StatCalc, new IsoBarSettings()
      {
        PlanHeight = 0,
        PlanWidth = 0,
        NeedIsolines = this.ModelSettings.Settings2D.NeedIsolines,
        NeedTitles = this.ModelSettings.Settings2D.NeedTitles,
        NeedGroundWaters = this.ModelSettings.Settings2D.NeedGroundWaters,
        RasterFill = this.ModelSettings.Settings2D.RasterFill,
        NeedIsolineNums = this.ModelSettings.Settings2D.NeedIsolineNums,
        IsSurface = false,
        IsGrid = isgrid,
        IsNode = isnode,
        IsColor = iscolor,
        CanvHeight = pcanvHeight,
        CanvWidth = pcanvWidth,
        HorSectDepth = this.ModelSettings.HorSectDepth
      }, msect))
      {
        string msg = "";
        if (StatCalc != "") msg = App.Dict.GetValue("MSG_NO_CALC", "", false) + ": " + StatCalc + "\n";
        MessageBox.Show(msg + App.Dict.GetValue("MSG_NO_SECTION", "Покажите направление разреза на ситуационном плане", false));
      }
      else
      {
        if (StatCalc != "") MessageBox.Show(App.Dict.GetValue("MSG_NO_CALC", "", false) + ": " + StatCalc);
      }

      ss.Close(TimeSpan.FromMilliseconds(500));

      ShowScale(MainCanvas, STCanvas.ScaleX, show, gr);
      vis.ShowGridNode(GeomObj, (bool)cbshowgrid.IsChecked, (bool)cbshownode.IsChecked, false);

      // Approx does real work only while refresh_appr is true. Otherwise it just reuses the
      // existing approximation list.
      Approx();

      if (GeomCalc != null)
      {
        // On the first redraw only, CalcPreview replaces GeomCalc with a fresh StabilitySlope that
        // keeps the selected methods and calculation type. The start flag stops later redraws from
        // throwing away computed results.
        if (!start)
        {
          CalcPreview();
          start = true;
        }

        string str;

        DrawCircle();
        DrawColorize(out str);
        ShowColorize();
        // StandSlope runs on every redraw and resets the node list and the default search
        // rectangle, so a custom border selection does not survive a redraw.
        StandSlope();

        // The grid is stored here only on a refresh with calc == 1. DrawCubes calls GetGrid again
        // itself.
        if (calc == 1 && refresh_appr)
        {
          vis.cubes = vis.GetGrid(vis);
          grid_cubes = vis.cubes;
        }

        DrawCubes(cbappr.SelectedIndex);
      }
      
      refresh_appr = false;
    }

    /// <summary>
    /// Picks the approximation index from cbappr, or 0 while the combo does not exist yet during
    /// initialization. It passes the section list only when filterMethod is above 7, the same
    /// condition under which CreateGradient builds one legend entry per section.
    /// </summary>
    private void ShowScale(System.Windows.Controls.Canvas _MainCanvas, double scale_val, bool IsIsoline, List<Gradient> gr)
    {
      int kk = 0;

      if (cbappr != null)
      {
        kk = cbappr.SelectedIndex;
      }

      if (GeomCalc != null && GeomCalc.filterMethod > 7)
      {
        List<GeomSection> sections = null;

        if (GeomCalc != null && GeomCalc.GeomSett != null) sections = GeomCalc.GeomSett.ToList();

        vis.ShowScale(MainCanvas, STCanvas.ScaleX, show, gr, kk, sections);
      }
      else
      {
        vis.ShowScale(MainCanvas, STCanvas.ScaleX, show, gr, kk);
      }
    }
    #endregion

    #region menu handlers

    /// <summary>
    /// Refresh button: cancels any drag or selection, forces the approximations to be rebuilt, and
    /// redraws with the current display options.
    /// </summary>
    private void RibbonButton_Click_5(object sender, RoutedEventArgs e)
    {
      MouseDrag();
      refresh_appr = true;
      OnDrawIsolines(0, 0, (bool)cbshowgrid.IsChecked, (bool)cbshownode.IsChecked, (bool)cbshowcolors.IsChecked);
    }

    /// <summary>
    /// Opens the model editor as a modal dialog. Afterwards it only marks the approximations as out
    /// of date; the canvas is redrawn on the next refresh.
    /// </summary>
    private void RibbonButton_Click(object sender, RoutedEventArgs e)
    {
      MouseDrag();
      GeoModelEdit_Form gmef = new GeoModelEdit_Form();
      GeoModelEdit_ViewModel gmevm = new GeoModelEdit_ViewModel(this.ModelSettings);
      gmef.DataContext = gmevm;
      gmef.ShowDialog();
      refresh_appr = true;
    }

    private void RibbonButton_Click_1(object sender, RoutedEventArgs e)
    {
      MouseDrag();
      // The default report folder under the user's documents is created if needed, so the dialog
      // can start there when no report path is stored.
      var xlFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\GeotekField\Reports";

      if (!Directory.Exists(xlFolderPath))
      {
        Directory.CreateDirectory(xlFolderPath);
      }

      Microsoft.Win32.SaveFileDialog saveDialog = new Microsoft.Win32.SaveFileDialog();
      saveDialog.Filter = "PNG images (*.png)|*.png";

      // A stored report path takes precedence over the default folder when it is non-empty.
      var str = (string)dorvatra.models.Settings.Read("SET_REPORTPATH");
      if (str == "")
      {
        saveDialog.InitialDirectory = xlFolderPath;
      }
      else
      {
        saveDialog.InitialDirectory = str;
      }

      // The suggested file name is built from the project name and order number. The canvas is
      // saved only when the user confirms the dialog.
      saveDialog.FileName = App.prj.nm + "_" + App.prj.ordernum + "_KK.png";

      if (saveDialog.ShowDialog() == true)
      {
        GeoUtils.CreateSaveBitmap(GeomObj, saveDialog.FileName);
      }
    }

    /// <summary>
    /// Each zoom button first resets the render transform (scale 1, no translation) and then
    /// changes the real canvas size and redraws at that size. This keeps the drawing sharp, unlike
    /// wheel zoom, which only scales the transform.
    /// </summary>
    private void Zoom_Click(object sender, RoutedEventArgs e)
    {
      STCanvas.ScaleX = 1;
      STCanvas.ScaleY = 1;
      TTCanvas.X = 0;
      TTCanvas.Y = 0;

      isDrag = false;

      // For example, an 800×400 canvas becomes 1600×800 and zoom_multiply goes from 1 to 2.
      // zoom_minus does the reverse.
      if (sender == this.zoom_plus)
      {
        zoom_multiply *= 2;
        GeomObj.Height = GeomObj.ActualHeight * 2;
        GeomObj.Width = GeomObj.ActualWidth * 2;

        this.OnDrawIsolines(GeomObj.Width, GeomObj.Height, (bool)cbshowgrid.IsChecked, (bool)cbshownode.IsChecked, (bool)cbshowcolors.IsChecked);
      }

      if (sender == this.zoom_minus)
      {
        zoom_multiply /= 2;
        GeomObj.Height = GeomObj.ActualHeight / 2;
        GeomObj.Width = GeomObj.ActualWidth / 2;

        this.OnDrawIsolines(GeomObj.Width, GeomObj.Height, (bool)cbshowgrid.IsChecked, (bool)cbshownode.IsChecked, (bool)cbshowcolors.IsChecked);
      }


      // Standard zoom fits the canvas to the bCanv container and redraws the scale explicitly
      // after the redraw.
      if (sender == this.zoom_standart)
      {
        zoom_multiply = 1;
        GeomObj.Height = bCanv.ActualHeight;
        GeomObj.Width = bCanv.ActualWidth;


        this.OnDrawIsolines(GeomObj.Width, GeomObj.Height, (bool)cbshowgrid.IsChecked, (bool)cbshownode.IsChecked, (bool)cbshowcolors.IsChecked);

        ShowScale(MainCanvas, STCanvas.ScaleX, this.show, this.gr);
      }

      // Fits the width to the container and sets the height from the graph's aspect ratio. For
      // example, a container 1000 wide and a graph 200×50 give a height of 1000 / 200 × 50 = 250.
      // Both graph sizes must be positive, or the button does nothing.
      if (sender == zoom_height && vis.graphHeight > 0 && vis.graphWidth > 0)
      {
        GeomObj.Width = bCanv.ActualWidth;
        GeomObj.Height = GeomObj.Width / vis.graphWidth * vis.graphHeight;

        this.OnDrawIsolines(GeomObj.Width, GeomObj.Height, (bool)cbshowgrid.IsChecked, (bool)cbshownode.IsChecked, (bool)cbshowcolors.IsChecked);
      }

      // Mirror of the case above: the height fits the container and the width follows the graph's
      // aspect ratio.
      if (sender == zoom_width && vis.graphHeight > 0 && vis.graphWidth > 0)
      {
        GeomObj.Height = bCanv.ActualHeight;
        GeomObj.Width = GeomObj.Height / vis.graphHeight * vis.graphWidth;

        this.OnDrawIsolines(GeomObj.Width, GeomObj.Height, (bool)cbshowgrid.IsChecked, (bool)cbshownode.IsChecked, (bool)cbshowcolors.IsChecked);
      }

      // The ruler start values are rounded to the nearest multiple of 10 using the offset 55 and
      // the current translation. GeomObj_MouseMove and GeomObj_MouseWheel repeat the same two
      // formulas, so all three places must stay the same.
      HorRuler.Zoom = STCanvas.ScaleX * zoom_multiply;
      VertRuler.Zoom = STCanvas.ScaleY * zoom_multiply;
      HorRuler.StartValue = Math.Round((-TTCanvas.X - 55) / HorRuler.Zoom * App.RasterRes * HorRuler.Divider / 10) * 10;
      VertRuler.StartValue = Math.Round((GeomObj.ActualHeight + TTCanvas.Y + vis.VisData.NullPointZ * vis._sc2 - 55) / VertRuler.Zoom * App.RasterRes * VertRuler.Divider / 10) * 10;
    }

    /// <summary>
    /// Opens the settings dialog and decides afterwards whether the colour map has to be rebuilt.
    /// MinVal, MaxVal and filterMethod are saved before the dialog (the local named MinEveryPoint
    /// holds filterMethod) and compared after it.
    /// </summary>
    private void RibbonButton_Click_7(object sender, RoutedEventArgs e)
    {
      var TopMargin = vis.TopMargin;

      bool needcalc = false;
      // These snapshots use null-conditional access. In the branch where GeomCalc is null they are
      // null, because GeomCalc was still null when they were taken.
      var MinVal = GeomCalc?.MinVal;
      var MaxVal = GeomCalc?.MaxVal;
      var MinEveryPoint = GeomCalc?.filterMethod;
      MouseDrag();

      if (GeomCalc != null)
      {
        var win = new GeometrizationSettings_Form(GeomCalc, vis, GeomObj, gr);
        win.ShowDialog();

        if (GeomCalc.MaxVal != MaxVal || GeomCalc.MinVal != MinVal || GeomCalc.MinEveryPoint != win.GeomCalc.MinEveryPoint || GeomCalc.filterMethod != MinEveryPoint)
        {
          needcalc = true;
        }

        // In this branch the dialog's band list replaces gr, so later colouring uses the edited
        // bands.
        gr = win.gr;
        GeomCalc.CalcType = win.GeomCalc.CalcType;

        GridScale = GeomCalc.GridScale;
      }
      else
      {
        // With no calculation yet, a new StabilitySlope with an empty method list is created
        // first, so the dialog has an object to edit.
        GeomCalc = new StabilitySlope(vis, ModelSettings, GeomObj, new List<CheckList>());

        var win = new GeometrizationSettings_Form(GeomCalc, vis, GeomObj, gr);
        win.ShowDialog();

        if (GeomCalc.MaxVal != MaxVal || GeomCalc.MinVal != MinVal || GeomCalc.MinEveryPoint != win.GeomCalc.MinEveryPoint || GeomCalc.filterMethod != MinEveryPoint)
        {
          needcalc = true;
        }

        GeomCalc.CalcType = win.GeomCalc.CalcType;

        GridScale = GeomCalc.GridScale;
      }

      // Navigation and the data table are enabled as soon as any sections exist.
      if (GeomCalc != null && GeomCalc.GeomSett.Count > 0)
      {
        Prev.IsEnabled = true;
        Next.IsEnabled = true;
        GeomData.IsEnabled = true;
      }

      string str1 = "";

      SplashScreen ss = new SplashScreen("Resources/SplashScreen.png");
      ss.Show(false);
      // CreateGradient and DrawColorize run only when a filter value changed. ShowColorize,
      // DrawCircle and ShowScale always run, so band colour edits still show up.
      if (needcalc)
      {
        this.CreateGradient();
        this.DrawColorize(out str1);
      }
      ss.Close(TimeSpan.Zero);

      this.ShowColorize();
      this.DrawCircle();
      ShowScale(MainCanvas, STCanvas.ScaleX, show, gr);
      // str1 is DrawColorize's timing report. It is shown only when a rebuild actually ran.
      if (str1 != "") MessageBox.Show(str1, "Данные", MessageBoxButton.OK, MessageBoxImage.Question);

      SetTitle();
    }

    /// <summary>
    /// When calc == 1 and colours are off, renders every soil layer polygon, filled with the colour
    /// of the selected approximation's value, into one bitmap that is added as a single Image. When
    /// colours are on, it removes that image and the failure-area overlay instead. The kk argument
    /// is overwritten from cbappr before it is used.
    /// </summary>
    private void DrawCubes(int kk)
    {
      if (calc == 1)
      {
        // The grid is rebuilt on every call, so grid_cubes always reflects the current
        // visualization.
        grid_cubes = vis.GetGrid(vis);

        if(cbshowcolors.IsChecked == false)
        {
          polys.Clear();
          var drawingVisual = new DrawingVisual();

          using (var drawingContext = drawingVisual.RenderOpen())
          {
            kk = cbappr.SelectedIndex;

            foreach (SoilLayer itm in grid_cubes.ToList())
            {
              var color = vis.GetColor(itm.values[kk].value, vis.VisData.ColorsList);
              var bsh = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B));
              var pen = new Pen(bsh, 1);
              var streamGeometry = new StreamGeometry();

              using (var geometryContext = streamGeometry.Open())
              {
                // Layer points are plan coordinates with NullPointZ added to Y before conversion
                // to graph space. A layer needs at least one point, because p[0] starts the
                // figure.
                List<System.Windows.Point> p = itm.points.Select(itm1 => vis.Plan2Graph(new System.Windows.Point(itm1.X, itm1.Y + vis.VisData.NullPointZ))).ToList();
                int figuresCnt = p.Count;
                geometryContext.BeginFigure(p[0], true, true);

                for (int i = 1; i < figuresCnt; i++)
                {
                  geometryContext.LineTo(p[i], true, true);
                }
              }

              // The outline pen is picked after the geometry is built: water layers get a 1-px
              // aqua outline and all others a thin 0.25 black one. The fill stays the value
              // colour.
              if (itm.water)
              {
                pen = new Pen(new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Aqua), 1);
              }
              else
              {
                pen = new Pen(new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black), 0.25);
              }

              streamGeometry.SetValue(Panel.ZIndexProperty, (int)11);
              drawingContext.DrawGeometry(bsh, pen, streamGeometry);
            }
          }

          // 4096 pixels at 192 dpi cover 4096 / 192 × 96 = 2048 device-independent units on each
          // side. Anything drawn beyond that is cut off in the image.
          var dpi = 96 * 2;
          RenderTargetBitmap resizedImage = new RenderTargetBitmap(2048 * 2, 2048 * 2, dpi, dpi, PixelFormats.Default);
          resizedImage.Render(drawingVisual);

          PolysImage = new System.Windows.Controls.Image();
          PolysImage.Source = resizedImage;
          PolysImage.SetValue(Panel.ZIndexProperty, (int)13);

          GeomObj.Children.Add(PolysImage);
        }
        else 
        {
          for (int i = 0; i < polys.Count; i++)
          {
            GeomObj.Children.Remove(polys[i]);
          }

          GeomObj.Children.Remove(failure_area);
          GeomObj.Children.Remove(PolysImage);
        }
      }
    }

    /// <summary>
    /// The null check on cbshowgrid skips events raised while InitializeComponent is still building
    /// the controls.
    /// </summary>
    private void CB1_Click(object sender, RoutedEventArgs e)
    {
      MouseDrag();

      if (cbshowgrid != null)
      {
        if (sender == cbshowcolors)
        {
          // Switching colours marks the approximations out of date and redraws the layer image
          // before the grid nodes, so the nodes are drawn over the current fill state.
          refresh_appr = true;
          DrawCubes(cbappr.SelectedIndex);
          vis.ShowGridNode(GeomObj, (bool)cbshowgrid.IsChecked, (bool)cbshownode.IsChecked, (bool)cbshowcolors.IsChecked);
        }

        if (sender == cbshowgrid)
        {
          vis.ShowGridNode(GeomObj, (bool)cbshowgrid.IsChecked, (bool)cbshownode.IsChecked, (bool)cbshowcolors.IsChecked);
        }

        if (sender == cbshownode)
        {
          vis.ShowGridNode(GeomObj, (bool)cbshowgrid.IsChecked, (bool)cbshownode.IsChecked, (bool)cbshowcolors.IsChecked);
          // Node snapping is possible only while nodes are shown. Toggling the node box resets
          // snapping to cursor mode, index 0.
          cbxyz.IsEnabled = (bool)cbshownode.IsChecked;
          cbxyz.SelectedIndex = 0;
        }

        // show becomes true if either box is ticked and false only when both are clear. The scale
        // and circle are then redrawn with that legend state.
        if (sender == cbshowcalc || sender == cbshowall)
        {
          this.ShowColorize();
          if ((bool)cbshowcalc.IsChecked || (bool)cbshowall.IsChecked)
          {
            show = true;
          }

          if (!(bool)cbshowcalc.IsChecked)
          {
            if (!(bool)cbshowall.IsChecked)
            {
              show = false;
            }
          }
          ShowScale(MainCanvas, STCanvas.ScaleX, show, gr);

          DrawCircle();

        }

        if (sender == cbshowslice)
        {
          DrawCircle();
        }
      }
    }

    /// <summary>
    /// Opens the results table at the current section. Afterwards it reads back the selected row
    /// and the chosen section index, and redraws the overlays. GeomCalc must be non-null here.
    /// </summary>
    private void ViewTable(object sender, RoutedEventArgs e)
    {
      bool needcalc = false;
      MouseDrag();

      var View = new GeometrizationTable_Form(vis, GeomObj, GeomCalc, gr, ModelSettings, GeomCalc.CurrGeomIndex, select);
      View.ShowDialog();

      select = View.indx;

      if (GeomCalc.MaxVal != View.GeomCalc.MaxVal || GeomCalc.MinVal != View.GeomCalc.MinVal || GeomCalc.MinEveryPoint != View.GeomCalc.MinEveryPoint || GeomCalc.filterMethod != View.GeomCalc.filterMethod)
      {
        needcalc = true;
      }

      // An index beyond the section list falls back to 1 when sections exist. With no sections the
      // current index is left as it is.
      if (View.index < GeomCalc.GeomSett.Count)
      {
        GeomCalc.CurrGeomIndex = View.index;
      }
      else if (GeomCalc.GeomSett.Count > 0)
      {
        GeomCalc.CurrGeomIndex = 1;
      }

      // Navigation and the show-calc and show-all boxes only make sense with two or more sections.
      // With fewer they are hidden and unticked.
      if (GeomCalc.GeomSett.Count > 1)
      {
        Prev.IsEnabled = true;
        Next.IsEnabled = true;
        cbshowcalc.Visibility = Visibility.Visible;
        cbshowall.Visibility = Visibility.Visible;
      }
      else
      {
        Prev.IsEnabled = false;
        Next.IsEnabled = false;
        cbshowcalc.Visibility = Visibility.Collapsed;
        cbshowall.Visibility = Visibility.Collapsed;
        cbshowall.IsChecked = false;
        cbshowcalc.IsChecked = false;
      }

      string str1 = "";
      // The gradient is rebuilt every time, but the costly colour map is rebuilt only when a
      // filter changed and showall is on.
      this.CreateGradient();

      SplashScreen ss = new SplashScreen("Resources/SplashScreen.png");
      ss.Show(false);
      if (needcalc && GeomCalc.showall)
      {
        this.DrawColorize(out str1);
      }
      ss.Close(TimeSpan.Zero);

      this.ShowColorize();
      this.DrawCircle();
      ShowScale(MainCanvas, STCanvas.ScaleX, show, gr);
      if (str1 != "") MessageBox.Show(str1, "Данные", MessageBoxButton.OK, MessageBoxImage.Question);

      SetTitle();
    }

    /// <summary>
    /// Checkable menu item. Checking it starts a search: drag and selection are cleared, the window
    /// is locked, and a fresh token source is made. Calc then returns at its first await and the
    /// modal progress dialog opens. Unchecking it reopens the progress dialog, and if that dialog
    /// does not confirm, the item is checked again.
    /// </summary>
    private void mnuCalc0_Click(object sender, RoutedEventArgs e)
    {
      if ((bool)mnuCalc0.IsChecked)
      {
        MouseDrag();
        bool_lock = true;
        GeomCalc.stat_calc = "";
        cancelTokenSource = new CancellationTokenSource();
        Calc();
        Progress();
      }
      else
      {
        var res = Progress();

        if (!res)
        {
          mnuCalc0.IsChecked = true;
        }
      }
    }

    /// <summary>
    /// Both buttons are enabled first, and DrawCircle then disables Prev at index 1 and Next at the
    /// last index. Section ids are expected to run from 1 to Count.
    /// </summary>
    private void NextPrev(object sender, RoutedEventArgs e)
    {
      MouseDrag();
      Button btn = sender as Button;

      Next.IsEnabled = true;
      Prev.IsEnabled = true;

      if (btn == Next && GeomCalc.CurrGeomIndex < GeomCalc.GeomSett.Count)
      {
        GeomCalc.CurrGeomIndex = GeomCalc.CurrGeomIndex + 1;
        DrawCircle();
      }

      if (btn == Prev && GeomCalc.CurrGeomIndex > 0)
      {
        GeomCalc.CurrGeomIndex = GeomCalc.CurrGeomIndex - 1;
        DrawCircle();
      }
    }

    private void Help_Click(object sender, RoutedEventArgs e)
    {
      MouseDrag();

      #region no_splashscreen
      // The splash screen covers the help form's construction and is closed just before the form
      // opens as a modal dialog.
      SplashScreen ss = new SplashScreen("Resources/SplashScreen.png");
      ss.Show(false);
      info_help_Form itf = new info_help_Form("GeometrizationView_Form", 1);

      ss.Close(TimeSpan.Zero);
      itf.ShowDialog();

      itf = null;
      #endregion
    }

    private void CB_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      MouseDrag();

      // Changing snap mode removes the nearest-point marker, so a marker from the old mode does
      // not stay on the canvas.
      if (sender == cbxyz)
      {
        GeomObj.Children.Remove(closest_point);
      }

      if (sender == cbappr && cbappr != null && cbappr.Items.Count > 0)
      {
        // The chosen approximation's type becomes the visualization's source value type. A
        // GeoModelEdit_ViewModel built on the same settings is then confirmed to apply the change.
        ModelSettings.Visualization.Settings.SrcValType = vis.ApproxyList[cbappr.SelectedIndex].SrcDataType;

        var gmevm = new GeoModelEdit_ViewModel(this.ModelSettings);
        gmevm.OnConfirm();

        // Redraws only when auto refresh is ticked. With colours on, this is a full redraw;
        // otherwise only the chosen approximation's data is reloaded, followed by the layer image
        // and the scale.
        if ((bool)checkRefresh.IsChecked)
        {
          if((bool)cbshowcolors.IsChecked)
          {
            this.OnDrawIsolines(0, 0, (bool)cbshowgrid.IsChecked, (bool)cbshownode.IsChecked, (bool)cbshowcolors.IsChecked);
          }
          else
          {
            vis.VisData.FillDataFem(this.vis.ApproxyList[this.cbappr.SelectedIndex].approxy.dataEntries, this.vis.ApproxyList[this.cbappr.SelectedIndex].SrcDataType);

             DrawCubes(cbappr.SelectedIndex);

             this.ShowScale(MainCanvas, STCanvas.ScaleX, show, gr);
          }
        }
      }

      // Item order comes from Approx: plan, section, canvas. Only plan mode has a separate Z
      // column; the other modes hide it and relabel the max column to Y.
      if (sender == cb_coord_type)
      {
        if(cb_coord_type.SelectedIndex == 0)
        {
          gridPosZ.Visibility = Visibility.Visible;
          this.xhgh.Width = new GridLength(1, GridUnitType.Star);
          labZ.Content = "Max Z";
        } 
        else
        {
          gridPosZ.Visibility = Visibility.Collapsed;
          this.xhgh.Width = new GridLength(0, GridUnitType.Pixel);
          labZ.Content = "Max Y";
        }
      }
    }

    /// <summary>
    /// Closing during a calculation asks for confirmation. Confirming cancels the token so the
    /// background search can stop; refusing keeps the window open.
    /// </summary>
    private void Window_Closing(object sender, CancelEventArgs e)
    {
      if (bool_lock)
      {
        if (MessageBox.Show("Идет расчет. Закрыть данное окно?", "Закрытие", MessageBoxButton.YesNo) == MessageBoxResult.No)
        {
          e.Cancel = true;
        }
        else
        {
          cancelTokenSource.Cancel();
        }
      }
    }
    #endregion

    #region mouse_control

    /// <summary>
    /// Updates the coordinate readout on every move. During a pan, the translation moves by the
    /// scale times the movement in untransformed GeomObj coordinates. For example, with ScaleX 2
    /// and the mouse going from x 100 to 110, TTCanvas.X grows by 20.
    /// </summary>
    private void GeomObj_MouseMove(object sender, MouseEventArgs e)
    {
      var cur_pos = e.GetPosition(GeomObj);
      PosRefresh(cur_pos);

      if (isDrag)
      {
        TTCanvas.X = TTCanvas.X - STCanvas.ScaleX * (start_p.X - e.GetPosition(GeomObj).X);
        TTCanvas.Y = TTCanvas.Y - STCanvas.ScaleY * (start_p.Y - e.GetPosition(GeomObj).Y);
        start_p = e.GetPosition(GeomObj);

        HorRuler.StartValue = Math.Round((-TTCanvas.X - 55) / HorRuler.Zoom * App.RasterRes * HorRuler.Divider / 10) * 10;
        VertRuler.StartValue = Math.Round((GeomObj.ActualHeight + TTCanvas.Y + vis.VisData.NullPointZ * vis._sc2 - 55) / VertRuler.Zoom * App.RasterRes * VertRuler.Divider / 10) * 10;
      }
    }

    /// <summary>
    /// Works only when the visualization has exactly one section. It snaps to the nearest node when
    /// asked, fills the readout for the chosen coordinate system, and updates any selection preview
    /// that has a first click.
    /// </summary>
    private void PosRefresh(System.Windows.Point p)
    {
      if (vis.Settings.SectionGuids.Count == 1)
      {
        GeomObj.Children.Remove(closest_point);

        // Candidates are the grid nodes in mode 1, or the calculated value nodes in mode 2 when
        // sections exist. The nearest one by straight-line distance goes into cp. If the list is
        // empty, cp keeps its old value.
        if ((bool)cbshownode.IsChecked && cbxyz.SelectedIndex > 0)
        {
          List<System.Windows.Point> listForClosest = new List<System.Windows.Point>();
          closest_point = new System.Windows.Shapes.Path();

          if (cbxyz.SelectedIndex == 1)
          {
            foreach (var gn in vis.GeomNodesList)
            {
              listForClosest.Add(gn.GraphPoint);
            }
          }

          if (cbxyz.SelectedIndex == 2 && GeomCalc != null && GeomCalc.GeomSett.Count > 0)
          {
            foreach (var vn in GeomCalc.ValueNodesList)
            {
              listForClosest.Add(vis.Plan2Graph(vn.SectionPoint));
            }
          }
       
          double dd = double.MaxValue;

          foreach(var itm in listForClosest)
          {
            var dd1 = System.Windows.Point.Subtract(itm, p).Length;

            if (dd1 < dd)
            {
              dd = dd1;

              cp = itm;
            }
          }

          var geom = new EllipseGeometry(cp, 2, 2);
          closest_point.Data = geom;
          closest_point.StrokeThickness = 0.5;
          closest_point.Stroke = new System.Windows.Media.SolidColorBrush(Colors.Black);
          closest_point.SetValue(Panel.ZIndexProperty, 15);

          GeomObj.Children.Add(closest_point);
        }

        var HorSectsNum = vis.VisData.Resolution;
        var PlHeight = vis.graphHeight / vis.graphWidth;
        var mlt = Convert.ToInt32(Math.Round(Math.Sqrt(HorSectsNum / PlHeight)));
        var mltt = Convert.ToInt32(Math.Round(mlt * PlHeight));
        double xm, ym;
        System.Windows.Point normPoint, pp;

        // The readout and the selection previews use the raw cursor in cursor mode and the snapped
        // node otherwise.
        if (cbxyz.SelectedIndex == 0)
        {
          normPoint = p;
          pp = p; //point from Cursor position
        } 
        else
        {
          normPoint = cp;
          pp = cp; //point from Node position
        }

        // The canvas point is turned into a distance along the section (xm) and a height (ym). xm
        // then gives the point on the section, where the project surface height is read.
        vis.GetSectPosByCanv(normPoint, out xm, out ym);
        ModelSection msect = new ModelSection(ModelSettings, 0);
        normPoint = vis.VisData.GetPointOnSection(xm, msect);

        double hei = App.prj.PrjSurface.GetHeight(normPoint.X, normPoint.Y);

        string xPos = "", yPos = "", zPos = "", zMaxPos = "";

        // Plan mode shows plan X/Y, the absolute Z (NullPointZ + ym) and the ground height at that
        // point.
        if (cb_coord_type.SelectedIndex == 0) //Plan
        {
          xPos = Math.Round(normPoint.X, 1).ToString();
          yPos = Math.Round(normPoint.Y, 1).ToString();
          zPos = Math.Round((vis.VisData.NullPointZ + ym), 1).ToString();
          zMaxPos = Math.Round(hei, 1).ToString();
        }

        // Section mode shows the distance along the section as X and the absolute elevation as Y.
        if (cb_coord_type.SelectedIndex == 1) //Section
        {
          xPos = Math.Round(xm, 1).ToString();
          yPos = Math.Round((vis.VisData.NullPointZ + ym), 1).ToString();
          zMaxPos = Math.Round(hei, 1).ToString();
        }

        // Canvas mode shows pixel coordinates without the pan translation. Its max value is the
        // canvas y of the ground surface, from NullPointZ, Depth and the _sc2 scale.
        if (cb_coord_type.SelectedIndex == 2) //Canvas
        {
          xPos = Math.Round((p.X - this.TTCanvas.X)).ToString();
          yPos = Math.Round((p.Y - this.TTCanvas.Y)).ToString();
          zMaxPos = Math.Round(55 + (((vis.VisData.NullPointZ - (hei - vis.Depth)) * vis._sc2))).ToString();
        }

        posX.Content = xPos;
        posY.Content = yPos;
        posZ.Content = zPos;
        posMaxZ.Content = zMaxPos;

        // Previews are drawn only after a first selection click, since Select_Start stays at the
        // default point until then.
        if (Select_Start != new System.Windows.Point())
        {
          if (SelectArea)
          {
            // The two corners are normalized so dragging in any direction gives a positive size.
            // For example, a start at (100,50) and a cursor at (60,80) give left 60, top 50, width
            // 40 and height 30.
            var x1 = Math.Min(pp.X, Select_Start.X);
            var y1 = Math.Min(pp.Y, Select_Start.Y);
            var width = Math.Max(pp.X, Select_Start.X) - x1;
            var height = Math.Max(pp.Y, Select_Start.Y) - y1;

            this.Select_Rect.Width = width;
            this.Select_Rect.Height = height;

            Canvas.SetLeft(Select_Rect, x1);
            Canvas.SetTop(Select_Rect, y1);
          }

          if (SelectAreaBorder)
          {
            var x1 = Math.Min(pp.X, Select_Start.X);
            var y1 = Math.Min(pp.Y, Select_Start.Y);
            var width = Math.Max(pp.X, Select_Start.X) - x1;
            var height = Math.Max(pp.Y, Select_Start.Y) - y1;

            this.Select_Rect.Width = width;
            this.Select_Rect.Height = height;

            Canvas.SetLeft(Select_Rect, x1);
            Canvas.SetTop(Select_Rect, y1);
          }

          if (SelectStart)
          {
            var x_max = vis.GeomNodesList.Max(itm => itm.SectionPoint.X);
            var x_min = vis.GeomNodesList.Min(itm => itm.SectionPoint.X);
            var y_max = this.vis.GeomNodesList.Max(itm => itm.SectionPoint.Y);
            var y_min = this.vis.GeomNodesList.Min(itm => itm.SectionPoint.Y);

            x_max = GeomCalc.x_max;
            x_min = GeomCalc.x_min;
            y_max = GeomCalc.y_max;
            y_min = GeomCalc.y_min;

            // The search rectangle corners from GeomCalc are converted to graph space. Graph y
            // grows downwards, so p_mn.Y is the lower edge on screen.
            var p_mx = vis.Plan2Graph(new System.Windows.Point(x_max, y_max));
            var p_mn = vis.Plan2Graph(new System.Windows.Point(x_min, y_min));

            var rad = System.Windows.Point.Subtract(pp, Select_Start).Length;
            GeomCalc.Point_left(Select_Start, rad, vis.Plan2Graph(GeomCalc.C));
            GeomCalc.Point_Right(Select_Start, rad, vis.Plan2Graph(GeomCalc.C), vis.Plan2Graph(GeomCalc.D), true);
            System.Windows.Point i2 = new System.Windows.Point();
            System.Windows.Point i1 = new System.Windows.Point();
            System.Windows.Point c1 = new System.Windows.Point(Select_Start.X, Select_Start.Y);
            // The slope line is reversed when its first slope point lies to the right of the
            // second, so Intersect always gets it ordered left to right.
            var La = GeomCalc.slope_points.Select(itm => vis.Plan2Graph(itm)).ToList();

            if (GeomCalc.SlopePoint1.SectionPoint.X > GeomCalc.SlopePoint2.SectionPoint.X)
            {
              La.Reverse();
            }

            List<System.Windows.Point> xc = new List<System.Windows.Point>();
            // A result of 0 means two intersections were found. They are swapped if needed so that
            // i2 is the left point and i1 the right one.
            var resd = GeomCalc.Intersect(c1, rad, La, ref xc);


            if (resd == 0)
            {
              if (xc[1].X < xc[0].X)
              {
                var point_t = xc[1];
                xc[1] = xc[0];
                xc[0] = point_t;
              }

              i2 = xc[0];
              i1 = xc[1];
            }

            var geom_circe = new EllipseGeometry(Select_Start, rad, rad);

            // The sector (centre, left intersection, arc to right intersection, back to centre) is
            // drawn only when both intersections lie inside the rectangle's x range and the
            // circle's bottom is above its lower edge. Otherwise only the grey full circle shows.
            if (i2.X >= p_mn.X && i1.X <= p_mx.X && Select_Start.Y + rad <= p_mn.Y)
            {
              var seg1 = new ArcSegment();
              seg1.Size = new System.Windows.Size(rad, rad);
              seg1.Point = i1;
              var pf = new PathFigure();
              pf.StartPoint = Select_Start;
              var lseg1 = new LineSegment(i2, true);
              var lseg2 = new LineSegment(Select_Start, true);
              pf.Segments.Add(lseg1);
              pf.Segments.Add(seg1);
              pf.Segments.Add(lseg2);
              var geom_part = new PathGeometry();
              geom_part.Figures.Add(pf);

              this.Select_circe.Data = geom_part;
            }
            else
            {
              this.Select_circe.Data = null;
            }

            this.Select_circe1.Data = geom_circe;

            // The radius label is in pixels in canvas mode and in plan units otherwise. In plan
            // units it is measured between the plan points of the centre and the cursor.
            if(cb_coord_type.SelectedIndex == 2)
            {
              rad = System.Windows.Point.Subtract(pp, Select_Start).Length;
            }
            else
            {
              rad = System.Windows.Point.Subtract(vis.Graph2Plan(pp), vis.Graph2Plan(Select_Start)).Length;

            }

            Select_radius_tb.Text = Math.Round(rad, 2).ToString();
          }
        }
      }
    }

    /// <summary>
    /// Wheel zoom changes only the render transform, about the cursor. A standard 120 notch gives
    /// 120 % 100 = 20, which adds 0.2. A notch of −120 gives −20, because the C# remainder keeps
    /// the dividend's sign, which removes 0.2. Zooming out is only allowed while the scale is above
    /// 1, and the scale is then clamped to at least 1.
    /// </summary>
    private void GeomObj_MouseWheel(object sender, MouseWheelEventArgs e)
    {
      if (e.Delta >= 0)
      {
        STCanvas.ScaleX += Math.Round(e.Delta % 100 / 100.0, 1);
        STCanvas.ScaleY += Math.Round(e.Delta % 100 / 100.0, 1);

        STCanvas.CenterX = e.GetPosition(GeomObj).X;
        STCanvas.CenterY = e.GetPosition(GeomObj).Y;
      }
      else
      {
        if (STCanvas.ScaleX > 1 && STCanvas.ScaleX + e.Delta % 100 / 100.0 > 0)
        {
          STCanvas.ScaleX += Math.Round(e.Delta % 100 / 100.0, 1);
          STCanvas.ScaleY += Math.Round(e.Delta % 100 / 100.0, 1);
          STCanvas.CenterX = e.GetPosition(GeomObj).X;
          STCanvas.CenterY = e.GetPosition(GeomObj).Y;
        }
      }

      // The clamp keeps X and Y equal, so one wheel step can never leave the drawing smaller than
      // the canvas.
      if (STCanvas.ScaleX <= 1) { STCanvas.ScaleX = 1; STCanvas.ScaleY = 1; }

      HorRuler.Zoom = STCanvas.ScaleX * zoom_multiply;
      VertRuler.Zoom = STCanvas.ScaleY * zoom_multiply;
      HorRuler.StartValue = Math.Round((-TTCanvas.X - 55) / HorRuler.Zoom * App.RasterRes * HorRuler.Divider / 10) * 10;
      VertRuler.StartValue = Math.Round((GeomObj.ActualHeight + TTCanvas.Y + vis.VisData.NullPointZ * vis._sc2 - 55) / VertRuler.Zoom * App.RasterRes * VertRuler.Divider / 10) * 10;

      ShowScale(MainCanvas, STCanvas.ScaleX, show, gr);
    }

    private void mnuTestPlaceChars_Click(object sender, RoutedEventArgs e)
    {
      MouseDrag();

      // Opens the graph form for the approximation currently selected in cbappr.
      var win = new GeometrizationGraph_Form(vis, this.cbappr.SelectedIndex);
      win.ShowDialog();
    }

    private void btnstandslope_Click(object sender, RoutedEventArgs e)
    {
      MouseDrag();
      if (sender == btnstandslope)
      {
        StandSlope();
      }
    }

    #endregion

    #region method
    /// <summary>
    /// Opens the progress dialog as a modal window. When it closes with ok set, the run is treated
    /// as finished or aborted: the lock is cleared, the menu item is unchecked and the token is
    /// cancelled.
    /// </summary>
    private bool Progress()
    {
      bool ok_cancel = false;
      var win = new GeometrizationProgress_Form(GeomCalc);
      win.ShowDialog();
      ok_cancel = win.ok;

      if (ok_cancel)
      {
        bool_lock = false;
        mnuCalc0.IsChecked = false;
        cancelTokenSource.Cancel();
      }

      return ok_cancel;
    }

    /// <summary>
    /// Rebuilds the slope nodes and resets the search rectangle to their full extent. Y bounds are
    /// shifted by TopMargin, and the graph corners (max x, max y) and (min x, min y) are handed to
    /// SetCalcPointsRadius. The node list must not be empty, because Max and Min throw on an empty
    /// sequence.
    /// </summary>
    private void StandSlope()
    {
      GeomCalc.GeomNodesList = new List<GridPoint>();
      GeomCalc.GetSlope(false);
      GeomCalc.x_max = GeomCalc.GeomNodesList.Max(p => p.SectionPoint.X);
      GeomCalc.x_min = GeomCalc.GeomNodesList.Min(p => p.SectionPoint.X);
      GeomCalc.y_max = GeomCalc.GeomNodesList.Max(p => p.SectionPoint.Y) + vis.TopMargin;
      GeomCalc.y_min = GeomCalc.GeomNodesList.Min(p => p.SectionPoint.Y) + vis.TopMargin;

      GeomCalc.SetCalcPointsRadius(vis.Plan2Graph(new System.Windows.Point(GeomCalc.x_max, GeomCalc.y_max)),
                                  vis.Plan2Graph(new System.Windows.Point(GeomCalc.x_min, GeomCalc.y_min)));

      // The visualization shares the calculation's node list, so the drawn nodes match the ones
      // the search will use.
      vis.GeomNodesList = GeomCalc.GeomNodesList;
      vis.ShowGridNode(GeomObj, (bool)cbshowgrid.IsChecked, (bool)cbshownode.IsChecked, false);
    }

    /// <summary>
    /// Draws the current search rectangle at z 17 while the border toggle is checked, and removes
    /// it when the toggle is unchecked.
    /// </summary>
    private void ViewArea()
    {
      if ((bool)this.btnstartborder.IsChecked)
      {
        var x_max = GeomCalc.x_max;
        var x_min = GeomCalc.x_min;
        var y_max = GeomCalc.y_max;
        var y_min = GeomCalc.y_min;

        var p_mx = vis.Plan2Graph(new System.Windows.Point(x_max, y_max));
        var p_mn = vis.Plan2Graph(new System.Windows.Point(x_min, y_min));

        var x1 = Math.Min(p_mx.X, p_mn.X);
        var y1 = Math.Min(p_mx.Y, p_mn.Y);
        var width = Math.Max(p_mx.X, p_mn.X) - x1;
        var height = Math.Max(p_mx.Y, p_mn.Y) - y1;

        Area_Rect = new System.Windows.Shapes.Rectangle();
        Area_Rect.Stroke = new System.Windows.Media.SolidColorBrush(Colors.Black);
        Area_Rect.Width = width;
        Area_Rect.Height = height;

        Canvas.SetLeft(Area_Rect, x1);
        Canvas.SetTop(Area_Rect, y1);
        Area_Rect.StrokeThickness = 0.75;
        Area_Rect.SetValue(Panel.ZIndexProperty, 17);

        GeomObj.Children.Add(Area_Rect);
      }
      else
      {
        GeomObj.Children.Remove(Area_Rect);
      }
    }

    /// <summary>
    /// Makes the three selection toggles exclusive: checking one clears the other two. All three
    /// flags are then copied from the buttons. The border toggle also shows or hides the current
    /// search rectangle.
    /// </summary>
    private void btnstart_Checked(object sender, RoutedEventArgs e)
    {
      if (sender == btnstartarea)
      {
        if ((bool)btnstartarea.IsChecked)
        {
          btnstartpoint.IsChecked = false;
          btnstartborder.IsChecked = false;
        }

        SelectArea = (bool)btnstartarea.IsChecked;
        SelectStart = (bool)btnstartpoint.IsChecked;
        SelectAreaBorder = (bool)btnstartborder.IsChecked;
        
      }

      if (sender == btnstartpoint)
      {
        if ((bool)btnstartpoint.IsChecked)
        {
          btnstartarea.IsChecked = false;
          btnstartborder.IsChecked = false;
        }

        SelectStart = (bool)btnstartpoint.IsChecked;
        SelectArea = (bool)btnstartarea.IsChecked;
        SelectAreaBorder = (bool)btnstartborder.IsChecked;
      }

      if (sender == btnstartborder)
      {
        if ((bool)btnstartborder.IsChecked)
        {
          btnstartpoint.IsChecked = false;
          btnstartarea.IsChecked = false;
        }

        SelectStart = (bool)btnstartpoint.IsChecked;
        SelectArea = (bool)btnstartarea.IsChecked;
        SelectAreaBorder = (bool)btnstartborder.IsChecked;
        ViewArea();
      }
    }

    /// <summary>
    /// k == 0 handles the area and border modes; any other k builds one circle from the picked
    /// centre and radius. Every path ends with MouseDrag, which clears the selection shapes and
    /// points.
    /// </summary>
    private void CalcPointsRadius(int k = 0)
    {
      if (k == 0)
      {
        if (SelectArea)
        {
          // The area selection runs once on the dispatcher after 0.1 s instead of inside the click
          // handler; the first Tick stops the timer. The nodes inside the rectangle become the
          // node list, and nodes are switched on so the result is visible.
          DispatcherTimer timer = new DispatcherTimer() { Interval = TimeSpan.FromSeconds(0.1) };
          timer.Start();
          timer.Tick += (object sender, EventArgs args) =>
          {
            timer.Stop();

            vis.GeomNodesList = GeomCalc.SetCalcPointsRadius(Select_Start, Select_End);
            GeomCalc.vis.GeomNodesList = vis.GeomNodesList;
            cbshownode.IsChecked = true;
            vis.ShowGridNode(GeomObj, (bool)cbshowgrid.IsChecked, (bool)cbshownode.IsChecked, false);
            MouseDrag();
          };
        }

        if (SelectAreaBorder)
        {
          // The border corners are converted to plan space and become the search x range and the
          // clamped y range.
          var xs = new List<double>()
        {
          vis.Graph2Plan(Select_Start).X,
          vis.Graph2Plan(Select_End).X,
        };

          var ys = new List<double>()
        {
          vis.Graph2Plan(Select_Start).Y,
          vis.Graph2Plan(Select_End).Y,
        };

          GeomCalc.x_min = xs.Min();
          GeomCalc.x_max = xs.Max();

          // The y range is clamped to the model. For example, with NullPointZ 100, TopMargin 2,
          // Depth 15 and corners at y 98 and 120, y_min = 100 + 2 + 0.1 = 102.1 and y_max = 100 +
          // 15 + 1 = 116.
          if (ys.Min() < vis.VisData.NullPointZ)
          {
            GeomCalc.y_min = vis.VisData.NullPointZ + vis.TopMargin + 0.1;
          }
          else
          {
            GeomCalc.y_min = ys.Min() + vis.TopMargin;
          }

          if (ys.Max() > vis.VisData.NullPointZ + vis.Depth)
          {
            GeomCalc.y_max = vis.VisData.NullPointZ + vis.Depth + 1;
          }
          else
          {
            GeomCalc.y_max = ys.Max() + 0;
          }

          MouseDrag();
        }
      }
      else
      {
        // Point mode: Calc(0) builds a single section for the picked centre and radius.
        Calc(0);
        MouseDrag();
      }
    }

    #endregion

    #region methods
    private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
    {
      // A resize marks the approximations out of date but only redraws the scale; the canvas is
      // rebuilt on the next full redraw.
      refresh_appr = true;

      ShowScale(MainCanvas, STCanvas.ScaleX, show, gr);
    }

    private void GeomObj_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
    {
      start_p = e.GetPosition(GeomObj);
      MouseDrag(true);
    }

    /// <summary>
    /// b == true starts a pan with the hand cursor, and any other call ends it. Once the toggles
    /// exist (after InitializeComponent), every call also removes all selection overlays, creates
    /// fresh empty shapes, unchecks the toggles and resets both selection points. Any handler that
    /// calls it therefore cancels a selection in progress.
    /// </summary>
    private void MouseDrag(bool b = false)
    {
      if (b)
      {
        isDrag = true;
        this.Cursor = System.Windows.Input.Cursors.Hand;
      }
      else
      {
        isDrag = false;
        this.Cursor = System.Windows.Input.Cursors.Arrow;
      }
      
      if(btnstartarea != null)
      {

        GeomObj.Children.Remove(closest_point);
        GeomObj.Children.Remove(Select_circe);
        GeomObj.Children.Remove(Select_circe1);
        GeomObj.Children.Remove(Select_Rect);
        GeomObj.Children.Remove(Select_mark);
        GeomObj.Children.Remove(Select_radius_tb);
        Select_mark = new System.Windows.Shapes.Path();
        Select_circe = new System.Windows.Shapes.Path();
        Select_circe1 = new System.Windows.Shapes.Path();
        Select_Rect = new System.Windows.Shapes.Rectangle();
        Select_radius_tb = new System.Windows.Controls.TextBlock();

        btnstartarea.IsChecked = false;
        btnstartborder.IsChecked = false;
        btnstartpoint.IsChecked = false;

        SelectArea = (bool)btnstartarea.IsChecked;
        SelectStart = (bool)btnstartpoint.IsChecked;
        SelectAreaBorder = (bool)btnstartborder.IsChecked;

        Select_Start = new System.Windows.Point();
        Select_End = new System.Windows.Point();
      }
    }


    private void GeomObj_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
    {
      MouseDrag();
    }

    /// <summary>
    /// Without a selection mode, a click selects a circle, shows section data, or reports model
    /// values at the point. With a selection mode, the first click sets the start and creates
    /// preview shapes, and the second click sets the end and starts the matching calculation.
    /// </summary>
    private void Canv_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      System.Windows.Point p;

      if(cbxyz.SelectedIndex == 0)
      {
        p = e.GetPosition(GeomObj);
      }
      else
      {
        p = this.cp;
      }

      if (!SelectArea && !SelectStart && !SelectAreaBorder)
      {
        MouseDrag();
        GeomSection gs = new GeomSection();

        if (GeomCalc != null)
        {
          if (GeomCalc.GeomSett != null)
          {
            if (GeomCalc.GeomSett.Count > 0)
            {
              // FirstOrDefault can return null here, and the popup branch checks for that before
              // use.
              gs = GeomCalc.GeomSett.Where(itm => itm.id == GeomCalc.CurrGeomIndex).FirstOrDefault();
            }

            // In mode 2 the click picks the section whose centre is nearest to the snapped node.
            // CurrGeomIndex gets its 1-based position in the list, which matches DrawCircle's id
            // lookup when ids run 1..Count in list order.
            if (cbxyz.SelectedIndex == 2)
            {
              if (GeomCalc != null && GeomCalc.GeomSett.Count > 0)
              {
                double dd = double.MaxValue;
                var index = 0;
                var index1 = 0;
                foreach (var itm in GeomCalc.GeomSett)
                {
                  index1++;
                  var pp3 = vis.Plan2Graph(itm.Center.SectionPoint);
                  var dd1 = System.Windows.Point.Subtract(pp3, cp).Length;

                  if (dd1 < dd)
                  {
                    dd = dd1;

                    index = index1;
                  }
                }

                GeomCalc.CurrGeomIndex = index;
                DrawCircle();
                return;
              }
            }
            else
            {
              // Section details are shown only when the click falls inside the drawn sector and
              // show-all is off. Every other click reports model values at the point through
              // ApprClick.
              if ((bool)cbshowall.IsChecked == false) //если не выбрана опция показывать все
              {
                if (IfFill(p))
                {
                  if (gs != null)
                  {
                    string s = "Данные:\n";

                    s += "x:\t\t {0}\t y: \t {1}\n";
                    s += "Радиус:\t\t\t\t {2} м\n";
                    s += "Число отсеков:\t\t\t {3}\n";
                    s += "Объем смещаемого грунта:\t {4} м³\n";
                    s += "\nМетоды:\n";
                    List<object> obj = new List<object>();

                    obj.Add(gs.PointX);
                    obj.Add(gs.PointY);
                    obj.Add(Math.Round(gs.radius, 2));
                    obj.Add(gs.SliceCount);
                    obj.Add(Math.Round(gs.wi, 2));

                    string str1 = string.Format(s, obj.ToArray());
                    string str2 = "";

                    // The number of tabs depends on which localized method name matches, so that
                    // the K values line up in the message box. Names that match no entry are left
                    // out.
                    for (int i = 0; i < gs.ListMethods.Count; i++)
                    {
                      if (gs.ListMethods[i].name == list[0] || gs.ListMethods[i].name == list[4])
                      {
                        str2 += string.Format("{0}\t K:\t {1}\n", gs.ListMethods[i].name, gs.ListMethods[i].value);
                      }

                      if (gs.ListMethods[i].name == list[1] || gs.ListMethods[i].name == list[2] || gs.ListMethods[i].name == list[3])
                      {
                        str2 += string.Format("{0}\t\t\t K:\t {1}\n", gs.ListMethods[i].name, gs.ListMethods[i].value);
                      }

                      if (gs.ListMethods[i].name == list[5])
                      {
                        str2 += string.Format("{0}\t\t K:\t {1}\n", gs.ListMethods[i].name, gs.ListMethods[i].value);
                      }

                      if (gs.ListMethods[i].name == list[6])
                      {
                        str2 += string.Format("{0}\t K:\t {1}\n", gs.ListMethods[i].name, gs.ListMethods[i].value);
                      }
                    }

                    MessageBox.Show(str1 + str2, "", MessageBoxButton.OK, MessageBoxImage.Question);
                  }
                }
                else
                {
                  ApprClick(p);
                }
              }
              else
              {
                ApprClick(p);
              }
            }
          }
          else
          {
            ApprClick(p);
          }
        }
        else
        {
          ApprClick(p);
        }
      }
      else
      {
        // The first click creates the preview for the active mode. Dash arrays are in
        // stroke-thickness units, so the area rectangle uses a plain dash and the border a
        // dash-dot pattern.
        if (this.Select_Start == new System.Windows.Point())
        {
          Select_Start = p;
          if ((bool)this.btnstartarea.IsChecked == true)
          {
            Select_Rect = new System.Windows.Shapes.Rectangle();

            Select_Rect.Stroke = new System.Windows.Media.SolidColorBrush(Colors.Black);
            Select_Rect.StrokeDashArray = new System.Windows.Media.DoubleCollection() { 100, 25 };
            Select_Rect.StrokeThickness = 0.75;

            Canvas.SetLeft(Select_Rect, Select_Start.X);
            Canvas.SetTop(Select_Rect, Select_Start.Y);
            Select_Rect.SetValue(Panel.ZIndexProperty, 17);

            GeomObj.Children.Add(Select_Rect);
          }

          if ((bool)this.btnstartborder.IsChecked == true)
          {
            Select_Rect = new System.Windows.Shapes.Rectangle();

            Select_Rect.Stroke = new System.Windows.Media.SolidColorBrush(Colors.Black);
            Select_Rect.StrokeDashArray = new System.Windows.Media.DoubleCollection() { 100, 20, 5, 20 };
            Select_Rect.StrokeThickness = 0.75;

            Canvas.SetLeft(Select_Rect, Select_Start.X);
            Canvas.SetTop(Select_Rect, Select_Start.Y);
            Select_Rect.SetValue(Panel.ZIndexProperty, 17);

            GeomObj.Children.Add(Select_Rect);
          }


          if ((bool)this.btnstartpoint.IsChecked == true)
          {
            // Point mode draws a 4-px cross at the centre. The sector preview (z 18) goes above
            // the grey full circle (z 17), and a radius label sits 10 px right of and 20 px above
            // the centre. PosRefresh then updates them all as the cursor moves.
            var line1 = new LineGeometry(new System.Windows.Point(Select_Start.X - 2, Select_Start.Y - 2), new System.Windows.Point(Select_Start.X + 2, Select_Start.Y + 2));
            var line2 = new LineGeometry(new System.Windows.Point(Select_Start.X + 2, Select_Start.Y - 2), new System.Windows.Point(Select_Start.X - 2, Select_Start.Y + 2));
            var combined = new GeometryGroup();

            combined.Children.Add(line1);
            combined.Children.Add(line2);

            Select_mark = new System.Windows.Shapes.Path();

            Select_mark.Data = combined;
            Select_mark.Stroke = new System.Windows.Media.SolidColorBrush(Colors.Black);
            Select_mark.StrokeThickness = 1;
            Select_mark.SetValue(Panel.ZIndexProperty, 17);
            GeomObj.Children.Add(Select_mark);

            Select_circe = new System.Windows.Shapes.Path();
            Select_circe.StrokeThickness = 1;
            Select_circe.Stroke = new System.Windows.Media.SolidColorBrush(Colors.Black);
            Select_circe.Opacity = 1;
            Select_circe.Fill = new System.Windows.Media.SolidColorBrush();
            Select_circe.SetValue(Panel.ZIndexProperty, 18);

            GeomObj.Children.Add(Select_circe);

            Select_circe1 = new System.Windows.Shapes.Path();
            Select_circe1.StrokeThickness = 1;
            Select_circe1.Stroke = new System.Windows.Media.SolidColorBrush(Colors.LightGray);
            Select_circe1.Opacity = 1;
            Select_circe1.Fill = new System.Windows.Media.SolidColorBrush();
            Select_circe1.SetValue(Panel.ZIndexProperty, 17);

            GeomObj.Children.Add(Select_circe1);

            Select_radius_tb = new System.Windows.Controls.TextBlock();
            Select_radius_tb.SetValue(Canvas.TopProperty, Select_Start.Y - 20);
            Select_radius_tb.SetValue(Canvas.LeftProperty, Select_Start.X + 10);
            Select_radius_tb.SetValue(Panel.ZIndexProperty, 17);
            Select_radius_tb.FontSize = 10;

            GeomObj.Children.Add(Select_radius_tb);
          }
        }
        else
        {
          // The second click closes the selection. Area and border go to the k == 0 path, and
          // point mode builds one circle.
          Select_End = p;

          if (SelectArea || SelectAreaBorder)
          {
            CalcPointsRadius(0);
          }

          if (SelectStart)
          {
            CalcPointsRadius(1);
          }
        }
      }
    }

    /// <summary>
    /// Reports the plan coordinates and elevation at a canvas point, together with every
    /// approximation's value there and whether groundwater is present. Values and water are
    /// reported only when an approximation exists.
    /// </summary>
    private void ApprClick(System.Windows.Point p)
    {
      string str1 = "";

      double ym, xm;

      vis.GetSectPosByCanv(p, out xm, out ym);

      ModelSection msect = new ModelSection(ModelSettings, 0);
      var normPoint = vis.VisData.GetPointOnSection(xm, msect, true);
      var planPoint = vis.VisData.DecodeCoordinates2D(new System.Windows.Point(normPoint.X, normPoint.Y));

      str1 += "x: " + Math.Round(normPoint.X, 2) + " y: " + Math.Round(normPoint.Y, 2) + " z: " + Math.Round(ym + vis.VisData.NullPointZ, 2) + Environment.NewLine;

      if (vis.Appr != null && vis.ApproxyList.FirstOrDefault() != null)
      {
        // DataSurfaces[0] and [1] act as upper and lower bounds, made relative to NullPointZ. A
        // value is reported only when ym lies between them after the TopMargin shift; otherwise
        // the localized no-data text is used.
        var xx = vis.VisData.DataSurfaces[0].GetHeight(planPoint.X, planPoint.Y);
        var yy = vis.VisData.DataSurfaces[1].GetHeight(planPoint.X, planPoint.Y);

        xx -= vis.VisData.NullPointZ;
        yy -= vis.VisData.NullPointZ;

        for (int i = 0; i < vis.ApproxyList.Count; i++)
        {
          string val1 = App.Dict.GetValue("MSG_GRAPHNODATA", "нет данных", false) + "";

          if (ym >= yy - vis.TopMargin && ym <= xx - vis.TopMargin)
          {
            val1 = Math.Round(vis.ApproxyList[i].approxy.GetVal(normPoint.X, normPoint.Y, ym, 2, 0.001), 2).ToString() + " " + vis.ApproxyList[i].SrcDataType.unitsName;
          }

          str1 += vis.ApproxyList[i].SrcDataType.Name + " " + val1;
          str1 += Environment.NewLine;
        }

        string str2 = "Нет";
        // Groundwater surfaces are read in pairs, upper then lower, and the last pair that
        // contains the point is reported. With 5 surfaces the loop reads pairs (0,1) and (2,3),
        // and the fifth surface is skipped.
        for (int i = 0; i < vis.VisData.GWSurfaces.Count - 1; i += 2)
        {
          var zmax = vis.VisData.GWSurfaces[i].GetHeight(planPoint);
          var zmin = vis.VisData.GWSurfaces[i + 1].GetHeight(planPoint);

          if (ym + vis.VisData.NullPointZ >= zmin - vis.TopMargin && ym + vis.VisData.NullPointZ <= zmax - vis.TopMargin)
          {
            str2 = "Да " + Environment.NewLine + "Z Max: " + Math.Round(zmax, 2) + " Z Min: " + Math.Round(zmin, 2);
          }
        }

        str1 += "Наличие воды: " + str2;
        str1 += Environment.NewLine;

        MessageBox.Show(str1, App.Dict.GetValue("MSG_TITLE_DATA", "Данные", false) + "", MessageBoxButton.OK, MessageBoxImage.Question);
      }
    }

    /// <summary>
    /// A click counts as inside only when no calculation is running, a circle has been drawn,
    /// sections exist, and the point lies in the sector's filled area.
    /// </summary>
    private bool IfFill(System.Windows.Point point)
    {
      if (!bool_lock)
      {
        if (Drawed_Cirle != null)
        {
          if (GeomCalc.GeomSett.Count >= 1)
          {
            if (Drawed_Cirle.Data.FillContains(point))
            {
              return true;
            }
          }
        }
      }

      return false;
    }
    #endregion

    #region method0
    /// <summary>
    /// When refresh_appr is set, rebuilds the approximation list. The first entry is the data's own
    /// type; with a calculation, Gamma, c, phi and cIc follow, each skipped if it has the same name
    /// as the source type. The order of this list sets the cbappr indexes used everywhere else.
    /// </summary>
    private void Approx()
    {
      if (refresh_appr)
      {
        vis.ApproxyList.Clear();
        vis.ApproxyList.Add(new ApproxyInfo() { SrcDataType = vis.VisData.SrcDataType, approxy = new Approxy(new List<ApproxyEntry>(), ModelSettings.ApproxyType, ModelSettings) });


        if (GeomCalc != null)
        {
          if (vis.VisData.SrcDataType.Name != App.ParamtypeList.GetParamtype("Gamma").Name)
          {
            vis.ApproxyList.Add(new ApproxyInfo() { SrcDataType = App.ParamtypeList.GetParamtype("Gamma"), approxy = new Approxy(new List<ApproxyEntry>(), ModelSettings.ApproxyType, ModelSettings) });
          }

          if (vis.VisData.SrcDataType.Name != App.ChartypeList.GetChartype("c").Name)
          {
            vis.ApproxyList.Add(new ApproxyInfo() { SrcDataType = App.ChartypeList.GetChartype("c"), approxy = new Approxy(new List<ApproxyEntry>(), ModelSettings.ApproxyType, ModelSettings) });
          }

          if (vis.VisData.SrcDataType.Name != App.ChartypeList.GetChartype("phi").Name)
          {
            vis.ApproxyList.Add(new ApproxyInfo() { SrcDataType = App.ChartypeList.GetChartype("phi"), approxy = new Approxy(new List<ApproxyEntry>(), ModelSettings.ApproxyType, ModelSettings) });
          }

          if (vis.VisData.SrcDataType.Name != App.ChartypeList.GetChartype("cIc").Name)
          {
            vis.ApproxyList.Add(new ApproxyInfo() { SrcDataType = App.ChartypeList.GetChartype("cIc"), approxy = new Approxy(new List<ApproxyEntry>(), ModelSettings.ApproxyType, ModelSettings) });
          }
        }
      }

      // The combos are filled only once, while cbappr is still empty. Later list rebuilds do not
      // add or remove combo entries.
      if (cbappr.Items.Count == 0)
      {
        cbappr.IsEnabled = true;
        string[] list = { "План", "Разрез", "Холст" };
        cb_coord_type.ItemsSource = list;

        string[] list0 = { "Курсор", "Узлы" };
        cbxyz.Items.Add(list0[0]);
        cbxyz.Items.Add(list0[1]);

        string str1 = "";
        foreach (var itm in vis.ApproxyList)
        {
          str1 = App.Dict.GetValue(itm.SrcDataType.mnemo, "", false) + "";
          cbappr.Items.Add(str1);
        }

        cbappr.SelectedIndex = 0;
        cbxyz.SelectedIndex = 0;
        cb_coord_type.SelectedIndex = 0;
      }

      if (refresh_appr)
      {
        foreach (var itm in vis.ApproxyList)
        {
          vis.VisData.FillDataFem(itm.approxy.dataEntries, itm.SrcDataType);
        }

        // The first approximation is filled again at the end, so the last FillDataFem call made is
        // for the displayed source type.
        vis.VisData.FillDataFem(vis.ApproxyList[0].approxy.dataEntries, vis.ApproxyList[0].SrcDataType);
      }
    }

    /// <summary>
    /// Resets the result display before a calculation: it disables and unticks the result options
    /// and removes the previous circle, colour map and slice overlays.
    /// </summary>
    private void CheckRefresh()
    {
      cbshowcalc.IsEnabled = false;
      cbshowslice.IsEnabled = false;
      cbshowall.IsEnabled = false;
      show = false;
      GeomData.IsEnabled = false;
      Prev.IsEnabled = false;
      Next.IsEnabled = false;

      cbshowall.IsChecked = false;
      cbshowslice.IsChecked = false;
      cbshowcalc.IsChecked = false;

      GeomObj.Children.Remove(Drawed_Cirle);
      GeomObj.Children.Remove(x_mark);
      GeomObj.Children.Remove(radius_tb);
      GeomObj.Children.Remove(tb_path);

      GeomObj.Children.Remove(CirclesImage);

      GeomObj.Children.Remove(colorize_path);
      GeomObj.Children.Remove(colorize_img);
      GeomObj.Children.Remove(colorize_tb);

      GeomObj.Children.Remove(Slice);
    }

    /// <summary>
    /// caclint == -1 runs the full search on a background task; any other value builds one circle
    /// from the selected centre and radius on the UI thread. Afterwards both paths pick the current
    /// section, set up navigation and redraw.
    /// </summary>
    private async void Calc(int caclint = -1)
    {
      string str0 = "";

      CheckRefresh();

      if (GeomCalc != null)
      {
        GeomCalc.TTCanvas = new System.Windows.Point(TTCanvas.X, TTCanvas.Y);
        GeomCalc.GetSlope(false);

        if (caclint == -1)
        {
          // A full search needs at least one checked method and at least one selected node.
          // Otherwise a warning is shown and nothing runs.
          if (GeomCalc.SelectedMethods.Where(itm => itm.IsChecked).Count() > 0)
          {
            if (GeomCalc.GeomNodesList.Where(itm => itm.IsSelect).Count() > 0)
            {
              GeomCalc.GeomNodesList = vis.GeomNodesList;
              var token = cancelTokenSource.Token;
              // The search runs on the thread pool with the cancel token. The await continues on
              // the UI thread, so the controls updated after it are touched safely from WPF's
              // point of view.
              var calcTask = Task.Run(() => GeomCalc.Calc(out str0, token), token);

              this.GeomData.IsEnabled = true;       
              cbshowcalc.IsEnabled = true;
              cbshowall.IsEnabled = true;
              // The main controls stay disabled while the search runs and are enabled again after
              // the await.
              BoolAll(false);

              await calcTask;

              select = 1;
              GeomCalc.stat_calc = str0;
              mnuCalc0.IsChecked = false;
              bool_lock = false;

              cbshowslice.IsEnabled = true;
              BoolAll(true);
            }
            else
            {
              var sss = "Выберите как минимум одну 'Точку решений'";
              MessageBox.Show(sss, "Сообщение", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
          }
          else
          {
            var sss = "Выберите как минимум один 'Метод расчета'";
            MessageBox.Show(sss, "Сообщение", MessageBoxButton.OK, MessageBoxImage.Warning);
          }
        }
        else
        { 
          if (GeomCalc.SelectedMethods.Where(itm => itm.IsChecked).Count() > 0)
          {
            select = 0;
            GeomCalc.GeomSett = new System.Collections.ObjectModel.ObservableCollection<GeomSection>();
            GeomCalc.ValueNodesList = new List<GridPoint>() { };

            // CollectGeomSett keeps exactly one slot for the single-circle result, and that slot
            // is overwritten below.
            if (GeomCalc.CollectGeomSett.Count < 1)
            {
              GeomCalc.CollectGeomSett.Add(GeomCalc.GeomSett);
            }

            // The radius is the selection drag length in graph pixels divided by _sc2, which gives
            // plan units. The centre is the first click in plan space, raised by the calculation
            // margin.
            var k = System.Windows.Point.Subtract(Select_End, Select_Start).Length / vis._sc2;
            var curPoint = vis.Graph2Plan(Select_Start);
            curPoint = new System.Windows.Point(curPoint.X, curPoint.Y + GeomCalc.Margin);

            GeomCalc.layers = this.GeomCalc.SetValues(vis.cubes.ToList(), GeomCalc.CalcType, GeomCalc.sigma);

            string str3 = "";

            GeomSection gs = GeomCalc.GetSlices(k, curPoint, 1, out str3);

            // The single result replaces both the current and the collected section lists. The
            // circle-choice snapping item is removed, since there is only one section to choose.
            if (gs != new GeomSection())
            {
              GeomCalc.GeomSett = new System.Collections.ObjectModel.ObservableCollection<GeomSection>() { gs };
              GeomCalc.CollectGeomSett[0] = new System.Collections.ObjectModel.ObservableCollection<GeomSection>() { gs };

              cbxyz.Items.Remove("Выбор поверхности скольжения");
            }

            if (str3 != "")
            {
              MessageBox.Show(str3, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
            }  
          }
          else
          {
            var sss = "Выберите как минимум один 'Метод расчета'";
            MessageBox.Show(sss, "Сообщение", MessageBoxButton.OK, MessageBoxImage.Warning);
          }
        }

        if (GeomCalc.GeomSett != null)
        {
          if (GeomCalc.GeomSett.Count > 0)
          {
            this.cbshowslice.IsEnabled = true;

            if (GeomCalc.GeomSett.Count > 1)
            {
              if(GeomCalc.showall)
              {
                cbshowcalc.IsEnabled = true;
                cbshowall.IsEnabled = true;
              }

              Prev.IsEnabled = true;
              Next.IsEnabled = true;
            }

            GeomData.IsEnabled = true;

            // The current section becomes the one with the lowest Kf that is at least 1, and stays
            // id 1 when none qualifies. For example, Kf 0.8 (id 1), 1.3 (id 2) and 1.1 (id 3) give
            // index 3. KfMin starts at 999, so only Kf values below that can be chosen.
            int index = 1;
            double KfMin = 999;

            foreach (var item in GeomCalc.GeomSett)
            {
              if (item.Kf >= 1)
              {
                if (item.Kf < KfMin)
                {
                  KfMin = item.Kf;
                  index = item.id;
                }
              }
            }

            GeomCalc.CurrGeomIndex = index;

            // The circle-choice snapping mode is added once, as the third item, only when there
            // are several sections to choose from.
            if (GeomCalc.GeomSett.Count > 1)
            {
              if (cbxyz.Items.Count < 3)
              {
                cbxyz.Items.Add("Выбор поверхности скольжения");
              }
            }


            DrawCircle();
            if (GeomCalc.showall == true)
            {
              string str1;

              CreateGradient();
              DrawColorize(out str1);

              // The colour-map timing text is added to the status only when the status already has
              // content.
              if (str0 != "")
              {
                str0 += str1;
              }
            }

            ShowScale(MainCanvas, STCanvas.ScaleX, show, gr);
          }
          else
          {
            GeomData.IsEnabled = false;
            Prev.IsEnabled = false;
            Next.IsEnabled = false;
          }
        }
      }
    }

    /// <summary>
    /// Turns the main controls on or off together, so nothing can change the model or the view
    /// while a search runs.
    /// </summary>
    private void BoolAll(bool b)
    {
      btnstartpoint.IsEnabled = b;
      btnstartarea.IsEnabled = b;
      btnstartborder.IsEnabled = b;
      btnstandslope.IsEnabled = b;
      refresh.IsEnabled = b;
      isolines.IsEnabled = b;
      saveiso.IsEnabled = b;
      zoom_height.IsEnabled = b;
      zoom_minus.IsEnabled = b;
      zoom_plus.IsEnabled = b;
      zoom_width.IsEnabled = b;
      zoom_standart.IsEnabled = b;
      cbshowcolors.IsEnabled = b;
      cbappr.IsEnabled = b;
      cbxyz.IsEnabled = b;
      Next.IsEnabled = b;
      Prev.IsEnabled = b;
    }

    /// <summary>
    /// Draws the current section, chosen by id with a fallback to id 1. With show-all on it first
    /// renders every trial arc into one bitmap. It then adds the sector, optional slices, the
    /// centre cross and an optional Kf label, and updates the title and navigation.
    /// </summary>
    private void DrawCircle()
    {
      if (GeomCalc != null)
      {
        if (GeomCalc.GeomSett != null)
        {
          if (GeomCalc.GeomSett.Count > 0)
          {
            GeomObj.Children.Remove(Drawed_Cirle);
            GeomObj.Children.Remove(x_mark);
            GeomObj.Children.Remove(radius_tb);
            GeomObj.Children.Remove(tb_path);

            GeomObj.Children.Remove(CirclesImage);

            GeomSection gs = GeomCalc.GeomSett.Where(itm => itm.id == GeomCalc.CurrGeomIndex).FirstOrDefault();

            if (gs == null)
            {
              gs = GeomCalc.GeomSett.Where(itm => itm.id == GeomCalc.CurrGeomIndex).FirstOrDefault();
            }

            if (gs == null)
            {
              gs = GeomCalc.GeomSett.Where(itm => itm.id == 1).FirstOrDefault();
            }

            Drawed_Cirle = new System.Windows.Shapes.Path();
            CirclesImage = new System.Windows.Controls.Image();

            if ((bool)cbshowall.IsChecked == true)
            {
            var drawingVisual = new DrawingVisual();


            using (var drawingContext = drawingVisual.RenderOpen())
            {

                int index = 0;

                // Arcs are drawn from the highest Kf to the lowest, so the most critical circles
                // end up on top.
                foreach (var itm in GeomCalc.GeomSett.ToList().OrderByDescending(x => x.Kf))
                {
                  Gradient gc = new Gradient();
                  var pen = new Pen(GetGradientColor(itm.Kf, out gc, itm.id), 2);

                  // When a band matched, its stroke thickness is scaled by _sc2 / 20; for example,
                  // thickness 6 and _sc2 10 give a 3-px pen. Otherwise the pen stays 2 px.
                  if(gc != new Gradient())
                  {
                    pen.Thickness = gc.StrokeThikness * vis._sc2 / 20;
                  }

                  var radius = itm.radius * vis._sc2;
                  var pf = new PathFigure() { StartPoint = vis.Plan2Graph(itm.Intersect1.SectionPoint) };
                  pf.Segments.Add(new ArcSegment() { Point = vis.Plan2Graph(itm.Intersect2.SectionPoint), Size = new System.Windows.Size(radius, radius) });

                  var pg = new PathGeometry();
                  pg.Figures.Add(pf);
                  pg.SetValue(Panel.ZIndexProperty, index); 

                  drawingContext.DrawGeometry(null, pen, pg);

                  index++;
                }
              }

              var width = 2048;
              var dpi = 96 * 2;
              RenderTargetBitmap resizedImage = new RenderTargetBitmap(width * 2, width * 2, dpi, dpi, PixelFormats.Default);
              resizedImage.Render(drawingVisual);

              CirclesImage = new System.Windows.Controls.Image();
              CirclesImage.Source = resizedImage;
              CirclesImage.SetValue(Panel.ZIndexProperty, 13);
              GeomObj.Children.Add(CirclesImage);

            }

            // The sector goes centre → first intersection → arc to second intersection → centre.
            // It is drawn only while no calculation is running.
            var seg1 = new ArcSegment();
            if (gs != null && !bool_lock)
            {
              var radius = gs.radius * vis._sc2;
              seg1.Size = new System.Windows.Size(radius, radius);
              seg1.Point = vis.Plan2Graph(gs.Intersect2.SectionPoint);
              var pf = new PathFigure();
              pf.StartPoint = vis.Plan2Graph(gs.Center.SectionPoint);
              var lseg1 = new LineSegment(vis.Plan2Graph(gs.Intersect1.SectionPoint), true);
              var lseg2 = new LineSegment(vis.Plan2Graph(gs.Center.SectionPoint), true);
              pf.Segments.Add(lseg1);
              pf.Segments.Add(seg1);
              pf.Segments.Add(lseg2);
              var pg = new PathGeometry();
              pg.Figures.Add(pf);
              var c0 = gs.Center;

              Drawed_Cirle.Data = pg;
              Drawed_Cirle.StrokeThickness = 1;

              if ((bool)cbshowcalc.IsChecked)
              {
                Gradient gc = new Gradient();
                Drawed_Cirle.Stroke = GetGradientColor(gs.Kf, out gc);
              }
              else
              {
                Drawed_Cirle.Stroke = new System.Windows.Media.SolidColorBrush(Colors.Black);
              }

              Drawed_Cirle.Cursor = System.Windows.Input.Cursors.Hand;
              Drawed_Cirle.Opacity = 1;
              // A default SolidColorBrush is transparent, but a non-null fill makes the inside
              // hit-testable, which the click handling through FillContains depends on.
              Drawed_Cirle.Fill = new System.Windows.Media.SolidColorBrush();
              Drawed_Cirle.SetValue(Panel.ZIndexProperty, 15);

              GeomObj.Children.Add(Drawed_Cirle);

              if (Slice != null)
              {
                GeomObj.Children.Remove(Slice);
              }

              if (slice_poly != null)
              {
                GeomObj.Children.Remove(slice_poly);
              }

              var group0 = new GeometryGroup();

              // Slices are vertical strips over the section's bounding box, each cut against the
              // section polygon. For example, intersections 30 apart with SliceCount 6 give strips
              // 5 wide, starting at the box's left edge.
              if ((bool)cbshowslice.IsChecked)
              {
                slice_poly = new System.Windows.Shapes.Polygon();
                slice_poly.Points = new PointCollection(gs.Points.Select(p => vis.Plan2Graph(p)));
                slice_poly.StrokeThickness = 0.5;
                slice_poly.Stroke = new System.Windows.Media.SolidColorBrush(Colors.Black);
                slice_poly.SetValue(Panel.ZIndexProperty, 15);
                this.GeomObj.Children.Add(slice_poly);

                var p_1 = gs.Intersect1.SectionPoint;

                var Delta = Math.Abs(p_1.X - gs.Intersect2.SectionPoint.X);
                var dx = Delta / gs.SliceCount;

                double glb_x = 0, glb_y = 0, glb_w = 0, glb_h = 0;
                GeomCalc.MinMax(gs.Points, out glb_x, out glb_y, out glb_w, out glb_h);

                var figure = new PathFigure(vis.Plan2Graph(gs.Points.First()),
                                          gs.Points.Skip(1).Select(p => new LineSegment() { Point = vis.Plan2Graph(p) }),
                                          closed: true);

                var slopeGeo = new PathGeometry(new PathFigure[] { figure });
                for (int i = 0; i < gs.SliceCount; i++)
                {
                  var pnts = new List<System.Windows.Point>() {
                    vis.Plan2Graph(new System.Windows.Point(glb_x + dx * i, glb_y)),
                    vis.Plan2Graph(new System.Windows.Point(glb_x + dx * (i+1), glb_y)),
                    vis.Plan2Graph(new System.Windows.Point(glb_x + dx * (i+1), glb_y + glb_h)),
                    vis.Plan2Graph(new System.Windows.Point(glb_x + dx * i, glb_y + glb_h)),
                  };

                  var figure1 = new PathFigure(pnts.First(), pnts.Skip(1).Select(p => new LineSegment() { Point = p }), closed: true);

                  var sliceGeo = new PathGeometry(new PathFigure[] { figure1 });

                  var combinedGeo = new CombinedGeometry();
                  combinedGeo.Geometry1 = sliceGeo;
                  combinedGeo.Geometry2 = slopeGeo;
                  combinedGeo.GeometryCombineMode = GeometryCombineMode.Intersect;

                  group0.Children.Add(combinedGeo);
                }
              }

              Slice = new System.Windows.Shapes.Path();
              Slice.Data = group0;
              Slice.Stroke = new System.Windows.Media.SolidColorBrush(Colors.Black);
              Slice.StrokeThickness = 1;
              Slice.SetValue(Panel.ZIndexProperty, 15);
              GeomObj.Children.Add(Slice);


              var pos_x = new System.Windows.Point(vis.Plan2Graph(c0.SectionPoint).X - 2, vis.Plan2Graph(c0.SectionPoint).Y - 2);
              var pos_x_1 = vis.Plan2Graph(c0.SectionPoint).X + 2;
              var xleng1 = new LineGeometry(pos_x, new System.Windows.Point(pos_x_1, vis.Plan2Graph(c0.SectionPoint).Y + 2));
              var pos_mx = new System.Windows.Point(vis.Plan2Graph(c0.SectionPoint).X + 2, vis.Plan2Graph(c0.SectionPoint).Y - 2);
              var pos_x_2 = vis.Plan2Graph(c0.SectionPoint).X - 2;
              var xleng2 = new LineGeometry(pos_mx, new System.Windows.Point(pos_x_2, vis.Plan2Graph(c0.SectionPoint).Y + 2));
              var xg = new GeometryGroup();
              xg.Children.Add(xleng1);
              xg.Children.Add(xleng2);

              x_mark = new System.Windows.Shapes.Path();
              x_mark.Data = xg;
              x_mark.Stroke = new System.Windows.Media.SolidColorBrush(Colors.Black);
              x_mark.StrokeThickness = 1;
              x_mark.SetValue(Panel.ZIndexProperty, 16);
              GeomObj.Children.Add(x_mark);


              // The Kf label sits 10 px right of and 20 px above the centre. A 30×15 white box at
              // z 16 is drawn under the text at z 17.
              if ((bool)cbshowcalc.IsChecked)
              {
                radius_tb = new System.Windows.Controls.TextBlock();
                radius_tb.Text = Math.Round(gs.Kf, 2).ToString();
                radius_tb.SetValue(Canvas.TopProperty, vis.Plan2Graph(c0.SectionPoint).Y - 20);
                radius_tb.SetValue(Canvas.LeftProperty, vis.Plan2Graph(c0.SectionPoint).X + 10);
                radius_tb.SetValue(Panel.ZIndexProperty, 17);
                radius_tb.FontSize = 10;

                GeomObj.Children.Add(radius_tb);

                var p_tb = new System.Windows.Point(vis.Plan2Graph(c0.SectionPoint).X + 5, vis.Plan2Graph(c0.SectionPoint).Y - 20);
                var t_b = new System.Windows.Point(30 + vis.Plan2Graph(c0.SectionPoint).X + 5, 15 + vis.Plan2Graph(c0.SectionPoint).Y - 20);
                var rect1 = new System.Windows.Rect(p_tb, t_b);
                var p_b = new RectangleGeometry(rect1);

                tb_path = new System.Windows.Shapes.Path()
                {
                  Data = p_b,
                  Stroke = new System.Windows.Media.SolidColorBrush(Colors.Black),
                  Fill = new System.Windows.Media.SolidColorBrush(Colors.White),
                  StrokeThickness = 1
                };
                tb_path.SetValue(Panel.ZIndexProperty, 16);
                GeomObj.Children.Add(tb_path);
              }

              SetTitle(": (id: " + gs.id + ")");

              if (GeomCalc.GeomSett.Count > 1)
              {
                Prev.IsEnabled = true;
                Next.IsEnabled = true;
              }

              // Prev is disabled at the first id and Next at the last, after both were enabled
              // above for multiple sections.
              if (GeomCalc.CurrGeomIndex == 1)
              {
                Prev.IsEnabled = false;
              }
              else if (GeomCalc.CurrGeomIndex == GeomCalc.GeomSett.Count)
              {
                Next.IsEnabled = false;
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Rebuilds gr in one of two modes. When filterMethod is above 7, each of up to seven sections
    /// gets its own coloured band tagged "0" to "6". Otherwise the Kf range is split into eight
    /// equal colour bands.
    /// </summary>
    private void CreateGradient()
    {
      gr.Clear();

      if (GeomCalc != null)
      {
        if (GeomCalc.filterMethod > 7)
        {

          List<GeomSection> grd = new List<GeomSection>();

          if (GeomCalc.GeomSett != null)
          {
            grd = GeomCalc.GeomSett.ToList();
          }

            List<Gradient> list1 = new List<Gradient>();

            list1.Add(new Gradient(0, 0, Colors.Black, 6, new DoubleCollection(), "0"));
            list1.Add(new Gradient(0, 0, Colors.Red, 6, new DoubleCollection(), "1"));
            list1.Add(new Gradient(0, 0, Colors.Blue, 6, new DoubleCollection(), "2"));
            list1.Add(new Gradient(0, 0, Colors.Yellow, 3, new DoubleCollection(), "3"));
            list1.Add(new Gradient(0, 0, Colors.DarkGreen, 6, new DoubleCollection(), "4"));
            list1.Add(new Gradient(0, 0, Colors.Purple, 6, new DoubleCollection(), "5"));
            list1.Add(new Gradient(0, 0, Colors.Orange, 6, new DoubleCollection(), "6"));

            if (grd.Count > 0)
            {
              grd = grd.OrderBy(itm => itm.Kf).ToList();
            }

            double delt = 999;

            // delt is the smallest gap between neighbouring sorted Kf values, but at least 0.01.
            // For example, Kf 1.10, 1.25 and 1.40 give delt 0.15, so bands of ±0.075. With a
            // single section delt stays 999.
            for (int i = 0; i < grd.Count - 1; i++)
            {
              var delt0 = Math.Abs(grd[i].Kf - grd[i + 1].Kf);

              if(delt > delt0)
              {
                if (delt0 > 0.01)
                {
                  delt = delt0;
                } else
                {
                  delt = 0.01;
                }
              }
            }

            for (int i = 0; i < grd.Count && i < list1.Count; i++)
            {
              // Each section gets a band Kf ± delt/2, so neighbouring bands do not overlap.
              // Colours come from list1 by rank, so at most 7 sections are coloured.
              gr.Add(new Gradient(grd[i].Kf - delt / 2, grd[i].Kf + delt / 2, list1[i].Color, list1[i].StrokeThikness, list1[i].DashArray, list1[i].Msg));
            }
          

          return;
        }

        // Eight bands of width (max − min) / 8 run from bright green for the highest Kf down to
        // dark red for the lowest, and the outer bands are widened by 0.1. For example, min 1.0
        // and max 1.8 give delt 0.1, a top band of 1.7–1.9 and a bottom band of 0.9–1.1. With no
        // sections gr stays empty.
        if (GeomCalc.GeomSett.Count > 0)
        {
          List<double> gl_max = GeomCalc.GeomSett.Select(itm => Convert.ToDouble(itm.Kf)).ToList();

          var max = gl_max.Max();
          var min = gl_max.Min();

          var delt = (max - min) / 8;

          
          gr.Add(new Gradient((min + delt * 7), (max + 0.1), (Color)ColorConverter.ConvertFromString("#14e004"), 1, new DoubleCollection(), ""));
          gr.Add(new Gradient((min + delt * 6), (min + delt * 7), (Color)ColorConverter.ConvertFromString("#2cb904"), 1, new DoubleCollection(), ""));
          gr.Add(new Gradient((min + delt * 5), (min + delt * 6), (Color)ColorConverter.ConvertFromString("#37aa04"), 1, new DoubleCollection(), ""));
          gr.Add(new Gradient((min + delt * 4), (min + delt * 5), (Color)ColorConverter.ConvertFromString("#527e04"), 1, new DoubleCollection(), ""));
          gr.Add(new Gradient((min + delt * 3), (min + delt * 4), (Color)ColorConverter.ConvertFromString("#6c5704"), 1, new DoubleCollection(), ""));
          gr.Add(new Gradient((min + delt * 2), (min + delt * 3), (Color)ColorConverter.ConvertFromString("#784304"), 1, new DoubleCollection(), ""));
          gr.Add(new Gradient((min + delt * 1), (min + delt * 2), (Color)ColorConverter.ConvertFromString("#843404"), 1, new DoubleCollection(), ""));
          gr.Add(new Gradient((min - 0.1), (min + delt * 1), (Color)ColorConverter.ConvertFromString("#951504"), 1, new DoubleCollection(), ""));
        }
      }
    }

    /// <summary>
    /// Re-adds the colour-map polygon and image only when show-calc is ticked and the last build
    /// succeeded. Removing them first avoids adding the same child twice.
    /// </summary>
    private void ShowColorize()
    {
      if (colorize_path != null && cbshowcalc != null)
      {
        GeomObj.Children.Remove(colorize_path);
        GeomObj.Children.Remove(colorize_img);
        GeomObj.Children.Remove(colorize_tb);

        if ((bool)cbshowcalc.IsChecked && colorize_bool)
        {
          GeomObj.Children.Add(colorize_path);
          GeomObj.Children.Add(colorize_img);
        }
      }

    }

    /// <summary>
    /// Builds the Kf colour map over the area of the circle centres. Centres are grouped, their Kf
    /// values are interpolated into a bitmap, and the bitmap is placed at the centres' graph extent
    /// under a convex-hull outline. It always reports the elapsed time in str, and turns showall
    /// off when the build is slow.
    /// </summary>
    private void DrawColorize(out string str)
    {
      Stopwatch stopWatch = Stopwatch.StartNew();

      str = "";
      GeomObj.Children.Remove(colorize_path);
      GeomObj.Children.Remove(colorize_img);
      GeomObj.Children.Remove(colorize_tb);

      if (GeomObj != null && GeomCalc != null && GeomCalc.showall)
      {
        if (GeomObj != null && GeomCalc != null && GeomCalc.GeomSett != null && GeomCalc.GeomSett.Count > 1)
        {
          colorize_path = new System.Windows.Shapes.Polygon();
          double MaxY = 0, MinY = 9999, MaxX = 0, MinX = 9999;
          var gs = new List<GeomSection>();
          double kk_min = 999;
          var point = GeomCalc.GeomSett[0].Center;

          // Every section contributes to the extent and the grouping.
          for (int i = 0; i < GeomCalc.GeomSett.Count; i++)
          {
            var dd = GeomCalc.GeomSett[i].Center;

            if (vis.Plan2Graph(dd.SectionPoint).X < MinX)
            {
              MinX = vis.Plan2Graph(dd.SectionPoint).X;
            }

            if (vis.Plan2Graph(dd.SectionPoint).X > MaxX)
            {
              MaxX = vis.Plan2Graph(dd.SectionPoint).X;
            }

            if (vis.Plan2Graph(dd.SectionPoint).Y < MinY)
            {
              MinY = vis.Plan2Graph(dd.SectionPoint).Y;
            }

            if (vis.Plan2Graph(dd.SectionPoint).Y > MaxY)
            {
              MaxY = vis.Plan2Graph(dd.SectionPoint).Y;
            }

            // Consecutive sections with the same centre are folded into one. kk_min tracks the
            // lowest Kf among them, and a group is emitted when the centre changes and once more
            // for the final run.
            if (GeomCalc.GeomSett[i].Center.SectionPoint.X == point.SectionPoint.X && GeomCalc.GeomSett[i].Center.SectionPoint.Y == point.SectionPoint.Y)
            {

              if (GeomCalc.GeomSett[i].Kf < kk_min)
              {
                kk_min = GeomCalc.GeomSett[i].Kf;

              }

              continue;
            }

            var geo = new GeomSection();
            geo.Kf = kk_min;
            geo.Center = GeomCalc.GeomSett[i - 1].Center;
            gs.Add(geo);
            point = GeomCalc.GeomSett[i].Center;
            kk_min = GeomCalc.GeomSett[i].Kf;
          }

          var last = new GeomSection();
          last.Kf = kk_min;
          last.Center = GeomCalc.GeomSett[GeomCalc.GeomSett.Count - 1].Center;
          gs.Add(last);

          List<System.Windows.Point> points = new List<System.Windows.Point>(GeomCalc.GetConvexHull(GeomCalc.GeomSett.Select(itm => itm.Center.SectionPoint).ToList()));

          colorize_path = new System.Windows.Shapes.Polygon();
          colorize_path.Points = new PointCollection(points.Select(p => vis.Plan2Graph(p)));
          colorize_path.Stroke = new System.Windows.Media.SolidColorBrush(Colors.Black);
          colorize_path.StrokeThickness = 1;

          colorize_path.SetValue(Panel.ZIndexProperty, 13);

          // The bitmap is one pixel larger than the graph extent in each direction, so that the
          // crop below can take the exact width and height.
          var h_t_bm = new System.Drawing.Bitmap((int)(MaxX - MinX) + 1, (int)(MaxY - MinY) + 1);

          try
          {
            // Pixel colours come from inverse-distance interpolation with power 1 on squared
            // distance. For example, an entry 3 px away has weight 1 / (9 + 0.001) ≈ 0.111. Entry
            // coordinates are shifted by MinX/MinY to match the pixel indexes.
            double PixelSize = 0.001;

            List<ApproxyEntry> eshep = new List<ApproxyEntry>();

            // Every grouped entry is fed to the interpolation.
            for (int i = 0; i < gs.Count; i++)
            {
              eshep.Add(new ApproxyEntry(gs[i].Center.GraphPoint.X - MinX, gs[i].Center.GraphPoint.Y - MinY, 0, gs[i].Kf));
            }

            int pow_s = 1;

            for (int i = 0; i < MaxX - MinX; i++)
            {
              for (int j = 0; j < MaxY - MinY; j++)
              {
                  h_t_bm.SetPixel(i, j, _GetGradientColor(GetValShepard2D(i, j, 0, pow_s, PixelSize, eshep)));
              }
            }

            // The bitmap is saved as BMP into memory, and the WPF image loads it with OnLoad,
            // which decodes it at EndInit. It is then stretched over the extent rectangle at z 14.
            MemoryStream myMemoryStream = new MemoryStream();
            float width = (float)(MaxY - MinY);
            System.Drawing.RectangleF cropRect = new System.Drawing.RectangleF(0, 0, (float)(MaxX - MinX), width);
            System.Drawing.Bitmap src = h_t_bm.Clone(cropRect, h_t_bm.PixelFormat);
            src.Save(myMemoryStream, ImageFormat.Bmp);
            myMemoryStream.Position = 0;

            var bitmapImage = new System.Windows.Media.Imaging.BitmapImage();

            bitmapImage.BeginInit();
            bitmapImage.StreamSource = myMemoryStream;
            bitmapImage.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
            bitmapImage.EndInit();

            colorize_img = new System.Windows.Controls.Image();
            colorize_img.Source = bitmapImage;

            colorize_img.SetValue(Canvas.TopProperty, MinY);
            colorize_img.SetValue(Canvas.LeftProperty, MinX);
            colorize_img.SetValue(Panel.ZIndexProperty, 14);
            colorize_img.Width = MaxX - MinX;
            colorize_img.Height = MaxY - MinY;
            colorize_img.Stretch = System.Windows.Media.Stretch.Fill;
            colorize_bool = true;
          }
          catch
          {
            colorize_bool = false;
          }

          colorize_tb = new TextBlock();
          colorize_tb.HorizontalAlignment = HorizontalAlignment.Stretch;
          colorize_tb.VerticalAlignment = VerticalAlignment.Center;
          colorize_tb.Text = "Ошибка" + Environment.NewLine + "построения";
          colorize_tb.SetValue(Canvas.TopProperty, MinY + vis.TopMargin * vis._sc2);
          colorize_tb.SetValue(Canvas.LeftProperty, MinX);
          colorize_tb.SetValue(Panel.ZIndexProperty, 14);
          colorize_tb.FontSize = 14;
        }
      }

      str = "Время построения графиков" + Environment.NewLine;
      stopWatch.Stop();
      TimeSpan ts = stopWatch.Elapsed;
      str += String.Format("{0:00}:{1:00}:{2:00}",
         ts.Minutes, ts.Seconds, ts.Milliseconds / 10) + Environment.NewLine;

      // Only the seconds part of the elapsed time is checked. When it is above 10, showall is
      // turned off, and later calls skip the colour map until the option is turned on again.
      if(ts.Seconds > 10)
      {
        str += Environment.NewLine;
        str += "Время построения графика привысило 10 секунд" + Environment.NewLine;
        str += "Данная функция была отключена" + Environment.NewLine;
        str += "Если она нужна, выберете 'Генерировать общие изолинии'" + Environment.NewLine;

        GeomCalc.showall = false;
      }
    }

    /// <summary>
    /// Draws img into a new 2220×2220 bitmap, clipped to the polygon, so only pixels inside the
    /// polygon are copied. The Graphics object is disposed, and the caller owns the returned
    /// bitmap.
    /// </summary>
    public System.Drawing.Bitmap CropImage(System.Drawing.Image img, List<System.Windows.Point> poly)
    {
      List<System.Drawing.PointF> ppp = new List<System.Drawing.PointF>(poly.Select(p => new System.Drawing.PointF((float)p.X, (float)p.Y)));
      var gp = new System.Drawing.Drawing2D.GraphicsPath();
      gp.AddPolygon(ppp.ToArray());
      var newImage = new System.Drawing.Bitmap(2220, 2220);

      using (var g = System.Drawing.Graphics.FromImage(newImage))
      {
        g.Clip = new System.Drawing.Region(gp);

        g.DrawImage(img, 0, 0);

        return newImage;
      }
    }

    /// <summary>
    /// Shepard interpolation: a weighted mean of values with weights 1 / ((d²)^n + epsilon).
    /// Epsilon keeps the weight finite exactly at an entry, where it becomes 1 / epsilon and that
    /// entry dominates. Entries below z are ignored, and of several entries at the same x/y only
    /// the first after sorting counts. The result is 0 when no entry remains.
    /// </summary>
    public double GetValShepard2D(double x, double y, double z, double n, double epsilon, List<ApproxyEntry> dataEntries)
    {
      double res = 0;
      double num = 0;
      double denum = 0;

      List<System.Windows.Point> ff = new List<System.Windows.Point>();

      var wwr = dataEntries.Where(xx => xx.z >= z).OrderBy(xx => xx.z).ThenBy(xx => xx.x).ThenBy(xx => xx.y);

      foreach(var itmw in wwr)
      {
        var pp = new System.Windows.Point(itmw.x, itmw.y);

        if (ff.IndexOf(pp) < 0)
        {
          ff.Add(pp);

          num += itmw.val / ((Math.Pow(Math.Pow(x - itmw.x, 2) + Math.Pow(y - itmw.y, 2) + Math.Pow(z - itmw.z, 2), n) + epsilon));
          denum += 1 / ((Math.Pow(Math.Pow(x - itmw.x, 2) + Math.Pow(y - itmw.y, 2) + Math.Pow(z - itmw.z, 2), n) + epsilon));
        }
      }

      if (denum != 0)
      {
        res = (num / denum);
      }

      return res;
    }

    /// <summary>
    /// Starts with the first band's colour, so gr must not be empty. Tagged bands match by section
    /// id (id − 1 equals the tag) and untagged bands by Kf range, inclusive at both ends. The last
    /// match wins. In eight-band mode a Kf on a shared edge gets the lower band; for example, 1.7
    /// falls in both 1.7–1.9 and 1.6–1.7 and takes the 1.6–1.7 colour. Calls without an id keep the
    /// first band's colour in tagged mode.
    /// </summary>
    private System.Windows.Media.SolidColorBrush GetGradientColor(double x, out Gradient gc, int id = 0)
    {
      gc = new Gradient();
      var color = gr[0].Color;

      for (int i = 0; i < gr.Count; i++)
      {
        if (gr[i].Msg != "")
        {
          if (id - 1 == Convert.ToInt32(gr[i].Msg))
          {
            gc = gr[i];
            color = gr[i].Color;
          }
        }
        else
        {
          if (x <= gr[i].MaxValue && x >= gr[i].MinValue)
          {
            color = gr[i].Color;
            gc = gr[i];
          }
        }
      }

      return new SolidColorBrush(color);
    }

    /// <summary>
    /// Converts the band colour to a System.Drawing colour for Bitmap.SetPixel. Alpha is kept, so
    /// transparent bands stay transparent in the colour map.
    /// </summary>
    private System.Drawing.Color _GetGradientColor(double x)
    {
      Gradient gc = new Gradient();
      var color = this.GetGradientColor(x, out gc);

      return System.Drawing.Color.FromArgb((int)color.Color.A, (int)color.Color.R, (int)color.Color.G, (int)color.Color.B);
    }

    /// <summary>
    /// Replaces GeomCalc with a fresh StabilitySlope that carries over the selected methods and
    /// calculation type, binds it to the current translation and visualization, and recomputes the
    /// slope. It reads the old GeomCalc, which OnDrawIsolines checks for null before calling it.
    /// </summary>
    private void CalcPreview()
    {
      if (TTCanvas != null)
      {
        GeomCalc = new StabilitySlope(vis, ModelSettings, GeomObj, this.GeomCalc.SelectedMethods, this.GeomCalc.CalcType);

        GeomObj.Children.Remove(colorize_path);
        GeomCalc.TTCanvas = new System.Windows.Point(TTCanvas.X, TTCanvas.Y);
        GeomCalc.vis = vis;
        GeomCalc.GetSlope(false);
      }
    }
    #endregion
  }
}
