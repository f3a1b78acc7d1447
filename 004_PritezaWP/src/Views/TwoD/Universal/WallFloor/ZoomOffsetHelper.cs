using System;
using JetBrains.Annotations;

using Alpha;

using GalmeRel.Measurements;

using Priteza.WP.Animations;
using Priteza.WP.Drawing;
using GalmeRel;
using Priteza.WP.Drawing.Measurements;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Shared;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views.TwoD.Helpers;

namespace Priteza.WP.Views.TwoD.Universal.WallFloor
{
    /// <summary>
    /// Helper class for calculating zoom and offset for the 2D view.
    /// </summary>
    public static class ZoomOffsetHelper
    {
        /// <summary>
        /// Calculates the zoom offset to zoom to a given area, maintaining aspect ratio.
        /// </summary>
        /// <param name="frameWorld">World-space frame</param>
        /// <param name="screenSize">The size of the screen in native units</param>
        /// <param name="scale">The scale that should be used.</param>
        /// <param name="offset">The offset that should be used.</param>
        public static void CalculateZoomOffsetToFit(Distance2Rectangle frameWorld, Distance2 screenSize, out float scale, out Distance2 offset)
        {
            CalculateZoomOffsetToFitImpl(frameWorld, screenSize, out scale, out offset);

            // If fitting needs more than the maximum scale, the frame is grown around its center
            // to exactly the screen size at that scale and fitted again, so the result never
            // exceeds the maximum.
            if (scale > Settings.MaximumScale)
            {
                var newFrame = Distance2Rectangle.Inflate(frameWorld.GetCenter(), screenSize / Settings.MaximumScale);

                CalculateZoomOffsetToFitImpl(newFrame, screenSize, out scale, out offset);
            }
        }

        /// <summary>
        /// Frames the current selection on the view.
        /// </summary>
        /// <param name="view2D">The 2D view</param>
        /// <param name="animator">The animator to animate the change.</param>
        /// <param name="frame">The frame to view</param>
        /// <param name="animate">Whether the change should be animated.</param>
        public static void FrameSelection(IView2D view2D, Animator animator, Distance2Rectangle frame, bool animate = true)
        {
            // Compute the scale so the selection fits using the small maximum dimension
            ViewInformation viewPortInfo = view2D.GetViewPortInfo();
            // Screen size is taken from the work area corners mapped with the current zoom and
            // offset, not the raw pixel size.
            Distance2 minScreenSpace = CoordinateSpaceConverter.WorldToScreen(viewPortInfo.WorkArea.Minimum, view2D.Zoom, view2D.ViewOffset);
            Distance2 maxScreenSpace = CoordinateSpaceConverter.WorldToScreen(viewPortInfo.WorkArea.Maximum, view2D.Zoom, view2D.ViewOffset);
            Distance2 screenSize = (maxScreenSpace - minScreenSpace);

            float scale;
            Distance2 offset;
            CalculateZoomOffsetToFit(frame, screenSize, out scale, out offset);

            // The animated target is in pixels and includes the work area origin, so the framed
            // area lands inside the work area.
            Float2 newPixelOffset = CoordinateSpaceConverter.WorldOffsetToPixelOffset(offset, scale) + view2D.WorkArea.Minimum;

            if (animate)
            {
                AnimateTo(view2D, animator, scale, newPixelOffset);
            }
            else
            {
                view2D.Zoom = scale;
                // The non-animated path applies the same work area shift, converted to world units
                // at the new scale.
                view2D.ViewOffset = offset - CoordinateSpaceConverter.PixelToWorld(view2D.WorkArea.Minimum, scale, default(Distance2));
            }
        }

        /// <summary>
        /// Zooms in the view, keeping the position under the mouse pointer at the same location.
        /// </summary>
        /// <param name="manipulator">The 2D view</param>
        /// <param name="animator">The aniamtor to animate the change.</param>
        /// <param name="mousePosition">The position of the mouse pointer in world space.</param>
        /// <param name="untransformedMousePosition">The position of the mouse pointer in pixel space.</param>
        public static void ZoomIn(IView2D manipulator, Animator animator, Distance2 mousePosition, Float2 untransformedMousePosition)
        {
            // Reads the animation target rather than the current zoom, so repeated wheel steps
            // during an animation build on where it is heading.
            AnimatableScaleOffset targetOffset = GetAnimatableScaleOffset(animator, manipulator);

            float oldScale = targetOffset.Zoom;
            // Clamped at the maximum; when already there no zoom is started.
            float newScale = oldScale * Settings.ScaleMultiplier;
            if (newScale > Settings.MaximumScale)
            {
                newScale = Settings.MaximumScale;
            }

            if (!MathHelper.EpsilonEquals(newScale, oldScale, Single.Epsilon))
            {
                ZoomInOut(manipulator, animator, mousePosition, untransformedMousePosition, newScale, true);
            }
        }

        /// <summary>
        /// Zooms out the view, keeping the position under the mouse pointer at the same location.
        /// </summary>
        /// <param name="manipulator">The 2D view</param>
        /// <param name="animator">The aniamtor to animate the change.</param>
        /// <param name="mousePosition">The position of the mouse pointer in world space.</param>
        /// <param name="untransformedMousePosition">The position of the mouse pointer in pixel space.</param>
        public static void ZoomOut(IView2D manipulator, Animator animator, Distance2 mousePosition, Float2 untransformedMousePosition)
        {
            AnimatableScaleOffset targetOffset = GetAnimatableScaleOffset(animator, manipulator);

            float oldScale = targetOffset.Zoom;
            // Clamped at the minimum; when already there no zoom is started.
            float newScale = oldScale / Settings.ScaleMultiplier;
            if (newScale < Settings.MinimumScale)
            {
                newScale = Settings.MinimumScale;
            }

            if (!MathHelper.EpsilonEquals(newScale, oldScale, Single.Epsilon))
            {
                ZoomInOut(manipulator, animator, mousePosition, untransformedMousePosition, newScale, true);
            }
        }

        /// <summary>
        /// Applies a pinch gesture to the view.
        /// </summary>
        /// <param name="manipulator">The 2D view</param>
        /// <param name="animator">The aniamtor to animate the change.</param>
        /// <param name="mousePosition">The position of the mouse pointer in world space.</param>
        /// <param name="untransformedMousePosition">The position of the mouse pointer in pixel space.</param>
        /// <param name="pinchDelta">The amount of pinch that was applied.</param>
        public static void Pinch(IView2D manipulator, Animator animator, Distance2 mousePosition, Float2 untransformedMousePosition, float pinchDelta)
        {
            // Pinch adds the delta to the current zoom instead of multiplying, then clamps to the
            // allowed range and applies it without animation.
            float newScale = manipulator.Zoom + pinchDelta;
            
            if (newScale < Settings.MinimumScale)
            {
                newScale = Settings.MinimumScale;
            }

            if (newScale > Settings.MaximumScale)
            {
                newScale = Settings.MaximumScale;
            }

            if (!MathHelper.EpsilonEquals(newScale, manipulator.Zoom, Single.Epsilon))
            {
                ZoomInOut(manipulator, animator, mousePosition, untransformedMousePosition, newScale, false);
            }
        }

        #region Private Methods

        private static void AnimateTo(IView2D manipulator, Animator animator, float zoom, Float2 pixelOffset, bool ease = true)
        {
            animator.Animate<IView2D, AnimatableScaleOffset>(
                manipulator,
                "AnimatableScaleOffset",
                new ScaleOffsetAnimator(manipulator.AnimatableScaleOffset, new AnimatableScaleOffset(zoom, pixelOffset)),
                TimeSpan.FromMilliseconds(Settings.ZoomAnimationTimeMs),
                ease);
        }

        private static void CalculateZoomOffsetToFitImpl(Distance2Rectangle frameWorld, Distance2 screenSize, out float zoom, out Distance2 offset)
        {
            // Scale that fits the whole frame into the screen size.
            zoom = frameWorld.CalculateScaleToFit(screenSize);

            // Starting with the frame's minimum corner, one axis is padded so the frame sits
            // centered on the axis with spare room. Example: frame 1000 wide at zoom 0.5 gives 500
            // on an 800 screen, so offset moves left by (800-500)/2/0.5 = 300.
            offset = frameWorld.Minimum;

            var zoomedSize = frameWorld.GetDimensions() * zoom;

            if (zoomedSize.X < screenSize.X)
            {
                // Need to center it in X
                offset -= new Distance2((screenSize.X - zoomedSize.X) / 2.0f / zoom, Distance.Zero);
            }
            else
            {
                // Need to center it in Y
                offset -= new Distance2(Distance.Zero, (screenSize.Y - zoomedSize.Y) / 2.0f / zoom);
            }
        }

        private static AnimatableScaleOffset GetAnimatableScaleOffset(Animator animator, IView2D manipulator)
        {
            return animator.GetAnimationTarget<AnimatableScaleOffset>(manipulator, "AnimatableScaleOffset");
        }

        private static void ZoomInOut(IView2D manipulator, Animator animator, Distance2 worldSpaceMousePosition, Float2 pixelSpaceMousePosition, float newScale, bool animate)
        {
            // The old offset and zoom come from the animation target so they agree with the zoom
            // steps above.
            AnimatableScaleOffset targetOffset = GetAnimatableScaleOffset(animator, manipulator);


            // Find the old mouse coordinates in world space.
            Distance2 oldWorldSpace = CoordinateSpaceConverter.PixelOffsetToWorldOffset(targetOffset.PixelOffset, targetOffset.Zoom);
            // Maps the mouse pixel with the new scale but the old offset; the difference to the
            // real world position is how far the view must shift to keep that world point under
            // the pointer.
            Distance2 oldMousePosition = CoordinateSpaceConverter.PixelToWorld(pixelSpaceMousePosition, newScale, oldWorldSpace);

            // This value is the amount we need to translate the viewport
            Distance2 delta = oldMousePosition - worldSpaceMousePosition;
            Distance2 newWorldSpace = oldWorldSpace - delta;

            Float2 newPixelOffset = CoordinateSpaceConverter.WorldOffsetToPixelOffset(newWorldSpace, newScale);
            // Animated zooms run without easing.
            if (animate)
            {
                AnimateTo(manipulator, animator, newScale, newPixelOffset, false);
            }
            else
            {
                manipulator.Zoom = newScale;
                manipulator.ViewOffset = newWorldSpace;
            }
        }

        #endregion

        public static void FrameAll([NotNull] IView2D view2D, [NotNull] Animator animator, bool animate = true, float additionalScale = 1.2f)
        {
            // Both arguments are checked here because the bounds and framing use them right away.
            if (view2D == null)
            {
                throw new ArgumentNullException("view2D");
            }
            if (animator == null)
            {
                throw new ArgumentNullException("animator");
            }

            var calculator = new ShapeBoundsCalculator();

            // Fit all the visible objects into the view.
            foreach (IUiAdapterShape shape in view2D.VisibleShapes)
            {
                shape.Visit(calculator);
            }

            var rect = calculator.Distance2Rectangle;
            // With no usable bounds (null, a single point, or infinite coordinates from an empty
            // point set), a default frame at the origin with the view's aspect ratio is shown
            // instead.
            if (rect == null || rect.Minimum == rect.Maximum || Single.IsInfinity(rect.Minimum.X.ToNativeUnits()))
            {
                var aspect = view2D.PixelSize.Y / view2D.PixelSize.X;
                var size = Settings.DefaultZoom * aspect;

                var frame = new Distance2Rectangle(Distance2.Zero, new Distance2(Settings.DefaultZoom, size));

                FrameSelection(view2D, animator, frame, animate);
                return;
            }

            // Grows the bounds, by 1.2 by default, so shapes do not touch the view edges.
            rect = rect.Scale(additionalScale);

            FrameSelection(view2D, animator, rect, animate);
        }
    }
}
