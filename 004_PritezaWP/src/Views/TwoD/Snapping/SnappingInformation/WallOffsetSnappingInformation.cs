/*
 * Offers one line snapping primitive for a given line of a wall, and highlights the whole wall
 * once that line has been snapped to. GetSnappingPrimitives creates a Feedback holding the line
 * and the wall. It wraps the line in a LineSnappingPrimitive with a literal weight of 7 and
 * assigns the primitive's snap callback so the Feedback sets a snapped flag. Asking for the
 * feedback drawing is only valid after that flag is set.
 */
using System;
using System.Collections.Generic;
using GalmeRel;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Drawing;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Shared;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views.TwoD.Helpers;
using Priteza.WP.Views.TwoD.Snapping.Primitives;

namespace Priteza.WP.Views.TwoD.Snapping.SnappingInformation
{
  internal class WallOffsetSnappingInformation : ISnappingInformation
  {
    private readonly Wall _wall;
    private readonly LineN<Float2> _line;
    protected readonly Float2 _p0;
    protected readonly Float2 _p1;

    public WallOffsetSnappingInformation( Wall wall, LineN<Float2> line )
    {
      _wall = wall;
      _line = line;
    }

    #region ISnappingInformation Members

    public IEnumerable<ISnappingPrimitive> GetSnappingPrimitives( ViewInformation viewPort )
    {
      var feedback = new Feedback( _line, _wall );
      var line = new LineSnappingPrimitive( feedback, 7, _line );
      feedback.RegisterLine( line );
      return new List<ISnappingPrimitive> { line };
    }

    #endregion

    #region Nested type: Feedback

    protected class Feedback : ISnappingFeedback
    {
      private readonly LineN<Float2> _line;
      private readonly Wall _wall;
      /// <summary>
      /// The callback from RegisterLine sets this flag and nothing resets it, so once true it stays
      /// true for this Feedback.
      /// </summary>
      private bool _snapped;

      public Feedback( LineN<Float2> line, Wall wall )
      {
        _wall = wall;
        _line = line;
      }

      #region ISnappingFeedback Members

      public IDrawingLayer<IUiAdapterShape> GetFeedbackDrawingLayer( float zoom )
      {
        // Callers must only ask for feedback after the primitive has snapped; before that, this
        // throws InvalidOperationException.
        if( !_snapped )
          throw new InvalidOperationException( "getting feedback for primitive which is not snapped." );
        var layer = new SimpleDrawingLayer2D( "Wall snapping feedback." );
        // Only the wall polygon goes into this layer; the snapped line itself is not drawn here.
        var highlightShape = CreateWallHighlightShape( _wall );
        layer.AddItem( highlightShape );
        return layer;
      }

      #endregion

      public void RegisterLine( LineSnappingPrimitive line )
      {
        // The handler is assigned to OnSnapped rather than added, so it replaces any handler the
        // primitive already had.
        line.OnSnapped = at => { _snapped = true; };
      }

      private UiAdapterShape<PolygonShape> CreateWallHighlightShape( Wall wall )
      {
        // The path comes from the wall's top-view polygon via ToNativeArray and is drawn at the
        // snapping body depth hint.
        var wallShape = new PolygonShape
                          {
                            Path = wall.GetTopViewWallPolygon().ToNativeArray(),
                            Brush = new Brush( Settings.ConstructionSnappingColor ),
                            Pen =
                              new Pen( Settings.ConstructionStrokeColor )
                          };

        return new UiAdapterShape<PolygonShape>( wallShape, ZIndexHint.SnappingBody, new SnappingFeedbackTag() );
      }

      private UiAdapterShape<LineShape> CreateWallLineShape( Wall wall )
      {
        var lineShape = new LineShape
                          {
                            Line = _line,
                            Pen = new Pen( Settings.ConstructionSnappingStrokeColor, Settings.ConstructionSnappingStrokeWidth )
                          };
        return new UiAdapterShape<LineShape>( lineShape, ZIndexHint.SnappingLine, new SnappingFeedbackTag() );
      }
    }

    #endregion
  }
}
