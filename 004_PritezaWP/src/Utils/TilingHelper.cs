/*
 * Builds composite commands that change the tile, grout or material of wall background regions
 * matching a lookup item, and answers two questions about which face owns a region. Each builder
 * walks room.Walls and looks only at each wall's FrontFace.BackgroundRegion. It filters that
 * region by type and by a matching ObjectID or Id, and adds sub-commands for each match. The
 * methods only collect commands; the changes are applied by whoever runs the returned
 * CompositeCommand. If no wall matches, the returned composite is empty.
 */
using Priteza.WP.Annotations;
using Priteza.WP.Commands;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.DataModel.Tiles;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Tiles;
using Priteza.WP.Shared.WebProtocol.Grouts;
using Priteza.WP.Shared.WebProtocol.Materials;
using Priteza.WP.Shared.WebProtocol.Tiles;

namespace Priteza.WP.Utils {
  public static class TilingHelper {
    /// <summary>
    /// Collects every face of every construction in the room, asks RoomExtensions.GetRegionOwner
    /// which face holds the region, and tests whether that face's Parent is a Wall.
    /// </summary>
    [Pure]
    public static bool IsRegionOnWall(this Room room, [NotNull] SurfaceRegion region) {
      return RoomExtensions.GetRegionOwner(room.GetAllConstructions().GetAllFaces(), region).Parent is Wall;
    }

    /// <summary>
    /// True only when the region is the very same object as its owner face's BackgroundRegion.
    /// Because ReferenceEquals is used, a different region with equal contents does not count.
    /// </summary>
    [Pure]
    public static bool IsRegionBackground(this Room room, [NotNull] SurfaceRegion region) {
      return ReferenceEquals(RoomExtensions.GetRegionOwner(room.GetAllConstructions().GetAllFaces(), region).BackgroundRegion, region);
    }

    /// <summary>
    /// Matches walls whose front background region is tiled with a SimpleTilingSchema and whose
    /// first tile has lookupTile's ObjectID. For each match it adds a replacement region that
    /// carries newTile, then an optimize step for that new region.
    /// </summary>
    public static CompositeCommand CreateApplyTilingToSimilarWallBackgroundRegionsCommand(Room room,
      Tile lookupTile, TileInfo newTile) {
      var command = new CompositeCommand();

      foreach (var wall in room.Walls) {
        var simpleBackgroundRegion = wall.FrontFace.BackgroundRegion as TiledSurfaceRegion;
        // Only Tiles[0] is compared, so a region matches on its first tile alone. Other schema
        // types are skipped even when their tiles match.
        if (simpleBackgroundRegion != null && simpleBackgroundRegion.TilingSchema is SimpleTilingSchema &&
            simpleBackgroundRegion.TilingSchema.Tiles[0].Metadata.ObjectID == lookupTile.Metadata.ObjectID) {
          // The new schema starts from Clone() of the old one, and its tile list is then replaced
          // by a single tile sized from newTile.TileSize.X and Y.
          var newTilingSchema = simpleBackgroundRegion.TilingSchema.Clone();
          newTilingSchema.ReplaceTiles(new[] {
            new Tile(newTile.Metadata, newTile.TileSize.X, newTile.TileSize.Y)
          });

          // OriginalArea and Transform are reused from the old region, so only the tiling differs.
          var newRegion =
            new TiledSurfaceRegion(
              simpleBackgroundRegion.OriginalArea, simpleBackgroundRegion.Transform, newTilingSchema);

          // ReplaceRegionCommand is added before OptimizeTilingCommand, which targets newRegion on
          // the same front face. Keep this order so the region being optimized is the one that was
          // just put in place.
          command.Add(
            new ReplaceRegionCommand(simpleBackgroundRegion, newRegion, wall.FrontFace, true));

          command.Add(
            new OptimizeTilingCommand(newRegion, wall.FrontFace, room));
        }
      }

      return command;
    }

    /// <summary>
    /// Uses the same wall filter as the tile variant but matches on the region's grout ObjectID. It
    /// keeps the region and only sets a new grout, and it adds no optimize step.
    /// </summary>
    public static CompositeCommand CreateApplyGroutToSimilarWallBackgroundRegionsCommand(Room room,
                                                                                         Grout lookupGrout,
                                                                                         GroutInfo newGrout) {
      var command = new CompositeCommand();

      foreach (var wall in room.Walls) {
        var simpleBackgroundRegion = wall.FrontFace.BackgroundRegion as TiledSurfaceRegion;
        if (simpleBackgroundRegion != null && simpleBackgroundRegion.TilingSchema is SimpleTilingSchema &&
            simpleBackgroundRegion.Grout.Metadata.ObjectID == lookupGrout.Metadata.ObjectID) {
          // A separate Grout is built for each matching wall, so the regions do not share one
          // instance.
          var newGrout2 = new Grout(newGrout.Metadata, newGrout.Color);
          command.Add(new SetTiledRegionGroutCommand(simpleBackgroundRegion, newGrout2));
        }
      }

      return command;
    }

    /// <summary>
    /// Matches TexturedSurfaceRegion backgrounds by MaterialInfo.Id and replaces each with a region
    /// of the same area and transform. There is no schema check and no optimize step here, and the
    /// same newMaterial object is passed to every new region.
    /// </summary>
    public static CompositeCommand CreateApplyTexturingToSimilarWallBackgroundRegionsCommand(Room room,
      RegionMaterialInfo lookupMaterial, RegionMaterialInfo newMaterial) {
      var command = new CompositeCommand();

      foreach (var wall in room.Walls) {
        var regionMaterial = wall.FrontFace.BackgroundRegion as TexturedSurfaceRegion;
        if (regionMaterial != null && regionMaterial.MaterialInfo.Id == lookupMaterial.Id) {
          var newRegion =
            new TexturedSurfaceRegion(regionMaterial.OriginalArea, regionMaterial.Transform, newMaterial);
          command.Add(new ReplaceRegionCommand(regionMaterial, newRegion, wall.FrontFace, true));
        }
      }

      return command;
    }
  }
}
