/*
 * Builds line snapping primitives from a list of tiling grid segments, passing each segment's
 * endpoints through Round(1) first, and draws the lines that get snapped to. A new Feedback is
 * made per GetSnappingPrimitives call, and every primitive shares it. Each primitive's snap
 * callback records that primitive's line for the feedback layer.
 */
using System.Collections.Generic;
using Alpha;
using GalmeRel;
using Priteza.WP.Drawing;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Views.TwoD.Snapping.Primitives;

namespace Priteza.WP.Views.TwoD.Snapping.SnappingInformation
{
  public class TilingGridSnappingInformation : ISnappingInformation
  {
    private readonly List<LineSegment> _snappingLineSegments;

    public TilingGridSnappingInformation( List<LineSegment> lineSegments )
    {
      _snappingLineSegments = lineSegments;
    }

    #region ISnappingInformation Members

    public IEnumerable<ISnappingPrimitive> GetSnappingPrimitives( ViewInformation viewPort )
    {
      var feedback = new Feedback();
      var primitives = _snappingLineSegments.SelectList( t =>
          new LineSnappingPrimitive( feedback,SnappingWeights.TilingGrid, GetLine( t.Start.Round(1), t.End.Round(1) ) ) );
      feedback.RegisterPrimitives( primitives );
      return primitives;
    }

    #endregion

    private LineN<Float2> GetLine( Float2 start, Float2 end )
    {
      return LineN.FromPoints( start, end );
    }

    #region Nested type: Feedback

    private class Feedback : ISnappingFeedback
    {
      private readonly List<LineN<Float2>> _lines = new List<LineN<Float2>>();

      public IDrawingLayer<IUiAdapterShape> GetFeedbackDrawingLayer( float zoom )
      {
        // zoom is not used here; the feedback lines use the grid snapping stroke colour with no
        // width argument, whatever the zoom.
        var layer = new SimpleDrawingLayer2D( "Tiling lines snapping feedback." );
        foreach( var line in _lines )
        {
          layer.AddItem( CreateLineShape( line ) );
        }
        return layer;
      }

      public void RegisterPrimitives( LineSnappingPrimitive[] lines )
      {
        foreach( var lineSnappingPrimitive in lines )
        {
          // This local copy makes each handler capture its own primitive and add that primitive's
          // line.
          var line = lineSnappingPrimitive;
          lineSnappingPrimitive.OnSnapped = at => { _lines.Add( line.Line ); };
        }
      }

      private UiAdapterShape<LineShape> CreateLineShape( LineN<Float2> line )
      {
        var lineShape = new LineShape
                          {
                            Line = line,
                            Pen = new Pen( Settings.GridSnappingStrokeColor )
                          };
        return new UiAdapterShape<LineShape>( lineShape, ZIndexHint.SnappingLine, new SnappingFeedbackTag() );
      }
    }

    #endregion
  }
}
