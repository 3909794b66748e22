/*
 * Draws the colour legend and the 1-metre scale bar for the 2D result view on _MainCanvas, and
 * writes the finite-element model to semicolon-separated CSV files. Both legend methods first
 * clear the canvas and then stack text and shapes down a column near its right edge, using
 * MinVal2D/MaxVal2D for the colour steps and GetCanvPoint to convert model metres into canvas
 * pixels. The export methods call a _Visualization preparation method before reading ApproxyList,
 * ElementList and NodeList, so those lists are filled before the files are written. The 3D exports
 * produce an elements file and a nodes file; the 2D exports produce only a nodes file.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using dorvatra.common;
using dorvatra.models;
using System.Windows.Media;
using System.Windows.Shapes;

namespace dorvatra.forms
{
public partial class Fea_ViewModel:INotifyPropertyChanged
{
/// <summary>
/// Отображает шкалу 2d-модели
/// </summary>
public void Show2DScale(double scale = 1)
{
    // Removes everything from the canvas, so the legend has to be redrawn after anything else
    // draws on _MainCanvas. The column then holds the scale percentage, the current load or
    // settlement, the name and unit of the plotted value, one colour swatch per step, and the 1 m
    // bar.
    _MainCanvas.Children.Clear();
    // x1 is the left edge of the legend column, at 90% of the canvas width plus a 20 px margin; y
    // is reused as the swatch size. Example: ActualWidth 1000 gives x1 = 920.
    double x = 20, y = 20, x1 = x + _MainCanvas.ActualWidth*0.9, y1 = 0;
    string s = "";

    //масштаб
    TextBlock valueL = new TextBlock();
    // The zoom factor is shown as a rounded percentage. For example, scale 0.756 prints as 76%.
    s = App.Dict.GetValue("LBL_SCALE").ToString() + ": " + Math.Round(scale * 100) + "%";
    valueL.Text = s;
    valueL.SetValue(Canvas.TopProperty, x );
    // This roughly right-aligns the label to the end of the value text column (x1 + 25), assuming
    // about 6 px per character. A 10-character label at x1 = 920 starts at 885.
    valueL.SetValue(Canvas.LeftProperty, x1 + y + 5 - s.Length * 6);
    valueL.FontSize = 14;
    y1 += 20;
    _MainCanvas.Children.Add(valueL);

    //Загруженость
    s = "";
    double q = 0;
    // The current load is read only after a result has been computed, so CurrFeaIndex must be a
    // valid index into FeaDataList whenever LastResult is not ResNone.
    if (LastResult != ResultType.ResNone)
    {
        q = _Visualization.FeaDataList[CurrFeaIndex].Currq;
    }

    // The load line is filled only for a non-zero load. For any other CalcType, or when no result
    // exists, an empty TextBlock is still added so the rows below keep their positions.
    if (q != 0)
    {
        if (_Visualization.CalcType == CalcType.Loading)
        {
            s = App.Dict.GetValue("FEA_GRAPHLOAD").ToString();
            // Positive values get an explicit "+" sign, because ToString prints only the minus
            // sign for negatives.
            if (q > 0)
                s = s + " +" + q.ToString() + " " + App.Dict.GetValue("UNT_MPA");
            else
                s = s + " " + q.ToString() + " " + App.Dict.GetValue("UNT_MPA");
        }
        else if (_Visualization.CalcType == CalcType.Displacement)
        {
            s = App.Dict.GetValue("LBL_SETTLEMENT").ToString();
            if (q > 0)
                s = s + " +" + q.ToString() + " " + App.Dict.GetValue("UNT_M");
            else
                s = s + " " + q.ToString() + " " + App.Dict.GetValue("UNT_M");
        }
    }
    valueL = new TextBlock();
    valueL.Text = s;
    valueL.SetValue(Canvas.TopProperty, x + 30);
    valueL.SetValue(Canvas.LeftProperty, x1 + y + 5 - s.Length * 6);
    valueL.FontSize = 14;
    _MainCanvas.Children.Add(valueL);

    //Название расчитываемой величины
    valueL = new TextBlock();
    if (_Visualization.GraphValInfo != null)
    {
        s = _Visualization.GraphValInfo.Name;
        if (_Visualization.GraphValInfo.Unit != "")
            s = s + ", " + _Visualization.GraphValInfo.Unit;
    }
    valueL.Text = s;
    valueL.SetValue(Canvas.TopProperty, x + 60);
    valueL.SetValue(Canvas.LeftProperty, x1 + y + 5 - s.Length * 6);
    valueL.FontSize = 14;
    _MainCanvas.Children.Add(valueL);

    // Swatches start 110 px from the top, below the three 30 px text rows.
    y1 = x + 90;

    //шкала величин
    double d = (MaxVal2D - MinVal2D) / 10;
    // When MinVal2D equals MaxVal2D, the step is zero and i would never advance, so the legend is
    // skipped. Otherwise there are ten steps. For example, Min 0 and Max 100 give d = 10 and
    // swatches for 0, 10, …, 100.
    if (d != 0)
        for (double i = MinVal2D; i <= MaxVal2D; i = i + d)
        {
            Rectangle rect = new Rectangle();
            rect.Stroke = new SolidColorBrush(Colors.Black);
            rect.StrokeThickness = 0.5;
            // Each swatch takes the colour GeoUtils.GetMColor gives for its value within the same
            // Min/Max range used by the plot, with the value rounded to 3 decimals beside it.
            rect.Fill = new SolidColorBrush(GeoUtils.GetMColor(i, MinVal2D, MaxVal2D));
            rect.Width = y;
            rect.Height = y;
            rect.SetValue(Canvas.TopProperty, y1);
            rect.SetValue(Canvas.LeftProperty, x1);
            _MainCanvas.Children.Add(rect);
            TextBlock valueT = new TextBlock();
            valueT.Text = Math.Round(i, 3).ToString();
            valueT.SetValue(Canvas.TopProperty, y1);
            valueT.SetValue(Canvas.LeftProperty, x1 + y + 5);
            valueT.FontSize = 14;
            _MainCanvas.Children.Add(valueT);

            y1 += y;
        }
    // This leaves one empty swatch-height gap between the legend and the scale bar.
    y1 += y;

    //линия масштаба в 1 метр
    TextBlock valueT1 = new TextBlock();
    valueT1.Text = "1 " + App.Dict.GetValue("UNT_M");
    valueT1.SetValue(Canvas.TopProperty, y1);
    valueT1.SetValue(Canvas.LeftProperty, x1);
    valueT1.FontSize = 14;
    y1 += 20;
    // The canvas distance between model points (0,0) and (1,0) is the pixel length of one model
    // metre at scale 1. Multiplying by scale gives the bar length. For example, l = 50 and scale 2
    // give a 100 px bar.
    Point p1 = GetCanvPoint(0, 0);
    Point p2 = GetCanvPoint(1, 0);

    double l = GeoUtils.PointToPointDist(p1, p2);

    Line line1 = new Line()
    {
        Stroke = new SolidColorBrush(Colors.Black),
        StrokeThickness = 2,
        X1 = x1,
        Y1 = y1,
        X2 = x1 + l*scale,
        Y2 = y1
    };

    // Short vertical ticks, 4 px tall, mark both ends of the horizontal bar.
    Line line1v1 = new Line()
    {
        Stroke = new SolidColorBrush(Colors.Black),
        StrokeThickness = 2,
        X1 = x1,
        Y1 = y1 + 2,
        X2 = x1,
        Y2 = y1 - 2
    };

    Line line1v2 = new Line()
    {
        Stroke = new SolidColorBrush(Colors.Black),
        StrokeThickness = 2,
        X1 = x1 + l *scale,
        Y1 = y1 + 2,
        X2 = x1 + l *scale,
        Y2 = y1 - 2
    };
    _MainCanvas.Children.Add(valueT1);
    _MainCanvas.Children.Add(line1);
    _MainCanvas.Children.Add(line1v1);
    _MainCanvas.Children.Add(line1v2);
}

/// <summary>
/// Отображает шкалу пустой 2d-модели
/// </summary>
public void Show2DScaleEmpty(double scale = 1)
{
    // Same layout as Show2DScale, but the load row is always empty, so FeaDataList and
    // CurrFeaIndex are not read.
    _MainCanvas.Children.Clear();
    double x = 20, y = 20, x1 = x + _MainCanvas.ActualWidth*0.9, y1 = 0;
    string s = "";

    //масштаб
    TextBlock valueL = new TextBlock();
    s = App.Dict.GetValue("LBL_SCALE").ToString() + ": " + Math.Round(scale * 100) + "%";
    valueL.Text = s;
    valueL.SetValue(Canvas.TopProperty, x);
    valueL.SetValue(Canvas.LeftProperty, x1 + y + 5 - s.Length * 6);
    valueL.FontSize = 14;
    y1 += 20;
    _MainCanvas.Children.Add(valueL);

    //Загруженость    
    s = "";
    valueL = new TextBlock();
    valueL.Text = s;
    valueL.SetValue(Canvas.TopProperty, x + 30);
    valueL.SetValue(Canvas.LeftProperty, x1 + y + 5 - s.Length * 6);
    valueL.FontSize = 14;
    _MainCanvas.Children.Add(valueL);

    //Название расчитываемой величины
    valueL = new TextBlock();
    s = _Visualization.GraphValInfo.Name;
    if (_Visualization.GraphValInfo.Unit != "")
        s = s + ", " + _Visualization.GraphValInfo.Unit;
    valueL.Text = s;
    valueL.SetValue(Canvas.TopProperty, x + 60);
    valueL.SetValue(Canvas.LeftProperty, x1 + y + 5 - s.Length * 6);
    valueL.FontSize = 14;
    _MainCanvas.Children.Add(valueL);

    y1 = x + 90;

    //шкала величин
    double d = (MaxVal2D - MinVal2D) / 10;
    if (d != 0)
    for (double i = MinVal2D; i <= MaxVal2D; i = i + d)
    {
        Rectangle rect = new Rectangle();
        rect.Stroke = new SolidColorBrush(Colors.Black);
        rect.StrokeThickness = 0.5;
        rect.Fill = new SolidColorBrush(GeoUtils.GetMColor(i, MinVal2D, MaxVal2D));
        rect.Width = y;
        rect.Height = y;
        rect.SetValue(Canvas.TopProperty, y1);
        rect.SetValue(Canvas.LeftProperty, x1);
        _MainCanvas.Children.Add(rect);
        TextBlock valueT = new TextBlock();
        valueT.Text = Math.Round(i, 3).ToString();
        valueT.SetValue(Canvas.TopProperty, y1);
        valueT.SetValue(Canvas.LeftProperty, x1 + y + 5);
        valueT.FontSize = 14;
        _MainCanvas.Children.Add(valueT);

        y1 += y;
    }
    y1 += y;

    //линия масштаба в 1 метр
    TextBlock valueT1 = new TextBlock();
    valueT1.Text = "1 " + App.Dict.GetValue("UNT_M");
    valueT1.SetValue(Canvas.TopProperty, y1);
    valueT1.SetValue(Canvas.LeftProperty, x1);
    valueT1.FontSize = 14;
    y1 += 20;
    Point p1 = GetCanvPoint(0, 0);
    Point p2 = GetCanvPoint(1, 0);

    double l = GeoUtils.PointToPointDist(p1, p2);

    Line line1 = new Line()
    {
        Stroke = new SolidColorBrush(Colors.Black),
        StrokeThickness = 2,
        X1 = x1,
        Y1 = y1,
        X2 = x1 + l * scale,
        Y2 = y1
    };

    Line line1v1 = new Line()
    {
        Stroke = new SolidColorBrush(Colors.Black),
        StrokeThickness = 2,
        X1 = x1,
        Y1 = y1 + 2,
        X2 = x1,
        Y2 = y1 - 2
    };

    Line line1v2 = new Line()
    {
        Stroke = new SolidColorBrush(Colors.Black),
        StrokeThickness = 2,
        X1 = x1 + l * scale,
        Y1 = y1 + 2,
        X2 = x1 + l * scale,
        Y2 = y1 - 2
    };
    _MainCanvas.Children.Add(valueT1);
    _MainCanvas.Children.Add(line1);
    _MainCanvas.Children.Add(line1v1);
    _MainCanvas.Children.Add(line1v2);
}


/// <summary>
/// The axes are drawn into the 3D viewport only when the 3D view is visible; otherwise nothing
/// happens.
/// </summary>
public void ShowAxis(bool ShowTPNames)
{
    if (_Is3DVisible)
        GeoUtils3D.ShowAxis(_VPCanvas, _MainViewport, _Visualization, ShowTPNames);
}

/// <summary>
/// Writes the same two files as ExportData. Prepare the model before reading the lists, because the
/// CSV rows come from ElementList, NodeList and ApproxyList.
/// </summary>
public void VExportData(string pFileName)
{
    _Visualization.PrepareModelForExp();
    // The names come from pFileName without its extension. For example, dir\run.csv becomes
    // dir\run_elements.csv and dir\run_nodes.csv.
    string fe = System.IO.Path.GetDirectoryName(pFileName) + "\\" +
        System.IO.Path.GetFileNameWithoutExtension(pFileName) + "_elements.csv";
    string fn = System.IO.Path.GetDirectoryName(pFileName) + "\\" +
        System.IO.Path.GetFileNameWithoutExtension(pFileName) + "_nodes.csv";
    // File.Delete does nothing when the file does not exist. Deleting first means the append-mode
    // writers below start from an empty file.
    System.IO.File.Delete(fe);
    System.IO.File.Delete(fn);
    // Code page 1251 is the Windows Cyrillic encoding. Semicolons separate fields, so
    // culture-dependent decimal commas from ToString stay inside one field.
    System.IO.StreamWriter f = new System.IO.StreamWriter(fe, true, System.Text.Encoding.GetEncoding(1251));
    string s = "";
    // Each value column is named after the nm of an approximation's SrcDataType, and entries
    // without one are left out. Each name already ends with ";".
    foreach (ApproxyInfo appinf in _Visualization.ApproxyList)
    {
        if (appinf.SrcDataType != null)
            s = s + appinf.SrcDataType.nm + ";";
    }

    string s1, s2;
    s1 = "";
    int i = 1;
    // The node-column headers are counted from the first element only. For 4 nodes they are node1
    // number … node4 number. With no elements, the header has no node columns.
    if (_Visualization.ElementList.Count > 0)
        foreach (int ni in _Visualization.ElementList[0].nodeNums)
        {
            if (s1 == "")
                s1 = "node" + i.ToString() + " number";
            else
                s1 = s1 + ";node" + i.ToString() + " number";
            i++;
        }
    // Example header: element number;x;y;z;A;B;node1 number;node2 number;node3 number;node4
    // number.
    f.WriteLine("element number;x;y;z;" + s + s1);

    foreach (ElementInfo ei in _Visualization.ElementList)
    {
        s2 = "";
        s1 = "";
        // Values are written in the order of ei.values. They match the header only when that order
        // and count follow the non-null SrcDataType entries in ApproxyList. Example row:
        // 7;1.5;0;2;0.3;0.4;10;11;12;13.
        foreach (ValueInfo vi in ei.values)
        {
            s2 = s2 + vi.Value.ToString() + ";";
        }
        foreach (int ni in ei.nodeNums)
        {
            if (s1 == "")
                s1 = ni.ToString();
            else
                s1 = s1 + ";" + ni.ToString();
            i++;
        }
        f.WriteLine(ei.num.ToString() + ";" + ei.x.ToString() + ";" + ei.y.ToString() + ";" +
            ei.z.ToString() + ";" + s2 + s1);
    }
    f.Close();


    // The elements file is closed before f is reused for the nodes file. The nodes file holds only
    // numbers and coordinates, with no result values.
    f = new System.IO.StreamWriter(fn, true, System.Text.Encoding.GetEncoding(1251));
    f.WriteLine("node number;x;y;z");

    foreach (NodeInfo ni in _Visualization.NodeList)
    {
        f.WriteLine(ni.num.ToString() + ";" + ni.X.ToString() + ";" + ni.Y.ToString() + ";" +
            ni.Z.ToString());
    }
    f.Close();
}

public void VExportData2D(string pFileName)
{
    
    // In the 2D export this file is opened without append mode, so a second export to the same
    // name replaces the old file.
    _Visualization.PrepareModelForExp2D(false);
    
    // The 2D export has no elements file, only the nodes file named from pFileName, with
    // _nodes.csv replacing the extension.
    string fn = System.IO.Path.GetDirectoryName(pFileName) + "\\" +
        System.IO.Path.GetFileNameWithoutExtension(pFileName) + "_nodes.csv";
    System.IO.StreamWriter f = 
        new System.IO.StreamWriter(fn, false, System.Text.Encoding.GetEncoding(1251));
    string s = "";
    foreach (ApproxyInfo appinf in _Visualization.ApproxyList)
    {
        if (appinf.SrcDataType != null)
            s = s + appinf.SrcDataType.nm + ";";
    }
    // S and H are the two 2D coordinates. Because the value names end in ";", the header ends with
    // a trailing separator when any names exist.
    f.WriteLine("node number;S;H;" + s);

    string s1;
    foreach (NodeInfo ni in _Visualization.NodeList)
    {
        s1 = "";
        foreach (ValueInfo vi in ni.values)
        {
            s1 = s1 + vi.Value.ToString() + ";";
        }
        // S is taken from X and H from Z, so Y is not written. Each value is followed by ";",
        // giving rows such as 12;3.5;-1.2;0.04;.
        f.WriteLine(ni.num.ToString() + ";" + ni.X.ToString() + ";" 
            + ni.Z.ToString() + ";" + s1);
    }
    f.Close();
}

/// <summary>
/// Produces the same elements and nodes files, in the same layout, as VExportData.
/// </summary>
public void ExportData(string pFileName)
{
    _Visualization.PrepareModelForExp();
    string fe = System.IO.Path.GetDirectoryName(pFileName) + "\\" +
        System.IO.Path.GetFileNameWithoutExtension(pFileName) + "_elements.csv";
    string fn = System.IO.Path.GetDirectoryName(pFileName) + "\\" +
        System.IO.Path.GetFileNameWithoutExtension(pFileName) + "_nodes.csv";
    System.IO.File.Delete(fe);
    System.IO.File.Delete(fn);
    System.IO.StreamWriter f = new System.IO.StreamWriter(fe, true, System.Text.Encoding.GetEncoding(1251));
    string s = "";
    foreach (ApproxyInfo appinf in _Visualization.ApproxyList)
    {
        if (appinf.SrcDataType != null)
            s = s + appinf.SrcDataType.nm + ";";
    }

    string s1, s2;
    s1 = "";
    int i = 1;
    if (_Visualization.ElementList.Count > 0)
        foreach (int ni in _Visualization.ElementList[0].nodeNums)
        {
            if (s1 == "")
                s1 = "node" + i.ToString() + " number";
            else
                s1 = s1 + ";node" + i.ToString() + " number";
            i++;
        }
    f.WriteLine("element number;x;y;z;" + s + s1);

    foreach (ElementInfo ei in _Visualization.ElementList)
    {
        s2 = "";
        s1 = "";
        foreach (ValueInfo vi in ei.values)
        {
            s2 = s2 + vi.Value.ToString() + ";";
        }
        foreach (int ni in ei.nodeNums)
        {
            if (s1 == "")
                s1 = ni.ToString();
            else
                s1 = s1 + ";" + ni.ToString();
            i++;
        }
        f.WriteLine(ei.num.ToString() + ";" + ei.x.ToString() + ";" + ei.y.ToString() + ";" +
            ei.z.ToString() + ";" + s2 + s1);
    }
    f.Close();


    f = new System.IO.StreamWriter(fn, true, System.Text.Encoding.GetEncoding(1251));
    f.WriteLine("node number;x;y;z");

    foreach (NodeInfo ni in _Visualization.NodeList)
    {
        f.WriteLine(ni.num.ToString() + ";" + ni.X.ToString() + ";" + ni.Y.ToString() + ";" +
            ni.Z.ToString());
    }
    f.Close();
}

/// <summary>
/// Produces the same single nodes file as VExportData2D, replacing any existing file because append
/// is false.
/// </summary>
public void ExportData2D(string pFileName)
{
    _Visualization.PrepareModelForExp2D(false);

    string fn = System.IO.Path.GetDirectoryName(pFileName) + "\\" +
        System.IO.Path.GetFileNameWithoutExtension(pFileName) + "_nodes.csv";
    System.IO.StreamWriter f =
        new System.IO.StreamWriter(fn, false, System.Text.Encoding.GetEncoding(1251));
    string s = "";
    foreach (ApproxyInfo appinf in _Visualization.ApproxyList)
    {
        if (appinf.SrcDataType != null)
            s = s + appinf.SrcDataType.nm + ";";
    }
    f.WriteLine("node number;S;H;" + s);

    string s1;
    foreach (NodeInfo ni in _Visualization.NodeList)
    {
        s1 = "";
        foreach (ValueInfo vi in ni.values)
        {
            s1 = s1 + vi.Value.ToString() + ";";
        }
        f.WriteLine(ni.num.ToString() + ";" + ni.X.ToString() + ";"
            + ni.Z.ToString() + ";" + s1);
    }
    f.Close();
}
}
}
