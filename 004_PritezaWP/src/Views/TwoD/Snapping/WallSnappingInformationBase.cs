/*
 * Base for snapping information tied to one wall: subclasses build their own primitives, and the
 * shared Feedback draws the wall highlight plus the snapped line. A subclass must create the
 * Feedback with its line and call RegisterLine on the primitive. It must only ask for the drawing
 * layer after that primitive has snapped.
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

namespace Priteza.WP.Views.TwoD.Snapping
{
  public abstract class WallSnappingInformationBase : ISnappingInformation
   {
     /// <summary>
     /// The wall is stored as passed; subclasses read it to build their lines and to create the
     /// Feedback.
     /// </summary>
     protected readonly Wall Wall;
     public abstract IEnumerable<ISnappingPrimitive> GetSnappingPrimitives( ViewInformation viewPort );

     public WallSnappingInformationBase( Wall wall )
     {
       Wall = wall;
     }

     #region Nested type: Feedback

     protected class Feedback : ISnappingFeedback
     {
       private readonly LineN<Float2> _line;
       private readonly Wall _wall;
       /// <summary>
       /// Only the handler set in RegisterLine makes this flag true, and nothing clears it.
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
         // Throws InvalidOperationException if called before any snap, because feedback is only
         // defined for a snapped primitive.
         if( !_snapped ) throw new InvalidOperationException( "getting feedback for primitive which is not snapped." );
         var layer = new SimpleDrawingLayer2D( "Wall snapping feedback." );
         var highlightShape = CreateWallHighlightShape( _wall );
         layer.AddItem( highlightShape );
         layer.AddItem( CreateWallLineShape( _wall ) );
         return layer;
       }

       #endregion

       public void RegisterLine( LineSnappingPrimitive line )
       {
         // The handler is assigned to OnSnapped rather than added, replacing any earlier handler
         // on that primitive.
         line.OnSnapped = at => { _snapped = true; };
       }

       private UiAdapterShape<PolygonShape> CreateWallHighlightShape( Wall wall )
       {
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
         // Draws the line given to the constructor, not one taken from the wall argument, and
         // places it above the wall body through the snapping line hint.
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
