namespace Priteza.WP.Shared.WebProtocol.Materials
{
    /// <summary>
    /// The material library catalog; the lookups are those of every catalog.
    /// </summary>
    public interface IMaterialLibraryCatalogService : ICatalogService
    {
    }
}
