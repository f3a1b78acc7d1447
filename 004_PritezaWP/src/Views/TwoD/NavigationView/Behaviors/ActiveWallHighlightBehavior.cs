/*
 * Draws a highlight over the wall that the navigation view reports as current. OnEvent matches bus
 * events carrying a wall: a wall sets or moves the highlight, and null clears it. The overlay
 * layer is created once per behavior and returned by GetToolOverlay, so the highlight shape stays
 * in that one layer across events.
 */
using Alpha;
using System.Linq;
using Priteza.WP.Drawing;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views.TwoD.Helpers;
using GalmeRel;
using GalmeRel.Measurements;

namespace Priteza.WP.Views.TwoD.NavigationView.Behaviors
{
    internal class ActiveWallHighlightBehavior : ToolBehaviorBase2D<NavigationView>
    {
        /// <summary>
        /// Static and shared by all instances; it pulls the Wall out of a wall-changed notification
        /// event.
        /// </summary>
        private static readonly ItemCarrierMatcher<IEvent, NavigationViewWallChangedNotificationEvent, Wall> NavigationViewCurrentWallChangedEventMatcher =
            new ItemCarrierMatcher<IEvent, NavigationViewWallChangedNotificationEvent, Wall>();

        private readonly ToolDrawingLayer _drawingLayer;

        public ActiveWallHighlightBehavior()
        {
            _drawingLayer = new ToolDrawingLayer();
        }

        public override void OnEvent(IEvent busEvent)
        {
            Wall outWall;
            // Events that don't match leave the highlight untouched.
            if (NavigationViewCurrentWallChangedEventMatcher.TryMatch(busEvent, out outWall))
            {
                if (outWall != null)
                    _drawingLayer.SetHighlightedWall(outWall);
                else
                    _drawingLayer.RemoveHighlightedWall();
            }
        }

        public override IDrawingLayer<IUiAdapterShape> GetToolOverlay()
        {
            return _drawingLayer;
        }

        private class ToolDrawingLayer : SimpleDrawingLayer2D
        {
            private IUiAdapterShape<PolygonShape> _highlightedWallShape;

            public void SetHighlightedWall(Wall wall)
            {
                // The polygon shape is created and added to the layer on the first call only;
                // later calls just replace its Path with the new wall's top outline.
                if (_highlightedWallShape == null)
                {
                    var shape = new PolygonShape();
                    shape.Pen = new Pen(Settings.HighlightWallStrokeColor, Settings.WallStrokeThickness.ToNativeUnits());
                    shape.Brush = new Brush(Settings.RectangularObjectSelectionColor);
                    _highlightedWallShape =
                        new UiAdapterShape<PolygonShape>(
                            shape,
                            ZIndexHint.WallHightlight,
                            new WallSelectionHighlightTag(wall));
                    AddItem(_highlightedWallShape);
                }
                _highlightedWallShape.Shape.Path = Distance2.ToNativeArray(WallDrawer.GetTopViewWallPolygon(wall));
            }

            public void RemoveHighlightedWall()
            {
                // Clearing the field lets the next SetHighlightedWall build and add a fresh shape,
                // and a second call in a row does nothing.
                if (_highlightedWallShape != null)
                    RemoveItem(_highlightedWallShape);
                _highlightedWallShape = null;
            }
        }
    }
}
