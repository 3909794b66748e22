/*
 * Draws a site plan on a WPF canvas and turns mouse actions on it into edits of the current
 * project: building contours, slopes, height marks, test places, and the section and model-bound
 * graphics held by the PlanItems field. update_plan rebuilds the whole picture. add_buildings and
 * remove_buildings only add or take away the project objects' own shapes, so editing methods
 * usually call remove_buildings, change the data, then call add_buildings. Coordinates converts
 * between plan and canvas values in both directions: "L" is built from plan values and read
 * through CanvX/CanvY, and "C" is built from canvas values and read through PlanX/PlanY. Transient
 * state lives on App.mainWnd and is shared with the main window: the selected and hovered objects,
 * hover frames, the drag start, the ruler point and the shared move label.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using dorvatra.models;

namespace dorvatra.common
{
  /// <summary>
  /// Canvas subclass whose children are managed by the methods below. update_plan clears Children,
  /// so anything added elsewhere disappears on the next full redraw.
  /// </summary>
  public class PlanCanvas : Canvas
  {
    #region Классы для графических объектов на плане
    /// <summary>
    /// Holds the section and calculation-model graphics. The canvas forwards clicks, moves and
    /// double-clicks to it and passes itself, so it can add and remove its own shapes.
    /// </summary>
    graphmodels.PlanItems PlanItems = new graphmodels.PlanItems();
    #endregion

    /// <summary>
    /// Конструктор
    /// </summary>
    public PlanCanvas()
    {
    }

    #region Прорисовка плана
    /// <summary>
    /// Прорисовка плана
    /// </summary>
    public void update_plan(Projects prj = null)
    {
      // With no argument the global project is drawn, which is why callers pass null after edits.
      if (prj == null)
        prj = App.prj;

      // Удаляем все элементы с плана
      Children.Clear();

      // Устанавливаем растровую подложку
      foreach (Rasterimg img in prj.Rasterimgs)
      {
        // Raster entries without a loaded image are skipped. No ZIndex is set on them here, so the
        // grid, cross and label shapes below, which use ZIndex 1002 and 1003, draw above them.
        if (img.img != null)
          Children.Add(img.img);
      }

      // Обновляем данные поверхности
      prj.PrjSurface.Update();

      // Линии сетки
      if (App.ShowSurfaceGrid)
      {
        // Runs after the surface Update above so the face list is current. Each triangle of the
        // surface becomes one filled polygon.
        foreach (TINFace face in prj.PrjSurface.TINFaceList)
        {
          // The opacity of the black fill grows with the face Angle: alpha = round(Angle / 90 *
          // 200). An Angle of 45 gives 100 and 90 gives 200, so steeper faces look darker while
          // the light grey outline stays the same.
          byte alfa = byte.Parse(Math.Round(face.Angle / 90 * 200).ToString());
          System.Windows.Media.Color color = System.Windows.Media.Color.FromArgb(alfa, 0, 0, 0);

          System.Windows.Shapes.Polygon pol = new System.Windows.Shapes.Polygon()
          {
            Stroke = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.LightGray),
            Fill = new System.Windows.Media.SolidColorBrush(color),
            StrokeThickness = 1
          };

          // Each triangle corner goes through the plan-to-canvas conversion ("L" mode, read via
          // CanvX/CanvY), the same conversion used for every stored plan value in this class.
          models.Coordinates coord1 = new models.Coordinates(face.X1, face.Y1, "L");
          pol.Points.Add(new System.Windows.Point(coord1.CanvX, coord1.CanvY));

          models.Coordinates coord2 = new models.Coordinates(face.X2, face.Y2, "L");
          pol.Points.Add(new System.Windows.Point(coord2.CanvX, coord2.CanvY));

          models.Coordinates coord3 = new models.Coordinates(face.X3, face.Y3, "L");
          pol.Points.Add(new System.Windows.Point(coord3.CanvX, coord3.CanvY));

          // ZIndex 1003 is the top layer used in this class, shared with the origin cross and the
          // move and info labels.
          pol.SetValue(Panel.ZIndexProperty, 1003);

          Children.Add(pol);
        }
      }

      // Нулевая точка проекта
      models.Coordinates PrjCoord = new models.Coordinates(0, 0, "L");
      // The project origin (plan point 0,0) is marked with a cross. Each arm reaches 40/3 ≈ 13.33
      // canvas units either side of its canvas point.
      System.Windows.Shapes.Line l1 = new System.Windows.Shapes.Line();
      l1.Stroke = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black);
      l1.X1 = PrjCoord.CanvX;
      l1.X2 = PrjCoord.CanvX;
      l1.Y1 = PrjCoord.CanvY - 40.0 / 3;
      l1.Y2 = PrjCoord.CanvY + 40.0 / 3;
      l1.SetValue(Panel.ZIndexProperty, 1003);

      System.Windows.Shapes.Line l2 = new System.Windows.Shapes.Line();
      l2.Stroke = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black);
      l2.X1 = PrjCoord.CanvX + 40.0 / 3;
      l2.X2 = PrjCoord.CanvX - 40.0 / 3;
      l2.Y1 = PrjCoord.CanvY;
      l2.Y2 = PrjCoord.CanvY;
      l2.SetValue(Panel.ZIndexProperty, 1003);

      // The label sits 20 to the right of and 2 below the cross centre, one ZIndex step under the
      // lines, and shows the origin's GetLatLong text.
      System.Windows.Controls.TextBlock tb = new System.Windows.Controls.TextBlock();
      tb.SetValue(Canvas.TopProperty, PrjCoord.CanvY + 2);
      tb.SetValue(Canvas.LeftProperty, PrjCoord.CanvX + 20);
      tb.SetValue(Panel.ZIndexProperty, 1002);
      tb.Text = PrjCoord.GetLatLong;

      Children.Add(l1);
      Children.Add(l2);
      Children.Add(tb);

      // Графика плана
      PlanItems.Update();
      // Plan graphics are refreshed and placed on this canvas before the project objects, which
      // add_buildings appends last.
      PlanItems.AddToCanvas(this);

      // Объекты
      add_buildings(prj);
    }

    /// <summary>
    /// Добавление объектов на план
    /// </summary>
    public void add_buildings(Projects prj = null)
    {
      // Same null fallback as update_plan.
      if (prj == null)
        prj = App.prj;

      // Adds the shapes each object already holds instead of building new ones. The same instances
      // must therefore be taken off with remove_buildings before this runs again, since WPF
      // refuses to add an element that already has a parent.
      foreach (Building bld in prj.Buildings)
      {
        if (prj == null)
          prj = App.prj;

        // Линии здания
        foreach (BuildingPlan BPlan in bld.Lines)
          Children.Add(BPlan.PlanLine);

        // Выработки
        if (bld.TestPlaces != null)
          foreach (TestPlace TP in bld.TestPlaces)
          {
            // Each test place adds its marker and label, plus its two extra lines only when both
            // of them exist.
            Children.Add(TP.marker);
            Children.Add(TP.tb);
            if (TP.l1 != null && TP.l2 != null)
            {
              Children.Add(TP.l1);
              Children.Add(TP.l2);
            }
          }

        // Отметки высот
        if (bld.Relief != null)
          foreach (BuildingRelief BRel in bld.Relief)
          {
            // Each height mark adds its marker and its text.
            Children.Add(BRel.Marker);
            Children.Add(BRel.TB);
          }
      }
    }

    /// <summary>
    /// Удаление угла
    /// </summary>
    public void DelCorner(double x, double y)
    {
      // The corner comes from CornerId and CornerId2, which SelMouseMove stored from
      // GetPlanCorner. CornerId is the line that starts at the corner and CornerId2 the line that
      // ends there, as CornerMove shows.
      Building bld = App.prj.GetBuilding(App.mainWnd.SelectedBuilding);

      BuildingPlan DelCorn = null;
      BuildingPlan NextCorn = null;

      foreach (BuildingPlan BPlan in bld.Lines)
      {
        if (BPlan.id == App.mainWnd.CornerId)
          DelCorn = BPlan;
        if (BPlan.id == App.mainWnd.CornerId2)
          NextCorn = BPlan;
      }

      // Both lines must be found; otherwise the data stays unchanged and only the tool button is
      // released below.
      if (DelCorn != null && NextCorn != null)
      {
        // Corner frames and object shapes come off before the data changes, so the removal acts on
        // the shapes currently on the canvas.
        DelCornerRects();
        remove_buildings();

        // Worked case: lines o→p (CornerId2) and p→q (CornerId) meet at corner p. The first
        // becomes o→q and the second is deleted, so the contour loses one vertex.
        NextCorn.x2 = DelCorn.x2;
        NextCorn.y2 = DelCorn.y2;
        NextCorn.PrepareLine();

        // The line is deleted in storage by id and dropped from the in-memory list. The shapes are
        // then re-added, the building saved, and its corner frames rebuilt for the new set of
        // vertices.
        DelCorn.Delete(DelCorn.id);
        bld.Lines.Remove(DelCorn);

        add_buildings(null);

        bld.Save(false);
        AddCornerRects(bld);
      }

      // The delete-corner tool works for one click and is released whether or not a corner was
      // removed.
      App.mainWnd.DelCornBtn.IsChecked = false;
    }

    /// <summary>
    /// Удалить выделение углов
    /// </summary>
    public void DelCornerRects()
    {
      // CornerFrames belongs to the main window and is filled by AddCornerRects. The plan-graphic
      // corner handles are cleared through PlanItems in the same call, so both kinds of handle go
      // together.
      if (App.mainWnd.CornerFrames != null)
      {
        foreach (System.Windows.Shapes.Rectangle rect in App.mainWnd.CornerFrames)
          Children.Remove(rect);
      }

      PlanItems.RemovePlanItemsCorners(this);
    }

    /// <summary>
    /// Выделить углы
    /// </summary>
    public void AddCornerRects(Building bld)
    {
      // Replaces the stored frame list with a fresh one from the building. DelCornerRects must run
      // first, or the old frames stay on the canvas with no reference left to remove them.
      App.mainWnd.CornerFrames = bld.GetCornerFrames();
      foreach (System.Windows.Shapes.Rectangle rect in App.mainWnd.CornerFrames)
        Children.Add(rect);
    }

    /// <summary>
    /// Удаление объектов
    /// </summary>
    public void remove_buildings()
    {
      // Mirror of add_buildings over every building in the project. Test places and height marks
      // are removed here only for buildings whose Lines list is not null.
      foreach (Building bld in App.prj.Buildings)
      {
        if (bld.Lines != null)
        {
          foreach (BuildingPlan BPlan in bld.Lines)
            Children.Remove(BPlan.PlanLine);

          if (bld.TestPlaces != null)
            foreach (TestPlace TP in bld.TestPlaces)
            {
              Children.Remove(TP.marker);
              Children.Remove(TP.tb);
              if (TP.l1 != null && TP.l2 != null)
              {
                Children.Remove(TP.l1);
                Children.Remove(TP.l2);
              }
            }

          if (bld.Relief != null)
            foreach (BuildingRelief BRel in bld.Relief)
            {
              Children.Remove(BRel.Marker);
              Children.Remove(BRel.TB);
            }
        }
      }
    }

    /// <summary>
    /// Добавление угла к существующему отрезку
    /// </summary>
    public void AddNewCorner(double x, double y)
    {
      // minDist starts at 10000, so a line is picked only if it is closer than that. Otherwise x1
      // through y2 stay 0.
      double x1 = 0, y1 = 0, x2 = 0, y2 = 0, minDist = 10000;
      int linenum = 0;
      BuildingPlan selectedBldPlan = null;

      // Определяем, на какой линии находится указанная точка
      Building bld = App.prj.GetBuilding(App.mainWnd.SelectedBuilding);
      if (bld.Lines != null)
        foreach (BuildingPlan BPlan in bld.Lines)
        {
          // linenum ends as the highest line number, so the new line is given the next number
          // before ReorderLines runs.
          if (linenum <= BPlan.linenum)
            linenum = BPlan.linenum;

          // Distance from the clicked point to each segment. The nearest segment wins, and on
          // equal distances the earlier line is kept.
          double curdist = GeoUtils.PointToLineDist(x, y, BPlan.x1, BPlan.y1, BPlan.x2, BPlan.y2);
          if (curdist < minDist)
          {
            minDist = curdist;
            x1 = BPlan.x1; y1 = BPlan.y1; x2 = BPlan.x2; y2 = BPlan.y2;
            selectedBldPlan = BPlan;
          }
        }

      // Добавляем новую линию
      if (x1 != 0 && x2 != 0)
      {
        // The contour is left unchanged when the chosen line's x1 or x2 is 0, which also covers
        // the case where no line was picked.
        DelCornerRects();

        // The nearest line p→q is split at the click c. A new line c→q is created here and the old
        // line becomes p→c below. Example: p=(10,10), q=(30,10), c=(20,12) gives (10,10)→(20,12)
        // and (20,12)→(30,10).
        BuildingPlan bp = new BuildingPlan(x, y, x2, y2, linenum + 1, bld.id);

        // Shapes come off before PrepareLine rebuilds the old line from its new end point.
        remove_buildings();

        if (selectedBldPlan != null)
        {
          selectedBldPlan.x2 = x;
          selectedBldPlan.y2 = y;
          selectedBldPlan.PrepareLine();
        }

        if (bld.Lines == null)
          bld.Lines = new List<BuildingPlan>();
        bld.Lines.Add(bp);
        // ReorderLines runs after the new line is appended with its provisional number, one past
        // the highest.
        bld.ReorderLines();
        add_buildings(null);

        bld.Save(false);
        AddCornerRects(bld);

        // The add-corner tool is released only when a corner was added. A click that finds no
        // usable line leaves it on.
        App.mainWnd.AddCornBtn.IsChecked = false;
      }
    }

    /// <summary>
    /// Добавить угол к текущему контуру
    /// </summary>
    public void AddCorner(double x, double y, bool correctAngle90)
    {
      // Zero serves as "no point" for these values. A line is added only when both curX and curY
      // end up non-zero.
      double prevX = 0, prevY = 0, curX = 0, curY = 0, bPrevX = 0, bPrevY = 0;
      int linenum = 0;

      // With no building selected, the click creates and stores a new building at X = Y = 0, takes
      // its embedment from the surface height under the click, and selects it. GetBuilding below
      // then finds it.
      if (App.mainWnd.SelectedBuilding == 0)
      {
        // Новое здание/сооружение
        Building newbld = new Building(ObjTypes.Building);
        newbld.nm = "New building";
        newbld.link_projects = App.prj.id;
        newbld.X = 0;
        newbld.Y = 0;
        newbld.embedment = App.prj.PrjSurface.GetHeight(x, y);
        newbld.Create();
        App.prj.Buildings.Add(newbld);
        App.mainWnd.SelectedBuilding = newbld.id;
      }

      Building bld = App.prj.GetBuilding(App.mainWnd.SelectedBuilding);

      // Определяем, являются ли указанные точки последними в контуре
      if (bld.Lines != null && bld.Lines.Count > 0)
      {
        // The line with the highest linenum counts as the last one drawn; on equal numbers the
        // later line in the list wins because of <=. Its end becomes the start of the new line,
        // and its start is kept for the angle test.
        foreach (BuildingPlan BPlan in bld.Lines)
        {
          if (linenum <= BPlan.linenum)
          {
            linenum = BPlan.linenum;
            prevX = BPlan.x2;
            prevY = BPlan.y2;
            curX = x;
            curY = y;
            bPrevX = BPlan.x1;
            bPrevY = BPlan.y1;
          }
        }

        // Angle at the previous end point between the last line and the proposed one. It is
        // compared with 90 degrees below, so snapping applies only between 80 and 100.
        double ang = GeoUtils.GetLinesAngle(bPrevX, bPrevY, prevX, prevY, curX, curY);

        // Корректировка углов прямоугольника
        if (Math.Abs(ang - 90) < 10 && correctAngle90)
        {
          // Snapping keeps the proposed length L but sets the direction exactly 90 degrees from
          // a1, the direction from the previous end back along the last line. Example: a1 = 180
          // and a2 = 95 give a = -85, so pm90 = -90 and the new point lies L away in direction 90.
          double L = GeoUtils.PointToPointDist(prevX, prevY, curX, curY);
          double a1 = GeoUtils.GetLinesAngle(prevX, prevY, bPrevX, bPrevY);
          double a2 = GeoUtils.GetLinesAngle(prevX, prevY, curX, curY);
          double a = a2 - a1;
          double pm90;
          // Differences in (-180,0) or (180,360) get -90. Every other value, including exactly 0
          // and 180, gets +90.
          if ((a < 0 && a > -180) || (a > 180 && a < 360))
            pm90 = -90;
          else
            pm90 = 90;

          GeoUtils.GetX2Y2ByAng(prevX, prevY, L, a1 + pm90, out curX, out curY);
        }
      }
      else
      {
        // Если первая линия
        if (bld.X != 0 && bld.Y != 0)
        {
          // For the first line, the start is the building's stored X/Y. A zero on either axis
          // counts as unset, so that click only records the start and adds no line.
          prevX = bld.X;
          prevY = bld.Y;
          curX = x;
          curY = y;
        }
        else
        {
          bld.X = x;
          bld.Y = y;
        }
      }

      // Добавляем новую линию
      if (curX != 0 && curY != 0)
      {
        // The new line number is one past the highest, so the last-line search above finds this
        // line on the next click.
        BuildingPlan bp = new BuildingPlan(prevX, prevY, curX, curY, linenum + 1, bld.id);

        // Shapes are taken off and re-added so the new line appears. No saving happens here;
        // Action and DblClick save when the contour is finished.
        remove_buildings();

        if (bld.Lines == null)
          bld.Lines = new List<BuildingPlan>();
        bld.Lines.Add(bp);
        add_buildings(null);
      }
    }

    /// <summary>
    /// Создание линии откоса
    /// </summary>
    public void AddSlopeHM(double x, double y)
    {
      // Creates and stores a new slope on first use. Later clicks then attach their height marks
      // to that slope while it stays selected.
      if (App.mainWnd.SelectedBuilding == 0)
      {
        // Новый откос
        Building bld = new Building(ObjTypes.Slope);
        bld.nm = "New slope";
        bld.link_projects = App.prj.id;
        bld.X = 0;
        bld.Y = 0;
        bld.Create();
        App.prj.Buildings.Add(bld);
        App.mainWnd.SelectedBuilding = bld.id;
      }

      Building SelectedBuilding = App.prj.GetBuilding(App.mainWnd.SelectedBuilding);
      // Passing the object skips the nearest-object search in AddHeightMark.
      AddHeightMark(x, y, SelectedBuilding);
    }
    /// <summary>
    /// Показать линию между 2-мя точками
    /// </summary>
    public void ShowLine(double x, double y)
    {
      // Rubber-band preview while a contour is drawn. It uses the same start-point rules as
      // AddCorner, including recording the start on the building when none is set, but does no
      // angle snapping and adds no lines.
      if (App.mainWnd.SelectedBuilding != 0)
      {
        double prevX = 0, prevY = 0, curX = 0, curY = 0;
        int linenum = 0;

        // Определяем, являются ли указанные точки последними в контуре
        Building bld = App.prj.GetBuilding(App.mainWnd.SelectedBuilding);
        if (bld.Lines != null && bld.Lines.Count > 0)
          foreach (BuildingPlan BPlan in bld.Lines)
          {
            if (linenum <= BPlan.linenum)
            {
              linenum = BPlan.linenum;
              prevX = BPlan.x2;
              prevY = BPlan.y2;
              curX = x;
              curY = y;
            }
          }
        else
        {
          // Если первая линия
          if (bld.X != 0 && bld.Y != 0)
          {
            prevX = bld.X;
            prevY = bld.Y;
            curX = x;
            curY = y;
          }
          else
          {
            bld.X = x;
            bld.Y = y;
          }

        }

        // Добавляем вспомогательную линию
        if (curX != 0 && curY != 0)
        {
          // The preview line and its label are created once and kept on the main window, so later
          // moves only reposition them. Action and DblClick remove them and null the fields when
          // drawing ends.
          if (App.mainWnd.BldLine == null)
          {
            App.mainWnd.BldLine = new System.Windows.Shapes.Line();
            App.mainWnd.BldLine.Stroke = System.Windows.Media.Brushes.Black;
            App.mainWnd.BldLine.StrokeThickness = App.LineThickness;
            App.mainWnd.BldLine.SetValue(Panel.ZIndexProperty, 1000);
            Children.Add(App.mainWnd.BldLine);
          }

          if (App.mainWnd.moveTb == null)
          {
            App.mainWnd.moveTb = new System.Windows.Controls.TextBlock();
            App.mainWnd.moveTb.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
            App.mainWnd.PlanCanvas.Children.Add(App.mainWnd.moveTb);
          }

          models.Coordinates PC1 = new models.Coordinates(prevX, prevY, "L");
          models.Coordinates PC2 = new models.Coordinates(curX, curY, "L");

          App.mainWnd.BldLine.X1 = PC1.CanvX;
          App.mainWnd.BldLine.Y1 = PC1.CanvY;
          App.mainWnd.BldLine.X2 = PC2.CanvX;
          App.mainWnd.BldLine.Y2 = PC2.CanvY;
          App.mainWnd.moveTb.SetValue(Canvas.TopProperty, PC2.CanvY);
          App.mainWnd.moveTb.SetValue(Canvas.LeftProperty, PC2.CanvX + 30);
          App.mainWnd.moveTb.SetValue(Panel.ZIndexProperty, 1003);
          // The label shows the end point and the length rounded to two decimals (12.3456 becomes
          // 12.35), followed by the localized unit text.
          App.mainWnd.moveTb.Text = PC2.ToString() + "\n" + App.Dict.GetValue("LBL_LINELEN") + " : " + Math.Round(GeoUtils.PointToPointDist(prevX, prevY, curX, curY), 2) + App.Dict.GetValue("UNT_M");
        }
      }
    }

    /// <summary>
    /// Размер холста по растровым подложкам
    /// </summary>
    public System.Windows.Size GetCanvSize()
    {
      // Returns 0×0 when there are no raster images. Otherwise it returns the bounding box of all
      // rasters in canvas units.
      System.Windows.Size Size = new System.Windows.Size(0, 0);

      if (App.prj.Rasterimgs.Count > 0)
      {
        // The first raster seeds the bounds. The loop includes it again, which leaves the result
        // unchanged.
        models.Coordinates coord = new models.Coordinates(App.prj.Rasterimgs[0].x, App.prj.Rasterimgs[0].y, "L");

        double minx = coord.CanvX;
        // Each raster spans rightward from its canvas point by ActualWidth × imgscale and upward
        // by ActualHeight × imgscale. Example: point (100, 500), width 200, height 100 and scale 2
        // give x 100..500 and y 300..500. ActualWidth and ActualHeight are 0 until WPF has laid
        // the image out.
        double maxx = coord.CanvX + App.prj.Rasterimgs[0].img.ActualWidth * App.prj.Rasterimgs[0].imgscale;
        double miny = coord.CanvY - App.prj.Rasterimgs[0].img.ActualHeight * App.prj.Rasterimgs[0].imgscale;
        double maxy = coord.CanvY;

        foreach (Rasterimg raster in App.prj.Rasterimgs)
        {
          coord = new models.Coordinates(raster.x, raster.y, "L");
          double x1 = coord.CanvX;
          double x2 = coord.CanvX + raster.img.ActualWidth * raster.imgscale;
          double y1 = coord.CanvY - raster.img.ActualHeight * raster.imgscale;
          double y2 = coord.CanvY;

          if (x1 < minx)
            minx = x1;
          if (x2 > maxx)
            maxx = x2;
          if (y1 < miny)
            miny = y1;
          if (y2 > maxy)
            maxy = y2;
        }

        // The size is the extent of the box only; where it starts on the canvas is not returned.
        Size.Width = maxx - minx;
        Size.Height = maxy - miny;
      }

      return Size;
    }

    /// <summary>
    /// Выводим информацию о выработки
    /// </summary>
    public void ShowTPInfo(double x, double y)
    {
      // x and y are canvas values converted to plan ("C" mode) for the lookup, while the tooltip
      // is positioned with the raw canvas values.
      models.Coordinates coord = new models.Coordinates(x, y, "C");
      TestPlace tp = App.prj.GetTestPlace(coord.PlanX, coord.PlanY);

      if (tp != null)
      {
        // The tooltip is created once and reused. When no test place is under the point it is
        // removed and the field cleared, so the next hit creates a new one.
        if (App.mainWnd.TPInfo == null)
        {
          App.mainWnd.TPInfo = new System.Windows.Controls.TextBlock();
          App.mainWnd.TPInfo.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
          App.mainWnd.PlanCanvas.Children.Add(App.mainWnd.TPInfo);
        }

        App.mainWnd.TPInfo.SetValue(Canvas.TopProperty, y);
        App.mainWnd.TPInfo.SetValue(Canvas.LeftProperty, x + 30);
        App.mainWnd.TPInfo.SetValue(Panel.ZIndexProperty, 1003);
        // One line per field in fixed order, with the localized method label before the equipment
        // name.
        App.mainWnd.TPInfo.Text =
          tp.stesttype + "\n"
          + tp.nm + "\n"
          + tp.testdate + "\n"
          + tp.testdepthtxt + "\n"
          + tp.gwtfound + "\n"
          + tp.inreport + "\n"
          + App.Dict.GetValue("TPI_METHOD") + " " + tp.equipnm;
      }
      else
      {
        App.mainWnd.PlanCanvas.Children.Remove(App.mainWnd.TPInfo);
        App.mainWnd.TPInfo = null;
      }
    }


    /// <summary>
    /// Добавляем точку выработки
    /// </summary>
    public TestPlace AddTestPlace(double x, double y, bool isVirtual = false)
    {
      // The new test place is attached to the object nearest the click. With no object at all,
      // nothing is created and null is returned.
      Building bld = App.prj.GetClosestBuilding(x, y);
      if (bld != null)
      {
        // Existing shapes come off first, because add_buildings below adds them all again and WPF
        // rejects an element that is already a child.
        remove_buildings();

        TestPlace TP = new TestPlace();

        bld.TestPlaces.Add(TP);
        TP.link_buildings = bld.id;
        TP.x = x;
        TP.y = y;
        // Height comes from the surface under the click. Create runs before PrepareTP, and
        // isVirtual is set only after both.
        TP.z = App.prj.PrjSurface.GetHeight(x, y);
        TP.color = "255|255|255|255";
        TP.nm = "New test place";
        TP.Create();
        TP.PrepareTP();

        // A virtual test place copies the equipment and test-type links from the nearest test
        // place, then the import dialog edits it. With no source, a message is shown and the
        // virtual place keeps its defaults.
        if (isVirtual)
        {
          TP.isVirtual = true;
          TestPlace sourceTp = App.prj.GetClosestTestPlace(x, y);
          if (sourceTp != null)
          {
            Test sourceTest = sourceTp.GetTest();
            Test vTest = TP.GetTest();
            vTest.link_equipment = sourceTest.link_equipment;
            vTest.link_testtypes = sourceTest.link_testtypes;

            var wnd = new forms.ImportVirtualData_Form(TP);
            wnd.ShowDialog();
          }
          else
            System.Windows.MessageBox.Show(App.Dict.GetValue("MSG_NO_TESTPLACES", "Нет данных для виртуальной выработки"));

          App.mainWnd.VrtTpBtn.IsChecked = false;
        }

        // update_plan below clears and redraws everything, including the new test place, after
        // add_buildings has put the objects back.
        add_buildings(null);

        App.mainWnd.TpBtn.IsChecked = false;

        update_plan(null);

        return TP;
      }
      else
        return null;
    }

    /// <summary>
    /// Добавляем отметку высоты
    /// </summary>
    public void AddHeightMark(double pX, double pY, Building pbld = null)
    {
      // Ищем, к какому объекту относится откоса
      double dist = 0;
      // dist stays 0 when an object is passed in, so the limit of 20 below applies only to the
      // result of the nearest-object search.
      bool newbld = false;
      Building bld;
      if (pbld != null)
        bld = pbld;
      else
        bld = App.prj.GetClosestBuilding(pX, pY, out dist);

      // A click farther than 20 from every object, or with no object at all, starts a new slope at
      // the click point. That slope joins the project only if the dialog is confirmed.
      if (bld == null || dist > 20)
      {
        // Новый откос
        bld = new Building(ObjTypes.Slope);
        bld.X = pX;
        bld.Y = pY;
        bld.nm = "New slope";
        bld.link_projects = App.prj.id;
        newbld = true;
      }

      // The mark starts with id 0 and the surface height under the point. The dialog edits it
      // through the view model, and MustSave decides whether it is kept.
      BuildingRelief br = new BuildingRelief(0, pX, pY, App.prj.PrjSurface.GetHeight(pX, pY), "", bld.id);
      forms.AddHeightMark_ViewModel vm = new forms.AddHeightMark_ViewModel(br, true);
      forms.AddHeightMark_Form dlg = new forms.AddHeightMark_Form()
      {
        DataContext = vm
      };
      dlg.ShowDialog();

      if (vm.MustSave)
      {
        bld.Relief.Add(br);
        if (newbld)
          App.prj.Buildings.Add(bld);
        bld.Save(false);
      }

      // The plan is redrawn and the tool released whether the dialog was confirmed or cancelled.
      update_plan(null);

      App.mainWnd.HtsBtn.IsChecked = false;
    }

    /// <summary>
    /// Создание/открытие формы создания выработок по линии
    /// </summary>
    public void AddTestPlaces(double x, double y)
    {
      // Acts only when the click hits an object. Its shapes stay off the canvas while the modal
      // dialog runs and are put back afterwards, so any test places the dialog added get drawn.
      Building bld = App.prj.GetBuilding(x, y);
      if (bld != null)
      {
        forms.Settlements_AddTestPlaces_Form TpWindow = new forms.Settlements_AddTestPlaces_Form(bld);
        remove_buildings();
        TpWindow.ShowDialog();
        add_buildings(null);

        App.mainWnd.AddTpBtn.IsChecked = false;
      }
    }

    /// <summary>
    /// Удаление объекта на плане
    /// </summary>
    public void DelBuildings()
    {
      // Either a selected object or a selected plan graphic enables deletion. One confirmation
      // covers both, so both are removed when both are selected.
      if (App.mainWnd.SelectedBuilding > 0 || PlanItems.SelectedItem != null)
      {
        if (MessageBox.Show(App.Dict.GetValue(Define.DLG_CONFIRM), App.Dict.GetValue(Define.LBL_DELETE), MessageBoxButton.YesNo) == MessageBoxResult.Yes)
        {
          if (App.mainWnd.SelectedBuilding > 0)
          {
            Building bld = App.prj.GetBuilding(App.mainWnd.SelectedBuilding);
            // The object is removed from the project list before its storage delete, then
            // update_plan redraws without it.
            App.prj.Buildings.Remove(bld);
            bld.Delete(App.mainWnd.SelectedBuilding);
            update_plan(null);
          }
          if(PlanItems.SelectedItem != null)
            PlanItems.RemoveItem(this);

          App.mainWnd.SelBtn.IsChecked = false;
        }
      }
    }

    #endregion

    #region Обработка действий пользователя
    /// <summary>
    /// Общий обработчик действий пользователя
    /// </summary>
    public void Action(object sender)
    {
      // Переключатели
      System.Windows.Controls.Primitives.ToggleButton toggleBtn = sender as System.Windows.Controls.Primitives.ToggleButton;
      // Branches on the control's Name string, so a renamed button no longer matches its case.
      // Checking a tool unchecks the other tools listed in its branch.
      if (toggleBtn != null)
      {
        switch (toggleBtn.Name)
        {
          // Выделение объекта
          case "SelBtn":
            // Turning selection off clears the selected and marked object, disables the corner and
            // erase tools, removes the hover frame, and saves the plan graphics. Errors from the
            // graphics step are logged instead of propagating.
            if (!toggleBtn.IsChecked.Value)
            {
              App.mainWnd.SelectedBuilding = 0;
              App.mainWnd.AddCornBtn.IsEnabled = false;
              App.mainWnd.AddCornBtn.IsChecked = false;
              App.mainWnd.DelCornBtn.IsEnabled = false;
              App.mainWnd.DelCornBtn.IsChecked = false;
              App.mainWnd.EraseBtn.IsEnabled = false;
              App.mainWnd.MarkedBuilding = 0;
              Children.Remove(App.mainWnd.SelFrame);
              try
              {
                DelCornerRects();
                PlanItems.ResetSelected();
                PlanItems.SaveItems();
              }
              catch (Exception ex)
              {
                DBUtil.SYSTEM_Logging.ErrorLog(ex.Message);
              }
            }
            else
            {
              // Другие инструменты
              App.mainWnd.RulBtn.IsChecked = false;
              App.mainWnd.BldBtn.IsChecked = false;
              App.mainWnd.SlpBtn.IsChecked = false;
              App.mainWnd.HtsBtn.IsChecked = false;
              App.mainWnd.TpBtn.IsChecked = false;
              App.mainWnd.AddTpBtn.IsChecked = false;
              App.mainWnd.VrtTpBtn.IsChecked = false;
              App.mainWnd.AddSectBtn.IsChecked = false;
              App.mainWnd.AddModelBtn.IsChecked = false;
              App.mainWnd.AddFreeModelBtn.IsChecked = false;
            }

            break;
          // Создание здания/сооружения
          case "BldBtn":
            if (toggleBtn.IsChecked.Value)
            {
              // Другие инструменты
              App.mainWnd.RulBtn.IsChecked = false;
              App.mainWnd.SelBtn.IsChecked = false;
              App.mainWnd.TpBtn.IsChecked = false;
              App.mainWnd.AddTpBtn.IsChecked = false;
              App.mainWnd.VrtTpBtn.IsChecked = false;
              App.mainWnd.SlpBtn.IsChecked = false;
              App.mainWnd.HtsBtn.IsChecked = false;
              App.mainWnd.AddSectBtn.IsChecked = false;
              App.mainWnd.AddModelBtn.IsChecked = false;
              App.mainWnd.AddFreeModelBtn.IsChecked = false;
            }
            else
            {
              // Unchecking the building tool finishes drawing. An object with lines is saved and
              // its contour closed; one with no lines is deleted from storage and the project.
              // Then the preview line and label are removed and selection is cleared.
              Building CurBld = App.prj.GetBuilding(App.mainWnd.SelectedBuilding);
              if (CurBld != null)
              {
                if (CurBld.Lines != null && CurBld.Lines.Count > 0)
                {
                  // Закрываем контур 
                  remove_buildings();
                  CurBld.Save(false);
                  CurBld.CloseContour();
                  add_buildings(null);
                }
                else
                {
                  // Если текущее здание/сооружение не содержит контура - удаляем его
                  CurBld.Delete();
                  App.prj.Buildings.Remove(CurBld);
                }
              }

              Children.Remove(App.mainWnd.BldLine);
              App.mainWnd.BldLine = null;
              Children.Remove(App.mainWnd.moveTb);
              App.mainWnd.moveTb = null;

              App.mainWnd.SelectedBuilding = 0;
            }

            break;

          // Создание откоса
          case "SlpBtn":
            if (toggleBtn.IsChecked.Value)
            {
              // Другие инструменты
              App.mainWnd.RulBtn.IsChecked = false;
              App.mainWnd.SelBtn.IsChecked = false;
              App.mainWnd.TpBtn.IsChecked = false;
              App.mainWnd.AddTpBtn.IsChecked = false;
              App.mainWnd.VrtTpBtn.IsChecked = false;
              App.mainWnd.BldBtn.IsChecked = false;
              App.mainWnd.HtsBtn.IsChecked = false;
              App.mainWnd.AddSectBtn.IsChecked = false;
              App.mainWnd.AddModelBtn.IsChecked = false;
              App.mainWnd.AddFreeModelBtn.IsChecked = false;
            }
            else
            {
              // Same ending as the building tool, but a slope is kept whenever its Relief list
              // exists, even if that list is empty.
              Building CurBld = App.prj.GetBuilding(App.mainWnd.SelectedBuilding);
              if (CurBld != null)
              {
                if (CurBld.Relief != null)
                {
                  // Закрываем контур 
                  remove_buildings();
                  CurBld.Save(false);
                  CurBld.CloseContour();
                  add_buildings(null);
                }
                else
                {
                  // Если текущее здание/сооружение не содержит контура - удаляем его
                  CurBld.Delete();
                  App.prj.Buildings.Remove(CurBld);
                }
              }

              Children.Remove(App.mainWnd.BldLine);
              App.mainWnd.BldLine = null;
              Children.Remove(App.mainWnd.moveTb);
              App.mainWnd.moveTb = null;

              App.mainWnd.SelectedBuilding = 0;
            }

            break;

          // Создание выработки
          case "TpBtn":
            if (toggleBtn.IsChecked.Value)
            {
              // Другие инструменты
              App.mainWnd.RulBtn.IsChecked = false;
              App.mainWnd.SelBtn.IsChecked = false;
              App.mainWnd.BldBtn.IsChecked = false;
              App.mainWnd.AddTpBtn.IsChecked = false;
              App.mainWnd.VrtTpBtn.IsChecked = false;
              App.mainWnd.SlpBtn.IsChecked = false;
              App.mainWnd.HtsBtn.IsChecked = false;
            }

            break;

          // Создание отметки высоты
          case "HtsBtn":
            if (toggleBtn.IsChecked.Value)
            {
              // Другие инструменты
              App.mainWnd.RulBtn.IsChecked = false;
              App.mainWnd.SelBtn.IsChecked = false;
              App.mainWnd.BldBtn.IsChecked = false;
              App.mainWnd.AddTpBtn.IsChecked = false;
              App.mainWnd.VrtTpBtn.IsChecked = false;
              App.mainWnd.SlpBtn.IsChecked = false;
              App.mainWnd.TpBtn.IsChecked = false;
              App.mainWnd.AddSectBtn.IsChecked = false;
              App.mainWnd.AddModelBtn.IsChecked = false;
              App.mainWnd.AddFreeModelBtn.IsChecked = false;
            }

            break;

          // Создание выработок по линии
          case "AddTpBtn":
            if (toggleBtn.IsChecked.Value)
            {
              // Другие инструменты
              App.mainWnd.RulBtn.IsChecked = false;
              App.mainWnd.SelBtn.IsChecked = false;
              App.mainWnd.BldBtn.IsChecked = false;
              App.mainWnd.TpBtn.IsChecked = false;
              App.mainWnd.VrtTpBtn.IsChecked = false;
              App.mainWnd.SlpBtn.IsChecked = false;
              App.mainWnd.HtsBtn.IsChecked = false;
              App.mainWnd.AddSectBtn.IsChecked = false;
              App.mainWnd.AddModelBtn.IsChecked = false;
              App.mainWnd.AddFreeModelBtn.IsChecked = false;
            }

            break;

          // Создание виртуальной выработки
          case "VrtTpBtn":
            if (toggleBtn.IsChecked.Value)
            {
              // Другие инструменты
              App.mainWnd.RulBtn.IsChecked = false;
              App.mainWnd.SelBtn.IsChecked = false;
              App.mainWnd.BldBtn.IsChecked = false;
              App.mainWnd.TpBtn.IsChecked = false;
              App.mainWnd.AddTpBtn.IsChecked = false;
              App.mainWnd.SlpBtn.IsChecked = false;
              App.mainWnd.HtsBtn.IsChecked = false;
              App.mainWnd.AddSectBtn.IsChecked = false;
              App.mainWnd.AddModelBtn.IsChecked = false;
              App.mainWnd.AddFreeModelBtn.IsChecked = false;
            }

            break;

          // Создание границ расчетной модели
          case "AddModelBtn":
            // Releasing the model-bounds tool drops the current plan-graphic selection, as do the
            // free-bounds and section tools below.
            if (toggleBtn.IsChecked.Value)
            {
              // Другие инструменты
              App.mainWnd.RulBtn.IsChecked = false;
              App.mainWnd.BldBtn.IsChecked = false;
              App.mainWnd.SelBtn.IsChecked = false;
              App.mainWnd.TpBtn.IsChecked = false;
              App.mainWnd.AddTpBtn.IsChecked = false;
              App.mainWnd.VrtTpBtn.IsChecked = false;
              App.mainWnd.SlpBtn.IsChecked = false;
              App.mainWnd.HtsBtn.IsChecked = false;
              App.mainWnd.AddSectBtn.IsChecked = false;
              App.mainWnd.AddFreeModelBtn.IsChecked = false;
            }
            else
              PlanItemsResetSelected();

            break;

          // Создание произвольных границ расчетной модели
          case "AddFreeModelBtn":
            if (toggleBtn.IsChecked.Value)
            {
              // Другие инструменты
              App.mainWnd.RulBtn.IsChecked = false;
              App.mainWnd.BldBtn.IsChecked = false;
              App.mainWnd.SelBtn.IsChecked = false;
              App.mainWnd.TpBtn.IsChecked = false;
              App.mainWnd.VrtTpBtn.IsChecked = false;
              App.mainWnd.AddTpBtn.IsChecked = false;
              App.mainWnd.SlpBtn.IsChecked = false;
              App.mainWnd.HtsBtn.IsChecked = false;
              App.mainWnd.AddSectBtn.IsChecked = false;
              App.mainWnd.AddModelBtn.IsChecked = false;
            }
            else
              PlanItemsResetSelected();

            break;

          // Создание разреза
          case "AddSectBtn":
            if (toggleBtn.IsChecked.Value)
            {
              // Другие инструменты
              App.mainWnd.RulBtn.IsChecked = false;
              App.mainWnd.BldBtn.IsChecked = false;
              App.mainWnd.SelBtn.IsChecked = false;
              App.mainWnd.TpBtn.IsChecked = false;
              App.mainWnd.VrtTpBtn.IsChecked = false;
              App.mainWnd.AddTpBtn.IsChecked = false;
              App.mainWnd.SlpBtn.IsChecked = false;
              App.mainWnd.HtsBtn.IsChecked = false;
              App.mainWnd.AddModelBtn.IsChecked = false;
            }
            else
              PlanItemsResetSelected();

            break;


          // Измерение расстояний
          case "RulBtn":
            // Both checking and unchecking reset the ruler's first point to 0,0, which RulerClick
            // reads as "no point yet".
            if (toggleBtn.IsChecked.Value)
            {
              // Другие инструменты
              App.mainWnd.SelBtn.IsChecked = false;
              App.mainWnd.BldBtn.IsChecked = false;
              App.mainWnd.TpBtn.IsChecked = false;
              App.mainWnd.AddTpBtn.IsChecked = false;
              App.mainWnd.VrtTpBtn.IsChecked = false;
              App.mainWnd.SlpBtn.IsChecked = false;
              App.mainWnd.HtsBtn.IsChecked = false;
              App.mainWnd.AddSectBtn.IsChecked = false;
              App.mainWnd.AddModelBtn.IsChecked = false;
              App.mainWnd.AddFreeModelBtn.IsChecked = false;

              // Обнуляем отмеченные точки
              App.mainWnd.RulerX = 0;
              App.mainWnd.RulerY = 0;
            }
            else
            {
              // Обнуляем отмеченные точки
              App.mainWnd.RulerX = 0;
              App.mainWnd.RulerY = 0;
            }
            break;
        }
      }

      // Кнопки
      System.Windows.Controls.Button btn = sender as System.Windows.Controls.Button;
      // Plain buttons are checked after toggle buttons. EraseBtn is the only one handled.
      if (btn != null)
      {
        switch (btn.Name)
        {
          // Удаление объекта
          case "EraseBtn":
            DelBuildings();
            break;
        }
      }
    }

    /// <summary>
    /// Перемещение отметки высоты
    /// </summary>
    public void HeightMarkMove(double x, double y)
    {
      // Called while the hovered height mark is dragged. The shared move label is created on first
      // use.
      if (App.mainWnd.moveTb == null)
      {
        App.mainWnd.moveTb = new System.Windows.Controls.TextBlock();
        App.mainWnd.moveTb.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
        App.mainWnd.PlanCanvas.Children.Add(App.mainWnd.moveTb);
      }

      // Удаляем рамку, если есть
      if (App.mainWnd.SelFrameHM != null)
      {
        // The hover frame would stay at the old position, so it is removed here. SaveHM adds a
        // fresh frame when the drag ends.
        Children.Remove(App.mainWnd.SelFrameHM);
        App.mainWnd.SelFrameHM = null;
      }

      // Uses CursorOnHeightMark, which SelMouseMove set during hovering. The canvas point is
      // converted to plan values before Move.
      BuildingRelief br = App.prj.GetHeightMark(App.mainWnd.CursorOnHeightMark);
      models.Coordinates mCoord = new models.Coordinates(x, y, "C");
      br.Move(mCoord.PlanX, mCoord.PlanY);

      App.mainWnd.moveTb.SetValue(Canvas.TopProperty, y + 10);
      App.mainWnd.moveTb.SetValue(Canvas.LeftProperty, x + 30);
      App.mainWnd.moveTb.SetValue(Panel.ZIndexProperty, 1003);
      App.mainWnd.moveTb.Text = mCoord.ToString();
    }

    /// <summary>
    /// Перемещение выработки
    /// </summary>
    public void TestPlaceMove(double x, double y)
    {
      // Same drag pattern as HeightMarkMove, applied to the hovered test place.
      if (App.mainWnd.moveTb == null)
      {
        App.mainWnd.moveTb = new System.Windows.Controls.TextBlock();
        App.mainWnd.moveTb.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
        App.mainWnd.PlanCanvas.Children.Add(App.mainWnd.moveTb);
      }

      // Удаляем рамку, если есть
      if (App.mainWnd.SelFrameTP != null)
      {
        Children.Remove(App.mainWnd.SelFrameTP);
        App.mainWnd.SelFrameTP = null;
      }

      // Writes the plan position straight into x and y and lets MoveTP update the shapes. SaveTP
      // stores the result.
      TestPlace tp = App.prj.GetTestPlace(App.mainWnd.CursorOnTestPlace);
      models.Coordinates tpCoord = new models.Coordinates(x, y, "C");
      tp.x = tpCoord.PlanX;
      tp.y = tpCoord.PlanY;
      tp.MoveTP();

      App.mainWnd.moveTb.SetValue(Canvas.TopProperty, y + 10);
      App.mainWnd.moveTb.SetValue(Canvas.LeftProperty, x + 30);
      App.mainWnd.moveTb.SetValue(Panel.ZIndexProperty, 1003);
      App.mainWnd.moveTb.Text = tpCoord.ToString();
    }

    /// <summary>
    /// Перемещение здания
    /// </summary>
    public void BuildingMove(double x, double y)
    {
      // Only the drawn lines move, offset by the cursor's distance from the drag start
      // StartX/StartY set in SelLeftMouseClick. Example: start (200,150) and cursor (230,140)
      // shift every line by +30, -10. SaveBld later turns the shapes back into plan values.
      Building bld = App.prj.GetBuilding(App.mainWnd.SelectedBuilding);

      foreach (BuildingPlan BPlan in bld.Lines)
      {
        models.Coordinates coord1 = new models.Coordinates(BPlan.x1, BPlan.y1, "L");
        BPlan.PlanLine.X1 = coord1.CanvX + x - App.mainWnd.StartX;
        BPlan.PlanLine.Y1 = coord1.CanvY + y - App.mainWnd.StartY;

        models.Coordinates coord2 = new models.Coordinates(BPlan.x2, BPlan.y2, "L");
        BPlan.PlanLine.X2 = coord2.CanvX + x - App.mainWnd.StartX;
        BPlan.PlanLine.Y2 = coord2.CanvY + y - App.mainWnd.StartY;
      }
    }

    /// <summary>
    /// Перемещение угла
    /// </summary>
    public void CornerMove(double x, double y, int CornId, int CornId2)
    {
      // The dragged corner is the start of line CornerId and the end of line CornerId2. Both
      // shapes and plan values follow the cursor, and the new lengths go into the label.
      Building bld = App.prj.GetBuilding(App.mainWnd.SelectedBuilding);

      if (App.mainWnd.moveTb == null)
      {
        App.mainWnd.moveTb = new System.Windows.Controls.TextBlock();
        App.mainWnd.moveTb.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
        App.mainWnd.PlanCanvas.Children.Add(App.mainWnd.moveTb);
      }

      models.Coordinates crd1 = null, crd2 = null;
      double len1 = 0, len2 = 0;
      foreach (BuildingPlan BPlan in bld.Lines)
      {
        if (BPlan.id == App.mainWnd.CornerId)
        {
          BPlan.PlanLine.X1 = x;
          BPlan.PlanLine.Y1 = y;
          crd1 = new models.Coordinates(x, y, "C");
          BPlan.x1 = crd1.PlanX;
          BPlan.y1 = crd1.PlanY;
          len1 = BPlan.GetLen();
        }
        if (BPlan.id == App.mainWnd.CornerId2)
        {
          BPlan.PlanLine.X2 = x;
          BPlan.PlanLine.Y2 = y;
          crd2 = new models.Coordinates(x, y, "C");
          BPlan.x2 = crd2.PlanX;
          BPlan.y2 = crd2.PlanY;
          len2 = BPlan.GetLen();
        }
      }

      App.mainWnd.moveTb.SetValue(Canvas.TopProperty, y);
      App.mainWnd.moveTb.SetValue(Canvas.LeftProperty, x + 30);
      App.mainWnd.moveTb.SetValue(Panel.ZIndexProperty, 1003);
      App.mainWnd.moveTb.Text = crd1.ToString() + "\n" + App.Dict.GetValue("LBL_LINE") + " 1" + ": " + len1 + App.Dict.GetValue("UNT_M") + "\n" + App.Dict.GetValue("LBL_LINE") + " 2" + ": " + len2 + App.Dict.GetValue("UNT_M");
    }

    /// <summary>
    /// Сохранение здания
    /// </summary>
    public void SaveBld(int pid)
    {
      // Reads each line back from its shape's canvas position into plan values, which is how a
      // BuildingMove drag becomes data. The corner frames are then rebuilt at the new position.
      Building bld = App.prj.GetBuilding(App.mainWnd.SelectedBuilding);
      if (bld != null && bld.Lines != null)
      {
        foreach (BuildingPlan BPlan in bld.Lines)
        {
          models.Coordinates crd1 = new models.Coordinates(BPlan.PlanLine.X1, BPlan.PlanLine.Y1, "C");
          models.Coordinates crd2 = new models.Coordinates(BPlan.PlanLine.X2, BPlan.PlanLine.Y2, "C");
          BPlan.x1 = crd1.PlanX;
          BPlan.y1 = crd1.PlanY;
          BPlan.x2 = crd2.PlanX;
          BPlan.y2 = crd2.PlanY;
        }
      }

      if (bld != null)
      {
        bld.Save(false);
        AddCornerRects(bld);
      }
    }

    /// <summary>
    /// Сохранения положения выработки после перемещения
    /// </summary>
    public void SaveTP(int pid)
    {
      // The test place already holds its new position from TestPlaceMove. Saving it and adding a
      // fresh selection frame ends the drag.
      TestPlace tp = App.prj.GetTestPlace(pid);
      if (tp != null)
      {
        tp.Save();

        App.mainWnd.SelFrameTP = tp.GetFrame();
        Children.Add(App.mainWnd.SelFrameTP);
      }
    }

    /// <summary>
    /// Сохранения отметки высоты
    /// </summary>
    public void SaveHM(int pid)
    {
      // Same ending as SaveTP, for a height mark moved by HeightMarkMove.
      BuildingRelief hm = App.prj.GetHeightMark(pid);

      if (hm != null)
      {
        hm.Save();

        App.mainWnd.SelFrameHM = hm.GetFrame();
        Children.Add(App.mainWnd.SelFrameHM);
      }
    }
    #endregion

    #region Выделение объекта на плане
    /// <summary>
    /// Нажатие левой кнопкой мыши при выделении
    /// </summary>
    public bool SelLeftMouseClick(double x, double y, double cx, double cy)
    {
      // Plan graphics get the click first. If they take it, object selection and corner handles
      // are dropped. The return value comes only from PlanItems.
      bool IsBldExists = false;

      if (PlanItems.SelLeftMouseClick(this, x, y, cx, cy, out IsBldExists))
      {
        // Выбрали объекты графики
        DelCornerRects();
        App.mainWnd.EraseBtn.IsEnabled = true;
        App.mainWnd.AddCornBtn.IsEnabled = false;
        App.mainWnd.DelCornBtn.IsEnabled = false;
        App.mainWnd.SelectedBuilding = 0;
      }
      else
      {
        // A hovered object that differs from the selected one becomes the selection. Its hover
        // frame is replaced by corner frames, and the corner and erase tools are enabled.
        if (App.mainWnd.MarkedBuilding != 0 && App.mainWnd.SelectedBuilding != App.mainWnd.MarkedBuilding)
        {
          if (App.mainWnd.SelectedBuilding != 0)
            DelCornerRects();

          Children.Remove(App.mainWnd.SelFrame);
          App.mainWnd.SelFrame = null;

          App.mainWnd.SelectedBuilding = App.mainWnd.MarkedBuilding;
          App.mainWnd.AddCornBtn.IsEnabled = true;
          App.mainWnd.DelCornBtn.IsEnabled = true;
          App.mainWnd.EraseBtn.IsEnabled = true;

          Building CurBld = App.prj.GetBuilding(App.mainWnd.SelectedBuilding);
          AddCornerRects(CurBld);
        }
        else
        {
          // Clicking a corner of the selected object clears its corner frames before a corner
          // drag.
          if (App.mainWnd.CornerId > 0)
            DelCornerRects();
          else
          {
            // StartX = StartY = 0 means no object drag is in progress. A click on the selected
            // object records the start point for BuildingMove, and any other click resets it.
            if (App.mainWnd.CursorOnBuilding > 0 && App.mainWnd.CursorOnBuilding == App.mainWnd.SelectedBuilding && App.mainWnd.StartX == 0 && App.mainWnd.StartY == 0)
            {
              App.mainWnd.StartX = cx;
              App.mainWnd.StartY = cy;
              DelCornerRects();
            }
            else
            {
              App.mainWnd.StartX = 0;
              App.mainWnd.StartY = 0;
            }

            // Frames under the cursor are removed so that dragging that test place or mark leaves
            // no frame behind.
            if (App.mainWnd.CursorOnTestPlace > 0)
              Children.Remove(App.mainWnd.SelFrameTP);

            if (App.mainWnd.CursorOnHeightMark > 0)
              Children.Remove(App.mainWnd.SelFrameHM);
          }
        }
      }

      return IsBldExists;
    }

    /// <summary>
    /// Нажатие правой кнопкой мыши при выделении
    /// </summary>
    public void SelRightMouseClick(double x, double y)
    {
      // Stores on the main window which test place and height mark lie under the right click, with
      // 0 meaning none.
      TestPlace curtp = App.prj.GetTestPlace(x, y);
      if (curtp != null)
        App.mainWnd.TestPlaceId = curtp.id;
      else
        App.mainWnd.TestPlaceId = 0;

      BuildingRelief curhm = App.prj.GetHeightMark(x, y);
      if (curhm != null)
        App.mainWnd.HeightMarkId = curhm.id;
      else
        App.mainWnd.HeightMarkId = 0;
    }

    /// <summary>
    /// Нажатие на объект двойным щелчком мыши
    /// </summary>
    public void DblClick(double x, double y)
    {
      // Cases are handled in priority order, each returning: a test place (only while no contour
      // or plan-graphic tool is on), then finishing a contour, section or model bounds, then plan
      // graphics, a height mark, and finally an object.
      TestPlace curtp = App.prj.GetTestPlace(x, y);
      if (curtp != null && App.mainWnd.BldBtn.IsChecked.Value == false && App.mainWnd.AddSectBtn.IsChecked.Value == false && App.mainWnd.AddModelBtn.IsChecked.Value == false && App.mainWnd.AddFreeModelBtn.IsChecked.Value == false)
      {
        // Редактирование выработки
        forms.TestPlaces_Form curtpFrm = new forms.TestPlaces_Form(curtp.id, true);
        curtpFrm.ShowDialog();

        return;
      }

      // Создание контура
      if (App.mainWnd.BldBtn.IsChecked.Value)
      {
        // Closes and saves the contour, the same ending as unchecking BldBtn, then clears the
        // preview line, label and selection.
        Building bld = App.prj.GetBuilding(App.mainWnd.SelectedBuilding);
        if (bld != null)
        {
          remove_buildings();
          bld.CloseContour();
          bld.Save(false);
          add_buildings(null);
        }

        Children.Remove(App.mainWnd.BldLine);
        App.mainWnd.BldLine = null;
        Children.Remove(App.mainWnd.moveTb);
        App.mainWnd.moveTb = null;

        App.mainWnd.SelectedBuilding = 0;
        App.mainWnd.BldBtn.IsChecked = false;
        return;
      }

      // Создание линии разреза
      if (App.mainWnd.AddSectBtn.IsChecked.Value)
      {
        FinishPlanItem();
        App.mainWnd.AddSectBtn.IsChecked = false;
        return;
      }

      if (App.mainWnd.AddModelBtn.IsChecked.Value)
      {
        FinishPlanItem();
        App.mainWnd.AddModelBtn.IsChecked = false;
        return;
      }

      // Создание произвольных границ расчетной модели
      if (App.mainWnd.AddFreeModelBtn.IsChecked.Value)
      {
        FinishPlanItem();
        App.mainWnd.AddFreeModelBtn.IsChecked = false;
        return;
      }

      // Объекты графики плана
      if (!PlanItems.DblClick(new System.Windows.Point(x, y)))
      {
        // Отметка высоты
        BuildingRelief curhm = App.prj.GetHeightMark(x, y);
        if (curhm != null)
        {
          forms.AddHeightMark_ViewModel vm = new forms.AddHeightMark_ViewModel(curhm, false);
          forms.AddHeightMark_Form AddBldRelForm = new forms.AddHeightMark_Form()
          {
            DataContext = vm
          };
          AddBldRelForm.ShowDialog();
          if (vm.MustSave)
            curhm.Save();

          // A mark deleted in the dialog is removed from storage and from its parent's Relief list
          // while the shapes are off the canvas, then the shapes are re-added.
          if (vm.MustDel)
          {
            remove_buildings();
            Building parentBld = App.prj.GetBuilding(curhm.ParentId);
            curhm.Delete();
            parentBld.Relief.Remove(curhm);
            add_buildings(null);
          }
        }
        else
        {
          // Здание/Сооружение
          Building curbld = App.prj.GetBuilding(x, y);
          if (curbld != null)
          {
            forms.Buildings_Form CurBldForm = new forms.Buildings_Form(curbld.id, false);
            CurBldForm.ShowDialog();
          }
        }
      }
    }

    /// <summary>
    /// Completes the plan graphic being drawn. DblClick calls it for sections and both kinds of
    /// model bounds.
    /// </summary>
    private void FinishPlanItem()
    {
      PlanItems.AddFinish(this);
    }

    /// <summary>
    /// Нажатие на плане мышью при измерении расстояния
    /// </summary>
    public void RulerClick(double x, double y)
    {
      // 0,0 means no first point yet. The first click stores it, and the second shows the distance
      // rounded to two decimals and unchecks the tool.
      if (App.mainWnd.RulerX == 0 && App.mainWnd.RulerY == 0)
      {
        App.mainWnd.RulerX = x;
        App.mainWnd.RulerY = y;
      }
      else
      {
        MessageBox.Show(App.Dict.GetValue("MSG_DISTANCE") + " " + Math.Round(GeoUtils.PointToPointDist(App.mainWnd.RulerX, App.mainWnd.RulerY, x, y), 2) + " " + App.Dict.GetValue("UNT_M"));
        App.mainWnd.RulBtn.IsChecked = false;
      }
    }

    /// <summary>
    /// Выделение объектов на плане при перемещении курсора мыши
    /// </summary>
    public void SelMouseMove(double x, double y)
    {
      // Точки выработок
      TestPlace tp = App.prj.GetTestPlace(x, y);
      // For each kind of object, the id under the cursor goes into a CursorOn field, and a frame
      // is shown unless that object is already marked or selected. Moving off removes the frame
      // and clears the mark.
      if (tp != null)
      {
        App.mainWnd.CursorOnTestPlace = tp.id;

        if (App.mainWnd.MarkedTestPlace != tp.id && App.mainWnd.SelectedTestPlace != tp.id)
        {
          if (App.mainWnd.MarkedTestPlace != tp.id)
            Children.Remove(App.mainWnd.SelFrameTP);

          App.mainWnd.MarkedTestPlace = tp.id;
          App.mainWnd.SelFrameTP = tp.GetFrame();

          Children.Add(App.mainWnd.SelFrameTP);
        }
      }
      else
      {
        App.mainWnd.CursorOnTestPlace = 0;

        if (App.mainWnd.SelFrameTP != null)
        {
          App.mainWnd.MarkedTestPlace = 0;
          Children.Remove(App.mainWnd.SelFrameTP);
          App.mainWnd.SelFrameTP = null;
        }
      }

      // Отметки высоты
      BuildingRelief hm = App.prj.GetHeightMark(x, y);
      if (hm != null)
      {
        App.mainWnd.CursorOnHeightMark = hm.id;

        if (App.mainWnd.MarkedHeightMark != hm.id && App.mainWnd.SelectedHeightMark != hm.id)
        {
          if (App.mainWnd.MarkedHeightMark != hm.id)
            Children.Remove(App.mainWnd.SelFrameHM);

          App.mainWnd.MarkedHeightMark = hm.id;
          App.mainWnd.SelFrameHM = hm.GetFrame();

          Children.Add(App.mainWnd.SelFrameHM);
        }
      }
      else
      {
        App.mainWnd.CursorOnHeightMark = 0;

        if (App.mainWnd.SelFrameHM != null)
        {
          App.mainWnd.MarkedHeightMark = 0;
          Children.Remove(App.mainWnd.SelFrameHM);
          App.mainWnd.SelFrameHM = null;
        }
      }

      // Графика на плане
      PlanItems.ShowFrame(this, x, y);

      // Здание/сооружение
      Building bld = App.prj.GetBuilding(x, y);
      if (bld != null)
      {
        App.mainWnd.CursorOnBuilding = bld.id;

        if (App.mainWnd.MarkedBuilding != bld.id && App.mainWnd.SelectedBuilding != bld.id)
        {
          if (App.mainWnd.MarkedBuilding != bld.id)
            Children.Remove(App.mainWnd.SelFrame);

          App.mainWnd.MarkedBuilding = bld.id;
          App.mainWnd.SelFrame = bld.GetFrame();

          Children.Add(App.mainWnd.SelFrame);
        }
      }
      else
      {
        App.mainWnd.CursorOnBuilding = 0;

        if (App.mainWnd.SelFrame != null)
        {
          App.mainWnd.MarkedBuilding = 0;
          Children.Remove(App.mainWnd.SelFrame);
          App.mainWnd.SelFrame = null;
        }
      }

      // Угол
      if (App.mainWnd.SelectedBuilding != 0)
      {
        Building selbld = App.prj.GetBuilding(App.mainWnd.SelectedBuilding);
        if (selbld != null)
        {
          // With an object selected, the corner under the cursor goes straight into CornerId and
          // CornerId2, which DelCorner, CornerMove and SelLeftMouseClick read. Over a corner the
          // cursor becomes SizeAll.
          selbld.GetPlanCorner(x, y, out App.mainWnd.CornerId, out App.mainWnd.CornerId2);
          if (App.mainWnd.CornerId > 0)
            Cursor = System.Windows.Input.Cursors.SizeAll;
          else
            Cursor = System.Windows.Input.Cursors.Arrow;
        }
      }
    }

    /// <summary>
    /// Перемещение графического объекта на плане
    /// </summary>
    public void PlanItemsMove(double px, double py)
    {
      // PlanItemsMove and MovePlanItem both forward to the same MoveItem.
      PlanItems.MoveItem(px, py);
    }

    /// <summary>
    /// Закончить перемещение графического объекта на плане
    /// </summary>
    public void PlanItemsStopMove()
    {
      // Ends a plan-graphic drag; the canvas is passed so PlanItems can update its shapes.
      PlanItems.StopMoveItem(this);
    }

    /// <summary>
    /// Сбросить выделение графического объекта на плане
    /// </summary>
    public void PlanItemsResetSelected()
    {
      PlanItems.ResetSelected();
    }

    /// <summary>
    /// Добавление линии разреза
    /// </summary>
    public void AddSection(double x, double y)
    {
      // Sections always use the standard build type, while AddModel takes the build type as a
      // parameter.
      PlanItems.AddItem(x, y, graphmodels.PlanItemType.Section, this, graphmodels.BuildType.Standard);
    }

    /// <summary>
    /// Добавление границ расчетной модели
    /// </summary>
    public void AddModel(double x, double y, graphmodels.BuildType buidType = graphmodels.BuildType.Standard)
    {
      PlanItems.AddItem(x, y, graphmodels.PlanItemType.ModelBounds, this, buidType);
    }

    /// <summary>
    /// Перемещение графического объекта на плане
    /// </summary>
    internal void MovePlanItem(double x, double y)
    {
      PlanItems.MoveItem(x, y);
    }
    #endregion
  }
}
