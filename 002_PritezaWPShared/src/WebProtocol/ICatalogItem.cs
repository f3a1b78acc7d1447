/*
 * Previewable catalog entry with a name and a string id.
 */
namespace Priteza.WP.Shared.WebProtocol
{
    public interface ICatalogItem : IPrevievableItem
    {
        string Name { get; }

        string Id { get; }
    }
}
