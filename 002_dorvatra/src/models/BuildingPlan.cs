/*
 * Holds one straight edge of a building outline in local plan coordinates, stored as a row of
 * buildings_plan and tied to a building through link_buildings. The endpoints come from the
 * constructors, from Select or from the two GetX2Y2 methods. GetAngLen derives the cached angle
 * and length from them. PrepareLine projects the endpoints through Coordinates into canvas
 * positions on two WPF Line shapes. Create inserts a new row with a fresh id, while Save upserts
 * the current row and refreshes the shapes first, so lines already on a canvas follow the stored
 * coordinates.
 */
using System;
using System.Linq;
using System.Windows.Shapes;
using System.Windows;
using System.Windows.Controls;
using DBUtil;
using dorvatra.common;

namespace dorvatra.models
{
    public class BuildingPlan
    {
        public int id { get; set; }
        public int link_buildings { get; set; }
        public int linenum { get; set; }
        public double x1 { get; set; }
        public double y1 { get; set; }
        public double x2 { get; set; }
        public double y2 { get; set; }
        public double x1l { get; set; }
        public double y1l { get; set; }
        public double x2l { get; set; }
        public double y2l { get; set; }
        public double angle { get; set; }
        public double length { get; set; }
        /// <summary>
        /// PlanLine and PlanLine2 carry identical geometry and style. A WPF element can have only
        /// one parent, so a second instance is needed if the same edge is shown in two panels.
        /// </summary>
        public Line PlanLine { get; set; }
        public Line PlanLine2 { get; set; }

        public BuildingPlan()
        {

        }

        public BuildingPlan(int pid)
        {
            id = pid;
            Select(id);
            PrepareLine();
        }

        /// <summary>
        /// With donotsave set, no row is written and id stays 0 until Create or Save runs. The
        /// angle and length are still computed and both shapes are built.
        /// </summary>
        public BuildingPlan(double px1, double py1, double px2, double py2, int plinenum, int plink_buildings, bool donotsave = false)
        {
            x1 = px1;
            y1 = py1;
            x2 = px2;
            y2 = py2;
            GetAngLen();
            linenum = plinenum;
            link_buildings = plink_buildings;
            if (!donotsave) 
                Create();
            PrepareLine();
        }

        public void PrepareLine()
        {
            Coordinates Crd1 = new Coordinates(x1, y1,"L");
            Coordinates Crd2 = new Coordinates(x2, y2, "L");
            // Each shape is created only on the first call. Later calls update the same Line
            // objects in place, so any panel already holding them redraws without re-adding them.
            if (PlanLine == null) PlanLine = new Line();
            PlanLine.Stroke = System.Windows.Media.Brushes.Black;
            PlanLine.X1 = Crd1.CanvX;
            PlanLine.X2 = Crd2.CanvX;
            PlanLine.Y1 = Crd1.CanvY;
            PlanLine.Y2 = Crd2.CanvY;
            PlanLine.StrokeThickness = App.LineThickness;
            PlanLine.SetValue(Panel.ZIndexProperty, 1000);


            if (PlanLine2 == null) PlanLine2 = new Line();
            PlanLine2.Stroke = System.Windows.Media.Brushes.Black;
            PlanLine2.X1 = Crd1.CanvX;
            PlanLine2.X2 = Crd2.CanvX;
            PlanLine2.Y1 = Crd1.CanvY;
            PlanLine2.Y2 = Crd2.CanvY;
            PlanLine2.StrokeThickness = App.LineThickness;
            PlanLine2.SetValue(Panel.ZIndexProperty, 1000);
        }

        public void Create()
        {
            // The id is reserved before the insert so the object knows its key afterwards.
            // link_buildings is bound as a string.
            id = App.db.GetId("buildings_plan");
            App.db.ExecSQLP("insert into buildings_plan (link_buildings, linenum, x1, y1, x2, y2, id) values(@p1, @p2, @p3, @p4, @p5, @p6, @p7)", new object[] { link_buildings.ToString(), linenum, x1, y1, x2, y2, id });
        }
        public void Save()
        {
            // Refreshes the shapes first so the screen matches what is stored. Angle and length
            // are not recomputed here.
            PrepareLine();
            App.db.ExecSQLP("update or insert into buildings_plan (link_buildings, linenum, x1, y1, x2, y2, id) values(@p1, @p2, @p3, @p4, @p5, @p6,@p7)", new object[] { link_buildings.ToString(), linenum, x1, y1, x2, y2, id });
        }

        public void Delete(int pid)
        {
            // Deletes by the pid argument, not by this object's id field.
            App.db.ExecSQLP("delete from buildings_plan where id = @p1", new string[] { pid.ToString() });
        }

        public void GetAngLen()
        {
            angle = GeoUtils.GetLinesAngle(x1, y1, x2, y2, null);
            // Negative angles are shifted by 180, so -30 becomes 150. When the angle lies within
            // ±180, an edge and its reverse then give the same value.
            if (angle<0)angle = angle + 180;
            length = GeoUtils.PointToPointDist(x1,y1,x2,y2);
        }

        public void Select(int pid)
        {
            id = pid;
            // If no row matches, the loop body never runs and every field except id keeps its
            // earlier value. int.Parse throws on a non-numeric linenum or link_buildings.
            ResultData res = App.db.OpenSQLP("select * from buildings_plan where id = @p1", new string[] { id.ToString() });
            foreach (System.Data.DataRow row in res.Data.Rows)
            {
                linenum = int.Parse(row["linenum"].ToString());
                x1 = Helper.getDbl(row["x1"].ToString());
                y1 = Helper.getDbl(row["y1"].ToString());
                x2 = Helper.getDbl(row["x2"].ToString());
                y2 = Helper.getDbl(row["y2"].ToString());
                GetAngLen();
                link_buildings = int.Parse(row["link_buildings"].ToString());
            }
        }

        public void GetX2Y2byLenAng(double LineLen, double Ang)
        {
            // Rebuilds x2,y2 at distance LineLen from x1,y1, measuring Ang from the direction
            // toward the building's previous vertex; App.prj must know link_buildings. The sign of
            // Ang follows the side on which the current segment lies. For example, pang 90 and a
            // current direction of 0 give angdif -90, so Ang 90 becomes -90 and the new direction
            // is again 0.
            Building bld = App.prj.GetBuilding(this.link_buildings);
            double PrevX, PrevY;
            bld.GetPrevVertex(x1, y1,out PrevX, out PrevY);
            double pang = GeoUtils.GetLinesAngle(x1, y1, PrevX, PrevY, null);
            double ang = GeoUtils.GetLinesAngle(x1, y1, x2, y2, null);
            double angdif = ang - pang;
            if ((angdif < 0 && angdif > -180) || (angdif > 180 && angdif<360)) Ang = -Ang;
            double newX2, newY2;
            GeoUtils.GetX2Y2ByAng(x1, y1, LineLen, pang + Ang, out newX2, out newY2);
            x2 = newX2;
            y2 = newY2;
        }

        public void GetX2Y2byLen(double LineLen)
        {
            // Moves x2,y2 along the existing direction so the length becomes LineLen, keeping
            // x1,y1 fixed. For example, (0,0)-(3,4) with LineLen 10 gives Len 5 and k 4/3. Then dx
            // = 5/sqrt(1+16/9) = 3, so the new endpoint is (6,8).
            double Len = GeoUtils.PointToPointDist(x1, y1, x2, y2);
            double Sing;
            if ((x2 - x1) != 0)
            {
                double k = (y2 - y1) / (x2 - x1);
                // Sing points dx away from x1 when lengthening and toward x1 when shortening.
                if ((x2 - x1) * (LineLen - Len) > 0) Sing = 1; else Sing = -1;
                double dx = Sing * Math.Sqrt(((LineLen - Len) * (LineLen - Len)) / (1 + k * k));
                x2 = x2 + dx;
                y2 = y2 + dx * k;
            }
            else
            {
                // This is the vertical case, where the slope would divide by zero. A zero-length
                // segment also lands here with Sing -1, so y2 moves down by |LineLen - Len|.
                if ((y2 - y1) * (LineLen - Len) > 0) Sing = 1; else Sing = -1;
                y2 = y2 + Sing * Math.Abs(LineLen - Len);
            }
        }


        public double GetLen()
        {
            return Math.Round(GeoUtils.PointToPointDist(x1, y1, x2, y2),2);
        }


        public void ConvertToAngle(double angle)
        {
            // The results go to the *l fields, and x1..y2 stay untouched. The parameter hides the
            // angle property, so the stored angle is not used here.
            Point point = GeoUtils.ConvertToAngle(x1, y1, angle);
            x1l = point.X;
            y1l = point.Y;
            point = GeoUtils.ConvertToAngle(x2, y2, angle);
            x2l = point.X;
            y2l = point.Y;
        }
    }
}
