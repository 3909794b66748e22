/*
 * Keeps one geological cross-section: the ordered polyline of plan points that defines the
 * profile, the buildings and georadar plans chosen for it, and the WPF drawing of that plan. The
 * caller ticks buildings (Building.chkd) and plans (GeoplanInfo.IsChecked). UpdateBldIds then
 * copies those ticks into bldIds and grIds and drops profile points that belong to unticked
 * buildings. DrawPlan fits the chosen objects into a canvas and stores the scale and shifts in
 * private fields, which ConvXY2Plan and ConvXYFromPlan read afterwards, so conversions only make
 * sense after a draw. SectionWidth and GetPointOnSection measure distance along the polyline, and
 * SectionWidth also writes each point's running distance into graphPos.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using DBUtil;
using dorvatra.common;

namespace dorvatra.models
{
    public class GeoSection
    {
        /// <summary>
        /// Project that owns this section; buildings, georadar plans and every coordinate that
        /// DrawPlan uses come from it.
        /// </summary>
        Projects prj;
        public int id { get; set; }
        public List<int> bldIds { get; set; }
        public List<int> grIds { get; set; }
        public ObservableCollection<Building> Buildings
        {
            get
            {
                // Returns the project's whole building collection, not only the buildings listed
                // in bldIds.
                return prj.Buildings;
            }
        }
        public bool CanAddIsoLines
        {
            get
            {
                // True only while grIds is empty, so it reflects the last UpdateBldIds call rather
                // than the current ticks in Geoplans.
                return grIds.Count == 0;
            }
        }
        public string guid { get; private set; }
        public GeoSectionPurpose purpose { get; private set; }
        public ObservableCollection<GeoplanInfo> Geoplans { get; private set; }
        public string nm { get; set; }
        public List<GeoSectionTPInfo> section { get; set; }
        public ObservableCollection<Geometrization> geometrizations { get; set; }
        /// <summary>
        /// DrawPlan sets xShift, yShift and sc: sc is plan units per canvas pixel, and the shifts
        /// place the plan origin. All three stay 0 until the first draw.
        /// </summary>
        private double xShift { get; set; }
        private double yShift { get; set; }
        private double margin { get; set; }
        private double sc { get; set; }
        /// <summary>
        /// Lower plan bounds found by the last DrawPlan; they are recomputed on every draw that has
        /// a selection.
        /// </summary>
        private double minX { get; set; }
        private double minY { get; set; }
        /// <summary>
        /// AddPoint clears this flag when it refuses a duplicate of a point other than the first,
        /// and ExcludePoint sets it again when the first point is removed.
        /// </summary>
        private bool canaddpoint = true;
        public GeoSection(int pid, string pnm, Projects pPrj, string pguid, GeoSectionPurpose ppurpose)
        {            
            prj = pPrj;
            id = pid;
            purpose = ppurpose;
            // An id of 0 marks a new section, so a fresh id is taken from App.db under the
            // GEOSECTION key.
            if (id == 0)
            {                
                id = App.db.GetId("GEOSECTION", false, true);
            }
            guid = pguid;
            // An empty guid also means a new section and gets a newly generated one; any other
            // value is kept as given.
            if (guid == "")
            {
                guid = Guid.NewGuid().ToString();
            }            
            bldIds = new List<int>();
            grIds = new List<int>();
            section = new List<GeoSectionTPInfo>();
            geometrizations = new ObservableCollection<Geometrization>();
            nm = pnm;
            Geoplans = new ObservableCollection<GeoplanInfo>();
            // Builds one GeoplanInfo per project georadar plan, all unticked, so grIds stays empty
            // until UpdateBldIds reads the ticks.
            foreach (GeoRadarPlan plan in prj.GeoPlans)
            {               
                Geoplans.Add(new GeoplanInfo()
                {
                    Id = plan.Id,
                    Name = plan.Name
                });
               
            }
        }
        /// <summary>
        /// Преобразует координаты с экрана в метры
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public Point ConvXY2Plan(Point p)
        {
            // Maps plan coordinates to canvas pixels and flips Y because canvas Y grows downward.
            // With sc 0.5, xShift -10 and yShift 137.5, plan point (0,100) becomes ((0+10)/0.5,
            // (-100+137.5)/0.5) = (20,75).
            return new Point((p.X - xShift) / sc, (-p.Y + yShift) / sc);
        }
        public Point ConvXYFromPlan(Point p)
        {
            // Exact inverse of ConvXY2Plan: pixel (20,75) with the same fields gives back
            // (20*0.5-10, -(75*0.5-137.5)) = (0,100).
            return new Point(p.X * sc + xShift, -p.Y * sc + yShift);
        }
        /// <summary>
        /// Добавляет точку на лист, если такой точки еще нет (кроме первой)
        /// </summary>
        /// <param name="p"></param>
        public void AddPoint(GeoSectionTPInfo p)
        {
            // Points are compared after rounding X and Y to whole plan units, so (10.4,5) and
            // (9.6,5.2) count as the same point.
            bool exist = false;
            
            for (int i = 0; i < section.Count; i++)
            {
                if (Math.Round(p.planPoint.X) == Math.Round(section[i].planPoint.X))
                {
                    if (Math.Round(p.planPoint.Y) == Math.Round(section[i].planPoint.Y))
                    {
                        // A match with the first point (index 0) does not block the add, so a
                        // point equal to the start is still appended and can close the polyline
                        // back on itself.
                        if (i != 0)
                        {
                            canaddpoint = false;
                            exist = true;
                            break;
                        }
                    }
                }
            }
            if (!exist)
            {
                section.Add(p);
            }
        }
        public void ExcludePoint(Point p)
        {
            GeoSectionTPInfo ExPoint = null;
            // Only the first point whose rounded coordinates match is removed, even if several
            // entries share them.
            for (int i = 0; i < section.Count; i++)
            {
                if (Math.Round(p.X) == Math.Round(section[i].planPoint.X))
                {
                    if (Math.Round(p.Y) == Math.Round(section[i].planPoint.Y))
                    {
                        ExPoint = section[i];
                        // Removing the first point while canaddpoint is false sets it back to
                        // true; both branches then stop the search.
                        if (!canaddpoint && i==0)
                        {
                            canaddpoint = true;
                            break;
                        }
                        break;
                    }
                }
            }
            if (ExPoint != null)
            {
                section.Remove(ExPoint);
            }
        }
       
        public void SetPurpose(GeoSectionPurpose ppurpose)
        {
            purpose = ppurpose;
        }
        public Point GetPointOnSection(double x)
        {
            // With fewer than two points there is no line to walk, and the caller gets (-1,-1).
            Point res = new Point(-1, -1);
            if (section.Count > 1)
            {
                double path = 0;
                bool first = true;
                Point prev = section[0].planPoint;
                Point next = section[1].planPoint;
                foreach (GeoSectionTPInfo p in section)
                {
                    if (!first)
                    {
                        // Walks the polyline adding segment lengths. prev moves forward while the
                        // running length is still short of x, and next becomes the end of the
                        // segment where the length first reaches x.
                        path = path + GeoUtils.PointToPointDist(prev, p.planPoint);
                        if (path < x)
                        {
                            prev = p.planPoint;
                        }
                        else
                        {
                            next = p.planPoint;
                            break;
                        }
                    }
                    first = false;
                }
                double d = GeoUtils.PointToPointDist(prev, next);
                // m is how far past prev the target lies. For points (0,0),(3,4),(6,8) and x=7:
                // path reaches 10 on the second segment, d=5 and m=5-(10-7)=2, so the result is
                // (3+3*0.4, 4+4*0.4) = (4.2,5.6).
                double m = d - (path - x);
                res = new Point(prev.X + (next.X - prev.X) * (m / d), prev.Y + (next.Y - prev.Y) * (m / d));
            }
            return res;
        }
        // длина профиля
        public double SectionWidth()
        {
            // Returns the total polyline length. For (0,0),(3,4),(6,8) it returns 10, and the
            // graphPos values become 0, 5 and 10.
            double res = 0;
            if (section.Count > 1)
            {
                bool first = true;
                Point p0 = section[0].planPoint;
                foreach (GeoSectionTPInfo p in section)
                {
                    if (!first)
                    {
                        res = res + GeoUtils.PointToPointDist(p0, p.planPoint);
                        p0 = p.planPoint;

                    }
                    first = false;
                    // Writes the running distance into each point, the first point getting 0. This
                    // happens only when there are at least two points, so a lone point keeps its
                    // old graphPos.
                    p.graphPos = res;
                }
                return res;
            }
            else
            {
                return 0;
            }
        }
        private GeoSectionTPInfo GetSectTPInfoByTP(Int32 tpid)
        {
            // Returns the first section point tied to the given test place id, or null when none
            // is.
            foreach(GeoSectionTPInfo info in section.Where(x=>x.tpid == tpid))
            {
                return info;
            }
            return null;
        }
        public void UpdateBldIds()
        {
            // Rebuilds both id lists from scratch out of the current ticks, so an unticked
            // building or plan disappears from them.
            bldIds.Clear();
            grIds.Clear();
            foreach (GeoplanInfo plan in Geoplans.Where(x=>x.IsChecked))
            {
                grIds.Add(plan.Id);
            }
            foreach (Building bld in prj.Buildings.Where(x=>x.chkd))
            {
                bldIds.Add(bld.id);
            }
            // For every test place of an unticked building, the first matching profile point is
            // removed, so the profile never keeps points from a building that is no longer
            // selected.
            foreach (Building bld in prj.Buildings)
            {
                foreach (TestPlace tp in bld.TestPlaces)
                {
                    if (!bld.chkd)
                    {
                        GeoSectionTPInfo info = GetSectTPInfoByTP(tp.id);
                        if(info != null)
                        {
                            section.Remove(info);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Redraws the whole plan. Canvas size comes from ActualWidth/ActualHeight unless positive
        /// planWidth/planHeight override it, and nothing besides the optional background is drawn
        /// when no building or plan is selected.
        /// </summary>
        public void DrawPlan(Canvas CanvObj, double planWidth = 0, double planHeight = 0)
        {
            CanvObj.Children.Clear();
            double w = CanvObj.ActualWidth;
            double textSize = 12;
            // The name is split on '-': the first part labels the start of the profile and the
            // last part labels its end. A name without '-' gives the same text at both ends.
            string[] splitted = nm.Split('-');
            string p1 = splitted.First();
            string p2 = splitted.Last();
            if (planWidth > 0)
            {
                w = planWidth;
            }
            double h = CanvObj.ActualHeight;
            if (planHeight > 0)
            {
                // A positive planHeight switches to 20-point text and lays a white rectangle of
                // the given size at ZIndex 0 beneath everything else.
                h = planHeight;
                textSize = 20;
                Rectangle border = new Rectangle();
                border.Stroke = new SolidColorBrush(Colors.White);
                border.Fill = new SolidColorBrush(Colors.White);
                border.Width = planWidth;
                border.Height = planHeight;
                border.SetValue(Canvas.TopProperty, 0.0);
                border.SetValue(Canvas.LeftProperty, 0.0);
                border.SetValue(Canvas.ZIndexProperty, 0);               
                CanvObj.Children.Add(border);
            }
            margin = 20;
            if (bldIds.Count > 0 || grIds.Count() > 0)
            {
                // Starting sentinels of ±1e8 are replaced by the first real coordinate, so plan
                // coordinates are expected to lie inside that range.
                double maxX = -100000000;
                double maxY = -100000000;
                minX = 100000000;
                minY = 100000000;
                foreach (Building bld in prj.Buildings)
                {
                    if (bldIds.IndexOf(bld.id) >= 0)
                    {
                        // Only test places with infinalrep "1" widen the bounds, matching the
                        // markers drawn later.
                        foreach (TestPlace tp in bld.TestPlaces.Where(x=>x.infinalrep == "1"))
                        {
                            Point pnt = new Point(tp.x, tp.y);
                            if (pnt.X < minX)
                            {
                                minX = pnt.X;
                            }
                            if (pnt.Y < minY)
                            {
                                minY = pnt.Y;
                            }
                            if (pnt.X > maxX)
                            {
                                maxX = pnt.X;
                            }
                            if (pnt.Y > maxY)
                            {
                                maxY = pnt.Y;
                            }
                        }
                        // Bounds use only the first endpoint of each building line; the second
                        // endpoint is not checked.
                        foreach (BuildingPlan line in bld.Lines)
                        {
                            Point pnt0 = new Point(line.x1, line.y1);
                            if (pnt0.X < minX)
                            {
                                minX = pnt0.X;
                            }
                            if (pnt0.Y < minY)
                            {
                                minY = pnt0.Y;
                            }
                            if (pnt0.X > maxX)
                            {
                                maxX = pnt0.X;
                            }
                            if (pnt0.Y > maxY)
                            {
                                maxY = pnt0.Y;
                            }
                        }
                        foreach (BuildingRelief r in bld.Relief)
                        {
                            Point pnt = new Point(r.X, r.Y);
                            if (pnt.X < minX)
                            {
                                minX = pnt.X;
                            }
                            if (pnt.Y < minY)
                            {
                                minY = pnt.Y;
                            }
                            if (pnt.X > maxX)
                            {
                                maxX = pnt.X;
                            }
                            if (pnt.Y > maxY)
                            {
                                maxY = pnt.Y;
                            }
                        }
                    }
                }
                foreach (GeoRadarPlan plan in prj.GeoPlans)
                {
                    // A selected georadar plan contributes its whole stored rectangle to the
                    // bounds.
                    if (grIds.IndexOf(plan.Id) > -1)
                    {
                        if (plan.minX < minX)
                        {
                            minX = plan.minX;
                        }
                        if (plan.minY < minY)
                        {
                            minY = plan.minY;
                        }
                        if (plan.maxX > maxX)
                        {
                            maxX = plan.maxX;
                        }
                        if (plan.maxY > maxY)
                        {
                            maxY = plan.maxY;
                        }
                    }
                }
                // Scale is the larger of the X and Y ratios so both axes fit inside the margins.
                // With extents 200×100 on a 440×340 canvas: 200/400=0.5 and 100/300≈0.33, so
                // sc=0.5.
                sc = (maxX - minX) / (w - margin * 2);
                if (sc < (maxY - minY) / (h - margin * 2))
                {
                    sc = (maxY - minY) / (h - margin * 2);
                }
                xShift = minX - margin * sc;
                // xShift puts minX at the left margin. yShift centres the drawing vertically
                // around (h+margin/2)/2; in the 0.5 example the plan spans pixels 75 to 275,
                // centred on 175.
                yShift = maxY + (  (h + margin / 2) * sc - (maxY - minY) ) / 2;
                // A zero scale, for example when all collected points coincide, skips drawing, so
                // ConvXY2Plan never divides by zero here.
                if (sc > 0)
                {
                    // линии зданий
                    foreach (Building bld in prj.Buildings)
                    {
                        if (bldIds.IndexOf(bld.id) >= 0)
                        {
                            foreach (BuildingPlan l in bld.Lines)
                            {
                                Line line = new Line();
                                Point pp1 = ConvXY2Plan(new Point(l.x1, l.y1));
                                Point pp2 = ConvXY2Plan(new Point(l.x2, l.y2));
                                line.X1 = pp1.X;
                                line.Y1 = pp1.Y;
                                line.X2 = pp2.X;
                                line.Y2 = pp2.Y;
                                line.Stroke = Brushes.Black;
                                line.StrokeThickness = 1;
                                CanvObj.Children.Add(line);
                            }
                            // значки
                            foreach (TestPlace tp in bld.TestPlaces)
                            {
                                if (tp.infinalrep == "1")
                                {
                                    Point pp = ConvXY2Plan(new Point(tp.x, tp.y));
                                    // The test place's own marker2 and tb2 elements are moved here
                                    // rather than copied, and the label sits just below and right
                                    // of the marker.
                                    tp.marker2.SetValue(Canvas.TopProperty, pp.Y - tp.marker2.Height / 2);
                                    tp.marker2.SetValue(Canvas.LeftProperty, pp.X - tp.marker2.Width / 2);

                                    tp.tb2.SetValue(Canvas.TopProperty, pp.Y + tp.marker2.Height / 2);
                                    tp.tb2.SetValue(Canvas.LeftProperty, pp.X + tp.marker2.Width / 2);
                                    tp.tb2.FontSize = textSize;
                                    // A WPF element can have only one parent panel, so each marker
                                    // and label is removed from its previous canvas before being
                                    // added to this one.
                                    Canvas c = tp.marker2.Parent as Canvas;
                                    if (c != null)
                                    {
                                        c.Children.Remove(tp.marker2);
                                    }
                                    c = tp.tb2.Parent as Canvas;
                                    if (c != null)
                                    {
                                        c.Children.Remove(tp.tb2);
                                    }
                                    CanvObj.Children.Add(tp.marker2);
                                    CanvObj.Children.Add(tp.tb2);
                                }
                            }                            
                            // рельеф
                            foreach (BuildingRelief r in bld.Relief)
                            {
                                Point pp = ConvXY2Plan(new Point(r.X, r.Y));
                                // Equal width and radii of half App.TestPlaceSize make this
                                // rectangle a filled circle marking a relief point.
                                System.Windows.Shapes.Rectangle rr = new System.Windows.Shapes.Rectangle
                                {
                                    Width = Helper.getDbl(App.TestPlaceSize) / 2,
                                    Height = Helper.getDbl(App.TestPlaceSize) / 2,
                                    RadiusX = Helper.getDbl(App.TestPlaceSize) / 2,
                                    RadiusY = Helper.getDbl(App.TestPlaceSize) / 2,
                                    Stroke = Brushes.Black,
                                    Fill = new SolidColorBrush(Colors.Black)
                                };
                                TextBlock tt = new TextBlock();
                                rr.SetValue(Canvas.TopProperty, pp.Y - rr.Height / 2);
                                rr.SetValue(Canvas.LeftProperty, pp.X - rr.Width / 2);
                                tt.SetValue(Canvas.TopProperty, pp.Y - rr.Height / 2);
                                tt.SetValue(Canvas.LeftProperty, pp.X + rr.Width);
                                // The label shows the relief point's Z rounded to one decimal,
                                // followed by the metre unit text from App.Dict.
                                string dpth = Math.Round(r.Z, 1).ToString() + " " + App.Dict.GetValue("UNT_M");
                                tt.Text = dpth;
                                CanvObj.Children.Add(rr);
                                CanvObj.Children.Add(tt);
                            }
                        }
                    }
                    foreach(GeoRadarPlan plan in prj.GeoPlans)
                    {
                        if (grIds.IndexOf(plan.Id) > -1)
                        {
                            // Each selected georadar plan is drawn as its light-gray bounding
                            // rectangle, with its name in bold near the minX/minY corner.
                            System.Windows.Shapes.Polygon shp = new System.Windows.Shapes.Polygon();
                            shp.Points.Add(ConvXY2Plan(new Point(plan.minX, plan.minY)));
                            shp.Points.Add(ConvXY2Plan(new Point(plan.maxX, plan.minY)));
                            shp.Points.Add(ConvXY2Plan(new Point(plan.maxX, plan.maxY)));
                            shp.Points.Add(ConvXY2Plan(new Point(plan.minX, plan.maxY)));
                            shp.Stroke = Brushes.Black;
                            shp.StrokeThickness = 1;
                            shp.Fill = new SolidColorBrush(Colors.LightGray);
                            CanvObj.Children.Add(shp);
                            TextBlock tt = new TextBlock();
                            tt.Text = plan.Name;
                            Point pp = ConvXY2Plan(new Point(plan.minX, plan.minY));
                            tt.SetValue(Canvas.TopProperty, pp.Y - textSize * 0.5);
                            tt.SetValue(Canvas.LeftProperty, pp.X - textSize * 1.5);
                            // ZIndex 12 keeps labels above the shapes and lines added to the same
                            // canvas.
                            tt.SetValue(Canvas.ZIndexProperty, 12);
                            tt.FontSize = textSize;
                            tt.FontWeight = FontWeights.Bold;
                            CanvObj.Children.Add(tt);
                        }
                    }
                    // линия профиля
                    GeoSectionTPInfo prev = null;
                    // Consecutive section points are joined with 2-pixel lines, twice the width of
                    // building lines. The first point instead gets the start label, placed to its
                    // left.
                    foreach (GeoSectionTPInfo p in section)
                    {
                        if (prev != null)
                        {
                            Line line = new Line();
                            Point pp1 = ConvXY2Plan(prev.planPoint);
                            Point pp2 = ConvXY2Plan(p.planPoint);
                            line.X1 = pp1.X;
                            line.Y1 = pp1.Y;
                            line.X2 = pp2.X;
                            line.Y2 = pp2.Y;
                            line.Stroke = Brushes.Black;
                            line.StrokeThickness = 2;
                            CanvObj.Children.Add(line);
                        }
                        else
                        {
                            // первый профиль - название с 1 строны                            
                            TextBlock tt = new TextBlock();
                            tt.Text = p1;
                            Point pp = ConvXY2Plan(p.planPoint);
                            tt.SetValue(Canvas.TopProperty, pp.Y - textSize*0.5);
                            tt.SetValue(Canvas.LeftProperty, pp.X - textSize*1.5);
                            tt.SetValue(Canvas.ZIndexProperty, 12);
                            tt.FontSize = textSize;
                            tt.FontWeight = FontWeights.Bold;
                            CanvObj.Children.Add(tt);
                        }
                        prev = p;
                    }
                    //последний профиль - название с 2 строны
                    if (prev != null)
                    {
                        // After the loop prev holds the last point, which gets the end label to
                        // its right. A single-point section therefore shows both labels on the
                        // same point.
                        TextBlock tt = new TextBlock();
                        tt.Text = p2;
                        Point pp = ConvXY2Plan(prev.planPoint);
                        tt.SetValue(Canvas.TopProperty, pp.Y - textSize * 0.5);
                        tt.SetValue(Canvas.LeftProperty, pp.X + textSize * 1.5);
                        tt.SetValue(Canvas.ZIndexProperty, 12);
                        tt.FontSize = textSize;
                        tt.FontWeight = FontWeights.Bold;
                        
                        CanvObj.Children.Add(tt);
                    }
                }
            }
        }
        public void Save()
        {            
            // Saving goes through App.prj rather than the prj field passed to the constructor.
            App.prj.SaveGeosections();
        }
    }
    /// <summary>
    /// Row for one georadar plan in the section's selection list; UpdateBldIds reads IsChecked to
    /// fill grIds.
    /// </summary>
    public class GeoplanInfo
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public bool IsChecked { get; set; }
    }
    public class GeoSectionTPInfo
    {
        public Point planPoint { get; set; }
        public int tpid { get; set; }
        public string tpnm { get; set; }
        /// <summary>
        /// Distance from the start of the polyline to this point, filled in by SectionWidth.
        /// </summary>
        public double graphPos { get; set; }
        public GeoSectionTPInfo(Point pplanPoint, int ptpid, string ptpnm)
        {
            planPoint = pplanPoint;
            tpid = ptpid;
            tpnm = ptpnm;
        }
    }
}
