namespace Priteza.WP.Drawing.Shapes
{
    /// <summary>Grids the tiles are snapped to.</summary>
    public class RegionGridView : IShapeTag { }
}
