/*
 * Draws the room's walls as filled polygons in an XY 2D view and gives one wall, the manipulated
 * one, a separate fill color. The constructor subscribes to room and wall update events and routes
 * each one to the drawing layer. A room invalidation rebuilds every polygon from
 * Framework.Room.Walls, while added, removed and invalidated walls are handled one at a time. Each
 * handler dereferences _drawingLayer, so MakeViewDrawingLayer must have run before any update
 * event fires. Changing ManipulatedWall only repaints the previous wall, and the new one takes the
 * draw fill on its next add or invalidate.
 */
using System;
using System.Collections.Generic;
using GalmeRel;
using Alpha;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Drawing;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Serialization;
using Priteza.WP.Views.Input;
using Priteza.WP.Views.TwoD.FloorView;
using Priteza.WP.Views.TwoD.Universal.FloorNavigation;
using Priteza.WP.Views.TwoD.Universal.WallFloor;
using Priteza.WP.Views.TwoD.WallView.Behaviors;

namespace Priteza.WP.Views.TwoD.WallDrawingView
{
    public class WallDrawingView : View2DBase<WallDrawingView>
    {
        WallDrawingViewDrawingLayer _drawingLayer;
        Wall _manipulatedWall;

        public WallDrawingView(Framework framework, Priteza.WP.Views.Input.IUiAdapter uiAdapter)
            : base(framework, uiAdapter)
        {
            // A room-level invalidation discards the per-wall shapes and rebuilds them for the
            // room's current walls.
            AddSubscription(UpdatesManager.RoomInvalidated.Subscribe(WeakEventHandle, RecreateShapes));

            AddSubscription(UpdatesManager.Wall.Added.Subscribe(WeakEventHandle, wall =>
            {
                _drawingLayer.AddWall(wall);

                // A wall that is already the manipulated one when it is added is repainted with
                // the draw fill right away, so it does not wait for an invalidation.
                if (ReferenceEquals(wall, ManipulatedWall))
                {
                    _drawingLayer.RefreshWall(wall, Settings.WallDrawFillColor);
                }
            }));

            // Removal drops the polygon and forgets the wall if it was the manipulated one.
            AddSubscription(UpdatesManager.Wall.Removed.Subscribe(WeakEventHandle, wall =>
            {
                _drawingLayer.RemoveWallPolygon(wall);

                if (ReferenceEquals(wall, _manipulatedWall))
                {
                    _manipulatedWall = null;
                }
            }));

            // Every invalidation repaints the wall's geometry, and the fill depends only on
            // whether it is the manipulated wall at that moment.
            AddSubscription(UpdatesManager.Wall.Invalidated.Subscribe(WeakEventHandle, wall =>
            {
                if (ReferenceEquals(wall, ManipulatedWall))
                {
                    _drawingLayer.RefreshWall(wall, Settings.WallDrawFillColor);
                }
                else
                {
                    _drawingLayer.RefreshWall(wall, Settings.ConstructionFillColor);
                }
            }));
        }

        internal Wall ManipulatedWall
        {
            get => _manipulatedWall;
            set 
            {
                // The outgoing wall goes back to the construction fill, except on handheld devices
                // where it keeps its current fill. The incoming wall is not repainted here.
                if (_manipulatedWall != null && !Settings.IsHandHeldDevice)
                {
                    _drawingLayer.RefreshWall(_manipulatedWall, Settings.ConstructionFillColor);                    
                }

                _manipulatedWall = value;
            }
        }

        public override IEnumerable<ToolBehaviorBase<WallDrawingView>> GetStaticBehaviors()
        {
            yield return new WallOutlineBehavior<WallDrawingView>(Settings.WallStrokeThickness, false);
            yield return new ZoomOffsetBehavior<WallDrawingView>();
        }

        public override EntityHighlightBehaviorBase<WallDrawingView> GetHighlightBehavior()
        {
            return null;
        }

        public override CoordinateSpace2d GetCoordinateSpace()
        {
            return CoordinateSpace2d.XYSpace;
        }

        protected override IDrawingLayer<Priteza.WP.Drawing.Shapes.IUiAdapterShape> MakeViewDrawingLayer()
        {
            // The layer is kept in a field because the event handlers registered in the
            // constructor all work through it.
            _drawingLayer = new WallDrawingViewDrawingLayer(this, new ToleranceSet(Settings.RoofBevelPickTolerance, Settings.WallPickTolerance, Settings.BlockPickTolerance, Settings.AperturePickTolerance, Settings.SaniPickTolerance, Settings.RegionPickTolerance), "Wall drawing view");

            return _drawingLayer;
        }

        void RecreateShapes()
        {            
            _drawingLayer.RecreateWallPolygons(Framework.Room.Walls);
        }
    }

    class WallDrawingViewDrawingLayer : FloorViewDrawingLayer<WallDrawingView>
    {
        public WallDrawingViewDrawingLayer(WallDrawingView owner, ToleranceSet toleranceSet, string name) : base(owner, toleranceSet, name)
        {
        }

        /// <summary>
        /// Expects the wall to already have an entry in WallPolygons. It replaces the brush and
        /// recomputes the path from the wall's current geometry, so moved or resized walls redraw
        /// correctly.
        /// </summary>
        public void RefreshWall(Wall wall, Float4 brushColor)
        {
            var uiAdapterShape = WallPolygons[wall];
            var polygonShape = uiAdapterShape.Shape;
            // uiAdapterShape.Shape and polygonShape are the same object, so the brush and path
            // both land on one shape.
            uiAdapterShape.Shape.Brush = new Brush(brushColor);            
            polygonShape.Path = FloorViewDrawingLayer<WallDrawingView>.GetWallPolygon(wall);
        }
    }
}
