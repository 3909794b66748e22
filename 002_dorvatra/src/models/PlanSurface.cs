/*
 * Holds one terrain surface and fills it in one of two ways: from the project's own survey points,
 * or from faces read out of an XML or DXF file. Update collects building test places and relief
 * points as vertices, adds a large square frame at their mean elevation and triangulates them. For
 * file import, GetSurfacesFromFile lists what a file offers, keyed by the same strings that
 * LoadSurfaceFromFile later matches against pSurfaces: surface names for XML, layer names for DXF.
 * LoadSurfaceFromFile resets the surface, adds the selected faces with the given plan shift, and
 * then writes the surface's minimum point into App.prj.CurrX and CurrY.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using DBUtil;
using System.Windows.Media.Media3D;
using dorvatra.common;

namespace dorvatra.models
{
    public class PlanSurface
    {
        /// <summary>
        /// Project whose Buildings feed Update; it is set once in the constructor and never
        /// replaced.
        /// </summary>
        private Projects _Project;

        /// <summary>
        /// Surface object that stores the vertices and faces. GetHeight, TINFaceList, Init and
        /// AddTINFace pass straight through to it, and both build paths call its Init first.
        /// </summary>
        private Surface _Surface;

        public IReadOnlyCollection<TINFace> TINFaceList
        {
            // Returns the Surface's face collection as a read-only view, so callers add faces only
            // through AddTINFace or the loaders.
            get { return _Surface.TINFaceList; }
        }

        public PlanSurface(Projects pProject)
        {
            this._Project = pProject;
            _Surface = new Surface();
        }

        /// <summary>
        /// Построить поверхность по данным
        /// </summary>
        public void Update()
        {
            // Rebuilds only when the Surface's FromDB flag is false; otherwise the faces already
            // held are kept untouched.
            if (!this._Surface.FromDB)
            {
                // Running sum and count of every elevation added, used below for the frame's
                // elevation.
                var sumZ = 0.0;
                var count = 0;
                // Surface.Init is called before any vertex is added, and Triangulate is called
                // only after the last one.
                this._Surface.Init();
                foreach (var b in _Project.Buildings)
                {
                    // Отметки, глубины МГГ и т.д.
                    foreach (var tp in b.TestPlaces)
                    {
                        sumZ += tp.z;
                        count++;
                        // Uses the three-argument Vertex constructor, which keeps x and y as the
                        // plan position and stores the elevation in Value.
                        this._Surface.AddVertex(new Vertex(tp.x, tp.y, tp.z));
                    }

                    // рельеф
                    foreach (var br in b.Relief)
                    {
                        sumZ += br.Z;
                        count++;
                        this._Surface.AddVertex(new Vertex(br.X, br.Y, br.Z));
                    }
                }
                // Mean elevation of all points. For example, points at z 10 and 20 give 15. With
                // no test places and no relief the double division 0.0 / 0 yields NaN, and the
                // frame points get that elevation.
                var z = sumZ / count;

                // Adds four corners of a square from -2000 to 2000 in plan, all at the mean
                // elevation, so the vertex set always reaches that square whatever the data
                // extent.
                this._Surface.AddVertex(new Vertex(-2000, -2000, z));
                this._Surface.AddVertex(new Vertex(-2000, 2000, z));
                this._Surface.AddVertex(new Vertex(2000, 2000, z));
                this._Surface.AddVertex(new Vertex(2000, -2000, z));

                // Triangulates the collected vertices plus the frame.
                this._Surface.Triangulate();
            }


        }

        /// <summary>
        /// Инициализация поверхности
        /// </summary>
        public void Init() 
        {
            // Delegates to Surface.Init. Callers building faces by hand call this before
            // AddTINFace.
            this._Surface.Init();
        }

        public void AddTINFace(TINFace pTINFace)
        {
            // Adds one prepared face to the underlying surface.
            this._Surface.AddTINFace(pTINFace);
        }

        public double GetHeight(double x, double y)
        {
            // Height lookup at plan point (x, y), answered entirely by the Surface.
            return this._Surface.GetHeight(x, y);
        }

        /// <summary>
        /// Получить имена и слои поверхностей из файла
        /// </summary>
        /// <param name="pFileName"></param>
        /// <returns></returns>
        public Dictionary<string, string> GetSurfacesFromFile(string pFileName)
        {
            // Maps a surface key to a display label. The key is what LoadSurfaceFromFile matches
            // against pSurfaces. Files with any extension other than .xml or .dxf (case ignored)
            // give an empty result.
            var Result = new Dictionary<string, string>();

            var ext = System.IO.Path.GetExtension(pFileName);


            if (ext.ToLower() == ".xml")
            {
                var xmlDoc = new XmlDocument();
                xmlDoc.Load(pFileName);

                var layers = new Dictionary<string, string>();

                // When the root element is CredoXML, scanning starts at its first Project element;
                // for any other root, the root's own children are scanned. The root must carry a
                // version attribute, or reading InnerText on the missing attribute throws.
                var name = xmlDoc.DocumentElement.Name;
                var version = xmlDoc.DocumentElement.Attributes["version"].InnerText;

                XmlNode node;
                node = xmlDoc.DocumentElement;
                if (name == "CredoXML")
                {
                    node = xmlDoc.DocumentElement.GetElementsByTagName("Project").Item(0);
                }

                // Layers must come before Surfaces among these children, because the layer table
                // is filled during this same pass and looked up by surface entries.
                foreach (XmlNode childNode in node)
                {
                    if (childNode.Name == "Layers")
                    {
                        foreach (XmlNode layerNode in childNode.ChildNodes)
                        {
                            // Layer table maps layer id to layer name. A repeated id makes
                            // Dictionary.Add throw.
                            layers.Add(layerNode.Attributes["id"].InnerText, layerNode.Attributes["name"].InnerText);
                        }
                    }
                    if (childNode.Name == "Surfaces")
                    {
                        foreach (XmlNode surfNode in childNode.ChildNodes)
                        {
                            // name1 is the result key and name2 the label; both start as the
                            // surface name.
                            var name1 = surfNode.Attributes["name"].InnerText;
                            var name2 = surfNode.Attributes["name"].InnerText;
                            var layer = "";
                            if (surfNode.Attributes["layer"] != null)
                            {
                                layer = surfNode.Attributes["layer"].InnerText;
                            }
                            if (layer != "")
                            {
                                // The label gets the layer name appended. For example, surface Top
                                // on layer id 3 named Relief becomes "Top, Relief". A layer id
                                // absent from the table throws KeyNotFoundException.
                                name2 += ", " + layers[layer];
                            }

                            // When surface names repeat, only the first one is kept.
                            if (!Result.ContainsKey(name1))
                            {
                                Result.Add(name1, name2);
                            }
                        }
                    }
                }
            }



            // DXF path: collects the layer names of 3DFACE entities, with each name used as both
            // key and label.
            if (ext.ToLower() == ".dxf")
            {

                // Reads the file with code page 1251 (Windows Cyrillic).
                var f = new StreamReader(pFileName, Encoding.GetEncoding(1251));
                string line;
                // section counts open 3DFACE entities: it rises on each 3DFACE line and falls on
                // each "0" line.
                int section = 0;//маркер начала подсекции 3DFACE   
                var layerReading = false;
                var isLayer = false;

                var j = 0;
                while ((line = f.ReadLine()) != null)
                {
                    // Only spaces are trimmed. DXF group codes are padded with spaces, so "  8"
                    // becomes "8".
                    var currline = line.Trim(' ');
                    if (currline == "3DFACE")
                    {
                        section++;
                    }
                    // AcDbEntity only opens the layer part while exactly one 3DFACE is open, and
                    // it then raises section to 2.
                    if (currline == "AcDbEntity" && section == 1)
                    {
                        isLayer = true;
                        j = 0;
                        section++;
                    }
                    // Group code 8 marks the layer name in DXF. Resetting j makes the following
                    // line the one read as the name.
                    if (isLayer && currline == "8")
                    {
                        layerReading = true;
                        j = 0;
                    }


                    // Any trimmed line equal to "0" while section is positive is treated as an
                    // entity boundary and clears both layer flags.
                    if (currline == "0" && section > 0)
                    {
                        section -= 1;
                        isLayer = false;
                        layerReading = false;
                    }

                    // j is 1 only on the line directly after the code 8 line, because j is
                    // incremented at the bottom of the loop.
                    if (layerReading && j == 1)
                    {
                        if (!Result.ContainsKey(currline))
                        {
                            Result.Add(currline, currline);
                        }
                    }

                    j++;

                }
            }



            return Result;
        }
        

        /// <summary>
        /// Построение поверхности по данным из файла
        /// </summary>
        /// <param name="pFileName">полное имя файла</param>
        /// <param name="pSurfaces">список поверхностей</param>
        /// <param name="pYShift">сдвиг за начало координат</param>
        /// <param name="pXShift">сдвиг за начало координат</param>
        public void LoadSurfaceFromFile(string pFileName, List<string> pSurfaces, double pXShift, double pYShift)
        {
            // Clears the surface before loading, so faces from an earlier load or Update do not
            // remain even when the extension matches neither branch.
            _Surface.Init();

            var ext = System.IO.Path.GetExtension(pFileName);


            if (ext.ToLower() == ".xml")
            {

                var xmlDoc = new XmlDocument();
                xmlDoc.Load(pFileName);

                var name = xmlDoc.DocumentElement.Name;
                var version = xmlDoc.DocumentElement.Attributes["version"].InnerText;

                XmlNode node;
                node = xmlDoc.DocumentElement;
                if (name == "CredoXML")
                {
                    node = xmlDoc.DocumentElement.GetElementsByTagName("Project").Item(0);
                }

                // Same root handling as GetSurfacesFromFile; here only Surfaces children are read.
                foreach (XmlNode childNode in node)
                {
                    if (childNode.Name == "Surfaces")
                    {
                        foreach (XmlNode surfNode in childNode.ChildNodes)
                        {
                            var surfName = surfNode.Attributes["name"].InnerText;

                            // Only surfaces whose exact, case-sensitive name is in pSurfaces are
                            // loaded.
                            if (pSurfaces.IndexOf(surfName) > -1)
                            {
                                // Point table keyed by point id and rebuilt for each surface, so
                                // point ids only need to be unique within one surface.
                                var pnts = new Dictionary<string, System.Windows.Media.Media3D.Point3D>();
                                foreach (XmlNode surfDataNode in surfNode.ChildNodes)
                                {
                                    var surftype = "";
                                    if (surfDataNode.Attributes["surfType"] != null)
                                    {
                                        surftype = surfDataNode.Attributes["surfType"].InnerText;
                                    }
                                    // Only data nodes whose surfType attribute is TIN are read;
                                    // others are skipped.
                                    if (surftype == "TIN")
                                    {


                                        foreach (XmlNode ch1 in surfDataNode.ChildNodes)
                                        {
                                            // Within a TIN node, Pnts must come before Faces,
                                            // because Faces look their corners up in this table.
                                            if (ch1.Name == "Pnts")
                                            {
                                                foreach (XmlNode ch2 in ch1.ChildNodes)
                                                {
                                                    var id = "";
                                                    if (ch2.Attributes["id"] != null)
                                                    {
                                                        id = ch2.Attributes["id"].InnerText;
                                                    }
                                                    if (id != "")
                                                    {
                                                        var nodeText = ch2.InnerText;
                                                        // The point text must hold x, y and z separated by
                                                        // single spaces. pXShift and pYShift are added to
                                                        // the first two, and z is kept as read.
                                                        var nodeTexts = nodeText.Split(' ');
                                                        pnts.Add(id, new Point3D(DBUtil.Helper.getDbl(nodeTexts[0]) + pXShift, DBUtil.Helper.getDbl(nodeTexts[1]) + pYShift, DBUtil.Helper.getDbl(nodeTexts[2])));
                                                    }
                                                }
                                            }
                                            if (ch1.Name == "Faces")
                                            {
                                                foreach (XmlNode ch2 in ch1.ChildNodes)
                                                {
                                                    var nodeText = ch2.InnerText;
                                                    var nodeTexts = nodeText.Split(' ');
                                                    // Each face line names three point ids. A missing id
                                                    // throws KeyNotFoundException. Faces are created
                                                    // with FromDB set to true.
                                                    _Surface.AddTINFace(new TINFace(pnts[nodeTexts[0]].X, pnts[nodeTexts[0]].Y, pnts[nodeTexts[0]].Z,
                                                        pnts[nodeTexts[1]].X, pnts[nodeTexts[1]].Y, pnts[nodeTexts[1]].Z,
                                                        pnts[nodeTexts[2]].X, pnts[nodeTexts[2]].Y, pnts[nodeTexts[2]].Z, true));
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                        }
                    }
                }

            }
            // DXF path: builds one three-corner face per 3DFACE entity whose layer name is in
            // pSurfaces.
            if (ext.ToLower() == ".dxf")
            {
                StreamReader f = new StreamReader(pFileName, Encoding.GetEncoding(1251));


                //инициализация
                _Surface.Init();

                string line;
                int section = 0;//маркер начала подсекции 3DFACE  
                bool layerReading = false;
                bool faceReading = false;

                // j counts lines since its last reset. Here it is incremented at the top of the
                // loop, so the line after a reset still sees j equal to 1.
                int j = 0;

                // Set when group code 8 is seen; the next line is then taken as the layer name.
                var isBlock = false;

                // Pending-value flags: each one marks that the next line holds one corner
                // coordinate.
                var X0 = false;
                var Y0 = false;
                var Z0 = false;
                var X1 = false;
                var Y1 = false;
                var Z1 = false;
                var X2 = false;
                var Y2 = false;
                var Z2 = false;

                // Corner coordinates for the current face. They are not cleared between entities,
                // so a face missing a code keeps the previous face's value.
                var kkx0 = 0.0;
                var kkx1 = 0.0;
                var kkx2 = 0.0;
                var kky0 = 0.0;
                var kky1 = 0.0;
                var kky2 = 0.0;
                var kkz0 = 0.0;
                var kkz1 = 0.0;
                var kkz2 = 0.0;

                // Layer name of the current face. It is only updated when AcDbEntity arrives while
                // section is exactly 1; otherwise it keeps the last captured name.
                var varLayer = "";



                while ((line = f.ReadLine()) != null)
                {
                    var currline = line.Trim(' ');
                    j++;

                    if (currline == "3DFACE")
                    {
                        section++;
                    }
                    // AcDbFace starts the corner coordinates and AcDbEntity starts the layer part;
                    // AcDbEntity moves section to 2, and AcDbFace follows it.
                    if (currline == "AcDbFace" && section > 0)
                    {
                        // AcDbFace opens the coordinate part. Resetting j here means no pending
                        // flag matches this line.
                        faceReading = true;
                        j = 0;
                    }

                    if (currline == "AcDbEntity" && section == 1)
                    {
                        layerReading = true;
                        j = 0;
                        section++;
                    }
                    if (layerReading && currline == "8")
                    {
                        isBlock = true;
                        j = 0;
                    }


                    if (isBlock && j == 1)
                    {
                        varLayer = currline;
                    }

                    if (currline == "0" && section > 0)
                    {
                        
                        section -= 1;
                        // The face is emitted when the "0" line that starts the next entity
                        // arrives, using the corners accumulated so far. The shift is applied to
                        // kkx and kky, and z is kept as read.
                        if (faceReading && pSurfaces.IndexOf(varLayer) > -1)
                        {
                            _Surface.AddTINFace(new TINFace(kkx0 + pXShift, kky0 + pYShift, kkz0, kkx1 + pXShift, kky1 + pYShift, kkz1, kkx2 + pXShift, kky2 + pYShift, kkz2, true));
                        }
                        layerReading = false;
                        faceReading = false;
                        isBlock = false;
                    }


                    // Only the codes for the first three corners are read (10/20/30, 11/21/31,
                    // 12/22/32). A fourth corner, if present, is not read.
                    if (faceReading)
                    {


                        if (currline == "10")
                        {
                            X0 = true;
                            j = 0;
                        }
                        if (currline == "20")
                        {
                            Y0 = true;
                            j = 0;
                        }
                        if (currline == "30")
                        {
                            Z0 = true;
                            j = 0;
                        }
                        if (currline == "11")
                        {
                            X1 = true;
                            j = 0;
                        }
                        if (currline == "21")
                        {
                            Y1 = true;
                            j = 0;
                        }
                        if (currline == "31")
                        {
                            Z1 = true;
                            j = 0;
                        }
                        if (currline == "12")
                        {
                            X2 = true;
                            j = 0;
                        }
                        if (currline == "22")
                        {
                            Y2 = true;
                            j = 0;
                        }
                        if (currline == "32")
                        {
                            Z2 = true;
                            j = 0;
                        }


                    }

                    // The value after code 10 is stored in kky0 and the value after 20 in kkx0.
                    // Codes 11/21 and 12/22 are paired the same way, so x and y are swapped
                    // relative to the group codes before the shift is added.
                    if (X0 && j == 1)
                    {
                        kky0 = Helper.getDbl(currline);
                        X0 = false;
                    }
                    if (Y0 && j == 1)
                    {
                        kkx0 = Helper.getDbl(currline);
                        Y0 = false;
                    }
                    if (Z0 && j == 1)
                    {
                        kkz0 = Helper.getDbl(currline);
                        Z0 = false;
                    }
                    if (X1 && j == 1)
                    {
                        kky1 = Helper.getDbl(currline);
                        X1 = false;
                    }
                    if (Y1 && j == 1)
                    {
                        kkx1 = Helper.getDbl(currline);
                        Y1 = false;
                    }
                    if (Z1 && j == 1)
                    {
                        kkz1 = Helper.getDbl(currline);
                        Z1 = false;
                    }
                    if (X2 && j == 1)
                    {
                        kky2 = Helper.getDbl(currline);
                        X2 = false;
                    }
                    if (Y2 && j == 1)
                    {
                        kkx2 = Helper.getDbl(currline);
                        Y2 = false;
                    }
                    if (Z2 && j == 1)
                    {
                        kkz2 = Helper.getDbl(currline);
                        Z2 = false;
                    }
                }
            }

            double cx, cy;
            // Asks the surface for its minimum point and writes it to the shared App.prj current
            // position, which overwrites any earlier CurrX and CurrY.
            this._Surface.GetMinSurfPoint(out cx, out cy);
            App.prj.CurrX = cx;
            App.prj.CurrY = cy;
        }
    }
}
