/*
 * Acts as the view model behind a visualization window for a GeoVisualization model. It places a
 * camera that orbits the middle of the model's Width, Length and Depth, draws colour legends on a
 * canvas, and writes the model out as IFC4 STEP text or semicolon-separated CSV. The constructor
 * receives the visualization, a Viewport3D and two canvases, and every method reads or changes
 * those shared objects. Each export first calls one of the visualization's prepare methods and
 * then writes files next to the chosen path. The camera setters raise PropertyChanged for the
 * derived camera properties and redraw the axis overlay.
 */
using dorvatra.common;
using dorvatra.models;
using ZedGraph;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Globalization;
using System.Text;

namespace dorvatra.forms
{
    /// <summary>
    /// Implements INotifyPropertyChanged so that WPF bindings to camPos, lookDir and upDir are read
    /// again after any camera field changes.
    /// </summary>
    public class Visualization_ViewModel : INotifyPropertyChanged
    {

        #region Visualization_ViewModel

        /// <summary>
        /// The model that all drawing and export methods read. It comes from the constructor, and
        /// this class mutates it through its prepare and settings calls.
        /// </summary>
        private GeoVisualization _Visualization;
        /// <summary>
        /// Distance from the camera to the middle of the model. It stays 0 until CamDistance is
        /// set, which puts the camera at the middle itself.
        /// </summary>
        private double _CamDistance;
        /// <summary>
        /// Horizontal orbit angle in radians around the vertical axis through the model's middle.
        /// </summary>
        private double _CamXAngle;
        /// <summary>
        /// Elevation angle in radians. The default of 10 degrees is 10/180*PI, about 0.1745, so the
        /// first view looks slightly down onto the model.
        /// </summary>
        private double _CamYAngle = (10.0 / 180.0) * Math.PI;
        /// <summary>
        /// White directional light whose Direction is replaced by the view direction every time
        /// lookDir is read.
        /// </summary>
        private System.Windows.Media.Media3D.DirectionalLight _Light = new System.Windows.Media.Media3D.DirectionalLight(System.Windows.Media.Colors.White, new System.Windows.Media.Media3D.Vector3D( -0.2, 0.4, -1.0 ));
        private Viewport3D _MainViewport;
        private Canvas _VPCanvas;
        private Canvas _MainCanvas;
        private int _CylNumSides = 10;
        private double _CylDiameter = 1.0;
        private bool _Is2DVisible = false;
        private bool _Is3DVisible = false;

        /// <summary>
        /// Stores the four references as given, with no copy or validation. The scale methods draw
        /// into pMainCanvas and the axis overlay goes to pCanvas.
        /// </summary>
        public Visualization_ViewModel(GeoVisualization pVisualization, Viewport3D pViewport, Canvas pCanvas, Canvas pMainCanvas)
        {

            _Visualization = pVisualization;
            _MainViewport = pViewport;
            _VPCanvas = pCanvas;
            _MainCanvas = pMainCanvas;

        }

        /// <summary>
        /// Maps the private flag to Hidden rather than Collapsed, so a bound element keeps its
        /// layout space while invisible.
        /// </summary>
        public Visibility Is2DVisible
        {
            get {
                if (_Is2DVisible)
                    return Visibility.Visible;
                else
                    return Visibility.Hidden;
            }
        }

        /// <summary>
        /// Same mapping as Is2DVisible. The same flag also gates ShowAxis, so the axis overlay is
        /// drawn only while this reports Visible.
        /// </summary>
        public Visibility Is3DVisible
        {
            get
            {
                if (_Is3DVisible)
                    return Visibility.Visible;
                else
                    return Visibility.Hidden;
            }
        }

        /// <summary>
        /// Draws a legend on the main canvas from ColorsList, with one 20-pixel coloured square and
        /// a rounded threshold label per entry, under a title built from the source value type's
        /// name and unit.
        /// </summary>
        public void ShowScale()
        {
            // Clearing first makes each call replace the previous legend instead of stacking on
            // top of it.
            _MainCanvas.Children.Clear();


            double ULCornerx = 20;
            double ULCornery = 20;
            double szrect = 20;
            // Fallback width for when the canvas has not been laid out yet and ActualWidth is
            // still 0.
            double mainx = 974;

            if (_MainCanvas.ActualWidth > 0)
                mainx = _MainCanvas.ActualWidth;

            // Puts the legend column at 90 percent of the canvas width plus a 20-pixel margin. For
            // example, a 1000-pixel canvas gives 20 + 900 = 920.
            double Cornerx = ULCornerx + mainx * 0.9;
            TextBlock title = new TextBlock();
            string stitle = "";
            // With no source value type the title stays an empty string, but the coloured rows
            // below are still drawn.
            if (_Visualization.Settings.SrcValType != null)
            {
                stitle = _Visualization.Settings.SrcValType.Name;
                if (_Visualization.Settings.SrcValType.unitsName != null && _Visualization.Settings.SrcValType.unitsName != "")
                    stitle = stitle + ", " + _Visualization.Settings.SrcValType.unitsName;
            }
            title.Text = stitle;
            title.SetValue(Canvas.TopProperty, ULCornery);
            // Roughly right-aligns the title against the label column by assuming about 6 pixels
            // per character. A 10-character title starts 60 pixels left of Cornerx + 25.
            title.SetValue(Canvas.LeftProperty, Cornerx + szrect + 5 - stitle.Length * 6);
            title.FontSize = 14;
            _MainCanvas.Children.Add(title);

            // Rows begin 30 pixels below the title row.
            double cornery = ULCornery + 30;

            // Sorted by minval in descending order, so the band with the highest threshold is at
            // the top. Each label shows that band's lower bound, rounded to one decimal.
            foreach (var f in _Visualization.ColorsList.OrderByDescending(x => x.minval))
            {
                Rectangle rect = new Rectangle();
                rect.Stroke = new SolidColorBrush(System.Windows.Media.Colors.Black);
                rect.StrokeThickness = 0.5;
                rect.Fill = new SolidColorBrush(f.clr);
                rect.Width = szrect;
                rect.Height = szrect;
                rect.SetValue(Canvas.TopProperty, cornery);
                rect.SetValue(Canvas.LeftProperty, Cornerx);
                _MainCanvas.Children.Add(rect);

                TextBlock tb = new TextBlock();
                tb.Text = Math.Round(f.MinVal, 1).ToString();
                tb.SetValue(Canvas.TopProperty, cornery);
                tb.SetValue(Canvas.LeftProperty, Cornerx + szrect + 5);
                tb.FontSize = 14;
                _MainCanvas.Children.Add(tb);

                // Each row moves down by exactly one square height, so the squares touch.
                cornery = cornery + szrect;
            }
        }

        /// <summary>
        /// Range used by Show2DScale. Both values must be assigned before it is called, because the
        /// legend steps between them.
        /// </summary>
        double MinVal2D;
        double MaxVal2D;
        /// <summary>
        /// Draws a legend for the 2D view with colours computed by GeoUtils.GetMColor across
        /// MinVal2D..MaxVal2D rather than taken from ColorsList, with the title taken from
        /// GraphValInfo.
        /// </summary>
        public void Show2DScale()
        {
            _MainCanvas.Children.Clear();


            double ULCornerx = 20;
            double ULCornery = 20;
            double szrect = 20;
            double szscalex;

            // Unlike ShowScale, there is no fallback width here. With ActualWidth 0 the legend
            // column sits at x = 20.
            szscalex = _MainCanvas.ActualWidth * 0.9;

            double Cornerx = ULCornerx + szscalex;
            TextBlock title = new TextBlock();
            string stitle = _Visualization.GraphValInfo.Name;
            // A null Unit is not equal to "" and would still add the comma. Only an empty string
            // suppresses the unit.
            if (_Visualization.GraphValInfo.Unit != "")
                stitle = stitle + ", " + _Visualization.GraphValInfo.Unit;
            title.Text = stitle;
            title.SetValue(Canvas.TopProperty, ULCornery);
            title.SetValue(Canvas.LeftProperty, Cornerx + szrect + 5 - stitle.Length * 6);
            title.FontSize = 14;
            _MainCanvas.Children.Add(title);

            double cornery = ULCornery + 30;
            // Splits the range into ten steps, so up to eleven rows are drawn, in ascending order.
            // For example, MinVal2D 0 and MaxVal2D 50 give step 5 and labels 0, 5, ..., 50.
            // Because f is accumulated in floating point, the last row can be skipped when
            // rounding pushes f just past MaxVal2D.
            double step = (MaxVal2D - MinVal2D) / 10;
            for (double f = MinVal2D; f <= MaxVal2D; f += step)
            {
                Rectangle rect = new Rectangle();
                rect.Stroke = new SolidColorBrush(System.Windows.Media.Colors.Black);
                rect.StrokeThickness = 0.5;
                rect.Fill = new SolidColorBrush(GeoUtils.GetMColor(f, MinVal2D, MaxVal2D));
                rect.Width = szrect;
                rect.Height = szrect;
                rect.SetValue(Canvas.TopProperty, cornery);
                rect.SetValue(Canvas.LeftProperty, Cornerx);
                _MainCanvas.Children.Add(rect);

                TextBlock tb = new TextBlock();
                tb.Text = Math.Round(f, 1).ToString();
                tb.SetValue(Canvas.TopProperty, cornery);
                tb.SetValue(Canvas.LeftProperty, Cornerx + szrect + 5);
                tb.FontSize = 14;
                _MainCanvas.Children.Add(tb);

                cornery = cornery + szrect;
                // When the range is empty or reversed, step is 0 or negative and f would never
                // pass MaxVal2D. Breaking after the first row stops the loop in that case.
                if (step <= 0)
                    break;
            }

        }

        /// <summary>
        /// Delegates to GeoUtils3D.ShowAxis only while the 3D view flag is set. Otherwise it does
        /// nothing, which matters because every camera setter calls it.
        /// </summary>
        public void ShowAxis(bool ShowTPNames)
        {
            if (_Is3DVisible)
                GeoUtils3D.ShowAxis(_VPCanvas, _MainViewport, _Visualization, ShowTPNames);
        }

        /// <summary>
        /// Writes the model as an IFC4 STEP physical file named &lt;name&gt;_IFC4.ifc next to
        /// pFileName. If cbnum is 0, each hexahedral element becomes one proxy. Any other value
        /// makes each cylinder from GetTpCylinders become one box-shaped proxy.
        /// </summary>
        public void ExportIFC4(string pFileName, int cbnum)
        {
            // Running STEP entity number for the per-object blocks. Entities #1 to #19 are the
            // fixed header objects, so the first object starts at #20.
            int ci = 20;
            _Visualization.PrepareModelForExpIFC();
            string nm = System.IO.Path.GetDirectoryName(pFileName) + "\\" + System.IO.Path.GetFileNameWithoutExtension(pFileName) + "_IFC4.ifc";
            // Deleting first means the append-mode writer below always starts an empty file.
            File.Delete(nm);
            // The writer is opened in append mode with code page 1251 and is closed only at the
            // end of the method.
            StreamWriter sw = new StreamWriter(nm, true, System.Text.Encoding.GetEncoding(1251));

            // Makes the thread use "." as the decimal separator for the numbers concatenated
            // below, which STEP requires. The setting stays on this thread after the method
            // returns, so later formatting on the same thread uses it too.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            sw.WriteLine("ISO-10303-21;");
            sw.WriteLine("HEADER;");
            sw.WriteLine("FILE_DESCRIPTION(('IFC4'), '2;1');");
            sw.WriteLine("FILE_NAME('" + nm + "', '" + DateTime.Now.ToString("yyyy-MM-dd'T'HH:mm:ss") + "', (''), ('', ''),'','Jalrovan Field','');");
            sw.WriteLine("FILE_SCHEMA(('IFC2X4'));");
            sw.WriteLine("ENDSEC;");
            sw.WriteLine("DATA;");

            // Entity #1 points to #6 for owner history, #15 for the representation context and #10
            // for units, so those numbers must not move.
            sw.WriteLine("#1= IFCPROJECT('" + Guid.NewGuid() + "',#6,'" + App.prj.nm + "',$,$,$,$,(#15),#10);");
            sw.WriteLine("#2= IFCPERSON($,$,$,(),(),(),$,$);");
            sw.WriteLine("#3= IFCORGANIZATION($,'Jalrovan LLC',$,$,$);");
            sw.WriteLine("#4= IFCPERSONANDORGANIZATION(#2,#3,$);");
            sw.WriteLine("#5= IFCAPPLICATION(#3,'1.0','Jalrovan LLC','');");
            sw.WriteLine("#6= IFCOWNERHISTORY(#4,#5,$,.ADDED.,$,$,$,$);");
            sw.WriteLine("#7= IFCDIMENSIONALEXPONENTS(0,0,0,0,0,0,0);");
            sw.WriteLine("#8= IFCSIUNIT(*,.LENGTHUNIT.,$,.METRE.);");
            sw.WriteLine("#9= IFCSIUNIT(*,.PLANEANGLEUNIT.,$,.RADIAN.);");
            sw.WriteLine("#10= IFCUNITASSIGNMENT((#8,#9));");
            sw.WriteLine("#11= IFCDIRECTION((0.,0.,0.));");
            sw.WriteLine("#12= IFCDIRECTION((0.,0.,0.));");
            sw.WriteLine("#13= IFCCARTESIANPOINT((0.,0.,0.));");
            sw.WriteLine("#14= IFCAXIS2PLACEMENT3D(#13,#11,#12);");
            sw.WriteLine("#15= IFCGEOMETRICREPRESENTATIONCONTEXT($,$,3,$,#14,$);");
            sw.WriteLine("#16= IFCPRODUCTDEFINITIONSHAPE($,$,$);");
            // Entity #17 is the site that the spatial containment in #19 attaches every proxy to.
            sw.WriteLine("#17= IFCSITE('1nqlCQAnH898jhgvROJgIt',#6,$,$,$,$,#16,$,.ELEMENT.,$,$,$,$,$);");
            sw.WriteLine("#18= IFCRELAGGREGATES($,$,$,$,#1,(#17));");
            // Starts the containment relation whose element list must name every proxy written
            // later. The proxy numbers are computed ahead of time from the fixed 54-entity block
            // size.
            sw.Write("#19= IFCRELCONTAINEDINSPATIALSTRUCTURE('0c9GHX8eH6BhZLblAGi2rD',#6,$,$,(");
            if (cbnum == 0)
            {
                // Each element's block is 54 entities long, and its proxy is the last entity of
                // the block. Element i (0-based) therefore has its proxy at 20 + 54*i + 53 = 19 +
                // 54*(i+1). For example, #73 for the first element and #127 for the second. The
                // loop writes all but the last proxy with commas, and the next line closes the
                // list with the last one.
                for (int i = 0; i < _Visualization.ElementList.Count - 1; i++)
                    sw.Write("#" + (19 + (i + 1) * 54) + ",");
                sw.Write("#" + (19 + 54 * _Visualization.ElementList.Count) + "),#17);\n");

                for (int i = 0; i < _Visualization.ElementList.Count; i++)
                {
                    // Picks a fixed RGB colour from the first value of the element. The bands are
                    // >= 7, [3.6,7), [2.95,3.6), [2.6,2.95), [2.05,2.6), [1.31,2.05) and [0,1.31).
                    if (_Visualization.ElementList[i].values[0].Value >= 7)
                    {
                        int r = 218;
                        int g = 37;
                        int b = 28;
                        // STEP colours are fractions from 0 to 1. Each byte is divided by 255 and
                        // rounded to four places, so 218 becomes 0.8549.
                        sw.WriteLine("#" + (ci) + "= IFCCOLOURRGB($," + Math.Round((Convert.ToDouble(r) / 255), 4) + "," + Math.Round((Convert.ToDouble(g) / 255), 4) + "," + Math.Round((Convert.ToDouble(b) / 255), 4) + "); ");
                    }
                    else if (_Visualization.ElementList[i].values[0].Value >= 3.6 && _Visualization.ElementList[i].values[0].Value < 7)
                    {
                        int r = 183;
                        int g = 104;
                        int b = 62;
                        sw.WriteLine("#" + (ci) + "= IFCCOLOURRGB($," + Math.Round((Convert.ToDouble(r) / 255), 4) + "," + Math.Round((Convert.ToDouble(g) / 255), 4) + "," + Math.Round((Convert.ToDouble(b) / 255), 4) + "); ");
                    }
                    else if (_Visualization.ElementList[i].values[0].Value >= 2.95 && _Visualization.ElementList[i].values[0].Value < 3.6)
                    {
                        int r = 73;
                        int g = 87;
                        int b = 120;
                        sw.WriteLine("#" + (ci) + "= IFCCOLOURRGB($," + Math.Round((Convert.ToDouble(r) / 255), 4) + "," + Math.Round((Convert.ToDouble(g) / 255), 4) + "," + Math.Round((Convert.ToDouble(b) / 255), 4) + "); ");
                    }
                    else if (_Visualization.ElementList[i].values[0].Value >= 2.6 && _Visualization.ElementList[i].values[0].Value < 2.95)
                    {
                        int r = 68;
                        int g = 146;
                        int b = 133;
                        sw.WriteLine("#" + (ci) + "= IFCCOLOURRGB($," + Math.Round((Convert.ToDouble(r) / 255), 4) + "," + Math.Round((Convert.ToDouble(g) / 255), 4) + "," + Math.Round((Convert.ToDouble(b) / 255), 4) + "); ");
                    }
                    else if (_Visualization.ElementList[i].values[0].Value >= 2.05 && _Visualization.ElementList[i].values[0].Value < 2.6)
                    {
                        int r = 124;
                        int g = 197;
                        int b = 161;
                        sw.WriteLine("#" + (ci) + "= IFCCOLOURRGB($," + Math.Round((Convert.ToDouble(r) / 255), 4) + "," + Math.Round((Convert.ToDouble(g) / 255), 4) + "," + Math.Round((Convert.ToDouble(b) / 255), 4) + "); ");
                    }
                    else if (_Visualization.ElementList[i].values[0].Value >= 1.31 && _Visualization.ElementList[i].values[0].Value < 2.05)
                    {
                        int r = 192;
                        int g = 162;
                        int b = 100;
                        sw.WriteLine("#" + (ci) + "= IFCCOLOURRGB($," + Math.Round((Convert.ToDouble(r) / 255), 4) + "," + Math.Round((Convert.ToDouble(g) / 255), 4) + "," + Math.Round((Convert.ToDouble(b) / 255), 4) + "); ");
                    }
                    else if (_Visualization.ElementList[i].values[0].Value >= 0 && _Visualization.ElementList[i].values[0].Value < 1.31)
                    {
                        int r = 239;
                        int g = 155;
                        int b = 73;
                        sw.WriteLine("#" + (ci) + "= IFCCOLOURRGB($," + Math.Round((Convert.ToDouble(r) / 255), 4) + "," + Math.Round((Convert.ToDouble(g) / 255), 4) + "," + Math.Round((Convert.ToDouble(b) / 255), 4) + "); ");
                    }
                    // ci advances whether or not a colour line was written, so later offsets stay
                    // fixed.
                    ci++;

                    // The style chain runs rendering, then surface style, then style assignment,
                    // then styled item. Each entity links back to the one just before it with ci -
                    // 1.
                    sw.WriteLine("#" + (ci) + "= IFCSURFACESTYLERENDERING(#" + (ci - 1) + ",0.,$,$,$,$,$,$,.NOTDEFINED.);");
                    ci++;
                    sw.WriteLine("#" + (ci) + "= IFCSURFACESTYLE($,.BOTH.,(#" + (ci - 1) + "));");
                    ci++;
                    sw.WriteLine("#" + (ci) + "= IFCPRESENTATIONSTYLEASSIGNMENT((#" + (ci - 1) + "));");
                    ci++;
                    // The styled item looks forward to ci + 1, the shell-based surface model
                    // written next, so these two lines must stay adjacent.
                    sw.WriteLine("#" + (ci) + "= IFCSTYLEDITEM(#" + (ci + 1) + ",(#" + (ci - 1) + "),$);");
                    ci++;
                    // Looking 13 ahead from here skips the 12 faces and lands on the closed shell.
                    sw.WriteLine("#" + (ci) + "= IFCSHELLBASEDSURFACEMODEL((#" + (ci + 13) + "));");
                    ci++;
                    // Face m (0..11) sits at block offset 6+m and references ci + 21 + m, which is
                    // block offset 27 + 2m. That is the m-th face bound, because bounds and
                    // polyloops alternate.
                    for (int j = 21; j <= 32; j++)
                    {
                        sw.WriteLine("#" + (ci) + "= IFCFACE((#" + (ci + j) + "));");
                        ci++;
                    }
                    // The closed shell gathers the 12 faces just written, at ci-12 through ci-1.
                    sw.WriteLine("#" + (ci) + "= IFCCLOSEDSHELL((#" + (ci - 12) + ",#" + (ci - 11) + ",#" + (ci - 10) + ",#" + (ci - 9) + ",#" + (ci - 8) + ",#" + (ci - 7) + ",#" + (ci - 6) + ",#" + (ci - 5) + ",#" + (ci - 4) + ",#" + (ci - 3) + ",#" + (ci - 2) + ",#" + (ci - 1) + "));");
                    ci++;
                    // Writes the element's 8 corners in nodeNums order. nodeNums are 1-based,
                    // hence the - 1 when indexing NodeList.
                    for (int j = 0; j < 8; j++)
                    {
                        sw.WriteLine("#" + (ci) + "= IFCCARTESIANPOINT((" + _Visualization.NodeList[_Visualization.ElementList[i].nodeNums[j] - 1].X + "," + _Visualization.NodeList[_Visualization.ElementList[i].nodeNums[j] - 1].Y + "," + _Visualization.NodeList[_Visualization.ElementList[i].nodeNums[j] - 1].Z + "));");
                        ci++;
                    }//8
                    // Each face bound points to the polyloop written right after it.
                    sw.WriteLine("#" + (ci) + "= IFCFACEBOUND(#" + (ci + 1) + ",$);");
                    ci++;
                    // In each polyloop, the subtracted constant a together with the extra -2k for
                    // loop k selects corner 9 - a. So 9, 8, 7 give corners 0, 1, 2. The twelve
                    // loops form two triangles per side of the hexahedron: (0,1,2), (0,3,2),
                    // (0,1,5), (0,4,5), (0,4,7), (0,3,7), (6,5,1), (6,2,1), (6,2,3), (6,7,3),
                    // (6,5,4) and (6,7,4).
                    sw.WriteLine("#" + (ci) + "= IFCPOLYLOOP((#" + (ci - 9) + ",#" + (ci - 8) + ",#" + (ci - 7) + "));");
                    ci++;
                    sw.WriteLine("#" + (ci) + "= IFCFACEBOUND(#" + (ci + 1) + ",$);");
                    ci++;
                    sw.WriteLine("#" + (ci) + "= IFCPOLYLOOP((#" + (ci - 9 - 2) + ",#" + (ci - 6 - 2) + ",#" + (ci - 7 - 2) + "));");
                    ci++;
                    sw.WriteLine("#" + (ci) + "= IFCFACEBOUND(#" + (ci + 1) + ",$);");
                    ci++;
                    sw.WriteLine("#" + (ci) + "= IFCPOLYLOOP((#" + (ci - 9 - 4) + ",#" + (ci - 8 - 4) + ",#" + (ci - 4 - 4) + "));");
                    ci++;
                    sw.WriteLine("#" + (ci) + "= IFCFACEBOUND(#" + (ci + 1) + ",$);");
                    ci++;
                    sw.WriteLine("#" + (ci) + "= IFCPOLYLOOP((#" + (ci - 9 - 6) + ",#" + (ci - 5 - 6) + ",#" + (ci - 4 - 6) + "));");
                    ci++;
                    sw.WriteLine("#" + (ci) + "= IFCFACEBOUND(#" + (ci + 1) + ",$);");
                    ci++;
                    sw.WriteLine("#" + (ci) + "= IFCPOLYLOOP((#" + (ci - 9 - 8) + ",#" + (ci - 5 - 8) + ",#" + (ci - 2 - 8) + "));");
                    ci++;
                    sw.WriteLine("#" + (ci) + "= IFCFACEBOUND(#" + (ci + 1) + ",$);");
                    ci++;
                    sw.WriteLine("#" + (ci) + "= IFCPOLYLOOP((#" + (ci - 9 - 10) + ",#" + (ci - 6 - 10) + ",#" + (ci - 2 - 10) + "));");
                    ci++;
                    sw.WriteLine("#" + (ci) + "= IFCFACEBOUND(#" + (ci + 1) + ",$);");
                    ci++;
                    sw.WriteLine("#" + (ci) + "= IFCPOLYLOOP((#" + (ci - 3 - 12) + ",#" + (ci - 4 - 12) + ",#" + (ci - 8 - 12) + "));");
                    ci++;
                    sw.WriteLine("#" + (ci) + "= IFCFACEBOUND(#" + (ci + 1) + ",$);");
                    ci++;
                    sw.WriteLine("#" + (ci) + "= IFCPOLYLOOP((#" + (ci - 3 - 14) + ",#" + (ci - 7 - 14) + ",#" + (ci - 8 - 14) + "));");
                    ci++;
                    sw.WriteLine("#" + (ci) + "= IFCFACEBOUND(#" + (ci + 1) + ",$);");
                    ci++;
                    sw.WriteLine("#" + (ci) + "= IFCPOLYLOOP((#" + (ci - 3 - 16) + ",#" + (ci - 7 - 16) + ",#" + (ci - 6 - 16) + "));");
                    ci++;
                    sw.WriteLine("#" + (ci) + "= IFCFACEBOUND(#" + (ci + 1) + ",$);");
                    ci++;
                    sw.WriteLine("#" + (ci) + "= IFCPOLYLOOP((#" + (ci - 3 - 18) + ",#" + (ci - 2 - 18) + ",#" + (ci - 6 - 18) + "));");
                    ci++;
                    sw.WriteLine("#" + (ci) + "= IFCFACEBOUND(#" + (ci + 1) + ",$);");
                    ci++;
                    sw.WriteLine("#" + (ci) + "= IFCPOLYLOOP((#" + (ci - 3 - 20) + ",#" + (ci - 4 - 20) + ",#" + (ci - 5 - 20) + "));");
                    ci++;
                    sw.WriteLine("#" + (ci) + "= IFCFACEBOUND(#" + (ci + 1) + ",$);");
                    ci++;
                    sw.WriteLine("#" + (ci) + "= IFCPOLYLOOP((#" + (ci - 3 - 22) + ",#" + (ci - 2 - 22) + ",#" + (ci - 5 - 22) + "));");
                    ci++;
                    // Looking back 46 entities from here reaches the shell-based surface model at
                    // block offset 5.
                    sw.WriteLine("#" + (ci) + "= IFCSHAPEREPRESENTATION($,$,$,(#" + (ci - 46) + "));");
                    ci++;
                    sw.WriteLine("#" + (ci) + "= IFCPRODUCTDEFINITIONSHAPE($,$,(#" + (ci - 1) + "));");
                    ci++;
                    // The proxy is the 54th entity of the block, which is the number the
                    // containment list at #19 already named.
                    sw.WriteLine("#" + (ci) + "= IFCBUILDINGELEMENTPROXY($,$,'Sand',$,$,$,#" + (ci - 1) + ",$,$);");
                    ci++;
                }
            }
            else
            {
                // Counts cylinders across all sets, because the containment list needs one proxy
                // number per cylinder and every cylinder uses the same 54-entity block layout.
                var cyls = _Visualization.GetTpCylinders();
                int j = 0;
                foreach (TPCylinderSet f in cyls)
                {
                    for (int i = 0; i < f.CylinderSet.Count; i++)
                    {
                        // j counts cylinders across all sets. Each pass writes the proxy of the
                        // previous cylinder, 19 + 54*j; the closing write adds the last one.
                        if (j > 0) sw.Write("#" + (19 + j * 54) + ",");
                        j = j + 1;
                    }
                }
                // Closes the list with the last cylinder's proxy, 19 + 54*j. With 3 cylinders the
                // list is #73, #127, #181.
                sw.Write("#" + (19 + (54) * j) + "),#17);\n");
                foreach (TPCylinderSet f in cyls)
                {
                    for (int i = 0; i < f.CylinderSet.Count; i++)
                    {
                        // Takes the colour from each cylinder's own CylColor instead of value
                        // bands, scaled to 0..1 and rounded to four places.
                        var r = Math.Round(Convert.ToDouble(f.CylinderSet[i].CylColor.R) / 255, 4);
                        var g = Math.Round(Convert.ToDouble(f.CylinderSet[i].CylColor.G) / 255, 4);
                        var b = Math.Round(Convert.ToDouble(f.CylinderSet[i].CylColor.B) / 255, 4);
                        sw.WriteLine("#" + (ci) + "= IFCCOLOURRGB($," + r.ToString() + "," + g.ToString() + "," + b.ToString() + "); ");
                        ci++;

                        sw.WriteLine("#" + (ci) + "= IFCSURFACESTYLERENDERING(#" + (ci - 1) + ",0.,$,$,$,$,$,$,.NOTDEFINED.);");
                        ci++;
                        sw.WriteLine("#" + (ci) + "= IFCSURFACESTYLE($,.BOTH.,(#" + (ci - 1) + "));");
                        ci++;
                        sw.WriteLine("#" + (ci) + "= IFCPRESENTATIONSTYLEASSIGNMENT((#" + (ci - 1) + "));");
                        ci++;
                        sw.WriteLine("#" + (ci) + "= IFCSTYLEDITEM(#" + (ci + 1) + ",(#" + (ci - 1) + "),$);");
                        ci++;
                        sw.WriteLine("#" + (ci) + "= IFCSHELLBASEDSURFACEMODEL((#" + (ci + 13) + "));");
                        ci++;
                        for (int k = 21; k <= 32; k++)
                        {
                            sw.WriteLine("#" + (ci) + "= IFCFACE((#" + (ci + k) + "));");
                            ci++;
                        }
                        sw.WriteLine("#" + (ci) + "= IFCCLOSEDSHELL((#" + (ci - 12) + ",#" + (ci - 11) + ",#" + (ci - 10) + ",#" + (ci - 9) + ",#" + (ci - 8) + ",#" + (ci - 7) + ",#" + (ci - 6) + ",#" + (ci - 5) + ",#" + (ci - 4) + ",#" + (ci - 3) + ",#" + (ci - 2) + ",#" + (ci - 1) + "));");
                        ci++;
                        // The 8 corners form an axis-aligned box. The top four are EndPoint and
                        // its offsets by StepX and StepY. The bottom four are the same points
                        // lowered by the axis length. Corner order matches the element branch, so
                        // the same triangle table applies.
                        sw.WriteLine("#" + (ci) + "= IFCCARTESIANPOINT((" + f.CylinderSet[i].EndPoint.X + "," + f.CylinderSet[i].EndPoint.Y + "," + f.CylinderSet[i].EndPoint.Z + "));");
                        ci++;
                        sw.WriteLine("#" + (ci) + "= IFCCARTESIANPOINT((" + f.CylinderSet[i].EndPoint.X + "," + (f.CylinderSet[i].EndPoint.Y + _Visualization.StepY) + "," + f.CylinderSet[i].EndPoint.Z + "));");
                        ci++;
                        sw.WriteLine("#" + (ci) + "= IFCCARTESIANPOINT((" + (f.CylinderSet[i].EndPoint.X + _Visualization.StepX) + "," + (f.CylinderSet[i].EndPoint.Y + _Visualization.StepY) + "," + f.CylinderSet[i].EndPoint.Z + "));");
                        ci++;
                        sw.WriteLine("#" + (ci) + "= IFCCARTESIANPOINT((" + (f.CylinderSet[i].EndPoint.X + _Visualization.StepX) + "," + (f.CylinderSet[i].EndPoint.Y) + "," + f.CylinderSet[i].EndPoint.Z + "));");
                        ci++;
                        sw.WriteLine("#" + (ci) + "= IFCCARTESIANPOINT((" + f.CylinderSet[i].EndPoint.X + "," + f.CylinderSet[i].EndPoint.Y + "," + (f.CylinderSet[i].EndPoint.Z - f.CylinderSet[i].Axis.Length) + "));");
                        ci++;
                        sw.WriteLine("#" + (ci) + "= IFCCARTESIANPOINT((" + f.CylinderSet[i].EndPoint.X + "," + (f.CylinderSet[i].EndPoint.Y + _Visualization.StepY) + "," + (f.CylinderSet[i].EndPoint.Z - f.CylinderSet[i].Axis.Length) + "));");
                        ci++;
                        sw.WriteLine("#" + (ci) + "= IFCCARTESIANPOINT((" + (f.CylinderSet[i].EndPoint.X + _Visualization.StepX) + "," + (f.CylinderSet[i].EndPoint.Y + _Visualization.StepY) + "," + (f.CylinderSet[i].EndPoint.Z - f.CylinderSet[i].Axis.Length) + "));");
                        ci++;
                        sw.WriteLine("#" + (ci) + "= IFCCARTESIANPOINT((" + (f.CylinderSet[i].EndPoint.X + _Visualization.StepX) + "," + (f.CylinderSet[i].EndPoint.Y) + "," + (f.CylinderSet[i].EndPoint.Z - f.CylinderSet[i].Axis.Length) + "));");
                        ci++;
                        sw.WriteLine("#" + (ci) + "= IFCFACEBOUND(#" + (ci + 1) + ",$);");
                        ci++;
                        sw.WriteLine("#" + (ci) + "= IFCPOLYLOOP((#" + (ci - 9) + ",#" + (ci - 8) + ",#" + (ci - 7) + "));");
                        ci++;
                        sw.WriteLine("#" + (ci) + "= IFCFACEBOUND(#" + (ci + 1) + ",$);");
                        ci++;
                        sw.WriteLine("#" + (ci) + "= IFCPOLYLOOP((#" + (ci - 9 - 2) + ",#" + (ci - 6 - 2) + ",#" + (ci - 7 - 2) + "));");
                        ci++;
                        sw.WriteLine("#" + (ci) + "= IFCFACEBOUND(#" + (ci + 1) + ",$);");
                        ci++;
                        sw.WriteLine("#" + (ci) + "= IFCPOLYLOOP((#" + (ci - 9 - 4) + ",#" + (ci - 8 - 4) + ",#" + (ci - 4 - 4) + "));");
                        ci++;
                        sw.WriteLine("#" + (ci) + "= IFCFACEBOUND(#" + (ci + 1) + ",$);");
                        ci++;
                        sw.WriteLine("#" + (ci) + "= IFCPOLYLOOP((#" + (ci - 9 - 6) + ",#" + (ci - 5 - 6) + ",#" + (ci - 4 - 6) + "));");
                        ci++;
                        sw.WriteLine("#" + (ci) + "= IFCFACEBOUND(#" + (ci + 1) + ",$);");
                        ci++;
                        sw.WriteLine("#" + (ci) + "= IFCPOLYLOOP((#" + (ci - 9 - 8) + ",#" + (ci - 5 - 8) + ",#" + (ci - 2 - 8) + "));");
                        ci++;
                        sw.WriteLine("#" + (ci) + "= IFCFACEBOUND(#" + (ci + 1) + ",$);");
                        ci++;
                        sw.WriteLine("#" + (ci) + "= IFCPOLYLOOP((#" + (ci - 9 - 10) + ",#" + (ci - 6 - 10) + ",#" + (ci - 2 - 10) + "));");
                        ci++;
                        sw.WriteLine("#" + (ci) + "= IFCFACEBOUND(#" + (ci + 1) + ",$);");
                        ci++;
                        sw.WriteLine("#" + (ci) + "= IFCPOLYLOOP((#" + (ci - 3 - 12) + ",#" + (ci - 4 - 12) + ",#" + (ci - 8 - 12) + "));");
                        ci++;
                        sw.WriteLine("#" + (ci) + "= IFCFACEBOUND(#" + (ci + 1) + ",$);");
                        ci++;
                        sw.WriteLine("#" + (ci) + "= IFCPOLYLOOP((#" + (ci - 3 - 14) + ",#" + (ci - 7 - 14) + ",#" + (ci - 8 - 14) + "));");
                        ci++;
                        sw.WriteLine("#" + (ci) + "= IFCFACEBOUND(#" + (ci + 1) + ",$);");
                        ci++;
                        sw.WriteLine("#" + (ci) + "= IFCPOLYLOOP((#" + (ci - 3 - 16) + ",#" + (ci - 7 - 16) + ",#" + (ci - 6 - 16) + "));");
                        ci++;
                        sw.WriteLine("#" + (ci) + "= IFCFACEBOUND(#" + (ci + 1) + ",$);");
                        ci++;
                        sw.WriteLine("#" + (ci) + "= IFCPOLYLOOP((#" + (ci - 3 - 18) + ",#" + (ci - 2 - 18) + ",#" + (ci - 6 - 18) + "));");
                        ci++;
                        sw.WriteLine("#" + (ci) + "= IFCFACEBOUND(#" + (ci + 1) + ",$);");
                        ci++;
                        sw.WriteLine("#" + (ci) + "= IFCPOLYLOOP((#" + (ci - 3 - 20) + ",#" + (ci - 4 - 20) + ",#" + (ci - 5 - 20) + "));");
                        ci++;
                        sw.WriteLine("#" + (ci) + "= IFCFACEBOUND(#" + (ci + 1) + ",$);");
                        ci++;
                        sw.WriteLine("#" + (ci) + "= IFCPOLYLOOP((#" + (ci - 3 - 22) + ",#" + (ci - 2 - 22) + ",#" + (ci - 5 - 22) + "));");
                        ci++;
                        sw.WriteLine("#" + (ci) + "= IFCSHAPEREPRESENTATION($,$,$,(#" + (ci - 46) + "));");
                        ci++;
                        sw.WriteLine("#" + (ci) + "= IFCPRODUCTDEFINITIONSHAPE($,$,(#" + (ci - 1) + "));");
                        ci++;
                        sw.WriteLine("#" + (ci) + "= IFCBUILDINGELEMENTPROXY($,$,'Sand',$,$,$,#" + (ci - 1) + ",$,$);");
                        ci++;
                    }
                }
            }
            // Closes the DATA section and the file. The Close call flushes what was written.
            sw.WriteLine("ENDSEC;");
            sw.WriteLine("END-ISO-10303-21;");
            sw.Close();
        }

        /// <summary>
        /// Writes &lt;name&gt;_elements.csv and &lt;name&gt;_nodes.csv next to pFileName with ";"
        /// as the separator. Numbers use the thread's current culture.
        /// </summary>
        public void ExportData(string pFileName)
        {
            // PrepareModelForExp runs first, so ElementList and NodeList reflect the export-ready
            // model when they are read below.
            _Visualization.PrepareModelForExp();
            string nm = System.IO.Path.GetDirectoryName(pFileName) + "\\" + System.IO.Path.GetFileNameWithoutExtension(pFileName) + "_elements.csv";
            string nm_nodes = System.IO.Path.GetDirectoryName(pFileName) + "\\" + System.IO.Path.GetFileNameWithoutExtension(pFileName) + "_nodes.csv";


            File.Delete(nm);
            File.Delete(nm_nodes);

            StreamWriter sw = new StreamWriter(nm, true, System.Text.Encoding.GetEncoding(1251));

            string valuesList = "";
            // Only ApproxyInfo entries with a SrcDataType give a header column. Data columns line
            // up with these names only while each element's values follow the same order and
            // count.
            foreach (ApproxyInfo f in _Visualization.ApproxyList)
            {
                if (f.SrcDataType != null)
                    valuesList = valuesList + f.SrcDataType.nm + ";";
            }


            string nodesList = "";
            int i = 1;
            // The node column headers are sized from the first element's nodeNums, so every
            // element is expected to have the same node count. An empty list gives no node
            // columns.
            if (_Visualization.ElementList.Count > 0)
                foreach (var nn in _Visualization.ElementList[0].nodeNums)
                {
                    if (nodesList == "")
                        nodesList = "node" + i.ToString() + " number";
                    else
                        nodesList = nodesList + ";node" + i.ToString() + " number";
                    i++;
                }

            sw.WriteLine("element number;x;y;z;" + valuesList + nodesList);

            // Each row holds the number, the x/y/z position, the values and the node numbers, and
            // matches the header layout.
            foreach (var f in _Visualization.ElementList)
            {
                string str = "";
                nodesList = "";
                foreach (var ff in f.values)
                    str = str + ff.Value + ";";

                foreach (var ff in f.nodeNums)
                {
                    if (nodesList == "")
                        nodesList = ff.ToString();
                    else
                        nodesList = nodesList + ";" + ff;
                    i++;
                }

                sw.WriteLine(f.num + ";" + f.x + ";" + f.y + ";" + f.z + ";" + str + nodesList);
            }

            sw.Close();

            // The node file is written after the element file is closed, so the two writers are
            // never open at once.
            sw = new StreamWriter(nm_nodes, true, System.Text.Encoding.GetEncoding(1251));
            sw.WriteLine("node number;x;y;z");
            foreach (var f in _Visualization.NodeList)
            {
                sw.WriteLine(f.num + ";" + f.X + ";" + f.Y + ";" + f.Z);
            }
            sw.Close();
        }

        /// <summary>
        /// Writes only &lt;name&gt;_elements.csv for a 2D section. The columns S and H are filled
        /// from the element's x and z.
        /// </summary>
        public void ExportData2D(string pFileName)
        {
            // The false argument is passed straight to PrepareModelForExp2D. This method does
            // nothing else with it.
            _Visualization.PrepareModelForExp2D(false);
            string nm = System.IO.Path.GetDirectoryName(pFileName) + "\\" + System.IO.Path.GetFileNameWithoutExtension(pFileName) + "_elements.csv";
            File.Delete(nm);

            StreamWriter sw = new StreamWriter(nm, true, System.Text.Encoding.GetEncoding(1251));

            string valuesList = "";
            foreach (ApproxyInfo f in _Visualization.ApproxyList)
            {
                if (f.SrcDataType != null)
                    valuesList = valuesList + f.SrcDataType.nm + ";";
            }

            sw.WriteLine("element number;S;H;" + valuesList);
            foreach (var f in _Visualization.ElementList)
            {
                string str = "";
                foreach (var ff in f.values)
                    str = str + ff.Value + ";";

                sw.WriteLine(f.num + ";" + f.x + ";" + f.z + ";" + str);
            }
            sw.Close();
        }



        /// <summary>
        /// Opens the settings dialog modally, bound to a view model wrapping the same
        /// GeoVisualization, so changes made in the dialog act on this model directly. ShowDialog
        /// blocks until the dialog closes.
        /// </summary>
        public void MakeSettings()
        {
            VisualizationSettings_Form frm = new VisualizationSettings_Form();
            VisualizationSettings_ViewModel ViewModel = new VisualizationSettings_ViewModel(_Visualization);
            frm.DataContext = ViewModel;
            frm.ShowDialog();
        }

        /// <summary>
        /// Copies the source value type, buildings and section points from a Geometrization into
        /// the visualization. Nothing is cleared first, so repeated calls append again.
        /// </summary>
        public void SettingsFromGeometrization(Geometrization g)
        {
            // The parameter type is used when present. Otherwise the characteristic type is used.
            _Visualization.Settings.SrcValType = (g.paramType == null) ? g.charType : g.paramType;
            // Each building id is resolved through the project before it is added to ObjectList.
            foreach (int f in g.section.bldIds)
                _Visualization.ObjectList.Add(App.prj.GetBuilding(f));
            foreach (var f in g.section.section)
                _Visualization.ModelSection.AddPoint(f.planPoint);

            // Colours are built only when none exist, so a palette that is already set survives
            // this call.
            if (_Visualization.ColorsList.Count == 0)
                _Visualization.PrepareColors(false);
        }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name. The camera setters pass explicit
        /// names because they notify the derived properties.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName]String prop = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }
        }

        /// <summary>
        /// Places the camera on a sphere of radius _CamDistance around the middle of the model. For
        /// example, distance 100, X angle 0 and Y angle 10 degrees give an offset of (98.48, 0,
        /// 17.36) from the middle.
        /// </summary>
        private Point3D GetCamPos()
        {
            Point3D camPos = new Point3D(_Visualization.Width / 2.0 + _CamDistance * Math.Cos(_CamYAngle) * Math.Cos(_CamXAngle), _Visualization.Length / 2.0 + _CamDistance * Math.Cos(_CamYAngle) * Math.Sin(_CamXAngle), _Visualization.Depth / 2.0 + _CamDistance * Math.Sin(_CamYAngle));
            return camPos;
        }

        /// <summary>
        /// Points from the camera back to the middle, so the view always stays aimed at the model's
        /// centre. Normalize leaves a direction of length 1.
        /// </summary>
        private Vector3D GetCamDir()
        {
            Vector3D lookDir = new Vector3D(_Visualization.Width / 2.0 - camPos.X, _Visualization.Length / 2.0 - camPos.Y, _Visualization.Depth / 2.0 - camPos.Z);
            lookDir.Normalize();
            return lookDir;
        }

        public Point3D camPos
        {
            get { return GetCamPos(); }
        }

        public Vector3D lookDir
        {

            get
            {
                // Reading the view direction also aims the light along it, so the side facing the
                // viewer is always lit. This happens whenever a binding re-reads lookDir after a
                // camera change.
                _Light.Direction = GetCamDir();
                return GetCamDir();
            }
        }

        public Vector3D upDir
        {

            get
            {
                // Perpendicular to the view vector, tilting with the camera, toward +Z.
                Vector3D upDir = new Vector3D(-Math.Sin(_CamYAngle) * Math.Cos(_CamXAngle), -Math.Sin(_CamYAngle) * Math.Sin(_CamXAngle), Math.Cos(_CamYAngle));
                // Its components already give length 1, because sin²·cos² + sin²·sin² + cos² = 1.
                // Normalize only removes rounding error.
                upDir.Normalize();
                return upDir;
            }
        }

        /// <summary>
        /// Fixed view angle of 60, read by the binding. It does not change with the distance.
        /// </summary>
        public double fieldOfView
        {
            get { return 60; }
        }

        public double CamDistance
        {

            get
            {
                return _CamDistance;
            }
            // camPos, lookDir and upDir are all derived from the distance and angles, so each
            // setter notifies all three. The axis overlay is then redrawn with names shown, but
            // only while the 3D view is visible.
            set
            {
                _CamDistance = value;
                this.OnPropertyChanged("camPos");
                this.OnPropertyChanged("lookDir");
                this.OnPropertyChanged("upDir");
                ShowAxis(true);
            }
        }

        public double CamXAngle
        {

            get
            {
                return _CamXAngle;
            }
            // Same notifications as CamDistance. The angle is in radians and is not wrapped, so
            // any value is accepted as given.
            set
            {
                _CamXAngle = value;
                this.OnPropertyChanged("camPos");
                this.OnPropertyChanged("lookDir");
                this.OnPropertyChanged("upDir");
                ShowAxis(true);
            }
        }

        public double CamYAngle
        {

            get
            {
                return _CamYAngle;
            }
            // Same notifications as CamDistance. At plus or minus PI/2 the camera sits straight
            // above or below the middle, and upDir then lies horizontal along the X angle.
            set
            {
                _CamYAngle = value;
                this.OnPropertyChanged("camPos");
                this.OnPropertyChanged("lookDir");
                this.OnPropertyChanged("upDir");
                ShowAxis(true);
            }
        }
        #endregion
    }
}
