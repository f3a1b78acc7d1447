/*
 * Floor-plan behavior for moving, rotating and pin-binding room objects, built on the generic
 * mural room-object move/resize base. The constructor registers tiling-grid, tiling-centre-line,
 * region and wall-offset snapping. OnActivate then points the socket layer at the view's
 * coordinate space, draws every object's sockets and adds socket and mural snapping. Room-object
 * events keep the gizmo, dimensions, socket shapes and cached sanitary mural in step with the room
 * data. Edits become composite commands that keep the object's Z location and Z scale, and a drop
 * onto a socket can rebind the object's pin.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alpha;
using Priteza.WP.Commands;
using Priteza.WP.DataModel;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Bindings;
using Priteza.WP.Shared.DataModel.Helpers;
using Priteza.WP.Views.Input;
using Priteza.WP.Views.TwoD.Dimensions;
using Priteza.WP.Views.TwoD.FloorView.Behaviors.Helpers;
using Priteza.WP.Views.TwoD.Helpers;
using Priteza.WP.Views.TwoD.Snapping.Factories;
using Priteza.WP.Views.TwoD.Universal.WallFloor.Helpers;
using GalmeRel;
using GalmeRel.Measurements;

namespace Priteza.WP.Views.TwoD.FloorView.Behaviors {
    public class RoomObjectMoveResizeBehavior : MuralRoomObjectMoveResizeBehavior<RoomObject> {
        #region Consts

        /// <summary>
        /// Holds the drawn socket shapes and is also returned as the tool layer; its Space is
        /// assigned in OnActivate before any sockets are drawn.
        /// </summary>
        private readonly SocketDrawingHelper _socketsDrawingLayer;

        #endregion

        #region Temporary

        /// <summary>
        /// This is a workaround when the room data are reloaded during editing a room object
        /// (e.g. adding a wall), we have to reassign _sanitaryMural. The room will be also dirty after
        /// such operation, but since the command will be executed before the objekt data are reloaded, this should be OK.
        /// </summary>
        private SanitaryMural _sanitaryMural;
        #endregion

        #region Constructors

        public RoomObjectMoveResizeBehavior() {
            _socketsDrawingLayer = new SocketDrawingHelper();

            // Grid snapping works only while a helper exists and is not rotating. Its regions are
            // the floor's tiled regions whose bounds contain the object's XY location, or none
            // when the room has no floor.
            RegisterSnapping(new TilingGridSnappingFactory(() => ActiveHelper != null && !ActiveHelper.Rotating, () =>
                ActiveHelper != null && !ActiveHelper.Rotating
                    ? Context.Framework.Room.Floor?.Face.GetRegionsOfType<TiledSurfaceRegion>()
                      .Where(t => t.FinalArea.GetBounds().Contains(CurrentManipulatedObject.Position.Location.XY().ToPriteZaPoint())) ?? Enumerable.Empty<TiledSurfaceRegion>()
                    : Enumerable.Empty<TiledSurfaceRegion>()));
            // Same region filter as the grid snapping, but it yields regions only for symmetric
            // objects, so asymmetric objects get no centre-line snapping.
            RegisterSnapping(new TilingCenterLinesSnappingFactory(() => ActiveHelper != null && !ActiveHelper.Rotating,
                () => ActiveHelper != null && CurrentManipulatedObject.Data.IsSymmetric && !ActiveHelper.Rotating
                    ? Context.Framework.Room.Floor?.Face.GetRegionsOfType<TiledSurfaceRegion>().Where(t => t.FinalArea.GetBounds()
                    .Contains(CurrentManipulatedObject.Position.Location.XY().ToPriteZaPoint())) ?? Enumerable.Empty<TiledSurfaceRegion>()
                    : Enumerable.Empty<TiledSurfaceRegion>()));
            // Unlike the two factories above, region snapping offers every tiled floor region, not
            // just the one under the object.
            RegisterSnapping(new RegionSnappingFactory(() => ActiveHelper != null && !ActiveHelper.Rotating,
                () => Context.Framework.Room.Floor?.Face.GetRegionsOfType<TiledSurfaceRegion>().Cast<SurfaceRegion>() ?? Enumerable.Empty<SurfaceRegion>()));
            // Snaps the object's top-view polygon, converted to native units, to offset lines of
            // the room walls. It applies only to symmetric objects whose location lies inside a
            // tiled region's final area, a stricter test than the bounds checks above.
            RegisterSnapping(new WallOffsetLinesSnappingFactory(() => Context.Framework.Room.Walls, () => BoxObjectPositionedItemDrawer.GetTopViewPolygon(ActiveHelper.Tag.Position).Select(t => t.ToNativeUnits()).ToArray(),
                () => ActiveHelper != null && ActiveHelper.Tag.Data.IsSymmetric && Context.Framework.Room.Floor != null && Context.Framework.Room.Floor.Face.GetRegionsOfType<TiledSurfaceRegion>().Any(r => r.FinalArea.Contains(ActiveHelper.Tag.Position.Location.XY().ToPriteZaPoint()))));
        }

        #endregion

        #region Protected API

        protected override void OnActivate() {
            base.OnActivate();

            // The space must be set first, because RebuildSocketLayer draws through it.
            _socketsDrawingLayer.Space = Context.View.GetCoordinateSpace();
            RebuildSocketLayer();

            // Offers other room objects as socket targets only while the current hit test touches
            // a shape tagged with a SocketTag; excluding the manipulated object keeps it from
            // snapping to its own sockets.
            RegisterSnapping(new SocketSnappingFactory(() =>
                Context.View.HitTestResults2D.Select(d => d.Shape.Tags).Any(tags => tags.OfType<SocketTag>().Any())
                    ? Context.Framework.Room.Objects.Except(CurrentManipulatedObject)
                    : Enumerable.Empty<RoomObject>(), Context.View.GetCoordinateSpace()));
            if (ActiveHelper != null) {
                // Caches the first sanitary mural bound under the active object, so that mural
                // snapping skips it; without an active helper the previous value stays.
                _sanitaryMural = ActiveHelper.Tag.GetBoundChildren<SanitaryMural>(Context.Room).FirstOrDefault();
            }
            // The lambda reads _sanitaryMural on each call, so later reassignments in the
            // invalidation handler take effect without re-registering.
            RegisterSnapping(new MuralSnappingFactory(() => Context.Framework.Room.Murals.Except(_sanitaryMural)));
        }

        protected override void SubscribeToEvents(ToolContext<FloorView> context) {
            // The gizmo is refreshed only when the invalidated object is the one being edited;
            // dimensions and that object's sockets are updated for any object.
            this.SubscribeTo(context.UpdatesManager.RoomObject.Invalidated, (RoomObject roomObject) => {
                if (ActiveHelper != null && ReferenceEquals(roomObject, ActiveHelper.Tag)) {
                    ActiveHelper.RefreshGizmo();
                }
                ObjectDimensionsLayerHelper.Update();

                if (ActiveHelper != null) {
                    // Re-reads the bound mural because reloaded room data can replace the cached
                    // instance.
                    _sanitaryMural = ActiveHelper.Tag.GetBoundChildren<SanitaryMural>(Context.Room).FirstOrDefault();
                }
                _socketsDrawingLayer.UpdateSockets(roomObject);
            });
            // New objects get their sockets drawn, removed objects lose them, so the layer matches
            // the room without a full rebuild.
            this.SubscribeTo(context.UpdatesManager.RoomObject.Added, _socketsDrawingLayer.DrawSockets);
            this.SubscribeTo(context.UpdatesManager.RoomObject.Removed, _socketsDrawingLayer.RemoveSockets);
        }

        protected override IDrawingLayer<IUiAdapterShape> GetToolLayer() {
            return _socketsDrawingLayer;
        }

        protected override IEnumerable<DimensionParameters> GetDimensionParameters(RoomObject blockObject) {
            // A value typed into a dimension is committed at once as its own move/resize command,
            // outside the drag's composite command.
            return Helpers.BlockDimensionsHelper.GetTopViewDimensionParameters(Context.Room, blockObject.Position, info => {
                Context.CommandsAcceptor.DoAndCommit(new RoomObjectMoveResizeCommand(blockObject, info));
            });
        }

        protected override CompositeCommand MakeObjectMoveResizeCommand(RectangularObjectEditInfo editInfo, RoomObject blockObject) {

            var res = new CompositeCommand();

            // Within 0.01 mm of the current position, a command with the unchanged position is
            // still added, so the result is never empty.
            if (editInfo.EpsilonEquals(blockObject.Position, Distance.FromMM(0.01f))) {
                res.Add(new RoomObjectMoveResizeCommand(blockObject, blockObject.Position));
                return res;
            }

            // The edit info is only 2D, so Z location and Z scale are copied from the current
            // position; e.g. an object at height 300 keeps 300.
            var positionInfo = new BoxObjectPositionInfo() {
                Location = new Distance3(editInfo.Location, blockObject.Position.Location.Z),
                Scale = new Distance3(editInfo.Size, blockObject.Position.Scale.Z),
                Rotation = editInfo.Rotation
            };

            res.Add(new RoomObjectMoveResizeCommand(blockObject, positionInfo));

            return res;
        }

        protected override Geom2D.Shapes.Area GetMuralRoomObjectShape(RectangularObjectEditInfo info) {
            return Geom2D.Shapes.Area.Empty;
        }

        protected override CompositeCommand MakeObjectBindCommand(RoomObject blockObject, Distance2 mousePosition) {
            var bindings = new CompositeCommand();
            BindToCommand bindingCommand;

            var coordinateSpace = CoordinateSpace2d.XYSpace;
            var pin = ActiveHelper.Tag.Data.GetPin();
            // Binding is tried only when the object data has a pin and a socket binding command
            // can be built.
            if (pin != null && BindingHelper.TryMakeSocketBindingCommand(Context.Framework.Room, coordinateSpace,
                ActiveHelper.Tag, o => new RoomObjectPinBindingChild(o, pin), out bindingCommand)) {
                Binding parentBinding;
                // An existing parent binding is unbound before the new one is added, so the
                // composite runs unbind first.
                if (blockObject.TryGetParentBinding(Context.Room, out parentBinding)) {
                    bindings.Add(new UnbindCommand(Context.Room, parentBinding));
                }

                bindings.Add(bindingCommand);
            }

            // Empty when there is no pin or no socket under the object.
            return bindings;
        }

        protected override IEnumerable<Distance2> GetSnappingPoints(PointEventPosition mousePosition) {

            if (CurrentManipulatedObject != null) {
                // With a pin and the pointer over a socket, the raw mouse world position is the
                // only snapping point, letting the socket snapping place it exactly.
                if (CurrentManipulatedObject.Data.GetPin() != null && Context.View.HitTestResults2D.Select(d => d.Shape.Tags).Any(tags => tags.OfType<SocketTag>().Any())) {
                    return new[] { mousePosition.World2DPosition };
                }

                // A symmetric object being moved inside a tiled region's bounds snaps by its
                // centre point, matching the centre-line and wall-offset snapping above.
                if (ActiveHelper != null && ActiveHelper.Moving && CurrentManipulatedObject.Data.IsSymmetric &&
                    Context.Framework.Room.Floor != null &&
                    Context.Framework.Room.Floor.Face.GetRegionsOfType<TiledSurfaceRegion>().Any(t =>
                    t.FinalArea.GetBounds().Contains(CurrentManipulatedObject.Position.Location.XY().ToPriteZaPoint()))) {
                    return new[] { ActiveHelper.GetCenterSnappingPoint(mousePosition.World2DPosition) };
                }
            }

            return base.GetSnappingPoints(mousePosition);
        }

        protected override MuralRoomObjectRectangleRotateResizeHelper<RoomObject> GetHelper(RoomObject tag) {
            // The helper gets the rotation-only gizmo set from GetGizmoSet.
            return new RoomObjectRectangleRotateResizeHelper<RoomObject>(tag, Context.View, GetGizmoSet(), Context.Framework.Room, Context.Framework.UpdatesManager);
        }

        protected override GizmoSet GetGizmoSet() {
            return GizmoSet.RotationOnly;
        }
        #endregion

        #region Private API

        private void RebuildSocketLayer() {
            // Draws sockets for each object currently in the room.
            foreach (var roomObject in Context.Room.Objects) {
                _socketsDrawingLayer.DrawSockets(roomObject);
            }
        }

        #endregion
    }
}
