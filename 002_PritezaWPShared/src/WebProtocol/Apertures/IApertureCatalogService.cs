/*
 * Catalog service that also fetches a handle by id and an aperture by manufacturer and item id.
 */
namespace Priteza.WP.Shared.WebProtocol.Apertures
{
    public interface IApertureCatalogService : ICatalogService
    {
        HandleItem GetHandle(int handleId);

        ApertureInfo GetItem(string manufacturerId, string itemId);
    }
}
