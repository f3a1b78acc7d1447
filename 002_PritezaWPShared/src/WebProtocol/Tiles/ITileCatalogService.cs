/*
 * Catalog service whose only addition is a flag for whether its databases are available.
 */
namespace Priteza.WP.Shared.WebProtocol.Tiles
{
    public interface ITileCatalogService : ICatalogService
    {
        bool DatabasesAvailable { get; }
    }
}
