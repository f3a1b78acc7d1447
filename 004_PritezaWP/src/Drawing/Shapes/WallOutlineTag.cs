namespace Priteza.WP.Drawing.Shapes
{
    /// <summary>Goes around the outside of a block</summary>
    public class WallOutlineTag : IShapeTag { }
}
