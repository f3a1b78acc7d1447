/*
 * Shared by the wall and floor tools: draws two switching arrows, one on each side of the current
 * wall, and turns a left click or tap on either arrow into a NextPreviousWallChangeEvent.
 * ViewOnFaceChanged empties the tool's drawing layer and, when a wall is given, adds the arrows.
 * GetToolOverlay returns that same layer to the view. TrySelectWall reads the view's hit-test
 * results and looks only for the arrows' invisible hitbox shapes, so clicks anywhere else do
 * nothing here.
 */
using System;
using Alpha;
using GalmeRel;
using GalmeRel.Measurements;
using Priteza.WP.Drawing;
using Priteza.WP.Drawing.Measurements;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Shared;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views.Input;
using Priteza.WP.Views.TwoD.Helpers;

namespace Priteza.WP.Views.TwoD.Universal.WallFloor
{
    /// <summary>
    /// A base-behavior for both the Wall-tool and the Floor-tool.
    /// </summary>
    public abstract class WallSwitchingBehaviorBase<T> : WallViewDependantBehavior<T> where T : View2DBase<T>
    {
        /// <summary>
        /// The layer is built once and kept for the behavior's lifetime; ViewOnFaceChanged clears
        /// and refills it.
        /// </summary>
        protected WallSwitchingBehaviorBase()
        {
            _drawingLayer = new ToolDrawingLayer();
        }

        /// <summary>
        /// Passing null leaves the layer empty, with no arrows shown.
        /// </summary>
        protected void ViewOnFaceChanged(Wall wall)
        {
            // Clear all existing shapes.
            _drawingLayer.ClearLayer();

            // If there is an active wall, show the selection arrows.
            if (wall != null)
            {
                var outlineRect = Distance2Rectangle.FromPoints(WallDrawer.GetWallViewWallPolygon(wall));
                var outlineCenter = Distance2Rectangle.FromPoints(WallDrawer.GetWallViewWallPolygon(wall)).GetCenter();
                // Half the wall width plus 300 native units puts each arrow 300 units beyond a
                // side edge. A wall 4000 wide gives 2000 + 300 = 2300, so the arrows sit at center
                // X − 2300 and center X + 2300, at the center's height.
                var widthMargin = (outlineRect.Width() / 2f) + Distance.FromNativeUnits(300f);
                var leftLocation = new Distance2(outlineCenter.X - widthMargin, outlineCenter.Y);
                var rightLocation = new Distance2(outlineCenter.X + widthMargin, outlineCenter.Y);

                _drawingLayer.AddArrow(WallIterationType.Left, leftLocation);
                _drawingLayer.AddArrow(WallIterationType.Right, rightLocation);
            }
        }

        #region Overridden Methods

        public override void OnMouseUp(ToolMouseEvent e)
        {
            // Only the left button can pick an arrow.
            if (e.ChangedButton != MouseButton.Left)
                return;

            if (Context.IsSelectionLocked)
            {
                return;
            }

            TrySelectWall();
        }

        /// <summary>
        /// base.OnTap runs first, even when a lock then stops arrow selection. Taps are also
        /// blocked by the one-finger offset lock, which mouse clicks ignore.
        /// </summary>
        public override void OnTap(TouchEvent e)
        {
            base.OnTap(e);

            if (Context.IsSelectionLocked || Context.IsOneFingerOffsetLocked)
            {
                return;
            }

            TrySelectWall();
        }

        #endregion

        #region Private Methods

        private void TrySelectWall()
        {
            // Check if we clicked on a selection arrow
            var argument = Context.View.HitTestResults2D.FindShapeWithTag(typeof(SwitchingArrowHitboxTag));

            if (argument != null)
            {
                SwitchingArrowHitboxTag tag =
                    argument.Tags.GetTagOfType<SwitchingArrowHitboxTag>();

                // tag.Type is the Left or Right value passed to AddArrow for that hitbox.
                PushEvent(new NextPreviousWallChangeEvent(tag.Type));

                return;
            }
        }

        #endregion

        #region Backing Stores

        private readonly ToolDrawingLayer _drawingLayer;

        #endregion

        #region Overrides of WallViewDependantBehaviour

        public override IDrawingLayer<IUiAdapterShape> GetToolOverlay()
        {
            return _drawingLayer;
        }

        #endregion

        /// <summary>
        /// Helper class for displaying the previous and next selection arrows.
        /// </summary>
        private class ToolDrawingLayer : SimpleDrawingLayer2D
        {
            public ToolDrawingLayer()
            {
            }

            /// <summary>
            /// Removes every arrow shape added so far.
            /// </summary>
            public void ClearLayer()
            {
                this.Clear();
            }

            /// <summary>
            /// Adds a selection arrow shape to the drawing layer.
            /// </summary>
            /// <param name="type">The type of arrow</param>
            /// <param name="location">The location of the arrow</param>
            public void AddArrow(WallIterationType type, Distance2 location)
            {
                // The points below point left, so the Left arrow keeps them as they are and the
                // Right arrow turns them 180 degrees to point right.
                Angle rotation = Angle.Zero;

                if (type == WallIterationType.Right)
                {
                    rotation = Angle.FromDegrees(180f);
                }

                // Chevron outline in unit space: x from −0.5 to 0.5, y from −0.8 to 0.8, with its
                // tip at (−0.5, 0).
                Float2[] shapePoints = new Float2[]
                                           {
                                               new Float2(-0.5f, 0.0f),
                                               new Float2(0.3f, -0.8f),
                                               new Float2(0.5f, -0.8f),
                                               new Float2(-0.3f, 0.0f),
                                               new Float2(0.5f, 0.8f),
                                               new Float2(0.3f, 0.8f),
                                           };

                // Each point is rotated about the origin, scaled by 150 and moved to the location.
                // The tip (−0.5, 0) ends up 75 units left of the location, so the arrow spans 150
                // units across and 240 units high.
                shapePoints = shapePoints.SelectArray(t => t.RotateAround(new Float2(0.0f, 0.0f), rotation).Scale(150f).Add(location.ToNativeUnits()));

                // Create a bounding box around the arrow
                BoundingBoxN<Float2> outline = BoundingBoxN.FromPoints(shapePoints);

                // The visible arrow, filled and outlined in the arrow color.
                UiAdapterShape<PolygonShape> uiAdapterShape =
                    new UiAdapterShape<PolygonShape>(
                        new PolygonShape()
                            {
                                Path = shapePoints,
                                Brush = new Brush(Settings.WallSwitchingArrowColor),
                                Pen = new Pen(Settings.WallSwitchingArrowColor, 0.0f),
                            },
                            ZIndexHint.Gizmo,
                            new SwitchingArrowTag()
                        );

                // An invisible rectangle drawn with empty colors. It carries the arrow's type, so
                // a hit anywhere in the box, the notch included, selects that arrow.
                UiAdapterShape<PolygonShape> shape =
                    new UiAdapterShape<PolygonShape>(
                        new PolygonShape()
                        {
                            Path = outline.GetPolygon(),
                            Brush = new Brush(Colors.Empty),
                            Pen = new Pen(Colors.Empty)
                        },
                            ZIndexHint.Gizmo,
                            new SwitchingArrowHitboxTag(type)
                        );

                // Both shapes use the Gizmo z-index hint.
                AddItem(uiAdapterShape);
                AddItem(shape);
            }
        }
    }
}
