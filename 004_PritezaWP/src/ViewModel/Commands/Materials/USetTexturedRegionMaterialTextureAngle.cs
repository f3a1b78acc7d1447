/*
 * Commits a SetTexturedRegionTexturingAngle with the stored angle for the selected textured
 * surface region, and throws when no such region is selected.
 */
using System;
using GalmeRel.Measurements;
using Priteza.WP.Commands;
using Priteza.WP.Shared.DataModel;

namespace Priteza.WP.ViewModel.Commands.Materials
{
    class USetTexturedRegionMaterialTextureAngle : InteractionCommand
    {
        /// <summary>
        /// Readonly and set only by the second constructor; the parameterless one leaves it at its
        /// default value.
        /// </summary>
        private readonly Angle _angle;

        public USetTexturedRegionMaterialTextureAngle() { }

        public USetTexturedRegionMaterialTextureAngle(Angle angle)
        {
            _angle = angle;
        }

        public override void Run(UiCommandContext context)
        {
            var region = context.Framework.SelectionManager.GetSelection<TexturedSurfaceRegion>();

            if (region == null)
            {
                throw new InvalidOperationException("Trying to set texturing angle for a non-textured region");
            }

            var command = new SetTexturedRegionTexturingAngle(region, _angle);
            context.CommandsManager.DoAndCommit(command);
        }
    }
}
