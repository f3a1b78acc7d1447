using System;
using Alpha;
using GalmeRel;
using Priteza.WP.Shared.Geometry;
using Priteza.WP.Shared.WebProtocol;

namespace Priteza.WP.Resources
{
    /// <summary>
    ///     Provides a contract for downloading resources.
    /// </summary>
    public interface IResourcesProvider
    {
        /// <summary>
        ///     Initiates an asynchronous download operation for geometry resources.
        /// </summary>
        /// <param name="parameters">
        ///     An object that describes the geometry to download.
        /// </param>
        /// <returns>An object that represents the download operation.</returns>
        IDownloadToken StartLoadingGeometry(GenericIdentificationParameters parameters);

        /// <summary>
        ///     Initiates an asynchronous download operation for texture resources.
        /// </summary>
        /// <param name="parameters">
        ///     An object that describes the texture to download.
        /// </param>
        /// <returns>An object that represents the download operation.</returns>
        IDownloadToken StartLoadingTexture(ITextureDescriptor parameters);

        /// <summary>
        ///     Initiates an asynchronous download operation for texture resources.
        /// </summary>
        /// <param name="parameters">
        ///     An object that describes the texture to download.
        /// </param>
        /// <returns>An object that represents the download operation.</returns>
        IDownloadToken StartLoadingPreview(ITextureDescriptor parameters);

        /// <summary>
        /// Starts loading tile material data.
        /// </summary>
        IDownloadToken StartLoadingTileMaterial(TileMaterialDataParameters parameters);

        /// <summary>
        ///     Initiates an asynchronous download operation for material data resources.
        /// </summary>
        /// <param name="parameters">
        ///     An object that describes the material data to download.
        /// </param>
        /// <returns>An object that represents the download operation.</returns>
        IDownloadToken StartLoadingMaterial(GenericIdentificationParameters parameters);

        /// <summary>
        /// Starts the loading manufacturers.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        IDownloadToken StartLoadingManufacturers(ICatalogService parameters);

        /// <summary>
        /// Starts the loading series.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <param name="root">The root.</param>
        IDownloadToken StartLoadingSeries(ICatalogService parameters, RootSidebrowserCategoryNode root);

        /// <summary>
        /// Starts the loading items.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <param name="root">The root.</param>
        /// <param name="child">The child.</param>
        IDownloadToken StartLoadingItems(
            ICatalogService parameters,
            RootSidebrowserCategoryNode root, ChildSidebrowserCategoryNode child);

        /// <summary>
        /// Starts loading the muraling data described by the parameters.
        /// </summary>
        IDownloadToken StartLoadingSaniMuralingData(GenericIdentificationParameters parameters);
    }

    /// <summary>
    ///     Provides a contract for an object that caches the results of a download
    ///     operation.
    /// </summary>
    public interface IDownloadToken
    {
        /// <summary>
        ///     Event that is raised after download finished, download process STARTED or PROGRESSED.
        /// </summary>
        event Action DownloadFinished;

        /// <summary>
        ///     Event that is raised after download has failed, download process error.
        /// </summary>
        event Action<Exception> DownloadError;

        /// <summary>
        ///     Gets a value indicating whether this token is completed.
        /// </summary>
        /// <value> <c>True</c> if this token is completed; otherwise, <c>false</c> . </value>
        bool IsDownloaded
        {
            // True once data is cached. After Release, Result should no longer be used.
            get;
        }

        /// <summary>
        ///     Gets the data returned by a download operation.
        /// </summary>
        object Result
        {
            get;
        }

        /// <summary>
        ///     Releases this object's internal copy of the results data of a download operation.
        /// </summary>
        void Release();
    }
}
