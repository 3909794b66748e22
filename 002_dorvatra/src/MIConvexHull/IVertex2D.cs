/*
 * Minimal 2D point contract exposing read-only X and Y coordinates.
 */
namespace MIConvexHull
{
  public interface IVertex2D
  {
    double X { get; }
    double Y { get; }
  }
}
