/*
 * Describes one laid tile: its outline, its texture coordinates, the tile variant it uses and its
 * rotation. Values are set once in the constructor, where the rotation comes before the variant
 * index.
 */
using System.Collections.Generic;
using Priteza.Geom2D.Shapes;
using GalmeRel;
using GalmeRel.Measurements;

namespace Priteza.WP.Shared.DataModel.Tiles
{
    public class SingleTile
    {
        public SingleTile(Area tile, List<Float2> uvs, Angle rotation, int tileVariantIndex)
        {
            Tile = tile;
            UVs = uvs;
            TileVariantIndex = tileVariantIndex;
            TileRotation = rotation;
        }

        public Area Tile
        {
            get; private set;
        }

        public List<Float2> UVs
        {
            get; private set;
        } 
        public int TileVariantIndex
        {
            get; private set;
        }

        public Angle TileRotation
        {
            get; private set;
        }
    }
}
