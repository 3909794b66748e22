/*
 * Soil layer record (depth, thickness, front and side resistance, sand or clay type) plus a
 * double-to-double delegate.
 */
namespace dorvatra.computing
{
  public delegate double DoubleToDoubleFunction(double arg);

  internal struct LayerInfo
  {
    public double Depth;
    public double Thickness;
    public double FrontResistance;
    public double SideResistance;

    public СП24_SoilType SoilType;
  }

  internal enum СП24_SoilType
  {
    Sand,
    Clay
  }
}
