namespace Priteza.WP.Drawing.Shapes
{
    /// <summary>
    /// Marks the text on the gizmo handles for manipulating the position and orientation of a tiling region.
    /// </summary>
    public class TileKeyPointTextTag : IShapeTag { }
}
