namespace Priteza.WP.Views.Input
{
    /// <summary>
    ///     Provides a contract for objects that receive mouse, keyboard and touch events.
    /// </summary>
    public interface IInputEventsListener
    {
        void OnMouseDown(FrontendMouseEvent e);

        void OnMouseMove(FrontendMouseEvent e);

        void OnMouseScroll(FrontendMouseEvent e);

        void OnMouseUp(FrontendMouseEvent e);

        void OnDoubleTap(TouchEvent e);

        void OnKeyDown(KeyboardEvent e);

        void OnKeyUp(KeyboardEvent e);

        void OnTap(TouchEvent e);

        void OnDrag(TouchEvent e);

        void OnDrag2Fingers(TouchEvent e);

        void OnDrag3Fingers(TouchEvent e);

        void OnPinch(TouchEvent e);
    }
}
