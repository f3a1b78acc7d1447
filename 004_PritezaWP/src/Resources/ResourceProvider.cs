/*
 * Turns request parameters into identifiers and passes each one, with a callback that asks the
 * fetcher for the matching downloader, to ResourceDownloadManager.AddDownload. The callback runs
 * only when no listed download equals the identifier. Repeated requests therefore share one
 * download and its token count. The extension method builds geometry parameters from a room
 * object's brand and object ids.
 */
using Priteza.WP.Resources.Identifiers;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.Geometry;
using Priteza.WP.Shared.WebProtocol;

namespace Priteza.WP.Resources
{
    public static class ResourceProviderExtensions
    {
        public static IDownloadToken StartLoadingGeometry(this IResourcesProvider dataProvider, RoomObject roomObject)
        {
            return dataProvider.StartLoadingGeometry(new GenericIdentificationParameters(roomObject.Data.Metadata.BrandID, roomObject.Data.Metadata.ObjectID));
        }
    }

    public class ResourcesProvider : IResourcesProvider
    {
        private readonly ResourceDownloadManager _downloadManager;

        public ResourcesProvider(ResourceDownloadManager downloadManager)
        {
            _downloadManager = downloadManager;
        }

        public IDownloadToken StartLoadingGeometry(GenericIdentificationParameters parameters)
        {
            var identifier = new GeometryIdentifier(parameters);
            // The lambda captures the identifier built here, and the result type T is inferred
            // from what the fetcher returns.
            return _downloadManager.AddDownload(identifier, fetcher => fetcher.FetchGeometry(identifier));
        }

        public IDownloadToken StartLoadingTexture(ITextureDescriptor parameters)
        {
            var identifier = new TextureIdentifier(parameters);
            return _downloadManager.AddDownload(identifier, fetcher => fetcher.FetchTexture(identifier));
        }

        public IDownloadToken StartLoadingPreview(ITextureDescriptor parameters)
        {
            var identifier = new PreviewIdentifier(parameters);
            // Fetched like a texture but keyed by PreviewIdentifier, so previews live in their own
            // list with a limit of 200 instead of 100.
            return _downloadManager.AddDownload(identifier, fetcher => fetcher.FetchTexture(identifier));
        }

        public IDownloadToken StartLoadingTileMaterial(TileMaterialDataParameters parameters)
        {
            var identifier = new TileMaterialIdentifier(parameters.Manufacturer, parameters.ObjectId, parameters.TileVariantIndex);
            // The variant index is part of the key, so each tile variant is fetched separately.
            return _downloadManager.AddDownload(identifier, fetcher => fetcher.FetchMaterial<TileMaterialIdentifier>(identifier));
        }

        public IDownloadToken StartLoadingMaterial(GenericIdentificationParameters parameters)
        {
            var identifier = new LibraryMaterialIdentifier(parameters.Manufacturer, parameters.ObjectId);
            return _downloadManager.AddDownload(identifier, fetcher => fetcher.FetchMaterial<LibraryMaterialIdentifier>(identifier));
        }

        /// <summary>
        /// Keyed by the service instance itself, so each service object has its own manufacturer
        /// list.
        /// </summary>
        public IDownloadToken StartLoadingManufacturers(ICatalogService parameters)
        {
            var identifier = new SidebrowserRootNodeItemListIdentifier(parameters);
            return _downloadManager.AddDownload(identifier, fetcher => fetcher.FetchManufacturers(identifier));
        }

        public IDownloadToken StartLoadingSeries(ICatalogService parameters, RootSidebrowserCategoryNode rootNode)
        {
            var identifier = new SidebrowserChildNodeItemListIdentifier(parameters, rootNode);
            // Series are keyed by service and root node together, and that list is never trimmed.
            return _downloadManager.AddDownload(identifier, fetcher => fetcher.FetchSeries(identifier));
        }

        public IDownloadToken StartLoadingItems(ICatalogService parameters, RootSidebrowserCategoryNode manufacturerId, ChildSidebrowserCategoryNode seriesId)
        {
            var identifier = new SidebrowserItemListIdentifier(parameters, manufacturerId, seriesId);
            // Items are keyed by service, root node and child node together.
            return _downloadManager.AddDownload(identifier, fetcher => fetcher.FetchItemList(identifier));
        }

        public IDownloadToken StartLoadingSaniMuralingData(GenericIdentificationParameters parameters)
        {
            var identifier = new SaniMuralingIdentifier(parameters);
            // Muraling data keys carry no limit, so their list is never trimmed.
            return _downloadManager.AddDownload(identifier, fetcher => fetcher.FetchMuralingData(identifier));
        }
    }
}
