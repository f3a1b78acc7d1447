/*
 * Moves the selected box-positioned item so that it sits at the midpoint along its nearest wall,
 * at the same distance from that wall as before, and commits the move through the commands
 * manager. Run picks a path from the current view: 3D views and floor views share the room-level
 * placement, while wall views compute the placement in the wall view's own 2D coordinate space and
 * convert it back to global space. Both paths clone the item's position, replace only its
 * location, and pass the clone to the abstract GetMoveResizeCommand, so each subclass decides
 * which command performs the move.
 */
using System;
using Alpha;
using Suo;
using Priteza.WP.Commands;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views;
using Priteza.WP.Views.Helpers;
using Priteza.WP.Views.ThreeD;
using Priteza.WP.Views.TwoD;
using Priteza.WP.Views.TwoD.Helpers;
using Priteza.WP.Views.TwoD.WallView;
using GalmeRel;
using GalmeRel.Measurements;

namespace Priteza.WP.ViewModel.Commands.Shared {
    [ObjMember(Name = "sharedcentercommand",
        Type = "UCenterSelectionCommandBase_")]
    // ReSharper disable once InconsistentNaming
    internal abstract class UCenterSelectionCommandBase {
        /// <summary>
        /// A view that is neither IView2D nor IView3D falls through both checks, so the call then
        /// changes nothing and does not throw.
        /// </summary>
        public void Run(UiCommandContext context) {
            IBoxPositionedItem selectedItem = context.Framework.SelectionManager
                .GetSelection<IBoxPositionedItem>();

            // A missing box-positioned selection is reported as an error instead of being ignored,
            // so callers must only run this with a block selected.
            if (selectedItem == null)
                throw new InvalidOperationException(
                    $"Center selection is usable for block only");

            if (context.CurrentView is IView2D)
                Do2DCenterPlacement(context, selectedItem);
            else if (context.CurrentView is IView3D)
                Do3DCenterPlacement(context, selectedItem);
        }

        private void Do3DCenterPlacement(UiCommandContext context,
            IBoxPositionedItem selectedItem) {
            DoGlobalRoomPlacement(context, selectedItem);
        }

        private void Do2DCenterPlacement(UiCommandContext context,
            IBoxPositionedItem selectedItem) {
            // Both casts are tried on the same view, and the floor view is checked first; a 2D
            // view that is neither a WallView nor a FloorView leaves the item where it is.
            WallView wallView = context.CurrentView2D as WallView;
            Views.TwoD.FloorView.FloorView floorView = context.CurrentView2D as Views.TwoD.FloorView.FloorView;

            if (floorView != null)
                DoGlobalRoomPlacement(context, selectedItem);
            else if (wallView != null) {
                // The wall view's coordinate space is shifted by the item's plan distance from the
                // wall, and the item's wall-view polygon is computed in that shifted space.
                CoordinateSpace2d space =
                    wallView.GetCoordinateSpace().Shift(
                        wallView.Wall.DistanceTo(selectedItem.Position.Location.XY()));
                // The wall's outline as drawn in the wall view supplies the candidate edges to
                // align against.
                CircularLinkedList<Segment> wallSegments =
                    WallDrawer.GetWallViewWallPolygon(wallView.Wall)
                        .GetSegments();
                // The center of the item's bounding box in wall-view coordinates is the point
                // measured against the outline edges.
                Float2 blockCenter = BoundingBoxN.FromPoints(selectedItem.Position.GetWallViewPolygon(space)
                    .ToNativeArray())
                    .GetCenter();
                // The outline segment nearest that center is the edge the item is centered on.
                LineSegment wallViewWall = wallSegments
                    .Min2(t => t.DistanceTo(Distance2.FromNativeUnits(blockCenter))).ToNative();
                float distance2wallview = wallViewWall.DistanceTo(blockCenter);
                // The edge is shifted along its clockwise perpendicular by the center's distance
                // from it, and the shifted edge's midpoint becomes the new position. For example,
                // with an edge from (0,0) to (4,0) and a center 3 units away, the midpoint lies 2
                // along the edge and 3 off it, so the item's old position along the edge is
                // dropped.
                Float2 moveBackVec = wallViewWall.Start.DirectionTo(wallViewWall.End)
                    .CwOrt()
                    .Normalize()
                    .Scale(distance2wallview);
                LineSegment newOutline = new LineSegment(wallViewWall.Start + moveBackVec,
                    wallViewWall.End + moveBackVec);
                // The whole global location comes from converting the 2D midpoint, so unlike the
                // room-level path the Z value is not copied from the old position.
                Distance3 newLocation =
                    Distance3.FromNativeUnits(
                        space.ToGlobalSpace(newOutline.GetSegmentCenterPoint()));
                // Only Location is replaced on the clone; scale and rotation keep their values.
                BoxObjectPositionInfo positionInfo =
                    selectedItem.Position.Clone();
                positionInfo.Location = newLocation;

                CommandBase moveCommand = GetMoveResizeCommand(selectedItem,
                    positionInfo);
                context.CommandsManager.DoAndCommit(moveCommand);
            }
        }

        /// <summary>
        /// When the room reports no nearest wall, nothing is moved and no command is issued.
        /// </summary>
        private void DoGlobalRoomPlacement(UiCommandContext context,
            IBoxPositionedItem selectedItem) {
            if (context.Framework.Room
                .TryGetNearestWall(selectedItem.Position, out Wall wall)) {
                Distance distance =
                    wall.DistanceTo(selectedItem.Position.Location.XY());
                // The wall line is shifted along its clockwise perpendicular by the item's
                // distance from the wall. With a wall from (0,0) to (6,0) and the item 2 units
                // away, the new X,Y are the shifted wall's midpoint: 3 along the wall and 2 off
                // it.
                Float2 moveBackVec =
                    wall.GetDirection()
                        .CwOrt()
                        .Normalize()
                        .Scale(distance.ToNativeUnits());
                LineSegment newOutline =
                    new LineSegment(wall.StartKnot.Location.ToNativeUnits() + moveBackVec,
                        wall.EndKnot.Location.ToNativeUnits() + moveBackVec);
                Float2 center = newOutline.GetSegmentCenterPoint();

                BoxObjectPositionInfo positionInfo =
                    selectedItem.Position.Clone();
                // X and Y come from that midpoint, and Z is kept from the old location, so the
                // item keeps its height.
                positionInfo.Location = new Distance3(
                    Distance.FromNativeUnits(center.X),
                    Distance.FromNativeUnits(center.Y),
                    positionInfo.Location.Z);
                CommandBase moveCommand = GetMoveResizeCommand(selectedItem,
                    positionInfo);
                context.CommandsManager.DoAndCommit(moveCommand);
            }
        }

        /// <summary>
        /// Called once for each placement that is carried out, with the edited clone; the returned
        /// command is committed immediately.
        /// </summary>
        protected abstract CommandBase GetMoveResizeCommand(
            IBoxPositionedItem item, BoxObjectPositionInfo positionInfo);
    }
}
