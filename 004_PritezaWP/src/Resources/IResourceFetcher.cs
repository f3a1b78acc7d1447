using Priteza.WP.Resources.Identifiers;
using Priteza.WP.Utils;
using Priteza.WP.Shared;
using Priteza.WP.Shared.Geometry;
using Priteza.WP.Shared.WebProtocol;

namespace Priteza.WP.Resources
{
    /// <summary>
    ///     Provides a contract for fetching resources from any source.
    /// </summary>
    public interface IResourceFetcher
    {
        /// <summary>
        ///     Fetches a geometry asynchronously, identified by the parameter specified.
        /// </summary>
        /// <param name="identifier"> The identifier of the geometry. </param>
        /// <returns>
        ///     An <see cref="IResourceDownloader{TResult}"/> object than encapsulates the
        ///     asynchronous process of downloading remote content.
        /// </returns>
        IResourceDownloader<IGeometry> FetchGeometry(GeometryIdentifier identifier);

        /// <summary>
        ///     Fetches a texture asynchronously, identified by the parameter specified.
        /// </summary>
        /// <param name="identifier"> The identifier of the texture. </param>
        /// <returns>
        ///     An <see cref="IResourceDownloader{TResult}"/> object than encapsulates the
        ///     asynchronous process of downloading remote content.
        /// </returns>
        IResourceDownloader<ITexture> FetchTexture(TextureIdentifier identifier);

        /// <summary>
        ///     Fetches a preview image asynchronously, identified by the parameter specified.
        /// </summary>
        /// <param name="identifier"> The identifier of a preview image. </param>
        /// <returns>
        ///     An <see cref="IResourceDownloader{TResult}"/> object than encapsulates the
        ///     asynchronous process of downloading remote content.
        /// </returns>
        IResourceDownloader<ITexture> FetchTexture(PreviewIdentifier identifier);

        /// <summary>
        ///     Fetches a material dat asynchronously, identified by the parameter specified.
        /// </summary>
        /// <typeparam name="T">material identifier interface type</typeparam>
        /// <param name="identifier">The identifier of the material.</param>
        /// <returns>
        ///     An <see cref="IResourceDownloader{TResult}"/> object than encapsulates the
        ///     asynchronous process of downloading remote content.
        /// </returns>
        IResourceDownloader<Material> FetchMaterial<T>(T identifier) where T : MaterialIdentifier<T>;

        /// <summary>
        /// Gets the available manufacturers on the sidebrowser
        /// </summary>
        /// <param name="identifier">The sidebrowser identifier</param>
        /// <returns>
        ///     An <see cref="IResourceDownloader{TResult}"/> object than encapsulates the
        ///     asynchronous process of downloading remote content.
        /// </returns>
        IResourceDownloader<RootSidebrowserCategoryNode[]> FetchManufacturers(
            SidebrowserRootNodeItemListIdentifier identifier);

        /// <summary>
        /// Gets the specific series tree from a manufacturer
        /// </summary>
        /// <param name="identifier">The sidebrowser identifier</param>
        /// <returns>
        ///     An <see cref="IResourceDownloader{TResult}"/> object than encapsulates the
        ///     asynchronous process of downloading remote content.
        /// </returns>
        IResourceDownloader<ChildSidebrowserCategoryNode[]> FetchSeries(
            SidebrowserChildNodeItemListIdentifier identifier);

        /// <summary>
        /// Fetches the itemlist from the woofee server
        /// </summary>
        /// <param name="identifier">The sidebrowser identifier</param>
        /// <returns>
        ///     An <see cref="IResourceDownloader{TResult}"/> object than encapsulates the
        ///     asynchronous process of downloading remote content.
        /// </returns>
        IResourceDownloader<ICatalogItem[]> FetchItemList(SidebrowserItemListIdentifier identifier);

        /// <summary>
        /// Fetches the muraling data identified by the identifier.
        /// </summary>
        IResourceDownloader<DataModel.Sani.SaniMuralingData> FetchMuralingData(SaniMuralingIdentifier identifier);
    }
}
