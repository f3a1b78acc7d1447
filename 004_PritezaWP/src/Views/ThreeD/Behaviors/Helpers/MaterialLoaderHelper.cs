/*
 * Requests a tile material or a generic material through the resources provider and passes the
 * resulting Material to a callback. The callback runs at once when the token is already
 * downloaded, otherwise when its DownloadFinished event fires.
 */
using System;
using Priteza.WP.Resources;
using Priteza.WP.Shared.Geometry;

namespace Priteza.WP.Views.ThreeD.Behaviors.Helpers
{
    public class MaterialLoaderHelper
    {
        readonly IResourcesProvider _resourceLoader;

        public MaterialLoaderHelper(IResourcesProvider geometryLoader)
        {
            _resourceLoader  = geometryLoader;
        }

        /// <summary>
        /// The tile variant index is bundled with the manufacturer and object id into the request
        /// parameters, and the returned token lets the caller follow the download.
        /// </summary>
        public IDownloadToken LoadTileMaterial(string manufacturer, string objectId, int tileVariantIndex, Action<Material> materialLoadAction)
        {
            var materialDownloadTokenResult = _resourceLoader.StartLoadingTileMaterial(new TileMaterialDataParameters(manufacturer, objectId, tileVariantIndex));

            if (materialDownloadTokenResult.IsDownloaded)
            {
                materialLoadAction((Material)materialDownloadTokenResult.Result);
            }
            else
            {
                // The Result is read inside the handler, after the download has finished, rather
                // than when subscribing.
                materialDownloadTokenResult.DownloadFinished += () =>
                {
                    materialLoadAction((Material)materialDownloadTokenResult.Result);
                };
            }

            return materialDownloadTokenResult;
        }

        /// <summary>
        /// Same flow as LoadTileMaterial, but the request is identified only by manufacturer and
        /// object id.
        /// </summary>
        public IDownloadToken LoadMaterial(string manufacturer, string objectId, Action<Material> materialLoadAction)
        {
            var materialDownloadTokenResult = _resourceLoader.StartLoadingMaterial(new GenericIdentificationParameters(manufacturer, objectId));

            if (materialDownloadTokenResult.IsDownloaded)
            {
                materialLoadAction((Material)materialDownloadTokenResult.Result);
            }
            else
            {
                materialDownloadTokenResult.DownloadFinished += () =>
                {
                    materialLoadAction((Material)materialDownloadTokenResult.Result);
                };
            }

            return materialDownloadTokenResult;
        }
    }
}
