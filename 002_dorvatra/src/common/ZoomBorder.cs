/*
 * Pans and zooms its single child through a scale-then-translate transform group, and turns mouse
 * input on the border into plan-canvas editing actions. Setting Child calls Initialize, which
 * installs the transforms and subscribes the handlers on the border itself. The wheel zooms about
 * the cursor, a right-drag pans, and a left click runs the action of whichever toolbar toggle is
 * checked. Each zoom, pan or Reset also pushes the scale and the start values to the main window's
 * rulers. The handlers coordinate a drag through mouse capture and the main window's CornerId,
 * StartX, CursorOnTestPlace and CursorOnHeightMark fields, set on button-down, read on move and
 * committed on button-up.
 */
using dorvatra.graphmodels;
using dorvatra.models;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace dorvatra.common
{

    public class ZoomBorder : Border
    {
        /// <summary>
        /// Element last passed to Initialize; it stays null until then, and every handler tests it
        /// before touching the transforms.
        /// </summary>
        private UIElement child = null;
        /// <summary>
        /// Translate offset at the moment a right-drag pan begins; MouseMove adds the drag distance
        /// to it.
        /// </summary>
        private Point origin;
        /// <summary>
        /// Cursor position relative to the border when the pan began; the border is used because
        /// the child's own coordinates move as it is translated.
        /// </summary>
        private Point start;

        /// <summary>
        /// Expects the TransformGroup that Initialize builds; any other RenderTransform makes the
        /// cast throw, and a group with no TranslateTransform makes First throw.
        /// </summary>
        private TranslateTransform GetTranslateTransform(UIElement element)
        {
            return (TranslateTransform)((TransformGroup)element.RenderTransform)
              .Children.First(tr => tr is TranslateTransform);
        }

        private ScaleTransform GetScaleTransform(UIElement element)
        {
            return (ScaleTransform)((TransformGroup)element.RenderTransform)
              .Children.First(tr => tr is ScaleTransform);
        }

        public override UIElement Child
        {
            get { return base.Child; }
            set
            {
                // Runs Initialize only for a new non-null element, and before base.Child is set,
                // so the child is attached already holding its transforms.
                if (value != null && value != this.Child)
                    this.Initialize(value);
                base.Child = value;
            }
        }

        public void Initialize(UIElement element)
        {
            this.child = element;
            if (child != null)
            {
                // Scale comes before translate in the group, so the translate is in scaled border
                // units; this is why Reset multiplies x and y by the scale and GetPosition divides
                // by it.
                TransformGroup group = new TransformGroup();
                ScaleTransform st = new ScaleTransform();
                group.Children.Add(st);
                TranslateTransform tt = new TranslateTransform();
                group.Children.Add(tt);
                child.RenderTransform = group;
                // A top-left origin keeps the wheel arithmetic simple: a child point p appears at
                // p * scale + translate.
                child.RenderTransformOrigin = new Point(0.0, 0.0);
                // Removing each handler before adding it keeps repeated Initialize calls from
                // attaching duplicates; removing a handler that is not attached does nothing.
                this.MouseWheel -= child_MouseWheel;
                this.MouseRightButtonDown -= child_MouseRightButtonDown;
                this.MouseRightButtonUp -= child_MouseRightButtonUp;
                this.MouseLeftButtonDown -= child_MouseLeftButtonDown;
                this.MouseLeftButtonUp -= child_MouseLeftButtonUp;
                this.MouseMove -= child_MouseMove;
                this.ContextMenuOpening -= child_ContextMenuOpening;
                this.MouseWheel += child_MouseWheel;
                this.MouseRightButtonDown += child_MouseRightButtonDown;
                this.MouseRightButtonUp += child_MouseRightButtonUp;
                this.MouseLeftButtonDown += child_MouseLeftButtonDown;
                this.MouseLeftButtonUp += child_MouseLeftButtonUp;
                this.MouseMove += child_MouseMove;
                this.ContextMenuOpening += child_ContextMenuOpening;
            }
        }

        /// <summary>
        /// Sets the scale and shifts the view so plan point (x, y) sits at the border's top-left;
        /// for example scale 2, x 100, y 50 gives a translate of (-200, -100).
        /// </summary>
        public void Reset(double scale = 1, double x = 0, double y = 0)
        {
            if (child != null)
            {
                var st = GetScaleTransform(child);
                st.ScaleX = scale;
                st.ScaleY = scale;

                var tt = GetTranslateTransform(child);
                tt.X = -x * scale;
                tt.Y = -y * scale;

                App.mainWnd.HorRuler.Zoom = st.ScaleX;
                App.mainWnd.VertRuler.Zoom = st.ScaleY;
                // -tt.X / scale is the child coordinate at the left edge, converted by RasterRes
                // and the ruler's Divider and rounded to a multiple of 10; with tt.X -200, scale 2
                // and RasterRes * Divider of 1, the start is 100. The vertical ruler instead
                // offsets from CanvHeight.
                App.mainWnd.HorRuler.StartValue = System.Math.Round((-tt.X / st.ScaleX * App.RasterRes * App.mainWnd.HorRuler.Divider / 10)) * 10;
                App.mainWnd.VertRuler.StartValue = System.Math.Round(((App.CanvHeight + tt.Y / st.ScaleY) * App.RasterRes * App.mainWnd.VertRuler.Divider / 10)) * 10;
            }
        }
        /// <summary>
        /// Inverse of Reset: passing the returned values back to Reset restores the same view.
        /// Unlike the other methods it does not check child, so it needs Initialize to have run.
        /// </summary>
        public void GetPosition(out double x, out double y, out double scale)
        {
            var st = GetScaleTransform(child);
            scale = st.ScaleX;
            var tt = GetTranslateTransform(child);
            x = -tt.X / scale;
            y = -tt.Y / scale;
        }


        #region Child Events
        /// <summary>
        /// Suppressing the context menu while TestPlaceId is 0 leaves the right button to selection
        /// and panning.
        /// </summary>
        private void child_ContextMenuOpening(object sender, System.Windows.Controls.ContextMenuEventArgs e)
        {
            if (App.mainWnd.TestPlaceId == 0)
                e.Handled = true;
        }

        private void child_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (child != null)
            {
                var st = GetScaleTransform(child);
                var tt = GetTranslateTransform(child);

                // Zoom changes by a fixed 0.2 per wheel notch, not by a factor. A zoom-out is
                // refused once either scale is below 0.4, so stepping down stops at about 0.2 and
                // never reaches zero.
                double zoom = e.Delta > 0 ? .2 : -.2;
                if (!(e.Delta > 0) && (st.ScaleX < .4 || st.ScaleY < .4))
                    return;

                // relative is the point under the cursor in child units and absolute is where it
                // currently shows; the new translate keeps it there. With relative (100, 50),
                // scale 1 and translate (0, 0), zooming to 1.2 gives translate (100 - 120, 50 -
                // 60) = (-20, -10).
                Point relative = e.GetPosition(child);
                double abosuluteX;
                double abosuluteY;

                abosuluteX = relative.X * st.ScaleX + tt.X;
                abosuluteY = relative.Y * st.ScaleY + tt.Y;

                st.ScaleX += zoom;
                st.ScaleY += zoom;
                tt.X = abosuluteX - relative.X * st.ScaleX;
                tt.Y = abosuluteY - relative.Y * st.ScaleY;

                App.mainWnd.HorRuler.Zoom = st.ScaleX;
                App.mainWnd.HorRuler.StartValue = System.Math.Round((-tt.X / st.ScaleX * App.RasterRes * App.mainWnd.HorRuler.Divider / 10)) * 10;
                App.mainWnd.VertRuler.Zoom = st.ScaleY;
                App.mainWnd.VertRuler.StartValue = System.Math.Round(((App.CanvHeight + tt.Y / st.ScaleY) * App.RasterRes * App.mainWnd.VertRuler.Divider / 10)) * 10;
            }
        }

        private void child_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (child != null)
            {
                // Coordinates gives both plan coordinates (PlanX, PlanY) and canvas coordinates
                // (CanvX, CanvY) for the cursor on PlanCanvas; the right-click selection uses the
                // plan pair.
                Coordinates coord = new Coordinates(e.GetPosition(App.mainWnd.PlanCanvas).X,
                    e.GetPosition(App.mainWnd.PlanCanvas).Y, "C");

                App.mainWnd.PlanCanvas.SelRightMouseClick(coord.PlanX, coord.PlanY);

                // Panning starts only when TestPlaceId is 0 and no height mark is under the
                // cursor; capturing the mouse keeps move events arriving after the cursor leaves
                // the child.
                if (App.mainWnd.TestPlaceId == 0 && App.mainWnd.CursorOnHeightMark == 0)  //drag canvas
                {
                    var tt = GetTranslateTransform(child);
                    start = e.GetPosition(this);
                    origin = new Point(tt.X, tt.Y);
                    this.Cursor = Cursors.Hand;
                    child.CaptureMouse();
                }
            }
        }

        private void child_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (child != null)
            {
                Coordinates coord = new Coordinates(e.GetPosition(App.mainWnd.PlanCanvas).X, 
                    e.GetPosition(App.mainWnd.PlanCanvas).Y, "C");

                // A single click runs the action of the active tool; a double click goes to
                // DblClick whatever tool is active.
                if (e.ClickCount < 2)
                {
                    // Select mode applies only when neither corner tool is also checked. The mouse
                    // is captured when SelLeftMouseClick reports a hit or when the click left a
                    // drag state set, which starts the matching drag branch in MouseMove.
                    if (App.mainWnd.SelBtn.IsChecked == true && App.mainWnd.AddCornBtn.IsChecked == false && App.mainWnd.DelCornBtn.IsChecked == false)
                    {
                        if (App.mainWnd.PlanCanvas.SelLeftMouseClick(coord.PlanX, coord.PlanY, coord.CanvX, coord.CanvY))
                        {
                            this.Child.CaptureMouse();
                        }

                        if (App.mainWnd.CornerId > 0)
                        {
                            this.Child.CaptureMouse();
                            return;
                        }
                        else if (App.mainWnd.StartX > 0)
                        {
                            this.Child.CaptureMouse();
                            return;
                        }
                        else if (App.mainWnd.CursorOnTestPlace > 0)
                        {
                            this.Child.CaptureMouse();
                            return;
                        }
                        else if (App.mainWnd.CursorOnHeightMark > 0)
                        {
                            this.Child.CaptureMouse();
                            return;
                        }
                    }
                    else if (App.mainWnd.BldBtn.IsChecked == true)
                    {
                        // Holds true when either Shift key is down, and is passed as the third
                        // argument of AddCorner.
                        bool ctrlPressed = false;
                        if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                        {
                            ctrlPressed = true;
                        }

                        App.mainWnd.PlanCanvas.AddCorner(coord.PlanX, coord.PlanY, ctrlPressed);
                        return;
                    }
                    else if (App.mainWnd.SlpBtn.IsChecked == true)
                    {
                        App.mainWnd.PlanCanvas.AddSlopeHM(coord.PlanX, coord.PlanY);
                        return;
                    }
                    else if (App.mainWnd.AddCornBtn.IsChecked == true)
                    {
                        App.mainWnd.PlanCanvas.AddNewCorner(coord.PlanX, coord.PlanY);
                        return;
                    }
                    else if (App.mainWnd.DelCornBtn.IsChecked == true && App.mainWnd.CornerId > 0)
                    {
                        App.mainWnd.PlanCanvas.DelCorner(App.mainWnd.CornerId, App.mainWnd.CornerId2);
                        return;
                    }
                    else if (App.mainWnd.TpBtn.IsChecked == true)
                    {
                        App.mainWnd.PlanCanvas.AddTestPlace(coord.PlanX, coord.PlanY);
                        return;
                    }
                    else if (App.mainWnd.VrtTpBtn.IsChecked == true)
                    {
                        App.mainWnd.PlanCanvas.AddTestPlace(coord.PlanX, coord.PlanY, true);
                        return;
                    }
                    else if (App.mainWnd.HtsBtn.IsChecked == true)
                    {
                        App.mainWnd.PlanCanvas.AddHeightMark(coord.PlanX, coord.PlanY);
                        return;
                    }
                    else if (App.mainWnd.AddTpBtn.IsChecked == true)
                    {
                        App.mainWnd.PlanCanvas.AddTestPlaces(coord.PlanX, coord.PlanY);
                        return;
                    }
                    else if (App.mainWnd.RulBtn.IsChecked == true)
                    {
                        App.mainWnd.PlanCanvas.RulerClick(coord.PlanX, coord.PlanY);
                        return;
                    }
                    else if (App.mainWnd.AddSectBtn.IsChecked == true)
                    {
                        App.mainWnd.PlanCanvas.AddSection(coord.PlanX, coord.PlanY);
                        return;
                    }
                    else if(App.mainWnd.AddModelBtn.IsChecked == true || App.mainWnd.AddFreeModelBtn.IsChecked == true)
                    {
                        // Standard is used unless the free-model toggle is checked, in which case
                        // the model is Additional, even if both toggles are checked.
                        var buildtype = BuildType.Standard;
                        if (App.mainWnd.AddFreeModelBtn.IsChecked == true)
                            buildtype = BuildType.Additional;
                        App.mainWnd.PlanCanvas.AddModel(coord.PlanX, coord.PlanY, buildtype);
                        return;
                    }
                }
                else
                {
                    App.mainWnd.PlanCanvas.DblClick(coord.PlanX, coord.PlanY);
                    return;
                }
            }
        }

        /// <summary>
        /// Ends a right-drag pan; releasing the capture stops MouseMove from treating later moves
        /// as part of the drag.
        /// </summary>
        private void child_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (child != null)
            {
                child.ReleaseMouseCapture();
                this.Cursor = Cursors.Arrow;
            }
        }

        private void child_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (child != null)
            {
                child.ReleaseMouseCapture();
                this.Cursor = Cursors.Arrow;

                // Commits the drag that was active, tested in the order corner, test place, height
                // mark, then whole building (StartX).
                if (App.mainWnd.CornerId > 0)
                {
                    App.mainWnd.PlanCanvas.DelCornerRects();
                    App.mainWnd.PlanCanvas.SaveBld(App.mainWnd.SelectedBuilding);
                }
                else if (App.mainWnd.CursorOnTestPlace > 0)
                {
                    App.mainWnd.PlanCanvas.SaveTP(App.mainWnd.CursorOnTestPlace);
                }
                else if (App.mainWnd.CursorOnHeightMark > 0)
                {
                    App.mainWnd.PlanCanvas.SaveHM(App.mainWnd.CursorOnHeightMark);
                }
                else if (App.mainWnd.StartX > 0)
                {
                    App.mainWnd.PlanCanvas.DelCornerRects();

                    // Clearing StartX and StartY ends the building drag, so later captured moves
                    // no longer reach BuildingMove.
                    App.mainWnd.StartX = 0;
                    App.mainWnd.StartY = 0;
                    App.mainWnd.PlanCanvas.SaveBld(App.mainWnd.SelectedBuilding);
                }
                // Runs after every left release, whatever was dragged: removes the moveTb element,
                // clears the reference and stops plan-item movement.
                App.mainWnd.PlanCanvas.Children.Remove(App.mainWnd.moveTb);
                App.mainWnd.moveTb = null;
                App.mainWnd.PlanCanvas.PlanItemsStopMove();
            }
        }

        private void child_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void child_MouseMove(object sender, MouseEventArgs e)
        {
            if (child != null)
            {
                // While the child holds the capture, exactly one drag branch runs and the hover
                // updates below are skipped. Panning needs every drag state at zero and the right
                // button held; PlanItemsMove is the fallback.
                if (child.IsMouseCaptured)
                {
                    if (App.mainWnd.CornerId == 0 && App.mainWnd.StartX == 0 && App.mainWnd.CursorOnTestPlace == 0 && App.mainWnd.CursorOnHeightMark == 0 && e.RightButton == MouseButtonState.Pressed)
                    {
                        var tt = GetTranslateTransform(child);
                        var st = GetScaleTransform(child);
                        // v is the distance from the drag start, and the new translate is origin
                        // minus v. With start (200, 150), cursor (230, 140) and origin (-20, -10),
                        // v is (-30, 10) and the translate becomes (10, -20).
                        Vector v = start - e.GetPosition(this);
                        tt.X = origin.X - v.X;
                        tt.Y = origin.Y - v.Y;

                        // Panning leaves the scale unchanged, so only the ruler start values are
                        // refreshed, with the same formula as Reset.
                        App.mainWnd.HorRuler.StartValue = System.Math.Round((-tt.X / st.ScaleX * App.RasterRes * App.mainWnd.HorRuler.Divider / 10)) * 10;
                        App.mainWnd.VertRuler.StartValue = System.Math.Round(((App.CanvHeight + tt.Y / st.ScaleY) * App.RasterRes * App.mainWnd.VertRuler.Divider / 10)) * 10;
                    }
                    else if (App.mainWnd.CursorOnTestPlace > 0)
                    {
                        App.mainWnd.PlanCanvas.TestPlaceMove(e.GetPosition(App.mainWnd.PlanCanvas).X, e.GetPosition(App.mainWnd.PlanCanvas).Y);
                    }
                    else if (App.mainWnd.CursorOnHeightMark > 0)
                    {
                        App.mainWnd.PlanCanvas.HeightMarkMove(e.GetPosition(App.mainWnd.PlanCanvas).X, e.GetPosition(App.mainWnd.PlanCanvas).Y);
                    }
                    else if (App.mainWnd.CornerId > 0)
                    {
                        App.mainWnd.PlanCanvas.CornerMove(e.GetPosition(App.mainWnd.PlanCanvas).X, e.GetPosition(App.mainWnd.PlanCanvas).Y, App.mainWnd.CornerId, App.mainWnd.CornerId2);
                    }
                    else if (App.mainWnd.StartX > 0)
                    {
                        App.mainWnd.PlanCanvas.BuildingMove(e.GetPosition(App.mainWnd.PlanCanvas).X, e.GetPosition(App.mainWnd.PlanCanvas).Y);
                    }
                    else
                    {
                        App.mainWnd.PlanCanvas.PlanItemsMove(e.GetPosition(App.mainWnd.PlanCanvas).X, e.GetPosition(App.mainWnd.PlanCanvas).Y);
                    }
                    return;
                }

                // Without capture, the move only updates the coordinate readout and the hover
                // feedback of the current tool.
                Coordinates coord = new Coordinates(e.GetPosition(App.mainWnd.PlanCanvas).X, e.GetPosition(App.mainWnd.PlanCanvas).Y, "C");
                App.mainWnd.CoordTb.Text = coord.ToString();

                // This test is separate from the chain below, so in select mode the final
                // ShowTPInfo branch also runs whenever none of the chain's toggles is checked.
                if (App.mainWnd.SelBtn.IsChecked == true)
                {
                    App.mainWnd.PlanCanvas.SelMouseMove(coord.PlanX, coord.PlanY);
                }

                if (App.mainWnd.BldBtn.IsChecked == true)
                {
                    App.mainWnd.PlanCanvas.ShowLine(coord.PlanX, coord.PlanY);
                }
                else if (App.mainWnd.AddSectBtn.IsChecked == true || App.mainWnd.AddModelBtn.IsChecked == true || App.mainWnd.AddFreeModelBtn.IsChecked == true)
                {
                    // The placement preview takes canvas coordinates, not plan coordinates, as
                    // ShowTPInfo does.
                    App.mainWnd.PlanCanvas.MovePlanItem(coord.CanvX, coord.CanvY);
                }
                else
                {
                    App.mainWnd.PlanCanvas.ShowTPInfo(coord.CanvX, coord.CanvY);

                }
            }
        }
        #endregion
    }
}
