/*
 * Sets the tiling angle of the selected tiled region to a stored angle with
 * SetTilingRegionAngleCommand, and throws if the selection is not a tiled region. The angle
 * round-trips through JSON under "angle".
 */
using System;
using Newtonsoft.Json.Linq;
using Suo;
using Priteza.WP.Commands;
using Priteza.WP.Serialization;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.DataModel.Helpers;
using GalmeRel.Measurements;

namespace Priteza.WP.ViewModel.Commands.Tiles
{
    [ObjMember(Name = "ucommandsettilingangle",
        Type = "USetTilingAngle_")]
    internal class USetTilingAngle
        : InteractionCommand
    {
        public override void Run(UiCommandContext context)
        {
            TiledSurfaceRegion tiledSurfaceRegion = context.Framework
                .SelectionManager.GetSelection<TiledSurfaceRegion>();
            if (tiledSurfaceRegion == null)
                throw new InvalidOperationException(
                    "Trying to set angle for a non-tiled region");

            SetTilingRegionAngleCommand command =
                new SetTilingRegionAngleCommand(
                    tiledSurfaceRegion, _angle);
            // This commits through the framework's CommandsAcceptor, not through
            // context.CommandsManager like the other commands here.
            context.Framework.CommandsAcceptor
                .DoAndCommit(command);
        }

        #region Implementation details

        /// <summary>
        /// Default angle until a constructor argument or Init sets it.
        /// </summary>
        private Angle _angle;

        public USetTilingAngle()
        {
        }

        public USetTilingAngle(Angle angle)
        {
            _angle = angle;
        }

        protected override void Init(JObject dataObject)
        {
            // Reads the same key that SerializeData writes.
            _angle = dataObject.ReadAngle("angle");
        }

        protected override JObject SerializeData()
        {
            JObject dataObject = new JObject();
            dataObject.WriteAngle("angle", _angle);
            return dataObject;
        }

        #endregion
    }
}
