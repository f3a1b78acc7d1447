/*
 * Builds one composite command that removes a wall together with the apertures and roof bevels
 * bound to it in the given room. Each child binding becomes a delete command chosen by its child
 * type, and the wall's own deletion is appended last.
 */
namespace Priteza.WP.Views.Helpers
{
    using System;
    using Priteza.WP.Commands;
    using Priteza.WP.Shared.DataModel;
    using Priteza.WP.Shared.DataModel.Bindings;
    using Priteza.WP.Shared.DataModel.Helpers;

    public static class WallDeleteCommandMaker
    {
        public static CompositeCommand CreateWallDeleteCommand(Wall wall, Room room)
        {
            CompositeCommand command = new CompositeCommand();

            var childBindings = wall.GetChildBindings(room);
            foreach (Binding b in childBindings)
            {
                var apertureBinding = b.Child as ApertureBindingChild;
                var roofBevelBinding = b.Child as RoofBevelBindingChild;
                if (apertureBinding != null)
                {
                    var deleteApertureCommand = new DeleteApertureCommand(room, apertureBinding.Item);
                    command.Add(deleteApertureCommand);
                }
                else if (roofBevelBinding != null)
                {
                    var deleteRoofBevelCommand = new DeleteRoofBevelCommand(room, roofBevelBinding.Item);
                    command.Add(deleteRoofBevelCommand);
                }
                else
                {
                    // Any other child type throws here, so the caller never receives a composite
                    // that is missing some dependents.
                    throw new NotImplementedException("This binding is not implemented");
                }
            }

            // Appended after the children, so their deletions come first in the composite.
            var deleteWallCommand = new DeleteWallCommand(room, wall);
            command.Add(deleteWallCommand);

            return command;
        }
    }
}
