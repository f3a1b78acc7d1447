/*
 * Turns a given list of tiling centre lines into line snapping primitives, and draws only the
 * lines that were actually snapped to. Each GetSnappingPrimitives call makes a fresh Feedback. It
 * wraps every line in a LineSnappingPrimitive at the tiling grid weight and hooks each primitive's
 * snap callback to that Feedback, which then renders the recorded lines.
 */
using System.Collections.Generic;
using Alpha;
using GalmeRel;
using Priteza.WP.Drawing;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Views.TwoD.Snapping.Primitives;

namespace Priteza.WP.Views.TwoD.Snapping.SnappingInformation
{
  public class TilingCenterLinesSnappingInformation : ISnappingInformation
  {
    /// <summary>
    /// The field keeps a reference to the list that was passed in, and the list is read on each
    /// call, so later changes to it show up in the next batch of primitives.
    /// </summary>
    private readonly List<LineN<Float2>> _snappingLines;

    public TilingCenterLinesSnappingInformation( List<LineN<Float2>> lines )
    {
      _snappingLines = lines;
    }

    #region ISnappingInformation Members

    public IEnumerable<ISnappingPrimitive> GetSnappingPrimitives( ViewInformation viewPort )
    {
      var feedback = new Feedback();
      var primitives = _snappingLines.SelectList( t =>
        new LineSnappingPrimitive( feedback,SnappingWeights.TilingGrid, t ) );
      feedback.RegisterPrimitives( primitives );
      return primitives;
    }

    #endregion

    #region Nested type: Feedback

    private class Feedback : ISnappingFeedback
    {
      private readonly List<LineN<Float2>> _lines = new List<LineN<Float2>>();

      public IDrawingLayer<IUiAdapterShape> GetFeedbackDrawingLayer( float zoom )
      {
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
          var line = lineSnappingPrimitive;
          // Each snap appends the primitive's line, so a line snapped twice is drawn twice.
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
