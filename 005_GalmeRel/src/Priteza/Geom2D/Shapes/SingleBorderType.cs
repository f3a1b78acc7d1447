namespace Priteza.Geom2D.Shapes
{
    /// <summary>
    /// The kind of outline segment a single border runs along.
    /// </summary>
    public enum SingleBorderType
    {
        Line,
        Quad,
        Cubic,
    }
}
