/*
 * Catalog service that delivers a catalog item's template data as a string through a callback.
 */
namespace Priteza.WP.Shared.WebProtocol.RoomTemplates
{
    using System;

    public interface IRoomTemplateCatalogService : ICatalogService
    {
        void GetTemplateData(ICatalogItem item, Action<string> templateData);
    }
}
