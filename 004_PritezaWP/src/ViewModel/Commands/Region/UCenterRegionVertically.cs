/*
 * Centres the selected surface region vertically on its owning face through a RegionEditCommand.
 * The owner is looked up among all faces of the room's constructions, and that face's background
 * region supplies the reference centre.
 */
using System;
using Priteza.Geom2D;
using Priteza.Geom2D.Shapes;
using Priteza.WP.Commands;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Shared.DataModel;

namespace Priteza.WP.ViewModel.Commands.Region
{
    internal class UCenterRegionVertically : InteractionCommand
	{
		
		
		public override void Run(UiCommandContext context)
        {
            SurfaceRegion selectedRegion = context.Framework.SelectionManager.GetSelection<SurfaceRegion>();
            if (selectedRegion == null)
            {
                throw new InvalidOperationException("Trying to center when there's no region selected");
            }
            ConstructionFace regionOwner = context.Framework.Room.GetAllConstructions().GetAllFaces().GetRegionOwner(selectedRegion);

	        if (ReferenceEquals(regionOwner.BackgroundRegion, selectedRegion))
	        {
		        return;  // we cannot edit it...
	        }

            double currentCenterY = regionOwner.BackgroundRegion.OriginalArea.GetBounds().Center.Y;
            // Example: background bounds centred at Y 900 and a current OffsetY of 250 give 650.
            // That becomes the Y part of the transform's offset, with X left at 0 and unit scale
            // factors so the region keeps its size.
            double targetCenterY = currentCenterY - selectedRegion.Transform.OffsetY;

            AffineTransform transform = AffineTransform.CreateTransform(1d, 1d, 0d,
                                                                        new Vector2D(0, targetCenterY));

            RegionEditCommand command = new RegionEditCommand(regionOwner, selectedRegion, transform);
            context.CommandsManager.DoAndCommit(command);
        }
    }
}
