/*
 * Builds, but does not run, the commands that attach an object to a wall, to another object's
 * socket or to a room object, and the command that detaches it. The Try methods return true with a
 * command, or false with the command set to null, so callers test the result before executing
 * anything.
 */
using System;
using Priteza.WP.Drawing;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Bindings;
using Priteza.WP.Shared.DataModel.Helpers;
using GalmeRel;
using GalmeRel.Measurements;
using Priteza.WP.Commands;
using Priteza.WP.DataModel;
using Priteza.WP.DataModel.Helpers;

namespace Priteza.WP.Views.TwoD.FloorView.Behaviors.Helpers {
    public static class BindingHelper {

        /// <summary>
        /// Binds to the given wall with no distance check; the constructor turns the block into the
        /// child side of the binding.
        /// </summary>
        public static BindToCommand MakeObjectBindingCommand<T>(Room room, Wall target, T block, Func<T, BindingChild> constructor) {
            var bindingParent = new WallBindingParent(target);
            var bindingChild = constructor(block);
            return new BindToCommand(room, bindingParent, bindingChild);
        }

        public static bool TryMakeRectangularObjectBindingCommand<T>(Room room, BoxObjectPositionInfo editInfo, T block, float scale, Func<T, BindingChild> constructor, out BindToCommand command) {
            // The auto-bind range is a fixed screen distance turned into world units with the zoom
            // scale, so it stays the same on screen at any zoom.
            Distance maxDistance = CoordinateSpaceConverter.ScreenToWorld(Settings.BlockAutoBindScreenDistance, scale);
            // The first wall in room.Walls that is strictly closer than the range wins, which is
            // not necessarily the nearest wall; with no walls, or none in range, the result is
            // false.
            foreach (var wall in room.Walls) {
                var distance = wall.DistanceTo(editInfo);
                if (distance < maxDistance) {
                    var bindingParent = new WallBindingParent(wall);
                    var bindingChild = constructor(block);
                    command = new BindToCommand(room, bindingParent, bindingChild);
                    return true;
                }
            }
            command = null;
            return false;
        }

        /// <summary>
        /// This overload never produces a command: it always returns false with a null command.
        /// </summary>
        public static bool TryMakeRectangularObjectBindingCommand<T>(Room room, Distance2 mousePosition, T block, Func<T, BindingChild> constructor, out BindToCommand command) {
            command = null;
            return false;
        }

        public static bool TryMakeSocketBindingCommand(Room room, CoordinateSpace2d coordSpace, RoomObject ro, Func<RoomObject, BindingChild> constructor, out BindToCommand command) {
            var pin = ro.Data.GetPin();
            // The pin's socket position is converted from native units before the room is searched
            // for a socket at that point.
            var wsp = Distance3.FromNativeUnits(pin.GetWorldSocketPosition(ro));

            RoomObject targetRo; Punkt socket;
            // Binding needs both an object with a socket at that position and a socket that
            // accepts this pin.
            if (room.Objects.TryGetRoomObjectAndSocketAtPosition(wsp, coordSpace, out targetRo, out socket) && Punkt.IsSocketPinCompatible(socket, pin)) {
                var bindingParent = new RoomObjectSocketBindingParent(targetRo, socket);
                var bindingChild = constructor(ro);

                command = new BindToCommand(room, bindingParent, bindingChild);
                return true;
            }
            command = null;
            return false;
        }

        public static bool TryMakeUnbindCommand<T>(Room room, T block, out UnbindCommand command) {
            Binding binding;
            // Only an object that currently has a parent binding in this room can be unbound; the
            // command removes that binding.
            if (block.TryGetParentBinding(room, out binding)) {
                command = new UnbindCommand(room, binding);
                return true;
            }
            command = null;
            return false;
        }

        /// <summary>
        /// Unlike the other Try methods, this one has no condition and always returns true with a
        /// command that binds the mural to the room object.
        /// </summary>
        public static bool TryMakeSanitaryMuralBindingCommand(Room room, RoomObject roomObject, SanitaryMural sanitaryMural, Func<SanitaryMural, SanitaryMuralBindingChild> constructor, out BindToCommand bindCommand) {
            var bindingParent = new RoomObjectBindingParent(roomObject);
            var bindingChild = constructor(sanitaryMural);
            bindCommand = new BindToCommand(room, bindingParent, bindingChild);
            return true;
        }
    }
}
