/*
 * Builds and serves the canvas shapes for one GeoRadarPlan on the plan view. PrepareItem must run
 * first, after plan is set: it fills ShapeElements and TextBlockElements, and sets rect, line, tb
 * and pol. The other members read pol's points, so hit tests, the hover frame and the corner
 * handles all follow the same four-corner outline. The plan's geometry is fixed here: Move and
 * AddCorner do not change it, and editing goes through ShowForm and Save instead.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Shapes;
using System.Windows.Controls;
using System.Windows.Media;
using dorvatra.common;
using dorvatra.models;
using dorvatra.forms;

namespace dorvatra.graphmodels
{
    public class GeoRadarPlanItem : IPlanItem
    {
        public GeoRadarPlan plan { get; set; }
        public Rectangle rect { get; set; }
        public Line line { get; set; }
        public TextBlock tb { get; set; }
        public Polygon pol { get; set; }
        public bool IsFinished { get; private set; }
        public PlanItemType ItemType => PlanItemType.GeoRadarPlan;
        public ObservableCollection<Shape> ShapeElements { get; set; }
        public ObservableCollection<TextBlock> TextBlockElements {get; set; }

        public void PrepareItem()
        {
            // Both collections are replaced on every call, so a caller that already put the old
            // elements on a canvas has to remove them itself.
            ShapeElements = new ObservableCollection<Shape>();
            TextBlockElements = new ObservableCollection<TextBlock>();

            Coordinates tmp1 = new Coordinates(plan.X, plan.Y, "L");
            // Opposite corner of the outline: the start point shifted by the plan's extents. For
            // example, X=10, minX=2 and maxX=7 give 10+7-2=15.
            Coordinates tmp2 = new Coordinates(plan.X + plan.maxX - plan.minX, plan.Y + plan.maxY - plan.minY, "L");

            this.rect = new System.Windows.Shapes.Rectangle();
            // The label box is sized from the TestPlaceSize setting: full width and a quarter of
            // that as height. Example: size 40 gives a 40 by 10 box.
            this.rect.Width = DBUtil.Helper.getDbl(App.TestPlaceSize);
            this.rect.Height = DBUtil.Helper.getDbl(App.TestPlaceSize) / 4;
            // The box sits two box-heights below and two box-widths to the left of the start
            // corner, so the leader line below can link it to the outline.
            this.rect.SetValue(Canvas.TopProperty, tmp1.CanvY + this.rect.Height * 2);
            this.rect.SetValue(Canvas.LeftProperty, tmp1.CanvX - this.rect.Width * 2);
            this.rect.SetValue(Canvas.ZIndexProperty, 1002);
            this.rect.Stroke = System.Windows.Media.Brushes.Black;
            this.rect.Fill = new System.Windows.Media.SolidColorBrush(Colors.White);

            this.rect.SetValue(Canvas.ZIndexProperty, 1003);
            ShapeElements.Add(rect);

            this.line = new Line();
            this.line.Stroke = System.Windows.Media.Brushes.Black;
            this.line.X1 = tmp1.CanvX - this.rect.Width;
            this.line.Y1 = tmp1.CanvY + this.rect.Height * 2;
            // The leader line runs from the box toward the outline; its far end is offset by one
            // TestPlaceSize in both axes.
            this.line.X2 = tmp1.CanvX - this.rect.Width * 1.8 + DBUtil.Helper.getDbl(App.TestPlaceSize);
            this.line.Y2 = tmp1.CanvY + this.rect.Height * 2 - DBUtil.Helper.getDbl(App.TestPlaceSize);
            this.line.SetValue(Canvas.ZIndexProperty, 1003);
            ShapeElements.Add(line);

            this.tb = new System.Windows.Controls.TextBlock();
            this.tb.SetValue(Canvas.TopProperty, tmp1.CanvY + this.rect.Height * 2);
            // The name label shares the box's top edge but is shifted only half a box-width left,
            // so it does not line up exactly with the box.
            this.tb.SetValue(Canvas.LeftProperty, tmp1.CanvX - this.rect.Width /2);
            this.tb.SetValue(Canvas.ZIndexProperty, 1002);
            this.tb.Text = this.plan.Name;
            this.tb.Background = new System.Windows.Media.SolidColorBrush(Colors.White);
            this.tb.SetValue(Canvas.ZIndexProperty, 1003);
            TextBlockElements.Add(tb);

            this.pol = new Polygon();
            // Corners are added in the order start, (end X, start Y), end, (start X, end Y).
            // GetCornerIdx and GetCornerFrames both rely on this index order.
            this.pol.Points.Add(new Point(tmp1.CanvX, tmp1.CanvY));
            this.pol.Points.Add(new Point(tmp2.CanvX, tmp1.CanvY));
            this.pol.Points.Add(new Point(tmp2.CanvX, tmp2.CanvY));
            this.pol.Points.Add(new Point(tmp1.CanvX, tmp2.CanvY));
            this.pol.Stroke = System.Windows.Media.Brushes.Black;
            this.pol.StrokeThickness = 1;
            this.pol.Fill = new SolidColorBrush(System.Windows.Media.Color.FromArgb(80, 80, 80, 80));
            this.pol.SetValue(Canvas.ZIndexProperty, 1003);
            ShapeElements.Add(pol);
        }

        public bool IsPointOnItem(double px, double py)
        {
            bool rslt = false;
            // The incoming point goes through Coordinates so that it is compared in the same
            // CanvX/CanvY space as the polygon points.
            Coordinates pnt = new Coordinates(px, py, "L");

            if (this.pol != null)
            {
                Point prev = new Point(0, 0);
                bool first = false;

                // Tests the segments between points that follow each other in the list: point 0 to
                // 1, 1 to 2, and 2 to 3.
                foreach (Point p in this.pol.Points)
                {
                    if (!first)
                    {
                        prev = p;
                        first = true;
                    }
                    else
                    {
                        double dist = dorvatra.common.GeoUtils.PointToLineDist(new Point(pnt.CanvX, pnt.CanvY), prev, p);
                        // A hit needs a distance under half of TestPlaceSize. With a size of 20, a
                        // point 9.9 away from a segment counts and a point 10 away does not.
                        if (dist < DBUtil.Helper.getDbl(App.TestPlaceSize) / 2)
                        {
                            return true;
                        }

                        prev = p;
                    }
                }
            }

            // Reached only if no segment was close enough, or if PrepareItem has not built pol
            // yet.
            return rslt;
        }

        public Shape GetFrame()
        {
            // The hover frame is a new polygon holding copies of pol's points, so it can be added
            // to and removed from the canvas without touching pol.
            System.Windows.Shapes.Polygon rslt = new Polygon();
            foreach (var v in this.pol.Points)
            {
                rslt.Points.Add(v);
            }
            rslt.Stroke = new SolidColorBrush(App.PlanLineColor);
            rslt.SetValue(Canvas.ZIndexProperty, 1004);
            rslt.StrokeThickness = DBUtil.Helper.getDbl(App.PlanLineThickness);
            return rslt;
        }

        public List<Rectangle> GetCornerFrames()
        {
            List<Rectangle> rslt = new List<Rectangle>();
            // Adds one square handle per outline point, centered on that point. Because the square
            // is as tall as it is wide, Width/2 is correct for both Top and Left.
            foreach (var v in this.pol.Points)
            {
                Rectangle rect = new Rectangle();
                rect.Stroke = new SolidColorBrush(App.PlanCornerColor);
                rect.Width = DBUtil.Helper.getDbl(App.PlanCornerSize);
                rect.Height = DBUtil.Helper.getDbl(App.PlanCornerSize);
                rect.SetValue(Canvas.TopProperty, v.Y - rect.Width / 2);
                rect.SetValue(Canvas.LeftProperty, v.X - rect.Width/2);
                rect.SetValue(Canvas.ZIndexProperty, 1001);
                rect.StrokeThickness = DBUtil.Helper.getDbl( App.PlanCorneThickness );
                rslt.Add(rect);
            }
            return rslt;
        }

        public void UpdateElements()
        {
        }

        public void Move(double px, double py, int cornerIdx = -1)
        {
            // Does not change the outline, so dragging this item in PlanItems.MoveItem leaves its
            // shapes where they are.
            this.UpdateElements();
        }

        public int GetCornerIdx(double x, double y)
        {
            int rslt = -1;
            int cnt = 0;
            // Returns the index of the first corner within 4 units of (x, y), or -1 when no corner
            // is that close. Unlike IsPointOnItem, the point is used as passed, without
            // Coordinates.
            foreach (var v in this.pol.Points)
            {
                if (GeoUtils.PointToPointDist(v, new Point(x, y)) <= 4)
                {
                    return cnt;
                }
                cnt++;
            }
            return rslt;
        }

        public bool AddCorner(double x, double y)
        {
            // Returning false tells PlanItems.AddItem not to finish the item after a click.
            return false;
        }

        public void AddFinish()
        {
            this.IsFinished = true;
        }

        public void Delete()
        {
        }

        public void Save()
        {
            this.plan.Save();
        }
        public void ShowForm()
        {
            // ShowDialog is modal, so this call blocks until the user closes the form. The view
            // model edits the same plan object that Save writes.
            GeoPhysic_Form frm = new GeoPhysic_Form();
            GeoPhysic_ViewModel vm = new GeoPhysic_ViewModel(plan);
            frm.DataContext = vm;
            frm.ShowDialog();
        }
    }
}
