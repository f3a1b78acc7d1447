namespace Priteza.WP.Drawing.Shapes
{
    /// <summary>Shows the coordinates of a point based on the ruler.</summary>
    public class RulerMarkerTag : IShapeTag { }
}
