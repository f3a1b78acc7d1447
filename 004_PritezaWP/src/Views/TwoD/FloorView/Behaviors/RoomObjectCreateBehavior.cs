/*
 * Lets the user place one room object of a given RoomObjectData on the floor view, following the
 * pointer with a preview before anything is added to the room. OnActivate puts the preview at a
 * mounting position taken from the room centroid and builds its image, outline and dimension
 * helper. When the data has a pin, it also sets up socket drawing and socket snapping. Mouse moves
 * and touch drags go through MoveRoomObject, which takes the rotation from the nearest wall and
 * then pins the object to a compatible socket, applies the rectangular constraint helper, or
 * follows the snapped point freely. A left-button release, a drag end or a tap on the preview
 * calls CreateRoomObject, which commits the creation, queues the new object for selection and
 * pushes the event that deactivates this behavior.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alpha;
using GalmeRel;
using GalmeRel.Measurements;
using Priteza.WP.Commands;
using Priteza.WP.DataModel;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Drawing;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Bindings;
using Priteza.WP.Shared.DataModel.Helpers;
using Priteza.WP.Views;
using Priteza.WP.Views.Helpers;
using Priteza.WP.Views.Input;
using Priteza.WP.Views.TwoD.Constraints;
using Priteza.WP.Views.TwoD.Dimensions;
using Priteza.WP.Views.TwoD.Dimensions.Helpers;
using Priteza.WP.Views.TwoD.Dimensions.Modifiers;
using Priteza.WP.Views.TwoD.Helpers;
using Priteza.WP.Views.TwoD.FloorView.Behaviors.Helpers;
using Priteza.WP.Views.TwoD.Snapping.Factories;
using Priteza.WP.Views.TwoD.Universal.WallFloor.Helpers;
using Priteza.Geom2D.Shapes;

namespace Priteza.WP.Views.TwoD.FloorView.Behaviors
{
    public class RoomObjectCreateBehavior : ToolBehaviorBase2D<FloorView>
    {
        /// <summary>
        /// Extracts the bool carried by FreeMovementModeChangeEvent bus events; OnEvent stores it
        /// in _freeMovementEnabled.
        /// </summary>
        private readonly ItemCarrierMatcher<IEvent, FreeMovementModeChangeEvent, bool> _freeMovementModeEventCarrierMatcher =
            new ItemCarrierMatcher<IEvent, FreeMovementModeChangeEvent, bool>();

        /// <summary>
        /// Composite overlay handed out by GetToolOverlay, with the preview shapes in slot 0, the
        /// dimensions in slot 1 and the sockets in slot 2.
        /// </summary>
        private readonly ToolDrawingLayer _behaviorDrawingLayer;
        /// <summary>
        /// Pin of the object being placed. When it is null, socket drawing, socket snapping, socket
        /// pinning and binding are all skipped.
        /// </summary>
        private readonly Punkt _pin;
        private readonly RoomObjectData _roomObjectData;
        private readonly SocketDrawingHelper _socketsDrawingLayer;
        private readonly SimpleDrawingLayer2D _toolDrawingLayer;
        /// <summary>
        /// Created in OnActivate only when the room's wall knots can be put in order, and null
        /// otherwise; every use checks for null first.
        /// </summary>
        private RectangularObjectConstraintHelper _constraintHelper;
        /// <summary>
        /// When true, or when _constraintHelper is null, the preview follows the snapped point
        /// through CalculatePreviewPosition and GetConstraint imposes nothing.
        /// </summary>
        private bool _freeMovementEnabled;
        /// <summary>
        /// Built in OnActivate and added to the overlay by AddPreview; MoveRoomObject edits its
        /// Shape in place, so activation must come before any move.
        /// </summary>
        private IUiAdapterShape<PolygonShape> _previewBoundingBox;
        private IUiAdapterShape<Image> _previewImage;
        /// <summary>
        /// Never replaced, because MoveRoomObject copies each new position into it with Assign; the
        /// dimensions helper and the snapping lambdas hold this object and so keep seeing its
        /// current position.
        /// </summary>
        private readonly RoomObject _previewRoomObject;
        private DimensionsLayerHelper<BoxObjectPositionInfo> _roDimensionsLayerHelper;
        /// <summary>
        /// Set on a drag's start phase, so that move phases shift the preview only within a drag
        /// that began here.
        /// </summary>
        private bool _roomObjectDragStarted;
        /// <summary>
        /// Makes sure AddPreview puts the shapes into the layers only once.
        /// </summary>
        private bool _roomObjectPreviewVisible;

        public RoomObjectCreateBehavior(RoomObjectData roomObjectData)
        {
            _roomObjectData = roomObjectData;
            _previewRoomObject = new RoomObject(_roomObjectData);
            // Only the size is known here; OnActivate sets the location.
            _previewRoomObject.Position = new BoxObjectPositionInfo { Scale = _roomObjectData.Dimensions};

            _toolDrawingLayer = new SimpleDrawingLayer2D("place room object");

            _socketsDrawingLayer = new SocketDrawingHelper();
            _behaviorDrawingLayer = new ToolDrawingLayer();
            // The preview slot is filled at construction; the dimensions and sockets slots are
            // filled later by AddPreview.
            _behaviorDrawingLayer.SetPreviewLayer(_toolDrawingLayer);

            // The factories receive lambdas, so walls, murals and regions are read from the room
            // each time snapping runs, not once at construction.
            RegisterSnapping(new WallSnappingFactory(() => Context.Framework.Room.Walls));
            RegisterSnapping(new GridSnappingFactory());
            RegisterSnapping(new MuralSnappingFactory(() => Context.Framework.Room.Murals));
            // Offers only the tiled floor regions whose bounds contain the preview's current
            // location, and none when the room has no floor.
            RegisterSnapping(new TilingGridSnappingFactory(() => true, () => ((_previewRoomObject != null) && (Context.Framework.Room.Floor != null)
                ? Context.Framework.Room.Floor.Face.GetRegionsOfType<TiledSurfaceRegion>().Where(t => t.FinalArea.GetBounds().Contains(_previewRoomObject.Position.Location.XY().ToPriteZaPoint()))
                    : Enumerable.Empty<TiledSurfaceRegion>())));

            // Uses the same region filter as the tiling grid, but only for objects whose data is
            // symmetric.
            RegisterSnapping(new TilingCenterLinesSnappingFactory(() => true, () => (_previewRoomObject != null && _previewRoomObject.Data.IsSymmetric && (Context.Framework.Room.Floor != null)
                ? Context.Framework.Room.Floor.Face.GetRegionsOfType<TiledSurfaceRegion>().Where(t => t.FinalArea.GetBounds().Contains(_previewRoomObject.Position.Location.XY().ToPriteZaPoint()))
                    : Enumerable.Empty<TiledSurfaceRegion>())));

            // Offers every tiled region of the floor, cast to SurfaceRegion.
            RegisterSnapping(new RegionSnappingFactory(() => true, () =>
                Context.Framework.Room.Floor.Face.GetRegionsOfType<TiledSurfaceRegion>().Cast<SurfaceRegion>()));


            // Snaps the preview's top-view outline, in native units, to lines offset from the
            // walls. It is enabled only for a symmetric object whose location lies inside a tiled
            // region's final area itself, not just inside its bounds.
            RegisterSnapping(new WallOffsetLinesSnappingFactory(() => Context.Framework.Room.Walls,
                () => _previewRoomObject.Position.GetTopViewPolygon().Select(t => t.ToNativeUnits()).ToArray(),
                () => _previewRoomObject.Data.IsSymmetric && (Context.Framework.Room.Floor != null) &&
                      Context.Framework.Room.Floor.Face.GetRegionsOfType<TiledSurfaceRegion>().Any(r => r.FinalArea.Contains(_previewRoomObject.Position.Location.XY().ToPriteZaPoint()))));


            _pin = roomObjectData.GetPin();

            // OnDrag's end phase switches snapping off again on handheld devices.
            if (!Settings.IsHandHeldDevice)//if it is phone, we will turn on snapping when user touch the image
            {
                Snap = true;
            }
        }

        protected override void OnActivate()
        {
            base.OnActivate();
            // Lets OnWallRemoved end the tool once the room has lost its last wall.
            Context.UpdatesManager.Wall.Removed.SubscribeTo(this, OnWallRemoved);

            Context.SelectionManager.QueueForDeselect();

            // Places the preview before any pointer input, at the mounting position worked out
            // from the room's top-view centroid and the object data.
            _previewRoomObject.Position.Location = RoomObjectPlacementHelper.GetRoomObjectMountingPosition(Context.Room.GetTopViewRoomCentroid(), _roomObjectData);

            _toolDrawingLayer.Clear();

            // The image uses the data's top preview texture, is sized by the XY dimensions in
            // millimetres and is tagged as a preview.
            _previewImage = new UiAdapterShape<Image>(new Image
            {
                Texture = _roomObjectData.TopPreviewDescriptor,
                Location = _previewRoomObject.Position.Location.XY().ToMM(),
                Scale = _roomObjectData.Dimensions.XY().ToMM()
            }, ZIndexHint.RoomObjectHighlight, new RoomObjectPreviewTag());
            // Outline of the top-view polygon, drawn with the construction pen and the room-object
            // fill at gizmo depth.
            _previewBoundingBox = new UiAdapterShape<PolygonShape>(new PolygonShape
                {
                    Path = GetPreviewPolygon(_previewRoomObject.Position).ToMmArray(),
                    Pen = new Pen(Settings.ConstructionStrokeColor),
                    Brush = new Brush(Settings.FloorViewRoomObjectFillColor)
                }, ZIndexHint.Gizmo, new RoomObjectPreviewTag());


            // For each tracked position, the dimension parameters come from BlockDimensionsHelper
            // and then pass through LengthParameterModifier; MoveRoomObject calls Update to
            // refresh them.
            _roDimensionsLayerHelper = new DimensionsLayerHelper<BoxObjectPositionInfo>(Context.View, 
                ro => LengthParameterModifier.ProcessDimensionParameters(GetDimensionParameters(ro)));

            _roDimensionsLayerHelper.Add(_previewRoomObject.Position);

            if (_pin != null)
            {
                _socketsDrawingLayer.Space = Context.View.GetCoordinateSpace();

                // Offers the room's objects as socket targets only while the 2D hit test under the
                // pointer includes a shape tagged with a SocketTag, and no targets otherwise.
                RegisterSnapping(new SocketSnappingFactory(() => (Context.View.HitTestResults2D.Select(d => d.Shape.Tags).Any(tags => tags.OfType<SocketTag>().Any()) ? Context.Framework.Room.Objects : Enumerable.Empty<RoomObject>()), Context.View.GetCoordinateSpace()));

                // Draws the sockets of objects that already exist; the three subscriptions below
                // keep the socket layer in step as objects change, are added or are removed.
                RebuildSocketLayer();

                Context.UpdatesManager.RoomObject.Invalidated.SubscribeTo(this, _socketsDrawingLayer.UpdateSockets);
                Context.UpdatesManager.RoomObject.Added.SubscribeTo(this, _socketsDrawingLayer.DrawSockets);
                Context.UpdatesManager.RoomObject.Removed.SubscribeTo(this, _socketsDrawingLayer.RemoveSockets);
            }

            // Locks selection while placing; OnDeactivate releases the lock.
            Context.IsSelectionLocked = true;

            List<WallKnot> path;
            // The ordered knot locations become the floor outline the constraint helper works
            // against. If ordering fails, free movement is forced on and a later event turning it
            // off still finds a null helper.
            if (Context.Room.TryEnumerateKnotsInOrder(out path))
            {
                var floorPath = path.Select(t => t.Location).ToArray();
                _constraintHelper = new RectangularObjectConstraintHelper(floorPath, Context.View.GetCoordinateSpace());
            }
            else
            {
                _freeMovementEnabled = true;
                _constraintHelper = null;
            }
        }

        /// <summary>
        /// Once no wall remains, ends placement with a deactivate event that carries null, since no
        /// object was created.
        /// </summary>
        private void OnWallRemoved(Wall wall)
        {
            if (!Context.Room.Walls.Any())
            {
                PushEvent(new CrossBehaviorInteractionEvents.RoomObjectPlaceBehaviorDeactivateEvent(null));
            }
        }

        private void RebuildSocketLayer()
        {
            foreach (var ro in Context.Room.Objects)
            {
                _socketsDrawingLayer.DrawSockets(ro);
            }
        }

        /// <summary>
        /// Runs base handling first; of the rest, only free-movement mode changes are acted on
        /// here.
        /// </summary>
        public override void OnEvent(IEvent busEvent)
        {
            base.OnEvent(busEvent);

            bool e;
            if (_freeMovementModeEventCarrierMatcher.TryMatch(busEvent, out e))
            {
                _freeMovementEnabled = e;
            }
        }

        #region Dimensions
        private IEnumerable<DimensionParameters> GetDimensionParameters(BoxObjectPositionInfo position)
        {
            return BlockDimensionsHelper.GetTopViewDimensionParameters(Context.Room, position);
        }
        #endregion

        #region Mouse events
        public override void OnMouseMove(ToolMouseEvent e)
        {
            // On the first move the preview shapes are added, then every move repositions them
            // using both the snapped and the raw pointer position.
            base.OnMouseMove(e);

            if (_previewRoomObject == null)
            {
                return;
            }

            if (!_roomObjectPreviewVisible)
            {
                AddPreview();
            }

            MoveRoomObject(e.World2DPosition, e.UnsnappedPosition.World2DPosition);
        }

        public override void OnMouseUp(ToolMouseEvent e)
        {
            base.OnMouseUp(e);

            // Only a release of the left button places the object.
            if (!e.ChangedButton.Has(MouseButton.Left))
            {
                return;
            }

            CreateRoomObject(e.World2DPosition);
        }

        public override void OnDeactivate()
        {
            // Gives back the selection lock taken in OnActivate.
            Context.IsSelectionLocked = false;
            base.OnDeactivate();
        }


        #endregion

        #region Touch events
        /// <summary>
        /// The touch cycle: the start phase shows the preview, locks the one-finger offset, turns
        /// on snapping and arms moving. Move phases reposition only while armed. The end phase
        /// undoes those settings and places the object wherever the preview ended up.
        /// </summary>
        public override void OnDrag(TouchEvent e)
        {
            base.OnDrag(e);
            if (e.Phase == TouchPhase2.Start)
            {
                if (!_roomObjectPreviewVisible)
                {
                    AddPreview();
                }
                Context.IsOneFingerOffsetLocked = true;
                Snap = true;
                _roomObjectDragStarted = true;
            }
            else if (e.Phase == TouchPhase2.Move)
            {
                if (_previewRoomObject != null && _roomObjectDragStarted)
                {
                    MoveRoomObject(e.World2DPosition, e.UnsnappedPosition.World2DPosition);
                }
            }
            else if (e.Phase == TouchPhase2.End)
            {
                Snap = false;
                Context.IsOneFingerOffsetLocked = false;
                _roomObjectDragStarted = false;
                CreateRoomObject(e.World2DPosition);
            }
        }

        public override void OnTap(TouchEvent e)
        {
            base.OnTap(e);

            // A tap places the object only when the hit test includes the preview object, so a tap
            // elsewhere leaves the tool active.
            if (IsOverPreviewRoomObject())
            {
                CreateRoomObject(e.World2DPosition);
            }
        }

        private bool IsOverPreviewRoomObject()
        {
            return Context.View.HitTestResults2D.ContainsObject(_previewRoomObject);
        }

        #endregion

        #region Command creation

        private void AddPreview()
        {
            _toolDrawingLayer.AddItem(_previewImage);
            _toolDrawingLayer.AddItem(_previewBoundingBox);
            // Fills overlay slots 1 and 2. The sockets layer is set even when there is no pin, in
            // which case nothing was drawn into it.
            _behaviorDrawingLayer.SetDimensionsLayer(_roDimensionsLayerHelper.GetDrawingLayer());
            _behaviorDrawingLayer.SetSocketsLayer(_socketsDrawingLayer);
            _roomObjectPreviewVisible = true;
        }

        /// <summary>
        /// The object is created at the preview's current position, not at the given point. Do runs
        /// the creation command. If a pin exists and a socket binding can be built for the new
        /// object, DoAndCommit runs the binding and commits; otherwise Commit is called alone.
        /// </summary>
        private void CreateRoomObject(Distance2 mousePosition)
        {
            var cmd = new CreateRoomObjectCommand(Context.Framework.Room, _previewRoomObject.Position,
                _roomObjectData);

            Context.CommandsAcceptor.Do(cmd);

            var newObject = cmd.NewRoomObject;

            BindToCommand subCmd;
            if ((_pin != null) && BindingHelper.TryMakeSocketBindingCommand(Context.Framework.Room,
                Context.View.GetCoordinateSpace(),
                newObject,
                o => new RoomObjectPinBindingChild(o, _pin),
                out subCmd
                ))
            {
                Context.CommandsAcceptor.DoAndCommit(subCmd);
            }
            else
            {
                Context.CommandsAcceptor.Commit();
            }

            // Selection is queued for the new object before the event that asks for this behavior
            // to end.
            Context.SelectionManager.QueueForSelection(cmd.NewRoomObject);
            PushEvent(new CrossBehaviorInteractionEvents.RoomObjectPlaceBehaviorDeactivateEvent(cmd.NewRoomObject));
        }

        #endregion

        #region Position calculation

        private void MoveRoomObject(Distance2 snappedPosition, Distance2 unsnappedPosition)
        {
            // Works on a clone so the preview changes only once, through Assign, after one of the
            // branches below has produced the final position.
            var newPosition = _previewRoomObject.Position.Clone();

            //update rotation
            Wall nearestWall;
            // Orients the object by the wall nearest the raw pointer, so snapping does not change
            // which wall it faces.
            if (Context.Room.TryGetNearestWall(unsnappedPosition, out nearestWall))
            {
                newPosition.Rotation = nearestWall.Angle();
            }
            SocketTag socketTag = null;
            if (_pin != null)
            {
                // Takes the first SocketTag found, walking the hit-test results in order.
                foreach(IEnumerable<SocketTag> socketTags in Context.View.HitTestResults2D.Select(d=> d.Shape.Tags.OfType<SocketTag>()))
                {
                    SocketTag socket = socketTags.FirstOrDefault();
                    if (socket != null)
                    {
                        socketTag = socket;
                        break;
                    }
                }
            }
            // When a socket is under the pointer, this branch wins over the constrained and free
            // branches. If pin and socket are not compatible, the clone keeps the wall rotation
            // but also the previous location, so the preview does not move.
            if(_pin != null && socketTag !=null)
            {
                //force pin making if near to socket
                if (Punkt.IsSocketPinCompatible(socketTag.Item, _pin))
                {
                    RoomObject boundObject = Context.Room.Objects.GetRoomObjectWithSocket(socketTag.Item);

                    // Puts the pin on the socket's world position and copies the rotation of the
                    // object that owns the socket.
                    newPosition.Location = _pin.GetPinToSocketLocation(
                        newPosition.Scale,
                        Distance3.FromNativeUnits(socketTag.Item.GetWorldSocketPosition(boundObject)),
                        (boundObject.Position.Rotation));
                    newPosition.Rotation = boundObject.Position.Rotation;

                }
                
            }

            else if (!_freeMovementEnabled && _constraintHelper != null)
            {
                // With a constraint helper, the position is fitted against the floor outline using
                // both the snapped and the raw pointer.
                newPosition = _constraintHelper.CalculateFinalPosition(newPosition, snappedPosition, unsnappedPosition, true);
            }
            else
            {
                // With free movement, CalculatePreviewPosition rebuilds the position and picks its
                // rotation again, this time from the wall nearest the snapped point.
                newPosition = CalculatePreviewPosition(snappedPosition);
            }

            _previewRoomObject.Position.Assign(newPosition);

            // The image, outline and dimensions are pushed from the committed preview position, so
            // all three show the same place.
            _previewImage.Shape.Location = _previewRoomObject.Position.Location.XY().ToMM();
            _previewImage.Shape.Rotation = _previewRoomObject.Position.Rotation;

            _previewBoundingBox.Shape.Path =
                GetPreviewPolygon(_previewRoomObject.Position).ToMmArray();

            _roDimensionsLayerHelper.Update();
        }

        private BoxObjectPositionInfo CalculatePreviewPosition(Distance2 world2DPosition)
        {
            // Keeps the image's current rotation when the room has no nearest wall to take an
            // angle from.
            var rotation = _previewImage.Shape.Rotation;


            var newWorld2DPosition = world2DPosition;

            Wall nearestWall;
            if (Context.Room.TryGetNearestWall(world2DPosition, out nearestWall))
            {
                rotation = nearestWall.Angle();
            }

            // Only X and Y follow the pointer; the height and the scale are kept from the preview.
            var newGeom = new BoxObjectPositionInfo
            {
                Rotation = rotation,
                Location = new Distance3(newWorld2DPosition, _previewRoomObject.Position.Location.Z),
                Scale = _previewRoomObject.Position.Scale
            };


            return newGeom;
        }

        #endregion

        #region

        /// <summary>
        /// With free movement, or when the room outline could not be ordered, there is no helper
        /// to check the delta against.
        /// </summary>
        public override IConstraint GetConstraint(PointEventPosition mousePosition)
        {
            if (_freeMovementEnabled || _constraintHelper == null)
            {
                return new EmptyConstraint();
            }

            // Applies the same nearest-wall rotation as a move would, so each delta is checked
            // with the orientation the preview would take.
            var newPosition = _previewRoomObject.Position.Clone();

            Wall nearestWall;
            if (Context.Room.TryGetNearestWall(mousePosition.World2DPosition, out nearestWall))
            {
                newPosition.Rotation = nearestWall.Angle();
            }

            return new LambdaConstraint(
                delta => _constraintHelper.IsConstrained(newPosition, mousePosition.World2DPosition, delta));
        }

        #endregion

        /// <summary>
        /// Builds the candidate position the way MoveRoomObject does, but uses CalculatePosition
        /// and the mouse position alone. The result gives either just the object's origin or every
        /// corner of its top-view outline.
        /// </summary>
        protected override IEnumerable<Distance2> GetSnappingPoints(PointEventPosition mousePosition)
        {
            if (_previewRoomObject == null)
            {
                return Enumerable.Empty<Distance2>();
            }

            var position = _previewRoomObject.Position.Clone();
            
            Wall nearestWall;
            if (Context.Room.TryGetNearestWall(mousePosition.World2DPosition, out nearestWall))
            {
                position.Rotation = nearestWall.Angle();
            }

            if (!_freeMovementEnabled && _constraintHelper != null)
            {
                position = _constraintHelper.CalculatePosition(position, mousePosition.World2DPosition, true);
            }
            else
            {
                position = CalculatePreviewPosition(mousePosition.World2DPosition);
            }

            if ((_pin != null && Context.View.HitTestResults2D.Select(d => d.Shape.Tags).Any(tags => tags.OfType<SocketTag>().Any())) ||
                (_previewRoomObject.Data.IsSymmetric && Context.Framework.Room.Floor.Face.GetRegionsOfType<TiledSurfaceRegion>()
                                .Any(t => t.FinalArea.GetBounds().Contains(position.Location.XY().ToPriteZaPoint()))))
            {
                //if hovering over socket or over floor, we use only origin to snap room object objects
                return new[] { position.Location.XY() };
            }

            return GetPreviewPolygon(position);
        }

        #region Helpers

        /// <summary>
        /// Corner points of the top-view outline, used both for the outline shape and as snapping
        /// points.
        /// </summary>
        private static Distance2[] GetPreviewPolygon(BoxObjectPositionInfo position)
        {
            return position.GetTopViewPolygon();
        }

        public override IDrawingLayer<IUiAdapterShape> GetToolOverlay()
        {
            return _behaviorDrawingLayer;
        }

        #endregion

        #region Nested classes

        /// <summary>
        /// A composite layer with fixed slots: 0 for the preview shapes, 1 for the dimensions and 2
        /// for the sockets. Each setter replaces whatever was in its slot.
        /// </summary>
        private class ToolDrawingLayer : CompositeDrawingLayer2D
        {
            public void SetDimensionsLayer(IDrawingLayer<IUiAdapterShape> layer)
            {
                this[1] = layer;
            }

            public void SetPreviewLayer(IDrawingLayer<IUiAdapterShape> layer)
            {
                this[0] = layer;
            }

            public void SetSocketsLayer(IDrawingLayer<IUiAdapterShape> layer)
            {
                this[2] = layer;
            }
        }
        #endregion
    }
}
