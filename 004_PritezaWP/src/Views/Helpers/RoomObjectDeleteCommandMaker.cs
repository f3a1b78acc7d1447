/*
 * Builds one composite command that deletes a room object together with everything bound beneath
 * it in the given room. Each child binding becomes its own delete command, chosen by the binding
 * child's type, and the object's own deletion is added after all of them.
 */
namespace Priteza.WP.Views.Helpers
{
    using System;
    using Priteza.WP.Commands;
    using Priteza.WP.Shared.DataModel;
    using Priteza.WP.Shared.DataModel.Bindings;
    using Priteza.WP.Shared.DataModel.Helpers;

    public static class RoomObjectDeleteCommandMaker
    {
        public static CompositeCommand CreateRoomObjectDeleteCommand(Room room, RoomObject roomObject)
        {
            CompositeCommand command = new CompositeCommand();

            var childBindings = roomObject.GetChildBindings(room);
            foreach (Binding b in childBindings)
            {
                var muralBinding = b.Child as SanitaryMuralBindingChild;
                var roomObjectPinBinding = b.Child as RoomObjectPinBindingChild;
                if (muralBinding != null)
                {
                    var muralDeleteCommand = new DeleteMuralCommand(room, muralBinding.Item);
                    command.Add(muralDeleteCommand);
                }
                else if (roomObjectPinBinding != null)
                {
                    var roomObjectDeleteCommand = new DeleteRoomObjectCommand(room, roomObjectPinBinding.Item);
                    command.Add(roomObjectDeleteCommand);
                }
                else
                {
                    // An unknown child kind aborts the whole build, so no partly filled composite
                    // is returned to the caller.
                    throw new NotImplementedException("This binding is not implemented");
                }
            }

            // Added after the children, so the composite lists their deletions ahead of the
            // object's own.
            var deleteRoomObjectCommand = new DeleteRoomObjectCommand(room, roomObject);
            command.Add(deleteRoomObjectCommand);

            return command;
        }
    }
}
