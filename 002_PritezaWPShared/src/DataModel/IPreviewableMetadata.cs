/*
 * Previewable item that also exposes name, description, order number and manufacturer name
 * strings.
 */
namespace Priteza.WP.Shared.DataModel
{
    using Priteza.WP.Shared.WebProtocol;

    public interface IPreviewableMetadata : IPrevievableItem
    {
        string Name { get; }

        string Description { get; }

        string OrderNumber { get; }

        string ManufacturerName { get; }
    }
}
