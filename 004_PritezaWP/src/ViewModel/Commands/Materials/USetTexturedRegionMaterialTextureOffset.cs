/*
 * Applies a stored texture offset to the selected textured region by committing a
 * SetRegionOffsetPointCommand. Unlike the angle and size commands, this command also needs the
 * face that owns the region.
 */
using System;
using GalmeRel.Measurements;
using Priteza.WP.Commands;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Shared.DataModel;

namespace Priteza.WP.ViewModel.Commands.Materials
{
    class USetTexturedRegionMaterialTextureOffset : InteractionCommand
    {
        private readonly Distance2 _offset;

        public USetTexturedRegionMaterialTextureOffset() { }

        public USetTexturedRegionMaterialTextureOffset(Distance2 offset)
        {
            _offset = offset;
        }

        public override void Run(UiCommandContext context)
        {
            var region = context.Framework.SelectionManager.GetSelection<TexturedSurfaceRegion>();

            if (region == null)
            {
                throw new InvalidOperationException("Trying to set offset for a non-textured region");
            }

            // Searches every face of every construction in the room for the region's owner, which
            // is passed along with the region.
            var owner = context.Framework.Room.GetAllConstructions().GetAllFaces().GetRegionOwner(region);
            var command = new SetRegionOffsetPointCommand(owner, region, _offset);
            context.CommandsManager.DoAndCommit(command);
        }
    }
}
