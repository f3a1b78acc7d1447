/*
 * Lets the user move and turn the 3D camera from the 2D navigation view by dragging a marker drawn
 * over the plan. The tool's overlay layer draws a filled circle at the camera position and a
 * triangle showing its pan and field of view. Bus events show, hide and refresh this marker, and a
 * camera-changed carrier event supplies the camera object and rebuilds the pickable tags. A mouse
 * press on either marker picks a drag mode, mouse moves turn it into camera-move or pan-change
 * events pushed to the bus, and mouse up ends the drag.
 */
namespace Priteza.WP.Views.TwoD.NavigationView.Behaviors
{
    using System.Linq;

    using GalmeRel;
    using GalmeRel.Measurements;

    using Alpha;

    using Priteza.WP.Views.Input;
    using Priteza.WP.Views.TwoD.Helpers;
    using Priteza.WP.Views.ThreeD;
    using Priteza.WP.Drawing;
    using Priteza.WP.Drawing.Shapes;
    using Priteza.WP.Shared;
    using Priteza.WP.Shared.DataModel;
    using TouchEvent = Priteza.WP.Views.Input.TouchEvent;

    public class View3DCameraMoveBehavior : ToolBehaviorBase2D<NavigationView>
    {

        public View3DCameraMoveBehavior()
        {
            this._drawingLayer = new ToolDrawingLayer();
        }

        protected override void OnActivate()
        {
            base.OnActivate();

            // Marker sizes are given in screen millimetres, so each zoom change rebuilds them in
            // world units to keep them the same size on screen.
            this
                .SubscribeTo(
                    Context.View.ZoomChanged,
                    f =>
                    {
                        this._drawingLayer.UpdateCameraMarker(f, this._camera);
                    });
        }

        public override void OnMouseDown(ToolMouseEvent e)
        {
            // Hits are matched by reference against the wrappers from the latest UpdateShapeTags
            // call, and the first match wins. With no match the mode stays None, so later moves do
            // nothing.
            foreach (var hit in Context.View.HitTestResults2D)
            {
                if (ReferenceEquals(hit.DatamodelItem, this._drawingLayer.CameraWrapper))
                {
                    this._storedMousePosition = e.World2DPosition;
                    this._mode = MoveMode.Camera;
                    // Selection stays locked for the length of the drag and is released in
                    // OnMouseUp.
                    Context.IsSelectionLocked = true;

                    return;
                }

                if (ReferenceEquals(hit.DatamodelItem, this._drawingLayer.CameraFOVWrapper))
                {
                    this._storedMousePosition = e.World2DPosition;
                    this._mode = MoveMode.Angle;
                    Context.IsSelectionLocked = true;

                    return;
                }
            }
        }

        public override void OnMouseMove(ToolMouseEvent e)
        {
            base.OnMouseMove(e);

            // While this lock is set, moves are ignored, but the drag mode is kept.
            if (this.Context.IsOneFingerOffsetLocked)
            {
                return;
            }

            if (this._mode == MoveMode.Camera)
            {
                // The move is incremental: each event adds only the pointer offset since the
                // previous event to the camera's current XY, and the height is kept. For example,
                // a stored position of (1, 1) and a pointer at (1.5, 1) add (0.5, 0) to the camera
                // XY.
                var offset = e.World2DPosition - this._storedMousePosition;
                var newPos = this._camera.Location.XY() + offset.ToNativeUnits();

                var cameraLocation = new Float3(newPos, this._camera.Location.Z);

                PushEvent(new NavigationViewCameraMoveEvent(cameraLocation));

                // Storing the pointer here makes the next move add only the newer delta rather
                // than the whole offset since the press.
                this._storedMousePosition = e.World2DPosition;
                return;
            }

            if (this._mode == MoveMode.Angle)
            {
                // (0, -1) is the same reference direction the default FOV triangle is built along;
                // the pan angle is measured from it.
                var cameraDirection = new Float2(0, -1);
                var uiMousePos = e.World2DPosition.ToNativeUnits();
                
                // The angle is absolute: it depends only on where the pointer is relative to the
                // camera, not on where the drag started.
                var v = this._camera.Location.XY().DirectionTo(uiMousePos);
                var angle = v.GetAngle(cameraDirection);

                PushEvent(new NavigationViewCameraPanChangeEvent(angle));

                this._storedMousePosition = e.World2DPosition;
                return;
            }
        }

        public override void OnMouseUp(ToolMouseEvent e)
        {
            base.OnMouseUp(e);

            // When no drag was started by this behavior, the selection lock is left as it is.
            if (this._mode == MoveMode.Angle || this._mode == MoveMode.Camera)
            {
                this.Context.IsSelectionLocked = false;
                this._mode = MoveMode.None;
            }
        }

        public override void OnDrag(TouchEvent e)
        {
            base.OnDrag(e);

            // The view is reframed only once a touch drag has ended.
            if (e.Phase == TouchPhase2.End)
            {
                this.Context.View.UpdateZoom();
            }
        }

        public override void OnEvent(IEvent busEvent)
        {
            base.OnEvent(busEvent);

            // Each matcher below is checked on its own, so one event can trigger more than one
            // branch.
            if (new Matcher<IEvent>()
                .Add<NavigationViewShowCameraMarkerEvent>(t => true)
                .Matches(busEvent))
            {
                this._drawingLayer.ShowCameraMarker();
            }

            if (this._navigationViewCameraChangeEventCarrierMatcher.TryMatch(busEvent, out var camera))
            {
                // Wrappers and tags are rebuilt only when a different camera object arrives. The
                // same object with new values keeps its wrappers, so a drag in progress still hits
                // the same references.
                if (this._camera == null || !ReferenceEquals(this._camera, camera))
                {
                    this._camera = camera;
                    this._drawingLayer.UpdateShapeTags(this._camera);
                }
                
                // Reframing is deferred to the end of the frame.
                Context.View.ExecuteOnceOnFrameEnd(Context.View.UpdateZoom);
            }

            if (new Matcher<IEvent>()
                .Add<NavigationViewHideCameraMarkerEvent>(t => true)
                .Matches(busEvent))
            {
                this._drawingLayer.HideCameraMarker();
            }

            if (new Matcher<IEvent>()
                .Add<NavigationViewCameraChangedEventBase>(t => true)
                .Matches(busEvent))
            {
                // This check comes after the carrier branch, so an event matching both redraws the
                // marker with the camera just stored.
                this._drawingLayer.UpdateCameraMarker(Context.View.Zoom, this._camera);
            }
        }

        public override IDrawingLayer<IUiAdapterShape> GetToolOverlay()
        {
            return this._drawingLayer;
        }

        /// <summary>
        /// Owns the two marker shapes for its whole life: they are only added to or removed from
        /// the layer, while their geometry and tags are changed in place.
        /// </summary>
        class ToolDrawingLayer : SimpleDrawingLayer2D
        {
            public PickableCameraAngleWrapper CameraFOVWrapper;
            public PickableCameraWrapper CameraWrapper;
            /// <summary>
            /// Both sizes are in screen millimetres and are turned into world units with the
            /// current zoom.
            /// </summary>
            private const float DefaultCameraLocationMarkerRadius = 2;
            private const float DefaultFOVIndicatorSize = 20;
            private readonly IUiAdapterShape<PolygonShape> _cameraFOVMarker;
            private readonly IUiAdapterShape<Pie> _cameraLocationMarker;

            public ToolDrawingLayer()
            {
                var locationMarkerShape = new Pie {
                    Location = default(Float2),
                    Pen = new Pen(Colors.Blue),
                    Brush = new Brush(Colors.Blue.WithAlpha(0.5f))
                };

                // The zoom-1 radius is a placeholder until the first UpdateCameraMarker call sets
                // the real radius.
                locationMarkerShape.RadiusX = locationMarkerShape.RadiusY = CoordinateSpaceConverter.ScreenToWorld(Distance.FromMM(DefaultCameraLocationMarkerRadius), 1).ToNativeUnits();

                this._cameraLocationMarker = new UiAdapterShape<Pie>(locationMarkerShape, ZIndexHint.Gizmo, new NavigationViewCameraObjectTag());

                var cameraFOVMarkerShape = new PolygonShape();
                // This is a placeholder triangle at the origin along (0, -1) with the default
                // field of view, replaced once a camera is known.
                cameraFOVMarkerShape.Path = CalculateFOVShape(default(Float2), new Float2(0, -1), Settings.DefaultFieldOfView, 1);

                
                cameraFOVMarkerShape.Pen = new Pen(Colors.Blue);
                cameraFOVMarkerShape.Brush = new Brush(Colors.Blue.WithAlpha(0.5f));

                // Both markers start with a generic camera tag, which UpdateShapeTags later
                // replaces with pickable tags.
                this._cameraFOVMarker = new UiAdapterShape<PolygonShape>(cameraFOVMarkerShape, ZIndexHint.Gizmo, new NavigationViewCameraObjectTag());
            }

            public void ShowCameraMarker()
            {
                this.AddItem(this._cameraFOVMarker);
                this.AddItem(this._cameraLocationMarker);
            }

            public void HideCameraMarker()
            {
                // Only the FOV marker is checked because both markers are added and removed
                // together; hiding while hidden does nothing.
                if (this.Items.Contains(this._cameraFOVMarker))
                {
                    this.RemoveItem(this._cameraFOVMarker);
                    this.RemoveItem(this._cameraLocationMarker);
                }
            }

            public void UpdateCameraMarker(float zoom, Priteza.WP.Views.ThreeD.Camera camera)
            {
                // Without a camera nothing changes, so zoom changes before the first camera event
                // leave the placeholder shapes.
                if (camera != null)
                {
                    var screenSizeShape = this._cameraLocationMarker.Shape;

                    var markerShapeVal = CoordinateSpaceConverter.ScreenToWorld(Distance.FromMM(DefaultCameraLocationMarkerRadius), zoom).ToNativeUnits();

                    this._cameraLocationMarker.Shape.RadiusY = markerShapeVal;

                    screenSizeShape.RadiusX = markerShapeVal;
                    
                    // The triangle and circle are placed at the camera position projected onto XY.
                    this._cameraFOVMarker.Shape.Path =
                        CalculateFOVShape(CoordinateSpace2d.XYSpace.Project(camera.Location), GetCameraDirectionVector2D(camera), camera.FieldOfView, zoom);

                    this._cameraLocationMarker.Shape.Location = CoordinateSpace2d.XYSpace.Project(camera.Location);
                }
            }

            public void UpdateShapeTags(Priteza.WP.Views.ThreeD.Camera camera)
            {
                // New wrapper objects are made each call, and OnMouseDown compares against these
                // current instances by reference.
                this.CameraWrapper = new PickableCameraWrapper(camera);
                this.CameraFOVWrapper = new PickableCameraAngleWrapper(camera);
                
                this._cameraLocationMarker.Tags.Replace(new IShapeTag[] { new NavigationViewCameraLocationTag(CameraWrapper, Settings.NavigationViewCameraMarkersPickTolerance) });
                this._cameraFOVMarker.Tags.Replace(new IShapeTag[] { new NavigationViewCameraFOVTag(CameraFOVWrapper, Settings.NavigationViewCameraMarkersPickTolerance) });
            }

            /// <summary>
            /// The triangle's apex is at the camera. The direction is scaled to 20 mm on screen and
            /// added to the location, and that tip is rotated by minus and plus half the FOV about
            /// the camera. With direction (0, -1), a 60° FOV and length L, the outer corners are
            /// the point L below the camera turned 30° each way.
            /// </summary>
            Float2[] CalculateFOVShape(Float2 cameraLocation, Float2 cameraDirection, Angle cameraFOV, float zoom)
            {
                var pointA = cameraLocation;
                var pointB = cameraDirection.Scale(CoordinateSpaceConverter
                    .ScreenToWorld(Distance.FromMM(DefaultFOVIndicatorSize), zoom).ToNativeUnits());
                var pointC = pointB + pointA;

                var pointLeft = pointC.RotateAround(pointA, -(cameraFOV / 2));
                var pointRight = pointC.RotateAround(pointA, (cameraFOV / 2));

                return new []{pointA, pointLeft, pointRight};
            }

           Float2 GetCameraDirectionVector2D(Priteza.WP.Views.ThreeD.Camera camera)
            {
                // Tilt is zeroed on a copy, so the given camera is left unchanged and the XY part
                // of the forward vector follows the pan only.
                var clonedCamera = new Priteza.WP.Views.ThreeD.Camera();
                clonedCamera.AssignFrom(camera);

                clonedCamera.Tilt = Angle.FromDegrees(0);

                return clonedCamera.ForwardDirection().XY();
            }
        }

        /// <summary>
        /// Identity object for picking the location marker. Clone wraps the same camera in a new
        /// wrapper.
        /// </summary>
        internal class PickableCameraWrapper : IPickableItem
        {
            public readonly Priteza.WP.Views.ThreeD.Camera CameraObject;

            public PickableCameraWrapper(Priteza.WP.Views.ThreeD.Camera camera)
            {
                this.CameraObject = camera;
            }

            public IPickableItem Clone()
            {
                return new PickableCameraWrapper(this.CameraObject);
            }

            public bool IsSelectable => true;
        }

        /// <summary>
        /// Identity object for picking the FOV triangle, kept as a separate type so a hit tells
        /// which drag mode to start.
        /// </summary>
        internal class PickableCameraAngleWrapper : IPickableItem
        {
            public readonly Priteza.WP.Views.ThreeD.Camera CameraObject;

            public PickableCameraAngleWrapper(Priteza.WP.Views.ThreeD.Camera camera)
            {
                this.CameraObject = camera;
            }

            public IPickableItem Clone()
            {
                return new PickableCameraAngleWrapper(this.CameraObject);
            }

            public bool IsSelectable => true;
        }

        private readonly ToolDrawingLayer _drawingLayer;
        /// <summary>
        /// Stays null until the first camera-changed carrier event arrives.
        /// </summary>
        private Camera _camera;
        private MoveMode _mode;
        /// <summary>
        /// World position of the last handled pointer event during a drag.
        /// </summary>
        private Distance2 _storedMousePosition;

        private readonly ItemCarrierMatcher<IEvent, NavigationViewCameraChangedEvent, Priteza.WP.Views.ThreeD.Camera> _navigationViewCameraChangeEventCarrierMatcher =
                    new ItemCarrierMatcher<IEvent, NavigationViewCameraChangedEvent, Priteza.WP.Views.ThreeD.Camera>();

        private enum MoveMode
        {
            None,
            Camera,
            Angle,
        }
    }
}
