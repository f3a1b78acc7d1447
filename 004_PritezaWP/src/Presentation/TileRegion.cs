using Priteza.Geom2D.Shapes;
using System.Collections.Generic;
using GalmeRel;

namespace Priteza.WP.Presentation
{
    /// <summary>
    ///     Represents the specific tile of the shape
    /// </summary>
    public class TileRegion
    {
        /// <summary>
        /// Stores the given list reference without copying, so later changes to the caller's list
        /// show through UVs. Neither argument is checked for null.
        /// </summary>
        public TileRegion(Area tile, List<Float2> uvs)
        {
            Tile = tile;
            UVs = uvs;
        }

        /// <summary>
        ///     Representation of the polygon which is a part of a complete shape
        /// </summary>
        public Area Tile { get; private set; }

        /// <summary>
        ///     UVs for this specific shape which is going to be displayed on the canvas
        /// </summary>
        public List<Float2> UVs { get; private set; }
    }
}
