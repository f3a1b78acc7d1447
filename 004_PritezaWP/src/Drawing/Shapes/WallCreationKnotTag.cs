namespace Priteza.WP.Drawing.Shapes
{
    /// <summary>Fixed items in the wall outline.</summary>
    public class WallCreationKnotTag : IShapeTag { }
}
