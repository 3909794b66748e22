/*
 * Keeps one geological model as a row in the geomodels table: its boundary points, a build type
 * and a list of settings items, with the boundary and the settings each stored in the row as an
 * XML string. Loading by id reads the row and parses the bounds XML, which also carries the build
 * type. It then parses the settings XML and derives an origin, a size and a rotation angle from
 * the boundary with InitBounds. Those derived values drive the conversion of points between plan
 * coordinates and the model frame. Save rebuilds both XML strings from the current lists and
 * upserts the row under the open project. The outline formed by the first four boundary points
 * selects the project's sections, buildings and test places that fall inside the model.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Windows;
using dorvatra.graphmodels;
using dorvatra.common;
using System.Windows.Controls;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Windows.Forms;

namespace dorvatra.models
{
    public class GeoModel
    {

        /// <summary>
        /// Row key in geomodels; a new model gets it from App.db.GetId for GEOMODELS in the
        /// constructor, so Save later writes under that same id.
        /// </summary>
        public int Id { get; private set; }
        /// <summary>
        /// Boundary corners in plan coordinates, kept in order around the outline; InitBounds
        /// treats indices 0 to 3 as the corners in its rotated case, and GetPolygon uses the first
        /// four.
        /// </summary>
        public List<Point> Bounds { get; private set; }
        /// <summary>
        /// Selects which branch InitBounds takes; it has no column of its own and is stored inside
        /// the bounds XML.
        /// </summary>
        public BuildType ModelType { get; private set; }
        /// <summary>
        /// One entry per settings_item element of the settings XML; each entry is created with this
        /// model as its owner.
        /// </summary>
        public List<GeoModelSettings> Settings { get; private set; }
        public string Name { get; set; }
        public string Description { get; private set; }
        /// <summary>
        /// XShift, YShift, Width, Length and Angle are derived by InitBounds; when it finds too few
        /// points they keep their previous values, which are zero on a new object.
        /// </summary>
        public double XShift { get; private set; }
        public double YShift { get; private set; }
        public double Width { get; private set; }
        public double Length { get; private set; }
        public double Angle { get; private set; }
        /// <summary>
        /// Serialized forms of Bounds and Settings; only UpdateBoundsXML and UpdateSettingsXML
        /// refresh them from the lists, and Save calls both before writing.
        /// </summary>
        private string BoundsXml;
        private string SettingsXml;

        /// <summary>
        /// A positive pid loads an existing row; zero or a negative value creates a new model with
        /// a fresh id and empty lists, and nothing is written until Save.
        /// </summary>
        public GeoModel(int pid = 0)
        {
            this.Bounds = new List<Point>();
            this.Settings = new List<GeoModelSettings>();
            if (pid > 0)
            {
                this.Id = pid;
                // Only these four columns are read; link_projects, which Save writes, plays no
                // part in loading.
                DBUtil.ResultData resData = App.db.OpenSQLP("select NAME, description, bounds, settings from geomodels where id = @p1", new object[] { this.Id });
                // If several rows matched, the last one would win; if none match, the XML strings
                // stay unset for the parsing below.
                foreach (DataRow dr in resData.Data.Rows)
                {
                    this.Name = dr["name"].ToString();
                    this.Description = dr["description"].ToString();
                    this.BoundsXml = dr["bounds"].ToString();
                    this.SettingsXml = dr["settings"].ToString();
                }
                // Bounds must be parsed before InitBounds runs, because this call also sets
                // ModelType, which picks the branch InitBounds takes.
                this.ParseBoundsXml();
                this.ParseSettingsXml();
                InitBounds();
            }
            else
            {
                this.Id = App.db.GetId("GEOMODELS");
            }
        }

        /// <summary>
        /// Only records the type and does not recompute the derived frame, so call InitBounds
        /// afterwards when Bounds already holds points.
        /// </summary>
        public void SetModelType(BuildType pModelType)
        {
            ModelType = pModelType;
        }

        /// <summary>
        /// Derives the origin, size and angle of the model frame from Bounds. For the
        /// занести_в_горизонтальном_разрезе type it fits a rotated rectangle; every other type gets
        /// an axis-aligned bounding box.
        /// </summary>
        public void InitBounds ()
        {
            if (this.ModelType == BuildType.занести_в_горизонтальном_разрезе)
            {
                // At least five points are needed; the search skips the last point, and the corner
                // indices below wrap at 4 back to 0.
                if (this.Bounds.Count >= 5)
                {
                    double minX = this.Bounds.Min(x => x.X);
                    double minY = this.Bounds.Min(x => x.Y);
                    // Starts above any realistic distance, so the first checked point becomes the
                    // candidate.
                    double minDist = 99999999999999;
                    int leftPoint = -1;
                    // The point nearest the lower-left corner of the bounding box, (minX, minY),
                    // becomes the origin; with the strict comparison the lowest index wins a tie.
                    // Example: for (0,0),(0,10),(20,10),(20,0),(0,0) it is index 0 at distance 0.
                    for (int i = 0; i < this.Bounds.Count - 1; i++) //ищем ближайшую к минимуму точку
                    {
                        double dist = GeoUtils.PointToPointDist(new Point(minX, minY), this.Bounds[i]);
                        if (dist < minDist)
                        {
                            minDist = dist;
                            leftPoint = i;
                        }
                    }
                    // The two next corners are taken in list order, wrapping 4 to 0: leftPoint 2
                    // gives 3 and 0, and leftPoint 3 gives 0 and 1. In the example, leftPoint 0
                    // gives (0,10) and (20,10).
                    int leftBottom = leftPoint + 1; //левая нижняя точка - следующая за левой 
                    int rightBottom = leftPoint + 2; //а после нее - правая нижняя
                    if (rightBottom == 4) rightBottom = 0;
                    if (leftBottom == 4)
                    {
                        leftBottom = 0;
                        rightBottom = 1;
                    }

                    // If the next corner lies left of the origin, the outline runs the other way,
                    // so the two preceding corners are used instead, wrapping -1 to 3: leftPoint 0
                    // gives 3 and 2, and leftPoint 1 gives 0 and 3. In the example, (0,10) is not
                    // left of (0,0), so nothing changes.
                    Point checkElem = this.Bounds[leftBottom];          
                    if (checkElem.X < this.Bounds[leftPoint].X)
                    {
                        leftBottom = leftPoint - 1;
                        rightBottom = leftPoint - 2;
                        if (leftBottom < 0)
                        {
                            leftBottom = 3;
                            rightBottom = 2;
                        }
                        if (rightBottom < 0) rightBottom = 3;
                    }
                    
                    // Origin first, then the two edge lengths measured from it. In the example
                    // XShift is 0 and YShift is 0, Width is 10 (origin to (0,10)) and Length is 20
                    // ((0,10) to (20,10)).
                    this.XShift = this.Bounds[leftPoint].X;
                    this.YShift = this.Bounds[leftPoint].Y;
                    this.Width = GeoUtils.PointToPointDist(this.Bounds[leftPoint], this.Bounds[leftBottom]);
                    this.Length = GeoUtils.PointToPointDist(this.Bounds[leftBottom], this.Bounds[rightBottom]);

                    // The edge angle is turned by 180 degrees towards zero. For example, -30
                    // becomes 150 and 30 becomes -150. ConvXY2Plan and ConvXYFromPlan depend on
                    // this exact value, so changing it moves every converted point.
                    // GetLinesAngle(p1, p2) is the direction from p1 to p2, so the edge is passed
                    // reversed: the turn by 180 degrees below gives the direction of the first
                    // edge, and the model frame has the rectangle in [0, Width] x [0, Length].
                    this.Angle = GeoUtils.GetLinesAngle(this.Bounds[leftBottom], this.Bounds[leftPoint]);
                    if (this.Angle < 0)
                    {
                        this.Angle += 180;
                    }
                    else
                    {
                        this.Angle -= 180;
                    }
                    
                }
            }
            else
            {
                // Uses the axis-aligned bounding box of all points with no rotation, and needs
                // more than three points. Example: (2,3),(8,3),(8,7),(2,7) give XShift 2, YShift
                // 3, Width 6, Length 4 and Angle 0.
                if (this.Bounds.Count > 3)
                {
                    double minX = this.Bounds.Min(x => x.X);
                    double minY = this.Bounds.Min(x => x.Y);
                    double maxX = this.Bounds.Max(x => x.X);
                    double maxY = this.Bounds.Max(x => x.Y);
                    this.XShift = minX;
                    this.YShift = minY;
                    this.Width = maxX - minX;
                    this.Length = maxY - minY;
                    this.Angle = 0;
                }
            }

        }

        /// <summary>
        /// Moves a plan point into the model frame by subtracting the origin first and then
        /// rotating by Angle through GeoUtils.ConvertToAngle; the result depends on InitBounds
        /// having run. Example: with origin (2,3), the point (5,4) is shifted to (3,1) before the
        /// rotation.
        /// </summary>
        public System.Windows.Point ConvXY2Plan (System.Windows.Point p)
        {
            return GeoUtils.ConvertToAngle(p.X - this.XShift,p.Y - this.YShift,this.Angle);
        }

        /// <summary>
        /// Runs the steps of ConvXY2Plan in reverse order: it rotates with
        /// GeoUtils.ConvertFromAngle first and adds the origin afterwards.
        /// </summary>
        public System.Windows.Point ConvXYFromPlan (System.Windows.Point p)
        {
            System.Windows.Point rv = GeoUtils.ConvertFromAngle(p.X, p.Y, this.Angle);
            rv.X += this.XShift;
            rv.Y += this.YShift;
            return rv;
        }

        /// <summary>
        /// The XML strings are rebuilt first; otherwise the row would get the text from the last
        /// load or update. The upsert matching on id inserts a new row or updates the existing one,
        /// and links it to the open project App.prj.
        /// </summary>
        public void Save()
        {
            this.UpdateBoundsXML();
            this.UpdateSettingsXML();
            App.db.ExecSQLP("update or insert into geomodels (id, NAME, description, bounds, settings, link_projects) values (@p1, @p2, @p3, @p4, @p5, @p6) matching (id)", new object[] { this.Id, this.Name, this.Description, this.BoundsXml, this.SettingsXml, App.prj.id });
        }

        /// <summary>
        /// Adds a corner and recomputes the frame at once, so XShift, Width and the other derived
        /// values follow each added point.
        /// </summary>
        public void AddBoundsPoint(Point ppoint)
        {
            this.Bounds.Add(ppoint);
            InitBounds();
        }

        /// <summary>
        /// Unlike the Point overload, this one does not call InitBounds; after adding the last
        /// point this way, call InitBounds before converting coordinates.
        /// </summary>
        public void AddBoundsPoint(double px, double py)
        {
            this.Bounds.Add(new Point(px, py));
        }

        /// <summary>
        /// Writes Bounds as point elements with X and Y attributes under a points root, followed by
        /// a model_type element; ParseBoundsXml reads exactly these names. LINQ to XML formats
        /// doubles with XmlConvert, so the text does not depend on the current culture, and the
        /// explicit casts used for reading parse it back the same way.
        /// </summary>
        public void UpdateBoundsXML()
        {
            XDocument doc = new XDocument();
            doc.Declaration = new XDeclaration("1.0", "utf-8", null);

            XElement bounds = new XElement("points");
            foreach (Point p in this.Bounds)
            {
                XElement point = new XElement("point");
                XAttribute pointAtX = new XAttribute("X", p.X);
                XAttribute pointAtY = new XAttribute("Y", p.Y);
                point.Add(pointAtX);
                point.Add(pointAtY);
                bounds.Add(point);
            }

            // The build type is stored by its enum name, which Enum.Parse in ParseBoundsXml turns
            // back into the value.
            XElement settings = new XElement("model_type");
            settings.Add(new XAttribute ("value",this.ModelType));
            bounds.Add(settings);

            doc.Add(bounds);

            // Хак. В Framework 4 нет поддержки UTF8StringWriter или StringWriterWithEncoding.
            // Поэтому тут используем наследованный класс, который реализует эту функциональность.
            using (var sw = new Utf8StringWriter())
            {
                // DisableFormatting writes the whole document without indentation or line breaks.
                doc.Save(sw, SaveOptions.DisableFormatting);
                this.BoundsXml = sw.ToString();
            }
        }

        /// <summary>
        /// Writes one settings_item per entry of Settings, each with child elements whose names
        /// ParseSettingsXml looks up. Renaming an element here without changing the parser breaks
        /// loading of saved rows.
        /// </summary>
        public void UpdateSettingsXML()
        {
            XDocument doc = new XDocument();
            doc.Declaration = new XDeclaration("1.0", "utf-8", null);

            XElement settings = new XElement("settings");
            foreach (GeoModelSettings s in this.Settings)
            {
                XElement set_item = new XElement("settings_item");
                XElement objIds = new XElement("object_ids");
                foreach (string s_id in s.ObjectGuids)
                {
                    XElement o_id = new XElement("object_id");
                    XAttribute o_idAt = new XAttribute("id", s_id);
                    o_id.Add(o_idAt);
                    objIds.Add(o_id);
                }
                set_item.Add(objIds);
                XElement tpIds = new XElement("tp_ids");
                foreach (string s_id in s.TPGuids)
                {
                    XElement tp_id = new XElement("tp_id");
                    XAttribute tp_idAt = new XAttribute("id", s_id);
                    tp_id.Add(tp_idAt);
                    tpIds.Add(tp_id);
                }
                set_item.Add(tpIds);
                XElement secIds = new XElement("section_ids");
                foreach (string s_id in s.SectionGuids)
                {
                    XElement sec_id = new XElement("section_id");
                    XAttribute sec_idAt = new XAttribute("id", s_id);
                    sec_id.Add(sec_idAt);
                    secIds.Add(sec_id);
                }
                set_item.Add(secIds);
                XElement grpIds = new XElement("georadar_ids");
                foreach (string s_id in s.GeoRadarPlanGuids)
                {
                    XElement grp_id = new XElement("georadar_id");
                    XAttribute grp_idAt = new XAttribute("id", s_id);
                    grp_id.Add(grp_idAt);
                    grpIds.Add(grp_id);
                }
                set_item.Add(grpIds);

                // Only the name of the source value type is stored; on loading,
                // App.GetModelSrcData resolves that name back to an object.
                XElement ResType = new XElement("src_val_type");
                ResType.Add(new XAttribute("name", s.SrcValType.nm));
                set_item.Add(ResType);

                // Colours are written in list order, and the parser numbers them 1, 2, 3 in
                // document order, so this order becomes their numbers.
                XElement Colors = new XElement("colors");
                foreach (GeometrizationColor col in s.Colors)
                {
                    XElement Color = new XElement("color");
                    XAttribute colAt = new XAttribute("color", col.color);
                    Color.Add(colAt);
                    XAttribute minvalAt = new XAttribute("minval", col.minval);
                    Color.Add(minvalAt);
                    XAttribute maxvalAt = new XAttribute("maxval", col.maxval);
                    Color.Add(maxvalAt);
                    Colors.Add(Color);
                }
                set_item.Add(Colors);

                XElement ApproxyType = new XElement("approxy_type");
                XAttribute apAt = new XAttribute("code", s.ApproxyType.code);
                ApproxyType.Add(apAt);
                XAttribute apAt2 = new XAttribute("shepard_num", s.ApproxyType.ShepardNum);
                ApproxyType.Add(apAt2);
                XAttribute apAt3 = new XAttribute("datastepz", s.ApproxyType.DataStepZ);
                ApproxyType.Add(apAt3);
                // Without a VariogramType the variogram attributes are left out, and the parser
                // then builds its fixed default variogram instead.
                if (s.VariogramType != null)
                {
                    XAttribute apAt4 = new XAttribute("variogram_code", s.VariogramType.Code);
                    ApproxyType.Add(apAt4);
                    XAttribute apAt5 = new XAttribute("variogram_a", s.VariogramType.a);
                    ApproxyType.Add(apAt5);
                    XAttribute apAt6 = new XAttribute("variogram_k", s.VariogramType.k);
                    ApproxyType.Add(apAt6);
                    XAttribute apAt7 = new XAttribute("variogram_m", s.VariogramType.m);
                    ApproxyType.Add(apAt7);
                    XAttribute apAt8 = new XAttribute("variogram_c0", s.VariogramType.C0);
                    ApproxyType.Add(apAt8);
                    XAttribute apAt9 = new XAttribute("variogram_c1", s.VariogramType.C1);
                    ApproxyType.Add(apAt9);
                }
                set_item.Add(ApproxyType);

                // The flag and the list are both always written, but the parser reads the list
                // only when the multiple_variograms element is present.
                XElement MultipleVariograms = new XElement("multiple_variograms");
                MultipleVariograms.Add(new XAttribute("value", s.MultipleVariograms));
                set_item.Add(MultipleVariograms);

                XElement Variograms = new XElement("variograms");
                foreach (ApproxyVariogramType variog in s.VariogramList)
                {
                    XElement v = new XElement("variogram");
                    XAttribute apAt4 = new XAttribute("variogram_code", variog.Code);
                    v.Add(apAt4);
                    XAttribute apAt5 = new XAttribute("variogram_a", variog.a);
                    v.Add(apAt5);
                    XAttribute apAt6 = new XAttribute("variogram_k", variog.k);
                    v.Add(apAt6);
                    XAttribute apAt7 = new XAttribute("variogram_m", variog.m);
                    v.Add(apAt7);
                    XAttribute apAt8 = new XAttribute("variogram_c0", variog.C0);
                    v.Add(apAt8);
                    XAttribute apAt9 = new XAttribute("variogram_c1", variog.C1);
                    v.Add(apAt9);
                    XAttribute apAt10 = new XAttribute("min_val", variog.minVal);
                    v.Add(apAt10);
                    XAttribute apAt11 = new XAttribute("max_val", variog.maxVal);
                    v.Add(apAt11);
                    Variograms.Add(v);
                }
                set_item.Add(Variograms);

                // The section type is an enum stored by name and read back with Enum.Parse.
                XElement SectionType = new XElement("section_type");
                SectionType.Add(new XAttribute("code", s.SectionType));
                set_item.Add(SectionType);

                XElement Resolution = new XElement("resolution");
                Resolution.Add(new XAttribute("value", s.Resolution));
                set_item.Add(Resolution);

                XElement HorSectDepths = new XElement("hor_sect_depths");
                HorSectDepths.Add(new XAttribute("value", s.HorSectDepths));
                set_item.Add(HorSectDepths);

                XElement UserDepth = new XElement("user_depth");
                UserDepth.Add(new XAttribute("value", s.UserDepth));
                set_item.Add(UserDepth);

                XElement HorSectDepth = new XElement("hor_sect_depth");
                HorSectDepth.Add(new XAttribute("value", s.HorSectDepth));
                set_item.Add(HorSectDepth);

                XElement UnitMnemo = new XElement("unit_mnemo");
                UnitMnemo.Add(new XAttribute("value", s.UnitMnemo));
                set_item.Add(UnitMnemo);

                XElement LeftMarginX = new XElement("left_margin_x");
                LeftMarginX.Add(new XAttribute("value", s.LeftMarginX));
                set_item.Add(LeftMarginX);

                XElement FrontMarginY = new XElement("front_margin_y");
                FrontMarginY.Add(new XAttribute("value", s.FrontMarginY));
                set_item.Add(FrontMarginY);

                XElement RightMarginX = new XElement("right_margin_x");
                RightMarginX.Add(new XAttribute("value", s.RightMarginX));
                set_item.Add(RightMarginX);

                XElement BackMarginY = new XElement("back_margin_y");
                BackMarginY.Add(new XAttribute("value", s.BackMarginY));
                set_item.Add(BackMarginY);

                XElement TopMarginZ = new XElement("top_margin_z");
                TopMarginZ.Add(new XAttribute("value", s.TopMarginZ));
                set_item.Add(TopMarginZ);

                XElement BottomMarginZ = new XElement("bottom_margin_z");
                BottomMarginZ.Add(new XAttribute("value", s.BottomMarginZ));
                set_item.Add(BottomMarginZ);

                // This model_type holds the item's Model3DType and is separate from the BuildType
                // model_type in the bounds XML, although both use the same element name.
                XElement RegionModelType = new XElement("model_type");
                RegionModelType.Add(new XAttribute("value", s.ModelType));
                set_item.Add(RegionModelType);

                XElement ElementSizeX = new XElement("element_size_x");
                ElementSizeX.Add(new XAttribute("value", s.ElementSizeX));
                set_item.Add(ElementSizeX);

                XElement ElementSizeY = new XElement("element_size_y");
                ElementSizeY.Add(new XAttribute("value", s.ElementSizeY));
                set_item.Add(ElementSizeY);

                XElement ElementSizeZ = new XElement("element_size_z");
                ElementSizeZ.Add(new XAttribute("value", s.ElementSizeZ));
                set_item.Add(ElementSizeZ);

                // The 2D display options share one element as attributes; of these, the parser
                // treats only groundwaters as optional and defaults it to false.
                XElement Settings2D = new XElement("settings_2d");
                Settings2D.Add(new XAttribute("hor_sect_depth", s.Settings2D.HorSectDepth));
                Settings2D.Add(new XAttribute("isoline_nums", s.Settings2D.NeedIsolineNums));
                Settings2D.Add(new XAttribute("isolines", s.Settings2D.NeedIsolines));
                Settings2D.Add(new XAttribute("titles", s.Settings2D.NeedTitles));
                Settings2D.Add(new XAttribute("groundwaters", s.Settings2D.NeedGroundWaters));
                Settings2D.Add(new XAttribute("raster_fill", s.Settings2D.RasterFill));
                set_item.Add(Settings2D);

                XElement ShowFoundationPit = new XElement("show_foundation_pit");
                ShowFoundationPit.Add(new XAttribute("value", s.ShowFoundationPit));
                set_item.Add(ShowFoundationPit);

                XElement ShowElements = new XElement("show_elements");
                ShowElements.Add(new XAttribute("value", s.ShowElements));
                set_item.Add(ShowElements);

                XElement ShowBoreHoles = new XElement("show_bore_holes");
                ShowBoreHoles.Add(new XAttribute("value", s.ShowBoreHoles));
                set_item.Add(ShowBoreHoles);

                XElement ShowFoundation = new XElement("show_foundation");
                ShowFoundation.Add(new XAttribute("value", s.ShowFoundation));
                set_item.Add(ShowFoundation);

                // MinIc and MaxIc are optional for the parser, which uses -1 for either one when
                // it is missing.
                XElement MinIc = new XElement("min_ic");
                MinIc.Add(new XAttribute("value", s.MinIc));
                set_item.Add(MinIc);

                XElement MaxIc = new XElement("max_ic");
                MaxIc.Add(new XAttribute("value", s.MaxIc));
                set_item.Add(MaxIc);

                settings.Add(set_item);
            }

            doc.Add(settings);

            // Хак. В Framework 4 нет поддержки UTF8StringWriter или StringWriterWithEncoding.
            // Поэтому тут используем наследованный класс, который реализует эту функциональность.
            using (var sw = new Utf8StringWriter())
            {
                doc.Save(sw, SaveOptions.DisableFormatting);
                this.SettingsXml = sw.ToString();
            }
        }

        /// <summary>
        /// Replaces the whole Settings list from SettingsXml. Elements read with a null check fall
        /// back to defaults: datastepz 0, resolution 25000, user_depth and hor_sect_depth 0, empty
        /// text for hor_sect_depths and unit_mnemo, false for multiple_variograms, and -1 for
        /// min_ic and max_ic. Every other element and attribute must be present, or the parse
        /// throws.
        /// </summary>
        private void ParseSettingsXml()
        {
            XDocument settings = XDocument.Parse(this.SettingsXml);
            // The variogram arguments are passed as c0, c1, a, k, m, then min and max value. The
            // single variogram under approxy_type gets 0 for both of the last two, and when its
            // code attribute is missing a fixed default variogram is used.
            this.Settings = (from setting in settings.Descendants("settings").Elements("settings_item")
                             select new GeoModelSettings(this)
                             {
                                 // The approximation type is built from its code alone; its
                                 // variogram is attached after the query.
                                 ApproxyType = new GeomApproxyType((int)setting.Element("approxy_type").Attribute("code"), "")
                                 {
                                     ShepardNum = (int)setting.Element("approxy_type").Attribute("shepard_num"),
                                     DataStepZ = (setting.Element("approxy_type").Attribute("datastepz") != null) ? (double)setting.Element("approxy_type").Attribute("datastepz") : 0
                                 },
                                 VariogramType = ((setting.Element("approxy_type").Attribute("variogram_code") != null)?new ApproxyVariogramType((int)setting.Element("approxy_type").Attribute("variogram_code"), "",
                                                                                                                                                  (double)setting.Element("approxy_type").Attribute("variogram_c0"),
                                                                                                                                                  (double)setting.Element("approxy_type").Attribute("variogram_c1"),
                                                                                                                                                  (double)setting.Element("approxy_type").Attribute("variogram_a"),
                                                                                                                                                  (double)setting.Element("approxy_type").Attribute("variogram_k"),
                                                                                                                                                  (double)setting.Element("approxy_type").Attribute("variogram_m"),
                                                                                                                                                  0, 0
                                                                                                                                                  ):new ApproxyVariogramType(0,"",0,1,6,0,0,0,0)),
                                 MultipleVariograms = (setting.Element("multiple_variograms") != null)?(bool)setting.Element("multiple_variograms").Attribute("value"):false,
                                 VariogramList = (setting.Element("multiple_variograms") != null)?(from vg in setting.Descendants("variograms").Elements("variogram")
                                                   select new ApproxyVariogramType((int)vg.Attribute("variogram_code"), "",
                                                                                   (double)vg.Attribute("variogram_c0"),
                                                                                   (double)vg.Attribute("variogram_c1"),
                                                                                   (double)vg.Attribute("variogram_a"),
                                                                                   (double)vg.Attribute("variogram_k"),
                                                                                   (double)vg.Attribute("variogram_m"),
                                                                                   (double)vg.Attribute("min_val"),
                                                                                   (double)vg.Attribute("max_val"))).ToList() : new List<ApproxyVariogramType>(),
                                 BackMarginY = (double)setting.Element("back_margin_y").Attribute("value"),
                                 BottomMarginZ = (double)setting.Element("bottom_margin_z").Attribute("value"),
                                 ElementSizeX = (double)setting.Element("element_size_x").Attribute("value"),
                                 ElementSizeY = (double)setting.Element("element_size_y").Attribute("value"),
                                 ElementSizeZ = (double)setting.Element("element_size_z").Attribute("value"),
                                 FrontMarginY = (double)setting.Element("front_margin_y").Attribute("value"),
                                 LeftMarginX = (double)setting.Element("left_margin_x").Attribute("value"),
                                 SectionType = (SectionType)Enum.Parse(typeof(SectionType), setting.Element("section_type").Attribute("code").Value),
                                 Resolution = (setting.Element("resolution") != null) ? (int)setting.Element("resolution").Attribute("value") : 25000,
                                 HorSectDepths = (setting.Element("hor_sect_depths") != null)?setting.Element("hor_sect_depths").Attribute("value").Value:"",
                                 UserDepth = (setting.Element("user_depth") != null)?(double)setting.Element("user_depth").Attribute("value"):0,
                                 HorSectDepth = (setting.Element("hor_sect_depth") != null) ? (double)setting.Element("hor_sect_depth").Attribute("value"):0,
                                 UnitMnemo = (setting.Element("unit_mnemo") != null)?setting.Element("unit_mnemo").Attribute("value").Value:"",
                                 ModelType = (Model3DType)Enum.Parse(typeof(Model3DType), setting.Element("model_type").Attribute("value").Value),
                                 Settings2D = new IsoBarSettings 
                                 {
                                     HorSectDepth = (double)setting.Element("settings_2d").Attribute("hor_sect_depth"),
                                     NeedIsolineNums = (bool)setting.Element("settings_2d").Attribute("isoline_nums"),
                                     NeedIsolines = (bool)setting.Element("settings_2d").Attribute("isolines"),
                                     NeedTitles = (bool)setting.Element("settings_2d").Attribute("titles"),
                                     NeedGroundWaters = (setting.Element("settings_2d").Attribute("groundwaters") != null) ? (bool)setting.Element("settings_2d").Attribute("groundwaters"):false,
                                     RasterFill = (bool)setting.Element("settings_2d").Attribute("raster_fill"),
                                 },
                                 RightMarginX = (double)setting.Element("right_margin_x").Attribute("value"),
                                 ShowBoreHoles = (bool)setting.Element("show_bore_holes").Attribute("value"),
                                 ShowElements = (bool)setting.Element("show_elements").Attribute("value"),
                                 ShowFoundationPit = (bool)setting.Element("show_foundation_pit").Attribute("value"),
                                 ShowFoundation = (bool)setting.Element("show_foundation").Attribute("value"),
                                 SrcValType = App.GetModelSrcData (setting.Element("src_val_type").Attribute("name").Value),
                                 TopMarginZ = (double)setting.Element("top_margin_z").Attribute("value"),
                                 MinIc = (setting.Element("min_ic") != null) ? (double)setting.Element("min_ic").Attribute("value"):-1,
                                 MaxIc = (setting.Element("max_ic") != null) ? (double)setting.Element("max_ic").Attribute("value"):-1,
                                 TPGuids = (from tpid in setting.Descendants("tp_ids").Elements("tp_id")
                                            select tpid.Attribute("id").Value).ToList(),
                                 GeoRadarPlanGuids = (from gpid in setting.Descendants("georadar_ids").Elements("georadar_id")
                                                      select gpid.Attribute("id").Value).ToList(),
                                 ObjectGuids = (from oid in setting.Descendants("object_ids").Elements("object_id")
                                                select oid.Attribute("id").Value).ToList(),
                                 SectionGuids = (from sid in setting.Descendants("section_ids").Elements("section_id")
                                                 select sid.Attribute("id").Value).ToList(),
                                 Colors = (from color in setting.Descendants("colors").Elements("color")
                                           select new GeometrizationColor ((double)color.Attribute("minval"), (double)color.Attribute("maxval"), color.Attribute("color").Value)).ToList(),

                             }).ToList();
            // Colours are numbered from 1 within each item in document order, so the first color
            // element of an item becomes number 1.
            foreach (GeoModelSettings mo in this.Settings)
            {
                int num = 1;
                foreach (GeometrizationColor col in mo.Colors)
                {
                    col.num = num++;
                }
                // The ApproxyType built in the query knows only its code, so it is given the
                // item's VariogramType here.
                mo.ApproxyType.variogramType = mo.VariogramType;
            }
        }

        /// <summary>
        /// Reads the points in document order, which keeps the corner order that InitBounds and
        /// GetPolygon rely on.
        /// </summary>
        private void ParseBoundsXml()
        {
            XDocument points = XDocument.Parse(this.BoundsXml);
            this.Bounds = (from point in points.Descendants("points").Elements("point")
                           select new System.Windows.Point()
                           {
                               X = (double)point.Attribute("X"),
                               Y = (double)point.Attribute("Y"),
                           }).ToList();
            // A bounds XML without a model_type element is read as the
            // занести_в_горизонтальном_разрезе type, so such rows take the rotated-rectangle
            // branch of InitBounds.
            ModelType = (points.Element("points").Element("model_type") != null)?(BuildType)Enum.Parse(typeof(BuildType),points.Element("points").Element("model_type").Attribute("value").Value):BuildType.занести_в_горизонтальном_разрезе;
        }

        /// <summary>
        /// Removes only the database row; the object and its lists stay in memory, and a later Save
        /// would insert the row again under the same id.
        /// </summary>
        public void Delete()
        {
            App.db.ExecSQLP("delete from geomodels where id = @p1", new object[] { Id });
        }

        /// <summary>
        /// Builds the model outline from the first four points, and any further points are ignored.
        /// Returns null with fewer than four points, and each of the three queries below then
        /// returns an empty list.
        /// </summary>
        public GeoPolygon GetPolygon()
        {
            if (Bounds.Count > 3)
            {
                return new GeoPolygon(new Point[] { Bounds[0], Bounds[1], Bounds[2], Bounds[3] });
            }
            return null;
        }


        /// <summary>
        /// Picks the project sections whose line reaches into the outline: a section is taken when
        /// any of its plan points lies inside, or when the midpoint of two consecutive points does.
        /// Example: with the outline covering x 4 to 6 and y 0 to 10, and points (0,5) and (10,5),
        /// neither end is inside but the midpoint (5,5) is.
        /// </summary>
        public List<GeoSection> GetSections()
        {
            GeoPolygon poly = GetPolygon();
            List<GeoSection> rSections = new List<GeoSection>();
            if (poly == null) return rSections;
            Point lastp = new Point(0, 0);
            bool first = true;
            foreach (GeoSection section in App.prj.GeoSections)
            {
                // The previous-point tracking restarts for each section, so no midpoint is formed
                // between points of two different sections.
                first = true;
                foreach(GeoSectionTPInfo point in section.section)
                {
                    if (poly.PointInPolygon(point.planPoint))
                    {
                        rSections.Add(section);
                        // Stops at the first hit, so each section is added once.
                        break;
                    }
                    else
                    {
                        if (first) { first = false;lastp = point.planPoint; } else
                        {
                            Point check_p = new Point(lastp.X + ((point.planPoint.X - lastp.X) / 2), lastp.Y + ((point.planPoint.Y - lastp.Y) / 2));
                            if (poly.PointInPolygon(check_p))
                            {
                                rSections.Add(section);
                                break;
                            }
                        }
                        lastp = point.planPoint;
                    }
                }
            }
            return rSections;
        }

        /// <summary>
        /// A building is taken when the start point (x1, y1) of any of its plan lines lies inside
        /// the outline; end points are not tested.
        /// </summary>
        public List<Building> GetObjects()
        {
            GeoPolygon poly = GetPolygon();
            List<Building> rList = new List<Building>();
            if (poly == null) return rList;
            bool ptIn = false;
            foreach (Building bld in App.prj.Buildings)
            {
                foreach (BuildingPlan plan in bld.Lines)
                {
                    if (poly.PointInPolygon(plan.x1, plan.y1))
                    {
                        ptIn = true;
                        break;
                    }
                }
                if (ptIn)
                {
                    rList.Add(bld);
                    // The flag is shared across buildings, so it is cleared after each hit;
                    // without a hit it is still false.
                    ptIn = false;
                }
            }
            return rList;
        }

        /// <summary>
        /// Each test place of every project building is tested by its own coordinates, so a test
        /// place inside the outline is returned even when its building lies outside.
        /// </summary>
        public List<TestPlace> GetTestPlaces()
        {
            GeoPolygon poly = GetPolygon();
            List<TestPlace> rList = new List<TestPlace>();
            if (poly == null) return rList;
            foreach (Building bld in App.prj.Buildings)
            {
                foreach (TestPlace tp in bld.TestPlaces)
                {
                    if (poly.PointInPolygon(tp.x, tp.y))
                    {
                        rList.Add(tp);
                    }
                }
            }
            return rList;
        }

        /// <summary>
        /// StringWriter reports UTF-16 as its encoding, and XDocument.Save takes the encoding for
        /// the XML declaration from the writer. Reporting UTF-8 makes the stored text declare
        /// utf-8, while the result is still an ordinary in-memory string.
        /// </summary>
        private class Utf8StringWriter : StringWriter
        {
            public override Encoding Encoding
            {
                get { return Encoding.UTF8; }
            }
        }
    }
}
