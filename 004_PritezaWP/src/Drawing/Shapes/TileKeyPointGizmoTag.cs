using Alpha;
using Priteza.WP.Shared.DataModel.Tiles;

namespace Priteza.WP.Drawing.Shapes
{
    /// <summary>Handles for manipulating the position and orientation of a tiling region.</summary>
    public class TileKeyPointGizmoTag : IItemCarrier<TilingRegionKeyPointParameters>, IShapeTag
    {
        /// <summary>
        /// The parameters are kept as given and become the carried item.
        /// </summary>
        public TileKeyPointGizmoTag(TilingRegionKeyPointParameters parameters)
        {
            Item = parameters;
        }
        /// <summary>
        /// Set only by the constructor, so a handle always points to the parameters it was drawn
        /// from.
        /// </summary>
        public TilingRegionKeyPointParameters Item { get; private set; }
    }
}
