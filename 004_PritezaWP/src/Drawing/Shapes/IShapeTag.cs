namespace Priteza.WP.Drawing.Shapes
{
    /// <summary>
    /// Marks a class as a tag that can be attached to a shape; tags are told apart by their type.
    /// </summary>
    public interface IShapeTag
    {
    }
}
