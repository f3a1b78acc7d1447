/*
 * Holds a cubic Bézier curve as four points and evaluates it in Bernstein form: CalculatePoint
 * weights start, control1, control2 and end by (1−t)³, 3(1−t)²t, 3(1−t)t² and t³, and
 * CalculateTangent normalizes the derivative. Bounds come from the four control points, which
 * enclose the curve. Conversion, splitting and the control point array use start, control1,
 * control2, end order. The constructor instead takes start and end first, so any code building a
 * Bezier3 from such an array must reorder it.
 */
using Alpha;

namespace GalmeRel.Shapes2
{
  public class Bezier3<TVector> : IBezier<TVector> where TVector : IVector<TVector>
  {
    public Bezier3(TVector start, TVector end, TVector control1, TVector control2)
    {
      _start = start;
      _end = end;
      _control1 = control1;
      _control2 = control2;
    }

    public NBezier<TVector> ToNBezier()
    {
      return new NBezier<TVector>(new[] { _start, _control1, _control2, _end });
    }

    private readonly TVector _start;
    private readonly TVector _end;
    private readonly TVector _control1;
    private readonly TVector _control2;

    public TVector CalculateTangent(float t)
    {
      float t2 = 1 - t;
      float t2sqr = t2 * t2;
      float tsqr = t * t;
      // Derivative 3(1−t)²(P1−P0) + 6(1−t)t(P2−P1) + 3t²(P3−P2), normalized so only its direction
      // is returned.
      return _control1.Subtract(_start).Scale(3).Scale(t2sqr)
             .Add(_control2.Subtract(_control1).Scale(6).Scale(t2).Scale(t))
             .Add(_end.Subtract(_control2).Scale(3).Scale(tsqr))
             .Normalize();
    }

    public TVector CalculatePoint(float t)
    {
      float t2 = 1 - t;
      float t2sqr = t2*t2;
      float t2cube = t2sqr*t2;
      float tsqr = t*t;
      float tcube = tsqr*t;
      // Example t = 0.5: weights 1/8, 3/8, 3/8, 1/8, which sum to 1 for every t.
      return _start.Scale(t2cube)
             .Add(_control1.Scale(3*t2sqr*t))
             .Add(_control2.Scale(3*t2*tsqr))
             .Add(_end.Scale(tcube));
    }

    public BoundingBoxN<TVector> GetBounds()
    {
      // The box of the control points always contains the curve but can be larger than the curve's
      // tight bounds.
      return BoundingBoxN.FromPoints(new[]
      {
        _start, _control1, _control2, _end
      }.Enumerate());
    }

    /// <summary>
    /// Both halves keep the start, control1, control2, end order; the constructor takes start and
    /// end first, then the two control points.
    /// </summary>
    public Tuple<IBezier<TVector>, IBezier<TVector>> Subdivide(float t, float overlap)
    {
      var vectors = NBezier<TVector>.Subdivide(new[]
      {
        _start,
        _control1,
        _control2,
        _end
      }, t, overlap);
      return new Tuple<IBezier<TVector>, IBezier<TVector>>(
        new Bezier3<TVector>(vectors.Item1[0], vectors.Item1[3], vectors.Item1[1], vectors.Item1[2]),
        new Bezier3<TVector>(vectors.Item2[0], vectors.Item2[3], vectors.Item2[1], vectors.Item2[2])
        );
    }

    public int ControlPointsCount { get { return 4; } }
    public TVector[] GetControlPoints()
    {
      return new[] { _start, _control1, _control2, _end };
    }
  }
}
