namespace Priteza.Geom2D.Shapes.Tools
{
    /// <summary>
    /// Named only by using aliases; it has no members.
    /// </summary>
    public static class SimpleGeomTools
    {
    }
}
