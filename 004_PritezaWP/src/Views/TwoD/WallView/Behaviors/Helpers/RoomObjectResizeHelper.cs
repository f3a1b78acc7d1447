/*
 * Adds pin-to-socket snapping to the resize helper for room objects. When the dragged object has a
 * pin and a socket lies under the snapped mouse point, the location is taken from that socket
 * rather than from the mouse delta. Otherwise the base behaviour runs unchanged.
 */
using System;
using Alpha;
using GalmeRel;
using GalmeRel.Measurements;
using Priteza.WP.DataModel;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Helpers;
using Priteza.WP.Views.Helpers;
using Priteza.WP.Views.TwoD.Universal.WallFloor;
using Priteza.WP.Views.TwoD.Universal.WallFloor.Helpers;
using Priteza.WP.Views.TwoD.WallView.Behaviors.Helpers.Gizmos;

namespace Priteza.WP.Views.TwoD.WallView.Behaviors.Helpers {
    internal class RoomObjectResizeHelper<T> : RectangularObjectResizeHelper<T> where T : RoomObject {
        public RoomObjectResizeHelper(T tag, CurrentFace face, Wall wall, Room currentRoom,
            Func<BoxObjectPositionInfo, Distance2, bool> constraint, IZoomChangeNotifier context,
            GizmoSet gizmoSet, CoordinateSpace2d space)
            : base(tag, face, wall, currentRoom, constraint, context, gizmoSet, space) {
        }

        public override BoxObjectPositionInfo OnMouseMove(Distance2 snappedMousePosition,
            Distance2 unsnappedMousePosition) {
            var pin = Tag.Data.GetPin();
            var socket = CurrentRoom.Objects.GetSocketAtLocation(snappedMousePosition, CoordinateSpace);
            // Objects without a pin, or with no socket under the mouse, always take the base path.
            if (pin == null || socket == null)
                return base.OnMouseMove(snappedMousePosition, unsnappedMousePosition);
            var socketRO = CurrentRoom.Objects.GetRoomObjectWithSocket(socket);
            var posInfo = pin.GetPinToSocketLocation(Tag.Position.Scale,
                Distance3.FromNativeUnits(socket.GetWorldSocketPosition(socketRO)), socketRO.Position.Rotation);
            // Only the planar edit info takes the socket owner's rotation. The returned position
            // keeps the tag's own rotation.
            CurrentInfo.Rotation = socketRO.Position.Rotation;

            // Runs for any active drag, sizing included.
            if (IsTransforming) {
                var item2Ds = CoordinateSpace.Project(posInfo);
                if (ConstraintHelper.IsConstrained(Tag.Position, unsnappedMousePosition,
                    (item2Ds - StoredPosition).ToNativeUnits())) //WARNING: Units 
                {
                    // StoredPosition becomes the projected socket location in both branches, so
                    // the next delta starts from the socket and not the cursor.
                    var newPositionInfo = ConstraintHelper.CalculatePosition(Tag.Position, item2Ds, false);
                    StoredPosition = item2Ds;
                    return newPositionInfo;
                }

                // The unconstrained branch copies the current position and changes only its
                // location.
                var newPostion = Tag.Position.Clone();
                newPostion.Location = posInfo;
                StoredPosition = item2Ds;
                return newPostion;
            }

            return Tag.Position;
        }
    }
}
