namespace Priteza.WP.Shared.WebProtocol.Grouts
{
    /// <summary>
    /// The grout catalog; the lookups are those of every catalog.
    /// </summary>
    public interface IGroutCatalogService : ICatalogService
    {
    }
}
