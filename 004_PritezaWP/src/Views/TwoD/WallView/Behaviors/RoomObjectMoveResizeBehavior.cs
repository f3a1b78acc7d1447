/*
 * Moves and resizes room objects on a wall view, adding wall-specific behavior to the rectangular
 * base. On activation it subscribes to room-object add, remove and invalidate updates, keeps a
 * socket drawing layer in step with them, and registers snapping to sockets, tiling grids, tiling
 * center lines and tiled regions. Each move or resize becomes a composite command that may first
 * rebind the object to a socket through its pin, then applies the position. Snapping points shrink
 * to the raw mouse point over a socket, or to a tile center for symmetric objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alpha;
using Priteza.Geom2D.Shapes;
using Priteza.WP.Commands;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.DataModel;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Bindings;
using Priteza.WP.Shared.DataModel.Helpers;
using Priteza.WP.Views.Helpers;
using Priteza.WP.Views.TwoD.Constraints;
using Priteza.WP.Views.TwoD.FloorView.Behaviors.Helpers;
using Priteza.WP.Views.TwoD.Helpers;
using Priteza.WP.Views.Input;
using Priteza.WP.Views.TwoD.Snapping.Factories;
using Priteza.WP.Views.TwoD.Universal.WallFloor.Helpers;
using Priteza.WP.Views.TwoD.WallView.Behaviors.Helpers;
using GalmeRel.Measurements;

namespace Priteza.WP.Views.TwoD.WallView.Behaviors
{
    /// <summary>
    /// Implements a <c>MoveResizeBehavior</c> for <c>WallView</c> which handles movements and resising of <c>RoomObjet</c>s a.k.a. blocks.
    /// </summary>
    internal class RoomObjectMoveResizeBehavior : RectangularObjectMoveResizeBehavior<RoomObject>
    {
        /// <summary>
        /// Socket drawing helper that also serves as the tool layer; its coordinate space is
        /// assigned on activation.
        /// </summary>
        private readonly SocketDrawingHelper _socketsDrawingLayer;

        #region Overrides of MoveResizeBehaviorBase<WallView, RoomObject>

        public RoomObjectMoveResizeBehavior()
        {
            _socketsDrawingLayer = new SocketDrawingHelper();
        }

        /// <summary>
        /// The object held by the active resize helper, or null when nothing is being manipulated.
        /// </summary>
        private RoomObject CurrentManipulatedObject
        {
            get
            {
                return ActiveHelper == null ? null : ActiveHelper.Tag;
            }
        }

        protected override void OnActivate()
        {
            base.OnActivate();

            Context.Framework.UpdatesManager.RoomObject.Added.SubscribeTo(this, ObjectAdded);
            Context.Framework.UpdatesManager.RoomObject.Removed.SubscribeTo(this, ObjectRemoved);
            Context.Framework.UpdatesManager.RoomObject.Invalidated.SubscribeTo(this, ObjectInvalidated);
            
            // Assigned before RebuildSocketLayer so the first sockets are drawn in this view's
            // coordinate space.
            _socketsDrawingLayer.Space = Context.View.GetCoordinateSpace();

            // Draws sockets for objects already bound to this wall; later changes arrive through
            // the subscriptions above.
            RebuildSocketLayer();

            // Socket targets are offered only while some hit-test result carries a SocketTag; then
            // every room object except the one being manipulated is a candidate.
            RegisterSnapping(new SocketSnappingFactory(() =>
            {
                if (Context.View.HitTestResults2D.Select(d => d.Shape.Tags).Any(tags => tags.OfType<SocketTag>().Any()))
                    return Context.Framework.Room.Objects.Except(CurrentManipulatedObject);
                return Enumerable.Empty<RoomObject>();
            }, Context.View.GetCoordinateSpace()));

            // Grid snapping is enabled only during manipulation and uses only the front-face tiled
            // regions whose bounds contain the object's location projected into the view's space.
            RegisterSnapping(new TilingGridSnappingFactory(() => ActiveHelper != null, () =>
            {
                if (ActiveHelper != null && Context.View.Wall != null)
                {
                    var localPosition = Context.View.GetCoordinateSpace().Project(ActiveHelper.Tag.Position.Location);
                    return Context.View.Wall.FrontFace.GetRegionsOfType<TiledSurfaceRegion>().Where(t => t.FinalArea.GetBounds().Contains(localPosition.ToPriteZaPoint()));
                }
                return Enumerable.Empty<TiledSurfaceRegion>();
            }));

            // Same region lookup as the grid factory, but enabled only for symmetric objects.
            RegisterSnapping(new TilingCenterLinesSnappingFactory(() => ActiveHelper != null && ActiveHelper.Tag.Data.IsSymmetric, () =>
            {
                if (ActiveHelper != null && Context.View.Wall != null)
                {
                    var localPosition = Context.View.GetCoordinateSpace().Project(ActiveHelper.Tag.Position.Location);
                    return Context.View.Wall.FrontFace.GetRegionsOfType<TiledSurfaceRegion>().Where(t => t.FinalArea.GetBounds().Contains(localPosition.ToPriteZaPoint()));
                }
                return Enumerable.Empty<TiledSurfaceRegion>();
            }));

            // Offers every tiled region of the front face, with no position filter.
            RegisterSnapping(new RegionSnappingFactory(() => ActiveHelper != null, () => Context.View.Wall.FrontFace.GetRegionsOfType<TiledSurfaceRegion>().Cast<SurfaceRegion>()));
        }

        protected override IDrawingLayer<IUiAdapterShape> GetToolLayer()
        {
            return _socketsDrawingLayer;
        }

        protected override RectangularObjectResizeHelper<RoomObject> CreateHelper(RoomObject tag)
        {
            // The helper receives the wall face resolved from the object's current position, and
            // IsConstrained as its constraint check.
            return new RoomObjectResizeHelper<RoomObject>(tag, BlockSideResolver.ResolveCurrentFace(Context.View.Wall, tag.Position), Context.View.Wall, Context.Room, IsConstrained, Context.View, GetGizmoSet(), Context.View.GetCoordinateSpace());
        }

        /// <summary>
        /// Each update handler calls the base first, then mirrors the change in the socket layer.
        /// </summary>
        protected override void ObjectAdded(RoomObject rectObject)
        {
            base.ObjectAdded(rectObject);
            _socketsDrawingLayer.DrawSockets(rectObject);
        }

        protected override void ObjectInvalidated(RoomObject rectObject)
        {
            base.ObjectInvalidated(rectObject);
            _socketsDrawingLayer.UpdateSockets(rectObject);
        }

        protected override void ObjectRemoved(RoomObject rectObject)
        {
            base.ObjectRemoved(rectObject);
            _socketsDrawingLayer.RemoveSockets(rectObject);
        }

        /// <summary>
        /// Command order: when bindings are updated and the pinned object yields a socket binding
        /// command, any existing parent binding is unbound before the new binding is added; the
        /// move/resize command always comes last.
        /// </summary>
        protected override CommandBase CreateMoveResizeCommand(ToolContext<WallView> context, RoomObject blockObject, BoxObjectPositionInfo editInfo, bool updateBindings)
        {
            var result = new CompositeCommand();

            if (updateBindings)
            {
                var pin = ActiveHelper.Tag.Data.GetPin();
                BindToCommand bind;
                if (pin != null && BindingHelper.TryMakeSocketBindingCommand(Context.Framework.Room, Context.View.GetCoordinateSpace(),
                    ActiveHelper.Tag, o => new RoomObjectPinBindingChild(o, pin), out bind))
            {
                Binding parentBinding;
                if (blockObject.TryGetParentBinding(Context.Room, out parentBinding))
                {
                    result.Add(new UnbindCommand(Context.Room, parentBinding));
                }

                result.Add(bind);
            }
            }

            // When editInfo equals the current position, the command gets the object's own
            // Position rather than editInfo.
            if (editInfo.Equals(blockObject.Position))
            {
                result.Add(new RoomObjectMoveResizeCommand(blockObject, blockObject.Position));
            }
            else
            {
                result.Add(new RoomObjectMoveResizeCommand(blockObject, editInfo));
            }

            return result;
        }

        /// <summary>
        /// Outside free movement, true is returned when the enclosing-polygon check against the
        /// wall polygon reports true; in any mode, one scale axis below Settings.MinimumBlockSize
        /// is enough, e.g. a Z scale under the minimum returns true even if X and Y are large.
        /// </summary>
        protected override bool IsConstrained(BoxObjectPositionInfo info, Distance2 mousePosition)
        {
            if (!FreeMovementEnabled)
            {
                if (PolygonEnclosingConstraint.IsConstrainedObjectInsidePolygon(info, WallDrawer.GetWallViewWallPolygon(Context.View.Wall), Context.View.GetCoordinateSpace()))
                {
                    return true;
                }
            }

            return info.Scale.X < Settings.MinimumBlockSize || info.Scale.Y < Settings.MinimumBlockSize || info.Scale.Z < Settings.MinimumBlockSize;
        }

        protected override IEnumerable<Distance2> GetSnappingPoints(PointEventPosition mousePosition)
        {
            // If we are attempting to snap to an electrical box, do not return any additional snapping points.
            if (CurrentManipulatedObject != null && CurrentManipulatedObject.Data.GetPin() != null &&
                Context.View.HitTestResults2D.Select(d => d.Shape.Tags).Any(tags => tags.OfType<SocketTag>().Any()))
            {
                // Only the raw world mouse point is returned, so no other snapping points compete.
                return new[] { mousePosition.World2DPosition };
            }

            // magnetize the object center to the grid
            if (ActiveHelper.IsTransforming && ActiveHelper.CurrentState == TransformState.Moving && ActiveHelper.Tag.Data.IsSymmetric &&
                Context.View.Wall.FrontFace.GetRegionsOfType<TiledSurfaceRegion>().Any(t => t.FinalArea.GetBounds().Contains(mousePosition.World2DPosition.ToPriteZaPoint())))
            {
                // Applies only while moving (not resizing) a symmetric object with the mouse
                // inside a tiled region; the helper's center snapping point is projected into view
                // space and is the only candidate.
                return new[] { Context.View.GetCoordinateSpace().Project(ActiveHelper.GetCenterSnappingPoint(mousePosition.World2DPosition)) };
            }

            return base.GetSnappingPoints(mousePosition);
        }

        #endregion

        /// <summary>
        /// This set is also passed to every helper built by CreateHelper.
        /// </summary>
        protected override GizmoSet GetGizmoSet()
        {
            return GizmoSet.RotationOnly;
        }

        private void RebuildSocketLayer()
        {
            // Only objects bound to the current wall get sockets drawn.
            foreach (var block in Context.Room.Objects)
            {
                if (block.IsBoundTo(Context.View.Wall,Context.Room))
                    _socketsDrawingLayer.DrawSockets(block);
            }
        }
    }
}
