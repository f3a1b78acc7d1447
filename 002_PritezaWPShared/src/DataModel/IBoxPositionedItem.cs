/*
 * Exposes a settable BoxObjectPositionInfo for items placed through that position.
 */
namespace Priteza.WP.Shared.DataModel
{
    public interface IBoxPositionedItem
    {
        BoxObjectPositionInfo Position { get; set; }
    }
}
