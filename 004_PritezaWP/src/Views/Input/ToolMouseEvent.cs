/*
 * Mouse event as handed to tools, carrying both a snapped and an unsnapped position alongside the
 * button and scroll state.
 */
namespace Priteza.WP.Views.Input
{
    using GalmeRel;
    using Priteza.WP.Shared.DataModel;
    using GalmeRel.Measurements;

    public class ToolMouseEvent
    {
        public readonly MouseButton ChangedButton;
        public readonly MouseButton Pressed;
        public readonly float ScrollDelta;
        public readonly PointEventPosition SnappedPosition;
        public readonly PointEventPosition UnsnappedPosition;


        /// <summary>
        /// The unsnapped position comes before the snapped one in the parameters, the reverse of
        /// the assignment order below.
        /// </summary>
        public ToolMouseEvent(MouseButton changedButton, MouseButton pressed, float scrollDelta,
            PointEventPosition unsnappedPosition, PointEventPosition snappedPosition)
        {
            SnappedPosition = snappedPosition;
            UnsnappedPosition = unsnappedPosition;
            ChangedButton = changedButton;
            Pressed = pressed;
            ScrollDelta = scrollDelta;
        }

        /// <summary>
        /// These shortcuts all read the snapped position; unsnapped values are reachable only
        /// through UnsnappedPosition.
        /// </summary>
        public Float2 PixelPosition => SnappedPosition.PixelPosition;
        public Distance2 World2DPosition => SnappedPosition.World2DPosition;
        public Distance3 WorldPosition => SnappedPosition.WorldPosition;
    }
}
