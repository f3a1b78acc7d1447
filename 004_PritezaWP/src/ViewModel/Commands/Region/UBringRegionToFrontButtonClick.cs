/*
 * Brings the selected surface region to the front of its owning face by committing a
 * BringRegionToFrontCommand.
 */
using System;
using Priteza.WP.Commands;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Shared.DataModel;

namespace Priteza.WP.ViewModel.Commands.Region
{
    class UBringRegionToFrontButtonClick : InteractionCommand
    {
        public UBringRegionToFrontButtonClick()
        {
        }

        public override void Run(UiCommandContext context)
        {
            var region = context.Framework.SelectionManager.GetSelection<SurfaceRegion>();
            // The owner is found by searching all faces of all constructions in the room.
            var owner = context.Framework.Room.GetAllConstructions().GetAllFaces().GetRegionOwner(region);

            // Compared by reference. The owner's background region is refused with an exception
            // before any command is built.
            if (ReferenceEquals(owner.BackgroundRegion, region))
            {
                throw new InvalidOperationException("Background region cannot be brought to front!");
            }

            var cmd = new BringRegionToFrontCommand(owner, region);
            context.CommandsManager.DoAndCommit(cmd);
        }
    }
}
