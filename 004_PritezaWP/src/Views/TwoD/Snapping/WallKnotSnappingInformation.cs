/*
 * Offers a wall knot as a single point snapping primitive and marks each point where snapping
 * happened with a small ring. The primitive sits at the knot location in millimetres and gets the
 * Feedback's OnSnapped as its callback, so every snap records the point in the Feedback. Drawing
 * then adds one Pie per recorded point on top of what FeedbackBase draws.
 */
using System.Collections.Generic;
using Alpha;
using GalmeRel;
using Priteza.WP.Drawing;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Shared;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views.TwoD.Snapping.Primitives;

namespace Priteza.WP.Views.TwoD.Snapping
{
  public class WallKnotSnappingInformation : ISnappingInformation
   {
     private readonly WallKnot _knot;

     public WallKnotSnappingInformation( WallKnot knot )
     {
       _knot = knot;
     }

     #region ISnappingInformation Members
     public IEnumerable<ISnappingPrimitive> GetSnappingPrimitives( ViewInformation viewPort )
     {
       var feedback = new Feedback( _knot );
       var primitive = new PointSnappingPrimitive( _knot.Location.ToMM(), feedback.OnSnapped, feedback, SnappingWeights.WallKnot );
       return new List<ISnappingPrimitive> { primitive };
     }
     #endregion

     #region Nested type: Feedback

     private class Feedback : FeedbackBase
     {
       private readonly WallKnot _knot;
       private readonly List<Float2> _snappedPoints = new List<Float2>();

       public Feedback( WallKnot knot )
       {
         _knot = knot;
       }

       #region FeedbackBase Members

       protected override void FillDrawingLayer( SimpleDrawingLayer2D layer, float zoom )
       {
         base.FillDrawingLayer( layer, zoom );
         foreach( var float2 in _snappedPoints )
         {
           // Both radii take a 3 mm screen distance through ScreenToWorld at the given zoom, so
           // the ring is sized for the current zoom rather than in fixed world units.
           var pie = new UiAdapterShape<Pie>( new Pie
                                                {
                                                  Location = float2,
                                                  RadiusX = CoordinateSpaceConverter.ScreenToWorld(GalmeRel.Measurements.Distance.FromMM( 3 ), zoom ).ToMM(),
                                                  RadiusY = CoordinateSpaceConverter.ScreenToWorld(GalmeRel.Measurements.Distance.FromMM( 3 ), zoom ).ToMM(),
                                                  Pen = new Pen( Settings.ConstructionSnappingStrokeColor, 2 ),
                                                  Brush = new Brush( Colors.Empty )
                                                }, ZIndexHint.SnappingLine, new SnappingFeedbackTag() );
           layer.AddItem( pie );
         }
       }

       #endregion

       public override void OnSnapped( Float2 at )
       {
         // The base handler runs first, then the point is stored; every snap adds an entry,
         // including repeats.
         base.OnSnapped( at );
         _snappedPoints.Add( at );
       }
     }

     #endregion
  }
}
