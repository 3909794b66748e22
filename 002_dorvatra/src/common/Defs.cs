/*
 * Shared types: a double-to-double delegate plus enums for marks, isobar direction and axes.
 */
namespace dorvatra.common
{
  public delegate double Del(double x);

  public enum MarksLocation
  {
    Up,
    Down
  }

  public enum IsobarDirection
  {
    North,
    South,
    East,
    West
  }

  public enum NormalAxis
  {
    X,
    Y,
    Z
  }
}
