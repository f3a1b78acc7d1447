/*
 * Centres the selected surface region horizontally on its owning face through a RegionEditCommand.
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
    internal class UCenterRegionHorizontally : InteractionCommand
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
            double currentCenterX = regionOwner.BackgroundRegion.OriginalArea.GetBounds().Center.X;
            // Example: background bounds centred at X 1500 and a current OffsetX of 400 give 1100.
            // That becomes the X part of the transform's offset, with Y left at 0 and unit scale
            // factors so the region keeps its size.
            double targetCenterX = currentCenterX - selectedRegion.Transform.OffsetX;

            AffineTransform transform = AffineTransform.CreateTransform(1d, 1d, 0d, 
                                                                        new Vector2D(targetCenterX, 0));

            RegionEditCommand command = new RegionEditCommand(regionOwner, selectedRegion, transform);
            context.CommandsManager.DoAndCommit(command);
        }
    }
}
