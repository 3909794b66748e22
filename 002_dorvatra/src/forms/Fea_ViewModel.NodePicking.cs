/*
 * Draws a color legend on the main canvas and handles left clicks on the viewport canvas by
 * snapping each click to the nearest mesh node and reporting that node's data. ShowScale clears
 * _MainCanvas and stacks one swatch and label per entry of _Visualization.ColorsList. The click
 * handler turns the mouse position into cp through GetCanvPoint, then branches on
 * _Visualization.FeaType. For a fracture grid it sets NodeNum. For slope and elastic types it
 * records FractureSurfacePoint. For the other types it searches the active nodes of the current
 * FeaData. The last two branches move the shared PointMarker and collect lines into a message box,
 * with CurrFeaIndex choosing which FeaData entry is used.
 */
using dorvatra.common;
using dorvatra.models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Input;
using System.Windows.Controls.Ribbon;

namespace dorvatra.forms
{
    public partial class Fea_ViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Rebuilds the legend from scratch: a title with the value type name and units, then one
        /// 20x20 swatch per color, each labelled with its value.
        /// </summary>
        public void ShowScale()
        {
            // Clearing every child means the legend replaces whatever was drawn on _MainCanvas
            // before, not only a previous legend.
            _MainCanvas.Children.Clear();

            // x serves as the title's Top (20), and y serves as the swatch side and row step (20),
            // despite their names.
            double x = 20;
            double y = 20;

            // ActualWidth is 0 before layout, so 974 is the fallback width; cw = 20 + 974 * 0.9 =
            // 896.6 is then the swatch column's Left.
            double k = 974;
            if (_MainCanvas.ActualWidth > 0) k = _MainCanvas.ActualWidth;
            double cw = x + k * 0.9;

            TextBlock name = new TextBlock();
            String srcvaltypename = "";
            if (_Visualization.Settings.SrcValType != null)
            {
                srcvaltypename = _Visualization.Settings.SrcValType.Name;
                // Units are appended after a comma only when non-empty, giving text of the form
                // "Name, units".
                if (_Visualization.Settings.SrcValType.unitsName != null && _Visualization.Settings.SrcValType.unitsName != "")
                    srcvaltypename = srcvaltypename + ", " + _Visualization.Settings.SrcValType.unitsName;
            }
            name.Text = srcvaltypename;
            name.SetValue(Canvas.TopProperty, x);
            // Roughly right-aligns the title over the labels at 6 px per character; a 10-character
            // title starts at 896.6 + 20 + 5 - 60 = 861.6.
            name.SetValue(Canvas.LeftProperty, cw + y + 5 - srcvaltypename.Length * 6);
            name.FontSize = 14;
            _MainCanvas.Children.Add(name);

            // The first row sits 30 px below the title's Top, at 50.
            double cseach = x + 30;

            // Rows are ordered by minval descending, so the highest range is at the top; the label
            // text comes from MinVal.
            foreach (GeometrizationColor gc in _Visualization.ColorsList.OrderByDescending(xx => xx.minval))
            {
                Rectangle rt = new Rectangle();
                rt.Stroke = new SolidColorBrush(Colors.Black);
                rt.StrokeThickness = 0.5;

                rt.Fill = new SolidColorBrush(gc.clr);
                rt.Width = y;
                rt.Height = y;
                rt.SetValue(Canvas.TopProperty, cseach);
                rt.SetValue(Canvas.LeftProperty, cw);
                _MainCanvas.Children.Add(rt);

                TextBlock tbk = new TextBlock();
                
                // Labels show the value rounded to one decimal, e.g. 12.345 becomes 12.3.
                tbk.Text = Math.Round(gc.MinVal, 1).ToString();
                tbk.SetValue(Canvas.TopProperty, cseach);
                tbk.SetValue(Canvas.LeftProperty, cw + y + 5);
                tbk.FontSize = 14;
                _MainCanvas.Children.Add(tbk);

                // Each row moves down by the swatch size, so rows sit at 50, 70, 90 and so on.
                cseach = cseach + y;
            }
        }

        /// <summary>
        /// Finds the node closest to the click, marks it and shows its values; which node list and
        /// which values depends on _Visualization.FeaType and on whether CurrFeaIndex selects an
        /// existing FeaData.
        /// </summary>
        private void VPCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            double e_x = e.GetPosition(_VPCanvas).X;
            double e_y = e.GetPosition(_VPCanvas).Y;

            // cp is compared with node X/Z coordinates below, so it is the click expressed in the
            // same space as the nodes.
            System.Windows.Point cp = GetCanvPoint(e_x, e_y, true);
            // ss collects message lines; once it is non-empty it is shown and the handler returns.
            String ss = "";
            
            // The index guard needs 0 <= CurrFeaIndex < Count before FeaDataList is indexed.
            if (_Visualization.FeaType == FeaType.FracturesGrid && _Visualization.FeaDataList != null && _Visualization.FeaDataList.Count >= CurrFeaIndex + 1 && CurrFeaIndex > -1)    //для сетки трещин
            {
                FeaData fd = _Visualization.FeaDataList[CurrFeaIndex];
                // Nodes farther than 9.999999e+06 from the click are never chosen.
                double minlen = 9.999999e+06;
                NodeInfo faind = null;
                foreach (NodeInfo ni in fd.NodeList)
                {
                    double nu = 0, nv = 0;
                    // Distance is measured to the displaced position X + u, Z + v; a missing u or
                    // v counts as 0, e.g. X = 10 with u = 0.5 gives 10.5.
                    if (ni.values.FirstOrDefault(xx => xx.Mnemo == "u") != null) nu = ni.values.FirstOrDefault(xx => xx.Mnemo == "u").Value;
                    if (ni.values.FirstOrDefault(xx => xx.Mnemo == "v") != null) nv = ni.values.FirstOrDefault(xx => xx.Mnemo == "v").Value;
                    double l = GeoUtils.PointToPointDist(cp, new Point(ni.X + nu, ni.Z + nv));
                    if (l < minlen) { minlen = l; faind = ni; }
                }
                // No message is shown here, and FracturesGrid is neither slope nor elastic, so
                // control goes on into the final else branch as well.
                NodeNum = faind.num;
            }

            // For slope and elastic types, the picked node becomes FractureSurfacePoint.
            if (_Visualization.FeaType == FeaType.ClFeaSlope || _Visualization.FeaType == FeaType.ClFeaElastic) //фиксация узла ГРП для расчета можулей деформаций и угла наклона
            {
                if (_Visualization.FeaDataList != null && _Visualization.FeaDataList.Count >= CurrFeaIndex + 1 && CurrFeaIndex > -1)
                {
                    FeaData fd = _Visualization.FeaDataList[CurrFeaIndex];
                    double minlen = 9.999999e+06;
                    NodeInfo faind = null;
                    foreach (NodeInfo ni in fd.NodeList)
                    {
                        double nu = 0, nv = 0;
                        if (ni.values.FirstOrDefault(xx => xx.Mnemo == "u") != null) nu = ni.values.FirstOrDefault(xx => xx.Mnemo == "u").Value;
                        if (ni.values.FirstOrDefault(xx => xx.Mnemo == "v") != null) nv = ni.values.FirstOrDefault(xx => xx.Mnemo == "v").Value;
                        double l = GeoUtils.PointToPointDist(cp, new Point(ni.X + nu, ni.Z + nv));
                        if (l < minlen) { minlen = l; faind = ni; }
                    }
                    // The search uses displaced positions, but the marker and FractureSurfacePoint
                    // use the node's undisplaced X, Z.
                    cp.X = faind.X; cp.Y = faind.Z;
                    // Coordinates are rounded to whole numbers, e.g. (12.6, -3.4) becomes (13,
                    // -3).
                    _Visualization.FractureSurfacePoint = new Point(Math.Round(cp.X), Math.Round(cp.Y));

                    {
                        Point pc = GetCanvPoint(cp, false);

                        PointMarker.Stroke = new SolidColorBrush(Colors.Black);
                        PointMarker.Fill = new SolidColorBrush(Colors.Gray);
                        PointMarker.StrokeThickness = 2;
                        PointMarker.Height = 10;
                        PointMarker.Width = 10;
                        // Top is pc.Y + 1, so the 10x10 marker hangs just below the point; the
                        // later branch centers it with pc.Y - 5.
                        PointMarker.SetValue(Canvas.TopProperty, pc.Y + 1);
                        PointMarker.SetValue(Canvas.LeftProperty, pc.X - 5);
                        // Removing before adding keeps a single PointMarker on the canvas and
                        // makes it the last child, so it is drawn above the rest.
                        _VPCanvas.Children.Remove(PointMarker);
                        _VPCanvas.Children.Add(PointMarker);

                        foreach (ValueInfo vi in faind.values)
                        {
                            // The first three characters of a mnemonic are dropped to match
                            // ApproxyInfo.CharMnemo, e.g. "xyzABC" matches "ABC"; shorter
                            // mnemonics are skipped.
                            if (vi.Mnemo.Length > 3)
                            {
                                ApproxyInfo api = _Visualization.ApproxyList.FirstOrDefault(xx => xx.CharMnemo == vi.Mnemo.Remove(0, 3));
                                if (api != null)
                                {
                                    // A Chartype source supplies charnm and unitsNm, and any other
                                    // source is read as a Paramtype; values are rounded to two
                                    // decimals.
                                    if (api.SrcDataType != null && api.SrcDataType is Chartype)
                                        ss = ss + ((Chartype)api.SrcDataType).charnm + " : " + Math.Round(vi.Value, 2) + " " + ((Chartype)api.SrcDataType).unitsNm + "\n";
                                    else
                                        ss = ss + ((Paramtype)api.SrcDataType).parnm + " : " + Math.Round(vi.Value, 2) + " " + ((Paramtype)api.SrcDataType).parunt + "\n";
                                }
                            }
                        }
                        // The FeaTypes entry for the current type lists which node values to show
                        // by Code; these values are printed unrounded.
                        FeaTypeInfo fti = FeaTypes.FirstOrDefault(xx => xx.FType == _Visualization.FeaType);
                        if (fti != null)
                        {
                            foreach (GraphValueInfo vi in fti.ValueInfoList)
                            {
                                ValueInfo gi = faind.values.FirstOrDefault(xx => xx.Mnemo == vi.Code);
                                if (gi != null)
                                {
                                    ss = ss + vi.Name + " : " + gi.Value + " " + vi.Unit + "\n";
                                }
                            }

                            // The message is shown only when a FeaTypes entry exists; otherwise
                            // the approximated lines collected above are never displayed.
                            if (ss != "")
                            {
                                MessageBox.Show(ss);
                                return;
                            }
                        }
                    }
                }
                else
                {
                    // Without a valid FeaData entry, the search falls back to
                    // _Visualization.NodeList with the same displaced-position rule.
                    double minlen = 9.999999e+06;
                    NodeInfo faind = null;
                    foreach (NodeInfo ni in _Visualization.NodeList)
                    {
                        double nu = 0, nv = 0;
                        if (ni.values.FirstOrDefault(xx => xx.Mnemo == "u") != null) nu = ni.values.FirstOrDefault(xx => xx.Mnemo == "u").Value;
                        if (ni.values.FirstOrDefault(xx => xx.Mnemo == "v") != null) nv = ni.values.FirstOrDefault(xx => xx.Mnemo == "v").Value;
                        double l = GeoUtils.PointToPointDist(cp, new Point(ni.X + nu, ni.Z + nv));
                        if (l < minlen) { minlen = l; faind = ni; }
                    }
                    cp.X = faind.X; cp.Y = faind.Z;
                    _Visualization.FractureSurfacePoint = new Point(Math.Round(cp.X), Math.Round(cp.Y));

                    Point pc =  GetCanvPoint(cp, false);

                    PointMarker.Stroke = new SolidColorBrush(Colors.Black);
                    PointMarker.Fill = new SolidColorBrush(Colors.Gray);
                    PointMarker.StrokeThickness = 2;
                    PointMarker.Height = 10;
                    PointMarker.Width = 10;
                    PointMarker.SetValue(Canvas.TopProperty, pc.Y + 1);
                    PointMarker.SetValue(Canvas.LeftProperty, pc.X - 5);
                    _VPCanvas.Children.Remove(PointMarker);
                    _VPCanvas.Children.Add(PointMarker);
                    
                    foreach (ValueInfo vi in faind.values)
                    {
                        // The length check sits inside the predicate, so Remove(0, 3) is only
                        // called on mnemonics longer than three characters.
                        ApproxyInfo api = _Visualization.ApproxyList.FirstOrDefault(xx => vi.Mnemo.Length > 3 && xx.CharMnemo == vi.Mnemo.Remove(0, 3));
                        if (api != null)
                        {
                            if (api.SrcDataType != null && api.SrcDataType is Chartype)
                                ss = ss + ((Chartype)api.SrcDataType).charnm + " : " + Math.Round(vi.Value, 2) + " " + ((Chartype)api.SrcDataType).unitsNm + "\n";
                            else
                                ss = ss + ((Paramtype)api.SrcDataType).parnm + " : " + Math.Round(vi.Value, 2) + " " + ((Paramtype)api.SrcDataType).parunt + "\n";
                        }
                    }
                    // Unlike the FeaData branch, this message does not depend on a FeaTypes
                    // lookup.
                    if (ss != "")
                    {
                        MessageBox.Show(ss);
                        return;
                    }
                }
            }
            else
            {
                // Remaining types, and fracture grids after they set NodeNum, pick among the
                // current FeaData's nodes.
                if (_Visualization.FeaDataList != null && _Visualization.FeaDataList.Count >= CurrFeaIndex + 1 && CurrFeaIndex > -1)
                {
                    FeaData fd = _Visualization.FeaDataList[CurrFeaIndex];
                    double minlen = 9.999999e+06;
                    NodeInfo foundNi = null;
                    // Only nodes flagged Active can be picked.
                    foreach (NodeInfo ni in fd.NodeList.Where(xx => xx.Active))
                    {
                        double l = GeoUtils.PointToPointDist(cp, new Point(ni.X, ni.Z));
                        // When cboldpos is false, a node with a nonzero newX or newZ is measured
                        // at its new position; (0, 0) is taken to mean there is no new position.
                        if (!cboldpos)
                        {
                            if ((ni.newX != 0 || ni.newZ != 0))
                                l = GeoUtils.PointToPointDist(cp, new Point(ni.newX, ni.newZ));

                        }
                        if (l < minlen) { minlen = l; foundNi = ni; }
                    }
                    // The marker goes to the same position that was used for measuring, so the
                    // marker and the chosen node agree.
                    if (!cboldpos && (foundNi.newX != 0 || foundNi.newZ != 0))
                    {
                        cp.X = foundNi.newX; cp.Y = foundNi.newZ;
                    }
                    else
                    {
                        cp.X = foundNi.X; cp.Y = foundNi.Z;
                    }
                    Point pc = GetCanvPoint(cp, false);

                    PointMarker.Stroke = new SolidColorBrush(Colors.Black);
                    PointMarker.Fill = new SolidColorBrush(Colors.Gray);
                    PointMarker.StrokeThickness = 2;
                    PointMarker.Height = 10;
                    PointMarker.Width = 10;
                    // The offsets of -5 on both axes center the 10x10 marker on the node.
                    PointMarker.SetValue(Canvas.TopProperty, pc.Y - 5);
                    PointMarker.SetValue(Canvas.LeftProperty, pc.X - 5);
                    _VPCanvas.Children.Remove(PointMarker);
                    _VPCanvas.Children.Add(PointMarker);

                    FeaTypeInfo fti = FeaTypes.FirstOrDefault(xx => xx.FType == _Visualization.FeaType);
                    if (fti != null)
                    {
                        foreach (GraphValueInfo vi in fti.ValueInfoList)
                        {
                            ValueInfo gi = foundNi.values.FirstOrDefault(xx => xx.Mnemo == vi.Code);
                            if (gi != null)
                            {
                                ss = ss + vi.Name + " : " + gi.Value + " " + vi.Unit + "\n";
                            }
                        }
                        // Each fixed axis adds a localized line from App.Dict, using the given key
                        // with its default text.
                        if (foundNi.fixX) ss = ss + App.Dict.GetValue("FE_FIXEDX", "Запрещены перемещения по оси X", false) + "\n";
                        if (foundNi.fixY) ss = ss + App.Dict.GetValue("FE_FIXEDY", "Запрещены перемещения по оси Y", false) + "\n";
                        if (foundNi.fixZ) ss = ss + App.Dict.GetValue("FE_FIXEDZ", "Запрещены перемещения по оси Z", false) + "\n";

                        foreach (ValueInfo vi in foundNi.values)
                        {
                            ApproxyInfo api = _Visualization.ApproxyList.FirstOrDefault(xx => vi.Mnemo.Length > 3 && xx.CharMnemo == vi.Mnemo.Remove(0, 3));
                            if (api != null)
                            {
                                if (api.SrcDataType != null && api.SrcDataType is Chartype)
                                    ss = ss + ((Chartype)api.SrcDataType).charnm + " : " + Math.Round(vi.Value, 2) + " " + ((Chartype)api.SrcDataType).unitsNm + "\n";
                                else
                                    ss = ss + ((Paramtype)api.SrcDataType).parnm + " : " + Math.Round(vi.Value, 2) + " " + ((Paramtype)api.SrcDataType).parunt + "\n";
                            }
                        }

                        // The first element whose nodeNums contains the node decides the NP type;
                        // its averaged values follow, each with a localized prefix.
                        ElementInfo ei = fd.ElementList.FirstOrDefault(xx => xx.nodeNums.IndexOf(foundNi.num) > -1);
                        if (ei != null && fd.NPList != null)
                        {
                            NPInfo npi = fd.NPList.FirstOrDefault(yy => yy.Num == ei.NPType);
                            if (npi != null)
                            {
                                foreach (ValueInfo vi in npi.values)
                                {
                                    ApproxyInfo api = _Visualization.ApproxyList.FirstOrDefault(xx => vi.Mnemo.Length > 3 && xx.CharMnemo == vi.Mnemo.Remove(0, 3));
                                    if (api != null)
                                    {
                                        if (api.SrcDataType != null && api.SrcDataType is Chartype)
                                            ss = ss + App.Dict.GetValue("MSG_AVGFEANPVAL", "Усредненный ", false) + ((Chartype)api.SrcDataType).charnm + " : " + Math.Round(vi.Value, 2) + " " + ((Chartype)api.SrcDataType).unitsNm + "\n";
                                        else
                                            ss = ss + App.Dict.GetValue("MSG_AVGFEANPVAL", "Усредненный ", false) + ((Paramtype)api.SrcDataType).parnm + " : " + Math.Round(vi.Value, 2) + " " + ((Paramtype)api.SrcDataType).parunt + "\n";
                                    }
                                }
                            }
                        }

                        // The message appears only when at least one line was collected and a
                        // FeaTypes entry exists for the current type.
                        if (ss != "")
                        {
                            MessageBox.Show(ss);
                            return;
                        }
                    }
                }
            }
        }
    }
}
