/*
 * Moves the selected tiled region's tiling origin to a key point of its tiling schema. The schema
 * gives the key point's offset in grid space, which is rotated about the origin by the negative of
 * the region's transform angle to express it in the region's frame. The offset is then committed
 * with SetRegionOffsetPointCommand together with the face that owns the region. The key point
 * round-trips through JSON under "point".
 */
using System;
using Newtonsoft.Json.Linq;
using Suo;
using Priteza.WP.Commands;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Shared;
using Priteza.WP.Shared.DataModel;
using GalmeRel.Measurements;

namespace Priteza.WP.ViewModel.Commands.Tiles
{
    [ObjMember(Name = "ucommandsettilingkeypoint",
        Type = "USetTilingKeyPoint_")]
    internal class USetTilingKeyPoint
        : InteractionCommand
    {
        public USetTilingKeyPoint(
            KeyPoint point)
        {
            _point = point;
        }

        public USetTilingKeyPoint()
        {
        }

        public override void Run(UiCommandContext context)
        {
            TiledSurfaceRegion tiledSurfaceRegion =
                context.Framework.SelectionManager
                    .GetSelection<TiledSurfaceRegion>();
            if (tiledSurfaceRegion == null)
                throw new InvalidOperationException(
                    @"Trying to set key point for a non-tiled region!");

            // The offset of the chosen key point in the tiling schema's own grid.
            Distance2 gridOffset = tiledSurfaceRegion.TilingSchema
                .GetOffsetPoint(_point);
            // Rotating by the negative transform angle undoes the region's rotation; with a
            // transform angle of zero the offset is passed on unchanged.
            Distance2 offset2region = gridOffset
                .RotateAround(
                    new Distance2(),
                    -Angle.FromRadians((float)((SurfaceRegion)tiledSurfaceRegion).Transform.Angle));

            // The owning face is found among the faces of all the room's constructions, since the
            // command needs it along with the region.
            ConstructionFace builting2region = context.Framework.Room
                .GetAllConstructions().GetAllFaces()
                .GetRegionOwner(tiledSurfaceRegion);

            SetRegionOffsetPointCommand command =
                new SetRegionOffsetPointCommand(
                    builting2region, tiledSurfaceRegion, offset2region);
            context.CommandsManager.DoAndCommit(command);
        }

        #region Implementation details

        private KeyPoint _point;

        protected override void Init(JObject dataObject)
        {
            // Deserialized with Json.NET from the "point" key that SerializeData writes.
            _point = dataObject["point"].ToObject<KeyPoint>();
        }

        protected override JObject SerializeData()
        {
            JObject result = new JObject
            {
                ["point"] = JObject.FromObject(_point)
            };

            return result;
        }

        #endregion
    }
}
