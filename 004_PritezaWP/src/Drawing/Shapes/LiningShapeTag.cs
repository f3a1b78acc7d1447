namespace Priteza.WP.Drawing.Shapes
{
    /// <summary>Lie in the middle of the wall</summary>
    public class LiningShapeTag : IShapeTag { }
}
