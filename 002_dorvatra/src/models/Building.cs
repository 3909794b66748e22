/*
 * Models one foundation outline, either a building or a slope object, stored in the buildings
 * table together with its plan segments, relief marks, test places, settlement results and colour
 * bands for the subgrade coefficient. The loading constructor reads the row and fills the lists.
 * It then derives the dominant wall direction and a rotated local frame, and most geometry code
 * afterwards works in that frame, measured from its corner (x0l, y0l). CalcSettlements is the
 * entry point for analysis. It checks bearing resistance, then invokes one settlement method
 * chosen by name, which sets q and each test place's S and K. It then fits planes through
 * Shepard-interpolated K and stores them as Settlement rows. Those results feed the colour bands,
 * the coefficient map image and the WPF 2D and 3D drawings.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Shapes;
using System.Windows.Controls;
using System.Windows.Media;
using System.Linq;
using DBUtil;
using dorvatra.common;
using System.Collections.ObjectModel;
using System.Windows.Media.Media3D;
using System.Xml.Linq;
using static dorvatra.models.Mesh;
using System.Data;
using System.Windows.Media.Imaging;
using System.IO;
using System.Drawing.Imaging;

namespace dorvatra.models
{
    /// <summary>
    /// Three coordinate systems meet here. Plan coordinates are held in BuildingPlan.x1 and
    /// TestPlace.x. The rotated frame is produced by ConvertToAngle and held in x1l and y1l.
    /// Offsets are measured from the frame's minimum corner (x0l, y0l), and objX/objY, polygon and
    /// the sampling in GetI and GetBedCoefImg all use those offsets.
    /// </summary>
    public class Building
    {
        //Конструктор
        public double def_tens_ratio = 0.5; //Максимальное отношение напряжений в грунте и под подошвой 
        public double step = 1; //Шаг расчета осадки
        
        /// <summary>
        /// Reserves a fresh id from the buildings sequence but writes nothing to the database. The
        /// row appears only after Create or Save, and the lists start empty.
        /// </summary>
        public Building(ObjTypes pObjType = ObjTypes.Building)
        {
            this.ObjType = pObjType;
            this.id = App.db.GetId("buildings");
            this.CreateLists();
        }

        /// <summary>
        /// Loads an existing building, and the order of calls matters. Select fills the scalar
        /// fields, and CreateLists must run before PreparePlan fills the lists. GetAngle needs the
        /// loaded segments. The final UpdateSize recomputes length, width and the origin in the
        /// frame left after GetAngle's possible 90 degree turn. litemode is passed on to every
        /// TestPlace that gets loaded.
        /// </summary>
        public Building(int pid, bool litemode = false)
        {
            this.id = pid;
            this.Select(this.id);
            this.CreateLists();
            this.PreparePlan(litemode);
            this.GetAngle();
            this.UpdateSize();
        }
        //Публичные свойства
        public int id { get; set; }
        public int link_projects { get; set; }
        public String nm { get; set; }
        public ObjTypes ObjType { get; set; }

        public double width { get; set; }
        public double length { get; set; }
        public double height { get; set; }
        public double angle { get; set; }
        public int? link_buildingtypes { get; set; }
        /// <summary>
        /// Compared with test-place elevations: tp.z - embedment becomes the base depth in each
        /// test's depth scale. Get3DModelV2 also uses it as the base elevation of the 3D model.
        /// </summary>
        public double embedment { get; set; }
        /// <summary>
        /// CalcSoilResist compares R with avgload·1000. The settlement methods use avgload·10^6 as
        /// q, and CalcSettlementsSchmertmann also uses avgload·1000 as its pressure.
        /// </summary>
        public double avgload { get; set; }
        /// <summary>
        /// Set by UpdateSize to the plan position of the frame's minimum corner. Select resets X
        /// and Y to 0 and keeps that value when the columns are empty.
        /// </summary>
        public double X { get; set; }
        public double Y { get; set; }
        /// <summary>
        /// Minimum corner of the outline in the rotated frame, taken by UpdateSize from the segment
        /// ends or, when there are no segments, from the relief marks. Offsets such as objX and the
        /// polygon vertices are measured from it.
        /// </summary>
        public double x0l { get; set; }
        public double y0l { get; set; }
        public int foundationtype { get; set; }

        public double uncertainty { get; set; }

        /// <summary>
        /// Segments are kept in linenum order as loaded. polygon, PlanPolygon and the 3D models
        /// take one vertex per segment from its start point, so the list order is the vertex order.
        /// </summary>
        public List<BuildingPlan> Lines;
        //Список инженерно геологических элементов
        public ObservableCollection<TestPlace> TestPlaces { get; set; }
        //Список отметок занесения и т.д.
        public List<BuildingRelief> Relief;
        //уникальный идентификатор
        public string guid { get; private set; }
        //Список расчетов
        public List<Settlement> Settlements;

        //Публичные свойства для интерфейса
        //Выделение на карте
        public bool chkd { get; set; }
        /// <summary>
        /// GetBedCoefColor returns the colour of the first band whose half-open range [minval,
        /// maxval) holds the value.
        /// </summary>
        public List<BedCoefColor> BedCoefColors;

        //Функции для построения эпюр, осадки и т.д.
        public int maxstlnum = 0;
        /// <summary>
        /// Base pressure avgload·10^6, assigned by each settlement method. GetH0 and the load P in
        /// CalcSettlements read it, so they see 0 until a method has run on this object.
        /// </summary>
        public double q = 0;
        /// <summary>
        /// Loaded areas used by CalcBoussinesqSigmaZ, each applied at its centre. The field is null
        /// until assigned from outside, and Boussinesq mode iterates it, so it must be set first.
        /// The centres are compared with TestPlace x and y, so they are plan coordinates.
        /// </summary>
        public List<DoubleRectangle> Rect = null;
        public double sc = 0;
        public double xShift;
        public double yShift;

        #region PublicProperties
        //Контур
        public GeoPolygon polygon
        {
            // Builds the outline relative to (x0l, y0l) from each segment's start. With no
            // segments but a positive size it falls back to a rectangle; length 12 and width 8
            // give (0,0), (12,0), (12,8), (0,8). With neither, the polygon has no points.
            get
            {
                var Pointcol = new List<Point>();
                foreach (BuildingPlan bp in this.Lines)
                {
                    Pointcol.Add(new Point(bp.x1l - this.x0l, bp.y1l - this.y0l));
                }
                if ((this.Lines.Count == 0) &&
                    (width > 0) && (length > 0))
                {
                    Pointcol.Add(new Point(0, 0));
                    Pointcol.Add(new Point(length, 0));
                    Pointcol.Add(new Point(length, width));
                    Pointcol.Add(new Point(0, width));
                }

                return new GeoPolygon(Pointcol.ToArray());
            }
        }

        //Контур в координатах плана
        public GeoPolygon PlanPolygon
        {
            // Uses the same vertex rule in plan coordinates but has no rectangle fallback, so it
            // is empty when there are no segments.
            get
            {
                var Pointcol = new List<Point>();
                foreach (BuildingPlan bp in this.Lines)
                {
                    Pointcol.Add(new Point(bp.x1, bp.y1));
                }
                return new GeoPolygon(Pointcol.ToArray());
            }
        }

        #endregion
        #region PublicMethods


        /// <summary>
        /// Assigns new empty collections instead of clearing the old ones. Any reference already
        /// taken to the previous Lines or TestPlaces keeps pointing at the old instance.
        /// </summary>
        public void CreateLists()
        {
            this.Lines = new List<BuildingPlan>();
            this.TestPlaces = new ObservableCollection<TestPlace>();
            this.Settlements = new List<Settlement>();
            this.BedCoefColors = new List<BedCoefColor>();
            this.Relief = new List<BuildingRelief>();
        }

        //Загрузить из БД контур, отметки, точки, расчеты и цвета
        private void PreparePlan(bool litemode = false)
        {
            // Segments are ordered by linenum, so the list gives vertices in contour order. Each
            // section clears its list before filling it, which lets CloseContour call this again
            // without creating duplicates.
            ResultData rd = App.db.OpenSQLP("select id from buildings_plan where link_buildings = @p1 order by linenum", new object[] { this.id });
            this.Lines.Clear();
            foreach (DataRow dr in rd.Data.Rows)
            {
                this.Lines.Add(new BuildingPlan(int.Parse(dr["id"].ToString())));
            }
            rd = App.db.OpenSQLP("select id, x, y, z, nm from buildings_relief where link_buildings = @p1", new object[] { this.id });
            this.Relief.Clear();
            foreach (DataRow dr in rd.Data.Rows)
            {
                // Relief marks are built directly from the row values rather than looked up by id.
                this.Relief.Add(new BuildingRelief(int.Parse(dr["id"].ToString()), Helper.getDbl(dr["x"].ToString()), Helper.getDbl(dr["y"].ToString()), Helper.getDbl(dr["z"].ToString()), dr["nm"].ToString(), this.id));
            }
            rd = App.db.OpenSQLP("select id from testplaces where link_buildings = @p1", new object[] { this.id });
            this.TestPlaces.Clear();
            foreach (DataRow dr in rd.Data.Rows)
            {
                // Each TestPlace is constructed with the same litemode flag.
                TestPlace tp = new TestPlace(int.Parse(dr["id"].ToString()), litemode);
                this.TestPlaces.Add(tp);
            }
            rd = App.db.OpenSQLP("select id from settlements where link_buildings = @p1", new object[] { this.id });
            this.Settlements.Clear();
            foreach (DataRow dr in rd.Data.Rows)
            {
                this.Settlements.Add(new Settlement(int.Parse(dr["id"].ToString())));
            }
            // maxstlnum becomes the largest stored run number, so the next CalcSettlements run
            // numbers its records one higher. This loop only raises it and never lowers it.
            foreach (Settlement s in this.Settlements)
            {
                if (s.num > this.maxstlnum)
                {
                    this.maxstlnum = s.num;
                }
            }
            rd = App.db.OpenSQLP("select bcc.id, bcc.minval, bcc.minval, bcc.maxval, bcc.color, bcc.checked from bedcoefficientcolor bcc where bcc.link_buildings = @p1", new object[] { this.id });
            this.BedCoefColors.Clear();
            foreach (DataRow dr in rd.Data.Rows)
            {
                this.BedCoefColors.Add(new BedCoefColor(Convert.ToInt32(dr["id"]), this.id, Convert.ToDouble(dr["minval"]), Convert.ToDouble(dr["maxval"]), dr["color"].ToString(), dr["checked"].ToString() == "1"));
            }
            // With no saved bands, a default set is generated from the test places' current K
            // values. It is not saved here.
            if (this.BedCoefColors.Count == 0)
            {
                this.UpdateBedCoefColors();
            }
        }

        //Нагрузка в точке
        public double GetLoad(double pX, double pY)
        {
            // Returns the uniform avgload for any point; pX and pY are not used.
            double load = this.avgload;
            return load;
        }

        public void UpdateBedCoefColors()
        {
            //Находим минимальное и максимальное значения коэффициента постели
            double minval = 999999999999;
            double maxval = 0;
            double minval2 = 999999999999;
            double maxval2 = 0;
            // Finds the range of K over all test places. With no test places, minval keeps its
            // large start value and maxval stays 0, so the creation loop below adds no band.
            foreach (TestPlace t in TestPlaces)
            {
                if (t.K < minval)
                {
                    minval = t.K;
                }
                if (t.K > maxval)
                {
                    maxval = t.K;
                }
            }
            int colornum = 20; //Число цветов для градуировки
            // Splits the range into equal steps of (max - min)/20. K from 1000 to 3000 gives step
            // 100 and bands starting at 1000, 1100, 1200 and so on up to maxval. If every K is
            // equal, step is 0 and no band is added. This local step hides the field of the same
            // name.
            double step = (maxval - minval) / colornum; //Размер шага по значениям
            double a = minval;
            if (this.BedCoefColors.Count == 0) //сначала создается
            {
                while (a < maxval)
                {
                    // Each band's colour comes from GeoUtils.GetColorStr at the band's lower limit
                    // within the overall range. New bands get id 0 and start checked.
                    this.BedCoefColors.Add(new BedCoefColor(0, this.id, a, a + step, GeoUtils.GetColorStr(a, minval, maxval), true));
                    a = a + step;
                }
            }
            else //потом обновляется
            {
                foreach (BedCoefColor b in this.BedCoefColors)
                {
                    if (b.minval < minval2)
                    {
                        minval2 = b.minval;
                    }
                    if (b.maxval > maxval2)
                    {
                        maxval2 = b.maxval;
                    }
                }
                // Existing bands are re-ranged only when the saved maximum falls short of the new
                // maximum or the saved minimum lies below the new minimum. They keep their count
                // and colours and get consecutive limits from minval in steps of step, so the span
                // they cover depends on how many bands exist.
                if ((maxval2 < maxval) || (minval2 < minval))
                {
                    foreach (BedCoefColor b in this.BedCoefColors.ToList())
                    {
                        b.minval = a;
                        b.maxval = a + step;
                        a = a + step;
                    }
                }
            }
        }

        public void ResetBedCoefColors()
        {
            // The list is cleared first so UpdateBedCoefColors takes its creation branch.
            // SaveBCColors then replaces the stored rows.
            this.BedCoefColors.Clear();
            this.UpdateBedCoefColors();
            this.SaveBCColors();
        }

        public void SetBedCoefColor(int bcid, System.Windows.Media.Color clr)
        {
            // Changes only the in-memory bands; the colour reaches the database through
            // SaveBCColors or Save. Every band with a matching id is changed, and bands made by
            // UpdateBedCoefColors all carry id 0 there.
            foreach (BedCoefColor bcc in this.BedCoefColors)
            {
                if (bcc.id == bcid)
                {
                    bcc.clr = clr;
                }
            }
        }

        //Выбрать из БД
        public void Select(int pid)
        {
            // Resets id, selection and position before reading. If no row matches, only those
            // change and every other field keeps its previous value.
            this.id = pid;
            this.chkd = false;
            this.X = 0;
            this.Y = 0;
            ResultData rd = App.db.OpenSQLP("select * from buildings where id = @p1", new object[] { this.id.ToString() });
            foreach (DataRow dr in rd.Data.Rows)
            {
                this.nm = dr["nm"].ToString();
                this.width = Helper.getDbl(dr["width"].ToString());
                this.length = Helper.getDbl(dr["length"].ToString());
                this.height = Helper.getDbl(dr["height"].ToString());
                this.embedment = Helper.getDbl(dr["embedment"].ToString());
                this.avgload = Helper.getDbl(dr["avgload"].ToString());
                this.uncertainty = Helper.getDbl(dr["uncertainty"].ToString());
                this.guid = dr["guid"].ToString();
                // A row without a guid gets one generated and written back immediately, so loading
                // a building can update its row.
                if (this.guid == "")
                {
                    Guid g = Guid.NewGuid();
                    this.guid = g.ToString();
                    App.db.ExecSQLP("update buildings set guid = @p1 where id = @p2", new object[] { this.guid, this.id });
                }
                // An empty x or y column leaves the 0 set above.
                if (dr["x"].ToString() != "")
                {
                    this.X = Helper.getDbl(dr["x"].ToString());
                }
                if (dr["y"].ToString() != "")
                {
                    this.Y = Helper.getDbl(dr["y"].ToString());
                }
                // Empty link columns become 0. Create and Save write 0 back as an empty value, so
                // 0 means no link in both directions.
                if (dr["link_buildingtypes"].ToString() != "")
                {
                    this.link_buildingtypes = int.Parse(dr["link_buildingtypes"].ToString());
                }
                else
                {
                    this.link_buildingtypes = 0;
                }
                if (dr["link_foundationtypes"].ToString() != "")
                {
                    this.foundationtype = int.Parse(dr["link_foundationtypes"].ToString());
                }
                else
                {
                    this.foundationtype = 0;
                }
                this.link_projects = int.Parse(dr["link_projects"].ToString());
                // Any mnemonic other than OT_SLOPE, including an empty one, yields Building.
                if (dr["OBJ_TYPE_MNEMO"].ToString() == "OT_SLOPE")
                {
                    ObjType = ObjTypes.Slope;
                }
                else
                {
                    ObjType = ObjTypes.Building;
                }
            }
        }

        //Создать в БД
        public void Create()
        {
            // Draws a new id and a new guid before inserting, replacing any id taken in the
            // constructor. Save, by contrast, writes under the current id.
            this.id = App.db.GetId("buildings");
            Guid g = Guid.NewGuid();
            this.guid = g.ToString();
            string ltemp;
            string ftemp;
            // A type link of 0 or null is written as an empty string; Save uses the same mapping.
            if ((link_buildingtypes == 0) || (link_buildingtypes == null))
            {
                ltemp = "";
            }
            else
            {
                ltemp = link_buildingtypes.ToString();
            }
            if (foundationtype == 0)
            {
                ftemp = "";
            }
            else
            {
                ftemp = foundationtype.ToString();
            }
            App.db.ExecSQLP("insert into buildings (nm, width, length, height, embedment, avgload, link_buildingtypes, link_projects, x, y, id, uncertainty, link_foundationtypes, guid) values(@p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11, @p12, @p13, @p14)"
                , new object[] { this.nm, this.width, this.length, this.height, this.embedment, this.avgload, ltemp, this.link_projects.ToString(), this.X, this.Y, this.id, this.uncertainty, ftemp, guid });
        }

        //Найти угол наклона
        public void GetAngle()
        {
            // Finds the dominant wall direction by summing segment lengths per angle rounded to
            // whole degrees. The angle whose running total first becomes the largest wins; the
            // test is strict >, so earlier segments win ties. A 30 by 10 rectangle drawn with
            // angles 0, 90, 180 and 270 gives totals 30, 10, 30 and 10, so the angle is 0.
            double curl = 0;
            double maxl = 0;
            Dictionary<double, double> DAngLen = new Dictionary<double,double>();
            foreach (BuildingPlan bp in this.Lines)
            {
                if (DAngLen.ContainsKey(Math.Round(bp.angle)))
                {
                    DAngLen[Math.Round(bp.angle)] = DAngLen[Math.Round(bp.angle)] + bp.length;
                }
                else
                {
                    DAngLen[Math.Round(bp.angle)] = bp.length;
                }
                curl = DAngLen[Math.Round(bp.angle)];
                if (curl > maxl)
                {
                    maxl = curl;
                    angle = Math.Round(bp.angle);
                }
            }
            // With no segments but some relief marks, the frame is not rotated. With neither,
            // angle keeps whatever value it already had.
            if (this.Lines.Count == 0)
            {
                if (this.Relief.Count > 0)
                {
                    angle = 0;
                }
            }
            // First rotation into the candidate frame. UpdateSize needs it to measure length along
            // that direction and width across it.
            foreach (BuildingPlan bp in this.Lines)
            {
                bp.ConvertToAngle(this.angle);
            }
            this.UpdateSize();
            //тут исправляем угол для удлиненного фундамента
            if ((this.length < this.width) && (this.Lines.Count > 0))
            {
                // If the extent along the dominant direction is the shorter one, the frame turns
                // by 90 so that length becomes the longer side. Extents of 10 along and 30 across
                // become length 30 and width 10 after the next UpdateSize. length and width are
                // not updated here, which is why the callers run UpdateSize afterwards.
                angle = angle + 90;
            }
            // Second rotation re-expresses every segment in the final frame. It runs even when no
            // turn was made.
            foreach (BuildingPlan bp in this.Lines)
            {
                bp.ConvertToAngle(this.angle);
            }
        }

        //Посчитать размеры с учетом угла
        public void UpdateSize()
        {
            // Sentinel bounds. The extents are taken over both ends of every segment in the
            // rotated frame.
            double minx = 9999999999;
            double miny = 9999999999;
            double maxx = -9999999999;
            double maxy = -9999999999;
            foreach (BuildingPlan bp in this.Lines)
            {
                if (bp.x1l < minx)
                {
                    minx = bp.x1l;
                }
                if (bp.x2l < minx)
                {
                    minx = bp.x2l;
                }
                if (bp.x1l > maxx)
                {
                    maxx = bp.x1l;
                }
                if (bp.x2l > maxx)
                {
                    maxx = bp.x2l;
                }
                if (bp.y1l < miny)
                {
                    miny = bp.y1l;
                }
                if (bp.y2l < miny)
                {
                    miny = bp.y2l;
                }
                if (bp.y1l > maxy)
                {
                    maxy = bp.y1l;
                }
                if (bp.y2l > maxy)
                {
                    maxy = bp.y2l;
                }
            }
            // Relief marks are used only when there are no segments, and their X and Y are taken
            // unrotated. With neither segments nor marks the sentinels remain, so x0l becomes
            // 9999999999 and length and width become -19999999998.
            if (this.Lines.Count == 0) //Если размеры берутся из отметок занесения
            {
                if (this.Relief.Count > 0)
                {
                    foreach (BuildingRelief bpt in this.Relief)
                    {
                        if (bpt.X < minx)
                        {
                            minx = bpt.X;
                        }
                        if (bpt.X > maxx)
                        {
                            maxx = bpt.X;
                        }
                        if (bpt.Y < miny)
                        {
                            miny = bpt.Y;
                        }
                        if (bpt.Y > maxy)
                        {
                            maxy = bpt.Y;
                        }
                    }
                }
            }
            // The minimum corner becomes the frame origin. X and Y hold the same corner converted
            // back to plan coordinates with the current angle.
            this.x0l = minx;
            this.y0l = miny;
            Point temp = GeoUtils.ConvertFromAngle(this.x0l, this.y0l, this.angle);
            this.X = temp.X;
            this.Y = temp.Y;
            this.length = maxx - minx;
            this.width = maxy - miny;
        }

        //Закрыть контур для зданий
        public void CloseContour()
        {
            // Picks the segment with the smallest linenum below 10000 and the one with the largest
            // linenum above 0. On ties the earlier segment in the list is kept.
            BuildingPlan first = null;
            BuildingPlan last = null;
            int minlinenum = 10000;
            int maxlinenum = 0;
            foreach (BuildingPlan bp in this.Lines)
            {
                if (bp.linenum < minlinenum)
                {
                    minlinenum = bp.linenum;
                    first = bp;
                }
                if (bp.linenum > maxlinenum)
                {
                    maxlinenum = bp.linenum;
                    last = bp;
                }
            }
            // This runs only when the two segments differ. The last segment's end is snapped to
            // the first segment's start, both are saved, and the plan is reloaded so that Lines
            // matches the stored rows.
            if ((first != null) && (last != null) && (first != last))
            {
                last.x2 = first.x1;
                last.y2 = first.y1;
                first.Save();
                last.Save();
                this.PreparePlan();
            }
        }

        //Масштабировать объект
        public void ResizeObjTp(double kx, double ky)
        {
            // Scales the outline about the origin corner in the rotated frame using x' = (x -
            // x0l)·kx + x0l. With x0l = 5, x1l = 8 and kx = 2, the point moves to 11. x0l, length
            // and width are not changed here.
            Point temp;
            Point temp2;
            foreach (BuildingPlan bp in this.Lines)
            {
                //Пересчитываем координаты в пересчете относительно первого угла пересчитаем на кф с привязкой к первому углу, потом переведем6 снова в привязку к цетру
                bp.x1l = (bp.x1l - this.x0l) * kx + this.x0l;
                bp.y1l = (bp.y1l - this.y0l) * ky + this.y0l;
                bp.x2l = (bp.x2l - this.x0l) * kx + this.x0l;
                bp.y2l = (bp.y2l - this.y0l) * ky + this.y0l;
                // Each segment's plan coordinates are rebuilt from the scaled frame values. Its
                // angle and length are then recomputed, and it is saved.
                temp = GeoUtils.ConvertFromAngle(bp.x1l, bp.y1l, this.angle);
                temp2 = GeoUtils.ConvertFromAngle(bp.x2l, bp.y2l, this.angle);
                bp.x1 = temp.X;
                bp.y1 = temp.Y;
                bp.x2 = temp2.X;
                bp.y2 = temp2.Y;
                bp.GetAngLen();
                bp.PrepareLine();
                bp.Save();
            }
            // Test places are stored only in plan coordinates. They are moved into the frame,
            // scaled the same way, converted back, and saved.
            foreach (TestPlace tp in this.TestPlaces)
            {
                temp = GeoUtils.ConvertToAngle(tp.x, tp.y, this.angle);
                temp.X = (temp.X - this.x0l) * kx + this.x0l;
                temp.Y = (temp.Y - this.y0l) * ky + this.y0l;
                temp = GeoUtils.ConvertFromAngle(temp.X, temp.Y, this.angle);
                tp.x = temp.X;
                tp.y = temp.Y;
                tp.PrepareTP();
                tp.Save();
            }
        }

        //сохранить в БД
        public void Save(bool pDontUpdateSize=false)
        {
            // Writes the building row first, using size and position as they stand on entry, then
            // saves segments, relief marks and colour bands. The row is not written again after
            // GetAngle and UpdateSize recompute the geometry below.
            string ltemp;
            string ftemp;
            if ((link_buildingtypes == 0) || (link_buildingtypes == null))
            {
                ltemp = "";
            }
            else
            {
                ltemp = link_buildingtypes.ToString();
            }
            if (foundationtype == 0)
            {
                ftemp = "";
            }
            else
            {
                ftemp = foundationtype.ToString();
            }
            App.db.ExecSQLP("update or insert into buildings (nm, width, length, height, embedment, avgload, link_buildingtypes, id, link_projects, x, y, uncertainty, link_foundationtypes, guid)" +
                " values(@p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11, @p12, @p13, @p14)"
                , new object[] { this.nm, this.width, this.length, this.height, this.embedment, this.avgload, ltemp, this.id, this.link_projects.ToString(), this.X, this.Y, this.uncertainty, ftemp, guid });
            //контуры
            if (this.Lines != null)
            {
               // Size before recomputation, kept to detect a change of more than 0.5 in either
               // direction.
               double l1 = this.length;
               double w1 = this.width;
                foreach (BuildingPlan bp in this.Lines)
                {
                    bp.GetAngLen();
                    bp.Save();
                }
                // Recomputes direction, frame and extents from the segments just saved.
                this.GetAngle();
                this.UpdateSize();
                // With pDontUpdateSize set and the recomputed size off by more than 0.5, the
                // geometry is scaled back to the old size. An old length of 20 and a new one of 21
                // give kx = 20/21 ≈ 0.952. ResizeObjTp then saves every segment and test place
                // again. Without the flag the new size stands.
                if (pDontUpdateSize)
                {
                    if ((Math.Abs(l1 - this.length) > 0.5) || (Math.Abs(w1 - this.width) > 0.5))
                    {
                        if ((width > 0) && (length > 0))
                        {
                            double kx = l1 / this.length;
                            double ky = w1 / this.width;
                            this.ResizeObjTp(kx, ky);
                            this.GetAngle();
                            this.UpdateSize();
                        }
                    }
                }
            }
            if (this.Relief != null)
            {
                foreach (BuildingRelief bpt in this.Relief)
                {
                    bpt.Save();
                }
            }
            // Colour bands are rewritten on every Save by deleting and re-inserting them.
            this.SaveBCColors();
        }

        public void SaveBCColors()
        {
            if (this.BedCoefColors != null)
            {
                // Deletes all stored bands of this building before saving the current list, so
                // bands removed from the list disappear. Nothing is done when the list is null.
                App.db.ExecSQLP("delete from bedcoefficientcolor where link_buildings = @p1", new object[] { this.id });
                foreach (BedCoefColor bpt2 in this.BedCoefColors)
                {
                    bpt2.Save();
                }
            }
        }

        //удалить из БД текущую конструкцию
        public void Delete()
        {
            Delete(this.id);
        }

        //удалить из БД по коду
        public void Delete(int id)
        {
            // This statement removes only the buildings row and touches no other table.
            App.db.ExecSQLP("delete from buildings where id = @p1", new object[] { id });
        }

        //Найти "рамку" фундамента
        public Rectangle GetFrame()
        {
            // Builds an unrotated WPF rectangle whose corner is the local point (x0l, y0l +
            // width), converted to plan and then to canvas coordinates. Its size is the canvas
            // distance from that corner to the corner offset by length and width. RenderTransform
            // then turns it by -angle about its own top-left.
            Coordinates c1;
            Coordinates c2;
            Point temp;
            temp = GeoUtils.ConvertFromAngle(this.x0l, this.y0l + this.width, this.angle);
            c1 = new Coordinates(temp.X, temp.Y, "L");
            c2 = new Coordinates(temp.X + this.length, temp.Y + this.width, "L");
            Rectangle r = new Rectangle();
            r.Stroke = new SolidColorBrush(App.PlanLineColor);
            r.Width = Math.Abs(c1.CanvX - c2.CanvX);
            r.Height = Math.Abs(c1.CanvY - c2.CanvY);
            r.SetValue(Canvas.TopProperty, c1.CanvY);
            r.SetValue(Canvas.LeftProperty, c1.CanvX);
            r.SetValue(Canvas.ZIndexProperty, 1001);
            r.StrokeThickness = Helper.getDbl(App.PlanLineThickness);
            r.RenderTransform = new RotateTransform(-this.angle, 0, 0);
            return r;
        }

        //Отладка
        public List<Point> GetSectionAcross()
        {
            // Two plan points crossing the building at mid-length, one on the y0l edge and one on
            // the y0l + width edge.
            return new List<Point> { 
                GeoUtils.ConvertFromAngle(this.x0l+this.length/2, this.y0l, this.angle),
                GeoUtils.ConvertFromAngle(this.x0l+this.length/2, this.y0l+this.width, this.angle)
            };
        }

        //Найти "рамки" точек фундамента
        public List<Rectangle> GetCornerFrames()
        {
            // One square marker per segment, centred on the segment's start point. Width is used
            // for both offsets, which works because the marker is square.
            List<Rectangle> r = new List<Rectangle>();
            Coordinates c;
            Rectangle t;
            foreach (BuildingPlan bp in this.Lines)
            {
                c = new Coordinates(bp.x1, bp.y1, "L");
                t = new Rectangle();
                t.Stroke = new SolidColorBrush(App.PlanCornerColor);
                t.Width = Helper.getDbl(App.PlanCornerSize);
                t.Height = Helper.getDbl(App.PlanCornerSize);
                t.SetValue(Canvas.TopProperty, c.CanvY - t.Width / 2);
                t.SetValue(Canvas.LeftProperty, c.CanvX - t.Width / 2);
                t.SetValue(Canvas.ZIndexProperty, 1001);
                t.StrokeThickness = Helper.getDbl(App.PlanCorneThickness);
                r.Add(t);
            }
            return r;
        }

        //Найти предыдущую вершину
        public void GetPrevVertex(double px, double py, out double x, out double y)
        {
            // Returns the start of a segment whose end lies within 0.5 of (px, py) in both x and
            // y. The last match wins, and (0, 0) is returned when nothing matches.
            x = 0;
            y = 0;
            foreach (BuildingPlan bp in this.Lines)
            {

                if (Math.Abs(bp.x2 - px) < 0.5 && Math.Abs(bp.y2 - py) < 0.5)
                {
                    x = bp.x1;
                    y = bp.y1;
                }
            }
        }

        //Найти идентификаторы вершин
        public void GetPlanCorner(double x, double y, out int CornId, out int CornId2)
        {
            // CornId is a segment starting within 0.5 of the point and CornId2 one ending there.
            // On a closed contour these are the outgoing and incoming segments of the vertex. 0
            // means not found, and later matches overwrite earlier ones.
            CornId = 0;
            CornId2 = 0;
            foreach (BuildingPlan bp in this.Lines)
            {

                if (Math.Abs(bp.x1 - x) < 0.5 && Math.Abs(bp.y1 - y) < 0.5)
                {
                    CornId = bp.id;
                }
                if (Math.Abs(bp.x2 - x) < 0.5 && Math.Abs(bp.y2 - y) < 0.5)
                {
                    CornId2 = bp.id;
                }
            }
        }

        //Найти соседний линии отрезок
        public BuildingPlan GetNextLine(double x, double y)
        {
            // Uses a tighter tolerance of 0.2 than the vertex lookups. Returns the last segment
            // starting at the point, or null.
            BuildingPlan bp1 = null;
            foreach (BuildingPlan bp in this.Lines)
            {
                if (Math.Abs(bp.x1 - x) < 0.2 && Math.Abs(bp.y1 - y) < 0.2)
                {
                    bp1 = bp;
                }
            }
            return bp1;
        }
        //Найти отрезок линий по его коду
        public BuildingPlan GetLine(int pid)
        {
            // Linear search by id. The last match is returned, or null if none matches.
            BuildingPlan bp1 = null;
            foreach (BuildingPlan bp in this.Lines)
            {
                if (bp.id == pid)
                {
                    bp1 = bp;
                }
            }
            return bp1;
        }

        //Коэффициент напряжения от угловой точки прямоугольника
        public double GetSigmaZXYZ(double x, double y, double z)
        {
            // Sides at or below 0.01 are raised to 0.1, so (x²+z²) and (y²+z²) cannot both be zero
            // when z is 0.
            if (x <= 0.01)
            {
                x = 0.1;
            }
            if (y <= 0.01)
            {
                y = 0.1;
            }
            double atn;
            // At z = 0 the arctangent argument would divide by zero, so its limit π/2 is used
            // directly. The first term is then 0 and the result is 1/(2π)·π/2 = 0.25.
            if (z == 0)
            {
                atn = Math.PI / 2;
            }
            else
            {
                atn = Math.Atan(x * y / (z * Math.Sqrt(x * x + y * y + z * z)));
            }
            // Corner influence factor for a uniformly loaded rectangle with sides x and y at depth
            // z. For x = y = z = 1 the first term is 4/(4√3) ≈ 0.577 and the arctangent is π/6 ≈
            // 0.524, giving (0.577 + 0.524)/(2π) ≈ 0.175.
            return 1 / (2 * Math.PI) * (x * y * z * (x * x + y * y + 2 * (z * z)) / ((x * x + z * z) * (y * y + z * z) * Math.Sqrt(x * x + y * y + z * z)) + atn);
        }

        //Коэффициент напряжения в точке под фундаментом
        public double GetSigmaZ(double x, double y, double z)
        {
            // Superposes four rectangles that share the point as a corner, each reaching one edge
            // of the length by width footprint. At the base each term is 0.25, so an interior
            // point gets 1.0. For a point outside, some sides are negative, and GetSigmaZXYZ
            // raises them to 0.1.
            return GetSigmaZXYZ(x, y, z) + GetSigmaZXYZ(x, width - y, z) + GetSigmaZXYZ(length - x, width - y, z) + GetSigmaZXYZ(length - x, y, z);
        }

        public double GetH0(double c, double phi, double Gamma, double h)
        {
            double res = 0;
            // phi arrives in degrees. The result uses the field q, so it depends on a settlement
            // method having set q. Negative results are returned as 0.
            double phirad = phi / 180 * Math.PI;
            double h0 = (q - Gamma * h) / (Math.PI * Gamma) * (1 / Math.Tan(phirad) + phirad - Math.PI / 2) - c / (Gamma * Math.Tan(phirad)) - h;
            if (h0 > 0)
            {
                res = h0;
            }
            return res;
        }

        public double GetHp(double x, double y, double z, double phi, double c, double Gamma, double h)
        {
            double res = 0;
            // Only points on the footprint edge count, and the test uses rounding: x rounds to 0
            // or to the rounded length, or y rounds to 0 or to the rounded width. With length
            // 12.4, x = 11.6 rounds to 12 and counts as edge. There the depth z is returned when
            // it does not exceed GetH0; otherwise, and for interior points, the result is 0.
            if ((Math.Round(x) == 0) || (Math.Round(x) == Math.Round(length)) || (Math.Round(y) == 0) || (Math.Round(y) == Math.Round(width)))
            {
                if (GetH0(c, phi, Gamma, h) >= z)
                {
                    res = z;
                }
            }
            return res;
        }

        //Интерполяция коэффициента постели по Шепарду
        public double GetKShepard(double x, double y, double n, double epsilon = 0.001)
        {
            // Inverse-distance weighting over test places with non-zero K and infinalrep "1".
            double res = 0;
            double sumK = 0;
            double sumW = 0;
            foreach (TestPlace tp in this.TestPlaces)
            {
                if ((tp.K != 0) && (tp.infinalrep == "1"))
                {
                    // objX and objY are set by the settlement methods, so the positions come from
                    // the last calculation. d is the squared distance raised to n plus epsilon, so
                    // the distance exponent is 2n and epsilon keeps d positive at a test place.
                    // With n = 1, K 10 at distance 1 and K 20 at distance 2 give weights 1/1.001
                    // and 1/4.001 and a result of about 12.0.
                    double d = Math.Pow(Math.Pow(x - tp.objX, 2) + Math.Pow(y - tp.objY, 2), n) + epsilon;
                    sumK = sumK + tp.K / d;
                    sumW = sumW + 1 / d;
                }
            }
            // Returns 0 when no test place qualifies.
            if (sumW != 0)
            {
                res = sumK / sumW;
            }
            return res;
        }

        //Рассчитать расчетное сопротивление грунта
        public int CalcSoilResist()
        {
            // Computes design resistance R for each final-report test place. It returns 0, or 1
            // when a test is too shallow, or 2 when R is below avgload·1000. Each later test place
            // that sets result overwrites it, so the return value reflects the last one that did.
            // R is stored on every final-report test place, as 0 when the test is too shallow.
            double phisum;
            double csum;
            double gammasum;
            double gamma_sum;
            double countbelow = 0;
            double countabove = 0;
            double My;
            double Mq;
            double Mc;
            double yc1;
            double yc2;
            double kz = 0;
            double R;
            double zone = 0;
            double IL = 0;
            double basement = 0;
            int soiltype = 0;
            int result = 0;
            // Ratio passed to the yc2 table lookup.
            double LH = width / height;
            CalcMethods cm;
            bool first = true;
            foreach (TestPlace tp in this.TestPlaces)
            {
                phisum = 0;
                csum = 0;
                gammasum = 0;
                gamma_sum = 0;
                R = 0;
                IL = 0;
                countabove = 0;
                countbelow = 0;
                first = true;
                // Below width 10, the zone is width/2 and kz is 1. From width 10 up, kz = 8/width
                // + 0.2 and the zone is 4 + 0.1·width, so width 20 gives kz 0.6 and zone 6.
                if (width < 10)
                {
                    kz = 1;
                    zone = width / 2;
                }
                else
                {
                    kz = 8 / width + 0.2;
                    zone = 4 + 0.1 * width;
                }
                if (tp.infinalrep == "1")
                {
                    // The test must reach deeper than the zone below the base, meaning testdepth
                    // minus the base depth (z - embedment) has to exceed the zone.
                    if (tp.testdepth - (tp.z - this.embedment) > zone)
                    {
                        this.GetTestByTestplace(tp.id);
                        for (int w = 0; w < tp.Tests[0].layers.Count; w++)
                        {
                            Layer l = tp.Tests[0].layers[w];
                            Dictionary<string, double> droWZ = l.PrepareData("", 0);
                            // tp.embedment is read as it stands. When run from CalcSettlements,
                            // the settlement method recomputes it as z - embedment only after this
                            // method has finished. Layers above it give the average unit weight
                            // above the base.
                            if (l.depth < tp.embedment)
                            {
                                gamma_sum = gamma_sum + droWZ["Gamma"];
                                countabove++;
                            }
                            else
                            {
                                // Layers are walked in order, and the loop stops at the first
                                // layer whose depth below the base reaches the zone.
                                if (!(l.depth - tp.embedment < zone))
                                {
                                    break;
                                }
                                // The first layer below the base supplies soiltype and IL. IL
                                // comes from the lab value when labIL exists, and otherwise from
                                // the test place's method with code 26.
                                if (first)
                                {
                                    soiltype = l.soiltype;
                                    first = false;
                                    if (droWZ.ContainsKey("labIL"))
                                    {
                                        IL = droWZ["labIL"];
                                    }
                                    else
                                    {
                                        cm = tp.GetTPCM(l.soiltypeclass, 26);
                                        IL = l.ProcessByMethod(cm, null, false, -1000000);
                                    }
                                }
                                // Unit weight, c and phi are accumulated over the included layers,
                                // with c and phi coming from the methods with codes 20 and 17.
                                gammasum = gammasum + droWZ["Gamma"];
                                cm = tp.GetTPCM(l.soiltypeclass, 20);
                                csum = csum + l.ProcessByMethod(cm, null, false, -1000000);
                                cm = tp.GetTPCM(l.soiltypeclass, 17);
                                phisum = phisum + l.ProcessByMethod(cm, null, false, -1000000);
                                countbelow++;
                            }
                        }
                        // These are plain averages by layer count, not weighted by thickness.
                        gamma_sum = gamma_sum / countabove;
                        gammasum = gammasum / countbelow;
                        csum = csum / countbelow;
                        phisum = phisum / countbelow;
                        // The bearing factors come from tables by phi. The working-condition
                        // factors come from tables by IL, soil type and the width/height ratio.
                        My = App.TableSoilResistanceSP22T55.GetMy(phisum);
                        Mq = App.TableSoilResistanceSP22T55.GetMq(phisum);
                        Mc = App.TableSoilResistanceSP22T55.GetMc(phisum);
                        yc1 = App.TableSoilResistSP22T54.GetYc1(IL, soiltype);
                        yc2 = App.TableSoilResistSP22T54.GetYc2(LH, IL, soiltype);
                        // basement stays 0 in this method, so the (Mq - 1) term adds nothing.
                        R = yc1 * yc2 * (My * kz * width * gammasum + Mq * tp.embedment * gamma_sum + (Mq - 1) * basement * gamma_sum + Mc * csum);
                        // avgload·1000 is the pressure compared with R; avgload 0.25 against R =
                        // 200 sets result 2.
                        if (R < this.avgload * 1000)
                        {
                            result = 2;
                        }
                    }
                    else
                    {
                        result = 1;
                    }
                    // R is rounded and saved for every final-report test place, including those
                    // whose test was too shallow.
                    tp.R = Math.Round(R);
                    tp.Save();
                }
            }
            return result;
        }

        public double GetI(int i, int j, double n = 2, double precision = 100)
        {
            // Midpoint-rule integral of K·x^i·y^j over the whole length by width rectangle, not
            // the polygon, on a precision by precision grid. K comes from GetKShepard with
            // exponent n. With precision 100 that is 10,000 interpolations per call.
            double sum = 0;
            double dx = this.length / precision;
            double dy = this.width / precision;
            for (double x = dx / 2; x < this.length; x = x + dx)
            {
                for (double y = dy / 2; y < this.width; y = y + dy)
                {
                    sum = sum + GetKShepard(x, y, n) * Math.Pow(x, i) * Math.Pow(y, j);
                }
            }
            return sum * dx * dy;
        }

        public double[][] GetG(double n)
        {
            // Symmetric 3 by 3 moment matrix of K over the footprint, pairing x, y and 1 with each
            // other. Nine GetI calls are made although three pairs repeat, so one matrix costs
            // 90,000 interpolations.
            double[][] G = new double[][]
            {
                new double[] { GetI(2, 0, n), GetI(1, 1, n), GetI(1, 0, n) },
                new double[] { GetI(1, 1, n), GetI(0, 2, n), GetI(0, 1, n) },
                new double[] { GetI(1, 0, n), GetI(0, 1, n), GetI(0, 0, n) }
            };
            return G;
        }

        public double GetMinTpZ()
        {
            // Lowest test place elevation, or 10000 when there are no test places.
            double minz = 10000;
            foreach (TestPlace tp in this.TestPlaces)
            {
                if (tp.z < minz)
                {
                    minz = tp.z;
                }
            }
            return minz;
        }

        //Рассчитать осадку фундамента
        public bool CalcSettlements(out string msg)
        {
            // Clears the shared message and error flag first. The chosen method reports through
            // them, and they are read back after it returns.
            App.CSSettings.outmsg = "";
            App.CSSettings.err = false;
            msg = "";
            // The bearing check runs first. Its outcome only adds a message and does not stop the
            // settlement calculation.
            int resist = CalcSoilResist();
            if (resist == 1)
            {
                App.CSSettings.outmsg = App.CSSettings.outmsg + "Невозможно расчитать расчетное сопротивление. Увеличьте глубину зондирования или уменьшите ширину фундамента\n";
            }
            else if (resist == 2)
            {
                SYSTEM_Logging.ErrorLog("Не реализован метод " + App.CSSettings.method);
                App.CSSettings.outmsg = App.CSSettings.outmsg + "Давление под подошвой больше расчетного сопротивления\n";
            }
            // The method is found by the name in CSSettings.method. It must be a public instance
            // method of Building with no parameters, because Invoke passes null arguments.
            // CalcSettlementsSP22, CalcSettlementsCutting and CalcSettlementsSchmertmann fit. An
            // unknown name is logged and false is returned.
            System.Reflection.MethodInfo mi = this.GetType().GetMethod(App.CSSettings.method);
            if (mi != null)
            {
                try
                {
                    // Exceptions from the invoked method reach the catch wrapped in
                    // TargetInvocationException, so the logged message is the wrapper's. The
                    // exception is then rethrown.
                    mi.Invoke(this, null);
                }
                catch (Exception ex)
                {
                    SYSTEM_Logging.ErrorLog(App.CSSettings.method + " " + ex.Message);
                    throw;
                }
            }
            else
            {
                SYSTEM_Logging.ErrorLog("Не реализован метод " + App.CSSettings.method);
                return false;
            }
            bool err = App.CSSettings.err;
            msg = App.CSSettings.outmsg;
            // Result records are made only if the method set no error and at least one test place
            // is marked for settlement.
            int stlcount = this.TestPlaces.Where(x => x.isForSettlement).Count();
            if (!err && stlcount > 0)
            {
                // One new run number is shared by the four records made below.
                maxstlnum++;
                int num = maxstlnum;
                int tpcount = 0;
                string depths = "";
                foreach (TestPlace tp in this.TestPlaces)
                {
                    if (tp.isForSettlement)
                    {
                        tpcount++;
                        // Builds a summary such as "N1:H=12.5;Hp=0, N2:H=11;Hp=0" from each marked
                        // test place's Hc and Hct, rounded to two decimals.
                        if (depths == "")
                        {
                            depths = depths + tp.nm + ":H=" + Math.Round(tp.Hc, 2).ToString() + ";Hp=" + Math.Round(tp.Hct, 2).ToString();
                        }
                        else
                        {
                            depths = depths + ", " + tp.nm + ":H=" + Math.Round(tp.Hc, 2).ToString() + ";Hp=" + Math.Round(tp.Hct, 2).ToString();
                        }
                        // Characteristics 37 and 38 are saved for each marked test place after its
                        // ids are gathered.
                        App.prj.GetTestByTestplace(tp.id).GetAllIds(true);
                        App.prj.GetTestByTestplace(tp.id).SaveChars(new int[] { 37, 38 });
                    }
                }
                // For Shepard exponents 1 to 4, fits a plane w = r0·x + r1·y + r2 by solving G·r =
                // F with the inverse of G. The fit makes the reaction K·w, integrated over the
                // footprint, equal the total load P and its moments P·length/2 and P·width/2,
                // which places the load at the centre.
                for (int n = 1; n <= 4; n++)
                {
                    double[][] G = GetG(n);
                    double[][] Ginv = MathMatrix.MatrixInverse(G);
                    // P uses the rectangle length·width, not the polygon area.
                    double P = q * length * width;
                    double[] F = new double[] { P * length / 2, P * width / 2, P };
                    double[] res = MathMatrix.MatrixVectorProduct(Ginv, F);
                    // The Settlement receives res[1], res[0] and res[2] in that order, plus the
                    // summary, run number, selected id and test place count. It is saved
                    // immediately.
                    Settlement s = new Settlement(this.id, n, res[1], res[0], res[2], depths, num, App.CSSettings.selid, tpcount);
                    this.Settlements.Add(s);
                    s.Save();
                }
                // The colour bands are rebuilt from the new K values and saved.
                this.ResetBedCoefColors();
            }
            return !err;
        }

        public void CalcSettlementsSP22()
        {

            // For each test place that has tests and is marked for settlement, walks the layers
            // and splits them at the base. It computes natural and added stress and sums
            // sigmaZ·H/E until a stopping depth Hc is found. Then S = 0.8·q·sum and K = q/S.
            // Unmarked test places still get their local position and embedment set and Hc, S and
            // K reset.
            UpdateTP();
            CalcMethods CM_PZ = new CalcMethods("CalcSigmaZP", 0);
            CalcMethods CM_GZ = new CalcMethods("CalcSigmaZG", 0);
            // q stays on the object, so CalcSettlements can use it for the load P after this
            // method returns.
            this.q = this.avgload * 1000 * 1000;
            double minz = GetMinTpZ();

            foreach (TestPlace tp in this.TestPlaces)
            {
                // Characteristics 37 and 38 of the test are cleared before new values are
                // computed.
                App.prj.GetTestByTestplace(tp.id).ClearChars(new int[] { 37, 38 });
                // Building-local position measured from the frame origin and rounded to two
                // decimals. GetKShepard and GetBedCoefImg later use it.
                Point p = GeoUtils.ConvertToAngle(tp.x, tp.y, this.angle);
                tp.objX = Math.Round((p.X - this.x0l), 2);
                tp.objY = Math.Round((p.Y - this.y0l), 2);
                tp.Hc = 0;
                tp.S = 0;
                tp.K = 0;
                double Gamma_ = 0;
                // Base depth in this test's depth scale, compared with each layer depth below.
                tp.embedment = tp.z - this.embedment;
                double def_tens = this.def_tens_ratio;
                double[] SigmaZP = null;

                // A set foundation type replaces the default stress ratio with its entry in
                // App.Foundationtypes.
                if (this.foundationtype > 0)
                {
                    def_tens = App.Foundationtypes[this.foundationtype];
                }
                if ((tp.Tests.Count > 0) && (tp.isForSettlement))
                {
                    double GammasumH = 0;
                    double GammasumCount = 0;
                    double GammasumSigmazh = 0;
                    double Sumsigmazh = 0;
                    double gamma_c = 0.8; //Коэффициент условий работы
                    double H = 0;
                    tp.Hct = 0;
                    // In Boussinesq mode the whole factor profile for the test's layers is
                    // computed up front and read by index iS.
                    if (App.CSSettings.seltens == "Boussinesq")
                    {
                        SigmaZP = CalcBoussinesqSigmaZ(tp.id, this.q);
                    }
                    // iS also advances for backfill layers, so the index keeps pace with the layer
                    // list.
                    int iS = 0;
                    double prestratumdepth = 0;
                    foreach (Layer l in App.prj.GetTestByTestplace(tp.id).layers)
                    {
                        // H is the layer's own thickness, from the previous layer's bottom to this
                        // one's.
                        H = l.depth - prestratumdepth;
                        prestratumdepth = l.depth;
                        CalcPlan myplan;
                        // A layer without a CalcPlan gets a new one tied to this building, so
                        // ProcessByMethod always receives a plan.
                        if (l.calcplan != null)
                        {
                            myplan = l.calcplan;
                        }
                        else
                        {
                            myplan = new CalcPlan(0, this.id);
                            l.calcplan = myplan;
                        }
                        Dictionary<string, double> droWZ = l.PrepareData("", 0);
                        // Backfill layers only add their unit weight, scaled by 1000, to the
                        // average, and record zero stresses.
                        if (l.depth < tp.embedment) //Грунт со стороны засыпки
                        {
                            GammasumH = GammasumH + droWZ["Gamma"] * 1000;
                            GammasumCount++;
                            iS++;
                            l.ProcessByMethod(CM_GZ, myplan, true, 0);
                            l.ProcessByMethod(CM_PZ, myplan, true, 0);
                        }
                        else
                        {
                            // dH is depth below the base. alpha is the table factor for the
                            // centre, using the ratios dH/width and length/width; dH 5, width 10
                            // and length 20 give 0.5 and 2.
                            double dH = l.depth - tp.embedment;
                            double hratio = dH / width;
                            double aratio = length / (width);
                            double alpha = App.T58.GetAlpha(hratio, aratio, foundationtype);
                            double sigmaZ = 0;

                            ////Вычисляем sigmaZP для слоя
                            if (App.CSSettings.seltens == "Love")
                            {
                                // Love mode uses the analytic GetSigmaZ at the test place's local
                                // position.
                                sigmaZ = GetSigmaZ(tp.objX, tp.objY, dH);
                            }
                            if (App.CSSettings.seltens == "Boussinesq")
                            {
                                // Boussinesq mode reads the next precomputed factor.
                                sigmaZ = SigmaZP[iS];
                                iS++;
                            }
                            if (App.CSSettings.seltens == "SP22")
                            {
                                // A test place within 1 of the centre in both directions takes the
                                // centre factor alpha.
                                if ((Math.Abs(tp.objX - this.length / 2) <= 1) && (Math.Abs(tp.objY - this.width / 2) <= 1))
                                {
                                    sigmaZ = alpha;
                                }
                                else
                                {

                                    // A test place lying 1 or more outside the footprint on any
                                    // side takes the table factor for ratio 1.0 with type 1.
                                    if (((tp.objX <= -1.0) || (tp.objY <= -1.0) || (tp.objX >= this.length + 1) || (tp.objY >= this.width + 1))
                                        && (!((tp.objX >= 1.0) && (tp.objY >= 1.0) && (tp.objX <= this.length - 1) && (tp.objY <= this.width - 1))))
                                    {
                                        sigmaZ = App.T58.GetAlpha(hratio, 1.0, 1);
                                    }
                                    else
                                    {
                                        // Otherwise the corner-point rule applies. The footprint
                                        // is split at the point into four rectangles, each looked
                                        // up with the ratios dH/ly and lx/ly. A quarter narrower
                                        // than 0.5 on either side adds 0, and sigmaZ is a quarter
                                        // of the sum. A point at (3, 2) on a 20 by 10 footprint
                                        // gives lx 3 and 17 and ly 2 and 8.
                                        double lx1 = tp.objX;
                                        double lx2 = this.length - lx1;
                                        double ly1 = tp.objY;
                                        double ly2 = this.width - ly1;
                                        double alp1 = 0;
                                        double alp2 = 0;
                                        double alp3 = 0;
                                        double alp4 = 0;
                                        if ((ly1 > 0.5) && (lx1 > 0.5))
                                        {
                                            alp1 = App.T58.GetAlpha(dH / ly1, lx1 / ly1, foundationtype);
                                        }
                                        else
                                        {
                                            alp1 = 0;
                                        }
                                        if ((ly1 > 0.5) && (lx2 > 0.5))
                                        {
                                            alp2 = App.T58.GetAlpha(dH / ly1, lx2 / ly1, foundationtype);
                                        }
                                        else
                                        {
                                            alp2 = 0;
                                        }
                                        if ((ly2 > 0.5) && (lx1 > 0.5))
                                        {
                                            alp3 = App.T58.GetAlpha(dH / ly2, lx1 / ly2, foundationtype);
                                        }
                                        else
                                        {
                                            alp3 = 0;
                                        }
                                        if ((ly2 > 0.5) && (lx2 > 0.5))
                                        {
                                            alp4 = App.T58.GetAlpha(dH / ly2, lx2 / ly2, foundationtype);
                                        }
                                        else
                                        {
                                            alp4 = 0;
                                        }
                                        sigmaZ = 0.25 * (alp1 + alp2 + alp3 + alp4);
                                    }
                                }
                            }
                            // Gamma_ is the average backfill unit weight. It is set only when the
                            // base depth is positive.
                            if (tp.embedment > 0)
                            {
                                Gamma_ = GammasumH / GammasumCount;
                            }
                            double H1 = H;
                            // Adds this layer's unit weight times its full thickness H to the
                            // weight below the base.
                            GammasumSigmazh = GammasumSigmazh + droWZ["Gamma"] * 1000 * H1;
                            //Определяем sigmaZG
                            double ddlr = 0;
                            if (droWZ.ContainsKey("u0"))
                            {
                                ddlr = droWZ["u0"] * 1000;
                            }
                            // Natural stress is the backfill weight over the base depth plus the
                            // accumulated layer weight, minus u0·1000 when the layer has u0.
                            double sigmaZG = Gamma_ * tp.embedment + GammasumSigmazh - ddlr;
                            l.ProcessByMethod(CM_GZ, myplan, true, sigmaZG);
                            //Вычисляем sigmaZP
                            double sigmaZP = q * sigmaZ;
                            l.ProcessByMethod(CM_PZ, myplan, true, sigmaZP);
                            //Вычисляем E
                            double E = 0;
                            CalcMethods e1;
                            e1 = tp.GetTPCM(l.soiltypeclass, 11);
                            // Without an E method for this soil class, the message is replaced
                            // rather than appended and the error flag is set. The whole method
                            // then returns, leaving later test places with the values reset above.
                            if (e1 == null)
                            {
                                App.CSSettings.outmsg = App.Dict.GetValue("MSG_NOCM_E", "", false).ToString() + tp.nm;
                                App.CSSettings.err = true;
                                return;
                            }
                            E = l.ProcessByMethod(e1, myplan, true);
                            // E is multiplied by 10^6 so it is on the same scale as q.
                            E = E * 1000 * 1000;

                            // Accumulation stops once Hc is set. The layer that sets Hc is already
                            // included, because this check runs first.
                            if (tp.Hc == 0)
                            {
                                Sumsigmazh = Sumsigmazh + (sigmaZ * H1) / E;
                            }

                            if (App.CSSettings.m == 0)
                            {
                                // Automatic stopping applies when m = 0. A layer qualifies when
                                // sigmaZP/sigmaZG is at most def_tens or E exceeds 100·10^6. It
                                // must also lie deeper than Hmin unless E is that large. Hmin is
                                // width/2 up to width 10, 0.1·width + 4 for 10 to 60, and 10
                                // beyond, so the pieces join at width 10 (5) and 60 (10). Then E
                                // above 7·10^6 suffices; otherwise the ratio must also be at most
                                // 0.2.
                                if ((((sigmaZP / sigmaZG) <= def_tens) || (E > 100 * 1000 * 1000)) && (tp.Hc == 0))
                                {
                                    double Hmin = width / 2;
                                    if ((width > 10) && (width <= 60))
                                    {
                                        Hmin = 0.1 * width + 4;
                                    }
                                    if (width > 60)
                                    {
                                        Hmin = 10;
                                    }
                                    if ((l.depth > Hmin) || (E > 100 * 1000 * 1000))
                                    {
                                        if (E > 7 * 1000 * 1000)
                                        {
                                            tp.Hc = l.depth;
                                        }
                                        else
                                            if ((sigmaZP / sigmaZG) <= 0.2)
                                            {
                                                tp.Hc = l.depth;
                                            }
                                    }
                                }
                            }
                            else
                            {
                                // With m set, Hc is the first layer deeper than m·(6 + 0.1·width);
                                // m 1 and width 20 give 8.
                                if ((l.depth > App.CSSettings.m * (6 + 0.1 * width)) && (tp.Hc == 0))
                                {
                                    {
                                        tp.Hc = l.depth;
                                    }
                                }
                            }
                        }
                    }
                    // With no stopping depth inside the test, a message is appended and the error
                    // flag is set. S is still computed and saved. Because the flag stays set, K is
                    // skipped for this and every later test place in the run.
                    if (tp.Hc == 0)
                    {
                        App.CSSettings.outmsg = App.CSSettings.outmsg + (string)App.Dict.GetValue("MSG_INCREASEDEPTH", "", false) + tp.nm + "\n";
                        App.CSSettings.err = true;
                    }
                    // Worked example: q = 200,000 (avgload 0.2) and one term with sigmaZ 0.8, H 2
                    // and E 10·10^6 give a sum of 1.6·10^-7. Then S = 0.8·200,000·1.6·10^-7 =
                    // 0.0256 and K = 200,000/0.0256 = 7,812,500.
                    tp.S = Math.Round(gamma_c * this.q * Sumsigmazh, 4);
                    // A negative settlement is replaced by 0.001, so K stays positive.
                    if (tp.S < 0)
                    {
                        tp.S = 0.001;
                    }
                    if ((App.CSSettings.err == false) && (tp.S != 0))
                    {
                        tp.K = Math.Round(this.q / tp.S);
                    }
                    tp.Save();
                }
            }
        }

        public void CalcSettlementsCutting()
        {
            // Follows the same structure as CalcSettlementsSP22 but adds a first pass. That pass
            // finds Hct, the largest GetHp over the layers, which marks a top zone whose layers
            // count with factor 1 instead of sigmaZ. Only the Love and SP22 stress modes are
            // handled. The centre is tested by rounded equality, points outside the footprint get
            // no separate branch, and S = (q - Gamma_·base depth)·sum is not rounded.
            UpdateTP();
            CalcMethods CM1 = null;
            CalcMethods CM2 = null;
            CalcMethods CM_PZ = new CalcMethods("CalcSigmaZP", 0);
            CalcMethods CM_GZ = new CalcMethods("CalcSigmaZG", 0);
            this.q = this.avgload * 1000 * 1000;
            double minz = GetMinTpZ();
            foreach (TestPlace tp in this.TestPlaces)
            {
                App.prj.GetTestByTestplace(tp.id).ClearChars(new int[] { 37, 38 });
                Point p = GeoUtils.ConvertToAngle(tp.x, tp.y, this.angle);
                tp.objX = Math.Round((p.X - this.x0l), 2);
                tp.objY = Math.Round((p.Y - this.y0l), 2);
                tp.Hc = 0;
                tp.S = 0;
                tp.K = 0;
                double Gamma_ = 0;
                tp.embedment = tp.z - this.embedment;
                double def_tens = this.def_tens_ratio;
                if (this.foundationtype > 0)
                {
                    def_tens = App.Foundationtypes[this.foundationtype];
                }
                if ((tp.Tests.Count > 0) && (tp.isForSettlement))
                {
                    double GammasumH = 0;
                    double GammasumCount = 0;
                    double GammasumSigmazh = 0;
                    double Sumsigmazh2 = 0;
                    double H = 0;
                    double prestratumdepth = 0;
                    tp.Hct = 0;
                    // First pass: phi, c and unit weight per layer go into GetHp at the layer
                    // depth.
                    foreach (Layer l in App.prj.GetTestByTestplace(tp.id).layers)
                    {
                        Dictionary<string, double> droWZ = l.PrepareData("", 0);
                        double c_ = 0;
                        double phi = 0;
                        CM1 = tp.GetTPCM(l.soiltypeclass, 17);
                        CM2 = tp.GetTPCM(l.soiltypeclass, 20);
                        // A missing phi method aborts the whole method with a replaced message. A
                        // missing c method uses c = 1. c is then multiplied by 1000.
                        if (CM1 == null)
                        {
                            App.CSSettings.outmsg = App.Dict.GetValue("MSG_NOCM_PHI", "", false).ToString() + tp.nm;
                            App.CSSettings.err = true;
                            return;
                        }
                        if (CM2 == null)
                        {
                            c_ = 1;
                        }
                        else
                        {
                            c_ = l.ProcessByMethod(CM2, null);
                        }
                        phi = l.ProcessByMethod(CM1, null);
                        c_ = c_ * 1000;
                        double Hnapr = 0;
                        // GetHp is nonzero only at the footprint edge, so interior test places
                        // keep Hct = 0 and follow the plain sigmaZ sum.
                        Hnapr = GetHp(tp.objX, tp.objY, l.depth, phi, c_, droWZ["Gamma"] * 1000, tp.embedment);
                        if (Hnapr > tp.Hct)
                        {
                            tp.Hct = Hnapr;
                        }
                    }

                    foreach (Layer l in App.prj.GetTestByTestplace(tp.id).layers)
                    {
                        H = l.depth - prestratumdepth;
                        prestratumdepth = l.depth;
                        CalcPlan myplan;
                        if (l.calcplan != null)
                        {
                            myplan = l.calcplan;
                        }
                        else
                        {
                            myplan = new CalcPlan(0, this.id);
                            l.calcplan = myplan;
                        }
                        Dictionary<string, double> droWZ = l.PrepareData("", 0);
                        if (l.depth < tp.embedment) //Грунт со стороны засыпки
                        {
                            GammasumH = GammasumH + droWZ["Gamma"] * 1000;
                            GammasumCount++;
                            l.ProcessByMethod(CM_GZ, myplan, true, 0);
                            l.ProcessByMethod(CM_PZ, myplan, true, 0);
                        }
                        else
                        {
                            double dH = l.depth - tp.embedment;
                            double hratio = dH / width;
                            double aratio = length / (width);
                            double alpha = App.T58.GetAlpha(hratio, aratio,foundationtype);
                            double sigmaZ = 0;

                            ////Вычисляем sigmaZP для слоя
                            if (App.CSSettings.seltens == "Love")
                            {
                                sigmaZ = GetSigmaZ(tp.objX, tp.objY, dH);
                            }
                            if (App.CSSettings.seltens == "SP22")
                            {
                                // Centre test by rounded equality: on a 20 by 10 footprint, objX
                                // 9.6 and objY 5.4 round to 10 and 5 and count as centre.
                                if ((Math.Round(tp.objX) == Math.Round(this.length / 2))
                                    && (Math.Round(tp.objY) == Math.Round(this.width / 2)))
                                {
                                    sigmaZ = alpha;
                                }
                                else
                                {
                                    double lx1 = tp.objX;
                                    double lx2 = this.length - lx1;
                                    double ly1 = tp.objY;
                                    double ly2 = this.width - ly1;
                                    double alp1 = 0;
                                    double alp2 = 0;
                                    double alp3 = 0;
                                    double alp4 = 0;
                                    if ((ly1 > 0.5) && (lx1 > 0.5))
                                    {
                                        alp1 = App.T58.GetAlpha(dH / ly1, lx1 / ly1, foundationtype);
                                    }
                                    else
                                    {
                                        alp1 = 0;
                                    }
                                    if ((ly1 > 0.5) && (lx2 > 0.5))
                                    {
                                        alp2 = App.T58.GetAlpha(dH / ly1, lx2 / ly1, foundationtype);
                                    }
                                    else
                                    {
                                        alp2 = 0;
                                    }
                                    if ((ly2 > 0.5) && (lx1 > 0.5))
                                    {
                                        alp3 = App.T58.GetAlpha(dH / ly2, lx1 / ly2, foundationtype);
                                    }
                                    else
                                    {
                                        alp3 = 0;
                                    }
                                    if ((ly2 > 0.5) && (lx2 > 0.5))
                                    {
                                        alp4 = App.T58.GetAlpha(dH / ly2, lx2 / ly2, foundationtype);
                                    }
                                    else
                                    {
                                        alp4 = 0;
                                    }
                                    sigmaZ = 0.25 * (alp1 + alp2 + alp3 + alp4);
                                }
                            }
                            // Average backfill unit weight, recomputed at every layer below the
                            // base.
                            Gamma_ = GammasumH / GammasumCount;
                            double H1 = H;
                            GammasumSigmazh = GammasumSigmazh + droWZ["Gamma"] * 1000 * H1;
                            //Определяем sigmaZG
                            double ddlr = 0;
                            if (droWZ.ContainsKey("u0"))
                            {
                                ddlr = droWZ["u0"] * 1000;
                            }
                            double sigmaZG = Gamma_ * tp.embedment + GammasumSigmazh - ddlr;
                            l.ProcessByMethod(CM_GZ, myplan, true, sigmaZG);
                            double sigmaZP = q * sigmaZ;
                            l.ProcessByMethod(CM_PZ, myplan, true, sigmaZP);
                            //Вычисляем E
                            double E = 0;
                            CM1 = tp.GetTPCM(l.soiltypeclass, 11);
                            if (CM1 == null)
                            {
                                App.CSSettings.outmsg = App.Dict.GetValue("MSG_NOCM_E", "", false).ToString() + tp.nm;
                                App.CSSettings.err = true;
                                return;
                            }
                            E = l.ProcessByMethod(CM1, myplan, true);
                            E = E * 1000 * 1000;

                            if (tp.Hc == 0)
                            {
                                // Layers down to Hct below the base contribute H/E, as if the full
                                // pressure reached them. Deeper layers contribute sigmaZ·H/E.
                                if ((l.depth <= tp.Hct + tp.embedment)&&(tp.Hct!=0))
                                {
                                    Sumsigmazh2 = Sumsigmazh2 + (H) / (E);
                                }
                                else
                                {
                                    Sumsigmazh2 = Sumsigmazh2 + (sigmaZ * H) / (E);
                                }
                            }

                            if (App.CSSettings.m == 0)
                            {
                                if ((((sigmaZP / sigmaZG) <= def_tens) || (E > 100 * 1000 * 1000)) && (tp.Hc == 0))
                                {
                                    double Hmin = width / 2;
                                    if ((width > 10) && (width <= 60))
                                    {
                                        Hmin = 0.1 * width + 4;
                                    }
                                    if (width > 60)
                                    {
                                        Hmin = 10;
                                    }
                                    if ((l.depth > Hmin) || (E > 100 * 1000 * 1000))
                                    {
                                        if (E > 7 * 1000 * 1000)
                                        {
                                            tp.Hc = l.depth;
                                        }
                                        else
                                            if ((sigmaZP / sigmaZG) <= 0.2)
                                            {
                                                tp.Hc = l.depth;
                                            }
                                    }
                                }
                            }
                            else
                            {
                                if ((l.depth > App.CSSettings.m * (6 + 0.1 * width)) && (tp.Hc == 0))
                                {
                                    {
                                        tp.Hc = l.depth;
                                    }
                                }
                            }
                        }
                    }
                    if (tp.Hc == 0)
                    {
                        App.CSSettings.outmsg = App.CSSettings.outmsg + (string)App.Dict.GetValue("MSG_INCREASEDEPTH", "", false) + tp.nm + "\n";
                        App.CSSettings.err = true;
                    }
                    // The net pressure is q less the backfill weight over the base depth. S is not
                    // rounded, and a negative result becomes 0.00001.
                    tp.S = (this.q - Gamma_ * tp.embedment) * Sumsigmazh2;
                    if (tp.S < 0)
                    {
                        tp.S = 0.00001;
                    }
                    if ((App.CSSettings.err == false) && (tp.S != 0))
                    {
                        // K = q/S, unrounded, uses the gross q.
                        tp.K = this.q / tp.S;
                    }
                    tp.Save();
                }
            }
        }

        public void CalcSettlementsSchmertmann()
        {
            // Strain-influence settlement for each marked test place. A triangular influence
            // factor Iz over depth below the base is summed as Iz·thickness/E over layers within
            // the influence depth. The sum is then multiplied by the net pressure and a depth
            // factor. This method does not set objX, objY or tp.embedment, and it reads layers
            // from the test place's first test.
            UpdateTP();
            this.q = this.avgload * 1000 * 1000;
            double zpstep;
            double zpstep2; //By width

            double dp = avgload * 1000;
            double dpressure;
            CalcMethods CM;
            double minz = GetMinTpZ();
            // Foundation type 1 uses influence depth 4·width, a start value of 0.2 and its peak at
            // width. Every other type uses 2·width, 0.1 and width/2.
            if (foundationtype != 1)
            {
                zpstep2 = width * 2;
                zpstep = 0.1;
                dpressure = width / 2;
            }
            else
            {
                zpstep2 = width * 4;
                zpstep = 0.2;
                dpressure = width;
            }
           
            foreach (TestPlace tp in this.TestPlaces)
            {
                if ((tp.Tests.Count > 0) && (tp.isForSettlement))
                {
                    // Compares the deepest layer depth directly with the influence depth. A test
                    // that is shorter gets a message and the error flag and is skipped.
                    if (tp.Tests[0].layers[tp.Tests[0].layers.Count - 1].depth < zpstep2)
                    {
                        App.CSSettings.outmsg = App.CSSettings.outmsg + (string)App.Dict.GetValue("MSG_INCREASEDEPTH", "", false) + tp.nm + "\n";
                        App.CSSettings.err = true;
                        continue;
                    }
                    double d1 = 0;
                    double Eps = 0;
                    double H1 = 0;
                    double dk_i = 0;
                    double E = 0;
                    double d2_ = 0;
                    double Tc = tp.z - this.embedment;
                    double l_;
                    double Plast = 0;
                    // dpn = dp - 20·Tc takes 20 as the unit weight of the removed soil. avgload
                    // 0.2 gives dp 200, and with Tc 1.5, dpn = 170.
                    double dpn = dp - 20 * Tc; //Давление за вычетом веса вынутого грунта
                    // Depth factor 1 - 0.5·(20·Tc)/dpn; with the numbers above it is 1 -
                    // 0.5·30/170 ≈ 0.912.
                    Eps = 1 - 0.5 * (20 * Tc) / dpn;
                    tp.S = 0;
                    foreach (Layer l in tp.Tests[0].layers)
                    {
                        CalcPlan myplan;
                        if (l.calcplan != null)
                        {
                            myplan = l.calcplan;
                        }
                        else
                        {
                            myplan = new CalcPlan(0, this.id);
                            l.calcplan = myplan;
                        }

                        // Only layers whose bottom lies below the base and no more than the
                        // influence depth under it are summed. Plast carries the previous included
                        // bottom relative to the base, starting at 0, so the first slice begins at
                        // the base.
                        if ((l.depth > Tc) && (l.depth - Tc <= zpstep2))
                        {
                            Dictionary<string, double> droWZ = l.PrepareData("", 0);
                            d2_ = droWZ["Gamma"];
                            // l_ is unit weight times base depth plus (gamma - 9.81) over one
                            // width. The peak factor H1 is 0.5 + 0.1·√(dpn/l_).
                            l_ = d2_ * Tc + (d2_ - 9.81) * this.width;
                            H1 = 0.5 + 0.1 * Math.Sqrt(dpn / l_);
                            // Iz is taken at the slice midpoint, so a slice from 0 to 0.5 uses
                            // 0.25.
                            double middle_dk_i = (l.depth - Tc - Plast) / 2 + Plast;
                            // zpstep 0.1 selects the default profile: Iz rises linearly from 0.1
                            // at the base to H1 at width/2, then falls to 0 at 2·width. With width
                            // 2, H1 0.6 and midpoint 0.25, Iz = (2·0.5/2)·0.25 + 0.1 = 0.225.
                            if (zpstep == 0.1)
                            {
                                if (middle_dk_i <= dpressure)
                                {
                                    dk_i = (2 * (H1 - zpstep) / this.width) * middle_dk_i + zpstep;
                                }
                                else
                                {
                                    dk_i = -H1 / (zpstep2 - this.width / 2) * (middle_dk_i - this.width / 2) + H1;
                                }
                            }
                            else
                            {
                                // Type 1 profile: Iz runs from 0.2 at the base to H1 at width,
                                // then down to 0 at 4·width.
                                if (middle_dk_i <= dpressure)
                                {
                                    dk_i = ((H1 - zpstep) / this.width) * middle_dk_i + zpstep;
                                }
                                else
                                {
                                    dk_i = -H1 / (zpstep2 - this.width) * (middle_dk_i - this.width) + H1;
                                }
                            }
                            E = 0;
                            CM = tp.GetTPCM(l.soiltypeclass, 11);
                            if (CM == null)
                            {
                                App.CSSettings.outmsg = App.Dict.GetValue("MSG_NOCM_E", "", false).ToString() + tp.nm;
                                App.CSSettings.err = true;
                                return;
                            }
                            E = l.ProcessByMethod(CM, myplan, true);

                            // Adds Iz times slice thickness over E, with E used exactly as the
                            // method returns it, without the 10^6 factor used elsewhere.
                            d1 = d1 + dk_i * (l.depth - Tc - Plast) / E;
                            Plast = l.depth - Tc;
                        }
                    }
                    // S combines Eps, the net pressure dpn and the influence sum divided by 1000.
                    // K below divides avgload·10^6 by S, as q is divided in the other methods.
                    tp.S = Eps * dpn * d1 / 1000;//Коэффициент Eps говорит о неэквивалентности 
                    if ((App.CSSettings.err == false) && (tp.S != 0))
                    {
                        tp.K = this.avgload * 1000 * 1000 / tp.S;
                    }
                    tp.Save();
                }
            }
        }
        //Найти последнюю рассчитанную осадку с заданным показателем n
        public Settlement GetLastSettlement(int n = 4)
        {
            // Scans from the end of the list, so the last record with that Shepard exponent is
            // returned, or null if there is none.
            Settlement innertemp = null;
            for (int i = this.Settlements.Count - 1; i >= 0; i--)
            {
                if (this.Settlements[i].n == n)
                {
                    innertemp = this.Settlements[i];
                    break;
                }
            }
            return innertemp;
        }

        //Переоборудовать очередность отрезков плана в контуре
        public void ReorderLines()
        {
            // Numbers segments along the chain. The first segment in the list gets 1, and each
            // pass looks through the rest for a segment starting within 0.1 of the current end.
            // Only linenum changes: the list order stays, nothing is saved, and segments never
            // reached keep their old numbers.
            if (this.Lines.Count > 1)
            {
                int tempnum = 1;
                double x = 0;
                double y = 0;
                while (tempnum <= this.Lines.Count)
                {
                    if (tempnum == 1)
                    {
                        this.Lines[0].linenum = tempnum;
                        tempnum++;
                        x = this.Lines[0].x2;
                        y = this.Lines[0].y2;
                    }
                    //замкнут
                    // A pass that numbers no line ends the loop, as the chain is broken there.
                    int numbered = tempnum;
                    // The scan starts at index 1, so the first segment is not renumbered when a
                    // closed chain returns to it. Within one pass, several segments can be
                    // numbered if they follow each other in list order.
                    for (int i = 1; i < this.Lines.Count; i++)
                    {
                        if ((Math.Abs(this.Lines[i].x1 - x) < 0.1) && (Math.Abs(this.Lines[i].y1 - y) < 0.1))
                        {
                            this.Lines[i].linenum = tempnum;
                            tempnum++;
                            x = this.Lines[i].x2;
                            y = this.Lines[i].y2;
                        }
                    }
                    if (tempnum == numbered)
                        break;
                }
            }
        }
        //Вытащить первый тип полевого испытания
        public int? GetFirstTesttype()
        {
            // Returns the test type of the first test place whose test has one, in collection
            // order, or null when none has one.
            int? temp = new int?();
            foreach (TestPlace tp in this.TestPlaces)
            {
                Test cur_test = App.prj.GetTestByTestplace(tp.id);
                if (cur_test.link_testtypes != null)
                {
                    return cur_test.link_testtypes;
                }
            }
            return temp;
        }

        //Вытащить первое оборудование
        public int? GetFirstEquip()
        {
            // Same search as GetFirstTesttype, applied to equipment.
            int? temp = new int?();
            foreach (TestPlace tp in this.TestPlaces)
            {
                Test cur_test = App.prj.GetTestByTestplace(tp.id);
                if (cur_test.link_equipment != null)
                {
                    return cur_test.link_equipment;
                }
            }
            return temp;
        }

        //Найти цвет коэффициента постели
        public System.Drawing.Color GetBedCoefColor(double val)
        {
            // White is returned for an unchecked band or when no band matches. A value equal to
            // the top band's maxval falls outside every half-open range and also gets white.
            System.Drawing.Color temp = System.Drawing.Color.White;
            if (this.BedCoefColors != null)
            {
                foreach (BedCoefColor bcc in this.BedCoefColors)
                {
                    if (val >= bcc.minval && val < bcc.maxval)
                    {
                        if (bcc.chkd)
                        {
                            // Converts the WPF colour channel by channel into the System.Drawing
                            // colour used by the bitmap.
                            temp = System.Drawing.Color.FromArgb(bcc.clr.A, bcc.clr.R, bcc.clr.G, bcc.clr.B);
                        }
                        else
                        {
                            temp = System.Drawing.Color.White;
                        }
                        return temp;
                    }
                }
            }
            return temp;
        }

        public void UpdateTP()
        {
            // Loads parameters only for test places that have not loaded them yet.
            foreach (TestPlace tp in this.TestPlaces)
            {
                if (!tp.ParamsLoaded) tp.AddData();
            }
        }

        //Получить карту осадки
        public Image GetBedCoefImg(int n, double pwidth, out System.Drawing.Bitmap bmp)
        {

            // Draws a map of interpolated K. One pixel spans length/pwidth in both directions, so
            // pixels are square. With length 40, width 20 and pwidth 400, scl is 0.1 and the
            // bitmap is 451 by 251, with a 25 pixel margin. Samples inside polygon are coloured
            // through the bands. The outline, axes and 1-unit ticks are drawn over them.
            UpdateTP();
            Image r = new Image();
            double scl = this.length / pwidth;
            int marg = 25;
            bmp = new System.Drawing.Bitmap(Convert.ToInt32(pwidth + marg * 2 + 1), Convert.ToInt32(pwidth / length * width + marg * 2 + 1));

            System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bmp);
            g.FillRectangle(System.Drawing.Brushes.White, 0, 0, bmp.Width, bmp.Height);
            // Both loops step by length/pwidth, giving one sample per pixel. The samples, polygon
            // and K use the same offsets from (x0l, y0l).
            for (double x = 0; x < this.length; x = x + this.length / pwidth)
            {
                for (double y = 0; y < this.width; y = y + this.length / pwidth)
                {
                    int xx = Convert.ToInt32(x / scl);
                    int yy = Convert.ToInt32(bmp.Height - y / scl - 1);
                    System.Drawing.Color br;
                    if (this.polygon.PointInPolygon(x, y))
                    {
                        // K is interpolated with exponent n from the objX/objY positions set by
                        // the last settlement calculation.
                        br = this.GetBedCoefColor(this.GetKShepard(x, y, n));
                    }
                    else
                    {
                        br = System.Drawing.Color.White;
                    }
                    // Pixel indices are clamped to the bitmap. y was flipped above, so it grows
                    // upwards in the image.
                    if (xx < 0)
                    {
                        xx = 0;
                    }
                    if (xx > bmp.Width - 1)
                    {
                        xx = bmp.Width - 1;
                    }
                    if (yy < 0)
                    {
                        yy = 0;
                    }
                    if (yy > bmp.Height - 1)
                    {
                        yy = bmp.Height - 1;
                    }
                    // Each pixel is shifted right by marg and up by marg, so the plot sits above
                    // the bottom axis; y = 0 lands on row Height - 26.
                    bmp.SetPixel(xx + marg, yy - marg, br);
                }
            }
            System.Drawing.Pen p = new System.Drawing.Pen(System.Drawing.Color.Black, 2f);
            foreach (BuildingPlan bp in this.Lines)
            {
                // Outline segments use the same scale, flip and margin as the pixels.
                g.DrawLine(p, Convert.ToInt32((bp.x1l - this.x0l) / scl + marg), Convert.ToInt32(bmp.Height - (bp.y1l - this.y0l) / scl - marg), Convert.ToInt32((bp.x2l - this.x0l) / scl + marg), Convert.ToInt32(bmp.Height - (bp.y2l - this.y0l) / scl - marg));
            }
            System.Drawing.Pen p2 = new System.Drawing.Pen(System.Drawing.Color.Black, 4f);
            g.DrawLine(p2, marg, bmp.Height - marg, Convert.ToInt32(bmp.Width), bmp.Height - marg);
            g.DrawLine(p2, marg, bmp.Height - marg, marg, 0);
            System.Drawing.Font font = new System.Drawing.Font("Arial", 16.0f);
            System.Drawing.SolidBrush blkbrush = new System.Drawing.SolidBrush(System.Drawing.Color.Black);
            System.Drawing.StringFormat sft = new System.Drawing.StringFormat();

            System.Drawing.PointF loc = new System.Drawing.PointF(0, 0);
            g.DrawString("Y", font, blkbrush, loc, sft);
            loc = new System.Drawing.PointF(bmp.Width - marg, bmp.Height - marg);
            g.DrawString("X", font, blkbrush, loc, sft);
            // The tick labels "1" sit 1/scl pixels from the origin along each axis, which is 10
            // pixels when scl is 0.1.
            loc = new System.Drawing.PointF(Convert.ToInt32(1 / scl + marg - 6), bmp.Height - marg);
            font = new System.Drawing.Font("Arial", 12.0f);
            g.DrawString("1", font, blkbrush, loc, sft);
            loc = new System.Drawing.PointF(marg - 15, Convert.ToInt32(bmp.Height - 1 / scl - marg - 6));
            g.DrawString("1", font, blkbrush, loc, sft);
            loc = new System.Drawing.PointF(marg - 15, bmp.Height - marg);
            g.DrawString("0", font, blkbrush, loc, sft);
            g.DrawLine(p, Convert.ToInt32(1 / scl + marg), bmp.Height - marg, Convert.ToInt32(1 / scl + marg), bmp.Height - marg - 6);
            g.DrawLine(p, marg, Convert.ToInt32(bmp.Height - 1 / scl - marg), marg + 6, Convert.ToInt32(bmp.Height - 1 / scl - marg));
            // The bitmap passes through a BMP stream into a WPF BitmapImage. OnLoad makes the
            // image read the whole stream during EndInit. The GDI bitmap is also handed back
            // through bmp.
            MemoryStream MyStream = new MemoryStream();
            bmp.Save(MyStream, ImageFormat.Bmp);
            MyStream.Position = 0;
            BitmapImage bi = new BitmapImage();
            bi.BeginInit();
            bi.StreamSource = MyStream;
            bi.CacheOption = BitmapCacheOption.OnLoad;
            bi.EndInit();
            r.Source = bi;
            return r;
        }

        //Рассчитать размер прилегающей площади
        public Rect GetBldArea()
        {
            // Bounding box of the test places and segment start points in plan coordinates,
            // widened by a quarter of its size on each side. x from 100 to 140 gives X 90 and
            // Width 60. X and Y are clamped at 0 without changing the size.
            Rect r = new Rect(0, 0, 0, 0);
            double minx = 9999999999;
            double maxx = -9999999999;
            double miny = 9999999999;
            double maxy = -9999999999;
            foreach (TestPlace p in this.TestPlaces)
            {
                if (p.x > maxx)
                {
                    maxx = p.x;
                }
                if (p.x < minx)
                {
                    minx = p.x;
                }
                if (p.y > maxy)
                {
                    maxy = p.y;
                }
                if (p.y < miny)
                {
                    miny = p.y;
                }
            }
            foreach (BuildingPlan p in this.Lines)
            {
                if (p.x1 > maxx)
                {
                    maxx = p.x1;
                }
                if (p.x1 < minx)
                {
                    minx = p.x1;
                }
                if (p.y1 > maxy)
                {
                    maxy = p.y1;
                }
                if (p.y1 < miny)
                {
                    miny = p.y1;
                }
            }
            r.Width = maxx - minx;
            r.Height = maxy - miny;
            r.X = minx - r.Width / 4;
            r.Y = miny - r.Height / 4;
            if (r.X < 0)
            {
                r.X = 0;
            }
            if (r.Y < 0)
            {
                r.Y = 0;
            }
            r.Width = r.Width * 1.5;
            r.Height = r.Height * 1.5;
            return r;
        }

        //Вытащить точку урезки по id
        public TestPlace GetTestPlace(int pid)
        {
            foreach (TestPlace t in this.TestPlaces)
            {
                if (t.id == pid)
                {
                    return t;
                }
            }
            return null;
        }

        public BuildingRelief GetHeightMark(int pid)
        {
            return Relief.FirstOrDefault(x => x.id == pid);
        }

        //Вытащить ТЭИ по id ТП
        public Test GetTestByTestplace(int pid)
        {
            // Id 0 and unknown ids give null; otherwise the test comes from TestPlace.GetTest.
            if (pid == 0)
            {
                return null;
            }
            TestPlace temp = this.GetTestPlace(pid);
            if (temp == null)
            {
                return null;
            }
            return temp.GetTest();
        }

        //Добавить точки урезки
        public void AddTestPlaces(bool FourCorners, bool FourSides, bool UseExisting, bool UseMultiColor)
        {
            // Builds candidate points in plan coordinates, converted from the rotated frame with
            // angle. The centre is always included, and the four corners and four side midpoints
            // of the frame rectangle are optional.
            List<Point> temp = new List<Point>();
            //Центр
            temp.Add(GeoUtils.ConvertFromAngle(this.x0l + this.length / 2, this.y0l + this.width / 2, this.angle));
            if (FourCorners)
            {
                temp.Add(GeoUtils.ConvertFromAngle(this.x0l, this.y0l, this.angle));
                temp.Add(GeoUtils.ConvertFromAngle(this.x0l + this.length, this.y0l, this.angle));
                temp.Add(GeoUtils.ConvertFromAngle(this.x0l + this.length, this.y0l + this.width, this.angle));
                temp.Add(GeoUtils.ConvertFromAngle(this.x0l, this.y0l + this.width, this.angle));
            }
            if (FourSides)
            {
                temp.Add(GeoUtils.ConvertFromAngle(this.x0l + this.length / 2, this.y0l, this.angle));
                temp.Add(GeoUtils.ConvertFromAngle(this.x0l + this.length / 2, this.y0l + this.width, this.angle));
                temp.Add(GeoUtils.ConvertFromAngle(this.x0l + this.length, this.y0l + this.width / 2, this.angle));
                temp.Add(GeoUtils.ConvertFromAngle(this.x0l, this.y0l + this.width / 2, this.angle));
            }
            // Drops candidates already occupied by a test place, matched by rounded coordinates.
            // When nothing matches, mp stays (0, 0), and Remove drops a candidate only if it
            // equals that point.
            foreach (TestPlace tp in this.TestPlaces)
            {
                Point mp = new Point();
                foreach (Point tp2 in temp)
                {
                    if ((Math.Round(tp.x) == Math.Round(tp2.X)) && (Math.Round(tp.y) == Math.Round(tp2.Y)))
                    {
                        mp = tp2;
                    }
                }
                temp.Remove(mp);
            }
            // With UseExisting, each existing test place also claims the nearest remaining
            // candidate within 1000, so fewer new points are added.
            if (UseExisting)
            {
                foreach (TestPlace tp in this.TestPlaces)
                {
                    double dist = 1000;
                    Point mp = new Point();
                    //Выбираем ближайшую точку из оставшихся и добавляем ее
                    foreach (Point tp2 in temp)
                    {
                        if (dist > (GeoUtils.PointToPointDist(tp.x, tp.y, tp2.X, tp2.Y)))
                        {
                            dist = (GeoUtils.PointToPointDist(tp.x, tp.y, tp2.X, tp2.Y));
                            mp = tp2;
                        }
                    }
                    temp.Remove(mp);
                }

            }
            int i = 1;
            // With UseMultiColor, new points cycle through the five colour strings, restarting
            // after the fifth. Otherwise each new point gets the last string of the list.
            string[] colors = { "255|255|0|0", "255|0|0|255", "255|255|255|0", "255|0|255|0", "255|255|255|255" };
            foreach (Point tp in temp)
            {
                TestPlace t = new TestPlace();
                this.TestPlaces.Add(t);
                t.link_buildings = this.id;
                t.x = tp.X;
                t.y = tp.Y;

                if (UseMultiColor)
                {
                    t.color = colors[(i - 1) % colors.Length];
                }
                else
                {
                    t.color = "255|255|255|255";
                }
                // Names restart at N1 on every call, whatever names existing test places have.
                // Each new point is added to the collection, inserted into the database and
                // prepared.
                t.nm = "N" + i.ToString();
                t.Create();
                t.PrepareTP();
                i++;
            }
        }

        //Найти максимальную глубину сжимаемой толщи
        public double GetMaxHc()
        {
            // Largest Hc among test places marked for settlement, or 0 when none is marked.
            double maxhs = 0;
            foreach (TestPlace tp in this.TestPlaces)
            {
                if ((tp.Hc > maxhs) && (tp.isForSettlement))
                {
                    maxhs = tp.Hc;
                }
            }
            return maxhs;
        }

        public void process(bool liteMode = false)
        {
            // Processes the test of each final-report test place. Outside lite mode it also
            // gathers the ids and saves all characteristics.
            foreach (TestPlace tp in this.TestPlaces)
            {
                if (tp.infinalrep == "1")
                {
                    Test t = this.GetTestByTestplace(tp.id);
                    t.Process();
                    if (!liteMode)
                    {
                        t.GetAllIds(false);
                        t.SaveChars(null);
                    }
                }
            }
        }

        //Копируем список методов вычислений из tpcml
        public void CopyCmList(TPCalcMethodsList tpcml, TestPlace destTP)
        {
            // Replaces the method list of each destination list whose first entry matches the
            // source's first entry in eqtype and soiltypeclass. The copies are assigned to the
            // destination test place and saved. The source list must have at least one entry, and
            // empty destination lists are skipped.
            foreach (TPCalcMethodsList cml in destTP.TPCalcMethodsLists)
            {
                if ((cml.TPCalcMethods.Count > 0)
                    && (cml.TPCalcMethods[0].eqtype == tpcml.TPCalcMethods[0].eqtype)
                    && (cml.TPCalcMethods[0].soiltypeclass == tpcml.TPCalcMethods[0].soiltypeclass))
                {
                    cml.TPCalcMethods.Clear();
                    foreach (TPCalcMethod tpc in tpcml.TPCalcMethods)
                    {
                        cml.TPCalcMethods.Add(new TPCalcMethod(destTP.id, tpc.eqtype, tpc.soiltypeclass, tpc.chartype, tpc.cmid, tpc.ctmnemo));
                    }
                    cml.Save();
                }
            }
        }

        //Использовать способ вычислений для всех ТП В КОНТУРЕ ЗДАНИЯ!!!
        public void UseCMFrorAllTP(TPCalcMethodsList tpcml)
        {
            // Saves the source list first, then copies it to every other test place of this
            // building. tpcml.tpid must belong to this building, because curTP is dereferenced.
            TestPlace curTP = this.GetTestPlace(tpcml.tpid);
            tpcml.Save();
            foreach (TestPlace destTP in this.TestPlaces)
            {
                if (destTP.id != curTP.id)
                {
                    CopyCmList(tpcml, destTP);
                }
            }
        }

        //Получить ближешую ТП
        public TestPlace GetClosestTP(Point p)
        {
            // Returns the nearest final-report test place if it lies within 2 of p in plan
            // coordinates, otherwise null. tempdist follows every closer point, but tp1 is set
            // only at distance 2 or less.
            double tempdist = 1000;
            TestPlace tp1 = null;
            foreach (TestPlace tp in this.TestPlaces.Where(x => x.infinalrep == "1"))
            {
                if (tempdist > (Math.Sqrt(Math.Pow(tp.x - p.X, 2) + Math.Pow(tp.y - p.Y, 2))))
                {
                    tempdist = (Math.Sqrt(Math.Pow(tp.x - p.X, 2) + Math.Pow(tp.y - p.Y, 2)));
                    if (tempdist <= 2)
                    {
                        tp1 = tp;
                    }
                }
            }
            return tp1;
        }

        public double CalcPileCapacity(out string msg, int Tp, string Length, string Width, string Height)
        {
            msg = "";
            bool iserr = App.CSSettings.err;
            this.UpdateTP();
            double res = 0;
            try
            {
                TestPlace t=App.prj.GetTestPlace(Tp);
                double maxdepth = t.depths[t.depths.Count - 1];
                double qc = 0;
                double summfi = 0;
                double fi;
                double hmax=0;
                double prevdepth = 0;
                foreach (Layer l in t.Tests[0].layers)
                {
                    Dictionary<string, double> droWZ = l.PrepareData("",0);
                    fi = droWZ["fs"];
                    hmax = l.depth - prevdepth;
                    prevdepth = l.depth;
                    // Each layer's thickness is its depth minus the previous depth, so the first
                    // layer starts at 0.
                    summfi = summfi+fi * hmax / 1000;
                    // The layer that reaches Length is added to the friction sum before its qc is
                    // taken. If no layer reaches Length, qc stays 0 and only friction counts.
                    if (l.depth >= Convert.ToDouble(Length))
                    {
                        qc = droWZ["qc"];
                        break;
                    }
                }
                // res = qc·W·H + (W·H/2 + L)·2·sum. With qc 5000, W = H = 0.3, L 10 and a sum of
                // 30 this is 450 + 10.045·60 = 1052.7.
                res = qc * (Convert.ToDouble(Width) * Convert.ToDouble(Height)) + ((Convert.ToDouble(Width) * Convert.ToDouble(Height))/2 + Convert.ToDouble(Length)) * 2 *summfi;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
            return res;
        }

        public double[] CalcBoussinesqSigmaZ(int tpId, double q)
        {
            // Sums point-load factors over the rectangles in Rect. Each rectangle contributes
            // 3S/(2π)·z³/d⁵ at layer depth z, where d is the distance from the test place's plan
            // position to the rectangle centre at that depth. Values are rounded to two decimals,
            // and the rounded maximum is tracked.
            TestPlace tp = this.GetTestPlace(tpId);
            Test test = App.prj.GetTestByTestplace(tpId);
            double[] r = new double[test.layers.Count];
            double max = -999999;
            int i = 0;
            foreach (Layer l in test.layers)
            {
                foreach (DoubleRectangle dr in this.Rect)
                {
                    double S = dr.Area();
                    Point cntr = dr.Center();
                    double d = Math.Sqrt(Math.Pow(tp.x - cntr.X, 2) + Math.Pow(tp.y - cntr.Y, 2) + l.depth * l.depth);
                    r[i] = r[i] + (1.5 * (S / Math.PI) * (Math.Pow(l.depth, 3) / (Math.Pow(d, 5))));
                }
                if (r[i] > max)
                {
                    max = Math.Round(r[i], 2);
                }
                r[i] = Math.Round(r[i], 2);
                i++;
            }
            // Every entry above the first occurrence of the maximum is replaced by the maximum, or
            // by 1 when the maximum exceeds 1. The profile is therefore flat down to its peak, and
            // entries from the peak down are kept.
            i = 0;
            while (max != r[i])
            {
                if (max > 1)
                {
                    r[i] = 1;
                }
                else
                {
                    r[i] = max;
                }
                i++;
            }
           return r;
        }

        public GeometryModel3D Get3DModel(Point3D pNullPoint)
        {
            // Builds a WPF mesh with Y up and plan-local y mapped to negative Z. Each segment
            // becomes a wall quad from y = 0 to height, and its four vertices share one normal.
            // The roof is the triangulated polygon of segment starts at height. Walls are offset
            // by pNullPoint in X, Y and Z, while the roof polygon uses pNullPoint.Y as its plan y
            // offset and sits at height without it.
            GeometryModel3D model = new GeometryModel3D();
            MeshGeometry3D mesh = new MeshGeometry3D();
            Point3DCollection positions = new Point3DCollection();
            Int32Collection triangles = new Int32Collection();
            Vector3DCollection normals = new Vector3DCollection();
            double X;
            double Y;
            double Z;
            int pointcounter = -1;
            int curpoint1;
            int curpoint2;
            int curpoint3;
            int curpoint4;
            foreach (BuildingPlan bp in Lines)
            {
                Vector3D n;
                X = bp.x1l - this.x0l + pNullPoint.X;
                Y = 0 + pNullPoint.Y;
                Z = bp.y1l - this.y0l + pNullPoint.Z;
                pointcounter++;
                curpoint1 = pointcounter;
                Point3D p1 = new Point3D(X, Y, -Z);
                positions.Add(p1);
                X = bp.x1l - this.x0l + pNullPoint.X;
                Y = height + pNullPoint.Y;
                Z = bp.y1l - this.y0l + pNullPoint.Z;
                Point3D p2 = new Point3D(X, Y, -Z);
                positions.Add(p2);
                pointcounter++;
                curpoint2 = pointcounter;
                X = bp.x2l - this.x0l + pNullPoint.X;
                Y = height + pNullPoint.Y;
                Z = bp.y2l - this.y0l + pNullPoint.Z;
                Point3D p3 = new Point3D(X, Y, -Z);
                positions.Add(p3);
                pointcounter++;
                curpoint3 = pointcounter;
                X = bp.x2l - this.x0l + pNullPoint.X;
                Y = 0 + pNullPoint.Y;
                Z = bp.y2l - this.y0l + pNullPoint.Z;
                Point3D p4 = new Point3D(X, Y, -Z);
                positions.Add(p4);
                pointcounter++;
                curpoint4 = pointcounter;
                // The winding of the two wall triangles is chosen by comparing the first two
                // vertices' X, and the normal uses the matching vertex order.
                if (p2.X < p1.X)
                {

                    triangles.Add(curpoint1);
                    triangles.Add(curpoint4);
                    triangles.Add(curpoint2);
                    triangles.Add(curpoint1);
                    triangles.Add(curpoint3);
                    triangles.Add(curpoint4);
                    n = GeoUtils.CalculateNormal(p1, p3, p2);
                }
                else
                {
                    triangles.Add(curpoint1);
                    triangles.Add(curpoint2);
                    triangles.Add(curpoint4);
                    triangles.Add(curpoint1);
                    triangles.Add(curpoint4);
                    triangles.Add(curpoint3);
                    n = GeoUtils.CalculateNormal(p1, p2, p3);
                }
                normals.Add(n);
                normals.Add(n);
                normals.Add(n);
                normals.Add(n);
            }
            List<System.Windows.Point> tmp = new List<System.Windows.Point>();
            foreach (BuildingPlan bp in Lines)
            {
                tmp.Add(new System.Windows.Point(bp.x1l - this.x0l + pNullPoint.X, bp.y1l - this.y0l + pNullPoint.Y));
            }
            //Получаем контур
            GeoPolygon gP = new GeoPolygon(tmp.ToArray());
            // Each roof triangle gets three new vertices and one normal computed from its points
            // in order 0, 2, 1.
            List<Triangle> trn = gP.Triangulate();
            foreach (Triangle t in trn)
            {
                pointcounter++;
                curpoint1 = pointcounter;
                Point3D p = new Point3D(t.Points[0].X , height,- t.Points[0].Y);
                positions.Add(p);
                pointcounter++;
                curpoint2 = pointcounter;
                Point3D p2 = new Point3D(t.Points[1].X , height,- t.Points[1].Y);
                positions.Add(p2);
                pointcounter++;
                curpoint3 = pointcounter;
                Point3D p3 = new Point3D(t.Points[2].X , height,- t.Points[2].Y);
                positions.Add(p3);
                triangles.Add(curpoint1);
                triangles.Add(curpoint2);
                triangles.Add(curpoint3);
                normals.Add(GeoUtils.CalculateNormal(p, p3, p2));
                normals.Add(GeoUtils.CalculateNormal(p, p3, p2));
                normals.Add(GeoUtils.CalculateNormal(p, p3, p2));
            }
            mesh.Positions = positions;
            mesh.TriangleIndices = triangles;
            mesh.Normals = normals;
            model.Geometry = mesh;
            SolidColorBrush scb = new SolidColorBrush(Colors.LightGray);
            DiffuseMaterial m = new DiffuseMaterial(scb);
            model.Material = m;
            // The same light grey material is used on both sides, so walls and roof are visible
            // whatever their winding.
            model.BackMaterial = m;
            return model;
        }

        public GeometryModel3D Get3DModelV2(GeoVisualization pVis)
        {
            // Builds the building in the visualisation's coordinates with Z up. Walls run from the
            // converted base elevation to lHeight above it, and the roof is triangulated. When the
            // model section has at least two points, the outline is first clipped to the section
            // polygon.
            GeometryModel3D model = new GeometryModel3D();
            MeshGeometry3D mesh = new MeshGeometry3D();
            Point3DCollection positions = new Point3DCollection();
            Int32Collection triangles = new Int32Collection();
            Vector3DCollection normals = new Vector3DCollection();
            double Z;
            int pointcounter = -1;
            int curpoint1;
            int curpoint2;
            int curpoint3;
            int curpoint4;
            //Вычисляем локальный 0
            double minElv = -99999999999;
            double curElv;
            // minElv becomes the highest surface elevation found at the segment start points.
            foreach (BuildingPlan bp in Lines)
            {
                curElv = App.prj.PrjSurface.GetHeight(bp.x1, bp.y1);
                if (curElv > minElv)
                {
                    minElv = curElv;
                }
            }
            Point3D nlp = pVis.VisData.ConvertCoordinates(new Point3D(this.X, this.Y, this.embedment));
            double lHeight = this.height;
            // The wall height is raised so the top reaches at least 1 above that elevation;
            // embedment 100, height 5 and elevation 110 give lHeight 11.
            if (lHeight+this.embedment<minElv+1)
            {
                lHeight = minElv + 1-this.embedment;
            }
            List<BuildingPlan> cLines = this.Lines;
            if (pVis.ModelSection.SectionPoints.Count > 1)
            {
                cLines = new List<BuildingPlan>();
                GeoPolygon gp = pVis.ModelSection.GetSectionPolygon(0.01, 0.01);
                List<Point> tmp_p = new List<Point>();
                Point cross_p = new Point(0, 0);
                Point cross_p2 = new Point(0, 0);
                List<Point> cross_ps = new List<Point>();
                // Walks the section polygon's edges in plan coordinates and collects points where
                // an edge crosses a segment. A crossing is accepted only when it lies on both,
                // with distance sums within 0.01 of the lengths. Crossings accumulate over edges,
                // and the walk stops once two or more have been found.
                for (int j = 1; j < gp.Points.Count(); j++)
                {
                    cross_p = pVis.VisData.DecodeCoordinates2D(gp.Points[j - 1]);
                    cross_p2 = pVis.VisData.DecodeCoordinates2D(gp.Points[j]);
                    double sectionLength = GeoUtils.PointToPointDist(cross_p, cross_p2);
                    foreach (BuildingPlan bp in Lines)
                    {
                        Point bpLine1 = new Point(bp.x1, bp.y1);
                        Point bpLine2 = new Point(bp.x2, bp.y2);
                        double curLength = GeoUtils.PointToPointDist(bpLine1, bpLine2);
                        Point st = GeoUtils.GetLinesCrossPoint(cross_p, cross_p2, bpLine1, bpLine2);
                        if ((GeoUtils.PointToPointDist(st, cross_p) + GeoUtils.PointToPointDist(st, cross_p2)) <= (sectionLength + 0.01))
                        {
                            if ((GeoUtils.PointToPointDist(st, bpLine1) + GeoUtils.PointToPointDist(st, bpLine2)) <= (curLength + 0.01))
                            {
                                cross_ps.Add(st);
                            }
                        }
                    }
                    if (cross_ps.Count >= 2) break;
                }
                double l_cross_p=9.9999999E+07;
                double l_cross_pCheck = 0;
                // Orders the crossings by distance from cross_p, the start of the last edge
                // examined. Each pick is the nearest crossing more than 0.0001 farther than the
                // previous pick.
                for (int j = 0; j < cross_ps.Count; j++)
                {
                    l_cross_p = 9.9999999E+07;
                    Point st = new Point(0,0);
                    foreach (Point p in cross_ps)
                    {
                        if ((GeoUtils.PointToPointDist(cross_p, p)<l_cross_p)&&(GeoUtils.PointToPointDist(cross_p, p)>l_cross_pCheck))
                        {
                            l_cross_p=GeoUtils.PointToPointDist(cross_p, p);
                            st = p;
                        }
                    }
                    l_cross_pCheck = l_cross_p + 0.0001;
                    tmp_p.Add(st);
                }
                // Copies of segments with either end inside the section polygon make up the
                // clipped outline, with linenum 0.
                foreach (BuildingPlan bp in Lines)
                {
                    if (gp.PointInPolygon(pVis.VisData.ConvertCoordinates2D(new Point(bp.x1, bp.y1))) ||
                        gp.PointInPolygon(pVis.VisData.ConvertCoordinates2D(new Point(bp.x2, bp.y2))))
                    {
                        cLines.Add(new BuildingPlan(bp.x1, bp.y1, bp.x2, bp.y2, 0, 0, true));
                    }
                }
                int i = 0;
                BuildingPlan t_bp = null;
                foreach (Point p in tmp_p)
                {
                    for (int j = 0; j < cLines.Count; j++)
                    {
                        // Each crossing trims the copies passing within 0.001 of it. A copy
                        // starting inside the polygon has its end moved to the crossing; otherwise
                        // its start moves. At even-indexed crossings, a closing edge to the next
                        // crossing is inserted with linenum -1, which keeps it out of later
                        // trimming. Crossings are therefore used in pairs, and j++ steps over the
                        // inserted edge.
                        if ((GeoUtils.PointToLineDist(p.X, p.Y, cLines[j].x1, cLines[j].y1, cLines[j].x2, cLines[j].y2) < 0.001) && (cLines[j].linenum > -1))
                        {
                            if (gp.PointInPolygon(pVis.VisData.ConvertCoordinates2D(new Point(cLines[j].x1, cLines[j].y1))))
                            {
                                cLines[j].x2 = p.X;
                                cLines[j].y2 = p.Y;
                                if (i % 2 == 0)
                                {
                                    t_bp = new BuildingPlan(p.X, p.Y, tmp_p[i + 1].X, tmp_p[i + 1].Y, -1, 0, true);
                                    cLines.Insert(j + 1, t_bp);
                                    j++;
                                }
                            }
                            else
                            {
                                cLines[j].x1 = p.X;
                                cLines[j].y1 = p.Y;
                                if (i % 2 == 0)
                                {
                                    t_bp = new BuildingPlan(tmp_p[i + 1].X, tmp_p[i + 1].Y, p.X, p.Y, -1, 0, true);
                                    cLines.Insert(j, t_bp);
                                    j++;
                                }
                            }
                        }
                    }
                    i++;
                }
                i = 0;
                // Renumbers the clipped outline from 0 in list order.
                foreach (BuildingPlan bp in cLines)
                {
                    bp.linenum = i++;
                }
            }
            // Wall quads are built as in Get3DModel, but in visualisation coordinates from nlp.Z
            // up to lHeight + nlp.Z.
            foreach (BuildingPlan bp in cLines)
            {
                double vx;
                double vy;
                Vector3D n;
                pVis.VisData.ConvertCoordinates2D(bp.x1, bp.y1, out vx, out vy);
                Z = 0 + nlp.Z;
                pointcounter++;
                curpoint1 = pointcounter;
                Point3D p1 = new Point3D(vx, vy, Z);
                positions.Add(p1);
                Z = lHeight + nlp.Z;
                Point3D p2 = new Point3D(vx, vy, Z);
                positions.Add(p2);
                pointcounter++;
                curpoint2 = pointcounter;
                pVis.VisData.ConvertCoordinates2D(bp.x2, bp.y2, out vx, out vy);
                Z = lHeight + nlp.Z;
                Point3D p3 = new Point3D(vx, vy, Z);
                positions.Add(p3);
                pointcounter++;
                curpoint3 = pointcounter;
                Z = 0 + nlp.Z;
                Point3D p4 = new Point3D(vx, vy, Z);
                positions.Add(p4);
                pointcounter++;
                curpoint4 = pointcounter;
                if (p2.X < p1.X)
                {
                    triangles.Add(curpoint1);
                    triangles.Add(curpoint4);
                    triangles.Add(curpoint2);
                    triangles.Add(curpoint1);
                    triangles.Add(curpoint3);
                    triangles.Add(curpoint4);
                    n = GeoUtils.CalculateNormal(p1, p3, p2);
                }
                else
                {
                    triangles.Add(curpoint1);
                    triangles.Add(curpoint2);
                    triangles.Add(curpoint4);
                    triangles.Add(curpoint1);
                    triangles.Add(curpoint4);
                    triangles.Add(curpoint3);
                    n = GeoUtils.CalculateNormal(p1, p2, p3);
                }
                normals.Add(n);
                normals.Add(n);
                normals.Add(n);
                normals.Add(n);
            }
            //Получаем контур
            List<Point> pts = new List<Point>();
            foreach (BuildingPlan bp in cLines)
            {
                double vx;
                double vy;
                pVis.VisData.ConvertCoordinates2D(bp.x1, bp.y1, out vx, out vy);
                pts.Add(new Point(vx,vy));
            }
            // With no outline points, the model is returned without geometry or material.
            if (pts.Count > 0)
            {
                GeoPolygon gP = new GeoPolygon(pts.ToArray());
                List<Triangle> trn = gP.Triangulate();
                foreach (Triangle t in trn)
                {
                    pointcounter++;
                    curpoint1 = pointcounter;
                    Point3D p = new Point3D(t.Points[0].X, t.Points[0].Y, lHeight + nlp.Z);
                    positions.Add(p);
                    pointcounter++;
                    curpoint2 = pointcounter;
                    Point3D p2 = new Point3D(t.Points[1].X, t.Points[1].Y, lHeight + nlp.Z);
                    positions.Add(p2);
                    pointcounter++;
                    curpoint3 = pointcounter;
                    Point3D p3 = new Point3D(t.Points[2].X, t.Points[2].Y, lHeight + nlp.Z);
                    positions.Add(p3);
                    triangles.Add(curpoint1);
                    triangles.Add(curpoint2);
                    triangles.Add(curpoint3);
                    normals.Add(GeoUtils.CalculateNormal(p, p2, p3));
                    normals.Add(GeoUtils.CalculateNormal(p, p2, p3));
                    normals.Add(GeoUtils.CalculateNormal(p, p2, p3));
                }
                mesh.Positions = positions;
                mesh.TriangleIndices = triangles;
                mesh.Normals = normals;
                model.Geometry = mesh;
                SolidColorBrush scb = new SolidColorBrush(Colors.LightGray);
                DiffuseMaterial m = new DiffuseMaterial(scb);
                model.Material = m;
                model.BackMaterial = m;
            }
            return model;
        }
        #endregion
    }
}
