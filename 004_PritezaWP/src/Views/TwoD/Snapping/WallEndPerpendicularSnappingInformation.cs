/*
 * Offers a single line snapping primitive through a wall's open knot, along the CcwOrt() of the
 * wall direction. It reuses the base wall Feedback to highlight the wall once the line has
 * snapped.
 */
using System.Collections.Generic;
using System.Linq;
using GalmeRel;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views.TwoD.Snapping.Primitives;

namespace Priteza.WP.Views.TwoD.Snapping
{
  public class WallEndPerpendicularSnappingInformation : WallSnappingInformationBase
  {
    private readonly WallKnot1 _knot;

    public WallEndPerpendicularSnappingInformation( WallKnot1 openKnot ) : base( openKnot.Wall )
    {
      _knot = openKnot;
    }

    #region ISnappingInformation Members

    public override IEnumerable<ISnappingPrimitive> GetSnappingPrimitives( ViewInformation viewPort )
    {
      LineN<Float2> line;

      // The second point is the knot location plus the CcwOrt() wall direction scaled by 5; if no
      // line can be made from the two points, no primitives are returned.
      if( !LineN.TryMakeFromPoints( _knot.Location.ToNativeUnits(),
        WallTools.GetDirection( Wall ).CcwOrt().Scale( 5 ) + _knot.Location.ToNativeUnits(),
        out line ) ) return Enumerable.Empty<ISnappingPrimitive>();

      var feedback = new Feedback( line, Wall );
      var lineSnappingPrimitive = new LineSnappingPrimitive( feedback, SnappingWeights.Wall, line );
      feedback.RegisterLine( lineSnappingPrimitive );
      return new List<ISnappingPrimitive> { lineSnappingPrimitive };
    }
    #endregion
  }
}
