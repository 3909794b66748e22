// Stand-in for part of the MIConvexHull library (convex hulls and Delaunay triangulations), which
// is not served here; see IVertex.cs.
namespace MIConvexHull
{
    /// <summary>
    /// The result of creating an N-dimensional convex hull.
    /// </summary>
    /// <typeparam name="TVertex">The vertex type.</typeparam>
    /// <typeparam name="TFace">The face type.</typeparam>
    public class ConvexHullCreationResult<TVertex, TFace>
        where TVertex : IVertex
        where TFace : ConvexFace<TVertex, TFace>, new()
    {
        /// <summary>
        /// The result of trying to generate the convex hull.
        /// </summary>
        /// <param name="result">The hull, or null when the outcome is not Success.</param>
        /// <param name="outcome">What happened.</param>
        /// <param name="errorMessage">(Optional) Description of the error (empty string if none).</param>
        public ConvexHullCreationResult(ConvexHull<TVertex, TFace> result, ConvexHullCreationResultOutcome outcome, string errorMessage = "")
        {
            Result = result;
            Outcome = outcome;
            ErrorMessage = errorMessage;
        }

        /// <summary>
        /// The hull, if the outcome is Success.
        /// </summary>
        public ConvexHull<TVertex, TFace> Result { get; set; }

        public ConvexHullCreationResultOutcome Outcome { get; set; }

        /// <summary>
        /// An error message, in case the outcome is not Success.
        /// </summary>
        public string ErrorMessage { get; set; }
    }
}
