/*
 * Cloneable item that reports whether it can be selected.
 */
namespace Priteza.WP.Shared.DataModel
{
    using Alpha;

    public interface IPickableItem : ICloneable<IPickableItem>
    {
        bool IsSelectable { get; }
    }
}
