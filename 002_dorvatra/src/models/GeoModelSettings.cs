using System;
using System.Collections.Generic;
using System.Linq;
using dorvatra.common;
using DBUtil;
using System.Windows.Media.Media3D;
using System.Windows;

namespace dorvatra.models
{
  /// <summary>
  /// Holds the settings for building a 3D ground model; the selected source objects are stored as
  /// guid lists and resolved against the open project on each read.
  /// </summary>
  public class GeoModelSettings
  {
    public GeoModelSettings(GeoModel pModel)
    {
      Model           = pModel;
      ObjectGuids     = new List<string>();
      TPGuids         = new List<string>();
      SectionGuids    = new List<string>();
      GeoRadarPlanGuids = new List<string>();
      Colors          = new List<GeometrizationColor>();
      // Shepard interpolation starts with 4 nearest points; GetPointIc reads this count through
      // Visualization.Settings, so it applies only when that points back to this instance.
      ApproxyType    = new GeomApproxyType(1, "");
      ApproxyType.ShepardNum = 4;
      VariogramType   = new ApproxyVariogramType(0, "", 0.0, 1.0, 6.0, 0.0,0.0,0.0,0.0);

      Settings2D = new IsoBarSettings()
      {
        NeedIsolineNums     = true,
        NeedIsolines        = false,
        NeedTitles          = true,
        NeedGroundWaters    = true
      };

      Visualization    = new GeoVisualization(this);

      UnitMnemo        = "";
      HorSectDepths    = "";
      // The element sizes below start at 1 in each axis, so a cell is 1 x 1 x 1 until the user
      // changes it.
      Resolution       = 100000;
      ElementSizeX     = 1;
      ElementSizeY     = 1;
      ElementSizeZ     = 1;
      VariogramInterval = 1;
      MultipleVariograms = false;
      VariogramList    = new List<ApproxyVariogramType>();
      // -1 in both bounds marks the index range as not yet set; the same pair of -1 values marks
      // the shared variogram in VariogramList.
      MinIc            = -1;
      MaxIc            = -1;
    }

    #region Свойства
    /// <summary> Визуализация модели </summary>
    public GeoVisualization Visualization { get; private set; }

    /// <summary> Модель, которой принадлежат настройки </summary>
    public GeoModel Model { get; private set; }
    
    /// <summary> Список guid'ов объектов, по которым будет происходить построение </summary>
    public List<string> ObjectGuids { get; set; }

    /// <summary> Список guid'ов точек проб, по которым будет происходить построение </summary>
    public List<string> TPGuids { get; set; }

    /// <summary> Список guid'ов разрезов, по которым будет происходить построение </summary>
    public List<string> SectionGuids { get; set; }

    /// <summary> Список guid'ов георадарных разрезов, по которым будет происходить построение </summary>
    public List<string> GeoRadarPlanGuids { get; set; }

    /// <summary> Источник данных для геометризации</summary>
    public IGeoModelSrcData SrcValType { get; set; }

    /// <summary> Цвета для раскраски </summary>
    public List<GeometrizationColor> Colors { get; set; }

    /// <summary> Тип аппроксимации </summary>
    public GeomApproxyType ApproxyType { get; set; }

    /// <summary> Параметры вариограммы </summary>
    public ApproxyVariogramType VariogramType { get; set; }

    /// <summary> Тип разреза </summary>
    public SectionType SectionType { get; set; }

    /// <summary> Разрешение отображения точек </summary>
    public int Resolution { get; set; }

    /// <summary> Горизонтальные сечения глубины</summary>
    public string HorSectDepths { get; set; }

    /// <summary> Глубина для рисования</summary>
    public double UserDepth { get; set; }

    /// <summary> Горизонтальное сечение глубины</summary>
    public double HorSectDepth { get; set; }

    /// <summary> Мнемоника единицы измерения</summary>
    public string UnitMnemo { get; set; }

    /// <summary> Отступ слева по координате X</summary>
    public double LeftMarginX { get; set; }

    /// <summary> Отступ спереди по координате Y</summary>
    public double FrontMarginY { get; set; }

    /// <summary> Отступ справа по координате X</summary>
    public double RightMarginX { get; set; }

    /// <summary> Отступ сзади по координате Y</summary>
    public double BackMarginY { get; set; }

    /// <summary> Отступ сверху по координате Z</summary>
    public double TopMarginZ { get; set; }

    /// <summary> Отступ снизу по координате Z</summary>
    public double BottomMarginZ { get; set; }

    /// <summary> Тип 3D модели</summary>
    public Model3DType ModelType { get; set; }

    /// <summary> Размер элемента по координате X</summary>
    public double ElementSizeX { get; set; }

    /// <summary> Размер элемента по координате Y</summary>
    public double ElementSizeY { get; set; }

    /// <summary> Размер элемента по координате Z</summary>
    public double ElementSizeZ { get; set; }

    /// <summary> Настройки 2D отображения</summary>
    public IsoBarSettings Settings2D { get; set; }

    public bool ShowFoundationPit { get; set; }

    public bool ShowElements { get; set; }

    public bool ShowBoreHoles { get; set; }

    public bool ShowFoundation { get; set; }

    /// <summary> Использовать ли отдельные вариограммы (для Кригинга)</summary>
    public bool MultipleVariograms { get; set; }

    public List<ApproxyVariogramType> VariogramList { get; set; }

    public Kriging IcKriging { get; set; }
    public Shepard IcShepard { get; set; }

    #endregion

    #region рассчетные свойства
    /// <summary> Выбранные объекты ГЕО модели </summary>
    public List<Building> Objects { get 
    {
      // Returns an empty list, never null, when no project is open; the result keeps project
      // order, not the order of ObjectGuids.
      List<Building> result = new List<Building>();
      if (App.prj != null)
        foreach (Building bl in App.prj.Buildings.Where(x => ObjectGuids.IndexOf(x.guid) > -1))
          result.Add(bl);
      return result;
    } }

    /// <summary> Выбранные точки проб ГЕО модели </summary>
    public List<TestPlace> TestPlaces
    {
      get
      {
        List<TestPlace> result = new List<TestPlace>();
        // Test points are searched through every building, not only the selected ones, so a point
        // can be chosen without its building.
        if (App.prj != null)
          foreach (Building bl in App.prj.Buildings)
            foreach (TestPlace tp in bl.TestPlaces)
              if (TPGuids.IndexOf(tp.guid) > -1)
                result.Add(tp);
        return result;
      }
    }

    /// <summary> Выбранные разрезы ГЕО модели </summary>
    public List<GeoSection> Sections { get
      {
        List<GeoSection> result = new List<GeoSection>();
        if(App.prj != null)
          foreach (GeoSection s in App.prj.GeoSections.Where(x => SectionGuids.IndexOf(x.guid) > -1))
            result.Add(s);
        return result;
      } }

    /// <summary> Выбранные георадарные разрезы ГЕО модели </summary>
    public List<GeoRadarPlan> Geoplans
    {
      get
      {
        List<GeoRadarPlan> result = new List<GeoRadarPlan>();
        // An empty GeoRadarPlanGuids selects every plan in the project, unlike the other lists,
        // where empty selects nothing.
        if (App.prj != null)
          foreach (GeoRadarPlan s in App.prj.GeoPlans.Where(x => GeoRadarPlanGuids.IndexOf(x.guid) > -1 || GeoRadarPlanGuids.Count == 0))
            result.Add(s);
        return result;
      }
    }

    /// <summary> Название источника значений </summary>
    public string Name { get { return SrcValType != null ? SrcValType.Name : null; } }

    /// <summary> Количество цветов, которые будут использоваться в раскраске </summary>
    public int ColorsNum { get; set; }

    public double VariogramInterval { get; set; }

    /// <summary> Минимальное значение показателя ИС </summary>
    public double MinIc { get; set; }

    /// <summary> Максимальное значение показателя ИС </summary>
    public double MaxIc { get; set; }


    /// <summary> Типы грунтов выбранных ТП</summary>
    public List<SoilTypes> GetTPSoilTypes()
    {
      // A soil type is added once, at the first test point whose test has a layer of that type;
      // the break keeps it from being added again, and the result follows the order of
      // App.soiltypes.st.
      List<SoilTypes> result = new List<SoilTypes>();
      foreach (SoilTypes st in App.soiltypes.st)
        foreach (TestPlace tp in TestPlaces)
        {
          Test t = tp.GetTest();
          if (t == null)
            continue;
          if (t.layers.FirstOrDefault(x => x.soiltype == st.id) != null)
          {
            result.Add(st);
            break;
          }
        }
      return result;
    }

    public ApproxyVariogramType GetSTVarType()
    {
      // Finds or creates the shared variogram, keyed by minVal = maxVal = -1; a new one copies
      // VariogramType and is added to VariogramList, so later calls return the same object.
      ApproxyVariogramType res = VariogramList.FirstOrDefault(x => x.minVal == -1 && x.maxVal == -1);
      if(res == null)
      {
        res = new ApproxyVariogramType(
                                  VariogramType.Code,
                                  VariogramType.Nm,
                                  VariogramType.C0,
                                  VariogramType.C1,
                                  VariogramType.a,
                                  VariogramType.k,
                                  VariogramType.m,
                                  -1,
                                  -1);
        VariogramList.Add(res);
      }
      return res;
    }

    public ApproxyVariogramType GetVarType(double pminVal, double pmaxVal)
    {
      // Matches the range by exact double equality, so bounds must be passed with the same values
      // each time or a second entry is created.
      ApproxyVariogramType res = VariogramList.FirstOrDefault(x => x.minVal == pminVal && x.maxVal == pmaxVal);
      if (res == null)
      {
        res = new ApproxyVariogramType(
                                  VariogramType.Code,
                                  VariogramType.Nm,
                                  VariogramType.C0,
                                  VariogramType.C1,
                                  VariogramType.a,
                                  VariogramType.k,
                                  VariogramType.m,
                                  pminVal,
                                  pmaxVal);
        VariogramList.Add(res);
      }
      return res;
    }

    /// <summary> Рассчитывает ИС грунта в заданной точке по значениям, рассчитанным в других точках по форулме Кригинга или Шепарда</summary>
    public double GetPointIc(Point3D pp, bool puse1D = false)
    {
      double val = 0;
      // The interpolator is built once, on first use, and kept in IcKriging or IcShepard; clear
      // both after the data or the variograms change, or old results are reused.
      if (!puse1D)
      {
        //если используется интерполяция по Кригингу или Шепарду
        if ((IcKriging == null) && (IcShepard == null))
        {
          // Kriging runs only when the shared variogram (-1, -1) already exists in VariogramList;
          // otherwise Shepard is used.
          ApproxyVariogramType vartype = VariogramList.FirstOrDefault(x => x.maxVal == -1 && x.minVal == -1);

          if (vartype != null)
          {
            IcKriging = new Kriging(Visualization.VisData.IcDataEntries, vartype, 1, null);
            IcKriging.Init();
          }
          else
            IcShepard = new Shepard(Visualization.VisData.IcDataEntries);
        }
        if (IcKriging != null)
          val = IcKriging.GetVal(pp.X, pp.Y, pp.Z);
        else
        if (IcShepard != null)
          val = IcShepard.GetVal(pp.X, pp.Y, pp.Z, 0.001, Visualization.Settings.ApproxyType.ShepardNum);
        else
          val = 0;
      }
      else
      {
        //если нужно взять просто ИС ближайшей точки
        double x;
        double y;
        double z;

        // The nearest-point search works in decoded coordinates, so the model point is converted
        // first.
        Visualization.VisData.DecodeCoordinates(pp.X, pp.Y, pp.Z, out x, out y, out z);
        Point3D p = new Point3D(x, y, z);

        // The start value is above any real distance, so the first test point always replaces it;
        // with no test points resplace stays null and the result is 0.
        double mindist = 9999999999;
        TestPlace resplace = TestPlaces.FirstOrDefault();
        foreach (TestPlace plc in TestPlaces)
        {
          // Only plan distance X/Y is compared; depth is taken from the chosen point as its own z
          // minus the point's Z.
          double d = GeoUtils.PointToPointDist(new Point(plc.x, plc.y), new Point(p.X, p.Y));
          if(d < mindist)
          {
            mindist = d;
            resplace = plc;
          }

        }
        if (resplace != null)
        {
          Test tt = resplace.GetTest();
          if (tt != null)
          {
            Layer l = tt.GetLayerByDepth(resplace.z - p.Z, false);
            val = l.GetParamVal("Ic");
          }
        }
      }
      return val;
    }
    #endregion

  }
}
