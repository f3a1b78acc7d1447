/*
 * Pairs a sequence of SnappedPoint values with a Float2 Delta; the constructor sets both readonly
 * fields once.
 */
using System.Collections.Generic;
using GalmeRel;

namespace Priteza.WP.Views.TwoD.Snapping
{
  public class SnappingResult
  {
    public readonly IEnumerable<SnappedPoint> SnappedPoints;
    public readonly Float2 Delta;

    public SnappingResult( IEnumerable<SnappedPoint> snappedPoints, Float2 delta )
    {
      SnappedPoints = snappedPoints;
      Delta = delta;
    }
  }
}
