/*
 * Holds grid step sizes along X, Y and Z together with read-only width, length and depth values.
 * The constructor calls DefaultFill, so a new instance starts with fixed step values and zero
 * extents.
 */
using DBUtil;
using dorvatra.common;

namespace dorvatra.models
{
  public class GeoPhysic
  {
    public GeoPhysic()
    {
      DefaultFill();
    }
    /// <summary>
    /// Resets the steps to their starting values and the extents to zero. Within this class it is
    /// the only place that assigns Width, Length and Depth, which have no setters.
    /// </summary>
    public void DefaultFill()
    {
      _StepX = 2.524;
      _StepY = 2.514;
      _StepZ = 1;
      _Width = 0;
      _Length = 0;
      _Depth = 0;
    }
    public void PrepareModel()
    {
      foreach (GeoRadarPlan gp in App.prj.GeoPlans)
      {
      }

    }
    private double _Width;
    public double Width
    {
      get
      { return _Width; }
    }
    private double _Length;
    public double Length
    {
      get
      { return _Length; }
    }
    private double _Depth;
    public double Depth
    {
      get
      { return _Depth; }
    }
    /// <summary> ВЫЧИСЛЯЕМОЕ ЗНАЧЕНИЕ ШАГА ПО КООРДИНАТЕ Х </summary>
    private double _StepX;
    public double StepX
    {
      get
      { return _StepX; }
      set
      { _StepX = value; }
    }
    /// <summary> ВЫЧИСЛЯЕМОЕ ЗНАЧЕНИЕ ШАГА ПО КООРДИНАТЕ Y </summary>
    private double _StepY;
    public double StepY
    {
      get
      { return _StepY; }
      set
      { _StepY = value; }
    }
    /// <summary> ВЫЧИСЛЯЕМОЕ ЗНАЧЕНИЕ ШАГА ПО КООРДИНАТЕ Z </summary>
    private double _StepZ;
    public double StepZ
    {
      get
      { return _StepZ; }
      set
      { _StepZ = value; }
    }
  }
}
