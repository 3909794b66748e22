namespace dorvatra.models
{
  public enum GeoSectionPurpose
  {
    gsCommon,       //произвольное положение
    gsObjectAxis    //привязанное к оси здания
  }

  public enum ObjTypes
  {
    Building,
    Slope
  }

  /// <summary>
  /// Тип расчёта
  /// </summary>
  public enum CalcType
  {
    Freeze,         //Замораживание
    Loading,        //Нагрузка
    Displacement,   //Смещение
    Slope,       //Откос
    StabilitySlope, //StabilitySlope
    RigidRibbonElastic,
    CircleFlexibleElastic,
    RigidElasticVariableRigidity,
    CircleRigidElasticPlastic,
    RoughSmoothElasticPlasticVariableStiffness
  }

  /// <summary>
  /// Тип трёхмерной модели
  /// </summary>
  public enum Model3DType
  {
    Cubic,
    OneBlock,
    HorizontalSections,
    Section3D,
    Null
  }

  /// <summary>
  /// Тип грунта
  /// </summary>
  public enum Soiltype
  {
    Крупнообломочный,
    Песок,
    Супесь,
    Суглинок,
    Глина,
    Другое
  }
  /// <summary>
  /// Вид сечения
  /// </summary>
  public enum SectionType
  {
    Vertical,
    Horizontal
  }
  /// <summary>
  /// тип фазового состояния грунта
  /// </summary>
  public enum FreezeTypeName
  {
    Melt,
    Cooled,
    Frozen
  }
  public enum FeaType
  {
    ClmFeaTherm,
    ClmFeaTherm3D,
    ClFeaSlope,
    ClFeaElastic,
    SmithP51,
    SmithP57,
    SmithP610,
    SmithP63,
    StabilitySlope,
    RigidRibbonElastic,
    CircleFlexibleElastic,
    RigidElasticVariableRigidity,
    CircleRigidElasticPlastic,
    RoughSmoothElasticPlasticVariableStiffness,
    FracturesGrid,
    NULL
  }
  public enum GeomCalcType
  {
    FelleniusPetterson,
    Bishop,
    Spencer,
    Janbu,
    MorgensternPrice,
    Shahunyants,
    ITFMethod
  }
  public enum AxisType
  {
    X,
    Y,
    Z
  }
  public enum ResultType
  {
    ResNone,
    Res2D,
    Res3D,
    Shift
  }
  public enum ElementType
  {
    Cube8Nodes,
    Cube14Nodes,
    Cube20Nodes,
    Tetrahedron4Nodes,
    Tetrahedron8Nodes,
    Quadrilateral8Nodes
  }
  /// <summary>
  /// Типы песка по гранулометрическому составу
  /// </summary>
  public enum GrainSize { Галечниковый, Гравийный, Гравелистый, Крупный, Средний, Мелкий, Пылеватый, Не_определяется };

  /// <summary>
  /// Описывает свойства модели структурно для внедрения в алгоритмы расчётов
  /// </summary>
  public interface IGeoModelSrcData
  {
    /// <summary>
    /// Идентификатор записи о типе табличного свойства грунта
    /// </summary>
    int id { get; }

    /// <summary>
    ///  Краткое наименование типа табличного свойства грунта
    /// </summary>
    string nm { get; }

    /// <summary>
    /// Мнемоническое наименование типа табличного свойства грунта
    /// </summary>
    string mnemo { get; }

    /// <summary>
    /// Подробное наименование типа табличного свойства грунта
    /// </summary>
    string Name { get; }

    /// <summary>
    /// Мнемоническое наименование размерности соответствующей величины (например, 'г/см3')
    /// </summary>
    string unitsMnemo { get; }

    /// <summary>
    /// Подробное наименование размерности соответствующей величины (например, 'грамм на сантиметр ^3')
    /// </summary>
    string unitsName { get; }
  }

  public struct CheckBoxId
  {
    public static string checkBoxId;
  }

}
