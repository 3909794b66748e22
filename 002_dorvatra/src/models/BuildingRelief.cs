using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using DBUtil;

namespace dorvatra.models
{
    /// <summary>
    /// A height mark of the site plan (row of buildings_relief): a point X, Y in plan metres with
    /// its height Z, belonging to a building or slope (ParentId). Marker and TB are its shapes on
    /// the plan canvas.
    /// </summary>
    public class BuildingRelief
    {
        public int id { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public string Nm { get; set; }
        /// <summary>
        /// Id of the building (buildings.id) the mark belongs to
        /// </summary>
        public int ParentId { get; set; }

        /// <summary>
        /// The mark on the plan: a filled circle half of App.TestPlaceSize across
        /// </summary>
        public Shape Marker { get { return (Shape)_marker; } set { _marker = value; } }

        /// <summary>
        /// Label beside the marker: name and height
        /// </summary>
        public TextBlock TB { get { return (TextBlock)_tb; } set { _tb = value; } }

        // The graphics are kept in fields of type object so that BuildingRelief also loads where
        // WPF does not run (the tests under Mono).
        private object _marker, _tb;

        /// <summary>
        /// pid 0 makes a new mark; Save then takes an id for it.
        /// </summary>
        public BuildingRelief(int pid, double pX, double pY, double pZ, string pNm, int pParentId)
        {
            id = pid;
            X = pX;
            Y = pY;
            Z = pZ;
            Nm = pNm;
            ParentId = pParentId;
            PrepareMarker();
        }

        /// <summary>
        /// Builds the shapes, or moves the existing ones (which may already be on the canvas) to
        /// the current position and text.
        /// </summary>
        public void PrepareMarker()
        {
            Coordinates c = new Coordinates(X, Y, "L");
            double size = MarkerSize();

            if (Marker == null)
            {
                Marker = new Ellipse
                {
                    Stroke = Brushes.Black,
                    Fill = new SolidColorBrush(Colors.Black),
                    StrokeThickness = 1
                };
                Marker.SetValue(Panel.ZIndexProperty, 1002);
            }
            Marker.Width = size / 2;
            Marker.Height = size / 2;
            Marker.SetValue(Canvas.LeftProperty, c.CanvX - size / 4);
            Marker.SetValue(Canvas.TopProperty, c.CanvY - size / 4);

            if (TB == null)
            {
                TB = new TextBlock();
                TB.SetValue(Panel.ZIndexProperty, 1002);
            }
            TB.Text = GetLabel();
            TB.SetValue(Canvas.LeftProperty, c.CanvX + size / 2);
            TB.SetValue(Canvas.TopProperty, c.CanvY - size / 2);
        }

        /// <summary>
        /// App.TestPlaceSize in canvas units, 10 when it is not set.
        /// </summary>
        private static double MarkerSize()
        {
            double size = Helper.getDbl(App.TestPlaceSize);
            return size > 0 ? size : 10;
        }

        /// <summary>
        /// "name: height m", the height rounded to centimetres.
        /// </summary>
        private string GetLabel()
        {
            string h = Math.Round(Z, 2).ToString() + " " + App.Dict.GetValue("UNT_M", "m", false);
            if (string.IsNullOrEmpty(Nm))
                return h;
            return Nm + ": " + h;
        }

        /// <summary>
        /// Selection frame: a square of App.TestPlaceSize round the mark (the area that hits it,
        /// see Projects.GetHeightMark).
        /// </summary>
        public Rectangle GetFrame()
        {
            Coordinates c = new Coordinates(X, Y, "L");
            double size = MarkerSize();
            Rectangle r = new Rectangle();
            r.Stroke = new SolidColorBrush(App.PlanLineColor);
            r.StrokeThickness = Helper.getDbl(App.PlanLineThickness);
            r.Width = size;
            r.Height = size;
            r.SetValue(Canvas.LeftProperty, c.CanvX - size / 2);
            r.SetValue(Canvas.TopProperty, c.CanvY - size / 2);
            r.SetValue(Canvas.ZIndexProperty, 1001);
            return r;
        }

        /// <summary>
        /// Puts the mark at the plan point (pX, pY) (while it is dragged); Save stores it.
        /// </summary>
        public void Move(double pX, double pY)
        {
            X = pX;
            Y = pY;
            PrepareMarker();
        }

        /// <summary>
        /// Takes the values of the edit dialog. A mark given to another building leaves the
        /// Relief list of its old building for that of the new one.
        /// </summary>
        public void Update(double pX, double pY, double pZ, string pNm, int pParentId)
        {
            if (pParentId != ParentId && App.prj != null)
            {
                Building oldBld = App.prj.Buildings.FirstOrDefault(b => b.id == ParentId);
                Building newBld = App.prj.Buildings.FirstOrDefault(b => b.id == pParentId);
                if (oldBld != null && newBld != null && oldBld.Relief.Contains(this))
                {
                    oldBld.Relief.Remove(this);
                    newBld.Relief.Add(this);
                }
            }
            X = pX;
            Y = pY;
            Z = pZ;
            Nm = pNm;
            ParentId = pParentId;
            PrepareMarker();
        }

        /// <summary>
        /// Writes the row (insert or update); a new mark gets its id here.
        /// </summary>
        public void Save()
        {
            if (id == 0)
                id = App.db.GetId("buildings_relief");
            App.db.ExecSQLP("update or insert into buildings_relief (id, link_buildings, x, y, z, nm) values(@p1, @p2, @p3, @p4, @p5, @p6)",
                new object[] { id, ParentId, X, Y, Z, Nm });
        }

        /// <summary>
        /// Deletes the row; a mark never saved (id 0) has none.
        /// </summary>
        public void Delete()
        {
            if (id != 0)
                App.db.ExecSQLP("delete from buildings_relief where id = @p1", new object[] { id });
        }

        /// <summary>
        /// Text of the mark in lists (HeightMarks_Form)
        /// </summary>
        public override string ToString()
        {
            return (string.IsNullOrEmpty(Nm) ? "" : Nm + " ") + "X " + Math.Round(X, 2).ToString() + " Y " + Math.Round(Y, 2).ToString() + " Z " + Math.Round(Z, 2).ToString();
        }
    }
}
