/*
 * Pans and zooms a 2D view from touch, mouse and keyboard input. One-finger drag and middle-button
 * drag pan by adding the press point minus the current world position to the view offset; wheel
 * and pinch zoom around the pointer; right-button drag shows a preview rectangle in a private
 * drawing layer and, on release, frames that rectangle. Press points are kept between calls, so
 * each drag's start or button press must come before its moves. The preview layer is handed out
 * through GetToolFeedbackLayer.
 */
using Alpha;
using GalmeRel.Measurements;
using Priteza.WP.Drawing;
using Priteza.WP.Drawing.Measurements;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Shared;
using Priteza.WP.Utils;
using Priteza.WP.Views.Input;
using Priteza.WP.Views.TwoD;
using Priteza.WP.Views.TwoD.Universal.WallFloor;
using GalmeRel;

namespace Priteza.WP.Views.TwoD
{
    /// <summary>
    ///     A tool behavior that implements moving and zooming behavior of views.
    /// </summary>
    public class ZoomOffsetBehaviorHelper
    {
        /// <summary>
        /// One threshold used for three different measures: the preview's smallest extent, the
        /// preview's area, and the released rectangle's area in native units.
        /// </summary>
        private const float MINIMUM_ZOOM_AREA = 5.0f;

        private readonly ToolDrawingLayer _drawingLayer;

        private readonly Framework _framework;

        private readonly IView2D _view2D;
        /// <summary>
        /// World position where the right button was held at press; anchors both the preview and
        /// the final framed rectangle.
        /// </summary>
        private Distance2 _dragStartPosition;

        /// <summary>
        /// Pan anchor set at drag start or middle-button down; every move measures its delta from
        /// this point, which is not updated during the pan.
        /// </summary>
        private Distance2 _middleButtonStartPoint;

        /// <summary>
        ///     Initializes a new instance of the <see cref="ZoomOffsetBehaviorHelper" /> class.
        /// </summary>
        /// <param name="framework">The framework.</param>
        /// <param name="view2D">The 2D view.</param>
        public ZoomOffsetBehaviorHelper(Framework framework, IView2D view2D)
        {
            this._framework = framework;
            this._view2D = view2D;
            this._drawingLayer = new ToolDrawingLayer();
        }

        #region IInputEventsListener

        public void OnDrag(TouchEvent e)
        {
            if (e.Phase == TouchPhase2.Start)
            {
                this._middleButtonStartPoint = e.World2DPosition;
                return;
            }

            if (e.Phase == TouchPhase2.Move)
            {
                // Start minus current: with start x = 100 and current x = 90 the offset grows by
                // 10 on this move.
                var delta = this._middleButtonStartPoint - e.World2DPosition;
                this._view2D.ViewOffset += delta;
            }
        }

        public void OnPinch(TouchEvent e)
        {
            // The unsnapped position is used, so snapping does not shift the zoom centre.
            var center = e.UnsnappedPosition.World2DPosition;

            // The gesture delta is negated and divided by 18000 to form the zoom amount; a delta
            // of 1800 gives -0.1.
            ZoomOffsetHelper.Pinch(
                this._view2D,
                this._framework.Animator,
                center,
                e.UnsnappedPosition.PixelPosition,
                -e.GestureDelta / 18000f);
        }

        public void OnKeyUp(KeyboardEvent e)
        {
            // Every other key release is ignored.
            if (!e.MatchesShortcut(KeyboardShortcuts.FrameAll))
            {
                return;
            }

            ZoomOffsetHelper.FrameAll(this._view2D, this._framework.Animator, animate: true, additionalScale: 1.2f);
        }

        #endregion

        #region ToolDrawingLayer

        /// <summary>
        /// Holds at most one preview polygon; _shapeAdded records whether it is currently in the
        /// layer, so removal happens only once per addition.
        /// </summary>
        private class ToolDrawingLayer : SimpleDrawingLayer2D
        {
            private UiAdapterShape<PolygonShape> _polygonShape;

            private bool _shapeAdded;

            public ToolDrawingLayer()
            {
            }

            public void RemoveZoomToSelectionShape()
            {
                if (this._polygonShape != null && this._shapeAdded)
                {
                    this.RemoveItem(this._polygonShape);
                    this._shapeAdded = false;
                }
            }

            public void UpdateZoomToSelectionShape(Distance2 startPoint, Distance2 endPoint)
            {
                var bounding = BoundingBoxN.FromPoints(startPoint.ToMM(), endPoint.ToMM());
                if (this._polygonShape != null && this._shapeAdded)
                {
                    // While the preview is shown it is dropped once its smaller side falls below
                    // 5, as in a 100 by 3 box; otherwise its path is replaced in place.
                    if (bounding.GetMinExtent() < MINIMUM_ZOOM_AREA)
                    {
                        this.RemoveZoomToSelectionShape();
                    }
                    else
                    {
                        this._polygonShape.Shape
                            .Path = BoundingBoxN.FromPoints(startPoint.ToMM(), endPoint.ToMM()).GetPolygon();
                    }
                }
                else
                {
                    // Before the preview exists, creation is gated on area instead: a 100 by 3 box
                    // (area 300) is shown, a 2 by 2 box (area 4) is not.
                    if (bounding.Area() < MINIMUM_ZOOM_AREA)
                    {
                        return;
                    }

                    var polygonShape = new PolygonShape
                    {
                        Path = bounding.GetPolygon()
                    };

                    // A new wrapper is built on each creation, so after a removal the next large
                    // enough drag adds a fresh shape.
                    this._polygonShape = new UiAdapterShape<PolygonShape>(
                        polygonShape,
                        ZIndexHint.HighlightedGizmo,
                        new ZoomToSelectionPreviewTag());
                    this._polygonShape.Shape.Brush = new Brush(Settings.ZoomToSelectionFillColor);
                    this._polygonShape.Shape.Pen = new Pen(Settings.ZoomToSelectionStrokeColor);

                    this.AddItem(this._polygonShape);
                    this._shapeAdded = true;
                }
            }
        }

        #endregion

        #region Mouse Events

        public void OnMouseDown(ToolContext context, ToolMouseEvent e)
        {
            // A middle press stops running animations, records the pan anchor and keeps simple
            // drawing mode on until the middle button is released.
            if (e.ChangedButton == MouseButton.Middle)
            {
                this.DoMouseDown(e);
                this._view2D.SimpleDrawingMode = true;
            }

            // Checks the held buttons rather than the changed one, so the anchor is re-recorded on
            // any press while right is held.
            if (e.Pressed.Has(MouseButton.Right))
            {
                this._dragStartPosition = e.UnsnappedPosition.World2DPosition;
            }
        }

        /// <summary>
        /// Cancelling the Zoom and ViewOffset animations first stops them from changing the view
        /// while the manual pan runs.
        /// </summary>
        public void DoMouseDown(ToolMouseEvent e)
        {
            this._framework.Animator.CancelAnimations(this._view2D, "Zoom");
            this._framework.Animator.CancelAnimations(this._view2D, "ViewOffset");
            this._middleButtonStartPoint = e.UnsnappedPosition.World2DPosition;
        }

        public void OnMouseMove(ToolMouseEvent e)
        {
            if (e.Pressed.Has(MouseButton.Middle))
            {
                this.DoMouseMove(e);
            }

            if (e.Pressed.Has(MouseButton.Right))
            {
                this._drawingLayer.UpdateZoomToSelectionShape(this._dragStartPosition, e.UnsnappedPosition.World2DPosition);
            }
        }

        public void DoMouseMove(ToolMouseEvent e)
        {
            var delta = this._middleButtonStartPoint - e.UnsnappedPosition.World2DPosition;
            this._view2D.ViewOffset += delta;
        }

        public void OnMouseScroll(ToolMouseEvent e)
        {
            // Only the sign matters: any positive delta zooms in, any negative delta zooms out,
            // and zero does nothing.
            if (e.ScrollDelta > 0)
            {
                ZoomOffsetHelper.ZoomIn(
                    this._view2D,
                    this._framework.Animator,
                    e.UnsnappedPosition.World2DPosition,
                    e.UnsnappedPosition.PixelPosition);
            }

            if (e.ScrollDelta < 0)
            {
                ZoomOffsetHelper.ZoomOut(
                    this._view2D,
                    this._framework.Animator,
                    e.UnsnappedPosition.World2DPosition,
                    e.UnsnappedPosition.PixelPosition);
            }
        }

        public void OnMouseUp(ToolMouseEvent e)
        {
            // Middle release only leaves simple drawing mode; the right-button branch is not
            // reached.
            if (e.ChangedButton == MouseButton.Middle)
            {
                this._view2D.SimpleDrawingMode = false;
                return;
            }

            if (e.ChangedButton == MouseButton.Right)
            {
                // The preview is removed before the size check, so it disappears even when the
                // drag is too small to frame.
                this._drawingLayer.RemoveZoomToSelectionShape();

                var rect = new Distance2Rectangle(this._dragStartPosition, e.UnsnappedPosition.World2DPosition);

                if (rect.Area().ToNativeUnits() > MINIMUM_ZOOM_AREA)
                {
                    ZoomOffsetHelper.FrameSelection(
                        this._view2D,
                        this._framework.Animator,
                        new Distance2Rectangle(this._dragStartPosition, e.UnsnappedPosition.World2DPosition),
                        true);
                }
            }
        }

        #endregion

        /// <summary>
        /// Always the same layer instance, so the caller sees the preview as it is added and
        /// removed.
        /// </summary>
        public IDrawingLayer<IUiAdapterShape> GetToolFeedbackLayer()
        {
            return this._drawingLayer;
        }
    }
}
