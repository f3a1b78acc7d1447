/*
 * Lets the user place a new room object on the wall shown in a 2D wall view. It draws a preview
 * box that follows the pointer, keeps the box inside the wall polygon, snaps it to grid, wall,
 * tiling and socket targets, and creates the object on drag end, left mouse up or a tap on the
 * preview. OnActivate must run before any pointer handler, because it sets the starting position
 * and creates the constraint helper, the preview shape and the dimension helper. Every pointer
 * path computes a constrained position and passes it to UpdateRoomObjectPosition, which may move
 * the box onto a compatible socket and then copies the result into the shared _currentRoPosition.
 * CreateRoomObject runs the commands, clears that position and hands control to the move/resize
 * behavior.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alpha;
using Priteza.WP.Commands;
using Priteza.WP.DataModel;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Drawing;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Bindings;
using Priteza.WP.Shared.DataModel.Helpers;
using Priteza.WP.Views.Input;
using Priteza.WP.Views.TwoD.Constraints;
using Priteza.WP.Views.TwoD.Dimensions;
using Priteza.WP.Views.TwoD.Dimensions.Helpers;
using Priteza.WP.Views.TwoD.Dimensions.Modifiers;
using Priteza.WP.Views.TwoD.FloorView.Behaviors.Helpers;
using Priteza.WP.Views.TwoD.Helpers;
using Priteza.WP.Views.TwoD.Snapping.Factories;
using Priteza.WP.Views.TwoD.Universal.WallFloor.Helpers;
using GalmeRel;
using GalmeRel.Measurements;

namespace Priteza.WP.Views.TwoD.WallView.Behaviors
{
    public class RoomObjectCreateBehavior : ToolBehaviorBase2D<WallView>
    {
        /// <summary>
        /// Composite overlay returned by GetToolOverlay, with fixed slots: 0 holds the preview, 1
        /// the dimensions and 2 the sockets. Only the preview slot is filled at construction; the
        /// other two are filled by AddPreview.
        /// </summary>
        private readonly ToolDrawingLayer _behaviorDrawingLayer;

        private readonly RoomObjectData _data;
        /// <summary>
        /// Pin taken from the object data; when null, socket snapping, socket drawing and socket
        /// attachment are all skipped.
        /// </summary>
        private readonly Punkt _pin;
        private readonly SimpleDrawingLayer2D _previewDrawingLayer;
        private readonly SocketDrawingHelper _socketsDrawingLayer;

        /// <summary>
        /// Extracts the bool carried by a FreeMovementModeChangeEvent from any bus event passed to
        /// OnEvent.
        /// </summary>
        private readonly ItemCarrierMatcher<IEvent, FreeMovementModeChangeEvent, bool>
            _freeMovementModeEventCarrierMatcher = new ItemCarrierMatcher<IEvent, FreeMovementModeChangeEvent, bool>();

        private readonly WallViewWallSnappingFactory _wallSnappingFactory;

        /// <summary>
        /// Single mutable position shared by the snapping lambdas, the dimension helper and the
        /// preview; set to null once the object is created.
        /// </summary>
        private BoxObjectPositionInfo _currentRoPosition;

        private bool _freeMovementEnabled;
        private IUiAdapterShape<PolygonShape> _previewRoomObject;
        private DimensionsLayerHelper<BoxObjectPositionInfo> _roomObjectDimensionsLayerHelper;
        /// <summary>
        /// Stays false until AddPreview first runs, so the preview and its dimension and socket
        /// layers appear only on the first mouse move or drag start.
        /// </summary>
        private bool _roomObjectPreviewVisible;

        private RectangularObjectConstraintHelper _constraintHelper;

        public RoomObjectCreateBehavior(RoomObjectData data)
        {
            // Kept in a field so OnActivate can give it the current room and wall.
            _wallSnappingFactory = new WallViewWallSnappingFactory();
            _data = data;
            _previewDrawingLayer = new SimpleDrawingLayer2D("Room object creation preview");
            _behaviorDrawingLayer = new ToolDrawingLayer();
            _socketsDrawingLayer = new SocketDrawingHelper();
            _behaviorDrawingLayer.SetPreviewLayer(_previewDrawingLayer);
            _currentRoPosition = new BoxObjectPositionInfo();
            RegisterSnapping(new GridSnappingFactory());
            RegisterSnapping(_wallSnappingFactory);
            // Tiling-grid candidates are the tiled regions on the wall front face whose bounds
            // contain the projected current location; the list is empty once the position has been
            // cleared or when the view has no wall.
            RegisterSnapping(new TilingGridSnappingFactory(() => true,
                                                           () =>
                                                                 _currentRoPosition != null && Context.View.Wall != null
                                                                     ? Context.View.Wall.FrontFace.GetRegionsOfType<TiledSurfaceRegion>().Where(
                                                                         t =>
                                                                         t.FinalArea.GetBounds().Contains(Context.View.GetCoordinateSpace().Project(_currentRoPosition.Location).ToPriteZaPoint()))
                                                                     : Enumerable.Empty<TiledSurfaceRegion>()));
            // Uses the same region filter as above, but is enabled only for symmetric objects, so
            // their center can snap to tile center lines.
            RegisterSnapping(new TilingCenterLinesSnappingFactory(() => _data.IsSymmetric,
                                                                  () =>
                                                                        _currentRoPosition != null && Context.View.Wall != null
                                                                            ? Context.View.Wall.FrontFace.GetRegionsOfType<TiledSurfaceRegion>().Where(
                                                                                t =>
                                                                                t.FinalArea.GetBounds().Contains(Context.View.GetCoordinateSpace().Project(_currentRoPosition.Location).ToPriteZaPoint()))
                                                                            : Enumerable.Empty<TiledSurfaceRegion>()));
            // Offers every tiled region on the wall front face, whatever the current position.
            RegisterSnapping(new RegionSnappingFactory(() => true, () =>
                                                                      Context.View.Wall.FrontFace.GetRegionsOfType<TiledSurfaceRegion>().Cast<SurfaceRegion>()));

            // On handheld devices snapping starts off and is switched on at drag start in OnDrag.
            if (!Settings.IsHandHeldDevice)
                Snap = true;

            _pin = data.GetPin();
        }

        protected override void OnActivate()
        {
            base.OnActivate();

            Context.SelectionManager.QueueForDeselect();

            // If removing a wall leaves the view with no wall, the behavior asks to be deactivated
            // and reports no created object.
            this.SubscribeTo(Context.UpdatesManager.Wall.Removed,
                             wall =>
                             {
                                 if (Context.View.Wall == null)
                                     PushEvent(new CrossBehaviorInteractionEvents.RoomObjectPlaceBehaviorDeactivateEvent(null));
                             });

            _wallSnappingFactory.Room = Context.Room;
            _wallSnappingFactory.Wall = Context.View.Wall;

            // Offsets the start point along the view normal by half the object's Y dimension; for
            // a Y of 0.6 native units the center sits 0.3 units off the view plane.
            Float3 normal = Context.View.GetCoordinateSpace().Normal * _data.Dimensions.Y.ToNativeUnits() * 0.5f;
            _currentRoPosition.Location = Context.View.GetCenter() + Distance3.FromNativeUnits(normal);
            _currentRoPosition.Rotation = Context.View.Wall.Angle();
            _currentRoPosition.Scale = _data.Dimensions;

            _previewRoomObject = CreatePreview();
            _previewDrawingLayer.Clear();

            // For each tracked position, the helper gets its dimension lines from
            // GetDimensionParameters, filtered through LengthParameterModifier; Update() refreshes
            // them after every position change.
            _roomObjectDimensionsLayerHelper = new DimensionsLayerHelper<BoxObjectPositionInfo>(Context.View,
                                                                                               ro =>
                                                                                               LengthParameterModifier.ProcessDimensionParameters(GetDimensionParameters(ro)));
            _roomObjectDimensionsLayerHelper.Add(_currentRoPosition);
            if (_pin != null)
            {
                _socketsDrawingLayer.Space = Context.View.GetCoordinateSpace();
                // Socket snapping offers all room objects as candidates, but only while a shape
                // under the pointer carries a SocketTag; otherwise it offers none.
                RegisterSnapping(new SocketSnappingFactory(
                                     () =>
                                      Context.View.HitTestResults2D.Select(d => d.Shape.Tags).Any(tags => tags.OfType<SocketTag>().Any())
                                          ? Context.Framework.Room.Objects
                                          : Enumerable.Empty<RoomObject>(), Context.View.GetCoordinateSpace()));
                // Draws sockets once for the objects that already exist; the subscriptions below
                // keep the layer current as objects are invalidated, added or removed.
                RebuildSocketLayer();

                this.SubscribeTo(Context.UpdatesManager.RoomObject.Invalidated, _socketsDrawingLayer.UpdateSockets);
                this.SubscribeTo(Context.UpdatesManager.RoomObject.Added, _socketsDrawingLayer.DrawSockets);
                this.SubscribeTo(Context.UpdatesManager.RoomObject.Removed, _socketsDrawingLayer.RemoveSockets);
            }

            // Selection stays locked until a drag ends or the behavior is deactivated.
            Context.IsSelectionLocked = true;

            // Built from the wall polygon in the view's coordinate space; it must exist before the
            // initial update below and before any pointer handler.
            _constraintHelper = new RectangularObjectConstraintHelper(WallDrawer.GetWallViewWallPolygon(Context.View.Wall), Context.View.GetCoordinateSpace());
            // Clamps the centered starting position into the wall before the first preview path
            // and dimensions are computed.
            UpdateRoomObjectPosition(_constraintHelper.CalculatePosition(_currentRoPosition, Context.View.GetCoordinateSpace().Project(_currentRoPosition.Location)), Context.View.GetCoordinateSpace().Project(_currentRoPosition.Location));
        }

        public override void OnEvent(IEvent busEvent)
        {
            base.OnEvent(busEvent);

            bool isEnabled;
            // Only free-movement events are consumed here; every other event is left to the base
            // handler.
            if (_freeMovementModeEventCarrierMatcher.TryMatch(busEvent, out isEnabled))
            {
                _freeMovementEnabled = isEnabled;
            }
        }

        public override void OnDrag(TouchEvent e)
        {
            if (e.Phase == TouchPhase2.Start)
            {
                // Drag start turns snapping on and locks the one-finger offset and selection for
                // the length of the drag.
                Snap = true;
                Context.IsOneFingerOffsetLocked = true;
                Context.IsSelectionLocked = true;

                if (!_roomObjectPreviewVisible)
                    AddPreview();
            }

            if (e.Phase == TouchPhase2.Move)
            {
                if (_currentRoPosition == null)
                    return;

                // The constraint helper receives both the snapped and the unsnapped pointer
                // positions.
                UpdateRoomObjectPosition(_constraintHelper.CalculateFinalPosition(_currentRoPosition, e.World2DPosition, e.UnsnappedPosition.World2DPosition), e.World2DPosition);
            }

            if (e.Phase == TouchPhase2.End)
            {
                // Drag end releases the locks set at drag start and places the object at the last
                // computed position.
                Snap = false;
                Context.IsOneFingerOffsetLocked = false;
                Context.IsSelectionLocked = false;
                CreateRoomObject();
            }
        }

        public override void OnDeactivate()
        {
            // Releases the selection lock set in OnActivate.
            Context.IsSelectionLocked = false;
            
            base.OnDeactivate();
        }

        public override void OnMouseMove(ToolMouseEvent e)
        {
            base.OnMouseMove(e);

            // After creation the position is null, so further mouse moves are ignored.
            if (_currentRoPosition == null)
                return;

            if (!_roomObjectPreviewVisible)
                AddPreview();

            BoxObjectPositionInfo info = _constraintHelper.CalculateFinalPosition(_currentRoPosition, e.World2DPosition, e.UnsnappedPosition.World2DPosition);
            UpdateRoomObjectPosition(info, e.World2DPosition);
        }

        public override void OnMouseUp(ToolMouseEvent e)
        {
            base.OnMouseUp(e);

            // Only a left-button release places the object.
            if (!e.ChangedButton.Has(MouseButton.Left))
                return;

            CreateRoomObject();
        }

        public override void OnTap(TouchEvent e)
        {
            base.OnTap(e);
            // Uses the unsnapped point, so a tap places the object only when it lands inside the
            // current preview polygon.
            if (IsOverPreviewBlock(e.UnsnappedPosition.World2DPosition))
                CreateRoomObject();
        }

        protected override IEnumerable<Distance2> GetSnappingPoints(PointEventPosition mousePosition)
        {
            if (_currentRoPosition == null)
            {
                return Enumerable.Empty<Distance2>();
            }

            // The constrained position for this pointer location, used to choose between center
            // and corner snapping points.
            BoxObjectPositionInfo newPosition = _constraintHelper.CalculatePosition(_currentRoPosition, mousePosition.World2DPosition);
            // Since && binds tighter than ||, the test reads: (has a pin and a socket is under the
            // pointer) or (the object is symmetric and its center lies in a tiled region). In
            // either case only the projected center is offered as a snapping point; otherwise the
            // preview polygon's corners are offered.
            if (_pin != null && Context.View.HitTestResults2D.Select(d => d.Shape.Tags).Any(tags => tags.OfType<SocketTag>().Any()) ||
                (_data.IsSymmetric &&
                 Context.View.Wall.FrontFace.GetRegionsOfType<TiledSurfaceRegion>().Any(
                     t => t.FinalArea.GetBounds().Contains(Context.View.GetCoordinateSpace().Project(newPosition.Location).ToPriteZaPoint()))))
            {
                return new[] { Context.View.GetCoordinateSpace().Project(newPosition.Location) };
            }

            return GetPreviewPolygon(newPosition);
        }

        public override IDrawingLayer<IUiAdapterShape> GetToolOverlay()
        {
            return _behaviorDrawingLayer;
        }

        public override IConstraint GetConstraint(PointEventPosition mousePosition)
        {
            // Delegates each movement delta to the helper, using the current position and the
            // pointer location.
            return new LambdaConstraint(delta => _constraintHelper.IsConstrained(_currentRoPosition, mousePosition.World2DPosition, delta));
        }
        #region Helper methods

        private void AddPreview()
        {
            // The dimension and socket layers are attached here rather than in the constructor,
            // because the dimension helper only exists after OnActivate.
            _behaviorDrawingLayer.SetDimensionsLayer(_roomObjectDimensionsLayerHelper.
                                                         GetDrawingLayer());
            _behaviorDrawingLayer.SetSocketsLayer(_socketsDrawingLayer);
            _previewDrawingLayer.AddItem(_previewRoomObject);
            _roomObjectPreviewVisible = true;
        }

        private void CreateRoomObject()
        {
            // Creates the object at the current preview position, using the object data.
            CreateRoomObjectCommand command = new CreateRoomObjectCommand(Context.Framework.Room, _currentRoPosition, _data);
            Context.CommandsAcceptor.Do(command);
            RoomObject roomObject = command.NewRoomObject;
            BindToCommand bindRoomObjectToSocketCommand;
            // When the object has a pin and a socket binding can be built, the binding is done and
            // committed together with the creation; otherwise the creation is committed on its
            // own.
            if (_pin != null &&
                BindingHelper.TryMakeSocketBindingCommand(Context.Framework.Room, Context.View.GetCoordinateSpace(), roomObject,
                                                          o => new RoomObjectPinBindingChild(o, _pin), out bindRoomObjectToSocketCommand))
            {
                Context.CommandsAcceptor.DoAndCommit(bindRoomObjectToSocketCommand);
            }
            else
            {
                Context.CommandsAcceptor.Commit();
            }
            // Clearing the position stops further moves and makes the tiling snapping lambdas
            // return nothing.
            _currentRoPosition = null;
            // Hands control to the move/resize behavior, selects the new object and reports it in
            // the deactivate event.
            Context.View.ReplaceBehaviors(new RoomObjectMoveResizeBehavior());
            Context.SelectionManager.QueueForSelection(command.NewRoomObject);

            PushEvent(new CrossBehaviorInteractionEvents.RoomObjectPlaceBehaviorDeactivateEvent(command.NewRoomObject));
        }

        private UiAdapterShape<PolygonShape> CreatePreview()
        {
            // The path is stored in millimeters, the same form UpdateRoomObjectPosition writes
            // when the box moves.
            Float2[] polygonPoints = Distance2.ToMmArray(GetPreviewPolygon(_currentRoPosition));

            var shape =
                new UiAdapterShape<PolygonShape>(new PolygonShape
                                                 {
                                                     Path = polygonPoints,
                                                     Brush = new Brush(Settings.WallViewRoomObjectFillColor),
                                                     Pen = new Pen(Settings.WallViewRoomObjectStrokeColor)
                                                 }, ZIndexHint.RoomObjectHighlight,
                                                 new RoomObjectPreviewTag());
            return shape;
        }

        private IEnumerable<DimensionParameters> GetDimensionParameters(BoxObjectPositionInfo position)
        {
            return BlockDimensionsHelper.GetWallViewDimensionParameters(Context.Room, Context.View.Wall, position);
        }

        private Distance2[] GetPreviewPolygon(BoxObjectPositionInfo position)
        {
            return BoxObjectPositionedItemDrawer.GetWallViewPolygon(position, Context.View.GetCoordinateSpace());
        }

        private bool IsOverPreviewBlock(Distance2 mousePosition)
        {
            // Tests the pointer against the same wall-view polygon that the preview draws.
            Distance2[] polygonPoints = BoxObjectPositionedItemDrawer.GetWallViewPolygon(_currentRoPosition, Context.View.GetCoordinateSpace());
            return polygonPoints.ContainsPoint(mousePosition);
        }

        private void RebuildSocketLayer()
        {
            foreach (RoomObject roomObject in Context.Room.Objects)
            {
                _socketsDrawingLayer.DrawSockets(roomObject);
            }
        }

        /// <summary>
        /// Applies a candidate position. The first hit-test result that carries a SocketTag decides
        /// the socket, and hit results are read in their given order.
        /// </summary>
        private void UpdateRoomObjectPosition(BoxObjectPositionInfo position, Distance2 world2DPosition)
        {
            SocketTag tag = null;
            if (_pin != null)
            {
                foreach (var tags in Context.View.HitTestResults2D.Select(d => d.Shape.Tags.OfType<SocketTag>()))
                {
                    SocketTag socketTag = tags.FirstOrDefault();
                    if (socketTag != null)
                    {
                        tag = socketTag;
                        break;
                    }
                }
            }

            // With a compatible socket under the pointer, the location comes from the pin's
            // placement relative to that socket's world position, and the rotation is copied from
            // the host object, overriding the constrained candidate.
            if (_pin != null && tag != null && Punkt.IsSocketPinCompatible(tag.Item, _pin))
            {
                RoomObject roomObject = Context.Room.Objects.GetRoomObjectWithSocket(tag.Item);
                position.Location = _pin.GetPinToSocketLocation(
                    position.Scale,
                    Distance3.FromNativeUnits(tag.Item.GetWorldSocketPosition(roomObject)), roomObject.Position.Rotation);
                position.Rotation = roomObject.Position.Rotation;
            }
            // Copies into the existing instance instead of replacing the reference, because the
            // dimension helper tracks this instance and the snapping lambdas read the field.
            _currentRoPosition.Assign(position);
            _roomObjectDimensionsLayerHelper.Update();
            // Updates the preview shape's path in place; the shape already sits in the preview
            // layer.
            _previewRoomObject.Shape.Path = Distance2.ToMmArray(GetPreviewPolygon(_currentRoPosition));
        }

        #endregion

        /// <summary>
        /// Composite layer with named setters for its fixed slot indices, so callers never handle
        /// raw indices.
        /// </summary>
        private class ToolDrawingLayer : CompositeDrawingLayer2D
        {
            public ToolDrawingLayer()
            {
            }

            public void SetDimensionsLayer(IDrawingLayer<IUiAdapterShape> layer)
            {
                base[1] = layer;
            }

            public void SetPreviewLayer(IDrawingLayer<IUiAdapterShape> layer)
            {
                base[0] = layer;
            }

            public void SetSocketsLayer(IDrawingLayer<IUiAdapterShape> layer)
            {
                base[2] = layer;
            }
        }
    }
}
