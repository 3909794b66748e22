/*
 * Draws a geo section on the plan canvas as a solid polyline labelled with the section name at
 * both ends, and edits its points. Each point is a GeoSectionTPInfo holding a plan position,
 * together with the id and name of the test place at that position. UpdateElements refreshes those
 * ids and names on every redraw by looking up App.prj.GetTestPlace. PrepareItem rebuilds the
 * polyline and both labels, while UpdateElements only moves existing vertices and the labels, so
 * adding points goes through PrepareItem first. A section grows by appending points with AddCorner
 * and ends with AddFinish, which drops the trailing point and saves.
 */
using DBUtil;
using dorvatra.common;
using dorvatra.forms;
using dorvatra.models;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace dorvatra.graphmodels
{
    public class GeoSectionPlanItem : IPlanItem
    {
        /// <summary>
        /// Registers a new section in the project list, starting with two identical points at plan
        /// position (x, y). The second point is the one AddFinish removes if no corners were added.
        /// </summary>
        public GeoSectionPlanItem(double x, double y)
        {
            section = new GeoSection(0, "New section", App.prj, "", GeoSectionPurpose.gsCommon);
            section.section.Add(new GeoSectionTPInfo(new Point (x,y), 0, ""));
            section.section.Add(new GeoSectionTPInfo(new Point(x, y), 0, ""));
            App.prj.GeoSections.Add(section);
            PrepareItem();
            UpdateElements();
        }

        /// <summary>
        /// Leaves section, line and both labels unset, so section must be assigned and PrepareItem
        /// run before the item is drawn or edited.
        /// </summary>
        public GeoSectionPlanItem()
        {
            IsFinished = false;
        }

        public GeoSection section
        {
            get;
            set;
        }

        public Polyline line
        {
            get;
            set;
        }

        public TextBlock tb1
        {
            get;
            set;
        }

        public bool IsFinished { get; private set; }

        public TextBlock tb2
        {
            get;
            set;
        }

        public PlanItemType ItemType
        {
            get
            {
                return PlanItemType.Section;
            }
        }

        public ObservableCollection<Shape> ShapeElements
        {
            get;
            set;
        }

        public ObservableCollection<TextBlock> TextBlockElements
        {
            get;
            set;
        }

        /// <summary>
        /// Same hit test as for geo models: each polyline segment is checked against half of
        /// TestPlaceSize in canvas units, and the test stops at the first close segment.
        /// </summary>
        public bool IsPointOnItem(double px, double py)
        {
            bool res = false;
            Coordinates crd = new Coordinates(px, py, "L");
            if (line != null)
            {
                Point p1 = new Point(0, 0);
                bool first = false;
                foreach (Point p2 in line.Points)
                {
                    if (!first)
                    {
                        p1 = p2;
                        first = true;
                        continue;
                    }
                    double dist = GeoUtils.PointToLineDist(new Point(crd.CanvX, crd.CanvY), p1, p2);
                    if (dist < Helper.getDbl(App.TestPlaceSize) / 2)
                    {
                        return true;
                    }
                    p1 = p2;
                }
            }
            return res;
        }

        /// <summary>
        /// Returns a highlight copy of the section line drawn at z-index 1004, above the line
        /// itself at 1003.
        /// </summary>
        public Shape GetFrame()
        {
            Polyline res = new Polyline();
            foreach (Point p in line.Points)
            {
                res.Points.Add(p);
            }
            res.Stroke = new SolidColorBrush(App.PlanLineColor);

            res.SetValue(Canvas.ZIndexProperty, 1004);
            res.StrokeThickness = Helper.getDbl(App.PlanLineThickness);
            return res;
        }

        /// <summary>
        /// One square marker per vertex, each centred on that vertex.
        /// </summary>
        public List<Rectangle> GetCornerFrames()
        {
            List<Rectangle> lres = new List<Rectangle>();
            foreach (Point p in line.Points)
            {
                Rectangle bordershape = new Rectangle();
                bordershape.Stroke = new SolidColorBrush(App.PlanCornerColor);
                bordershape.Width = Helper.getDbl(App.PlanCornerSize);
                bordershape.Height = Helper.getDbl(App.PlanCornerSize);
                bordershape.SetValue(Canvas.TopProperty, p.Y - bordershape.Width / 2);
                bordershape.SetValue(Canvas.LeftProperty, p.X - bordershape.Width / 2);
                bordershape.SetValue(Canvas.ZIndexProperty, 1001);
                bordershape.StrokeThickness = Helper.getDbl(App.PlanCorneThickness);
                lres.Add(bordershape);
            }
            return lres;
        }

        /// <summary>
        /// Recreates the shape and label collections, then places tb1 at the first vertex and tb2
        /// at the last vertex. Both labels use the same half-TestPlaceSize offset below and to the
        /// left. With no points, neither label is created.
        /// </summary>
        public void PrepareItem()
        {
            ShapeElements = new ObservableCollection<Shape>();
            TextBlockElements = new ObservableCollection<TextBlock>();

            line = new Polyline();
            Point cp = new Point(0, 0);
            Point p = new Point(0, 0);
            bool first = false;
            Coordinates crd = null;
            foreach (GeoSectionTPInfo gstpi in section.section)
            {
                crd = new Coordinates(gstpi.planPoint.X, gstpi.planPoint.Y, "L");
                line.Points.Add(new Point(crd.CanvX, crd.CanvY));
                if (!first)
                {
                    cp = new Point(crd.CanvX, crd.CanvY);
                    first = true;
                }
            }
            if (section.section.Count > 0)
            {
                
                // crd still holds the last point converted in the loop, so p is the final vertex
                // in canvas coordinates.
                p = new Point(crd.CanvX, crd.CanvY);
                line.StrokeThickness = 3;
                line.Stroke = new SolidColorBrush(Colors.Black);
                line.SetValue(Canvas.ZIndexProperty, 1003);
                ShapeElements.Add(line);

                tb1 = new TextBlock();
                tb1.SetValue(System.Windows.Controls.Canvas.TopProperty, cp.Y + Helper.getDbl(App.TestPlaceSize) / 2);
                tb1.SetValue(System.Windows.Controls.Canvas.LeftProperty, cp.X - Helper.getDbl(App.TestPlaceSize) / 2);
                tb1.SetValue(System.Windows.Controls.Canvas.ZIndexProperty, 1002);
                tb1.Text = section.nm;
                tb1.Background = new SolidColorBrush(Colors.LightYellow);
                tb1.SetValue(Canvas.ZIndexProperty, 1003);
                TextBlockElements.Add(tb1);

                tb2 = new TextBlock();
                tb2.SetValue(System.Windows.Controls.Canvas.TopProperty, p.Y + Helper.getDbl(App.TestPlaceSize) / 2);
                tb2.SetValue(System.Windows.Controls.Canvas.LeftProperty, p.X - Helper.getDbl(App.TestPlaceSize) / 2);
                tb2.SetValue(System.Windows.Controls.Canvas.ZIndexProperty, 1002);
                tb2.Text = section.nm;
                tb2.Background = new SolidColorBrush(Colors.LightYellow);
                tb2.SetValue(Canvas.ZIndexProperty, 1003);
                TextBlockElements.Add(tb2);
            }
        }

        /// <summary>
        /// Each point's test place link is rewritten from whatever test place lies at its plan
        /// position, and set to 0 and "" when there is none. Dragging a point off a test place
        /// therefore clears its link.
        /// </summary>
        public void UpdateElements()
        {
            Point cp = new Point(0, 0);
            Point lp = new Point(0, 0);
            bool first = false;
            Coordinates crd = null;
            int i = 0;
            TestPlace tp;
            foreach (GeoSectionTPInfo gstpi in section.section)
            {
                tp = App.prj.GetTestPlace(gstpi.planPoint.X, gstpi.planPoint.Y);
                if (tp != null)
                {
                    gstpi.tpid = tp.id;
                    gstpi.tpnm = tp.nm;
                }
                else
                {
                    gstpi.tpid = 0;
                    gstpi.tpnm = "";
                }
                // Only vertices the polyline already holds are repositioned. tb2 follows the last
                // point converted here rather than the last point in the list.
                if (line.Points.Count > i)
                {
                    crd = new Coordinates(gstpi.planPoint.X, gstpi.planPoint.Y, "L");
                    line.Points[i] = new Point(crd.CanvX, crd.CanvY);
                    if (!first)
                    {
                        cp = new Point(crd.CanvX, crd.CanvY);
                        first = true;
                    }
                }
                i++;
            }
            lp = new Point(crd.CanvX, crd.CanvY);
            tb1.SetValue(System.Windows.Controls.Canvas.TopProperty, cp.Y + Helper.getDbl(App.TestPlaceSize) / 2);
            tb1.SetValue(System.Windows.Controls.Canvas.LeftProperty, cp.X - Helper.getDbl(App.TestPlaceSize) / 2);
            tb2.SetValue(System.Windows.Controls.Canvas.TopProperty, lp.Y + Helper.getDbl(App.TestPlaceSize) / 2);
            tb2.SetValue(System.Windows.Controls.Canvas.LeftProperty, lp.X - Helper.getDbl(App.TestPlaceSize) / 2);

        }

        /// <summary>
        /// With -1, px and py are a canvas offset applied to every point. Otherwise they give the
        /// new canvas position of one point. An index past the end is ignored, and there are no
        /// shape rules to keep.
        /// </summary>
        public void Move(double px, double py, int pcornerIdx = -1)
        {
            if (pcornerIdx == -1)
            {
                foreach (GeoSectionTPInfo gstpi in section.section)
                {
                    Coordinates crd = new Coordinates(gstpi.planPoint.X, gstpi.planPoint.Y, "L");
                    Coordinates crd2 = new Coordinates(crd.CanvX + px, crd.CanvY + py, "C");
                    gstpi.planPoint = new Point(crd2.PlanX, crd2.PlanY);
                }
            }
            else
            {
                if (section.section.Count > pcornerIdx)
                {
                    Coordinates crd = new Coordinates(section.section[pcornerIdx].planPoint.X, section.section[pcornerIdx].planPoint.Y, "L");
                    Coordinates crd2 = new Coordinates(px, py, "C");
                    section.section[pcornerIdx].planPoint = new Point(crd2.PlanX, crd2.PlanY);
                }
            }
            UpdateElements();
        }

        /// <summary>
        /// Returns the first vertex within 4 canvas units of plan point x, y, or -1.
        /// </summary>
        public int GetCornerIdx(double x, double y)
        {
            Coordinates crd = new Coordinates(x, y, "L");
            int idx = -1;
            int i = 0;
            foreach (Point p in line.Points)
            {
                if (GeoUtils.PointToPointDist(p, new Point(crd.CanvX, crd.CanvY)) <= 4)
                {
                    return i;
                }
                i++;
            }
            return idx;
        }

        /// <summary>
        /// Appends a plan point with no test place link; UpdateElements fills the link in right
        /// away. It always returns false, so a section never reports itself as complete here.
        /// </summary>
        public bool AddCorner(double x, double y)
        {
            section.section.Add(new GeoSectionTPInfo(new Point(x, y), 0, ""));
            PrepareItem();
            UpdateElements();
            return false;
        }

        /// <summary>
        /// Drops the last point, then rebuilds, relinks and saves. Example: the start points [P, P]
        /// plus corners Q and R give [P, P, Q, R], and AddFinish leaves [P, P, Q].
        /// </summary>
        public void AddFinish()
        {
            IsFinished = true;
            section.section.Remove(section.section.Last());
            PrepareItem();
            UpdateElements();
            Save();
        }


        /// <summary>
        /// Removes the section from the project list and then calls Save on it, with no separate
        /// delete call.
        /// </summary>
        public void Delete()
        {
            App.prj.GeoSections.Remove(section);
            Save();
        }


        public void Save()
        {
            section.Save();
        }

        /// <summary>
        /// After the modal editor closes, both labels are reset to section.nm so a renamed section
        /// shows its new name without a rebuild.
        /// </summary>
        public void ShowForm()
        {
            GeoSection_Form frm = new GeoSection_Form();
            GeoSection_ViewModel gvm = new GeoSection_ViewModel(section);
            frm.DataContext = gvm;
            frm.ShowDialog();
            tb1.Text = section.nm;
            tb2.Text = section.nm;
        }

    }
}
