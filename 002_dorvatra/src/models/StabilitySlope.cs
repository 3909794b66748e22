/*
 * Evaluates slope stability on circular slip surfaces across a two-dimensional ground section.
 * Calc and CalcSlopes sweep circles whose centres are the selected nodes of GeomNodesList, raised
 * by Margin, with radii growing by Step. For each circle GetSlices intersects it with the ground
 * profile that GetSlope builds, cuts the sliding mass into vertical slices, reads soil values from
 * the overlapping layer cells, and scores the circle with the checked calculation methods. Filter
 * narrows the results by method, target value and Kf range, and DrawCircle shows each accepted
 * circle on the WPF canvas. CalcReduced repeatedly divides the strength values of chosen circles
 * until Kf drops below 1. Every method routine reads per-slice arrays that DataFill refills from
 * the section being scored.
 */
using dorvatra.common;
using dorvatra.computing;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;


namespace dorvatra.models
{
    /// <summary>
    /// Holds the run settings, as public fields the caller sets before a run, and the working state
    /// of the last run: the profile, candidate centres, result collections and the canvas shapes of
    /// the last drawn circle. Most routines use vis and canv, so the instance needs both set,
    /// either through the main constructor or directly.
    /// </summary>
    public class StabilitySlope
    {
        /// <summary>
        /// Multiplier from radians to degrees; GetAngle and OrderClockwise apply it to Math.Atan2
        /// results.
        /// </summary>
        private const double Rad2Deg = 180.0 / Math.PI;
        /// <summary>
        /// Вы можете заменить это на использование Decimal.Epsilon, 
        /// но это значение слишком маленькое для использования
        /// </summary>
        private const double EquityTolerance = 0.000000001;

        /// <summary>
        /// When true, GetSlices cuts every circle into SectionCount slices; when false it derives
        /// the count from the chord width over a tenth of the radius.
        /// </summary>
        public bool bool_Section;

        /// <summary>
        /// Fixed slice count, read by GetSlices only while bool_Section is true.
        /// </summary>
        public int SectionCount = 20;
        /// <summary>
        /// Radius increment in CalcSlopes and CountOps. With d1 = 3.0, d2 = 4.0 and the default
        /// 0.25, the radii 3.0, 3.25, 3.5 and 3.75 are tried; d2 itself is excluded.
        /// </summary>
        public double Step = 0.25;

        public double Step_yyi = 0.5;
        public bool bool_yyi;
        /// <summary>
        /// min_yyi, min_cci and min_phi are floors for the inner CalcReduced: as soon as any
        /// slice's unit weight, cohesion or friction angle falls below its floor, the reduction
        /// chain ends.
        /// </summary>
        public double min_yyi = 5;
        public double Step_cci = 0.5;
        public bool bool_cci = true;
        public double min_cci = 5;
        public double Step_phi = 0.5;
        public bool bool_phi = true;
        public double min_phi = 5;

        /// <summary>
        /// Vertical offset added to each node's Y to get a circle centre in CalcSlopes and
        /// CountOps.
        /// </summary>
        public double Margin;
        /// <summary>
        /// Iteration cap for Bishop_iterate and MorgensternPrice_Spencer_iterate; those loops
        /// return NaN once their counter reaches it.
        /// </summary>
        public int MaxCount = 100;
        /// <summary>
        /// Step of the strength divisor in the inner CalcReduced. Its absolute value is used, and
        /// the divisor runs 1 + step, 1 + 2·step and so on, so 0.1 gives 1.1, 1.2, 1.3.
        /// </summary>
        public double Val_Step = 0.1;
        public double GridScale = 1;
        /// <summary>
        /// MinVal and MaxVal bound the inclusive Kf window applied at the end of Filter.
        /// </summary>
        public double MinVal;
        public double MaxVal = 10;

        public Stopwatch timer = new Stopwatch();

        /// <summary>
        /// Selects the Filter branch: -1 keeps every finite result, 0 picks per section the method
        /// nearest target_X, 1 to 7 take method id value − 1, 8 keeps one section per checked
        /// method, 9 one section per stored run.
        /// </summary>
        public int filterMethod;
        public bool bool_lock = true;

        public bool showall = true;
        /// <summary>
        /// Progress counters: Calc sets CalcMaxCount to CountOps() + 1, and CalcSlopes advances
        /// CalcCurrCount once for every radius it tries, admitted or not; CalcReduced resets both
        /// for its own passes.
        /// </summary>
        public int CalcMaxCount;
        public int CalcCurrCount;

        public string stat_calc = "";
        public string stat_calc_reduced = "";

        /// <summary>
        /// Decimal places used when GetSlices rounds slice geometry and soil values.
        /// </summary>
        public int round = 3;

        /// <summary>
        /// 0 scores with the layer cells as given; 1 first replaces each soil's gamma, c and phi by
        /// that soil's average through SetValues.
        /// </summary>
        public int CalcType;

        /// <summary>
        /// Passed to SetValues when CalcType is 1.
        /// </summary>
        public double sigma;

        /// <summary>
        /// When true, Filter keeps only the lowest-Kf section for each circle centre.
        /// </summary>
        public bool MinEveryPoint;

        /// <summary>
        /// Drawing scale computed in CalcSlopes so the section fits the canvas, taken from the
        /// width first and then capped by the height.
        /// </summary>
        public double sc2;
        /// <summary>
        /// Inclination between the two slope points in degrees, set by GetSlope.
        /// </summary>
        public double angle;

        /// <summary>
        /// Ground profile in section coordinates, sampled and simplified by GetSlope; circles are
        /// intersected with it, and GetSlices closes it into a polygon with F and A.
        /// </summary>
        public List<System.Windows.Point> slope_points = new List<System.Windows.Point>();
        /// <summary>
        /// GeomSett holds the current filtered circles, RealGeomSett the unfiltered list from the
        /// last CalcSlopes, and CollectGeomSett one list per run or reduction pass, with slot 1
        /// overwritten by every Filter call.
        /// </summary>
        public ObservableCollection<GeomSection> GeomSett = new ObservableCollection<GeomSection>();
        public ObservableCollection<GeomSection> RealGeomSett = new ObservableCollection<GeomSection>();
        public ObservableCollection<GeomSection> GradientGeomSett = new ObservableCollection<GeomSection>();
        public ObservableCollection<ObservableCollection<GeomSection>> CollectGeomSett = new ObservableCollection<ObservableCollection<GeomSection>>();
        public System.Windows.Point TTCanvas = new System.Windows.Point(0, 0);
        public Polyline pl0 = new Polyline();

        /// <summary>
        /// Candidate circle centres; only nodes with IsSelect set are swept. GetSlope fills the
        /// list when it is empty.
        /// </summary>
        public List<GridPoint> GeomNodesList = new List<GridPoint>();
        public List<GridPoint> GeomNodesList_Stand = new List<GridPoint>();
        /// <summary>
        /// Centres of the circles accepted by the last CalcSlopes, in the order they were found.
        /// </summary>
        public List<GridPoint> ValueNodesList = new List<GridPoint>();


        /// <summary>
        /// Soil cells that GetSlices and GetLayers intersect with slices; Calc rebuilds the list
        /// from vis.cubes on each run.
        /// </summary>
        public List<SoilLayer> layers = new List<SoilLayer>();

        public int CurrGeomIndex = -1;
        public GeoVisualization vis;
        public Canvas canv;

        public GeoModelSettings ModelSettings;

        /// <summary>
        /// Section bounds for admitting circles. CalcSlopes fills them from GeomNodesList only
        /// while x_max equals x_min, which holds for the zero defaults, so later runs keep the
        /// first bounds unless the caller changes them.
        /// </summary>
        public double x_max;
        public double x_min;
        public double y_max;
        public double y_min;

        /// <summary>
        /// Selected nodes with the smallest and the largest X, chosen at the start of Calc.
        /// </summary>
        public GridPoint maxPoint = new GridPoint();
        public GridPoint minPoint = new GridPoint();

        /// <summary>
        /// Ends of the inclined part of the profile, found by GetSlope where the segment angle
        /// switches between zero and nonzero.
        /// </summary>
        public GridPoint SlopePoint1 = new GridPoint();
        public GridPoint SlopePoint2 = new GridPoint();

        /// <summary>
        /// Reference value for Filter methods 0, 8 and 9, which keep the Kf nearest to it.
        /// </summary>
        public double target_X;

        /// <summary>
        /// Shapes of the last drawn circle; DrawCircle removes them before drawing new ones, and
        /// Calc removes them when a run ends.
        /// </summary>
        System.Windows.Shapes.Path Drawed_Cirle, x_mark, tb_path;
        TextBlock radius_tb;

        private ObservableCollection<GeometryModel3D> ModelInfo;

        public double Kf;
        public double Km;

        /// <summary>
        /// Per-slice working arrays shared by the method routines. DataFill replaces them from the
        /// section being scored, so each Calc* routine calls it first; xx instead holds the N1 + 1
        /// slice boundary X values written by GetSlices.
        /// </summary>
        double[] betta = new double[0];
        double[] Fxi = new double[0];
        double[] Fyi = new double[0];
        double[] phi = new double[0];
        double[] wdth = new double[0];
        double[] wi = new double[0];
        double[] di = new double[0];
        double[] li = new double[0];
        double[] ci = new double[0];
        double[] ri = new double[0];
        double[] ei = new double[0];
        double[] ui = new double[0];
        double[] Ni = new double[0];
        double[] Ti = new double[0];
        double[] id = new double[0];
        double[] yi = new double[0];
        double[] theta = new double[0];
        double[] hi = new double[0];
        double[] ffi = new double[0];
        double[] xx = new double[0];

        /// <summary>
        /// Display names of the seven methods, indexed by the same id 0 to 6 that Calc switches on.
        /// </summary>
        private string[] listMethods = { App.Dict.GetValue("SLP_CALC_METHOD0").ToString(), App.Dict.GetValue("SLP_CALC_METHOD1").ToString(), App.Dict.GetValue("SLP_CALC_METHOD2").ToString(), App.Dict.GetValue("SLP_CALC_METHOD3").ToString(), App.Dict.GetValue("SLP_CALC_METHOD4").ToString(), App.Dict.GetValue("SLP_CALC_METHOD5").ToString(),App.Dict.GetValue("SLP_CALC_METHOD6").ToString()};
        /// <summary>
        /// Method check list; entry 0 is skipped and entry i stands for method id i − 1.
        /// </summary>
        public List<CheckList> SelectedMethods = new List<CheckList>();

        private int gridWidth = 1;

        /// <summary>
        /// Table of per-soil averages and deviations that SetValues builds: 18 rows, six soil types
        /// times three properties.
        /// </summary>
        public DataTable SoilData = new DataTable();

        /// <summary>
        /// Boundary points of the section, set by GetSlope; GetSlices appends F and then A to the
        /// profile so the circle is clipped against a closed region.
        /// </summary>
        public System.Windows.Point A = default(System.Windows.Point);
        public System.Windows.Point B = default(System.Windows.Point);
        public System.Windows.Point C = default(System.Windows.Point);
        public System.Windows.Point D = default(System.Windows.Point);
        public System.Windows.Point E = default(System.Windows.Point);
        public System.Windows.Point F = default(System.Windows.Point);
        /// <summary>
        /// Null arguments leave vis, canv or ModelSettings unchanged, while SelectedMethods is
        /// always taken as given. _cacltype becomes CalcType, which chooses between raw and
        /// averaged soil values.
        /// </summary>
        public StabilitySlope(GeoVisualization _vis, GeoModelSettings _ModelSettings, Canvas _cv, List<CheckList> _SelectedMethods, int _cacltype = 0)
        {
            if (_vis != null)
            { vis = _vis; }

            if (_cv != null)
            { canv = _cv; }

            if (_ModelSettings != null)
            { ModelSettings = _ModelSettings; }

            SelectedMethods = _SelectedMethods;

            CalcType = _cacltype;
        }


        /// <summary>
        /// Leaves vis, canv and ModelSettings null and SelectedMethods empty; they must be assigned
        /// before any method that reads them runs.
        /// </summary>
        public StabilitySlope()
        {

        }
        /// <summary>
        /// Recomputes the canvas positions of the slope and extreme points from their section
        /// coordinates through vis.Plan2Graph, for use after that mapping changes.
        /// </summary>
        public void PointRefresh()
        {
            SlopePoint1.GraphPoint = vis.Plan2Graph(SlopePoint1.SectionPoint);
            SlopePoint2.GraphPoint = vis.Plan2Graph(SlopePoint2.SectionPoint);

            maxPoint.GraphPoint = vis.Plan2Graph(maxPoint.SectionPoint);
            minPoint.GraphPoint = vis.Plan2Graph(minPoint.SectionPoint);
        }
        /// <summary>
        /// Runs one full sweep. It picks the extreme selected nodes, resets the result collections
        /// on the UI thread, loads layers raw or averaged according to CalcType, sizes the progress
        /// with CountOps, then calls CalcSlopes, which writes its summary into str and its results
        /// into CollectGeomSett slot _kk. The elapsed time is appended to str at the end.
        /// </summary>
        public void Calc(out string str, System.Threading.CancellationToken token, int _kk = 1) 
        {
            timer = new Stopwatch();
            // The stopwatch is started through the dispatcher, so timing begins on the UI thread
            // while the calling thread waits for it.
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() => timer = Stopwatch.StartNew()));
            str = "";
            if (GeomNodesList.Count > 0)
            {
                try
                {
                    // The second OrderBy re-sorts by X alone; LINQ ordering is stable, so nodes
                    // sharing an X keep the first order. minPoint is thus the selected node with
                    // the least X, highest Y among ties, and maxPoint the one with the greatest X,
                    // lowest Y among ties. In a non-empty list with no selected node, First throws
                    // and Calc returns with an empty str.
                    minPoint = GeomNodesList.OrderByDescending(p => p.SectionPoint.Y).OrderBy(p => p.SectionPoint.X).Where(itm => itm.IsSelect == true).First();
                    maxPoint = GeomNodesList.OrderBy(p => p.SectionPoint.Y).OrderByDescending(p => p.SectionPoint.X).Where(itm => itm.IsSelect == true).First();
                }
                catch
                {
                    return;
                }
            }

            // Slots 0 and 1 of the new CollectGeomSett both refer to the same GeomSett list, and
            // that list gets one empty GeomSection so slot 0 is never empty; CalcSlopes later
            // replaces slot _kk.
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                GeomSett = new ObservableCollection<GeomSection>();
                CollectGeomSett = new ObservableCollection<ObservableCollection<GeomSection>>();
                CollectGeomSett.Add(GeomSett);
                if (CollectGeomSett[0].Count < 1) CollectGeomSett[0].Add(new GeomSection());
                CollectGeomSett.Add(GeomSett);
            }));

            layers = new List<SoilLayer>();

            // Both branches set the progress maximum and run the same sweep; they differ only in
            // the layer list that GetSlices will read.
            if (CalcType == 0)
            {
                CalcMaxCount = CountOps() + 1;
                layers = vis.cubes.ToList();
                CalcSlopes(out str, token, 1, false, false, false, _kk);
            }

            if (CalcType == 1)
            {
                CalcMaxCount = CountOps() + 1;
                layers = SetValues(vis.cubes.ToList(), sigma);
                CalcSlopes(out str, token, 1, false, false, false, _kk);
            }
            // Clears the shapes of the last accepted circle from the canvas once the sweep ends.
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                canv.Children.Remove(Drawed_Cirle);
                canv.Children.Remove(x_mark);
                canv.Children.Remove(tb_path);
                canv.Children.Remove(radius_tb);
            }));

            timer.Stop();
            TimeSpan ts = timer.Elapsed;
            str += $"Время расчетов" + Environment.NewLine;
            // Minutes, seconds and hundredths; 1 min 23.456 s prints as 01:23:45.
            str += $"{ts.Minutes:00}:{ts.Seconds:00}:{ts.Milliseconds / 10:00}" + Environment.NewLine;
        }
        /// <summary>
        /// Sweeps every selected node and radius, scores admitted circles with GetSlices and
        /// collects the successful ones. Success is an empty message from GetSlices, and each
        /// success is added, recorded and drawn on the UI thread. Afterwards the raw list is kept
        /// in RealGeomSett, filtered into GeomSett and stored at CollectGeomSett[_kk], and str gets
        /// the counts of tried, successful and filtered circles. _cci, _phi and _yyi are forwarded
        /// to GetSlices as reduction flags, with no divisor passed.
        /// </summary>
        public void CalcSlopes(out string str, System.Threading.CancellationToken token, double multiply = 1, bool _cci = false, bool _phi = false, bool _yyi = false, int _kk = 1, int _calctype = 0)
        {
            str = "";
            CalcCurrCount = 1;
            GeomSett = new ObservableCollection<GeomSection>();
            ValueNodesList = new List<GridPoint>();
            int count = 0;
            int success_count = 0;

            double rad_border = 55.0;

            // The section is fitted to the canvas minus margins. For an 800×600 canvas, pic_width
            // is 800 − 155 = 645 and pic_height 600 − 137.5 = 462.5; a graph 100 wide and 80 high
            // gives 6.45 by width, but 80 × 6.45 = 516 exceeds 462.5, so sc2 becomes 462.5 / 80 ≈
            // 5.78.
            double pic_height = canv.ActualHeight - 2.5 * rad_border;
            double pic_width = canv.ActualWidth - (rad_border + 100);

            sc2 = pic_width / vis.graphWidth;
            if (vis.graphHeight * sc2 > pic_height)
                sc2 = pic_height / vis.graphHeight;

            double Max = Math.Max(vis.Depth, vis.Length);
            double step = Step;

            // The bounds are filled only when x_max equals x_min, as with the zero defaults of a
            // new instance.
            if (x_max == x_min)
            {
                x_max = GeomNodesList.Max(p => p.SectionPoint.X);
                x_min = GeomNodesList.Min(p => p.SectionPoint.X);
                y_max = GeomNodesList.Max(p => p.SectionPoint.Y);
                y_min = GeomNodesList.Min(p => p.SectionPoint.Y);
            }


            double avg_dh = 0;
            int kk = 0;
            int variant = 0;
            // The profile is copied, and the failure-area points are shifted by NullPointZ into
            // the same section coordinates as the profile.
            var tmpslope = slope_points.Select(itm => itm).ToList();
            var tmppl = vis.failure_area.points.Select(itm => new System.Windows.Point(itm.X, itm.Y + vis.VisData.NullPointZ)).ToList();
            for (int j = 0; j < GeomNodesList.Count; j++)
            {
                if (GeomNodesList[j].IsSelect)
                {

                    System.Windows.Point origin = new System.Windows.Point(GeomNodesList[j].SectionPoint.X, GeomNodesList[j].SectionPoint.Y + Margin);
                    // The nearest profile vertex gives the smallest radius d1 and the nearest
                    // failure-area point the bound d2, both rounded to 0.1. GetNeighbors keeps
                    // points within 10000 units; if none remain, FirstOrDefault yields (0, 0) and
                    // the distance is measured to the origin. If d1 ≥ d2 the node contributes no
                    // radii.
                    System.Windows.Point right = (GetNeighbors(origin, 10000, tmpslope.ToArray())).FirstOrDefault();


                    double d1 = Math.Round(System.Windows.Point.Subtract(origin, right).Length, 1);

                    System.Windows.Point left = (GetNeighbors(origin, 10000, tmppl.ToArray())).FirstOrDefault();
                    double d2 = Math.Round(System.Windows.Point.Subtract(origin, left).Length, 1);
                    for (double r = d1; r < d2; r += step)
                    {
                        System.Windows.Point Intersect1 = new System.Windows.Point();
                        System.Windows.Point Intersect2 = new System.Windows.Point();
                        List<System.Windows.Point> Intersects = new List<System.Windows.Point>();

                        // On a return of 0 the two crossings are swapped if needed so that
                        // Intersect1 is the left one. Otherwise both stay at (0, 0), and the
                        // admission test below sees X = 0 for both.
                        int m = Intersect(origin, r, tmpslope, ref Intersects);
                        System.Windows.Point t = new System.Windows.Point();
                        if (m == 0)
                        {
                            if (Intersects[1].X < Intersects[0].X)
                            {
                                t = Intersects[1];
                                Intersects[1] = Intersects[0];
                                Intersects[0] = t;
                            }
                            Intersect1 = Intersects[0];
                            Intersect2 = Intersects[1];
                        }
                        // A circle is admitted only if both crossings lie within [x_min, x_max]
                        // and its lowest point, origin.Y − r, is not below y_min.
                        if (Intersect1.X >= x_min && Intersect2.X <= x_max && (origin.Y - r) >= y_min)
                        {

                            // Cancellation is checked only for admitted circles; the break ends
                            // the radius loop of the current node, and the check repeats for each
                            // following node.
                            if (token.IsCancellationRequested)
                                break;
                            string msg = "";
                            GeomSection slope = GetSlices(r, origin, kk, out msg, _cci, _phi, _yyi, _calctype);
                            if (msg == "")
                            {
                                // Collection changes and drawing run on the UI thread; kk advances
                                // there, so the ids passed to GetSlices count accepted circles
                                // only.
                                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    GeomSett.Add(slope);
                                    ValueNodesList.Add(slope.Center);
                                    DrawCircle(slope);
                                    kk++;
                                }));
                            }
                            if (msg == "") success_count++;
                            variant++;
                            count++;
                        }
                        // The progress counter moves for every radius, admitted or not.
                        CalcCurrCount++;
                    }
                }
            }

            // RealGeomSett keeps every accepted circle and GeomSett becomes the filtered view;
            // Filter also writes its output into CollectGeomSett slot 1.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                RealGeomSett = GeomSett;
                GeomSett = Filter(RealGeomSett, filterMethod, MinVal, MaxVal, MinEveryPoint);
            });

            // With the default _kk of 1 this stores the same list that Filter just put in slot 1.
            CollectGeomSett[_kk] = GeomSett;

            str = "Всего итераций: " + count.ToString() + Environment.NewLine;
            str += "Успешных итераций: " + success_count.ToString() + Environment.NewLine;
            str += $"После сортировки в диапазоне от {MinVal} до {MaxVal}" + Environment.NewLine;
            str += $"Итого итераций: {GeomSett.Count}" + Environment.NewLine;
        }
        /// <summary>
        /// Repeats the node and radius loops of CalcSlopes and counts the circles that pass the
        /// same admission test, without slicing them, to size the progress bar. It reads the same
        /// bounds, Margin and Step as the sweep.
        /// </summary>
        private int CountOps()
        {
            double Max = Math.Max(vis.Depth, vis.Length);
            double step = Step;
            double r1 = 0;
            int count = 0;

            var tmpslope = slope_points.Select(itm => itm).ToList();
            var tmppl = vis.failure_area.points.Select(itm => new System.Windows.Point(itm.X, itm.Y + vis.VisData.NullPointZ)).ToList();
            for (int j = 0; j < GeomNodesList.Count; j++)
            {
                if (GeomNodesList[j].IsSelect)
                {
                    System.Windows.Point origin = new System.Windows.Point(GeomNodesList[j].SectionPoint.X, GeomNodesList[j].SectionPoint.Y + Margin);
                    System.Windows.Point right = (GetNeighbors(origin, 10000, tmpslope.ToArray())).FirstOrDefault();
                    double d1 = Math.Round(System.Windows.Point.Subtract(origin, right).Length, 1);
                    r1 = d1;
                    System.Windows.Point left = (GetNeighbors(origin, 10000, tmppl.ToArray())).FirstOrDefault();
                    double d2 = Math.Round(System.Windows.Point.Subtract(origin, left).Length, 1);
                    r1 = d1;
                    while (r1 < d2)
                    {
                        System.Windows.Point Intersect1 = new System.Windows.Point();
                        System.Windows.Point Intersect2 = new System.Windows.Point();
                        List<System.Windows.Point> Intersects = new List<System.Windows.Point>();
                        int m = Intersect(origin, r1, tmpslope, ref Intersects);
                        System.Windows.Point t = new System.Windows.Point();
                        if (m == 0)
                        {
                            if (Intersects[1].X < Intersects[0].X)
                            {
                                t = Intersects[1];
                                Intersects[1] = Intersects[0];
                                Intersects[0] = t;
                            }
                            Intersect1 = Intersects[0];
                            Intersect2 = Intersects[1];
                        }
                        if (Intersect1.X >= x_min && Intersect2.X <= x_max && (origin.Y - r1) >= y_min)
                            count++;
                        r1 += step;
                    }
                }
            }
            return count;
        }
        /// <summary>
        /// Pairs each point with its squared distance to point, keeps those within h (compared as h
        /// squared) and returns them nearest first. The distances are never rooted, which leaves
        /// the order unchanged.
        /// </summary>
        public static List<System.Windows.Point> GetNeighbors(System.Windows.Point point, int h, params System.Windows.Point[] points)
        {
            return points.Select(p => new jp<System.Windows.Point, double>(p, CalculateDistanceBetweenPoints(point, p))).Where(pointAndDistance => pointAndDistance.Distance <= Math.Pow(h, 2)).OrderBy(pointAndDistance => pointAndDistance.Distance).Select(pointAndDistance => pointAndDistance.Point).ToList();
        }
        /// <summary>
        /// Returns the squared distance; for (0, 0) and (3, 4) it gives 25, not 5.
        /// </summary>
        public static double CalculateDistanceBetweenPoints(System.Windows.Point originPoint, System.Windows.Point destinationPoint)
        {
            return Math.Pow(originPoint.X - destinationPoint.X, 2) + Math.Pow(originPoint.Y - destinationPoint.Y, 2);
        }
        /// <summary>
        /// Builds a new list from sections in four stages: a finite copy, a method choice set by
        /// Method, an optional lowest-per-centre pass, then the inclusive [Min, Max] window that
        /// also renumbers ids from 1. The result replaces CollectGeomSett slot 1, or is appended
        /// when only slot 0 exists, and is returned.
        /// </summary>
        public ObservableCollection<GeomSection> Filter(ObservableCollection<GeomSection> sections, int Method, double Min, double Max, bool MinEveryPoint = false)
        {
            var sections2 = new ObservableCollection<GeomSection>();
            var sCollection = new ObservableCollection<GeomSection>();

            foreach (var item in sections.ToList())
            {
                // The finite copy feeds only Method −1; methods 0 to 8 read sections directly and
                // rely on the later Kf window, and method 9 reads CollectGeomSett.
                if (!Double.IsNaN(item.Kf) && item.Kf != Double.PositiveInfinity && item.Kf != Double.NegativeInfinity )
                {
                    var tmp = item.Clone();
                    sections2.Add(tmp);
                }
            }
            sCollection = sections2;

            sections2 = new ObservableCollection<GeomSection>();
            if (Method == -1)
            {
                foreach (var item in sCollection.ToList()) { sections2.Add(item); }
            }
            // For each section the method whose value is closest to target_X becomes Kf; values
            // 0.9, 1.1 and 1.3 with target 1.25 pick 1.3. The copy keeps its method list sorted
            // ascending. Sections with no method are dropped.
            if (Method == 0)
            {
                foreach (var item in sections.ToList())
                {
                    var lg = item.ListMethods.OrderBy(mt => mt.value).ToList();
                    var smetod = item.ListMethods.OrderBy(mt => Math.Abs(mt.value - target_X)).FirstOrDefault();

                    if (smetod != null)
                    {
                        GeomSection gs = item.Clone();
                        gs.Kf = smetod.value;
                        gs.Method_int = smetod.id;
                        gs.Method = smetod.name;
                        gs.ListMethods = lg;
                        sections2.Add(gs);
                    }
                }
            }

            // Method k takes method id k − 1 from each section; sections that lack that method are
            // dropped.
            if (Method > 0 && Method < 8)
            {
                foreach (var item in sections.ToList())
                {
                    var smetod = item.ListMethods.Where(mt => mt.id == (Method - 1)).FirstOrDefault();
                    if (smetod != null)
                    {
                        GeomSection gs = item.Clone();
                        gs.Kf = smetod.value;
                        gs.Method_int = smetod.id;
                        gs.Method = smetod.name;
                        sections2.Add(gs);
                    }
                }
            }

            // For each checked method every section is rescored with that method, and only the
            // section nearest to target_X is kept, so the result has at most one entry per checked
            // method.
            if (Method == 8)
            {
                ObservableCollection<GeomSection> sections3 = new ObservableCollection<GeomSection>();
                for (int i = 1; i < SelectedMethods.Count; i++)
                {
                    if (SelectedMethods[i].IsChecked)
                    {
                        sections3.Clear();
                        sections3 = new ObservableCollection<GeomSection>();
                        foreach (var item in sections.ToList())
                        {
                            var smetod = item.ListMethods.Where(mt => mt.id == (i - 1)).FirstOrDefault();
                            if (smetod != null)
                            {
                                GeomSection gs = item.Clone();
                                gs.Kf = smetod.value;
                                gs.Method_int = smetod.id;
                                gs.Method = smetod.name;
                                sections3.Add(gs);
                            }
                        }
                        var smetod_ = sections3.OrderBy(item => Math.Abs(item.Kf - target_X)).FirstOrDefault();
                        if (smetod_ != null) sections2.Add(smetod_);
                    }
                }
            }

            // Method 9 ignores sections and takes, from each stored run in CollectGeomSett, the
            // section nearest target_X.
            if (Method == 9)
            {
                ObservableCollection<GeomSection> sections3 = new ObservableCollection<GeomSection>();
                // Slot 0 of CollectGeomSett is skipped. When a run is empty, FirstOrDefault gives
                // null and nothing is added for that run.
                for (int i = 1; i < CollectGeomSett.Count; i++)
                {
                    var smetod = CollectGeomSett[i].OrderBy(item => Math.Abs(item.Kf - target_X)).FirstOrDefault();
                    if (smetod != null) sections3.Add(smetod);
                }
                sections2 = sections3;
            }

            // After sorting by centre X then Y, equal centres form consecutive runs and each run
            // yields its lowest Kf. For centres P, P, Q with Kf 1.4, 1.2, 1.5 the result is 1.2
            // for P and 1.5 for Q. kf starts at 999, so the first run takes a section only with Kf
            // below 999; later runs start from their first item.
            if (MinEveryPoint)
            {
                sections2 = new ObservableCollection<GeomSection>(sections2.OrderBy(point => point.Center.SectionPoint.X).ThenBy(point => point.Center.SectionPoint.Y));
                ObservableCollection<GeomSection> ss = new ObservableCollection<GeomSection>();
                if (sections2.Count > 0)
                {
                    double kf = 999;
                    System.Windows.Point pt = sections2[0].Center.SectionPoint;
                    GeomSection gs = new GeomSection();
                    foreach (var item in sections2.ToList())
                    {
                        if (item.Center.SectionPoint == pt)
                        {
                            if (item.Kf < kf)
                            {
                                kf = item.Kf;
                                gs = item;
                            }
                        }
                        else
                        {
                            ss.Add(gs);
                            kf = item.Kf;
                            gs = item;
                        }
                        pt = item.Center.SectionPoint;
                    }
                    ss.Add(gs);
                    sections2 = new ObservableCollection<GeomSection>(ss);
                }
            }

            // Kf must lie in [Min, Max] inclusive, and kept items get ids 1, 2 and so on in order;
            // Kf 0.8, 1.2, 3.0 with Min 1 and Max 2 keep only 1.2, with id 1. Null entries are
            // skipped. The ids are written on the kept objects themselves, which for method 9 are
            // the ones held in CollectGeomSett.
            int counter = 0;
            sCollection = new ObservableCollection<GeomSection>(sections2);
            sections2 = new ObservableCollection<GeomSection>();
            foreach (GeomSection item in sCollection)

                if (item != null && item.Kf >= Min && item.Kf <= Max)
                {
                    counter = counter + 1;
                    item.id = counter;
                    sections2.Add(item);
                }

            // Filter always refreshes slot 1, so later readers of CollectGeomSett[1] see the
            // latest filter output.
            if (CollectGeomSett.Count > 1)
                CollectGeomSett[1] = sections2;
            else
                CollectGeomSett.Add(sections2);

            return sections2;
        }
        /// <summary>
        /// Labels a section by its reduction flags: BoolCi with BoolPhi gives "Снижение (ci, Phi)",
        /// and no flag gives "Детерминированный". The initial "(" is always replaced.
        /// </summary>
        private string GetTitle(GeomSection Section)
        {
            string Title = "(";
            List<string> ls = new List<string>();
            if (Section.BoolCi)
                ls.Add("ci");
            if (Section.BoolPhi)
                ls.Add("Phi");
            if (Section.BoolYi)
                ls.Add("Yi");
            if (ls.Count > 0)
                Title = "Снижение (" + string.Join(", ", ls) + ")";
            else
                Title = "Детерминированный";
            return Title;
        }
        /// <summary>
        /// Runs up to three reduction passes over the filtered sections: cohesion only, friction
        /// only, then both together when both flags are set. Each pass calls the inner CalcReduced
        /// per section and keeps the last section of its chain, adding it to a new list and to a
        /// section's ReducedList. The lists become CollectGeomSett slots from 2 onward after the
        /// kept slots 0 and 1, GeomSett becomes the filtered input, and msg gets the total and
        /// per-pass times.
        /// </summary>
        public void CalcReduced(ObservableCollection<GeomSection> slices, bool _cci, bool _phi, bool _yyi, double _step_cci, double _step_phi, double _step_yyi, int _MaxCount, System.Threading.CancellationToken token, out string msg)
        {
            msg = "";
            string stat = "";
            CalcCurrCount = 1;
            CalcMaxCount = 1;
            // The input is filtered again with the current settings, which also refreshes
            // CollectGeomSett slot 1.
            slices = Filter(slices, filterMethod, MinVal, MaxVal, MinEveryPoint);
            // The progress maximum counts one step per section per pass; with both flags and 10
            // sections it is 1 + 10 + 10 + 10 = 31.
            if (_cci) CalcMaxCount += slices.Count;
            if (_phi) CalcMaxCount += slices.Count;
            if (_phi)
                if (_cci) CalcMaxCount += slices.Count;
            ObservableCollection<ObservableCollection<GeomSection>> Collect = new ObservableCollection<ObservableCollection<GeomSection>>();
            ObservableCollection<GeomSection> ss = new ObservableCollection<GeomSection>();
            ObservableCollection<GeomSection> s1 = new ObservableCollection<GeomSection>();
            ObservableCollection<GeomSection> s2 = new ObservableCollection<GeomSection>();
            // The new collection keeps old slot 0 and old slot 1, or slot 0 twice when slot 1 is
            // absent, so the pass results start at slot 2.
            Collect.Add(CollectGeomSett[0]);
            if (CollectGeomSett.Count < 2) Collect.Add(CollectGeomSett[0]);
            else Collect.Add(CollectGeomSett[1]);
            int counter = 2;
            int kk = 0;
            string str = "";
            timer = new Stopwatch();
            timer = Stopwatch.StartNew();
            if (_cci)
            {
                kk = 0;
                s2 = new ObservableCollection<GeomSection>();
                var sw1 = Stopwatch.StartNew();
                foreach (GeomSection item in slices.ToList())
                {
                    if (token.IsCancellationRequested)
                        break;
                    // The inner chain ends at the last reduction reached; its final element is
                    // cloned and given the source id. kk advances only for non-empty chains, and
                    // slices[kk] is the entry whose ReducedList receives the clone.
                    ss = CalcReduced(item, _cci, false, false, _step_cci, _step_phi, _step_yyi, _MaxCount, counter, token);
                    if (ss.Count > 0)
                    {
                        var item2 = ss[ss.Count - 1].Clone();
                        item2.id = item.id;
                        s2.Add(item2);
                        item2.Method = GetTitle(item2); str = GetTitle(item2);
                        slices[kk].ReducedList.Add(item2);
                        kk++;
                    }
                    CalcCurrCount++;
                }
                Collect.Add(s2);
                counter++;
                sw1.Stop();
                TimeSpan ts = sw1.Elapsed;
                stat += $"Время расчетов " + str + Environment.NewLine;
                stat += $"{ts.Minutes:00}:{ts.Seconds:00}:{ts.Milliseconds / 10:00}" + Environment.NewLine;
                stat += Environment.NewLine;
            }
            if (_phi)
            {
                kk = 0;
                s2 = new ObservableCollection<GeomSection>();
                var sw2 = Stopwatch.StartNew();
                foreach (GeomSection item in slices.ToList())
                {
                    if (token.IsCancellationRequested)
                        break;
                    // Same as the cohesion pass but reducing phi only; here the whole chain is
                    // also attached as the clone's ReducedList.
                    ss = CalcReduced(item, false, _phi, false, _step_cci, _step_phi, _step_yyi, _MaxCount, counter, token);
                    if (ss.Count > 0)
                    {
                        var item2 = ss[ss.Count - 1].Clone();
                        item2.id = item.id;
                        item2.ReducedList = ss;
                        s2.Add(item2);
                        item2.Method = GetTitle(item2); str = GetTitle(item2);
                        slices[kk].ReducedList.Add(item2);
                        kk++;
                    }
                    CalcCurrCount++;
                }
                Collect.Add(s2);
                counter++;
                sw2.Stop();
                TimeSpan ts = sw2.Elapsed;
                stat += $"Время расчетов " + str + Environment.NewLine;
                stat += $"{ts.Minutes:00}:{ts.Seconds:00}:{ts.Milliseconds / 10:00}" + Environment.NewLine;
                stat += Environment.NewLine;
            }
            // Runs only when both flags are set, and reduces cohesion and friction together at
            // each step.
            if (_cci) if (_phi)
                {
                    kk = 0;
                    s2 = new ObservableCollection<GeomSection>();
                    var sw3 = Stopwatch.StartNew();
                    foreach (GeomSection item in slices.ToList())
                    {
                        if (token.IsCancellationRequested)
                            break;
                        ss = CalcReduced(item, _cci, _phi, false, _step_cci, _step_phi, _step_yyi, _MaxCount, counter, token);

                        if (ss.Count > 0)
                        {
                            var item2 = ss[ss.Count - 1].Clone();
                            item2.id = item.id;
                            item2.ReducedList = ss;
                            s2.Add(item2);
                            item2.Method = GetTitle(item2); str = GetTitle(item2);
                            slices[kk].ReducedList.Add(item2);
                            kk++;
                        }

                        CalcCurrCount++;
                    }
                    Collect.Add(s2);
                    counter++;
                    sw3.Stop();
                    TimeSpan ts = sw3.Elapsed;
                    stat += $"Время расчетов " + str + Environment.NewLine;
                    stat += $"{ts.Minutes:00}:{ts.Seconds:00}:{ts.Milliseconds / 10:00}" + Environment.NewLine;

                    stat += Environment.NewLine;
                }
            // Slot 0 is replaced by the filtered input only when the previous slot 0 had more than
            // one entry; slot 1 always is.
            CollectGeomSett = Collect;
            if (CollectGeomSett[0].Count > 1) CollectGeomSett[0] = slices;
            CollectGeomSett[1] = slices;
            GeomSett = slices;
            timer.Stop();
            TimeSpan ts2 = timer.Elapsed;
            msg += $"Всего время расчетов" + Environment.NewLine;
            msg += $"{ts2.Minutes:00}:{ts2.Seconds:00}:{ts2.Milliseconds / 10:00}" + Environment.NewLine;
            msg += Environment.NewLine + stat;
        }
        /// <summary>
        /// Reduces strength step by step for one circle and returns the chain of sections, starting
        /// with the unreduced one. The k-th step divides the original slice values, not the
        /// previous step's, by 1 + k·|Val_Step|. The chain stops at the first step where a slice
        /// falls below a floor (not added), Kf is invalid (not added) or Kf drops below 1 (added),
        /// or after N − 1 steps. An invalid starting Kf returns an empty list.
        /// </summary>
        public ObservableCollection<GeomSection> CalcReduced(GeomSection gs, bool _cci, bool _phi, bool _yyi, double _step_cci, double _step_phi, double _step_yyi, int N, int kk, System.Threading.CancellationToken token)
        {
            string str;
            ObservableCollection<GeomSection> sections = new ObservableCollection<GeomSection>();
            double kf = gs.Kf;
            var method_int = gs.Method_int;
            var method = gs.Method;
            // The section is resliced with _calctype 1 so the slice list is kept. The stored Kf and
            // method are then restored, because reslicing picks the minimum over all methods again.
            gs = GetSlices(gs.radius, gs.Center.SectionPoint, gs.id, out str, gs.BoolCi, gs.BoolPhi, gs.BoolYi, 1, 0);
            gs.Kf = kf;
            gs.Method_int = method_int;
            gs.Method = method;

            gs.BoolCi = _cci;
            gs.BoolPhi = _phi;
            gs.BoolYi = _yyi;
            gs.Kred = 1;
            // The starting Kf must be finite and at least 0.01 for any chain to be built.
            if (!Double.IsNaN(gs.Kf) && gs.Kf > 0 && gs.Kf != Double.NaN && gs.Kf != Double.PositiveInfinity && gs.Kf != Double.NegativeInfinity && gs.Kf>= 0.01)
            {
                sections.Add(gs);
                var avg_ci = gs.SliceList.Select(item => item.ci).Average();
                var avg_phi = gs.SliceList.Select(item => item.phi).Average();
                var avg_yi = gs.SliceList.Select(item => item.yi).Average();
                double dStep = Math.Abs(Val_Step);
                double dValue = 1 + dStep;
                for (int i = 0; i < N - 1; i++)
                {
                    // Each step works on a clone whose slices are fresh clones of the unreduced
                    // slices, so dividing them leaves gs untouched.
                    GeomSection item = gs.Clone();
                    item.id = i + 1;
                    item.PointX = gs.PointX;
                    item.PointY = gs.PointY;
                    item.Center = gs.Center;
                    item.Intersect1 = gs.Intersect1;
                    item.Intersect2 = gs.Intersect2;
                    item.radius = gs.radius;
                    item.Kf = gs.Kf;
                    item.BoolPhi = _phi;
                    item.BoolCi = _cci;
                    item.BoolYi = _yyi;
                    item.ListMethods = gs.ListMethods.ToList();
                    item.Method = gs.Method;
                    item.Method_int = gs.Method_int;
                    bool lst = false;
                    ObservableCollection<GeomSlice> sl = new ObservableCollection<GeomSlice>();
                    for (int l = 0; l < gs.SliceList.Count; l++)
                    {
                        sl.Add(gs.SliceList[l].Clone());
                    }
                    item.SliceList = sl;
                    // For Val_Step 0.1 and ci 20, step one gives 20 / 1.1 ≈ 18.18 and step two 20
                    // / 1.2 ≈ 16.67. The floor test covers all three values whatever is reduced,
                    // so a slice whose phi already starts below min_phi ends the chain at the
                    // first step.
                    foreach (var sli in item.SliceList)
                    {
                        var sli2 = sli;
                        if (_yyi)
                            sli2.yi = sli2.yi / dValue;
                        if (_phi)
                            sli2.phi = sli2.phi / dValue;
                        if (_cci)
                            sli2.ci = sli2.ci / dValue;
                        if (sli2.ci < min_cci || sli2.phi < min_phi || sli2.yi < min_yyi)
                        { lst = true; break; }
                    }

                    double avg_phi_ = item.SliceList.Select(itm => itm.phi).Average();
                    double avg_ci_ = item.SliceList.Select(itm => itm.ci).Average();

                    item.avg_ci = avg_ci_;
                    item.avg_phi = avg_phi_;
                    item.Kred = dValue;
                    if (lst)
                    {
                        item.SliceList = new ObservableCollection<GeomSlice>();
                        break;
                    }
                    // The step is rescored only with the method that was chosen for the unreduced
                    // circle.
                    item.Kf = Calc(item, item.Method_int);
                    if (Double.IsNaN(item.Kf) || item.Kf < 0.01 || item.Kf == Double.NaN || item.Kf == Double.PositiveInfinity || item.Kf == Double.NegativeInfinity)
                    {
                        item.SliceList = new ObservableCollection<GeomSlice>();
                        break;
                    }
                    if (item.Kf < 0)
                    {
                        item.SliceList = new ObservableCollection<GeomSlice>();
                        break;
                    }

                    sections.Add(item);
                    // A Kf below 1 is kept as the final element, so the chain shows where the
                    // circle first drops below 1.
                    if (item.Kf < 1)
                    {
                        item.SliceList = new ObservableCollection<GeomSlice>();
                        break;
                    }
                    // Stored steps carry no slices, and gs loses its slices after the loop, so the
                    // returned chain holds only summary values.
                    item.SliceList = new ObservableCollection<GeomSlice>();
                    dValue += dStep;
                }
                gs.SliceList = new ObservableCollection<GeomSlice>();
            }
            else
            {
                return new ObservableCollection<GeomSection>();
            }

            return sections;
        }
        /// <summary>
        /// Maps the soil key to its index with GetSoil(string); an unknown key gives −1, which the
        /// int overload passes to GetSoilTypes as any layer carrying CHR_IC.
        /// </summary>
        public List<SoilLayer> GetValues(List<SoilLayer> soilLayers, string type, string mnemo, out double avg, out double sigma)
        {
            avg = 0;
            sigma = 0;

            int TypeInt = GetSoil(type);
            List<SoilLayer> ls = GetValues(soilLayers, TypeInt, mnemo, out avg, out sigma);
            return ls;
        }
        /// <summary>
        /// Collects the layers of one soil type that hold a property whose mnemonic matches mnemo
        /// after the first underscore, so CHR_C and PRM_C both match "CHR_C". Each match sets the
        /// layer's value and adds the layer to the result; avg and sigma come from all matched
        /// values and stay 0 when none match. A mnemonic without an underscore is compared whole,
        /// since IndexOf returns −1.
        /// </summary>
        public List<SoilLayer> GetValues(List<SoilLayer> soilLayers, int type, string mnemo, out double avg, out double sigma)
        {
            avg = 0;
            sigma = 0;
            List<double> values = new List<double>();
            string mneric = mnemo.Substring(mnemo.IndexOf('_') + 1).ToString();
            List<SoilLayer> slWI = new List<SoilLayer>();
            List<SoilLayer> ls = GetSoilTypes(soilLayers, type);
            for (int i = 0; i < ls.Count; i++)
            {
                for (int j = 0; j < ls[i].values.Count; j++)
                {
                    string mn = ls[i].values[j].mnemo;
                    string mneric2 = mn.Substring(mn.IndexOf('_') + 1).ToString();

                    if (mneric2 == mneric)
                    {
                        SoilLayer layer = ls[i];
                        layer.value = ls[i].values[j].value;
                        slWI.Add(layer);
                        values.Add(ls[i].values[j].value);
                    }
                }
            }
            if (values.Count > 0)
            {
                avg = values.Average();
                sigma = Sigma(values.ToArray());
            }
            return slWI;
        }
        /// <summary>
        /// Only type 1 replaces values; any other type returns the input list itself.
        /// </summary>
        public List<SoilLayer> SetValues(List<SoilLayer> soilLayers, int type, double sigmaX = 0)
        {
            if (type == 1)
                return SetValues(soilLayers, sigmaX);
            return soilLayers;
        }
        /// <summary>
        /// Returns clones of the layers in which each soil's gamma, c and phi are replaced by that
        /// soil's average. First an 18-row table is built, row i·3 + l holding soil i and property
        /// l with its rounded average and deviation; then every clone value whose soil name and
        /// mnemonic suffix match is set from column 2 of that row. For soil 2 and CHR_PHI (l = 2)
        /// that is row 8.
        /// </summary>
        public List<SoilLayer> SetValues(List<SoilLayer> soilLayers, double sigmaX = 0)
        {

            var mnemoCollection = new[]
            {
                "CHR_GAMMA",

                "CHR_C",

                "CHR_PHI"
            };

            DataTable soilTable = new DataTable();

            DataColumn col = new DataColumn();

            // Columns 0 and 1 hold the soil and property names, column 2 the average and column 3
            // the deviation.
            for (int i = 0, total = 4; i < total; ++i)
            { 
                if(i<2) col = new DataColumn($"col{i}", typeof(string));

                else col = new DataColumn($"col{i}", typeof(double));

                col.ReadOnly = true;
                
                soilTable.Columns.Add(col);
            }
            List<SoilLayer> cCopyLayer =  soilLayers.Select(itm => itm.Clone()).ToList();
            for (int i = 0; i < 6; i++)
            {
                for (int j = 0; j < mnemoCollection.Length; ++j)
                {
                    DataRow row = soilTable.NewRow();
                    var sl = GetSoilTypes(cCopyLayer, i);

                    double avg = 0, sigma = 0;
                    GetValues(sl, i, mnemoCollection[j], out avg, out sigma);

                    // Rows are labelled with translated names from App.Dict, and the average and
                    // deviation are rounded to three places.
                    row[0] = App.Dict.GetValue(GetSoil(i)).ToString();
                    row[1] = App.Dict.GetValue(mnemoCollection[j]).ToString();
                    row[2] = Math.Round(avg, 3);
                    row[3] = Math.Round(sigma, 3);
                    
                    soilTable.Rows.Add(row);
                }
            }
            SoilData = soilTable;
            for (int i = 0; i < 6; i++)
            {


                for (int j = 0; j < cCopyLayer.Count; j++)
                {
                    for (int k = 0; k < cCopyLayer[j].values.Count; k++)
                    {
                        for (int l = 0; l < mnemoCollection.Length; l++)
                        {
                            string mn = cCopyLayer[j].values[k].mnemo;
                            string mneric = mn.Substring(mn.IndexOf('_') + 1).ToString();
                            string mnc = mnemoCollection[l].Substring(mnemoCollection[l].IndexOf('_') + 1).ToString();

                            // Matching compares the layer's soil with the translated name of type
                            // i and the mnemonic suffix, so values stored under CHR_ and PRM_
                            // forms are both replaced.
                            if (cCopyLayer[j].soil == App.Dict.GetValue(GetSoil(i)).ToString() && mneric == mnc)
                            {
                                cCopyLayer[j].values[k].value = Convert.ToDouble(soilTable.Rows[i * 3 + l][2]);
                            }
                        }
                    }
                }
            }
            return cCopyLayer;
        }
        /// <summary>
        /// Sample standard deviation with n − 1. For 2, 4, 6 the mean is 4, the squared deviations
        /// sum to 8, 8 / 2 = 4 and the result is 2. A single value gives 0 / 0, which is NaN.
        /// </summary>
        private double Sigma(double[] val)
        {

            double avg = val.Average();

            double summ = 0;
            for (int i = 0; i < val.Length; i++)
            {
                summ += Math.Pow(val[i] - avg, 2);

            }

            summ = Math.Sqrt(summ / (val.Length - 1));

            return summ;

        }

        /// <summary>
        /// Returns the layers whose CHR_IC value falls into soil class type; −1 accepts any layer
        /// with CHR_IC. A layer is added once per matching CHR_IC entry, and layers without values
        /// are skipped.
        /// </summary>
        public List<SoilLayer> GetSoilTypes(List<SoilLayer> soilLayers, int type)
        {
            List<SoilLayer> cCopyLayer = soilLayers.Select(itm=>itm).ToList();
            List<SoilLayer> soTypes = new List<SoilLayer>();
            for (int i = 0; i < cCopyLayer.Count; i++)
            {
                if (cCopyLayer[i].values.Count > 0)
                {

                    for (int j = 0; j < cCopyLayer[i].values.Count; j++)
                    {
                        if (type == -1 && cCopyLayer[i].values[j].mnemo == "CHR_IC")
                            soTypes.Add(cCopyLayer[i]);
                        if (type >= 0 && cCopyLayer[i].values[j].mnemo == "CHR_IC" && GetSoil(cCopyLayer[i].values[j].value) == GetSoil(type))
                            soTypes.Add(cCopyLayer[i]);
                    }
                }
            }
            return soTypes;
        }
       /// <summary>
       /// Classifies a CHR_IC value by fixed thresholds, each range open below and closed above;
       /// 2.7 gives ST_SILT_MIXTURE and exactly 1.31 gives ST_DENSE_TO_GRAVELLY_SAND. NaN fails
       /// every comparison and reaches the last return.
       /// </summary>
       private string GetSoil(double val)
        {
            if (val > 3.6)
                return "ST_SOIL_TO_CLAY_ELASTIC";
            if (val > 2.95 && val <= 3.6)
                return "ST_CLAY";

            if (val > 2.6 && val <= 2.95)
                return "ST_SILT_MIXTURE";

            if (val > 2.05 && val <= 2.6)
                return "ST_SAND_MIXTURE";

            if (val > 1.31 && val <= 2.05)
                return "ST_SAND";

            if (val <= 1.31)
                return "ST_DENSE_TO_GRAVELLY_SAND";

            return "ST_DENSE_TO_GRAVELLY_SAND";
        }
        /// <summary>
        /// Indexes 0 to 5 map in the same order as the thresholds, from ST_SOIL_TO_CLAY_ELASTIC
        /// down to ST_DENSE_TO_GRAVELLY_SAND; any other index throws IndexOutOfRangeException.
        /// </summary>
        public string GetSoil(int val)
        {
            string[] soilTypes = new string[] { "ST_SOIL_TO_CLAY_ELASTIC", "ST_CLAY", "ST_SILT_MIXTURE", "ST_SAND_MIXTURE", "ST_SAND", "ST_DENSE_TO_GRAVELLY_SAND" };
            return soilTypes[val];
        }

        /// <summary>
        /// Inverse of GetSoil(int); an unknown key gives −1.
        /// </summary>
        public int GetSoil(string val)
        {
            string[] soilTypes = new string[] { "ST_SOIL_TO_CLAY_ELASTIC", "ST_CLAY", "ST_SILT_MIXTURE", "ST_SAND_MIXTURE", "ST_SAND", "ST_DENSE_TO_GRAVELLY_SAND" };
            for (int i = 0; i < soilTypes.Length; i++)
            {
                if (val == soilTypes[i])
                    return i;
            }
            return -1;
        }
        /// <summary>
        /// Writes one line per point, X and Y separated by a tab and each line ended by CR LF, puts
        /// the text on the clipboard and returns it. Numbers use the current culture's format.
        /// </summary>
        public string GetClipBoard(List<System.Windows.Point> list_pp)
        {
            string listCoordinatesEx = "";
            for (int i = 0; i < list_pp.Count; i++)
            {
                listCoordinatesEx += list_pp[i].X + "\t" + list_pp[i].Y + "\r\n";
            }
            System.Windows.Clipboard.SetText(listCoordinatesEx);
            return listCoordinatesEx;
        }
        /// <summary>
        /// Same format with one value per line; the text is not returned.
        /// </summary>
        public void GetClipBoard(List<double> list_pp)
        {
            string listCoordinatesEx = "";
            for (int i = 0; i < list_pp.Count; i++)
            {
                listCoordinatesEx += list_pp[i].ToString() + "\r\n";
            }
            System.Windows.Clipboard.SetText(listCoordinatesEx);
        }
        /// <summary>
        /// Builds and scores one circle with the given centre and radius. It finds the two profile
        /// crossings, rejects circles outside the bounds or touching the failure area, clips the
        /// closed profile by a 32-gon, cuts the result into vertical slices and fills each slice's
        /// geometry, soil values and forces. With reduced 0 each checked method is run and the
        /// lowest valid value becomes Kf; otherwise the section is returned unscored. Any failure
        /// returns an empty GeomSection with a message in str.
        /// </summary>
        public GeomSection GetSlices(double radius, System.Windows.Point center, int k, out string str, bool _cci = false, bool _phi = false, bool _yyi = false, double _calctype = 0, double reduced = 0)
        {
            str = "";

            //Находим размер сетки по x & y, соблюдая пропорции.
            center = new System.Windows.Point(center.X, center.Y);
            double k1 = vis.graphHeight / vis.graphWidth;
            int NodesCount = vis.VisData.Resolution;
            int Breaks = Convert.ToInt32(Math.Round(Math.Sqrt(NodesCount / k1)));
            int gridHeight = Convert.ToInt32(Math.Round(Breaks * k1));
            System.Windows.Point point_left = new System.Windows.Point();
            System.Windows.Point point_right = new System.Windows.Point();
            List<System.Windows.Point> Intersects = new List<System.Windows.Point>();

            //Определяем точки пересечения круглоцилиндрической поверхности с линиями рельефа.
            List<System.Windows.Point> tmpslope = slope_points.Select(itm => itm).ToList();
            // variant becomes 1 when the crossings were swapped, and then slice_theta is called
            // with −1.
            int variant = 0;
            int m = Intersect(center, radius, tmpslope, ref Intersects);
            System.Windows.Point t = new System.Windows.Point();
            if (m == 0)
            {
                if (Intersects[1].X < Intersects[0].X)
                {
                    t = Intersects[1];
                    Intersects[1] = Intersects[0];
                    Intersects[0] = t;
                    variant = 1;
                }
                point_left = Intersects[0];
                point_right = Intersects[1];
            }

            // F and A are appended after the crossings are found, so the closing edges take part
            // only in the polygon clipping below.
            tmpslope.Add(F); tmpslope.Add(A);
            GeomSection GeomSet = new GeomSection();
            // Same admission test as CalcSlopes; when no crossings were found both X values are 0
            // here.
            if (point_left.X >= x_min && point_right.X <= x_max && (center.Y - radius) >= y_min)
            {
                var len_slope1 = System.Windows.Point.Subtract(SlopePoint1.SectionPoint, center).Length;
                var len_slope2 = System.Windows.Point.Subtract(SlopePoint2.SectionPoint, center).Length;

                // Any overlap between the circle and the failure area rejects the circle.
                // convexhull is the raw point list, put into angle order by OrderClockwise.
                var points_smoothing = vis.failure_area.points.Select(p => new System.Windows.Point(p.X, p.Y + vis.VisData.NullPointZ)).ToList();
                var convexhull = points_smoothing;
                var circle = Circle2Polygon(center, radius, 32);
                var listIntersection = GetIntersectionOfPolygons(circle, OrderClockwise(convexhull), 1);
                if (listIntersection.Count > 0)
                {
                    str = "Пересекает зону без данных";
                    return new GeomSection();
                }

                GeomSet.radius = radius;
                var PointLeft = point_left;

                // Xi is the sliding mass: the closed profile clipped by the 32-gon, taken from the
                // first figure of the combined geometry.
                var Xi = GetIntersectionOfPolygons(tmpslope, Circle2Polygon(center, radius, 32), 1);
                if (Xi.Count < 2) { str = "Нет пересечений"; return new GeomSection(); }
                int N1 = SectionCount;
                // Without a fixed count, N1 is |Ceiling(wi2 / (0.1·radius))|. wi2 is negative
                // because point_left lies left of point_right, so Ceiling rounds toward zero: a
                // chord of 21 and radius 25 give −8.4, then −8, then 8 slices.
                if (!bool_Section)
                {
                    double min_x, max_x, min_y, max_y;
                    MinMax(Xi, out min_x, out max_x, out min_y, out max_y);

                    var wi2 = (point_left.X - point_right.X);

                    N1 = Math.Abs(Convert.ToInt32(Math.Ceiling(wi2 / (0.1 * radius))));
                }
                bool success = true;
                // All slices share one width; a chord of 20 with 8 slices gives 2.5.
                double lng = Slice_width(point_left.X, point_right.X, N1);
                // Strips start at the left edge of Xi's bounding box and span its full height; any
                // strip whose clip has fewer than three points fails the whole circle.
                List<List<System.Windows.Point>> SliceList = Slices(Xi, N1, lng, 1, out success);
                if (!success)
                {
                    str = "Ошибка при построении отсеков";
                    return new GeomSection();
                }

                List<double> X = new List<double>();
                List<double> Y_top = new List<double>();
                List<double> Y_bottom = new List<double>();

                // X holds N1 + 1 boundaries from point_left.X and Y_bottom the arc heights under
                // them; one more value, point_right.Y, is appended to Y_bottom. xx keeps the
                // boundaries for the Spencer and Morgenstern–Price routines.
                X = Slice_x_axis(point_left.X, point_right.X, N1);
                Y_bottom = Side_bottom(X, center.X, center.Y, radius);
                Y_top.Add(point_right.Y);
                Y_bottom.Add(point_right.Y);
                xx = X.ToArray();




                // Base angles in radians, from each slice's mid-base point relative to the centre.
                List<double> theta = slice_theta(X, Y_bottom, center.X, center.Y, N1, 1);
                if (variant == 1)
                    theta = slice_theta(X, Y_bottom, center.X, center.Y, N1, -1);



                int counter = 0;
                ObservableCollection<GeomSlice> collGS = new ObservableCollection<GeomSlice>();
                foreach (List<System.Windows.Point> p in SliceList)
                {
                    if (p.Count < 1)
                    {
                        str = "Ошибка при просмотре отсеков";
                        return new GeomSection();
                    }
                    // Index counter + 1 in X and Y_bottom is the slice's right boundary, which is
                    // why both lists hold more than N1 entries.
                    var start_point = new System.Windows.Point(X[counter], Y_bottom[counter]);

                    GeomSlice gss = new GeomSlice();
                    double min_x, max_x, min_y, max_y;
                    MinMax(Xi, out min_x, out max_x, out min_y, out max_y);
                    double tmin_x, tmax_x, tmin_y, tmax_y;
                    MinMax(p, out tmin_x, out tmax_x, out tmin_y, out tmax_y);
                    // Cells are prefiltered to Xi's bounding box widened by 1; GetLayers filters
                    // them again to the slice's own box.
                    List<SoilLayer> lsCubes = layers.Where(lay => lay.center.X >= min_x - 1 && lay.center.X <= max_x + 1 && lay.center.Y + vis.VisData.NullPointZ >= min_y - 1 && lay.center.Y + vis.VisData.NullPointZ <= max_y + 1).ToList();
                    gss.id = counter + 1;
                    gss.pos_x = Math.Round(X[counter], round);
                    // top is the highest point of the clipped slice and bottom the arc height at
                    // its left boundary; hi below is their difference.
                    gss.top = Math.Round(tmax_y, round);
                    gss.bottom = Math.Round(Y_bottom[counter], round);
                    gss.width = Math.Round(lng, round);
                    // li is the straight length of this slice's base, from its start point to the
                    // next boundary point.
                    gss.li = Math.Round(System.Windows.Point.Subtract(new System.Windows.Point(X[counter + 1], Y_bottom[counter + 1]), start_point).Length, round);

                    gss.hi = Math.Round(Math.Abs(gss.top - gss.bottom), round);

                    double area;
                    double plot_wi = 0, plot_phi = 0, plot_ci = 0, plot_yi = 0, sum_area = 0;
                    bool wt, ok;
                    // GetLayers reports the friction and cohesion of the first overlapping cell in
                    // its order and the mean unit weight; ok is false when no cell overlaps the
                    // slice.
                    gss.layers = GetLayers(p, lsCubes, out plot_wi, out plot_phi, out plot_ci, out plot_yi, out sum_area, out wt, out ok);
                    if (!ok) { str = "Ошибка при просмотре слоев"; return new GeomSection(); }
                    area = SignedPolygonArea(p);
                    var addarea = sum_area;

                    gss.phi = Math.Round(plot_phi, round);
                    // The weight is the slice area times the mean unit weight, taken before any
                    // reduction of yi.
                    gss.wi = Math.Round(area * plot_yi, round);
                    gss.ci = Math.Round(plot_ci, round);
                    gss.yi = Math.Round(plot_yi, round);
                    // A divisor applies only to the flagged values; the total GeomSet.wi below
                    // uses the possibly reduced yi.
                    if (_phi)
                        gss.phi = Math.Round(plot_phi / reduced, round);
                    if (_cci)
                        gss.ci = Math.Round(plot_ci / reduced, round);
                    if (_yyi)
                        gss.yi = Math.Round(plot_yi / reduced, round);

                    GeomSet.wi += (area * gss.yi);

                    gss.theta = Math.Round(theta[counter], round);

                    // Normal and tangential components of the weight on the base; Fxi and Fyi get
                    // the same two values.
                    gss.Ni = Math.Round(gss.wi * Math.Cos(theta[counter]), round);
                    gss.Ti = Math.Round(gss.wi * Math.Sin(theta[counter]), round);
                    gss.Ei = 0;
                    gss.betta = 1; // расчетное предположение;
                    gss.Fxi = Math.Round(gss.wi * Math.Cos(theta[counter]), round);
                    gss.Fyi = Math.Round(gss.wi * Math.Sin(theta[counter]), round);
                    // FindCentroid appends the first vertex to p, so gss.Points holds the slice
                    // with its closing vertex repeated.
                    gss.M = FindCentroid(p);
                    // ri is the lever arm from the centre to the slice centroid, and ffi is that
                    // length times cos θ.
                    gss.ri = Math.Round(System.Windows.Point.Subtract(center, gss.M).Length, round);
                    gss.ffi = Math.Round(System.Windows.Point.Subtract(center, gss.M).Length * Math.Cos(theta[counter]), round);
                    gss.Points = p;
                    gss.LayerCount = gss.layers.Count;
                    collGS.Add(gss);
                    PointLeft = start_point;
                    counter++;
                }
                GeomSet.SliceList = collGS;
                GeomSet.id = k + 1;
                GeomSet.BoolCi = _cci;
                GeomSet.BoolPhi = _phi;
                GeomSet.BoolYi = _yyi;
                GeomSet.Points = Xi;
                GridPoint gp1 = new GridPoint();
                gp1.SectionPoint = point_left;
                gp1.GraphPoint = vis.Plan2Graph(point_left);
                GridPoint gp2 = new GridPoint();
                gp2.SectionPoint = point_right;
                gp2.GraphPoint = vis.Plan2Graph(point_right);
                GeomSet.Intersect1 = gp1;
                GeomSet.Intersect2 = gp2;
                GridPoint gp3 = new GridPoint();
                gp3.SectionPoint = center;
                gp3.GraphPoint = vis.Plan2Graph(center);
                GeomSet.Center = gp3;
                // PointY is reported relative to NullPointZ, rounded to two places.
                GeomSet.PointX = Math.Round(GeomSet.Center.SectionPoint.X, 2);
                GeomSet.PointY = Math.Round(GeomSet.Center.SectionPoint.Y- vis.VisData.NullPointZ, 2);
                // reduced 0 scores the circle; any other value returns it unscored with its slices
                // kept.
                if (reduced == 0)
                {
                    List<SlopeCalcMethod> s = new List<SlopeCalcMethod>();

                    for (int i = 1; i < SelectedMethods.Count; i++)
                        if (SelectedMethods[i].IsChecked)
                        {
                            SlopeCalcMethod slm = new SlopeCalcMethod();
                            // Values are taken as absolute; those that are non-finite or below
                            // 0.01 are discarded, so a method without a usable result does not
                            // compete.
                            slm.value = Math.Abs(Calc(GeomSet, i - 1));
                            slm.name = listMethods[i - 1];
                            slm.id = i - 1;
                            if (!Double.IsNaN(slm.value) && slm.value != Double.PositiveInfinity && slm.value != Double.NegativeInfinity && slm.value >= 0.01 && slm.value != Double.NaN) 
                                s.Add(slm);
                        }

                    GeomSet.SliceCount = N1;
                    // _calctype 0 drops the slices after scoring; CalcReduced passes 1 to keep
                    // them.
                    if (_calctype == 0)
                        GeomSet.SliceList = new ObservableCollection<GeomSlice>();

                    if (s.Count < 1)
                    {
                        str = "Все выбранные методы получили некорректное значение";
                        return new GeomSection();
                    }
                    // Kf and Method are the lowest value among the valid methods, and ListMethods
                    // keeps all of them in ascending order.
                    GeomSet.ListMethods = s.OrderBy(item => item.value).ToList();
                    var smetod = s.OrderBy(item => item.value).FirstOrDefault();
                    GeomSet.Kf = smetod.value;
                    GeomSet.Method_int = smetod.id;
                    GeomSet.Method = smetod.name;
                    if (!Double.IsNaN(GeomSet.Kf) && GeomSet.Kf >= 0.01 && GeomSet.Kf != Double.NaN && GeomSet.Kf != Double.PositiveInfinity && GeomSet.Kf != Double.NegativeInfinity)
                    {
                        // The id set to k + 1 above is replaced by k on the UI thread before
                        // returning.
                        System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            GeomSet.id = k;
                        }));
                        return GeomSet;
                    }

                    str = "Ошибка вычисления коэффициента устойчивости";
                    return new GeomSection();
                }
                else return GeomSet;
            }
            str = "Ошибка выхода за пределы диапазона";
            return new GeomSection();
        }
        /// <summary>
        /// Draws the accepted circle as a closed outline from the centre to the left crossing,
        /// along an arc to the right crossing and back to the centre, plus a small cross at the
        /// centre and a boxed label with Kf rounded to two places. Z-indices 15 to 17 keep the
        /// label above its box and both above the outline.
        /// </summary>
        private void DrawCircle(GeomSection gs)
        {
            canv.Children.Remove(Drawed_Cirle);
            canv.Children.Remove(x_mark);
            canv.Children.Remove(tb_path);
            canv.Children.Remove(radius_tb);
            ArcSegment arc1 = new ArcSegment();
            if (gs != null)
            {
                // The arc radius in canvas units is the section radius times vis._sc2; the arc
                // uses ArcSegment's default small, counterclockwise sweep.
                double diam = gs.radius * vis._sc2;

                arc1.Size = new Size(diam, diam);
                arc1.Point = vis.Plan2Graph(gs.Intersect2.SectionPoint);
                PathFigure pf = new PathFigure();
                pf.StartPoint = vis.Plan2Graph(gs.Center.SectionPoint);

                LineSegment l1 = new LineSegment(vis.Plan2Graph(gs.Intersect1.SectionPoint), true);
                LineSegment l2 = new LineSegment(vis.Plan2Graph(gs.Center.SectionPoint), true);

                pf.Segments.Add(l1);
                pf.Segments.Add(arc1);
                pf.Segments.Add(l2);
                PathGeometry cone = new PathGeometry();
                cone.Figures.Add(pf);
                GridPoint gpoint = gs.Center;
                Drawed_Cirle = new Path()
                {
                    Data = cone,
                    StrokeThickness = 1,
                    Stroke = new SolidColorBrush(Colors.Black),
                    Opacity = 1,
                    Fill = new SolidColorBrush()
                };
                Drawed_Cirle.SetValue(Panel.ZIndexProperty, 15);
                canv.Children.Add(Drawed_Cirle);

                //находим расположение центра круга
                //целевую точку "ищем" с помощью перекрестья

                //Создаём линии для перекрестья
                LineGeometry line1 = new LineGeometry(new System.Windows.Point(vis.Plan2Graph(gpoint.SectionPoint).X - 2, vis.Plan2Graph(gpoint.SectionPoint).Y - 2), new System.Windows.Point(vis.Plan2Graph(gpoint.SectionPoint).X + 2, vis.Plan2Graph(gpoint.SectionPoint).Y + 2));
                LineGeometry line2 = new LineGeometry(new System.Windows.Point(vis.Plan2Graph(gpoint.SectionPoint).X + 2, vis.Plan2Graph(gpoint.SectionPoint).Y - 2), new System.Windows.Point(vis.Plan2Graph(gpoint.SectionPoint).X - 2, vis.Plan2Graph(gpoint.SectionPoint).Y + 2));
                GeometryGroup gl = new GeometryGroup();
                gl.Children.Add(line1);
                gl.Children.Add(line2);

                x_mark = new Path()
                {
                    Data = gl,
                    Stroke = new SolidColorBrush(Colors.Black),
                    StrokeThickness = 1
                };
                x_mark.SetValue(Panel.ZIndexProperty, 16);
                canv.Children.Add(x_mark);

                radius_tb = new TextBlock();
                radius_tb.Text = Math.Round(gs.Kf, 2).ToString();
                radius_tb.SetValue(Canvas.TopProperty, vis.Plan2Graph(gpoint.SectionPoint).Y - 20);
                radius_tb.SetValue(Canvas.LeftProperty, vis.Plan2Graph(gpoint.SectionPoint).X + 10);
                radius_tb.SetValue(Panel.ZIndexProperty, 17);
                radius_tb.FontSize = 10;

                canv.Children.Add(radius_tb);
                Rect r = new Rect(new System.Windows.Point(vis.Plan2Graph(gpoint.SectionPoint).X + 5, vis.Plan2Graph(gpoint.SectionPoint).Y - 20), new System.Windows.Point((30) + (vis.Plan2Graph(gpoint.SectionPoint).X + 5), 15 + vis.Plan2Graph(gpoint.SectionPoint).Y - (20)));
                RectangleGeometry rg = new RectangleGeometry(r);
                tb_path = new Path
                {
                    Data = rg,
                    Stroke = new SolidColorBrush(Colors.Black),
                    Fill = new SolidColorBrush(Colors.White),
                    StrokeThickness = 1
                };
                tb_path.SetValue(Panel.ZIndexProperty, 16);
                canv.Children.Add(tb_path);
            }
        }
        /// <summary>
        /// Intersects a slice polygon with each soil cell near it, largest centre Y first, and
        /// returns one GeomLayer per positive-area overlap. phi and ci come only from the first
        /// such cell, yi is the plain mean of the overlapping cells' unit weights, and sum_area
        /// adds the overlap areas; cells of gamma 18 and 20 give yi 19. When no cell overlaps, ok
        /// is false and the division uses 1 instead of 0.
        /// </summary>
        private List<GeomLayer> GetLayers(List<System.Windows.Point> lp, List<SoilLayer> grid, out double wi, out double phi, out double ci, out double yi, out double sum_area, out bool wt, out bool ok)
        {
            wi = 0;
            phi = 0;
            ci = 0;
            yi = 0;
            sum_area = 0;
            wt = false;
            ok = true;
            double max_x, min_x, max_y, min_y;
            List<GeomLayer> gl = new List<GeomLayer>();
            MinMax(lp, out min_x, out max_x, out min_y, out max_y);
            int cc = lp.Count;
            List<SoilLayer> lsCubes = grid.Where(p => p.center.X >= min_x - 1 && p.center.X <= max_x + 1 && p.center.Y + vis.VisData.NullPointZ >= min_y - 1 && p.center.Y + vis.VisData.NullPointZ <= max_y + 1).ToList(); //Для ускорения программы брали с запасом по 1 м., т.к. так расставлены кубы в модели

            int ClayerCounter = 0;
            foreach (var cub in lsCubes.OrderByDescending(pnt => pnt.center.Y))
            {
                if(cub.values.Count>0)
                {
                    // Cell outlines are shifted by NullPointZ into section coordinates; cells with
                    // fewer than three vertices are skipped.
                    List<System.Windows.Point> cs = cub.points.Select(x => new System.Windows.Point(x.X, x.Y + vis.VisData.NullPointZ)).ToList();
                    if (cs.Count > 2)
                    {

                        List<System.Windows.Point> iPolyPoints = GetIntersectionOfPolygons(lp, cs, 1);
                    // Only overlaps with more than two points and positive area count.
                    if (iPolyPoints.Count > 2)
                    {
                        var oderPoints = OrderClockwise(iPolyPoints);
                        double area = SignedPolygonArea(oderPoints);
                        if (area > 0)
                        {
                            double val_gamma = 0, val_c = 0, val_phi = 0;
                            foreach (var sf in cub.values)
                            {
                                // CHR_ and PRM_ mnemonics are both read; if a cell holds both, the
                                // one later in its list wins.
                                if (sf.mnemo == "CHR_GAMMA" || sf.mnemo == "PRM_GAMMA") val_gamma = sf.value;
                                if (sf.mnemo == "CHR_C" || sf.mnemo == "PRM_C") val_c = sf.value;
                                if (sf.mnemo == "CHR_PHI" || sf.mnemo == "PRM_PHI") val_phi = sf.value;
                            }
                            sum_area = sum_area + area;
                            if (ClayerCounter == 0)
                            {
                                phi = phi + val_phi;
                                ci = ci + val_c;
                            }                            
                            yi = yi + val_gamma;
                            wi = wi + val_gamma * area;
                            if (cub.water == true)
                            {
                                wi = wi * 1.3;
                            }
                            GeomLayer item = new GeomLayer();
                            item.yi = val_gamma;
                            item.ci = val_c;
                            item.phi = val_phi;
                            item.wi = val_gamma * area;
                            item.soil = cub.soil;
                            // A water cell's own weight in its layer record is gamma × area × 1.3.
                            if (cub.water == true)
                            {
                                item.wi = val_gamma * area * 1.3;
                            }
                            item.area = area;
                            item.id = ClayerCounter + 1;
                            item.points = iPolyPoints;
                            item.X = Math.Round(cub.center.X, 2);
                            item.Y = Math.Round(cub.center.Y, 2);

                            gl.Add(item);
                            ClayerCounter++;
                        }
                    }
                    }
                }
            }
            if (ClayerCounter == 0)
            {
                ClayerCounter = 1;
                ok = false;
            }
            yi = yi / ClayerCounter;
            return gl;
        }
        /// <summary>
        /// Configures a GaussianField from the test places with seed 1337, perfection factor 1 and
        /// 12 histogram bars; the field stays local to the method.
        /// </summary>
        private void Variability()
        {
            TestPlace[] testPlaces = vis.VisData.TestPlaces.ToArray();

            GaussianField gauss = new GaussianField(testPlaces);
            int seedValue = 1337;
            int cRGSeedValue = Convert.ToInt32(seedValue);
            gauss.RandomGeneratorSeed.Set(cRGSeedValue);
            int PerFactor = 1;
            gauss.PerfectionFactor.Set(PerFactor);
            int cHBC = Convert.ToInt32(1);
            gauss.HistogramBarsCount.Set(12 * cHBC);

        }
        public System.Windows.Point midPoint(System.Windows.Point p1, System.Windows.Point p2)
        {
            return new System.Windows.Point((p1.X + p2.X) / 2, (p1.Y + p2.Y) / 2);
        }
        /// <summary>
        /// Samples the ground surface along the section, simplifies it into slope_points, finds the
        /// two ends of the inclined part, selects candidate centres if none exist, sets the
        /// boundary points A to F and rebuilds the cube models. A sweep reads slope_points, A and
        /// F, which this method sets.
        /// </summary>
        public void GetSlope(bool stand = false)
        {
            double k1 = vis.graphHeight / vis.graphWidth;
            int NodesCount = vis.VisData.Resolution;
            if (stand)
            {

                // The stand case uses a square 324-node grid, giving gridWidth 18; otherwise a
                // Resolution of 400 on a graph half as high as it is wide gives sqrt(800) ≈ 28.
                k1 = 1;
                NodesCount = (9 * 9) * 4;
            }
            gridWidth = Convert.ToInt32(Math.Round(Math.Sqrt(NodesCount / k1)));

            System.Windows.Point sp1 = new System.Windows.Point(0, 0);
            System.Windows.Point sp2 = new System.Windows.Point(0, 0);

            double[] H = new double[gridWidth];
            double[] Angles = new double[gridWidth];
            System.Windows.Point[] P = new System.Windows.Point[gridWidth];

            Angles[0] = 180;

            ModelSection plane = new ModelSection(ModelSettings, 0);
            for (int i = 0; i < gridWidth; i++)
            {
                // Sample X runs evenly from 0 to graphWidth; the height is the surface at that
                // section position plus NullPointZ.
                double Xi = i * vis.graphWidth / (gridWidth - 1);
                System.Windows.Point pp = vis.VisData.GetPointOnSection(Xi, plane, true);
                H[i] = vis.VisData.NullPointZ + vis.VisData.GetHeight(pp.X, pp.Y);
                P[i] = new System.Windows.Point(Xi, H[i]);
            }
            slope_points = P.Select(itm => new System.Windows.Point(itm.X, itm.Y)).ToList();
            // The recursive simplification splits at the point farthest from the chord; with this
            // tiny epsilon only nearly collinear points are dropped.
            slope_points = SmoothCurve(slope_points, 0.0000001);


            for (int i = 0; i < gridWidth; i++)
            {
                if (i > 0)
                {
                    double angle = 0;

                    // Segment angles are folded into 0–90° and anything within 13° of horizontal
                    // becomes 0. A segment rising 1 over 2 gives GetAngle 153.43°; |153.43 − 180|
                    // = 26.57 is kept, and folding gives 26.57°.
                    if (H[0] < H[H.Length - 1])
                    {
                        angle = GetAngle(P[i - 1], P[i]);
                        angle = (angle < 0) ? angle + 360 : angle;
                        angle = Math.Abs(angle - 180) < 13 ? 0 : angle;
                        angle = (angle > 90) ? 180 - angle : angle;
                        angle = (angle < 13) ? 0 : angle;
                    }
                    else
                    {
                        angle = GetAngle(P[i], P[i - 1]);
                        angle = (angle < 0) ? angle + 360 : angle;
                        angle = Math.Abs(angle - 180) < 13 ? 0 : angle;
                        angle = (angle > 90) ? 180 - angle : angle;
                        angle = (angle < 13) ? 0 : angle;
                    }
                    Angles[i] = angle;

                    // A zero-to-nonzero change marks SlopePoint1 and the reverse change
                    // SlopePoint2; with several inclined runs the last change of each kind wins.
                    if (Angles[i - 1] == 0 && Angles[i] > 0)
                    {
                        sp1 = P[i - 1];
                        SlopePoint1.SectionPoint = new System.Windows.Point(sp1.X, sp1.Y);
                        SlopePoint1.GraphPoint = vis.Plan2Graph(sp1);
                    }
                    if (Angles[i - 1] > 0 && Angles[i] == 0)
                    {
                        sp2 = P[i];
                        SlopePoint2.SectionPoint = new System.Windows.Point(sp2.X, sp2.Y);
                        SlopePoint2.GraphPoint = vis.Plan2Graph(sp2);
                    }
                }
            }


            GridPoint t = new GridPoint();
            // On a rising profile the swap makes SlopePoint1 the right end of the incline and
            // SlopePoint2 the left, mirroring the falling case where SlopePoint1 is the left end.
            if (P[0].Y < P[P.Length - 1].Y)
            {
                t = SlopePoint1;
                SlopePoint1 = SlopePoint2;
                SlopePoint2 = t;
            }
            double gA = 0, gi = 0;
            for (int i = 0; i < gridWidth; i++)
            {
                if (Angles[i] != 0)
                {
                    gA += Angles[i];
                    gi++;
                }
            }
            double zi = gA / (gi * 1);

            // Centres are chosen only when the list is empty, from nodes outside vis.path3 and
            // inside the box spanned by the slope points.
            if (GeomNodesList.Count < 1)
                GeomNodesList = SetCalcPointsRadius(SlopePoint1.GraphPoint, SlopePoint2.GraphPoint);

            // For a profile falling to the right, A is (0, NullPointZ), B and E are the profile
            // ends, C and D the slope points and F the right end at NullPointZ; the other branch
            // mirrors this. angle is the slope inclination from GetAngle.
            if (P[0].Y > P[P.Length - 1].Y)
            {
                angle = GetAngle(sp1, sp2);
                A.X = 0;
                A.Y = vis.VisData.NullPointZ;
                B.X = P[0].X;
                B.Y = P[0].Y;
                C = SlopePoint1.SectionPoint;
                D = SlopePoint2.SectionPoint;
                E.X = P[P.Length - 1].X;
                E.Y = P[P.Length - 1].Y;
                F.X = P[P.Length - 1].X;
                F.Y = vis.VisData.NullPointZ;

            }
            else
            {
                angle = 180 - GetAngle(sp2, sp1);
                F.X = 0;
                F.Y = vis.VisData.NullPointZ;
                E.X = P[0].X;
                E.Y = P[0].Y;
                C = SlopePoint1.SectionPoint;
                D = SlopePoint2.SectionPoint;
                B.X = P[P.Length - 1].X;
                B.Y = P[P.Length - 1].Y;
                A.X = P[P.Length - 1].X;
                A.Y = vis.VisData.NullPointZ;
            }
            GetGrid(vis.Settings);

        }
        /// <summary>
        /// Calls vis.PrepareModel(true) and, when settings are given, copies the cube models of vis
        /// into ModelInfo; the Model3DGroup is local to the call.
        /// </summary>
        private void GetGrid(GeoModelSettings _ModelSettings)
        {

            vis.PrepareModel(true);
            Model3DGroup modelGroup = new Model3DGroup();
            ModelInfo = new ObservableCollection<GeometryModel3D>();
            if (_ModelSettings != null)
            {
                foreach (GeometryModel3D item in vis.GetCubeModels())
                {
                    ModelInfo.Add(item);
                }
                foreach (GeometryModel3D item in ModelInfo)
                {
                    modelGroup.Children.Add(item);
                }
            }
        }
        /// <summary>
        /// Builds a thin ring band of width 0.02 between radius and radius − w in the XZ plane,
        /// from StartAngle to EndAngle in radians with step 2π/resolution, then rotates the Y axis
        /// onto normal and moves the band to center. AngleBetween returns degrees, as
        /// AxisAngleRotation3D expects. Equal angles give a mesh with only the origin position.
        /// </summary>
        private GeometryModel3D GetModel(double radius, Vector3D normal, Point3D center, int resolution, double StartAngle, double EndAngle)
        {
            GeometryModel3D model = new GeometryModel3D();
            MeshGeometry3D mesh = new MeshGeometry3D();

            mesh.Positions.Add(new Point3D(0, 0, 0));

            double angle = 2 * Math.PI / resolution;
            double w = 0.02;
            if (StartAngle != EndAngle)
            {

                for (double i = StartAngle; i < EndAngle; i = i + angle)
                {
                    mesh.Positions.Add(new Point3D(radius * Math.Cos(i), 0, -radius * Math.Sin(i)));
                    mesh.Positions.Add(new Point3D((radius - w) * Math.Cos(i), 0, -(radius - w) * Math.Sin(i)));

                }
                for (int i = 3; i < mesh.Positions.Count; i++)
                {
                    mesh.TriangleIndices.Add(i - 3);
                    mesh.TriangleIndices.Add(i - 1);
                    mesh.TriangleIndices.Add(i - 2);

                    mesh.TriangleIndices.Add(i - 1);
                    mesh.TriangleIndices.Add(i);
                    mesh.TriangleIndices.Add(i - 2);

                }
            }
            model.Geometry = mesh;

            Transform3DGroup transform = new Transform3DGroup();

            Vector3D o = new Vector3D(0, 1, 0);
            normal.Normalize();
            // получаем вектор перпендикуляра двух векторов
            Vector3D axis = Vector3D.CrossProduct(o, normal);
            // угол между векторами
            double angle2 = Vector3D.AngleBetween(o, normal);
            transform.Children.Add(new RotateTransform3D(new AxisAngleRotation3D(axis, angle2)));
            transform.Children.Add(new TranslateTransform3D(new Vector3D(center.X, center.Y, center.Z)));
            model.Transform = transform;

            return model;

        }
        /// <summary>
        /// Builds one cylinder mesh per cylinder of a new TPCylinderSet at the given radius,
        /// coloured by CylColor, and replaces the viewport's children with the resulting model.
        /// </summary>
        public void Scene3D(Viewport3D pViewport, double radius)
        {
            ModelVisual3D pModelVisual3D = new ModelVisual3D();

            Model3DGroup pModel3DGroup = new Model3DGroup();

            TPCylinderSet cylinderSet = new TPCylinderSet();
            foreach (TPCylinder cylinder in cylinderSet.CylinderSet)
            {
                var pMeshGeometry3D = new MeshGeometry3D();

                GeoUtils.AddCylinder(pMeshGeometry3D, cylinder.EndPoint, cylinder.Axis, radius, 6);
                var pGeometryModel3D = new GeometryModel3D(pMeshGeometry3D, new DiffuseMaterial(new SolidColorBrush(cylinder.CylColor)));
                pModel3DGroup.Children.Add(pGeometryModel3D);
            }

            pModelVisual3D.Content = pModel3DGroup;
            pViewport.Children.Clear();
            pViewport.Children.Add(pModelVisual3D);
        }
        /// <summary>
        /// Shoelace area by trapezoids, returned as an absolute value. For (0,0), (1,0), (1,1),
        /// (0,1) the terms are 0, 0, −1 and 0, giving 1. An empty list gives 0.
        /// </summary>
        public double SignedPolygonArea(List<System.Windows.Point> ps)
        {
            int n = ps.Count;
            double sum = 0.0f;
            if (ps.Count > 0)
            {
                List<System.Windows.Point> todd = ps.ToList();
                todd.Add(ps[0]);
                for (int i = 0; i < n; ++i)
                    sum += ((todd[i + 1].X - todd[i].X) * (todd[i + 1].Y + todd[i].Y)) / 2;
            }
            return Math.Abs(sum);
        }
        /// <summary>
        /// Marks each node selected when it lies outside the vis.path3 outline converted to section
        /// coordinates, and clears the rest. The node objects are changed in place and the same
        /// list is returned.
        /// </summary>
        private List<GridPoint> SetCalcPointsRadius(List<GridPoint> _points, GeoVisualization vis)
        {
            List<GridPoint> points = _points;
            var pp = vis.path3.Points.ToList();
            var walls = pp.Select(i => vis.Graph2Plan(i)).ToList();
            for (int i = 0; i < points.Count; i++)
            {
                System.Windows.Point pointToCheck = new System.Windows.Point(points[i].SectionPoint.X, points[i].SectionPoint.Y);
                if (!IsPointInsidePoly(pointToCheck, walls))
                {
                    points[i].IsSelect = true;
                }
                else
                {
                    points[i].IsSelect = false;
                }
            }
            return points;
        }
        /// <summary>
        /// Converts the two canvas points to section coordinates, applies the outline selection to
        /// vis.GeomNodesList, then clears the nodes outside the rectangle they span. The returned
        /// list is vis.GeomNodesList itself, so after GetSlope both fields refer to one list.
        /// </summary>
        public List<GridPoint> SetCalcPointsRadius(System.Windows.Point start, System.Windows.Point end)
        {
            start = vis.Graph2Plan(start);
            end = vis.Graph2Plan(end);

            List<GridPoint> points = SetCalcPointsRadius(vis.GeomNodesList, vis);

            if (points.Count > 0)
            {
                double x_max = Math.Max(start.X, end.X);
                double x_min = Math.Min(start.X, end.X);
                double y_max = Math.Max(start.Y, end.Y);
                double y_min = Math.Min(start.Y, end.Y);
                start = new System.Windows.Point(x_min, y_min);
                end = new System.Windows.Point(x_max, y_max);
                int rowCount = 1;
                GridPoint gp = points[0];
                for (int i = 0; i < points.Count; i++)
                {
                    if (gp.SectionPoint.Y != points[i].SectionPoint.Y) rowCount++;
                    if (points[i].IsSelect)
                    {
                        if (points[i].SectionPoint.X <= x_max && points[i].SectionPoint.X >= x_min && points[i].SectionPoint.Y <= y_max && points[i].SectionPoint.Y >= y_min)
                            points[i].IsSelect = true;
                        else
                        {
                            points[i].IsSelect = false;
                        }
                    }
                }
            }

            return points;
        }
        /// <summary>
        /// Euclidean distance, used by the quadrilateral CalcArea.
        /// </summary>
        double calcDistance(double a1, double b1, double a2, double b2)
        {
            return Math.Sqrt(Math.Pow(a1 - a2, 2) + Math.Pow(b1 - b2, 2));
        }
        /// <summary>
        /// Angle of the segment with Y flipped, in degrees from 0 to 180; a negative result is
        /// replaced by the angle of the reversed segment. From (0,0) to (1,1), atan2(−1, 1) = −45°,
        /// so the reversed form gives 135°.
        /// </summary>
        public double GetAngle(System.Windows.Point start, System.Windows.Point end)
        {
            double angle = Math.Atan2(start.Y - end.Y, end.X - start.X) * Rad2Deg;
            if (angle < 0)
                angle = Math.Atan2(end.Y - start.Y, start.X - end.X) * Rad2Deg;
            return angle;
        }
        private void DataFill(GeomSection GeomSet)
        {
            ObservableCollection<GeomSlice> gs = GeomSet.SliceList;

            int len = gs.ToArray().Length;
            id = new double[len];
            wi = new double[len];
            phi = new double[len];
            ci = new double[len];
            wdth = new double[len];
            li = new double[len];
            di = new double[len];
            ri = new double[len];
            ei = new double[len];
            ffi = new double[len];
            ui = new double[len];
            Ni = new double[len];
            Ti = new double[len];
            betta = new double[len];
            Fxi = new double[len];
            Fyi = new double[len];
            theta = new double[len];
            hi = new double[len];

            IEnumerable<Object> pointcs2 = gs.ToList().Select(itemSelectedRows =>
                itemSelectedRows.GetType().GetProperty("ci").GetValue(itemSelectedRows, null));

            ci = pointcs2.Select((x, index) => Convert.ToDouble(x)).ToArray();

            pointcs2 = gs.ToList().Select(itemSelectedRows =>
                itemSelectedRows.GetType().GetProperty("phi").GetValue(itemSelectedRows, null));

            phi = pointcs2.Select((x, index) => Convert.ToDouble(x)).ToArray();

            pointcs2 = gs.ToList().Select(itemSelectedRows =>
                itemSelectedRows.GetType().GetProperty("wi").GetValue(itemSelectedRows, null));

            wi = pointcs2.Select((x, index) => Convert.ToDouble(x)).ToArray();


            pointcs2 = gs.ToList().Select(itemSelectedRows =>
                itemSelectedRows.GetType().GetProperty("li").GetValue(itemSelectedRows, null));

            li = pointcs2.Select((x, index) => Convert.ToDouble(x)).ToArray();

            pointcs2 = gs.ToList().Select(itemSelectedRows =>
                itemSelectedRows.GetType().GetProperty("ui").GetValue(itemSelectedRows, null));

            ui = pointcs2.Select((x, index) => Convert.ToDouble(x)).ToArray();

            pointcs2 = gs.ToList().Select(itemSelectedRows =>
                itemSelectedRows.GetType().GetProperty("width").GetValue(itemSelectedRows, null));

            wdth = pointcs2.Select((x, index) => Convert.ToDouble(x)).ToArray();

            pointcs2 = gs.ToList().Select(itemSelectedRows =>
                itemSelectedRows.GetType().GetProperty("di").GetValue(itemSelectedRows, null));

            di = pointcs2.Select((x, index) => Convert.ToDouble(x)).ToArray();

            pointcs2 = gs.ToList().Select(itemSelectedRows =>
                itemSelectedRows.GetType().GetProperty("Ei").GetValue(itemSelectedRows, null));

            ei = pointcs2.Select((x, index) => Convert.ToDouble(x)).ToArray();

            pointcs2 = gs.ToList().Select(itemSelectedRows =>
                itemSelectedRows.GetType().GetProperty("Ni").GetValue(itemSelectedRows, null));

            Ni = pointcs2.Select((x, index) => Convert.ToDouble(x)).ToArray();

            pointcs2 = gs.ToList().Select(itemSelectedRows =>
                itemSelectedRows.GetType().GetProperty("Ti").GetValue(itemSelectedRows, null));

            Ti = pointcs2.Select((x, index) => Convert.ToDouble(x)).ToArray();

            pointcs2 = gs.ToList().Select(itemSelectedRows =>
                itemSelectedRows.GetType().GetProperty("theta").GetValue(itemSelectedRows, null));

            theta = pointcs2.Select((x, index) => Convert.ToDouble(x)).ToArray();

            pointcs2 = gs.ToList().Select(itemSelectedRows =>
                itemSelectedRows.GetType().GetProperty("Fxi").GetValue(itemSelectedRows, null));

            Fxi = pointcs2.Select((x, index) => Convert.ToDouble(x)).ToArray();

            pointcs2 = gs.ToList().Select(itemSelectedRows =>
                itemSelectedRows.GetType().GetProperty("Fyi").GetValue(itemSelectedRows, null));

            Fyi = pointcs2.Select((x, index) => Convert.ToDouble(x)).ToArray();

            pointcs2 = gs.ToList().Select(itemSelectedRows =>
                itemSelectedRows.GetType().GetProperty("betta").GetValue(itemSelectedRows, null));

            betta = pointcs2.Select((x, index) => Convert.ToDouble(x)).ToArray();

            pointcs2 = gs.ToList().Select(itemSelectedRows =>
                itemSelectedRows.GetType().GetProperty("hi").GetValue(itemSelectedRows, null));

            hi = pointcs2.Select((x, index) => Convert.ToDouble(x)).ToArray();

            pointcs2 = gs.ToList().Select(itemSelectedRows =>
                 itemSelectedRows.GetType().GetProperty("ri").GetValue(itemSelectedRows, null));


            ri = pointcs2.Select((x, index) => Convert.ToDouble(x)).ToArray();


            pointcs2 = gs.ToList().Select(itemSelectedRows =>
                itemSelectedRows.GetType().GetProperty("ffi").GetValue(itemSelectedRows, null));


            ffi = pointcs2.Select((x, index) => Convert.ToDouble(x)).ToArray();

        }

        /// <summary>
        /// Dispatches by method id: 0 Fellenius–Petterson, 1 Bishop, 2 Spencer, 3 Janbu, 4
        /// Morgenstern–Price, 5 Shahunyants, 6 ITF, any other id Fellenius–Petterson. type is used
        /// only by the ITF routine, where 1 selects the iterative form.
        /// </summary>
        public double Calc(GeomSection GeomSet, int CalcMethodType, int type = 0)
        {
            double Kf = 0;

            switch (CalcMethodType)
            {
                case 0:
                    Kf = CalcFelleniusPetterson(GeomSet);
                    break;
                case 1:
                    Kf = CalcBishop(GeomSet);
                    break;
                case 2:
                    Kf = CalcSpencer(GeomSet);
                    break;
                case 3:
                    Kf = CalcJanbu(GeomSet);
                    break;
                case 4:
                    Kf = CalcMorgensternPrice(GeomSet);
                    break;
                case 5:
                    Kf = CalcShahunyants(GeomSet);
                    break;
                case 6:
                    Kf = CalcITFMethod(GeomSet, type);
                    break;
                default:
                    Kf = CalcFelleniusPetterson(GeomSet);
                    break;
            }

            return Kf;
        }
        /// <summary>
        /// Friction angles are stored in degrees and converted here; the base angles theta are
        /// already radians and are used directly.
        /// </summary>
        private double DegToRad(double deg)
        {
            double rad = deg / 180 * Math.PI;
            return rad;
        }


        private double CalcFelleniusPetterson(GeomSection GeomSet)
        {
            double Kf = 0;
            DataFill(GeomSet);
            Kf = FelleniusPetterson_explicit(wi, theta, li, Ni, ui, phi, ci);
            return Kf;
        }
        /// <summary>
        /// Bishop's iteration, capped by MaxCount.
        /// </summary>
        private double CalcBishop(GeomSection GeomSet)
        {
            double Kf = 0;
            DataFill(GeomSet);
            Kf = Bishop_iterate(wi, wdth, theta, phi, ci, ui, MaxCount);

            return Kf;
        }
        /// <summary>
        /// Spencer uses a constant interslice function: every entry of Fx is 1, so with type 0 the
        /// interslice term uses lambda × 1 for each slice. It then copies Ei and zi, both fresh
        /// zero arrays here, onto the slices.
        /// </summary>
        private double CalcSpencer(GeomSection GeomSet)
        {
            double Kf = 0;
            DataFill(GeomSet);

            double[] Ei = new double[Ti.Length];
            double[] zi = new double[Ti.Length];

            double[] Fx = xx.Select(itm => 1.0).ToArray();

            Kf = MorgensternPrice_Spencer_iterate(wi, theta, wdth, Ni, ui, phi, ci, ri, ffi, Fx, MaxCount, 0);

            for (int i = 0; i < Ti.Length; i++)
            {
                GeomSet.SliceList[i].Ei = Ei[i];
                GeomSet.SliceList[i].zi = zi[i];
            }

            return Kf;
        }
        /// <summary>
        /// Morgenstern–Price uses the slice boundary X values with the half-sine function Fx (type
        /// 1).
        /// </summary>
        private double CalcMorgensternPrice(GeomSection GeomSet)
        {
            double Kf = 0;
            DataFill(GeomSet);
            Kf = MorgensternPrice_Spencer_iterate(wi, theta, wdth, Ni, ui, phi, ci, ri, ffi, xx, MaxCount, 1);

            for (int i = 0; i < Ti.Length; i++)
            {
            }

            return Kf;
        }
        /// <summary>
        /// Janbu's iteration with a fixed cap of 100 rather than MaxCount.
        /// </summary>
        private double CalcJanbu(GeomSection GeomSet)
        {
            double Kf = 0;
            DataFill(GeomSet);
            Kf = Janbu_iterate(wi, theta, wdth, Ni, ui, phi, ci, ri, ffi, 100);
            for (int i = 0; i < Ti.Length; i++)
            {
            }

            return Kf;
        }
        /// <summary>
        /// Explicit Shahunyants solution, without iteration.
        /// </summary>
        private double CalcShahunyants(GeomSection GeomSet)
        {
            double Kf = 0;
            DataFill(GeomSet);

            double[] Ei;
            Ei = new double[Ti.Length];
            Kf = Shahunyants_explicit(wi, theta, ci, phi, ui, li, Ni, Ti, out Ei);

            for (int i = 0; i < Ti.Length; i++)
            {
            }
            return Kf;
        }
        /// <summary>
        /// type 1 runs the iterative ITF search and writes each slice's residual into Ei; any other
        /// type uses the explicit form.
        /// </summary>
        private double CalcITFMethod(GeomSection GeomSet, int type)
        {
            double Kf = 0;
            DataFill(GeomSet);

            if (type == 1)
            {
                double[] Ei = new double[Ti.Length];
                Kf = ITFMethod_iterate(wi, ci, phi, li, theta, Fxi, Fyi, ui, out Ei);

                for (int i = 0; i < Ti.Length; i++)
                {
                    GeomSet.SliceList[i].Ei = Ei[i];
                }
            }
            else
            {
                Kf = ITFMethod_explicit(wi, ci, phi, li, theta, Ni, Ti, ui);
            }

            return Kf;
        }

        /// <summary>
        /// Kf = Σ[c·l + (W cos θ − u·l) tan φ] / Σ W sin θ. One slice with W 100, θ 30°, l 5, c 10,
        /// φ 30° and u 0 gives S1 = 50 + 86.6 × 0.577 ≈ 100 and S2 = 50, so Kf = 2.0.
        /// </summary>
        private double FelleniusPetterson_explicit(double[] wi, double[] theta, double[] li, double[] Ni, double[] ui, double[] phi, double[] ci)
        {
            double S1 = wi.Select((x, index) => ci[index] * li[index] + (wi[index] * Math.Cos(theta[index]) - ui[index] * li[index]) * Math.Tan(DegToRad(phi[index]))).Sum();
            double S2 = wi.Select((x, index) => wi[index] * Math.Sin(theta[index])).Sum();
            double Kf = S1 / S2;
            return Math.Round(Kf, 3);
        }
        /// <summary>
        /// Fixed-point iteration of Bishop's equation F = Σ[(c·b + (W − u·b) tan φ) / m] / Σ W sin
        /// θ with m = cos θ + tan φ sin θ / F, starting from 1 and stopping when F changes by 0.1
        /// or less. One slice with W 100, θ 30°, φ 30°, c 10 and b 4 gives 1.693, 1.886, then
        /// 1.918, which is returned. Reaching max iterations returns NaN.
        /// </summary>
        private double Bishop_iterate(double[] wi, double[] wdth, double[] theta, double[] phi, double[] ci, double[] ui, int max = 100)
        {
            double A = 0;
            for (int i = 0; i < wi.Length; i++)
            {
                A += wi[i] * Math.Sin(theta[i]);
            }
            double KfW = 1;
            double KfW_ = 0;
            int j = 0;

            while (Math.Abs(KfW - KfW_) > 0.1 && j <= max)
            {
                double Suml = 0;
                for (int i = 0; i < wi.Length; i++)
                {
                    double m = Math.Cos(theta[i]) + Math.Tan(DegToRad(phi[i])) * Math.Sin(theta[i]) / KfW;
                    Suml += 1 / m * (ci[i] * wdth[i] + (wi[i] - ui[i] * wdth[i]) * Math.Tan(DegToRad(phi[i])));
                }
                KfW_ = KfW;
                KfW = Math.Round(Suml / A, 3);

                j++;
            }
            if (j >= max)
            {
                return Double.NaN;
            }
            return KfW;
        }
        /// <summary>
        /// Ratio Σ c·l cos θ / Σ W cos θ tan φ, rounded to three places.
        /// </summary>
        private double Janbu_explicit(double[] wi, double[] li, double[] theta, double[] phi, double[] ci, double[] ui, double[] Ni)
        {
            double side_d = 20;//in m.
            double side_h = 4;
            double double_square = 0.5;
            double dd_to_h = side_h / side_d;
            double dd_to_h_pow = Math.Pow((side_h / side_d),2);
            double S1 = wi.Select((x, i) => ci[i] * li[i] * Math.Cos(theta[i])).Sum();
            double S2_1 = wi.Select((x, i) => (wi[i]) * Math.Cos(theta[i]) * Math.Tan(DegToRad(phi[i]))).Sum();
            double S2_2 = wi.Select((x, i) => (ui[i]) * Math.Cos(theta[i]) * Math.Tan(DegToRad(phi[i]))).Sum();
            double S2_3 = wi.Select((x, i) => wi[i] * Math.Cos(DegToRad(phi[i])) * Math.Sin(DegToRad(phi[i]))).Sum();

            double Kf = S1 / S2_1;
            return Math.Round(Kf, 3);
        }
        /// <summary>
        /// Two successive iterations. The first solves a moment-type ratio Σ[c·b·r + (N − u·b)·r
        /// tan φ] / (ΣNi − Σ N·f), starting from 1.2 times its value with all N at 0; the second
        /// restarts from 1 and solves Σ[c·b cos θ + (N − u·b) tan φ cos θ] / Σ N sin θ. Each step
        /// recomputes every base force N from the current factor. Either loop reaching max returns
        /// NaN, and the second loop's value is returned rounded to three places.
        /// </summary>
        private double Janbu_iterate(double[] wi, double[] theta, double[] wdth, double[] Ni, double[] ui, double[] phi, double[] ci, double[] ri, double[] ff, int max = 100)
        {

            double Kl = 1;
            double b = 1;
            double c = 0;
            double[] N0 = new double[wi.Length];
            double[] ff_ = new double[wi.Length];
            double[] ff_parts = new double[wi.Length];
            for (int i = 0; i < wi.Length; i++)
            {
                N0[i] = 0;
                ff_[i] = 0;
                ff_parts[i] = 0;
            }

            double S1 = wi.Select((x, i) => ci[i] * wdth[i] * ri[i] + (N0[i] - ui[i] * wdth[i]) * ri[i] * Math.Tan(DegToRad(phi[i]))).Sum();
            double S2 = Ni.Sum();
            double S3 = wi.Select((x, i) => N0[i] * ff[i]).Sum();
            Kl = S1 / (S2 - S3) * 1.2;

            int j = 0;
            do
            {

                for (int l = 0; l < wi.Length; l++)
                {
                    // Base normal force for the current factor F: N = (W − (c·b sin θ + u·b sin θ
                    // tan φ) / F) / (cos θ + sin θ tan φ / F).
                    N0[l] = (wi[l] - ff_parts[l] - (ci[l] * wdth[l] * Math.Sin(theta[l]) + ui[l] * wdth[l] * Math.Sin(theta[l]) * Math.Tan(DegToRad((phi[l])))) / Kl) / (Math.Cos(theta[l]) + Math.Sin(theta[l]) * Math.Tan(DegToRad(phi[l])) / Kl);
                }

                S1 = wi.Select((x, i) => ci[i] * wdth[i] * ri[i] + (N0[i] - ui[i] * wdth[i]) * ri[i] * Math.Tan(DegToRad(phi[i]))).Sum();
                S2 = Ni.Sum();
                S3 = wi.Select((x, i) => N0[i] * ff[i]).Sum();
                c = Kl;
                Kl = S1 / (S2 - S3);
                j++;
            } while (Math.Abs(Kl - c) > 0.1 && j <= max);


            if (j >= max)
            {
                return Double.NaN;
            }


            b = 1;
            c = 0;

            j = 0;
            do
            {
                for (int m = 0; m < wi.Length; m++)
                {
                    N0[m] = (wi[m] - ff_parts[m] - (ci[m] * wdth[m] * Math.Sin(theta[m]) + ui[m] * wdth[m] * Math.Sin(theta[m]) * Math.Tan(DegToRad(phi[m]))) / b) / (Math.Cos(theta[m]) + Math.Sin(theta[m]) * Math.Tan(DegToRad(phi[m])) / b);
                }

                S1 = wi.Select((x, i) => ci[i] * wdth[i] * Math.Cos(theta[i]) + (N0[i] - ui[i] * wdth[i]) * Math.Tan(DegToRad(phi[i])) * Math.Cos(theta[i])).Sum();
                S2 = wi.Select((x, i) => N0[i] * Math.Sin(theta[i])).Sum();

                c = b;
                b = S1 / S2;

                j++;
            } while (Math.Abs(b - c) > 0.1 && j <= max);

            if (j >= max)
            {
                return Double.NaN;
            }


            return Math.Round(b, 3);
        }

        /// <summary>
        /// Half-sine interslice shape sin(π((x − a)/(b − a))^u)^v; with the defaults it is 0 at a
        /// and b and 1 halfway, so a 0, b 10 and x 5 give 1.
        /// </summary>
        private double Fx(double x, double a, double b, double u=1, double v=1)
        {
            double s = Math.Sin(Math.Abs(Math.PI * Math.Pow((x - a) / (b - a), u)));

            return Math.Pow(s, v);
        }
        /// <summary>
        /// Least-squares line y = m·x + bb. With two points it passes through both: (0, 1.5) and
        /// (0.33, 1.4) give m ≈ −0.303 and bb = 1.5.
        /// </summary>
        public void OldRegression(double[] xi, double[] yi, out double m, out double bb)
        {
            int n = xi.Length;
            double[] x_y = xi.Select((x, index) => x * yi[index]).ToArray();
            double f1 = n * x_y.Sum();
            double f2 = xi.Sum() * yi.Sum();
            double[] x2 = xi.Select((x, index) => Math.Pow(x, 2)).ToArray();
            double f3 = n * x2.Sum();
            double f4 = Math.Pow(xi.Sum(), 2);
            m = (f1 - f2) / (f3 - f4);

            double f5 = yi.Sum();
            double f6 = m * xi.Sum();
            bb = (f5 - f6) / n;
        }
        /// <summary>
        /// Finds Kl from moment-type and Km from force-type iterations with no interslice term,
        /// keeping them as Kl_0 and Km_0. It then builds an interslice term from lambda 0.33, with
        /// f = x for type 0 or the half-sine Fx for type 1, and reruns both iterations from 1.
        /// Straight lines through (0, Kl_0), (0.33, Kl_1) and (0, Km_0), (0.33, Km_1) are
        /// intersected, and the factor at the crossing is returned. Any inner loop reaching max
        /// returns NaN.
        /// </summary>
        private double MorgensternPrice_Spencer_iterate(double[] wi, double[] theta, double[] wdth, double[] Ni, double[] ui, double[] phi, double[] ci, double[] ri, double[] ff, double[] xx, int max = 100, int type=0)
        {
            double Kl_1 = 1;
            double Km_1 = 1;
            double Ks_1 = 0;
            double Kl_0 = 0;
            double Km_0 = 0;
            int j = 0;
            double[] N0 = new double[wi.Length];
            double[] ff_parts = new double[wi.Length];
            double[] ttt_parts = new double[wi.Length];
            double[] Pi = new double[wi.Length];

            for (int i = 0; i < wi.Length; i++)
            {
                N0[i] = 0;
                ff_parts[i] = 0;
                ttt_parts[i] = 0;
                Pi[i] = 0;
            }
            double lambda = 0;

            //Применение метода Моргенштерна-Прайса
            double S1 = wi.Select((x, i) => ci[i] * wdth[i] * ri[i] + (N0[i] - ui[i] * wdth[i]) * ri[i] * Math.Tan(DegToRad(phi[i]))).Sum();
            double S2 = Ni.Sum();
            double S3 = wi.Select((x, i) => N0[i] * ff[i]).Sum();
            Kl_1 = S1 / (S2 - S3) * 1.2;

            j = 0;
            // The first pass leaves its base forces in ff_parts, which later enter the interslice
            // term Pi.
            while (Math.Abs(Kl_1 - Ks_1) > 0.1 && j <= max)
            {
                for (int i = 0; i < wi.Length; i++)
                {
                    N0[i] = (wi[i] - ttt_parts[i] - (ci[i] * wdth[i] * Math.Sin(theta[i]) + ui[i] * wdth[i] * Math.Sin(theta[i]) * Math.Tan(DegToRad((phi[i])))) / Kl_1) / (Math.Cos(theta[i]) + Math.Sin(theta[i]) * Math.Tan(DegToRad(phi[i])) / Kl_1);
                    ff_parts[i] = N0[i];
                }

                S1 = wi.Select((x, i) => ci[i] * wdth[i] * ri[i] + (N0[i] - ui[i] * wdth[i]) * ri[i] * Math.Tan(DegToRad(phi[i]))).Sum();
                S2 = Ni.Sum();
                S3 = wi.Select((x, i) => N0[i] * ff[i]).Sum();

                Ks_1 = Kl_1;
                Kl_1 = S1 / (S2 - S3);
                
                j++;
            }


            if (j >= max)
            {
                return Double.NaN;
            }
            Kl_0 = Kl_1;

            Ks_1 = 0;
            j = 0;
            while (Math.Abs(Km_1 - Ks_1) > 0.1 && j <= max)
            {
                for (int i = 0; i < wi.Length; i++)
                {
                    N0[i] = (wi[i] - ttt_parts[i] - (ci[i] * wdth[i] * Math.Sin(theta[i]) + ui[i] * wdth[i] * Math.Sin(theta[i]) * Math.Tan(DegToRad((phi[i])))) / Km_1) / (Math.Cos(theta[i]) + Math.Sin(theta[i]) * Math.Tan(DegToRad(phi[i])) / Km_1);
                }
                
                S1 = wi.Select((x, i) => ci[i] * wdth[i] * Math.Cos(theta[i]) + (N0[i] - ui[i] * wdth[i]) * Math.Tan(DegToRad(phi[i])) * Math.Cos(theta[i])).Sum();
                S2 = wi.Select((x, i) => N0[i] * Math.Sin(theta[i])).Sum();

                Ks_1 = Km_1;
                Km_1 = S1 / S2;

                j++;
            }

            if (j >= max)
            {
                return Double.NaN;
            }
            Km_0 = Km_1;
            // Функция межблоковых сил Xn - E(n - 1) = lambda * f(x)


            lambda=0.33;

            // The half-sine function spans the whole boundary range, from the first to the last
            // slice boundary.
            double min = xx.Min();
            double max_ = xx.Max();

            for (int i = 0; i < wi.Length; i++)
            {
                // Pi combines cohesion, pore pressure and the first-pass base force; ttt_parts =
                // Pi × DegToRad(lambda × f) is subtracted from each slice weight in the later
                // base-force updates.
                Pi[i] = -((ci[i] * wdth[i] - ui[i] * wdth[i] * Math.Tan(DegToRad(phi[i]))) * Math.Cos(theta[i]) / Kl_1) + ff_parts[i] * (-(Math.Tan(DegToRad(phi[i])) * Math.Cos(theta[i]) / Kl_1 + Math.Sin(theta[i])));

                if (type == 0)
                   ttt_parts[i] = Pi[i] * DegToRad(lambda * xx[i]);
                else
                {
                    ttt_parts[i] = Pi[i] * DegToRad(lambda * Fx(xx[i], min, max_));
                }
            }

            // If Km_1 and Kl_1 already agree within 0.1, the loop below is skipped and |Km_1| is
            // returned.
            int RR = 0;

            //решаем систему из двух нелинейных уравнений с двумя неизвестными - коэффициентом
            //запаса устойчивости Kf и параметром lambda

            while (Math.Abs(Km_1 - Kl_1) > 0.1 && RR <= max)
            {
                Ks_1 = 0;
                Kl_1 = 1;
                j = 0;
                while (Math.Abs(Kl_1 - Ks_1) > 0.1 && j <= max)
                {
                    for (int i = 0; i < wi.Length; i++)
                    {
                        N0[i] = (wi[i] - ttt_parts[i] - (ci[i] * wdth[i] * Math.Sin(theta[i]) + ui[i] * wdth[i] * Math.Sin(theta[i]) * Math.Tan(DegToRad((phi[i])))) / Kl_1) / (Math.Cos(theta[i]) + Math.Sin(theta[i]) * Math.Tan(DegToRad(phi[i])) / Kl_1);
                    }


                    S1 = wi.Select((x, i) => ci[i] * wdth[i] * ri[i] + (N0[i] - ui[i] * wdth[i]) * ri[i] * Math.Tan(DegToRad(phi[i]))).Sum();
                    S2 = Ni.Sum();
                    S3 = wi.Select((x, i) => N0[i] * ff[i]).Sum();

                    Ks_1 = Kl_1;
                    Kl_1 = S1 / (S2 - S3);

                    j++;
                }
                if (j >= max)
                {
                    return Double.NaN;
                }
                Ks_1 = 0;
                Km_1 = 1;
                j = 0;
                while (Math.Abs(Km_1 - Ks_1) > 0.1 && j <= max)
                {
                    for (int i = 0; i < wi.Length; i++)
                    {
                        N0[i] = (wi[i] - ttt_parts[i] - (ci[i] * wdth[i] * Math.Sin(theta[i]) + ui[i] * wdth[i] * Math.Sin(theta[i]) * Math.Tan(DegToRad((phi[i])))) / Km_1) / (Math.Cos(theta[i]) + Math.Sin(theta[i]) * Math.Tan(DegToRad(phi[i])) / Km_1);
                    }
                    S1 = wi.Select((x, i) => ci[i] * wdth[i] * Math.Cos(theta[i]) + (N0[i] - ui[i] * wdth[i]) * Math.Tan(DegToRad(phi[i])) * Math.Cos(theta[i])).Sum();
                    S2 = wi.Select((x, i) => N0[i] * Math.Sin(theta[i])).Sum();

                    Ks_1 = Km_1;
                    Km_1 = S1 / S2;

                    j++;
                }
                if (j >= max)
                {
                    return Double.NaN;
                }
                
                // After both reruns the interslice term is rebuilt from the new Kl_1 before the
                // line fit.
                for (int i = 0; i < wi.Length; i++)
                {
                    Pi[i] = -((ci[i] * wdth[i] - ui[i] * wdth[i] * Math.Tan(DegToRad(phi[i]))) * Math.Cos(theta[i]) / Kl_1) + ff_parts[i] * (-(Math.Tan(DegToRad(phi[i])) * Math.Cos(theta[i]) / Kl_1 + Math.Sin(theta[i])));

                    if (type == 0)
                        ttt_parts[i] = Pi[i] * DegToRad(lambda * xx[i]);
                    else
                    {
                        ttt_parts[i] = Pi[i] * DegToRad(lambda * Fx(xx[i], min, max_));
                    }
                }


                List<double> lambdaPoints = new List<double>() { 0, 0.33 };
                List<double> y1 = new List<double>() { Kl_0, Kl_1 };
                List<double> y2 = new List<double>() { Km_0, Km_1 };

                double m1 = 0, b1 = 0, m2 = 0, b2 = 0;

                OldRegression(lambdaPoints.ToArray(), y1.ToArray(), out m1, out b1);
                OldRegression(lambdaPoints.ToArray(), y2.ToArray(), out m2, out b2);


                // With Kl 1.50 then 1.40 and Km 1.30 then 1.45, m1 ≈ −0.303 and m2 ≈ 0.455, so the
                // lines meet at lambda ≈ 0.264 and Kf ≈ 1.42. Whenever the slopes differ this
                // returns on the first pass; lambda grows by 0.01 only for equal slopes.
                if (m1 != m2)
                {
                    double k_ = (b2 - b1) / (m1 - m2);
                    double b_ = k_ * m1 + b1;

                    return Math.Abs(Math.Round(b_, 3));
                }


                lambda += 0.01;

                RR += 1;
            }


            if (RR >= max)
            {
                return Double.NaN;
            }
            return Math.Abs(Math.Round(Km_1, 3));
        }
        /// <summary>
        /// Splits the tangential forces into positive driving parts and non-positive resisting
        /// parts. Km = Σ(N tan φ + c·l + |T⁻|)·cos φ / cos(θ − φ) divided by Σ T⁺·cos φ / cos(θ −
        /// φ). The interslice forces Ei then accumulate slice by slice from the first, with Km
        /// applied to the driving part.
        /// </summary>
        private double Shahunyants_explicit(double[] wi, double[] theta, double[] ci, double[] phi, double[] ui, double[] li, double[] Ni, double[] Ti, out double[] Ei)
        {
            Ei = new double[wi.Length];
            double[] Ti_sd = new double[wi.Length];
            double[] Ti_ud = new double[wi.Length];
            for (int i = 0; i < Ti.Length; i++)
            {
                if (Ti[i] > 0)
                {
                    Ti_sd[i] = Ti[i];
                    Ti_ud[i] = 0;
                }
                else
                {
                    Ti_ud[i] = Ti[i];
                    Ti_sd[i] = 0;
                }
            }
            double Km = 1;
            double Sum1 = Ni.Select((x, i) => (Ni[i] * Math.Tan(DegToRad(phi[i])) + ci[i] * li[i] + Math.Abs(Ti_ud[i])) * (Math.Cos(DegToRad(phi[i])) / Math.Cos(theta[i] - DegToRad(phi[i])))).Sum();

            double Sum2 = Ti.Select((x, i) => Ti_sd[i] * (Math.Cos(DegToRad(phi[i])) / Math.Cos(theta[i] - DegToRad(phi[i])))).Sum();

            Km = Sum1 / Sum2;

            double Ei_ = 0;
            for (int i = 0; i < Ti.Length; i++)
            {
                Ei[i] = (Ni[i] * Math.Tan(DegToRad(phi[i])) + ci[i] * li[i] - Km * Ti_sd[i] - Ti_ud[i]) * Math.Cos(DegToRad(phi[i])) / Math.Cos(theta[i] - DegToRad(phi[i])) + Ei_;
                Ei_ = Ei[i];
            }

            return Math.Round(Km, 3);
        }

        /// <summary>
        /// Explicit ITF solution. Fxi, Fyi and ui are set to zero inside the passed arrays; these
        /// are the shared fields, which DataFill refills before the next method. Each slice's
        /// transfer coefficient is cos(θ next − θ) − sin(θ next − θ) tan φ, with the last slice
        /// using 0 as the next angle, and ttt_m holds their running product. Kf = (P0 + Σ P·ttt_m)
        /// / (A0 + Σ A·ttt_m), taken as an absolute value.
        /// </summary>
        private double ITFMethod_explicit(double[] wi, double[] ci, double[] fi, double[] li, double[] theta, double[] Fxi, double[] Fyi, double[] ui)
        {
            double Kf = double.NaN;
            double[] ttt_m = new double[theta.Length];
            for (int i = 0; i < wi.Length; i++)
            {
                Fxi[i] = 0;
                Fyi[i] = 0;
                ui[i] = 0;
                ttt_m[i] = 1;
            }
            var Ai = wi.Select((x, i) => (wi[i] + Fyi[i]) * Math.Sin(theta[i]) - Fxi[i] * Math.Cos(theta[i])).ToArray();
            var Pi = wi.Select((x, i) => ((wi[i] + Fyi[i]) * Math.Cos(theta[i]) + Fxi[i] * Math.Sin(theta[i]) - ui[i]) * Math.Tan(DegToRad(fi[i])) + ci[i] * li[i]).ToArray();

            // Ai = (Ni + Fyi) * sin(4) - Fxi * cos(9)
            // Pi = ((Ni + Fyi) * cos(0) + Fxi * sin(0) - Ui) tan(pi) + ci * Li
            double[] c = new double[theta.Length];

            double t = 0;
            double teta = 1;

            for (int i = 0; i < theta.Length; i++)
            {
                if (i + 1 < theta.Length)
                    t = theta[i + 1];
                else
                    t = 0;
                
                c[i] = (Math.Cos(t - theta[i])) - Math.Sin(t - theta[i]) * Math.Tan(DegToRad(fi[i]));
                teta *= c[i];


                ttt_m[i] = teta;
            }

            double SumPi = Pi.Select((x, i) => Pi[i] * ttt_m[i]).Sum();
            double SumAi = Ai.Select((x, i) => Ai[i] * ttt_m[i]).Sum();


            if (Ai.Length > 0 || Pi.Length > 0)
            {
                Kf = (Pi[0] + SumPi) / (Ai[0] + SumAi);

                return Math.Abs(Math.Round(Kf, 3));


            }
            return Kf;
        }

        
        /// <summary>
        /// Searches the factor upward from 0.0001 in steps of 0.0001. For each trial k a residual
        /// force is carried from slice to slice, Ai minus Pi over k plus the previous residual
        /// times the transfer coefficient over k, and the search stops at the first k whose last
        /// residual has a magnitude under 10. The residuals of that k are returned in fi.
        /// </summary>
        private double ITFMethod_iterate(double[] wi, double[] ci, double[] phi, double[] li, double[] theta, double[] Fxi, double[] Fyi, double[] ui, out double[] fi)
        {
            double Kf = 0;
            fi = new double[wi.Length];
            double k = 0;

            double fi2 = 0, teta = 0;
            int ok = 0;

            for (int i = 0; i < wi.Length; i++)
            {
                Fxi[i] = 0;
                Fyi[i] = 0;
                ui[i] = 0;
            }
            do
            {
                k = k + 0.0001;
                fi2 = 0;
                teta = 0;
                for (int i = 0; i < wi.Length; i++)
                {
                    var Ai = (wi[i] + Fyi[i]) * Math.Sin(theta[i]) - Fxi[i] * Math.Cos(theta[i]);
                    var Pi = (Math.Abs((wi[i] + Fyi[i]) * Math.Cos(theta[i]) + Fxi[i] * Math.Sin(theta[i]) - ui[i]) * Math.Tan(DegToRad(phi[i])) + ci[i] * li[i]) / k;
                    var t = fi2 * Math.Abs((Math.Cos(teta - theta[i]) - Math.Sin(teta - theta[i]) * Math.Tan(DegToRad(phi[i]))) / k);
                    fi[i] = Ai - Pi + t;
                    fi2 = fi[i];
                    teta = theta[i];
                }
                Kf = k;
                if (Math.Abs(fi[fi.Length - 1]) < 10)
                {
                    ok = 1;
                    break;
                }
            } while (ok == 0);

            return Math.Round(Kf, 3);
        }
        /// <summary>
        /// Walks the profile segment by segment. A segment crossed twice returns both points at
        /// once, while single crossings accumulate until two are found. Returns 0 with two points,
        /// or −1 with at most one point in Intersections.
        /// </summary>
        public int Intersect(System.Windows.Point CirclePos, double CircleRad, List<System.Windows.Point> points, ref List<System.Windows.Point> Intersections)
        {

            for (int i = 0; i < points.Count - 1; i++)
            {
                List<System.Windows.Point> S_ = new List<System.Windows.Point>();
                int S_Line = Intersect(CirclePos, CircleRad, points[i], points[i + 1], out S_);
                if (S_Line == 2)
                {
                    Intersections = S_;
                    return 0;
                }
                if (S_Line == 1)
                {
                    Intersections.AddRange(S_);
                }
                if (Intersections.Count > 1)
                    return 0;
            }



            return -1;
        }
        /// <summary>
        /// Substitutes y = e·x + c into the circle equation and keeps roots within the segment's X
        /// range. Centre (0,0), radius 5 and the segment from (−10, 3) to (10, 3) give e 0, c 3 and
        /// roots ±4, so (4, 3) and (−4, 3). A negative discriminant makes Math.Sqrt NaN and no
        /// point is added. A segment with both ends inside returns 0 with no points.
        /// </summary>
        public static int Intersect(System.Windows.Point CirclePos, double CircleRad, System.Windows.Point LineStart, System.Windows.Point LineEnd, out List<System.Windows.Point> Intersections)
        {
            Intersections = new List<System.Windows.Point>();
            if (IsPointInsideCircle(LineStart, CirclePos, CircleRad) && IsPointInsideCircle(LineEnd, CirclePos, CircleRad))
                return 0;
            else
            {
                double e = (LineEnd.Y - LineStart.Y) / (LineEnd.X - LineStart.X);
                double c = LineStart.Y - e * LineStart.X;
                double z = (1 + e * e);
                double x1 = (2 * (e * c - e * CirclePos.Y - CirclePos.X));
                double y1 = (CirclePos.X * CirclePos.X + c * c + CirclePos.Y * CirclePos.Y - CircleRad * CircleRad - 2 * c * CirclePos.Y);
                double xx = Math.Sqrt(x1 * x1 - 4 * z * y1);
                if (xx >= 0)
                {
                    double ixplus = (-x1 + xx) / (2 * z);
                    double ixminus = (-x1 - xx) / (2 * z);
                    if ((ixplus >= Math.Min(LineStart.X, LineEnd.X)) && (ixplus <= Math.Max(LineStart.X, LineEnd.X)))

                    {
                        double iyplus = e * ixplus + c;
                        Intersections.Add(new System.Windows.Point(ixplus, iyplus));
                    }

                    if ((ixminus >= Math.Min(LineStart.X, LineEnd.X)) && (ixminus <= Math.Max(LineStart.X, LineEnd.X)))
                    {
                        double iyminus = e * ixminus + c;
                        Intersections.Add(new System.Windows.Point(ixminus, iyminus));
                    }
                }
                return Intersections.Count;

            }
        }
        /// <summary>
        /// Strictly inside; a point on the circle counts as outside.
        /// </summary>
        private static bool IsPointInsideCircle(System.Windows.Point point, System.Windows.Point circleCenter, double circleRadius)
        {
            double distance = Math.Sqrt(Math.Pow(point.X - circleCenter.X, 2) + Math.Pow(point.Y - circleCenter.Y, 2));
            return distance < circleRadius;
        }
        /// <summary>
        /// Recursive polyline simplification: the point farthest from the chord between the ends
        /// splits the list when its distance exceeds epsilon, both halves are simplified and the
        /// shared point is kept once; otherwise only the two ends remain. Lists of fewer than three
        /// points are returned as given.
        /// </summary>
        public List<System.Windows.Point> SmoothCurve(List<System.Windows.Point> points, double epsilon)
        {
            if (points.Count < 3)
            {
                return points;
            }

            double maxDistance = 0;
            int index = 0;
            for (int i = 1; i < points.Count - 1; i++)
            {
                double distance = PerpendicularDistance(points[i], points[0], points[points.Count - 1]);
                if (distance > maxDistance)
                {
                    maxDistance = distance;
                    index = i;
                }
            }

            List<System.Windows.Point> resultPoints = new List<System.Windows.Point>();
            if (maxDistance > epsilon)
            {
                List<System.Windows.Point> firstSegment = SmoothCurve(points.GetRange(0, index + 1), epsilon);
                List<System.Windows.Point> secondSegment = SmoothCurve(points.GetRange(index, points.Count - index), epsilon);
                resultPoints.AddRange(firstSegment);
                resultPoints.AddRange(secondSegment.GetRange(1, secondSegment.Count - 1));
            }
            else
            {
                resultPoints.Add(points[0]);
                resultPoints.Add(points[points.Count - 1]);
            }

            return resultPoints;
        }
        /// <summary>
        /// Distance from point to the infinite line through the two ends, by the cross-product
        /// formula.
        /// </summary>
        private double PerpendicularDistance(System.Windows.Point point, System.Windows.Point lineStart, System.Windows.Point lineEnd)
        {
            double deltaX = lineEnd.X - lineStart.X;
            double deltaY = lineEnd.Y - lineStart.Y;

            double numerator = Math.Abs(deltaY * point.X - deltaX * point.Y + lineEnd.X * lineStart.Y - lineEnd.Y * lineStart.X);
            double denominator = Math.Sqrt(deltaX * deltaX + deltaY * deltaY);

            return numerator / denominator;
        }
        /// <summary>
        /// Sorts a copy by polar angle around the lowest point, taking the rightmost among equal
        /// lowest Y.
        /// </summary>
        public List<System.Windows.Point> OrderGraham(List<System.Windows.Point> points)
        {
            List<System.Windows.Point> sorted = points.ToList();
            if (points.Count > 0)
            {
                System.Windows.Point p0 = new System.Windows.Point();
                p0.Y = sorted.Select(p => p.Y).Min();
                p0.X = sorted.Where(p => p.Y == p0.Y).Select(p => p.X).Max();
                sorted.Sort((a, b) => AngleCompare(p0, a, b));
            }
            return sorted;
        }
        /// <summary>
        /// Compares polar angles from p0 by Math.Atan2; equal angles compare as 0.
        /// </summary>
        public static int AngleCompare(System.Windows.Point p0, System.Windows.Point a, System.Windows.Point b)
        {
            double angleA = Math.Atan2(a.Y - p0.Y, a.X - p0.X);
            double angleB = Math.Atan2(b.Y - p0.Y, b.X - p0.X);
            if (angleA < angleB) return -1;
            if (angleA > angleB) return 1;
            return 0;
        }
        /// <summary>
        /// Approximates the circle by count vertices. The step is 360 / count in integer
        /// arithmetic, so count 32 gives 11° and vertices at 0°, 11°, up to 341°. The vertices are
        /// then reordered with OrderClockwise.
        /// </summary>
        public List<System.Windows.Point> Circle2Polygon(System.Windows.Point center, double radius, int count = 16)
        {
            List<System.Windows.Point> pt = new List<System.Windows.Point>();
            double period = Convert.ToDouble(360 / count);
            for (int i = 0; i < count; i++)
            {
                double xPoint = radius * Math.Cos(DegToRad(((i) * period))) + center.X;
                double yPoint = radius * Math.Sin(DegToRad(((i) * period))) + center.Y;
                System.Windows.Point p1 = new System.Windows.Point(xPoint, yPoint);
                pt.Add(p1);
            }
            return OrderClockwise(pt);
        }
        /// <summary>
        /// An empty list gives all four bounds as 0.
        /// </summary>
        public void MinMax(List<System.Windows.Point> points, out double min_x, out double max_x, out double min_y, out double max_y)
        {
            if (points.Count > 0)
            {
                min_x = points.Min(p => p.X);
                max_x = points.Max(p => p.X);
                min_y = points.Min(p => p.Y);
                max_y = points.Max(p => p.Y);
            }
            else { min_x = 0; max_x = 0; min_y = 0; max_y = 0; }
        }
        /// <summary>
        /// Cuts the polygon into c vertical strips of width lng, starting at its least X and
        /// spanning its height. Each strip is clipped with GetIntersectionOfPolygons of the given
        /// type; one clip with fewer than three points stops the loop and sets success false,
        /// returning the strips made so far.
        /// </summary>
        public List<List<System.Windows.Point>> Slices(List<System.Windows.Point> points, int c, double lng, int type, out bool success)
        {
            success = true;
            List<List<System.Windows.Point>> slicess = new List<List<System.Windows.Point>>();
            double max_x = 0, min_x = 0, max_y = 0, min_y = 0;
            MinMax(points, out min_x, out max_x, out min_y, out max_y);
            for (int i = 0; i < c; i++)
            {
                List<System.Windows.Point> square = new List<System.Windows.Point>();
                square.Add(new System.Windows.Point(min_x + lng * i, min_y));
                square.Add(new System.Windows.Point(min_x + lng * (i + 1), min_y));
                square.Add(new System.Windows.Point(min_x + lng * (i + 1), max_y));
                square.Add(new System.Windows.Point(min_x + lng * i, max_y));
                List<System.Windows.Point> iPolyPoints = GetIntersectionOfPolygons(points, square, type);
                if (iPolyPoints.Count > 2)
                {

                    List<System.Windows.Point> opPoints = iPolyPoints;
                    slicess.Add(opPoints);
                }
                else
                {
                    success = false;
                    return slicess;
                }
            }
            return slicess;
        }
        /// <summary>
        /// Checks that all non-zero turn signs at consecutive vertex triples agree; collinear
        /// triples are ignored.
        /// </summary>
        public bool PolygonIsConvex(List<System.Windows.Point> Points)
        {
            bool got_negative = false;
            bool got_positive = false;
            int num_points = Points.Count;
            int B, C;
            for (int A = 0; A < num_points; A++)
            {
                B = (A + 1) % num_points;
                C = (B + 1) % num_points;

                double cross_product = CrossProductLength(Points[A].X, Points[A].Y, Points[B].X, Points[B].Y, Points[C].X, Points[C].Y);
                if (cross_product < 0)
                {
                    got_negative = true;
                }
                else if (cross_product > 0)
                {
                    got_positive = true;
                }

                // If we've got both positive and negative cross products,
                // then the polygon is concave.
                if (got_negative && got_positive) 
                {
                    return false;
                }
            }

            // If we got this far, the polygon is convex.
            return true;
        }
        /// <summary>
        /// Z component of (A − O) × (B − O): positive for a left turn, negative for a right turn, 0
        /// when collinear.
        /// </summary>
        public double cross(System.Windows.Point O, System.Windows.Point A, System.Windows.Point B)
        {
            return (A.X - O.X) * (B.Y - O.Y) - (A.Y - O.Y) * (B.X - O.X);
        }
        /// <summary>
        /// Sorts the input list in place by X then Y and builds the lower chain and then the upper
        /// chain, dropping points that do not turn left. Returns k − 1 points, so the start is not
        /// repeated. Null returns null, and zero or one point returns the list itself.
        /// </summary>
        public List<System.Windows.Point> GetConvexHull(List<System.Windows.Point> points)
        {
            if (points == null)
                return null;

            if (points.Count() <= 1)
                return points;

            int n = points.Count(), k = 0;
            // pp is sized 2n so both chains fit before the result is trimmed.
            List<System.Windows.Point> pp = new List<System.Windows.Point>(new System.Windows.Point[2 * n]);

            points.Sort((a, b) =>
                 a.X == b.X ? a.Y.CompareTo(b.Y) : a.X.CompareTo(b.X));

            // Build lower hull
            for (int i = 0; i < n; ++i)
            {
                while (k >= 2 && cross(pp[k - 2], pp[k - 1], points[i]) <= 0)
                    k--;
                pp[k++] = points[i];
            }

            // Build upper hull
            for (int i = n - 2, t = k + 1; i >= 0; i--)
            {
                while (k >= t && cross(pp[k - 2], pp[k - 1], points[i]) <= 0)
                    k--;
                pp[k++] = points[i];
            }

            return pp.Take(k - 1).ToList();
        }
        /// <summary>
        /// Z component of (A − B) × (C − B), the turn at B.
        /// </summary>
        public static double CrossProductLength(double Ax, double Ay,double Bx, double By, double Cx, double Cy)
        {
            // Get the vectors' coordinates.
            double BAx = Ax - Bx;
            double BAy = Ay - By;
            double BCx = Cx - Bx;
            double BCy = Cy - By;

            // Calculate the Z coordinate of the cross product.
            return BAx * BCy - BAy * BCx;
        }
        /// <summary>
        /// Intersects a polygon with a true circle through WPF CombinedGeometry and returns the
        /// vertices of the first figure of the flattened result. Flattened figures consist of
        /// PolyLineSegment parts, which the cast relies on.
        /// </summary>
        public List<System.Windows.Point> GetIntersectionOfPolygons(List<System.Windows.Point> poly1, System.Windows.Point center, double radius)
        {
            List<System.Windows.Point> poly = new List<System.Windows.Point>();
            var pathSegmentCollection = poly1.Skip(1).Select(p => new LineSegment { Point = p });
            var pathFigure = new PathFigure(poly1.First(), pathSegmentCollection, true);
            var pathGeometry = new PathGeometry(new[] { pathFigure });

            var circle = new EllipseGeometry();
            circle.RadiusX = radius;
            circle.RadiusY = radius;
            circle.Center = center;

            CombinedGeometry cg1 = new CombinedGeometry();
            cg1.Geometry1 = pathGeometry;
            cg1.Geometry2 = circle;
            cg1.GeometryCombineMode = GeometryCombineMode.Intersect;
            PathGeometry flatten = cg1.GetFlattenedPathGeometry();
            // A PathGeometry contains a collection of PathFigure objects. 
            // Each PathFigure represents an isolated section of the geometric path.

            foreach (PathFigure pf in flatten.Figures)
            {
                poly.Add(pf.StartPoint);

                // Enumerate the figure's segments and get the end point of each.
                // Most geometric paths will consist of line and curve segments, but 
                // path figures can contain other segment types as well. 
                foreach (PathSegment ps in pf.Segments)
                {
                    foreach (System.Windows.Point po in ((PolyLineSegment)ps).Points)
                    {
                        poly.Add(po);
                    }
                }
                return poly;
            }
            return poly;
        }
        /// <summary>
        /// Plain average of the vertices; an empty list gives NaN for both coordinates.
        /// </summary>
        public System.Windows.Point GetCenterPoly(List<System.Windows.Point> poly1)
        {
            double la = 0;
            double ye = 0;
            for (int i = 0; i < poly1.Count; i++)
            {
                la += poly1[i].X;
                ye += poly1[i].Y;
            }
            la = la / poly1.Count;
            ye = ye / poly1.Count;
            return new System.Windows.Point(la, ye);
        }
        /// <summary>
        /// Area-weighted centroid. The first vertex is appended to the caller's list to close it,
        /// and the area comes from SignedPolygonArea as an absolute value, so an orientation that
        /// turns Cx negative is corrected by negating both coordinates. The square (0,0), (2,0),
        /// (2,2), (0,2) gives sums 24 and 24 over 6 × 4, so (1, 1).
        /// </summary>
        public System.Windows.Point FindCentroid(List<System.Windows.Point> poly1)
        {
            poly1.Add(poly1[0]);
            double Cx=0, Cy=0, tmp;
            int n;
            for (n = 0; n < poly1.Count-1; n++)
            {
                tmp = poly1[n].X * poly1[n + 1].Y - poly1[n + 1].X * poly1[n].Y;
                Cx += (poly1[n].X + poly1[n + 1].X) * tmp;
                Cy += (poly1[n].Y + poly1[n + 1].Y) * tmp;
            }
            double tt = SignedPolygonArea(poly1);
            Cx /= (6 * tt);
            Cy /= (6 * tt);
            if (Cx < 0)
            {
                Cx = -Cx;
                Cy = -Cy;
            }
            return new System.Windows.Point(Cx, Cy);
        }
        /// <summary>
        /// type 0 uses the vertex-based clip below, and type 1 WPF CombinedGeometry, returning the
        /// first figure of the flattened intersection; any other type returns an empty list.
        /// </summary>
        public List<System.Windows.Point> GetIntersectionOfPolygons(List<System.Windows.Point> poly1, List<System.Windows.Point> poly2, int type)
        {
            List<System.Windows.Point> poly = new List<System.Windows.Point>();
            if (type == 0) poly = GetIntersectionOfPolygons(poly1, poly2);

            if (type == 1)
            {
                var pathSegmentCollection = poly1.Skip(1).Select(p => new LineSegment { Point = p });
                var pathFigure = new PathFigure(poly1.First(), pathSegmentCollection, true);
                var pathGeometry = new PathGeometry(new[] { pathFigure });

                var pathSegmentCollection2 = poly2.Skip(1).Select(p => new LineSegment { Point = p });
                var pathFigure2 = new PathFigure(poly2.First(), pathSegmentCollection2, true);
                var pathGeometry2 = new PathGeometry(new[] { pathFigure2 });

                CombinedGeometry cg1 = new CombinedGeometry();
                cg1.Geometry1 = pathGeometry;
                cg1.Geometry2 = pathGeometry2;
                cg1.GeometryCombineMode = GeometryCombineMode.Intersect;
                PathGeometry flatten = cg1.GetFlattenedPathGeometry();

                foreach (PathFigure pf in flatten.Figures)
                {
                    poly.Add(pf.StartPoint);

                    foreach (PathSegment ps in pf.Segments)
                    {
                        foreach (System.Windows.Point po in ((PolyLineSegment)ps).Points)
                        {
                            poly.Add(po);
                        }
                    }
                    return poly;
                }
            }
            return poly;
        }
        /// <summary>
        /// Collects the vertices of each polygon inside the other and all edge crossings, without
        /// duplicates, and orders them by angle around the lowest point; this order is a proper
        /// outline when the intersection is convex.
        /// </summary>
        public List<System.Windows.Point> GetIntersectionOfPolygons(List<System.Windows.Point> poly1, List<System.Windows.Point> poly2)
        {
            List<System.Windows.Point> clipped = new List<System.Windows.Point>();
            for (int i = 0; i < poly1.Count; i++)
            {
                if (IsPointInsidePoly(poly1[i], poly2))
                    AddPoints(clipped, new List<System.Windows.Point>() { poly1[i] });
            }
            for (int i = 0; i < poly2.Count; i++)
            {
                if (IsPointInsidePoly(poly2[i], poly1))
                    AddPoints(clipped, new List<System.Windows.Point>() { poly2[i] });
            }
            for (int i1 = 0, i2 = 1; i1 < poly1.Count; i1++, i2 = (i1 + 1 == poly1.Count) ? 0 : i1 + 1)
            {
                AddPoints(clipped, GetIntersectionPoints(poly1[i1], poly1[i2], poly2));
            }
            return new List<System.Windows.Point>(OrderClockwise(clipped.ToList()));
        }
        /// <summary>
        /// Graham-style hull: points are sorted by angle around the lowest point and pushed on a
        /// stack, popping while the last turn is not convex. The stack is returned top first.
        /// </summary>
        public List<System.Windows.Point> OrderClockwiseGrahamScan(List<System.Windows.Point> points)
        {
            System.Windows.Point lowestYPoint = points.OrderBy(p => p.Y).ThenBy(p => p.X).First();

            List<System.Windows.Point> sortedCounterClockwisePoints = OrderClockwise(points);
            Stack<System.Windows.Point> stack = new Stack<System.Windows.Point>();
            stack.Push(lowestYPoint);
            stack.Push(sortedCounterClockwisePoints[1]);
            for (int i = 2; i < sortedCounterClockwisePoints.Count; i++)
            {
                System.Windows.Point previousPoint = stack.Peek();
                System.Windows.Point nextTransitionalPoint = stack.ElementAtOrDefault(1);

                if ((nextTransitionalPoint != default(System.Windows.Point)
                    && IsConvexAngle(nextTransitionalPoint, previousPoint, sortedCounterClockwisePoints[i]))
                    || stack.Count == 2)
                {
                    stack.Push(sortedCounterClockwisePoints[i]);
                }
                else
                {
                    while (nextTransitionalPoint != default(System.Windows.Point) && !IsConvexAngle(nextTransitionalPoint, previousPoint, sortedCounterClockwisePoints[i]))
                    {
                        stack.Pop();
                        previousPoint = stack.Peek();
                        nextTransitionalPoint = stack.ElementAtOrDefault(1);
                    }
                    stack.Push(sortedCounterClockwisePoints[i]);
                }
            }
            stack.ToList().Reverse();
            return stack.ToList();
        }

        /// <summary>
        /// Compares two cross products taken at p2 and at p3; a product of at least 0 counts as
        /// convex.
        /// </summary>
        private bool IsConvexAngle(System.Windows.Point p1, System.Windows.Point p2, System.Windows.Point p3)
        {
            double zCross1 = (p2.X - p1.X) * (p3.Y - p2.Y) - (p2.Y - p1.Y) * (p3.X - p2.X);
            double zCross2 = (p3.X - p2.X) * (p1.Y - p3.Y) - (p3.Y - p2.Y) * (p1.X - p3.X);

            return zCross1 * zCross2 >= 0;
        }
        /// <summary>
        /// Sorts by polar angle in degrees from the pivot, which is the lowest point with the least
        /// X among ties, and then by distance from it. Empty input is returned unchanged.
        /// </summary>
        public List<System.Windows.Point> OrderClockwise(List<System.Windows.Point> points)
        {
            if (points.Count > 0)
            {
                System.Windows.Point pivot = points.OrderBy(p => p.Y).ThenBy(p => p.X).First();
                return points.OrderBy(
                    p =>
                    {
                        double angleRadians = Math.Atan2(p.Y - pivot.Y, p.X - pivot.X);
                        return (angleRadians * Rad2Deg);
                    })
                    .ThenBy(p =>
                        Math.Sqrt(Math.Pow(p.X - pivot.X, 2) + Math.Pow(p.Y - pivot.Y, 2))
                    ).ToList();
            }
            return points;
        }
        /// <summary>
        /// Adds only points not already present within EquityTolerance in both coordinates.
        /// </summary>
        void AddPoints(List<System.Windows.Point> pool, List<System.Windows.Point> newpoints)
        {
            bool alreadyInPool;
            foreach (System.Windows.Point p in newpoints)
            {
                alreadyInPool = false;
                foreach (System.Windows.Point p2 in pool)
                {
                    if (IsEqual(p2.X, p.X) && IsEqual(p2.Y, p.Y))
                    {
                        alreadyInPool = true;
                        break;
                    }
                }
                if (!alreadyInPool)
                    pool.Add(p);
            }
        }
        /// <summary>
        /// Returns the crossings of segment l1 with each edge of the closed polygon. (0, 0) is the
        /// no-crossing value of GetIntersectionPoint, so a crossing exactly at the origin is not
        /// reported.
        /// </summary>
        public virtual List<System.Windows.Point> GetIntersectionPoints(System.Windows.Point l1p1, System.Windows.Point l1p2, List<System.Windows.Point> poly)
        {
            List<System.Windows.Point> retPoints = new List<System.Windows.Point>();
            for (int i1 = 0; i1 < poly.Count; i1++)
            {
                int i2 = (i1 + 1 == poly.Count) ? 0 : i1 + 1;
                System.Windows.Point p = GetIntersectionPoint(l1p1, l1p2, poly[i1], poly[i2]);
                if (p != default(System.Windows.Point))
                    retPoints.Add(p);
            }
            return retPoints.ToList();
        }
        /// <summary>
        /// Even–odd ray test toward +X: each edge straddling the test height with its crossing to
        /// the right toggles the result. Points on an edge can go either way.
        /// </summary>
        public bool IsPointInsidePoly(System.Windows.Point test, List<System.Windows.Point> poly)
        {
            int i, j;
            bool c = false;
            for (i = 0, j = poly.Count - 1; i < poly.Count; j = i++)
            {
                if ((((poly[i].Y <= test.Y) && (test.Y < poly[j].Y)) ||
                    ((poly[j].Y <= test.Y) && (test.Y < poly[i].Y))) &&
                    (test.X < (poly[j].X - poly[i].X) * (test.Y - poly[i].Y) / (poly[j].Y - poly[i].Y) + poly[i].X))
                {
                    c = !c;
                }
            }
            return c;

        }
        /// <summary>
        /// Writes each line as A·x + B·y = C and solves by Cramer's rule; a near-zero determinant
        /// means parallel lines. The solution counts only if it lies within both segments' bounding
        /// boxes, with EquityTolerance at the edges. Segments (0,0)–(2,2) and (0,2)–(2,0) meet at
        /// (1, 1).
        /// </summary>
        public virtual System.Windows.Point GetIntersectionPoint(System.Windows.Point l1p1, System.Windows.Point l1p2, System.Windows.Point l2p1, System.Windows.Point l2p2)
        {
            double A1 = l1p2.Y - l1p1.Y;
            double B1 = l1p1.X - l1p2.X;
            double C1 = A1 * l1p1.X + B1 * l1p1.Y;

            double A2 = l2p2.Y - l2p1.Y;
            double B2 = l2p1.X - l2p2.X;
            double C2 = A2 * l2p1.X + B2 * l2p1.Y;

            double det = A1 * B2 - A2 * B1;
            if (IsEqual(det, 0))
            {//Lines are parallel
                return default(System.Windows.Point);
            }
            else
            {
                double x = (B2 * C1 - B1 * C2) / det;
                double y = (A1 * C2 - A2 * C1) / det;
                bool online1 = ((Math.Min(l1p1.X, l1p2.X) < x || IsEqual(Math.Min(l1p1.X, l1p2.X), x))
                    && (Math.Max(l1p1.X, l1p2.X) > x || IsEqual(Math.Max(l1p1.X, l1p2.X), x))
                    && (Math.Min(l1p1.Y, l1p2.Y) < y || IsEqual(Math.Min(l1p1.Y, l1p2.Y), y))
                    && (Math.Max(l1p1.Y, l1p2.Y) > y || IsEqual(Math.Max(l1p1.Y, l1p2.Y), y)));
                bool online2 = ((Math.Min(l2p1.X, l2p2.X) < x || IsEqual(Math.Min(l2p1.X, l2p2.X), x))
                    && (Math.Max(l2p1.X, l2p2.X) > x || IsEqual(Math.Max(l2p1.X, l2p2.X), x))
                    && (Math.Min(l2p1.Y, l2p2.Y) < y || IsEqual(Math.Min(l2p1.Y, l2p2.Y), y))
                    && (Math.Max(l2p1.Y, l2p2.Y) > y || IsEqual(Math.Max(l2p1.Y, l2p2.Y), y)));
                if (online1 && online2)
                    return new System.Windows.Point(x, y);
            }
            return default(System.Windows.Point);
        }
        /// <summary>
        /// True when the absolute difference is within EquityTolerance.
        /// </summary>
        private static bool IsEqual(double d1, double d2)
        {
            return Math.Abs(d1 - d2) <= EquityTolerance;
        }
        /// <summary>
        /// X of the circle's left point at height c.Y; centre (0,0), radius 5 and c.Y 3 give −4. A
        /// height outside the circle gives NaN.
        /// </summary>
        public double Point_left(System.Windows.Point center, double r, System.Windows.Point c)
        {
            double xO = center.X;
            double yO = center.Y;

            double y1 = c.Y;

            double twoR = Math.Sqrt(r * r - (y1 - yO) * (y1 - yO));
            double x1 = xO - twoR; ;

            return x1;
        }

        /// <summary>
        /// Distance from a to the line through c and d, from its slope-intercept form; c (0,0), d
        /// (2,0) and a (1,3) give 3.
        /// </summary>
        private double GetMinDistance(System.Windows.Point a, System.Windows.Point c, System.Windows.Point d)
        {
            double xA = a.X;
            double yA = a.Y;
            double mindist = 0;

            double xC = c.X;
            double yC = c.Y;
            double xD = d.X;
            double yD = d.Y;

            double k1 = (yD - yC) / (xD - xC);
            double b1 = (xD * yC - xC * yD) / (xD - xC);

            mindist = Math.Abs((k1 * xA - yA + b1) / Math.Sqrt(k1 * k1 + 1));
            return mindist;
        }
        /// <summary>
        /// Returns −1 unless the circle reaches the line through cp and dp. With bottom set it
        /// returns the right point of the circle at height dp.Y; otherwise it solves for the
        /// circle's crossings with that line and returns the larger X. b1 is taken relative to the
        /// centre height.
        /// </summary>
        public double Point_Right(System.Windows.Point center, double r, System.Windows.Point cp, System.Windows.Point dp, bool bottom)
        {
            double x1 = -1;
            double xO = center.X;
            double yO = center.Y;

            double xC = cp.X;
            double yC = cp.Y;
            double xD = dp.X;
            double yD = dp.Y;
            if (r > GetMinDistance(center, cp, dp))
            {
                if (bottom)
                {
                    x1 = Math.Sqrt(r * r - (yD - yO) * (yD - yO)) + xO;
                }
                else
                {
                    double k1 = (yD - yC) / (xD - xC);
                    double b1 = -k1 * xC + yC - yO;

                    double A = k1 * k1 + 1;
                    double B = -2 * xO + 2 * b1 * k1;
                    double C = xO * xO + b1 * b1 - r * r;

                    x1 = Equations1_2(A, B, C);
                }
            }
            return x1;
        }
        /// <summary>
        /// Larger real root of a·x² + b·x + c, or −1 when a is 0 or the discriminant is negative.
        /// </summary>
        private double Equations1_2(double a, double b, double c)
        {
            double disc = b * b - 4 * a * c;
            double t = -1;
            if (a != 0)
            {
                if (disc >= 0)
                {

                    double x1 = (-b + Math.Sqrt(disc)) / (2 * a);
                    double x2 = (-b - Math.Sqrt(disc)) / (2 * a);
                    t = Math.Max(x1, x2);

                }
                else
                    t = -1;
            }
            return t;
        }
        /// <summary>
        /// Equal width of N slices; 10 to 30 with N 8 gives 2.5.
        /// </summary>
        private double Slice_width(double point_left, double point_right, int N)
        {
            double delta_x = Math.Abs(point_right - point_left);
            return delta_x / N;
        }
        /// <summary>
        /// N + 1 boundaries from point_left; 10, 30 and N 4 give 10, 15, 20, 25, 30.
        /// </summary>
        private List<double> Slice_x_axis(double point_left, double point_right, int N)
        {
            List<double> WW = new List<double>();
            double width = Slice_width(point_left, point_right, N);
            double temp = point_left;
            for (int i = 0; i < N + 1; i++)
            {
                WW.Add(temp);
                temp += width;
            }
            return WW;
        }
        /// <summary>
        /// Lower-arc height y = cy − sqrt(r² − (x − cx)²) at each X; an X outside the circle gives
        /// NaN.
        /// </summary>
        private List<double> Side_bottom(List<double> slice_x, double center_x, double center_y, double r)
        {
            List<double> bottom_side = new List<double>();
            double x, side;
            foreach (double o in slice_x)
            {
                x = (double)o;
                side = center_y - Math.Sqrt(r * r - Math.Pow(x - center_x, 2));
                bottom_side.Add(side);
            }
            return bottom_side;
        }
        /// <summary>
        /// Profile height between c and d by linear interpolation, flat at c.Y left of c and at d.Y
        /// right of d.
        /// </summary>
        private List<double> Side_top(List<double> x, System.Windows.Point c, System.Windows.Point d)
        {
            List<double> top_side = new List<double>();
            double temp, side;
            foreach (double tx in x)
            {
                temp = (double)tx;
                side = 0;
                if (temp <= c.X)
                {
                    side = c.Y;
                }
                else if (temp > c.X && temp <= d.X)
                {
                    side = ((d.Y - c.Y) / (d.X - c.X)) * (temp - c.X) + c.Y;
                }
                else if (temp > d.X)
                {
                    side = d.Y;
                }
                top_side.Add(side);
            }

            return top_side;
        }
        /// <summary>
        /// Base angle of each slice in radians from its mid-base point (mx, my): atan((cx − mx) /
        /// (cy − my)). Centre (20, 30) and mid-base (14, 22) give atan(0.75) ≈ 0.644, positive left
        /// of the centre.
        /// </summary>
        private List<double> slice_theta(List<double> x, List<double> b, double center_x, double center_y, int N, int k = 1)
        {
            List<double> av_x = new List<double>();
            List<double> av_y = new List<double>();
            List<double> theta = new List<double>();
            for (int i = 0; i < N; i++)
            {
                av_x.Add((x[i] + x[i + 1]) / 2);
                av_y.Add((b[i] + b[i + 1]) / 2);
            }

            for (int i = 0; i < N; i++)
            {
                double bb = Math.Atan((center_x - av_x[i]) / (center_y - av_y[i]));
                theta.Add(bb);
            }

            return theta;
        }
        /// <summary>
        /// Weight of each slice: the area of the quadrilateral between its top and bottom at both
        /// boundaries, times gamma.
        /// </summary>
        private List<double> slice_W(List<double> x, List<double> t, List<double> b, int N, double gamma)
        {
            List<double> W = new List<double>();
            for (int i = 0; i < N; i++)
            {
                double AreaHelp = CalcArea(x[i], b[i], x[i], t[i], x[i + 1], t[i + 1], x[i + 1], b[i + 1]) * gamma;
                W.Add(AreaHelp);
            }
            return W;
        }
        private double CalcArea(double x1, double y1, double x2, double y2, double x3, double y3, double x4, double y4)
        {
            //Площадь четырёхугольника A(x1, y1), B(x2, y2), C(x3, y3), D(x4, y4) вычисляется разбиением на треугольники (A, B, D) и (B, C, D) по формуле Герона.
            //First side of the first triangle:
            double a = calcDistance(x1, y1, x2, y2);
            // Second side of the first triangle:
            double d = calcDistance(x4, y4, x1, y1);
            // This is the side that the first and the
            // second triangle share (i.e. B.D):
            double side = calcDistance(x2, y2, x4, y4);
            // The semi-perimeter of the first triangle:
            double halfPerim1 = (a + d + side) / 2;
            // First side of the second triangle:
            double b = calcDistance(x2, y2, x3, y3);
            // Second side of the second triangle:
            double c = calcDistance(x3, y3, x4, y4);
            // The semi-perimeter of the second triangle:
            double halfPerim2 = (b + c + side) / 2;
            // The area of the triangle (A,B,D) using
            // Heron’s formula:
            double area1 = Math.Sqrt(halfPerim1 * (halfPerim1 - a) * (halfPerim1 - d) * (halfPerim1 - side));
            // The area of the triangle (B,C,D) using
            // Heron’s formula:
            double area2 = Math.Sqrt(halfPerim2 * (halfPerim2 - b) * (halfPerim2 - c) * (halfPerim2 - side));
            // The total area of the quadrilateral
            double TotalArea = area1 + area2;
            return TotalArea;
        }
        private double CalcArea(System.Windows.Point x, double radius, List<System.Windows.Point> lp)
        {
            EllipseGeometry cir = new EllipseGeometry();
            cir.Center = x;
            cir.RadiusX = radius;
            cir.RadiusY = radius;



            var pathSegmentCollection2 = lp.Skip(1).Select(p => new LineSegment { Point = p });
            var pathFigure2 = new PathFigure(lp.First(), pathSegmentCollection2, true);
            var pathGeometry2 = new PathGeometry(new[] { pathFigure2 });

            CombinedGeometry cg1 = new CombinedGeometry();
            cg1.Geometry1 = cir;
            cg1.Geometry2 = pathGeometry2;
            cg1.GeometryCombineMode = GeometryCombineMode.Intersect;


            return 0;
        }
    }
}
