/*
 * Commits a SetTexturedRegionTextureSize with the stored two-component size for the selected
 * textured surface region, and throws if none is selected.
 */
using System;
using GalmeRel.Measurements;
using Priteza.WP.Commands;
using Priteza.WP.Shared.DataModel;

namespace Priteza.WP.ViewModel.Commands.Materials
{ 
    class USetTexturedRegionMaterialTextureSize : InteractionCommand
    {
        /// <summary>
        /// Readonly, fixed at construction, and left at its default by the parameterless
        /// constructor.
        /// </summary>
        private readonly Distance2 _size;

        public USetTexturedRegionMaterialTextureSize() { }

        public USetTexturedRegionMaterialTextureSize(Distance2 size)
        {
            _size = size;
        }

        public override void Run(UiCommandContext context)
        {
            var region = context.Framework.SelectionManager.GetSelection<TexturedSurfaceRegion>();

            if (region == null)
            {
                throw new InvalidOperationException("Trying to set texture size for a non-textured region");
            }

            var command = new SetTexturedRegionTextureSize(region, _size);
            context.CommandsManager.DoAndCommit(command);
        }
    }
}
