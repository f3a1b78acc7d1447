/*
 * Extension and helper algorithms over IBezier curves: equality testing, intersection with another
 * curve or a ray, nearest-point search, linearization into segments, and extraction of a
 * sub-curve. Curve–curve and ray–curve intersection both bisect curves, discard pieces whose
 * bounding boxes miss, and track the parameter range each piece covers on the original curve. Hits
 * closer than 2·epsilon are then merged with EliminateClose. Linearization keeps segments in a
 * linked list so that splits stay in parameter order. The static MaxDepth is shared by all calls
 * and only raised.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alpha;

namespace GalmeRel.Shapes2
{
  public static class BezierTools
  {
    /// <summary>
    /// Shared by every call and thread and never lowered here. The curve–curve search is entered
    /// once with depth 0, so only the ray search's recursion pushes it above 0.
    /// </summary>
    public static int MaxDepth = 0;

    /// <summary>
    /// With equal control point counts this compares control points pairwise; otherwise it walks
    /// both curves with a step of epsilon.
    /// </summary>
    public static bool AreSame<TVector>(IBezier<TVector> bezier1, IBezier<TVector> bezier2, float epsilon)
      where TVector : IVector<TVector>, IEpsilonEquatable<TVector, float>
    {
      TVector[] controlPoints = bezier1.GetControlPoints().ToArray();
      TVector[] controlPoints2 = bezier2.GetControlPoints().ToArray();

      // Equal counts are matched index by index, so the same curve stored with reversed control
      // points counts as different, while curves of different degree fall through to point
      // sampling.
      if (controlPoints.Length == controlPoints2.Length)
      {
        for (int i = 0; i < controlPoints.Length; i++)
        {
          if (!controlPoints[i].EpsilonEquals(controlPoints2[i], epsilon))
            return false;
        }
        return true;
      }
      // Both curves are walked in parameter steps of epsilon until either parameter leaves [0, 1].
      float step = epsilon;

      float t1 = 0;
      float pt1 = 0;
      float t2 = 0;
      float pt2 = 0;

      // When samples disagree, the code tries setting one curve back to its previous parameter so
      // it lags one step behind the other. If neither realignment matches, the curves differ.
      while (t1 <= 1 && t2 <= 1)
      {
        var point1 = bezier1.CalculatePoint(t1);
        var point2 = bezier2.CalculatePoint(t2);

        if (!point1.EpsilonEquals(point2, epsilon))
        {
          if (bezier1.CalculatePoint(t1).EpsilonEquals(bezier2.CalculatePoint(pt2), epsilon))
            t2 = pt2;
          else if (bezier1.CalculatePoint(pt2).EpsilonEquals(bezier2.CalculatePoint(t2), epsilon))
            t1 = pt1;
          else
            return false;
        }
        else
        {
          pt1 = t1;
          t1 += step;
          pt2 = t2;
          t2 += step;
        }
      }
      // Reaching the end of either parameter range with all samples matched counts as the same
      // curve.
      return true;
    }

    public static Float2 CalculateNormal(this IBezier<Float2> bezier, float t)
    {
      return bezier.CalculateTangent(t).CcwOrt();
    }

    public static IEnumerable<TVector> EnumerateVertices<TVector>(this IEnumerable<IBezier<TVector>> beziers) 
      where TVector : IVector<TVector>
    {
      // Each curve contributes only its start point, so for an open chain the final curve's end
      // point is not listed.
      return beziers.Select(GetStartPoint);
    }

    public static IEnumerable<BezierIntersection<TVector>> FindIntersections<TVector>(this IBezier<TVector> bezier1, IBezier<TVector> bezier2, float epsilon)
      where TVector : IVector<TVector>, IEpsilonEquatable<TVector, float>
    {
      // Coincident curves would meet everywhere, so they report no intersections instead of an
      // unbounded set.
      if (AreSame(bezier1, bezier2, epsilon))
        return Enumerable.Empty<BezierIntersection<TVector>>();
      // Both parameter ranges start as the full [0, 1]; each result pairs a t on bezier1 with a t
      // on bezier2.
      var intersections = FindIntersections(bezier1, bezier2, epsilon, new Range<float>(0, 1), new Range<float>(0, 1), 0).ToArray();
      // One crossing can be found by several neighbouring sub-boxes that all shrink below epsilon.
      // Hits within 2·epsilon of each other on bezier1 are merged into one.
      var eliminated = intersections.EliminateClose(x => bezier1.CalculatePoint(x.Item1), epsilon*2);
      return eliminated.Select(t => new BezierIntersection<TVector>(bezier1, bezier2, t.Item1, t.Item2));
    }

    public static IEnumerable<RayIntersection<TVector>> FindIntersections<TVector>(this IBezier<TVector> bezier, Ray<TVector> ray, float epsilon)
      where TVector : IVector<TVector>, IEpsilonEquatable<TVector, float>
    {
      var intersections = FindIntersections(bezier, ray, epsilon, new Range<float>(0, 1), 0).ToArray();
      // Same merging as the curve–curve case, measured on the curve's own points.
      var eliminated = intersections.EliminateClose(bezier.CalculatePoint, epsilon * 2);
      return eliminated.Select(t => new RayIntersection<TVector>(t, bezier));
    }

    /// <summary>
    /// Recursively halves the curve and drops any piece whose bounding box the ray misses. A piece
    /// whose box is smaller than epsilon yields the midpoint of its parameter range. The results
    /// are produced lazily, so nothing runs until the caller enumerates them. Neighbouring halves
    /// overlap by epsilon in parameter space, so a crossing at the split is not lost.
    /// </summary>
    private static IEnumerable<float> FindIntersections<TVector>(IBezier<TVector> bezier, Ray<TVector> ray, float epsilon, Range<float> t1, int depth)
      where TVector : IVector<TVector>
    {
      if (depth > MaxDepth)
        MaxDepth = depth;
      var bounds = bezier.GetBounds();
      if (ray.Intersect(bounds))
      {
        if (bounds.GetMaxExtent() < epsilon)
        {
          // Example: a piece covering [0.25, 0.5] yields 0.375.
          yield return (t1.Max - t1.Min)/2 + t1.Min;
        }
        else
        {
          float at = 0.5f;
          // The overlap passed to Subdivide and the ±epsilon widening of the child ranges below
          // use the same epsilon. Example: t1 = [0, 1] with epsilon 0.01 gives [0, 0.51] and
          // [0.49, 1].
          var subdivide1 = bezier.Subdivide(at, epsilon);

          var item11Range = new Range<float>(t1.Min, MathHelper.Lerp(t1.Min, t1.Max, at + epsilon));
          var item12Range = new Range<float>(MathHelper.Lerp(t1.Min, t1.Max, at - epsilon), t1.Max);

          var intersections1 = FindIntersections(subdivide1.Item1, ray, epsilon, item11Range, depth + 1);
          var intersections2 = FindIntersections(subdivide1.Item2, ray, epsilon, item12Range, depth + 1);

          foreach (var t in intersections1)
          {
            yield return t;
          }

          foreach (var t in intersections2)
          {
            yield return t;
          }
        }
      }
    }

    /// <summary>
    /// Breadth-first search over pairs of sub-curves: each queue entry holds one piece of each
    /// curve and the range it covers on the original curve. Pairs whose boxes miss are dropped.
    /// Overlapping pairs are either accepted, when both boxes are below epsilon and the original
    /// curves at the range midpoints lie within epsilon, or split into four pairs.
    /// </summary>
    private static List<Alpha.Tuple<float, float>> FindIntersections<TVector>(
      IBezier<TVector> originalBezier1, 
      IBezier<TVector> originalBezier2, 
      float epsilon, 
      Range<float> originalT1, 
      Range<float> originalT2,
      int depth
    )
      where TVector : IVector<TVector>
    {
      if (depth > MaxDepth)
        MaxDepth = depth;
      var queue = new Queue<IntersectionFindParameters<TVector>>();
      var list = new List<Alpha.Tuple<float, float>>();
      queue.Enqueue(new IntersectionFindParameters<TVector>
      {
        bezier1 = originalBezier1,
        bezier2 = originalBezier2,
        t1 = originalT1,
        t2 = originalT2
      });
      while (queue.Count != 0)
      {
        // Every split adds four pairs, so overlapping boxes can multiply quickly. More than 20000
        // pending pairs abandons the search with an exception that carries both curves.
        if (queue.Count > 20000)
        {
          throw new FindBeziersIntersectionException<TVector>(epsilon, originalBezier1, originalBezier2);
        }
        var elem = queue.Dequeue();
        var bezier1 = elem.bezier1;
        var bezier2 = elem.bezier2;
        var t1 = elem.t1;
        var t2 = elem.t2;

        var bounds1 = bezier1.GetBounds();
        var bounds2 = bezier2.GetBounds();
        if (bounds1.Intersects(bounds2, 0)) //ak sa boxy prekryvaju, potom moze zacat problem
        {
          float h1 = bounds1.GetMaxExtent();
          float h2 = bounds2.GetMaxExtent();
          // Midpoints are evaluated on the original curves at the tracked parameters, not on the
          // pieces, so an accepted pair is measured against the curves the caller passed.
          var mid = Alpha.Tuple.Create(MathHelper.Lerp(t1.Min, t1.Max, 0.5f), MathHelper.Lerp(t2.Min, t2.Max, 0.5f));
          TVector midpoint1 = originalBezier1.CalculatePoint(mid.Item1);
          TVector midpoint2 = originalBezier2.CalculatePoint(mid.Item2);
          float midDistance = midpoint1.DistanceTo(midpoint2);
          if (h1 < epsilon && h2 < epsilon && midDistance < epsilon)
          {
            var intersection = new BezierIntersection<TVector>(originalBezier1, originalBezier2, mid.Item1, mid.Item2);
            intersection.AssertEpsilon(epsilon);
            list.Add(mid);
          }
          else
          {
            // Both curves are halved with zero overlap, and the ranges below use the same C and A.
            // Example: t1 = [0.5, 1] gives s1 = [0.5, 0.75] and s2 = [0.75, 1].
            float C1 = 0.5f;
            float C2 = 0.5f;
            int A1 = 0;
            int A2 = 0;
            var subdivide1 = bezier1.Subdivide(C1, A1);
            var subdivide2 = bezier2.Subdivide(C2, A2);

            var s1 = new Range<float>(t1.Min, MathHelper.Lerp(t1.Min, t1.Max, C1 + A1));
            var s2 = new Range<float>(MathHelper.Lerp(t1.Min, t1.Max, C1 - A1), t1.Max);
            var s3 = new Range<float>(t2.Min, MathHelper.Lerp(t2.Min, t2.Max, C2 + A2));
            var s4 = new Range<float>(MathHelper.Lerp(t2.Min, t2.Max, C2 - A2), t2.Max);

            // All four combinations of halves are queued; pairs that miss are pruned only when
            // dequeued.
            queue.Enqueue(new IntersectionFindParameters<TVector>
            {
              bezier1 = subdivide1.Item1,
              bezier2 = subdivide2.Item1,
              t1 = s1,
              t2 = s3
            });
            queue.Enqueue(new IntersectionFindParameters<TVector>
            {
              bezier1 = subdivide1.Item1,
              bezier2 = subdivide2.Item2,
              t1 = s1,
              t2 = s4
            });
            queue.Enqueue(new IntersectionFindParameters<TVector>
            {
              bezier1 = subdivide1.Item2,
              bezier2 = subdivide2.Item1,
              t1 = s2,
              t2 = s3
            });
            queue.Enqueue(new IntersectionFindParameters<TVector>
            {
              bezier1 = subdivide1.Item2,
              bezier2 = subdivide2.Item2,
              t1 = s2,
              t2 = s4
            });
          }
        }
      }
      return list;
    }

    private struct IntersectionFindParameters<TVector> where TVector : IVector<TVector>
    {
      public IBezier<TVector> bezier1;
      public IBezier<TVector> bezier2;
      public Range<float> t1;
      public Range<float> t2;
    }

    public class BezierIntersection<TVector> where TVector: IVector<TVector>
    {
      public readonly IBezier<TVector> Bezier1;
      public readonly IBezier<TVector> Bezier2;
      public readonly float T1;
      public readonly float T2;

      public BezierIntersection(IBezier<TVector> bezier1, IBezier<TVector> bezier2, float t1, float t2)
      {
        Bezier1 = bezier1;
        Bezier2 = bezier2;
        T1 = t1;
        T2 = t2;
      }

      public void AssertEpsilon(float epsilon)
      {
        float distance = Bezier1.CalculatePoint(T1).DistanceTo(Bezier2.CalculatePoint(T2));
        if(distance > epsilon) throw new InvalidOperationException();
      }

      public TVector CalculatePoint()
      {
        // The two evaluated points may differ by up to epsilon, so the reported point is their
        // average.
        return Bezier1.CalculatePoint(T1).Lerp(Bezier2.CalculatePoint(T2), 0.5f);
      }
    }

    public class RayIntersection<TVector> where TVector : IVector<TVector>
    {
      public readonly IBezier<TVector> Bezier;
      public readonly float T;

      public RayIntersection(float x, IBezier<TVector> bezier)
      {
        T = x;
        Bezier = bezier;
      }

      public TVector CalculatePoint()
      {
        return Bezier.CalculatePoint(T);
      }
    }

    /// <summary>
    /// Vrati najblizsi bod na krivke (aproximacne)
    /// </summary>
    public static TVector FindNearestPoint<TVector>(this IBezier<TVector> bezier, TVector point, float epsilon) where TVector : IVector<TVector>
    {
      // Builds a lookup table of ControlPointsCount·10 evenly spaced samples, picks the one with
      // the smallest squared distance and refines it. Example: a cubic has 4 control points,
      // giving 40 samples spaced 1/39 apart. Distances are squared throughout, so the epsilon
      // given to RefineProjection is squared too.
      int steps = bezier.ControlPointsCount*10;
      float step = 1f/(steps - 1);
      var lut = new LutEntry<TVector>[steps];

      float t = 0f;
      for (int i = 0; i < steps; i++)
      {
        lut[i] = new LutEntry<TVector>
        {
          Point = bezier.CalculatePoint(t),
          T = t
        };
        lut[i].Distance = lut[i].Point.DistanceToSquared(point);
        t += step;
      }

      var entry = lut.Min2(pt => pt.Distance);
      var result = RefineProjection(bezier, point, entry.T, entry.Distance, step, epsilon*epsilon);
      return result.Point;
    }

    /// <summary>
    /// Hill-climbs along t. It moves one step toward whichever neighbour, t − precision or t +
    /// precision, is closer, never stepping outside [0, 1], and halves the step when neither
    /// neighbour improves. Once the step is below the squared epsilon, it returns when a
    /// neighbour's squared distance is within that epsilon of the current one. Example: t = 0.5 and
    /// precision 1/39; if 0.5 − 1/39 is closer, t moves there and the same step is tried again.
    /// </summary>
    private static LutEntry<TVector> RefineProjection<TVector>(IBezier<TVector> bezier, TVector point, float t, float distance, float precision, float epsilon) where TVector : IVector<TVector>
    {
      while (true)
      {
        var nt = t - precision;
        var pt = t + precision;

        var npoint = bezier.CalculatePoint(nt);
        var ppoint = bezier.CalculatePoint(pt);
            
        float ndist = point.DistanceToSquared(npoint);
        float pdist = point.DistanceToSquared(ppoint);

        if (precision < epsilon)
        {
          if (MathHelper.EpsilonEquals(ndist, distance, epsilon) || MathHelper.EpsilonEquals(pdist, distance, epsilon))
            return new LutEntry<TVector>
            {
              Distance = distance,
              Point = bezier.CalculatePoint(t),
              T = t
            };
        }
        if (nt >= 0 && ndist < distance)
        {
          t = nt;
          distance = ndist;
        }
        else if (pt <= 1 && pdist < distance)
        {
          t = pt;
          distance = pdist;
        }
        else
        {
          precision *= 0.5f;
        }
      }
    }

    public static TVector GetDirection<TVector>(this IBezier<TVector> bezier) where TVector : IVector<TVector>
    {
      var controlPoints = bezier.GetControlPoints();
      // Uses the chord from the first to the last control point, which on a Bézier are its start
      // and end, so the bulge of the curve does not affect the result.
      return controlPoints.Last().Subtract(controlPoints.First()).Normalize();
    }

    public static TVector GetEndPoint<TVector>(this IBezier<TVector> bezier) where TVector : IVector<TVector>
    {
      return bezier.CalculatePoint(1);
    }

    public static TVector GetStartPoint<TVector>(this IBezier<TVector> bezier) where TVector : IVector<TVector>
    {
      return bezier.CalculatePoint(0);
    }

    /// <summary>
    /// Measures how far the control polygon strays from the chord: each inner control point's
    /// distance from the line through the first and last points is measured, and the largest
    /// distance on each side is summed. Example: inner points at 2 on one side and at 3 and 1 on
    /// the other give 2 + 3 = 5. With only two control points there are no inner points and the
    /// width is 0.
    /// </summary>
    public static float GetWidth(this IBezier<Float2> bezier)
    {
      var points = bezier.GetControlPoints();

      var line = LineN.FromPoints(points[0], points[points.Length - 1]);
      var temp = new DistancedPoint[points.Length - 2];
      for (int i = 1; i < points.Length - 1; i++)
      {
        temp[i - 1] = new DistancedPoint(line.DistanceTo(points[i]), line.GetLineSide(points[i]));
      }
      //zviazu do skupin podla toho na ktorej strane usecky sa nachadzaju
      float sum =
        temp.GroupBy(t => t.Side)
        .Select(t => t.Max(tt => tt.Distance))
        .Sum();
      return sum;
    }

    private class DistancedPoint
    {
      public readonly float Distance;
      public readonly LineExtensions.LineSide Side;

      public DistancedPoint(float distance, LineExtensions.LineSide side)
      {
        Distance = distance;
        Side = side;
      }
    }

    public static IBezier<TVector> Invert<TVector>(this IBezier<TVector> bezier) where TVector : IVector<TVector>
    {
      // Reversing the control points keeps the shape and runs the parameter backwards, so the
      // point at t becomes the point at 1 − t.
      return Bezier.Make(bezier.GetControlPoints().Reverse());
    }

    /// <summary>
    /// rozdeli krivku na menšie a zastavi sa ked je prvok mensi nez epsilon
    /// </summary>
    public static IEnumerable<BezierLinearizedSegment<TVector>> LinearizeEven<TVector>(this IBezier<TVector> bezier, float epsilon) where TVector : IVector<TVector>
    {
      // Each test goes through the segment's GetBounds, which rebuilds the sub-curve every time.
      return LinearizeGeneric(bezier, b => b.GetBounds().GetMaxExtent() > epsilon);
    }

    /// <summary>
    /// Breadth-first bisection in parameter space: the whole curve starts as one segment. Each
    /// segment that satisfies splitCondition is replaced in the linked list by its two halves, and
    /// those halves are tested again. The list stays ordered by t, and consecutive segments share
    /// end points. splitCondition must become false for small enough segments, or the loop does not
    /// end.
    /// </summary>
    public static IEnumerable<BezierLinearizedSegment<TVector>> LinearizeGeneric<TVector>(this IBezier<TVector> bezier, Func<BezierLinearizedSegment<TVector>, bool> splitCondition) where TVector : IVector<TVector>
    {
      var segmentsQueue = new Queue<ILinkedListNode<BezierLinearizedSegment<TVector>>>();
      var originalLinkedList = new LinkedList2<BezierLinearizedSegment<TVector>>();

      var initialSegment = new BezierLinearizedSegment<TVector>(0, 1, bezier.CalculatePoint(0), bezier.CalculatePoint(1), bezier);
      var node = originalLinkedList.AddTail(initialSegment);
      if (splitCondition(initialSegment))
        segmentsQueue.Enqueue(node);

      while (segmentsQueue.Count != 0)
      {
        var current = segmentsQueue.Dequeue();
        var splitted = SubdivideInfo(current.Item);

        // The halves are inserted around current before it is removed, so they take its place in
        // the list.
        var node1 = originalLinkedList.Insert(current, splitted.Item1);
        var node2 = originalLinkedList.Insert(node1, splitted.Item2);

        originalLinkedList.Remove(current);
        if (splitCondition(node1.Item))
          segmentsQueue.Enqueue(node1);
        if (splitCondition(node2.Item))
          segmentsQueue.Enqueue(node2);
      }
      return originalLinkedList;
    }

    private static Alpha.Tuple<BezierLinearizedSegment<TVector>, BezierLinearizedSegment<TVector>> SubdivideInfo<TVector>(BezierLinearizedSegment<TVector> info) where TVector : IVector<TVector>, IEpsilonEquatable<TVector, float>
    {
      // The curve is evaluated once at the midpoint and that point is shared by both halves; the
      // outer end points are reused. Example: [0.25, 0.5] splits at 0.375.
      float tt = MathHelper.Lerp(info.StartT, info.EndT, 0.5f);
      var mid = info.Bezier.CalculatePoint(tt);
      return Alpha.Tuple.Create(
        new BezierLinearizedSegment<TVector>(info.StartT, tt, info.Start, mid, info.Bezier),
        new BezierLinearizedSegment<TVector>(tt, info.EndT, mid, info.End, info.Bezier)
        );
    }

    /// <summary>
    /// A piece of a curve between StartT and EndT with its evaluated end points cached;
    /// CalculateBezier rebuilds the sub-curve itself on demand.
    /// </summary>
    public class BezierLinearizedSegment<TVector> where TVector: IVector<TVector>
    {
      public readonly float StartT;
      public readonly float EndT;

      public readonly IBezier<TVector> Bezier;
      public readonly TVector Start;
      public readonly TVector End;

      public BezierLinearizedSegment(float startT, float endT, TVector start, TVector end, IBezier<TVector> bezier)
      {
        StartT = startT;
        EndT = endT;
        Start = start;
        End = end;
        Bezier = bezier;
      }

      public static IEqualityComparer<BezierLinearizedSegment<TVector>> Comparer(float tEpsilon, float pointEpsilon)
      {
        return new BezierLinearizedSegmentEqualityComparer(tEpsilon, pointEpsilon);
      }

      public IBezier<TVector> CalculateBezier()
      {
        return Bezier.Subdivide2(StartT, EndT);
      }

      public bool EpsilonEquals(BezierLinearizedSegment<TVector> other, float tEpsilon, float pointEpsilon)
      {
        return
          MathHelper.EpsilonEquals(StartT, other.StartT, tEpsilon) &&
          MathHelper.EpsilonEquals(EndT, other.EndT, tEpsilon) &&
          Start.EpsilonEquals(other.Start, pointEpsilon) &&
          End.EpsilonEquals(other.End, pointEpsilon);
      }

      public BoundingBoxN<TVector> GetBounds()
      {
        // Every call rebuilds the sub-curve through two subdivisions.
        return CalculateBezier().GetBounds();
      }

      public override string ToString()
      {
        return "[ " + StartT.ToString("G3") + " ; " + EndT.ToString("G3") + " ]: " + Start + " : " + End;
      }

      private sealed class BezierLinearizedSegmentEqualityComparer : IEqualityComparer<BezierLinearizedSegment<TVector>>
      {
        private readonly float _tEpsilon;
        private readonly float _pointEpsilon;

        public BezierLinearizedSegmentEqualityComparer(float tEpsilon, float pointEpsilon)
        {
          _tEpsilon = tEpsilon;
          _pointEpsilon = pointEpsilon;
        }

        public bool Equals(BezierLinearizedSegment<TVector> x, BezierLinearizedSegment<TVector> y)
        {
          if (ReferenceEquals(x, y)) return true;
          if (ReferenceEquals(x, null)) return false;
          if (ReferenceEquals(y, null)) return false;
          // Same-valued segments of different runtime types are treated as unequal.
          if (x.GetType() != y.GetType()) return false;
          return x.EpsilonEquals(y, _tEpsilon, _pointEpsilon);
        }

        public int GetHashCode(BezierLinearizedSegment<TVector> obj)
        {
          // Epsilon-equal segments can differ slightly in value, so a value-based hash could
          // separate them. Returning 0 puts all segments in one bucket and leaves every decision
          // to Equals.
          return 0;
        }
      }
    }

    private struct LutEntry<TVector>
    {
      /// <summary>
      /// Squared distance to the query point.
      /// </summary>
      public float Distance;
      public TVector Point;
      public float T;
    }

    public static IEnumerable<BezierLinearizedSegment<Float2>> LinearizeMaxWidth(this IBezier<Float2> bezier, float maxWidth)
    {
      // A flatness test: each sub-curve is split until its control polygon lies within maxWidth
      // across its chord.
      return bezier.LinearizeGeneric(b => b.CalculateBezier().GetWidth() > maxWidth);
    }

    /// <summary>
    /// Uniform in parameter, not in arc length; each evaluated end point is reused as the next
    /// start. Example: points = 4 gives [0, 0.25], [0.25, 0.5], [0.5, 0.75], [0.75, 1]. With points
    /// = 0 the step is infinite and nothing is yielded.
    /// </summary>
    public static IEnumerable<BezierLinearizedSegment<TVector>> LinearizeStep<TVector>(this IBezier<TVector> bezier, int points) where TVector : IVector<TVector>
    {
      float step = 1f/points;

      var previousPoint = bezier.CalculatePoint(0);
      for (int i = 1; i <= points; i++)
      {
        var currentT = i*step;
        var previousT = (i - 1)*step;

        var currentPoint = bezier.CalculatePoint(currentT);
        yield return new BezierLinearizedSegment<TVector>(previousT, currentT, previousPoint, currentPoint, bezier);
        previousPoint = currentPoint;
      }
    }

    /// <summary>
    /// Cuts at end first and keeps the left piece. It then cuts that piece at a parameter derived
    /// from start by MathHelper.Map and keeps the right part. Either bound outside [0, 1], or start
    /// &gt; end, throws ArgumentException.
    /// </summary>
    public static IBezier<TVector> Subdivide2<TVector>(this IBezier<TVector> bezier, float start, float end) where TVector : IVector<TVector>
    {
      ThrowIfNotInZeroOne(start);
      ThrowIfNotInZeroOne(end);
      if (start > end)
        throw new ArgumentException();

      var subdivide1 = bezier.Subdivide(end, 0);
      float neTime = MathHelper.Map(start, 0, 1, 0, end);
      return subdivide1.Item1.Subdivide(neTime, 0).Item2;
    }

    private static void ThrowIfNotInZeroOne(float x)
    {
      if (x < 0 || x > 1)
        throw new ArgumentException();
    }

    public static IBezier<TVector> Transform<TVector>(this IBezier<TVector> bezier, Func<TVector, TVector> transform) where TVector : IVector<TVector>
    {
      // Bézier curves are affine-invariant, so mapping the control points equals mapping the curve
      // only when transform is affine.
      return Bezier.Make(bezier.GetControlPoints().Select(transform));
    }
  }
}
