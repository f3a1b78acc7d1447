/*
 * Turns each edge of a wall's wall-view polygon into a line snapping primitive at the wall-view
 * wall weight, and draws the edges that get snapped to. GetSnappingPrimitives is an iterator, so
 * nothing runs until it is enumerated. Each enumeration creates a fresh Feedback and fresh
 * primitives, and registers every primitive just before yielding it.
 */
using System.Collections.Generic;
using GalmeRel;
using GalmeRel.Measurements;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Drawing;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Shared;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views.TwoD.Helpers;
using Priteza.WP.Views.TwoD.Snapping.Primitives;

namespace Priteza.WP.Views.TwoD.Snapping.SnappingInformation
{
  public class WallViewWallSnappingInformation : ISnappingInformation
  {
    private readonly Room _room;
    private readonly Wall _wall;

    public WallViewWallSnappingInformation( Wall wall, Room room )
    {
      _room = room;
      _wall = wall;
    }

    #region ISnappingInformation Members

    public IEnumerable<ISnappingPrimitive> GetSnappingPrimitives( ViewInformation viewPort )
    {
      var polygon = _wall.GetWallViewWallPolygon();

      var feedback = new Feedback();

      foreach( var segment in polygon.GetSegments() )
      {
        var line = LineN.FromPoints( segment.Start.ToNativeUnits(), segment.End.ToNativeUnits() );
        var primitive = new LineSnappingPrimitive( feedback, SnappingWeights.WallViewWall, line );
        feedback.RegisterPrimitive( primitive );
        // A caller that stops enumerating early gets only the edges yielded so far, and the later
        // edges are never registered.
        yield return primitive;
      }
    }

    #endregion

    #region Nested type: Feedback

    private class Feedback : ISnappingFeedback
    {
      /// <summary>
      /// The list grows by one entry per snap callback; duplicates are kept if an edge snaps more
      /// than once.
      /// </summary>
      private readonly List<LineN<Float2>> _lines = new List<LineN<Float2>>();

      #region ISnappingFeedback Members

      public IDrawingLayer<IUiAdapterShape> GetFeedbackDrawingLayer( float zoom )
      {
        var layer = new SimpleDrawingLayer2D( "Wall view wall snapping feedback" );
        foreach( var lineN in _lines )
        {
          layer.AddItem( CreateLineShape( lineN ) );
        }
        return layer;
      }

      #endregion

      public void RegisterPrimitive( LineSnappingPrimitive line )
      {
        // The lambda captures the parameter itself, so each handler records its own primitive's
        // line.
        line.OnSnapped = at => { _lines.Add( line.Line ); };
      }

      private UiAdapterShape<LineShape> CreateLineShape( LineN<Float2> line )
      {
        var lineShape = new LineShape
                          {
                            Line = line,
                            Pen = new Pen( Settings.ConstructionSnappingStrokeColor, Settings.ConstructionSnappingStrokeWidth )
                          };
        return new UiAdapterShape<LineShape>( lineShape, ZIndexHint.SnappingLine, new SnappingFeedbackTag() );
      }
    }

    #endregion
  }
}
