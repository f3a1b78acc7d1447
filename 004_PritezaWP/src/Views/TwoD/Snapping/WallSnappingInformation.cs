/*
 * Offers a wall's centre line, from the start knot to the end knot in millimetres, as one line
 * snapping primitive at wall weight. It uses the base Feedback to highlight the wall once the line
 * has snapped.
 */
using System.Collections.Generic;
using System.Linq;
using GalmeRel;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views.TwoD.Snapping.Primitives;

namespace Priteza.WP.Views.TwoD.Snapping
{
  public class WallSnappingInformation : WallSnappingInformationBase
  {
    public WallSnappingInformation( Wall wall )
      : base( wall )
    {
    }

    #region Implementation of ISnappingInformation

    public override IEnumerable<ISnappingPrimitive> GetSnappingPrimitives( ViewInformation viewPort )
    {
      LineN<Float2> centerLine;

      // When no line can be made from the two knot locations, the wall contributes no primitives.
      if( !LineN.TryMakeFromPoints( Wall.StartKnot.Location.ToMM(), Wall.EndKnot.Location.ToMM(), out centerLine ) ) return Enumerable.Empty<ISnappingPrimitive>();

      var feedback = new Feedback( centerLine, Wall );
      var lineSnappingPrimitive = new LineSnappingPrimitive( feedback, SnappingWeights.Wall, centerLine );
      feedback.RegisterLine( lineSnappingPrimitive );
      return new List<ISnappingPrimitive> { lineSnappingPrimitive };
    }
    #endregion
  }
}
