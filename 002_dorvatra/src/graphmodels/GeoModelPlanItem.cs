/*
 * Draws a geo model's boundary on the plan canvas as a dashed polyline with a name label, and
 * edits that boundary as the whole item is moved or single corners are dragged. Bounds are stored
 * in plan coordinates: Coordinates with "L" turns a plan point into CanvX/CanvY, and with "C"
 * turns a canvas point back into PlanX/PlanY. PrepareItem rebuilds the polyline and label from
 * model.Bounds. UpdateElements only rewrites vertices the polyline already has and moves the
 * label, so each change that adds points runs PrepareItem first. Trapezoid models are kept as five
 * points whose last equals the first, and Move reshapes them so their sides stay linked;
 * Additional models are free polygons that AddFinish closes.
 */
using DBUtil;
using dorvatra.common;
using dorvatra.forms;
using dorvatra.models;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace dorvatra.graphmodels
{
    public class GeoModelPlanItem : IPlanItem
    {
        /// <summary>
        /// Creates a new, unfinished model at plan point (x, y) and registers it in the project
        /// list. It starts with two identical bounds points, so the first AddCorner call brings a
        /// trapezoid to three points, which AddCorner then completes to five.
        /// </summary>
        public GeoModelPlanItem(double x, double y, BuildType pbuildType)
        {
            model = new GeoModel(0) { Name = "New Model" };
            model.SetModelType(pbuildType);
            model.AddBoundsPoint(new Point(x, y));
            model.AddBoundsPoint(new Point(x, y));
            App.prj.GeoModels.Add(model);
            PrepareItem();
            UpdateElements();
            IsFinished = false;
        }

        /// <summary>
        /// Picks which reshaping rules Move and AddCorner apply. Any type other than Trapezoid or
        /// Additional gets no corner-specific handling.
        /// </summary>
        private BuildType BuildType { get { return model.ModelType; } }


        /// <summary>
        /// While false, Move does not keep the first and last points of an Additional polygon in
        /// sync, since the polygon is not yet closed.
        /// </summary>
        public bool IsFinished { get; private set; }

        /// <summary>
        /// Leaves model, pol and tb1 unset, so the caller must assign model and run PrepareItem
        /// before drawing, hit testing or moving the item.
        /// </summary>
        public GeoModelPlanItem()
        {
            IsFinished = true;

        }

        public GeoModel model
        {
            get;
            set;
        }

        public Polyline pol
        {
            get;
            set;
        }

        public TextBlock tb1
        {
            get;
            set;
        }

        public PlanItemType ItemType
        {
            get
            {
                return PlanItemType.ModelBounds;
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
        /// Hit test in canvas units that checks the point against each polyline segment in turn. It
        /// stops at the first segment closer than half of TestPlaceSize, and returns false when the
        /// polyline has fewer than two points or is null.
        /// </summary>
        public bool IsPointOnItem(double px, double py)
        {
            bool res = false;
            Coordinates crd = new Coordinates(px, py, "L");
            if (pol != null)
            {
                Point p1 = new Point(0, 0);
                bool first = false;
                foreach (Point p2 in pol.Points)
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
        /// Returns a separate highlight copy of the outline. Its z-index of 1004 puts it above the
        /// item's own polyline at 1003.
        /// </summary>
        public Shape GetFrame()
        {
            Polyline res = new Polyline();
            foreach (Point p in pol.Points)
            {
                res.Points.Add(p);
            }
            res.Stroke = new SolidColorBrush(App.PlanLineColor);

            res.SetValue(Canvas.ZIndexProperty, 1004);
            res.StrokeThickness = Helper.getDbl(App.PlanLineThickness);
            return res;
        }

        /// <summary>
        /// Builds one square marker per polyline vertex, including the closing duplicate. Each
        /// marker is centred by shifting it half its size up and left.
        /// </summary>
        public List<Rectangle> GetCornerFrames()
        {
            List<Rectangle> lres = new List<Rectangle>();
            foreach (Point p in pol.Points)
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
        /// Throws away and recreates the shape and label collections, so anything holding the old
        /// collections or polyline no longer sees updates. The label is anchored at the first
        /// vertex: it sits half a TestPlaceSize below that vertex and half a TestPlaceSize to its
        /// left.
        /// </summary>
        public void PrepareItem()
        {
            ShapeElements = new ObservableCollection<Shape>();
            TextBlockElements = new ObservableCollection<TextBlock>();

            pol = new Polyline();
            Point cp = new Point(0, 0);
            bool first = false;
            Coordinates crd = null;
            foreach (Point p in model.Bounds)
            {
                crd = new Coordinates(p.X, p.Y, "L");
                pol.Points.Add(new Point(crd.CanvX, crd.CanvY));
                if (!first)
                {
                    cp = new Point(crd.CanvX, crd.CanvY);
                    first = true;
                }
            }
            // An empty bounds list leaves pol with no points and tb1 not created.
            if (model.Bounds.Count > 0)
            {
                pol.StrokeThickness = 3;
                pol.StrokeDashArray = new DoubleCollection(new List<double> { 6, 6 });
                pol.Stroke = new SolidColorBrush(Colors.Black);
                pol.SetValue(Canvas.ZIndexProperty, 1003);
                ShapeElements.Add(pol);

                tb1 = new TextBlock();
                tb1.SetValue(Canvas.TopProperty, cp.Y + Helper.getDbl(App.TestPlaceSize) / 2);
                
                tb1.SetValue(Canvas.LeftProperty, cp.X - Helper.getDbl(App.TestPlaceSize) / 2);
                tb1.SetValue(Canvas.ZIndexProperty, 1002);
                tb1.Text = model.Name;
                tb1.Background = new SolidColorBrush(Colors.LightYellow);
                tb1.SetValue(Canvas.ZIndexProperty, 1003);
                TextBlockElements.Add(tb1);
            }
        }

        /// <summary>
        /// Updates vertices by index, and only for indices the polyline already has. A bounds point
        /// added without running PrepareItem is therefore not drawn until the next PrepareItem.
        /// </summary>
        public void UpdateElements()
        {
            Point cp = new Point(0, 0);
            bool first = false;
            Coordinates crd = null;
            int i = 0;
            foreach (Point p in model.Bounds)
            {
                if (pol.Points.Count > i)
                {
                    crd = new Coordinates(p.X, p.Y, "L");
                    pol.Points[i] = new Point(crd.CanvX, crd.CanvY);
                    if (!first)
                    {
                        cp = new Point(crd.CanvX, crd.CanvY);
                        first = true;
                    }
                }
                i++;
            }
            Point lp = new Point(crd.CanvX, crd.CanvY);
            tb1.SetValue(Canvas.TopProperty, cp.Y + Helper.getDbl(App.TestPlaceSize) / 2);
            tb1.SetValue(Canvas.LeftProperty, cp.X - Helper.getDbl(App.TestPlaceSize) / 2);

        }


        /// <summary>
        /// With pcornerIdx of -1, px and py are a canvas offset applied to every point. Otherwise
        /// they are the new canvas position of that single corner. The polyline is refreshed at the
        /// end in both cases.
        /// </summary>
        public void Move(double px, double py, int pcornerIdx = -1)
        {
            if (pcornerIdx == -1)
            {
                for (int i = 0; i < model.Bounds.Count; i++)
                {
                    Point p = model.Bounds[i];
                    Coordinates crd = new Coordinates(p.X, model.Bounds[i].Y, "L");
                    // The shift is applied in canvas space and then converted back, so a drag of
                    // 10 canvas units moves every point by 10 canvas units whatever the plan
                    // scale.
                    Coordinates crd2 = new Coordinates(crd.CanvX + px, crd.CanvY + py, "C");
                    model.Bounds[i] = new Point(crd2.PlanX, crd2.PlanY);
                }
            }
            else
            {
                if (BuildType == BuildType.Trapezoid)
                {
                    if (model.Bounds.Count > pcornerIdx)
                    {
                        double dist0 = 0.0;
                        double len1 = 0, ang1 = 0, ang2 = 0;
                        // Side 1–2 length and the signed angles at vertices 1 and 2 are captured
                        // before the corner moves. This lets corners 2 and 3 be rebuilt afterwards
                        // with the same side length and angles.
                        if (model.Bounds.Count == 5)
                        {
                            len1 = GeoUtils.PointToPointDist(model.Bounds[1], model.Bounds[2]);
                            ang1 = GeoUtils.GetLinesAngleSigned(model.Bounds[0], model.Bounds[1], model.Bounds[2]);
                            ang2 = GeoUtils.GetLinesAngleSigned(model.Bounds[1], model.Bounds[2], model.Bounds[3]);
                        }

                        Point p = model.Bounds[pcornerIdx];

                        Coordinates crd = new Coordinates(p.X, model.Bounds[pcornerIdx].Y, "L");
                        Coordinates crd2 = new Coordinates(px, py, "C");
                        Point p2 = model.Bounds[pcornerIdx];
                        model.Bounds[pcornerIdx] = new Point(crd2.PlanX, crd2.PlanY);
                        // Moving corner 0 or 1 rebuilds corner 2 from the saved length and angle.
                        // Corner 3 is rebuilt from the new 0–1 length and the saved angle, and
                        // point 4 is reset to point 0 to keep the shape closed.
                        if (pcornerIdx < 2)
                        {
                            if (model.Bounds.Count == 5)
                            {
                                dist0 = GeoUtils.PointToPointDist(model.Bounds[0], model.Bounds[1]);
                                model.Bounds[2] = GeoUtils.GetX2Y2ByAng(model.Bounds[0], model.Bounds[1], len1, ang1);
                                model.Bounds[3] = GeoUtils.GetX2Y2ByAng(model.Bounds[1], model.Bounds[2], dist0, ang2);
                                model.Bounds[4] = model.Bounds[0];
                            }
                        }
                        else
                        {
                            // Corner 2 sets point 1 to the projection pr1. Point 3 is set to
                            // corner 2 shifted back by the vector from 0 to pr1, so side 3–2
                            // matches side 0–1 in length and direction. Example: point 0 at (0,0),
                            // pr1 at (4,0) and corner 2 at (5,3) give pr2 = (5−4, 3−0) = (1,3).
                            if (pcornerIdx == 2)
                            {
                                Point pr1 = GeoUtils.GetProjection(model.Bounds[0], model.Bounds[2], model.Bounds[0], model.Bounds[1]);
                                Point pr2 = new Point(model.Bounds[2].X - (pr1.X - model.Bounds[0].X), model.Bounds[2].Y - (pr1.Y - model.Bounds[0].Y));
                                model.Bounds[1] = new Point(pr1.X, pr1.Y);
                                model.Bounds[3] = new Point(pr2.X, pr2.Y);
                            }
                            if (pcornerIdx == 3)
                            {
                                // The same idea mirrored around corner 1: point 0 becomes the
                                // projection, point 2 becomes corner 3 shifted by (pr1 − point 1),
                                // and point 4 follows point 0 so the outline stays closed.
                                Point pr1 = GeoUtils.GetProjection(model.Bounds[1], model.Bounds[3], model.Bounds[1], model.Bounds[0]);
                                dist0 = GeoUtils.PointToPointDist(pr1, model.Bounds[1]);
                                Point pr2 = new Point(model.Bounds[3].X - (pr1.X - model.Bounds[1].X), model.Bounds[3].Y - (pr1.Y - model.Bounds[1].Y));
                                model.Bounds[0] = new Point(pr1.X, pr1.Y);
                                model.Bounds[2] = new Point(pr2.X, pr2.Y);
                                model.Bounds[4] = new Point(pr1.X, pr1.Y);
                            }
                        }
                    }
                }
                else
                {
                    // No bounds check guards this branch, so pcornerIdx must lie inside Bounds.
                    if (BuildType == BuildType.Additional)
                    {
                        Point p = model.Bounds[pcornerIdx];

                        Coordinates crd = new Coordinates(p.X, model.Bounds[pcornerIdx].Y, "L");
                        Coordinates crd2 = new Coordinates(px, py, "C");
                        model.Bounds[pcornerIdx] = new Point(crd2.PlanX, crd2.PlanY);
                        // Once the polygon is closed, points 0 and cnt hold the same position, so
                        // dragging either one moves both.
                        int cnt = model.Bounds.Count - 1;
                        if (IsFinished)
                        {
                            if (pcornerIdx == 0)
                            {
                                model.Bounds[cnt] = new Point(crd2.PlanX, crd2.PlanY);
                            }
                            if (pcornerIdx == cnt)
                            {
                                model.Bounds[0] = new Point(crd2.PlanX, crd2.PlanY);
                            }
                        }
                    }

                }
            }
            UpdateElements();
        }

        /// <summary>
        /// Maps x, y from plan to canvas and returns the index of the first vertex within 4 canvas
        /// units, or -1. Because the closing duplicate shares point 0's position, point 0 is found
        /// first.
        /// </summary>
        public int GetCornerIdx(double x, double y)
        {
            Coordinates crd = new Coordinates(x, y, "L");
            int idx = -1;
            int i = 0;
            foreach (Point p in pol.Points)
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
        /// Takes x, y as plan coordinates with no conversion. For a trapezoid, true means it
        /// already has five points and nothing was added; every other path returns false.
        /// </summary>
        public bool AddCorner(double x, double y)
        {
            if (BuildType == BuildType.Trapezoid)
            {
                if (model.Bounds.Count == 5)
                {
                    return true;
                }
                else
                {
                    model.Bounds.Add(new Point(x, y));
                    // The third point completes the trapezoid outline: a duplicate of it becomes
                    // corner 3, and a copy of point 0 closes the shape. Example: [A, A] plus B
                    // gives [A, A, B], which becomes [A, A, B, B, A].
                    if (model.Bounds.Count == 3)
                    {
                        model.Bounds.Add(new Point(x, y));
                        model.Bounds.Add(new Point(model.Bounds[0].X, model.Bounds[0].Y));
                        PrepareItem();
                    }
                    PrepareItem();
                    UpdateElements();
                    return false;
                }
            }
            else
            {
                if (BuildType == BuildType.Additional)
                {
                    model.Bounds.Add(new Point(x, y));
                    PrepareItem();
                    UpdateElements();
                    return false;
                }
                else
                {
                    return false;
                }
            }

        }

        /// <summary>
        /// Marks the item finished, closes an Additional polygon, rebuilds the drawing and saves
        /// the model.
        /// </summary>
        public void AddFinish()
        {
            IsFinished = true;
            if (BuildType == BuildType.Additional)
            {
                // If the last two points are within 0.01, both of them are dropped before the
                // closing point is added. Example: [A, B, C, D, D'] with D' next to D becomes [A,
                // B, C], and then [A, B, C, A].
                if (model.Bounds.Count >= 3)
                    if (GeoUtils.PointToPointDist(model.Bounds[model.Bounds.Count - 2], model.Bounds[model.Bounds.Count - 1]) < 0.01)
                    {
                        model.Bounds.RemoveAt(model.Bounds.Count - 1);
                        model.Bounds.RemoveAt(model.Bounds.Count - 1);
                    }
                model.Bounds.Add(new Point(model.Bounds[0].X, model.Bounds[0].Y));

            }
            PrepareItem();
            UpdateElements();
            Save();
        }

        public void Save()
        {
            model.Save();
        }

        /// <summary>
        /// Deletes the model through its own Delete call and then removes it from the project's
        /// model list.
        /// </summary>
        public void Delete()
        {
            model.Delete();
            App.prj.GeoModels.Remove(model);
        }

        /// <summary>
        /// Opens the model's editor as a modal dialog, with a view model built from the form's
        /// canvas and this model.
        /// </summary>
        public void ShowForm()
        {
            GeoModel_Form frm = new GeoModel_Form();
            GeoModel_ViewModel gvm = new GeoModel_ViewModel(frm.CanvObj, model);
            frm.DataContext = gvm;
            frm.ShowDialog();
        }
    }
}
