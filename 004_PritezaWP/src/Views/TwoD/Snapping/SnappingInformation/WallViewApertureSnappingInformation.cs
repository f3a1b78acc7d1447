/*
 * Makes line snapping primitives from the outline of an aperture as seen in a wall view, and draws
 * that outline plus any outline edges that were snapped to. The constructor keeps Clone() of the
 * aperture's position together with the 2D coordinate space. Each GetSnappingPrimitives call
 * builds the wall-view shape in that space and turns each segment into a named primitive at block
 * weight. It registers all of these primitives with one new Feedback. That Feedback draws the full
 * shape highlight, then one line per recorded snap.
 */
using System.Collections.Generic;
using System.Linq;
using Alpha;
using GalmeRel;
using Priteza.WP.Drawing;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views.TwoD.Helpers;
using Priteza.WP.Views.TwoD.Snapping.Primitives;

namespace Priteza.WP.Views.TwoD.Snapping.SnappingInformation
{
  public class WallViewApertureSnappingInformation : ISnappingInformation
   {
     /// <summary>
     /// Set from Clone() on the aperture's position, so later calls work from this stored object
     /// rather than reading block.Position again.
     /// </summary>
     private readonly BoxObjectPositionInfo _block;
     private readonly CoordinateSpace2d _coordinateSpace;

     public WallViewApertureSnappingInformation( Aperture block, CoordinateSpace2d space )
     {
       _block = block.Position.Clone();
       _coordinateSpace = space;
     }

     #region ISnappingInformation Members

     public IEnumerable<ISnappingPrimitive> GetSnappingPrimitives( ViewInformation viewPort )
     {
       var feedback = new Feedback( _block,_coordinateSpace );
        // The segments come from the wall-view shape in the coordinate space with true passed to
        // GetSegments, as does the highlight.
        var lines = _block.GetWallViewShape( _coordinateSpace ).ToNativeArray().GetSegments( true ).Select( t =>
           new LineSnappingPrimitive( feedback,SnappingWeights.Block, LineN.FromPoints( t.Start, t.End ) ){Name = "Wall view aperture snapping"} ).ToArray();
       // Registration comes after ToArray so the handlers are attached to the same primitive
       // objects that are returned; a lazy Select would build new primitives on each enumeration.
       feedback.RegisterLines( lines );
       return lines;
     }

     #endregion

     #region Nested type: Feedback

     private class Feedback : ISnappingFeedback
     {
       private readonly BoxObjectPositionInfo _block;
       private readonly CoordinateSpace2d _coordinateSpace;
       private readonly List<LineN<Float2>> _lines = new List<LineN<Float2>>();

       public Feedback( BoxObjectPositionInfo block, CoordinateSpace2d space )
       {
         _block = block;
         _coordinateSpace = space;
       }

       #region ISnappingFeedback Members

       public IDrawingLayer<IUiAdapterShape> GetFeedbackDrawingLayer( float zoom )
       {
         // There is no snapped check here: the highlight is drawn even if no edge has snapped, in
         // which case the line list is empty.
         var layer = new SimpleDrawingLayer2D( "Wall view aperture snapping feedback." );
         var highlightShape = CreateBlockHighlightShape( _block );
         layer.AddItem( highlightShape );
         foreach( var lineN in _lines )
         {
           layer.AddItem( CreateBlockLineShape( lineN ) );
         }
         return layer;
       }

       #endregion

       public void RegisterLines( LineSnappingPrimitive[] lines )
       {
         foreach( var lineSnappingPrimitive in lines )
         {
           var line = lineSnappingPrimitive;
           lineSnappingPrimitive.OnSnapped = at => { _lines.Add( line.Line ); };
         }
       }

       private UiAdapterShape<PolygonShape> CreateBlockHighlightShape( BoxObjectPositionInfo block )
       {
         var blockShape = new PolygonShape
                            {
                              Path = block.GetWallViewShape( _coordinateSpace ).ToNativeArray(),
                              Brush = new Brush( Settings.ConstructionSnappingColor ),
                              Pen = new Pen( Settings.ConstructionStrokeColor )
                            };

         // This shape carries a HighlightTag for the block in addition to the snapping feedback
         // tag.
         return new UiAdapterShape<PolygonShape>( blockShape, ZIndexHint.SnappingBody, new HighlightTag<BoxObjectPositionInfo>( block ), new SnappingFeedbackTag() );
       }

       private UiAdapterShape<LineShape> CreateBlockLineShape( LineN<Float2> lineN )
       {
         var lineShape = new LineShape
                           {
                             Line = lineN,
                             Pen = new Pen( Settings.ConstructionSnappingStrokeColor, Settings.ConstructionSnappingStrokeWidth )
                           };
         return new UiAdapterShape<LineShape>( lineShape, ZIndexHint.SnappingLine, new SnappingFeedbackTag() );
       }
     }
     #endregion
   }
}
