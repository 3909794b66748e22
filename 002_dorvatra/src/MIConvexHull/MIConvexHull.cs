using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;

namespace MIConvexHull {
  /// <summary>
  /// A class for calculating the convex hull.
  /// </summary>
  public static class ConvexHull {
    /// <summary>
    /// Calculates the convex hull of a dimensional point cloud.
    /// </summary>
    /// <typeparam name="TVertex">The desired vertex type.</typeparam>
    /// <typeparam name="TFace">The desired face type.</typeparam>
    /// <param name="data">A list of type <see cref="TVertex"/>.</param>
    /// <param name="tolerance">(Optional) The maximum distance for which a point is considered to be part of the plane/hull(default 1.0e-10).</param>
    /// <returns>A <see cref="ConvexHullCreationResult"/> containing a <see cref="ConvexHull"/> with a list of <see cref="TVertex"/> specifying the points that form the hull and a list of <see cref="IConvexFace"/> with information about the convex faces.</returns>
    public static ConvexHullCreationResult<TVertex, TFace> Create<TVertex, TFace>(IList<TVertex> data, double tolerance = 1.0E-10)
        where TVertex : IVertex where TFace : ConvexFace<TVertex, TFace>, new() {
      // A null list throws ArgumentNullException. Any failure inside the algorithm comes back as a
      // result with a null hull and an error outcome instead of an exception.
      return ConvexHull<TVertex, TFace>.Create(data, tolerance);
    }

    /// <summary>
    /// Calculates the convex hull of a dimensional point cloud.
    /// </summary>
    /// <typeparam name="TVertex">The desired vertex type.</typeparam>
    /// <param name="data">A list of type <see cref="TVertex"/>.</param>
    /// <param name="tolerance">(Optional) The maximum distance for which a point is considered to be part of the plane/hull(default 1.0e-10).</param>
    /// <returns>A <see cref="ConvexHullCreationResult"/> containing a <see cref="ConvexHull"/> with a list of <see cref="TVertex"/> specifying the points that form the hull and a list of <see cref="IConvexFace"/> with information about the convex faces.</returns>
    public static ConvexHullCreationResult<TVertex, DefaultConvexFace<TVertex>> Create<TVertex>(IList<TVertex> data, double tolerance = 1.0E-10)
        where TVertex : IVertex {
      return ConvexHull<TVertex, DefaultConvexFace<TVertex>>.Create(data, tolerance);
    }

    /// <summary>
    /// Each array becomes the vertex Position without a copy, so later changes to an array show
    /// through its vertex.
    /// </summary>
    private static Func<double[], DefaultVertex> createDefaultVertex = (p) => new DefaultVertex {Position = p};

    /// <summary>
    /// Calculates the convex hull of a dimensional point cloud.
    /// </summary>
    /// <param name="data">List of points, where each <see cref="IVertex"/> is double[].</param>
    /// <param name="tolerance">(Optional) The maximum distance for which a point is considered to be part of the plane/hull(default 1.0e-10).</param>
    /// <returns>A <see cref="ConvexHullCreationResult"/> containing a <see cref="ConvexHull"/> with a list of <see cref="IVertex"/> specifying the points that form the hull and a list of <see cref="IConvexFace"/> with information about the convex faces.</returns>
    public static ConvexHullCreationResult<DefaultVertex, DefaultConvexFace<DefaultVertex>> Create(IList<double[]> data, double tolerance = 1.0E-10) {
      var defaultVertices = data.Select(createDefaultVertex).ToList();
      return ConvexHull<DefaultVertex, DefaultConvexFace<DefaultVertex>>.Create(defaultVertices, tolerance);
    }

    private static Func<double[], DefaultVertex2D> createDefaultVertex2D = (p) => new DefaultVertex2D(p);

    /// <summary>
    /// Calculates the convex hull of a 2-dimensional point cloud.
    /// </summary>
    /// <typeparam name="TVertex">The desired vertex type.</typeparam>
    /// <param name="data">A list of type <see cref="TVertex"/>.</param>
    /// <param name="tolerance">(Optional) The maximum distance for which a point is considered to be part of the plane/hull (default 1.0e-10).</param>
    /// <returns>A <see cref="ConvexHullCreationResult"/> containing a list of <see cref="TVertex"/> specifying the points that form the hull and a list of <see cref="IConvexFace"/> with information about the convex faces (these will here always be null).</returns>
    public static ConvexHullCreationResult<TVertex> Create2D<TVertex>(IList<TVertex> data, double tolerance = 1.0E-10)
        where TVertex : IVertex2D, new() {
      return ConvexHull<TVertex>.Create(data, tolerance);
    }

    /// <summary>
    /// Calculates the convex hull of a 2-dimensional point cloud.
    /// </summary>
    /// <param name="data">List of points, where each <see cref="IVertex2D"/> is double[].</param>
    /// <param name="tolerance">(Optional) The maximum distance for which a point is considered to be part of the plane/hull (default 1.0e-10).</param>
    /// <returns>A <see cref="ConvexHullCreationResult"/> containing a list of <see cref="IVertex"/> specifying the points that form the hull and a list of <see cref="IConvexFace"/> with information about the convex faces (these will here always be null).</returns>
    public static ConvexHullCreationResult<DefaultVertex2D> Create2D(IList<double[]> data, double tolerance = 1.0E-10) {
      // Wraps each array as DefaultVertex2D and reuses the generic 2D path, so errors are reported
      // the same way.
      var defaultVertices = data.Select(createDefaultVertex2D).ToList();
      return Create2D(defaultVertices, tolerance);
    }

  }

  /// <summary>
  /// The Convex Hull object specifying the points that form the hull and the faces in between them.
  /// </summary>
  /// <typeparam name="TVertex">The vertex type.</typeparam>
  /// <typeparam name="TFace">The face type.</typeparam>
  public class ConvexHull<TVertex, TFace> where TVertex : IVertex where TFace : ConvexFace<TVertex, TFace>, new() {
    internal ConvexHull() { }

    /// <summary>
    /// All points except those, in the interior of the convex hull.
    /// </summary>
    public IEnumerable<TVertex> Points { get; internal set; }

    /// <summary>
    /// The faces that form the convex hull. If TFace is DefaultConvexFace, indices are added to define triangles, else these will be null.
    /// </summary>
    public IEnumerable<TFace> Faces { get; internal set; }

    /// <summary>
    /// Calculates the convex hull of a point cloud.
    /// </summary>
    /// <param name="data">A list of type <see cref="TVertex"/>.</param>
    /// <param name="tolerance">The maximum distance for which a point is considered to be part of the plane/hull.</param>
    /// <returns>A <see cref="ConvexHull"/> with a list of <see cref="TVertex"/> specifying the points that form the hull and a list of <see cref="IConvexFace"/> with information about the convex faces.</returns>
    internal static ConvexHullCreationResult<TVertex, TFace> Create(IList<TVertex> data, double tolerance) {
      // This check sits outside the try block, so null data is the only input that throws out of
      // Create.
      if (data == null) {
        throw new ArgumentNullException("The supplied data is null.");
      }

      try {
        // The algorithm works on its own array of references to the caller's vertices.
        var algo = new ConvexHullAlgorithm(data.Cast<IVertex>().ToArray(), false, tolerance);
        algo.GetConvexHull();

        ConvexHull<TVertex, TFace> convexHull = new ConvexHull<TVertex, TFace>
        {
          Points = algo.GetHullVertices<TVertex>(data),
          Faces = algo.GetConvexFaces<TVertex, TFace>()
        };

        return new ConvexHullCreationResult<TVertex, TFace>(convexHull, ConvexHullCreationResultOutcome.Success);
      }
      catch (ConvexHullGenerationException e) {
        // Generation failures keep their specific outcome and message. Any other exception becomes
        // UnknownError with the exception's text.
        return new ConvexHullCreationResult<TVertex, TFace>(null, e.Error, e.ErrorMessage);
      }
      catch (Exception e) {
        return new ConvexHullCreationResult<TVertex, TFace>(null, ConvexHullCreationResultOutcome.UnknownError, e.Message);
      }
    }
  }

  /// <summary>
  /// The Convex Hull object containing the points forming the hull.
  /// </summary>
  /// <typeparam name="TVertex">The vertex type.</typeparam>
  public class ConvexHull<TVertex> where TVertex : IVertex2D, new() {
    internal ConvexHull() { }

    /// <summary>
    /// Points on the convex hull.
    /// </summary>
    public IEnumerable<TVertex> Points { get; internal set; }

    /// <summary>
    /// Calculates the convex hull of a point cloud.
    /// </summary>
    /// <param name="data">A list of type <see cref="TVertex"/>.</param>
    /// <param name="tolerance">The maximum distance for which a point is considered to be part of the plane/hull.</param>
    /// <returns>A <see cref="ConvexHull"/> with a list of <see cref="TVertex"/> specifying the points that form the hull and a list of <see cref="IConvexFace"/> with information about the convex faces (always null for this method).</returns>
    internal static ConvexHullCreationResult<TVertex> Create(IList<TVertex> data, double tolerance) {
      if (data == null) {
        throw new ArgumentNullException("The supplied data is null.");
      }

      try {
        var output = ConvexHull2DAlgorithm.Create(data, tolerance);
        // Failures never reach this line, so Success always comes with a non-null output.
        return new ConvexHullCreationResult<TVertex>(output, ConvexHullCreationResultOutcome.Success);
      }
      catch (ConvexHullGenerationException e) {
        return new ConvexHullCreationResult<TVertex>(null, e.Error, e.ErrorMessage);
      }
      catch (Exception e) {
        return new ConvexHullCreationResult<TVertex>(null, ConvexHullCreationResultOutcome.UnknownError, e.Message);
      }
    }
  }

  /// <summary>
  /// The result of creating convex hull.
  /// </summary>
  /// <typeparam name="TVertex">The desired vertex type (see <see cref="MIConvexHull.IVertex2D"/>).</typeparam>
  public class ConvexHullCreationResult<TVertex> where TVertex : IVertex2D, new() {
    /// <summary>
    /// The result of trying to generate the convex hull.
    /// </summary>
    /// <param name="result">An IEnumerable over <see cref="TVertex"/>.</param>
    /// <param name="outcome">The ConvexHullCreationResult.working.</param>
    /// <param name="errorMessage">(Optional) Description of error (empty string if none).</param>
    public ConvexHullCreationResult(IList<TVertex> result, ConvexHullCreationResultOutcome outcome, string errorMessage = "") {
      // The Create methods pass null here whenever the outcome is not Success.
      this.Result = result;
      this.Outcome = outcome;
      this.ErrorMessage = errorMessage;
    }

    /// <summary>
    /// The output of a convex hull calculation, if the ConvexHullCreationResult is 
    /// </summary>
    public IList<TVertex> Result { get; set; }
    public ConvexHullCreationResultOutcome Outcome { get; set; }

    /// <summary>
    /// An optional error message, in case the result isn't <see cref="ConvexHullCreationResultOutcome.Success"/>.
    /// </summary>
    public string ErrorMessage { get; set; }
  }

  /// <summary>
  /// Create reads Error and ErrorMessage from this exception and turns them into a result, so
  /// callers of Create never see it.
  /// </summary>
  public class ConvexHullGenerationException : Exception {
    public ConvexHullGenerationException(ConvexHullCreationResultOutcome error, string errorMessage) {
      this.ErrorMessage = errorMessage;
      this.Error = error;
    }

    public string ErrorMessage { get; set; }
    public ConvexHullCreationResultOutcome Error { get; set; }
  }

  /// <summary>
  /// Simple(simplest?) implementation of a list, with fewer null-checks and less range-checks.
  /// </summary>
  /// <typeparam name="T"></typeparam>
  internal class SimpleList<T> {
    /// <summary>
    /// Growable array. The indexer checks only the array bounds, not Count, so an index between
    /// Count and capacity returns a stale or default item.
    /// </summary>
    private int capacity = 0;
    public int Count = 0;
    private T[] items;

    public T this[int i] {
      get { return items[i]; }
      set { items[i] = value; }
    }

    /// <summary>
    /// Capacity goes 0, 32, 64, 128. The whole old array is copied because growth only happens when
    /// every slot is filled.
    /// </summary>
    private void EnsureCapacity() {
      if (capacity == 0) {
        capacity = 32;
        items = new T[32];
      }
      else {
        var newItems = new T[capacity * 2];
        Array.Copy(items, newItems, capacity);
        capacity = 2 * capacity;
        items = newItems;
      }
    }
    public void Add(T item) {
      if (Count + 1 > capacity) EnsureCapacity();
      items[Count++] = item;
    }

    /// <summary>
    /// Same as Add; Push and Pop let the list serve as a stack.
    /// </summary>
    public void Push(T item) {
      if (Count + 1 > capacity) EnsureCapacity();
      items[Count++] = item;
    }
    public T Pop() {
      // Count drops before the read, so Pop on an empty list throws and leaves Count at -1.
      return items[--Count];
    }
    public void Clear() {
      // Only Count is reset. The array, its capacity and the old references stay.
      Count = 0;
    }
  }
  internal class IndexBuffer : SimpleList<int> { }

  /// <summary>
  /// Closes the self-referencing face type, so callers need no face class of their own.
  /// </summary>
  public class DefaultConvexFace<TVertex> : ConvexFace<TVertex, DefaultConvexFace<TVertex>> where TVertex : IVertex {

  }
}
