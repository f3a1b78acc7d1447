/*
 * Carries one mouse event from the frontend: which button changed, which are pressed, the scroll
 * delta, the unsnapped screen position and the view it targets. The shorter constructors all chain
 * to the full one, filling MouseButton.None for the changed button and 0 for scroll when these are
 * omitted.
 */
namespace Priteza.WP.Views.Input
{
    using GalmeRel;

    public sealed class FrontendMouseEvent
    {
        public readonly MouseButton ChangedButton;
        public readonly MouseButton Pressed;
        public readonly float ScrollDelta;
        public readonly Float2 PixelSpacePosition; // screen-space (not snapped to pixels)
        public readonly IView TargetView;

        /// <summary>
        /// Move-style event: no button change and no scroll.
        /// </summary>
        public FrontendMouseEvent(MouseButton pressed, Float2 pixelSpacePosition, IView targetView)
            : this(MouseButton.None, pressed, 0.0f, pixelSpacePosition, targetView)
        {
        }

        /// <summary>
        /// Button press or release with no scroll.
        /// </summary>
        public FrontendMouseEvent(MouseButton changedButton, MouseButton pressed, Float2 pixelSpacePosition,
            IView targetView)
            : this(changedButton, pressed, 0.0f, pixelSpacePosition, targetView)
        {
        }

        /// <summary>
        /// Scroll-style event: ChangedButton is None.
        /// </summary>
        public FrontendMouseEvent(MouseButton pressed, float scrollDelta, Float2 pixelSpacePosition, IView targetView)
            : this(MouseButton.None, pressed, scrollDelta, pixelSpacePosition, targetView)
        {
        }

        public FrontendMouseEvent(MouseButton changedButton, MouseButton pressed, float scrollDelta,
            Float2 pixelSpacePosition, IView targetView)
        {
            ChangedButton = changedButton;
            Pressed = pressed;
            ScrollDelta = scrollDelta;
            PixelSpacePosition = pixelSpacePosition;
            TargetView = targetView;
        }
    }
}
