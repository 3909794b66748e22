/*
 * Writes the finite-element model held by _Visualization as an IFC4 file in the ISO-10303-21 text
 * format. A fixed header comes first, then entities #1 to #19 for project, units, context, site
 * and the containment relation. After that it writes one block of exactly 54 numbered entities per
 * exported solid: each element of ElementList when cbnum is 0, or each cylinder of every set from
 * GetTpCylinders otherwise. Each block chains a colour through surface styles to a styled shell of
 * twelve triangles over eight corner points, and ends in a building element proxy. Entity ids come
 * from the running counter edge_i and every cross-reference is an offset from it, so the proxy ids
 * listed in #19 can be computed in advance as 19 + 54k.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using dorvatra.models;
using FeaVisualization = dorvatra.FEA.Visualization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Media.Media3D;

using System.IO;
using System.Globalization;

namespace dorvatra.forms
{
    public partial class Fea_ViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Builds the output path from pFileName and writes the header and shared entities. It then
        /// writes the per-solid blocks chosen by cbnum, where any value other than 0 selects the
        /// cylinder export. One StreamWriter carries the whole file and is closed at the end.
        /// </summary>
        public void ExportIFC4(string pFileName, int cbnum) {

            // Next free entity id. Entities #1 to #19 are written with literal ids below, so the
            // first block starts at #20. Every block write uses the current value and then
            // increments it, so adding or removing a single write shifts every later reference in
            // the block.
            int edge_i = 20;

            // Called on _Visualization before the file is created; ElementList, NodeList and the
            // cylinder sets are read only after it returns.
            _Visualization.PrepareModelForExpIFC();
            // Keeps the directory and base name of pFileName and appends "_IFC4.ifc". For example,
            // C:\work\model.dat becomes C:\work\model_IFC4.ifc, and the source extension is
            // dropped.
            string filename_IFC = System.IO.Path.GetDirectoryName(pFileName) + "\\" + System.IO.Path.GetFileNameWithoutExtension(pFileName) + "_IFC4" + ".ifc";
            // append is false, so an existing file of that name is overwritten; text is encoded
            // with code page 1251.
            StreamWriter writer = new StreamWriter(filename_IFC, false, System.Text.Encoding.GetEncoding(1251));
            // Numbers are concatenated below with default formatting, so an en-US culture is
            // needed to get the '.' decimal separator that STEP expects. Under a comma culture a
            // coordinate such as 1,5 would split the argument lists. The culture stays set on this
            // thread after the method returns.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");

            // Opens the STEP physical file; the matching END-ISO-10303-21 is written last.
            writer.WriteLine("ISO-10303-21;");

            writer.WriteLine("HEADER;");
            writer.WriteLine("FILE_DESCRIPTION(('IFC4'), '2;1');");

            // The second argument is the local time in yyyy-MM-dd'T'HH:mm:ss form with a literal T
            // between date and time.
            writer.WriteLine("FILE_NAME('" + filename_IFC + "', '" + DateTime.Now.ToString("yyyy-MM-dd'T'HH:mm:ss") + "', (''), ('', ''),'','Jalrovan Field','');");
            writer.WriteLine("FILE_SCHEMA(('IFC2X4'));");
            writer.WriteLine("ENDSEC;");


            // Entities #1 to #19 are fixed and are referenced by literal ids both here and in the
            // blocks.
            writer.WriteLine("DATA;");
            // The project gets a fresh GUID on every export and its name from App.prj.nm. It
            // points at owner history #6, context #15 and units #10, which are written after it,
            // as STEP allows forward references.
            writer.WriteLine("#1= IFCPROJECT('" + System.Guid.NewGuid() + "',#6,'" + App.prj.nm + "',$,$,$,$,(#15),#10);");
            writer.WriteLine("#2= IFCPERSON($,$,$,(),(),(),$,$);");
            writer.WriteLine("#3= IFCORGANIZATION($,'Jalrovan LLC',$,$,$);");
            writer.WriteLine("#4= IFCPERSONANDORGANIZATION(#2,#3,$);");
            writer.WriteLine("#5= IFCAPPLICATION(#3,'1.0','Jalrovan LLC','');");
            writer.WriteLine("#6= IFCOWNERHISTORY(#4,#5,$,.ADDED.,$,$,$,$);");
            writer.WriteLine("#7= IFCDIMENSIONALEXPONENTS(0,0,0,0,0,0,0);");
            writer.WriteLine("#8= IFCSIUNIT(*,.LENGTHUNIT.,$,.METRE.);");
            writer.WriteLine("#9= IFCSIUNIT(*,.PLANEANGLEUNIT.,$,.RADIAN.);");
            // Lengths are in metres and plane angles in radians; coordinates are written unscaled,
            // so they are read as metres.
            writer.WriteLine("#10= IFCUNITASSIGNMENT((#8,#9));");
            writer.WriteLine("#11= IFCDIRECTION((0.,0.,0.));");
            writer.WriteLine("#12= IFCDIRECTION((0.,0.,0.));");
            writer.WriteLine("#13= IFCCARTESIANPOINT((0.,0.,0.));");
            writer.WriteLine("#14= IFCAXIS2PLACEMENT3D(#13,#11,#12);");
            // Three-dimensional representation context placed at #14, referenced by the project.
            writer.WriteLine("#15= IFCGEOMETRICREPRESENTATIONCONTEXT($,$,3,$,#14,$);");
            writer.WriteLine("#16= IFCPRODUCTDEFINITIONSHAPE($,$,$);");
            // The site has a fixed GUID and the empty product shape #16, and #18 aggregates it
            // under project #1.
            writer.WriteLine("#17= IFCSITE('1nqlCQAnH898jhgvROJgIt',#6,$,$,$,$,#16,$,.ELEMENT.,$,$,$,$,$);");
            writer.WriteLine("#18= IFCRELAGGREGATES($,$,$,$,#1,(#17));");
            // Write, not WriteLine: the branch below appends the list of contained proxy ids, then
            // closes the entity with #17 as the container.
            writer.Write("#19= IFCRELCONTAINEDINSPATIALSTRUCTURE('0c9GHX8eH6BhZLblAGi2rD',#6,$,$,(");

#region FEA state on site

            // Solid export: one block per element of ElementList, each treated as an eight-node
            // hexahedron.
            if (cbnum == 0) {

                // Writes the proxy ids of all elements but the last, each followed by a comma.
                // Element i's block starts at 20 + 54i and its proxy is the block's 54th entity,
                // 19 + 54(i+1). For three elements the list is #73,#127,#181.
                for (int i = 0; i < _Visualization.ElementList.Count - 1; i++) {
                    writer.Write("#"+(19+(i+1)*54) + ",");
                }

                // The last proxy id closes the list without a trailing comma, then the container
                // #17 follows.
                writer.Write("#" + (19+54*_Visualization.ElementList.Count) + "),#17);\n");


                for (int i = 0; i < _Visualization.ElementList.Count; i++) {
                    // Picks a colour band from values[0].Value, testing thresholds from highest to
                    // lowest so each value takes the first band it meets. For example, 3.0 is
                    // below 3.6 but at least 2.95, so it gets the third colour.
                    if (_Visualization.ElementList[i].values[0].Value >= 7) {

                        double r = 218;
                        double g = 37;
                        double b = 28;

                        // Channels are scaled to 0..1 and rounded to four decimals; for example,
                        // 218/255 = 0.854902 is written as 0.8549.
                        writer.WriteLine("#" + edge_i + "= IFCCOLOURRGB($," + Math.Round(r / 255, 4) + "," + Math.Round(g / 255, 4) + "," + Math.Round(b / 255, 4) + "); ");
                    }
                    else if (_Visualization.ElementList[i].values[0].Value >= 3.6) {

                        double r = 183;
                        double g = 104;
                        double b = 62;

                        writer.WriteLine("#" + edge_i + "= IFCCOLOURRGB($," + Math.Round(r / 255, 4) + "," + Math.Round(g / 255, 4) + "," + Math.Round(b / 255, 4) + "); ");
                    }
                    else if (_Visualization.ElementList[i].values[0].Value >= 2.95) {

                        double r = 73;
                        double g = 87;
                        double b = 120;

                        writer.WriteLine("#" + edge_i + "= IFCCOLOURRGB($," + Math.Round(r / 255, 4) + "," + Math.Round(g / 255, 4) + "," + Math.Round(b / 255, 4) + "); ");
                    }
                    else if (_Visualization.ElementList[i].values[0].Value >= 2.6) {

                        double r = 68;
                        double g = 146;
                        double b = 133;

                        writer.WriteLine("#" + edge_i + "= IFCCOLOURRGB($," + Math.Round(r / 255, 4) + "," + Math.Round(g / 255, 4) + "," + Math.Round(b / 255, 4) + "); ");
                    }
                    else if (_Visualization.ElementList[i].values[0].Value >= 2.05) {

                        double r = 124;
                        double g = 197;
                        double b = 161;

                        writer.WriteLine("#" + edge_i + "= IFCCOLOURRGB($," + Math.Round(r / 255, 4) + "," + Math.Round(g / 255, 4) + "," + Math.Round(b / 255, 4) + "); ");
                    }
                    else if (_Visualization.ElementList[i].values[0].Value >= 1.31) {

                        double r = 192;
                        double g = 162;
                        double b = 100;
                        writer.WriteLine("#" + edge_i + "= IFCCOLOURRGB($," + Math.Round(r / 255, 4) + "," + Math.Round(g / 255, 4) + "," + Math.Round(b / 255, 4) + "); ");
                    }
                    else if (_Visualization.ElementList[i].values[0].Value >= 0) {


                        double r = 239;
                        double g = 155;
                        double b = 73;

                        writer.WriteLine("#" + edge_i + "= IFCCOLOURRGB($," + Math.Round(r / 255, 4) + "," + Math.Round(g / 255, 4) + "," + Math.Round(b / 255, 4) + "); ");
                    }

                    // Layout by offset from block start b: colour b, rendering b+1, surface style
                    // b+2, style assignment b+3, styled item b+4, surface model b+5, faces
                    // b+6..b+17, closed shell b+18, points b+19..b+26, bounds and loops
                    // b+27..b+50, representation b+51, product shape b+52, proxy b+53.
                    edge_i++;

                    // Rendering style over the colour at edge_i - 1, with transparency 0.
                    writer.WriteLine("#" + edge_i + "= IFCSURFACESTYLERENDERING(#" + (edge_i - 1) + ",0.,$,$,$,$,$,$,.NOTDEFINED.);");

                    edge_i++;

                    // .BOTH. applies the style to both sides of each face.
                    writer.WriteLine("#" + edge_i + "= IFCSURFACESTYLE($,.BOTH.,(#" + (edge_i - 1) + "));");

                    edge_i++;

                    writer.WriteLine("#" + edge_i + "= IFCPRESENTATIONSTYLEASSIGNMENT((#" + (edge_i - 1) + "));");

                    edge_i++;

                    // Binds the surface model written next (edge_i + 1) to the style assignment
                    // just written.
                    writer.WriteLine("#" + edge_i + "= IFCSTYLEDITEM(#" + (edge_i + 1) + ",(#" + (edge_i - 1) + "),$);");

                    edge_i++;

                    // Its single shell is the closed shell 13 ids ahead at b+18, placed after the
                    // twelve faces.
                    writer.WriteLine("#" + edge_i + "= IFCSHELLBASEDSURFACEMODEL((#" + (edge_i + 13) + "));");

                    edge_i++;

                    // Each face points at its face bound. The face at b+6+m uses j = 21+m and so
                    // references b+27+2m, because bounds and loops alternate. The first face (b+6)
                    // refers to b+27 and the last (b+17) to b+49.
                    for (int j = 21; j <= 32; j++) {
                        writer.WriteLine("#" + edge_i + "= IFCFACE((#" + (edge_i + j) + "));");
                        edge_i++;
                    }

                    // The twelve faces just written occupy the twelve ids directly before the
                    // shell.
                    writer.WriteLine("#" + edge_i + "= IFCCLOSEDSHELL((#" + (edge_i - 12) + ",#" + (edge_i - 11) + ",#" + (edge_i - 10) + "," +
                                                                        "#" + (edge_i - 9) + ",#" + (edge_i - 8) + ",#" + (edge_i - 7) + "," +
                                                                        "#" + (edge_i - 6) + ",#" + (edge_i - 5) + ",#" + (edge_i - 4) + "," +
                                                                        "#" + (edge_i - 3) + ",#" + (edge_i - 2) + ",#" + (edge_i - 1) + "));");

                    edge_i++;

                    // Writes eight corner points in nodeNums order at b+19..b+26. The loops below
                    // address them as corners 0..7 by fixed offsets, so nodeNums needs at least
                    // eight entries. Node numbers are 1-based, hence the - 1 when indexing
                    // NodeList.
                    for (int k = 0; k < 8; k++) {
                        writer.WriteLine("#" + edge_i + "= IFCCARTESIANPOINT((" + _Visualization.NodeList[_Visualization.ElementList[i].nodeNums[k] - 1].X + ","
                                                                                + _Visualization.NodeList[_Visualization.ElementList[i].nodeNums[k] - 1].Y + ","
                                                                                + _Visualization.NodeList[_Visualization.ElementList[i].nodeNums[k] - 1].Z + "));");
                        edge_i++;
                    }

                    // Each face bound refers to the polyloop written directly after it.
                    writer.WriteLine("#" + edge_i + "= IFCFACEBOUND(#" + (edge_i + 1) + ",$);");

                    edge_i++;

                    // Loops sit at b+28, b+30, ..., b+50. Their offsets grow by 2 per pair to
                    // cancel the two ids each bound-and-loop pair adds. This loop, at b+28, takes
                    // b+19, b+20 and b+21: corners 0,1,2.
                    writer.WriteLine("#" + edge_i + "= IFCPOLYLOOP((#" + (edge_i - 9) + ",#" + (edge_i - 8) + ",#" + (edge_i - 7) + "));");

                    edge_i++;

                    writer.WriteLine("#" + edge_i + "= IFCFACEBOUND(#" + (edge_i + 1) + ",$);");

                    edge_i++;

                    // Loop at b+30 gives corners 0,3,2; together with the previous triangle it
                    // covers quad 0-1-2-3.
                    writer.WriteLine("#" + edge_i + "= IFCPOLYLOOP((#" + (edge_i - 9 - 2) + ",#" + (edge_i - 6 - 2) + ",#" + (edge_i - 7 - 2) + "));");

                    edge_i++;

                    writer.WriteLine("#" + edge_i + "= IFCFACEBOUND(#" + (edge_i + 1) + ",$);");

                    edge_i++;

                    // Loop at b+32 gives corners 0,1,5.
                    writer.WriteLine("#" + edge_i + "= IFCPOLYLOOP((#" + (edge_i - 9 - 4) + ",#" + (edge_i - 8 - 4) + ",#" + (edge_i - 4 - 4) + "));");

                    edge_i++;

                    writer.WriteLine("#" + edge_i + "= IFCFACEBOUND(#" + (edge_i + 1) + ",$);");

                    edge_i++;

                    // Loop at b+34 gives corners 0,4,5, closing quad 0-1-5-4.
                    writer.WriteLine("#" + edge_i + "= IFCPOLYLOOP((#" + (edge_i - 9 - 6) + ",#" + (edge_i - 5 - 6) + ",#" + (edge_i - 4 - 6) + "));");

                    edge_i++;

                    writer.WriteLine("#" + edge_i + "= IFCFACEBOUND(#" + (edge_i + 1) + ",$);");

                    edge_i++;

                    
                    // Loop at b+36 gives corners 0,4,7.
                    writer.WriteLine("#" + edge_i + "= IFCPOLYLOOP((#" + (edge_i - 9 - 8) + ",#" + (edge_i - 5 - 8) + ",#" + (edge_i - 2 - 8) + "));");

                    edge_i++;

                    writer.WriteLine("#" + edge_i + "= IFCFACEBOUND(#" + (edge_i + 1) + ",$);");

                    edge_i++;

                    // Loop at b+38 reaches b+19, b+22 and b+26: corners 0,3,7, closing quad
                    // 0-3-7-4.
                    writer.WriteLine("#" + edge_i + "= IFCPOLYLOOP((#" + (edge_i - 9 - 10) + ",#" + (edge_i - 6 - 10) + ",#" + (edge_i - 2 - 10) + "));");

                    edge_i++;

                    writer.WriteLine("#" + edge_i + "= IFCFACEBOUND(#" + (edge_i + 1) + ",$);");

                    edge_i++;

                    // Loop at b+40 reaches b+25, b+24 and b+20: corners 6,5,1. From here the
                    // triangles all share corner 6.
                    writer.WriteLine("#" + edge_i + "= IFCPOLYLOOP((#" + (edge_i - 3 - 12) + ",#" + (edge_i - 4 - 12) + ",#" + (edge_i - 8 - 12) + "));");

                    edge_i++;

                    writer.WriteLine("#" + edge_i + "= IFCFACEBOUND(#" + (edge_i + 1) + ",$);");

                    edge_i++;

                    // Loop at b+42 gives corners 6,2,1, closing quad 1-2-6-5.
                    writer.WriteLine("#" + edge_i + "= IFCPOLYLOOP((#" + (edge_i - 3 - 14) + ",#" + (edge_i - 7 - 14) + ",#" + (edge_i - 8 - 14) + "));");

                    edge_i++;

                    writer.WriteLine("#" + edge_i + "= IFCFACEBOUND(#" + (edge_i + 1) + ",$);");

                    edge_i++;

                    // Loop at b+44 gives corners 6,2,3.
                    writer.WriteLine("#" + edge_i + "= IFCPOLYLOOP((#" + (edge_i - 3 - 16) + ",#" + (edge_i - 7 - 16) + ",#" + (edge_i - 6 - 16) + "));");

                    edge_i++;

                    writer.WriteLine("#" + edge_i + "= IFCFACEBOUND(#" + (edge_i + 1) + ",$);");

                    edge_i++;

                    // Loop at b+46 gives corners 6,7,3, closing quad 2-3-7-6.
                    writer.WriteLine("#" + edge_i + "= IFCPOLYLOOP((#" + (edge_i - 3 - 18) + ",#" + (edge_i - 2 - 18) + ",#" + (edge_i - 6 - 18) + "));");

                    edge_i++;

                    writer.WriteLine("#" + edge_i + "= IFCFACEBOUND(#" + (edge_i + 1) + ",$);");

                    edge_i++;

                    // Loop at b+48 gives corners 6,5,4.
                    writer.WriteLine("#" + edge_i + "= IFCPOLYLOOP((#" + (edge_i - 3 - 20) + ",#" + (edge_i - 4 - 20) + ",#" + (edge_i - 5 - 20) + "));");

                    edge_i++;

                    writer.WriteLine("#" + edge_i + "= IFCFACEBOUND(#" + (edge_i + 1) + ",$);");

                    edge_i++;

                    // Loop at b+50 gives corners 6,7,4, closing quad 4-5-6-7. The shell is
                    // therefore the six faces of a box in which corner 0 is opposite corner 6.
                    writer.WriteLine("#" + edge_i + "= IFCPOLYLOOP((#" + (edge_i - 3 - 22) + ",#" + (edge_i - 2 - 22) + ",#" + (edge_i - 5 - 22) + "));");

                    edge_i++;

                    // edge_i is b+51 here, so - 46 reaches the surface model at b+5.
                    writer.WriteLine("#" + edge_i + "= IFCSHAPEREPRESENTATION($,$,$,(#" + (edge_i - 46) + "));");

                    edge_i++;

                    writer.WriteLine("#" + edge_i + "= IFCPRODUCTDEFINITIONSHAPE($,$,(#" + (edge_i - 1) + "));");

                    edge_i++;

                    // Every proxy is named 'Sand' whatever its colour band; this id, b+53, is the
                    // one listed in #19.
                    writer.WriteLine("#" + edge_i + "= IFCBUILDINGELEMENTPROXY($,$,'Sand',$,$,$,#" + (edge_i - 1) + ",$,$);");

                    // Leaves edge_i at b+54, the start of the next block.
                    edge_i++;
                }
            }
#endregion

#region FEA Pipe state on site
            else {

                // Cylinder export uses the same 54-entity layout, with each cylinder written as an
                // axis-aligned box.
                ObservableCollection<TPCylinderSet> TPCylSet = _Visualization.GetTpCylinders();

                // Total cylinder count across all sets in iteration order. The blocks below must
                // follow the same order for #19's ids to land on the proxies.
                int k1 = 0;
                foreach (var item in TPCylSet) {
                    for(int j=0; j<item.CylinderSet.Count;j++) { 
                        // Each pass writes the proxy id of the previous cylinder, counting every
                        // cylinder of every set in order. The closing write adds the last one.
                        if (k1 > 0) writer.Write("#" + (19 + k1 * 54) + ",");
                        k1++;
                    }
                }

                // For example, two sets with 2 and 1 cylinders give #73,#127,#181.
                writer.Write("#" + (19 + 54 * k1) + "),#17);\n");

                // Walks sets and cylinders in the same order as the counting loop, so the k-th
                // block written has its proxy at 19 + 54k.
                foreach (var item in TPCylSet) {
                    for (int j = 0; j < item.CylinderSet.Count; j++) {

                        // Colour comes from the cylinder's own CylColor channels, scaled to 0..1
                        // and rounded to four decimals; for example, a channel of 128 becomes
                        // 0.502.
                        double r = Math.Round(Convert.ToDouble(item.CylinderSet[j].CylColor.R) / 255, 4);
                        double g = Math.Round(Convert.ToDouble(item.CylinderSet[j].CylColor.G) / 255, 4);
                        double b = Math.Round(Convert.ToDouble(item.CylinderSet[j].CylColor.B) / 255, 4);

                        writer.WriteLine("#" + edge_i + "= IFCCOLOURRGB($," + r.ToString() + "," + g.ToString() + "," + b.ToString() + "); ");

                        edge_i++;

                        writer.WriteLine("#" + edge_i + "= IFCSURFACESTYLERENDERING(#" + (edge_i - 1) + ",0.,$,$,$,$,$,$,.NOTDEFINED.);");

                        edge_i++;

                        writer.WriteLine("#" + edge_i + "= IFCSURFACESTYLE($,.BOTH.,(#" + (edge_i - 1) + "));");

                        edge_i++;

                        writer.WriteLine("#" + edge_i + "= IFCPRESENTATIONSTYLEASSIGNMENT((#" + (edge_i - 1) + "));");

                        edge_i++;

                        writer.WriteLine("#" + edge_i + "= IFCSTYLEDITEM(#" + (edge_i + 1) + ",(#" + (edge_i - 1) + "),$);");

                        edge_i++;

                        // Same chain as in the solid branch: the shell is at b+18, and the faces
                        // below point at bounds b+27..b+49.
                        writer.WriteLine("#" + edge_i + "= IFCSHELLBASEDSURFACEMODEL((#" + (edge_i + 13) + "));");

                        edge_i++;


                        for (int j1 = 21; j1 <= 32; j1++) {
                            writer.WriteLine("#" + edge_i + "= IFCFACE((#" + (edge_i + j1) + "));");
                            edge_i++;
                        }

                        writer.WriteLine("#" + edge_i + "= IFCCLOSEDSHELL((#" + (edge_i - 12) + ",#" + (edge_i - 11) + ",#" + (edge_i - 10) + "," +
                                                                            "#" + (edge_i - 9) + ",#" + (edge_i - 8) + ",#" + (edge_i - 7) + "," +
                                                                            "#" + (edge_i - 6) + ",#" + (edge_i - 5) + ",#" + (edge_i - 4) + "," +
                                                                            "#" + (edge_i - 3) + ",#" + (edge_i - 2) + ",#" + (edge_i - 1) + "));");

                        edge_i++;


                        // Corners 0..3 lie in the plane of EndPoint.Z at (X,Y), (X,Y+StepY),
                        // (X+StepX,Y+StepY) and (X+StepX,Y). This matches the corner order the
                        // triangle offsets expect, with 0 and 2 diagonal.
                        writer.WriteLine("#" + edge_i + "= IFCCARTESIANPOINT((" + item.CylinderSet[j].EndPoint.X + "," + item.CylinderSet[j].EndPoint.Y + "," + item.CylinderSet[j].EndPoint.Z + "));");
                        edge_i++;
                        writer.WriteLine("#" + edge_i + "= IFCCARTESIANPOINT((" + item.CylinderSet[j].EndPoint.X + "," + (item.CylinderSet[j].EndPoint.Y + FeaVisualization.StepY) + "," + item.CylinderSet[j].EndPoint.Z + "));");
                        edge_i++;
                        writer.WriteLine("#" + edge_i + "= IFCCARTESIANPOINT((" + (item.CylinderSet[j].EndPoint.X + FeaVisualization.StepX) + "," + (item.CylinderSet[j].EndPoint.Y + FeaVisualization.StepY) + "," + item.CylinderSet[j].EndPoint.Z + "));");
                        edge_i++;
                        writer.WriteLine("#" + edge_i + "= IFCCARTESIANPOINT((" + (item.CylinderSet[j].EndPoint.X + FeaVisualization.StepX) + "," + (item.CylinderSet[j].EndPoint.Y) + "," + item.CylinderSet[j].EndPoint.Z + "));");
                        edge_i++;

                        // Corners 4..7 repeat 0..3 lowered by Axis.Length in Z. The box spans from
                        // EndPoint.Z down to EndPoint.Z - Axis.Length regardless of Axis
                        // direction; for example, Z 0 with length 3 gives a bottom at -3.
                        writer.WriteLine("#" + edge_i + "= IFCCARTESIANPOINT((" + item.CylinderSet[j].EndPoint.X + "," + item.CylinderSet[j].EndPoint.Y + "," + (item.CylinderSet[j].EndPoint.Z - item.CylinderSet[j].Axis.Length) + "));");
                        edge_i++;
                        writer.WriteLine("#" + edge_i + "= IFCCARTESIANPOINT((" + item.CylinderSet[j].EndPoint.X + "," + (item.CylinderSet[j].EndPoint.Y + FeaVisualization.StepY) + "," + (item.CylinderSet[j].EndPoint.Z - item.CylinderSet[j].Axis.Length) + "));");
                        edge_i++;
                        writer.WriteLine("#" + edge_i + "= IFCCARTESIANPOINT((" + (item.CylinderSet[j].EndPoint.X + FeaVisualization.StepX) + "," + (item.CylinderSet[j].EndPoint.Y + FeaVisualization.StepY) + "," + (item.CylinderSet[j].EndPoint.Z - item.CylinderSet[j].Axis.Length) + "));");
                        edge_i++;
                        writer.WriteLine("#" + edge_i + "= IFCCARTESIANPOINT((" + (item.CylinderSet[j].EndPoint.X + FeaVisualization.StepX) + "," + (item.CylinderSet[j].EndPoint.Y) + "," + (item.CylinderSet[j].EndPoint.Z - item.CylinderSet[j].Axis.Length) + "));");
                        edge_i++;

                        // The twelve bound-and-loop pairs repeat the solid branch's triangulation
                        // exactly, giving the box's six faces.
                        writer.WriteLine("#" + edge_i + "= IFCFACEBOUND(#" + (edge_i + 1) + ",$);");

                        edge_i++;

                        writer.WriteLine("#" + edge_i + "= IFCPOLYLOOP((#" + (edge_i - 9) + ",#" + (edge_i - 8) + ",#" + (edge_i - 7) + "));");

                        edge_i++;

                        writer.WriteLine("#" + edge_i + "= IFCFACEBOUND(#" + (edge_i + 1) + ",$);");

                        edge_i++;

                        writer.WriteLine("#" + edge_i + "= IFCPOLYLOOP((#" + (edge_i - 9 - 2) + ",#" + (edge_i - 6 - 2) + ",#" + (edge_i - 7 - 2) + "));");

                        edge_i++;

                        writer.WriteLine("#" + edge_i + "= IFCFACEBOUND(#" + (edge_i + 1) + ",$);");

                        edge_i++;

                        writer.WriteLine("#" + edge_i + "= IFCPOLYLOOP((#" + (edge_i - 9 - 4) + ",#" + (edge_i - 8 - 4) + ",#" + (edge_i - 4 - 4) + "));");

                        edge_i++;

                        writer.WriteLine("#" + edge_i + "= IFCFACEBOUND(#" + (edge_i + 1) + ",$);");

                        edge_i++;

                        writer.WriteLine("#" + edge_i + "= IFCPOLYLOOP((#" + (edge_i - 9 - 6) + ",#" + (edge_i - 5 - 6) + ",#" + (edge_i - 4 - 6) + "));");

                        edge_i++;

                        writer.WriteLine("#" + edge_i + "= IFCFACEBOUND(#" + (edge_i + 1) + ",$);");

                        edge_i++;


                        writer.WriteLine("#" + edge_i + "= IFCPOLYLOOP((#" + (edge_i - 9 - 8) + ",#" + (edge_i - 5 - 8) + ",#" + (edge_i - 2 - 8) + "));");

                        edge_i++;

                        writer.WriteLine("#" + edge_i + "= IFCFACEBOUND(#" + (edge_i + 1) + ",$);");

                        edge_i++;

                        writer.WriteLine("#" + edge_i + "= IFCPOLYLOOP((#" + (edge_i - 9 - 10) + ",#" + (edge_i - 6 - 10) + ",#" + (edge_i - 2 - 10) + "));");

                        edge_i++;

                        writer.WriteLine("#" + edge_i + "= IFCFACEBOUND(#" + (edge_i + 1) + ",$);");

                        edge_i++;

                        writer.WriteLine("#" + edge_i + "= IFCPOLYLOOP((#" + (edge_i - 3 - 12) + ",#" + (edge_i - 4 - 12) + ",#" + (edge_i - 8 - 12) + "));");

                        edge_i++;

                        writer.WriteLine("#" + edge_i + "= IFCFACEBOUND(#" + (edge_i + 1) + ",$);");

                        edge_i++;

                        writer.WriteLine("#" + edge_i + "= IFCPOLYLOOP((#" + (edge_i - 3 - 14) + ",#" + (edge_i - 7 - 14) + ",#" + (edge_i - 8 - 14) + "));");

                        edge_i++;

                        writer.WriteLine("#" + edge_i + "= IFCFACEBOUND(#" + (edge_i + 1) + ",$);");

                        edge_i++;

                        writer.WriteLine("#" + edge_i + "= IFCPOLYLOOP((#" + (edge_i - 3 - 16) + ",#" + (edge_i - 7 - 16) + ",#" + (edge_i - 6 - 16) + "));");

                        edge_i++;

                        writer.WriteLine("#" + edge_i + "= IFCFACEBOUND(#" + (edge_i + 1) + ",$);");

                        edge_i++;

                        writer.WriteLine("#" + edge_i + "= IFCPOLYLOOP((#" + (edge_i - 3 - 18) + ",#" + (edge_i - 2 - 18) + ",#" + (edge_i - 6 - 18) + "));");

                        edge_i++;

                        writer.WriteLine("#" + edge_i + "= IFCFACEBOUND(#" + (edge_i + 1) + ",$);");

                        edge_i++;

                        writer.WriteLine("#" + edge_i + "= IFCPOLYLOOP((#" + (edge_i - 3 - 20) + ",#" + (edge_i - 4 - 20) + ",#" + (edge_i - 5 - 20) + "));");

                        edge_i++;

                        writer.WriteLine("#" + edge_i + "= IFCFACEBOUND(#" + (edge_i + 1) + ",$);");

                        edge_i++;

                        writer.WriteLine("#" + edge_i + "= IFCPOLYLOOP((#" + (edge_i - 3 - 22) + ",#" + (edge_i - 2 - 22) + ",#" + (edge_i - 5 - 22) + "));");

                        edge_i++;

                        // edge_i - 46 again reaches the surface model at b+5.
                        writer.WriteLine("#" + edge_i + "= IFCSHAPEREPRESENTATION($,$,$,(#" + (edge_i - 46) + "));");

                        edge_i++;

                        writer.WriteLine("#" + edge_i + "= IFCPRODUCTDEFINITIONSHAPE($,$,(#" + (edge_i - 1) + "));");

                        edge_i++;

                        // Proxy for this cylinder, also named 'Sand'.
                        writer.WriteLine("#" + edge_i + "= IFCBUILDINGELEMENTPROXY($,$,'Sand',$,$,$,#" + (edge_i - 1) + ",$,$);");

                        edge_i++;
                    }
                }
            }
#endregion FEA Pipe state on site

            // Closes the DATA section opened before #1.
            writer.WriteLine("ENDSEC;");
            writer.WriteLine("END-ISO-10303-21;");
            // Close flushes the buffered text to the file and releases it.
            writer.Close();

        }
    }
}
