/*
 * Outcome codes for convex hull creation; Success is the default zero value.
 */
namespace MIConvexHull
{
  public enum ConvexHullCreationResultOutcome
  {
    Success,
    DimensionSmallerTwo,
    DimensionTwoWrongMethod,
    NotEnoughVerticesForDimension,
    NonUniformDimension,
    DegenerateData,
    UnknownError
  }
}
