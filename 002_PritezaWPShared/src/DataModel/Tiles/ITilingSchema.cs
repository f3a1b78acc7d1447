/*
 * Declares a cloneable tiling schema made of a tile list, a settable angle, inside and outside
 * distances, and a read-only tile size and randomization seed. Given an Area, its rotation, a
 * starting point or offset and a region position, it yields grid segments and snapping lines. It
 * also yields the SingleTile placements of one Tile, optionally with texture coordinates. It maps
 * a KeyPoint to a Distance2 offset and serializes itself to a string.
 */
namespace Priteza.WP.Shared.DataModel.Tiles
{
    using System.Collections.Generic;

    using Alpha;

    using Priteza.Geom2D.Shapes;

    using GalmeRel;
    using GalmeRel.Measurements;

    public interface ITilingSchema : ICloneable<ITilingSchema>
    {
        List<Tile> Tiles { get; }

        Angle Angle { get; set; }

        Distance2 TileSize { get; }

        Distance InsideDistance { get; set; }

        Distance OutsideDistance { get; set; }

        int RandomizationSeed { get; }

        List<LineSegment> CalculateGrid(
            Area area, float areaRotation, Distance2 startingPoint, Distance2 regionPosition);

        List<SingleTile> CalculateTiles(
            Tile tile, Area area, float areaRotation, Distance2 startingPoint, Distance2 regionPosition, bool generateTextureCoordinates);

        List<LineSegment> GetSnappingLines(
            Area area, float areaRotation, Distance2 startingPointOffset, Distance2 regionPosition);

        List<LineN<Float2>> GetHorizontalCentralSnappingLines(
            Area area, float areaRotation, Distance2 startingPointOffset, Distance2 regionPosition);

        List<LineN<Float2>> GetVerticalCentralSnappingLines(
            Area area, float areaRotation, Distance2 startingPointOffset, Distance2 regionPosition);

        void ReplaceTiles(IEnumerable<Tile> newTiles);

        bool HasSameTiles(IEnumerable<Tile> tilesToCheck);

        Distance2 GetOffsetPoint(KeyPoint point);

        string SerializeSchema();

        TilingRegionKeyPointParameters[] GetTilingKeyPointParameters();
    }
}
