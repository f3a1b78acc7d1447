/*
 * Touch input event whose world positions are attached in later steps. The constructors record
 * only screen data, and WithPosition and WithSnappedPosition each return a new event, leaving the
 * original untouched. Calls are meant to go WithPosition first, then WithSnappedPosition.
 */
namespace Priteza.WP.Views.Input
{
    using GalmeRel;
    using Priteza.WP.Shared.DataModel;
    using GalmeRel.Measurements;

    public class TouchEvent
    {
        public readonly float GestureDelta;
        public readonly TouchPhase2 Phase;
        public readonly Float2 PixelSpacePosition;
        public readonly Float2 PositionDelta;
        private readonly IView _targetView;
        private PointEventPosition _position;
        private PointEventPosition _snappedPosition;


        /// <summary>
        /// GestureDelta stays 0 with this constructor.
        /// </summary>
        public TouchEvent(Float2 screenSpacePosition, Float2 positionDelta, TouchPhase2 phase, IView targetView)
        {
            PositionDelta = positionDelta;
            Phase = phase;
            PixelSpacePosition = screenSpacePosition;
            _targetView = targetView;
        }

        public TouchEvent(Float2 screenSpacePosition, Float2 positionDelta, float gestureDelta, TouchPhase2 phase,
            IView targetView)
        {
            PositionDelta = positionDelta;
            Phase = phase;
            GestureDelta = gestureDelta;
            PixelSpacePosition = screenSpacePosition;
            _targetView = targetView;
        }

        /// <summary>
        /// These read _snappedPosition, which stays null until WithSnappedPosition supplies it, so
        /// they throw on an event built only by a constructor or by WithPosition.
        /// </summary>
        public Float2 PixelPosition => _snappedPosition.PixelPosition;
        public PointEventPosition SnappedPosition => _snappedPosition;
        public PointEventPosition UnsnappedPosition => _position;
        public Distance2 World2DPosition => _snappedPosition.World2DPosition;
        public Distance3 WorldPosition => _snappedPosition.WorldPosition;
        public IView TargetView => _targetView;

        public TouchEvent WithPosition(PointEventPosition p)
        {
            // The snapped position is not carried over, so calling this after WithSnappedPosition
            // discards the snapped value.
            return new TouchEvent(PixelSpacePosition, PositionDelta, GestureDelta, Phase, TargetView) {_position = p};
        }

        public TouchEvent WithSnappedPosition(PointEventPosition p)
        {
            return new TouchEvent(PixelSpacePosition, PositionDelta, GestureDelta, Phase, TargetView)
            {
                _position = _position, _snappedPosition = p
            };
        }
    }
}
