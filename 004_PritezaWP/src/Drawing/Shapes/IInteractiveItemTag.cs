using Alpha;

namespace Priteza.WP.Drawing.Shapes
{
    /// <summary>
    /// A tag that carries the object the user interacts with through the shape.
    /// </summary>
    public interface IInteractiveItemTag : IShapeTag, IItemCarrier<object>
    {
    }
}
