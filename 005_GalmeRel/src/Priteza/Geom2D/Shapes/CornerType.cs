namespace Priteza.Geom2D.Shapes
{
    /// <summary>
    /// How an outline joins two borders at a corner.
    /// </summary>
    public enum CornerType
    {
        Sharp,
        Rounded,
    }
}
