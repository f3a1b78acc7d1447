namespace Priteza.Geom2D
{
    /// <summary>
    /// The side on which a vector lies relative to another, as a turn from the first to the second.
    /// </summary>
    public enum Directions
    {
        Unknown,
        Clockwise,
        Counterclockwise,
    }
}
