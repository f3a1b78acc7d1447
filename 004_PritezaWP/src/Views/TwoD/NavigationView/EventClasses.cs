/*
 * Event types for the navigation view and for tile drawing. Four carry nothing and are told apart
 * by type alone. The rest each carry one payload, set in the constructor and exposed as Item: a
 * camera, a 3D position, a pan angle, a draw-tiles flag or a wall.
 */
using Alpha;
using GalmeRel;
using GalmeRel.Measurements;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views.ThreeD;

namespace Priteza.WP.Views.TwoD.Helpers
{
    public class NavigationViewToolChangeRequestEvent : IEvent
    {
        
    }

    public class NavigationViewShowCameraMarkerEvent : IEvent
    {
    }

    public class NavigationViewHideCameraMarkerEvent : IEvent
    {
    }

    /// <summary>
    /// The base of the camera, move and pan events, so one type check matches all three.
    /// </summary>
    public class NavigationViewCameraChangedEventBase : IEvent
    {
    }

    public class NavigationViewCameraChangedEvent : NavigationViewCameraChangedEventBase, IItemCarrier<Camera>
    {
        public NavigationViewCameraChangedEvent(Camera camera)
        {
            Item = camera;
        }

        public Camera Item { get; private set; }
    }

    public class NavigationViewCameraMoveEvent : NavigationViewCameraChangedEventBase, IItemCarrier<Float3>
    {
        public NavigationViewCameraMoveEvent(Float3 position)
        {
            Item = position;
        }

        public Float3 Item { get; private set; }
    }

    public class NavigationViewCameraPanChangeEvent : NavigationViewCameraChangedEventBase, IItemCarrier<Angle>
    {
        public NavigationViewCameraPanChangeEvent(Angle angle)
        {
            Item = angle;
        }

        public Angle Item { get; private set; }
    }

    public class DrawTilesInFloorOrWallView : IEvent, IItemCarrier<bool>
    {
        public DrawTilesInFloorOrWallView(bool draw)
        {
            Item = draw;
        }

        public bool Item { get; private set; }
    }

    public class NavigationViewWallChangedNotificationEvent : IEvent, IItemCarrier<Wall>
    {
        public NavigationViewWallChangedNotificationEvent(Wall wall)
        {
            Item = wall;
        }

        public Wall Item { get; private set; }
    }
}
