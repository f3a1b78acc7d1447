using Alpha;

namespace Priteza.WP.Drawing.Shapes
{
    /// <summary>
    /// A tag that carries the plan object a shape was drawn for.
    /// </summary>
    public interface IItemCarrierTag : IShapeTag, IItemCarrier<object>
    {
    }
}
