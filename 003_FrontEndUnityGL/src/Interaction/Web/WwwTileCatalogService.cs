/*
 * Turns the web catalog's tile responses into typed results and builds download URLs for tile
 * textures and materials. The base class calls the Done overrides with the raw response, and each
 * override parses it and passes the result to the caller's callback. Manufacturer, series and item
 * responses are read as JSON arrays with one element per entry. Previews are wrapped as textures.
 * The static URL builders join the inherited Url with the "tiles" prefix and encoded identifiers.
 */
using System;
using System.Linq;

using Alpha;

using FrontEnd.UnityGL.Interaction.Core;

using Newtonsoft.Json.Linq;

using UnityEngine;

using Priteza.WP.Serialization.Readers;
using Priteza.WP.Serialization.Writers;
using Priteza.WP.Shared;
using Priteza.WP.Shared.WebProtocol;
using Priteza.WP.Shared.WebProtocol.Tiles;

namespace FrontEnd.UnityGL.Interaction.Web
{
    public class WwwTileCatalogService : WwwCatalogServiceBase, ITileCatalogService
    {
        /// <summary>
        /// Always reports true, so callers never see the databases as unavailable.
        /// </summary>
        public bool DatabasesAvailable => true;

        private const string Prefix = "tiles";
        protected override string GetProviderPrefix()
        {
            return Prefix;
        }

        protected override void GetManufacturersListDone(string data, Action<RootSidebrowserCategoryNode[]> callback)
        {
            var ja = JArray.Parse(data);
            callback(ja.Select(JSONReader.ParseSidebrowserManufacturerItem).ToArray());
        }

        protected override void GetSeriesListDone(string data, Action<ChildSidebrowserCategoryNode[]> callback)
        {
            var ja = JArray.Parse(data);
            callback(ja.Select(JSONReader.ParseSidebrowserSeriesItem).ToArray());

        }

        /// <summary>
        /// Parses each array element as tile info, then sorts by Name before returning. The sort is
        /// the default string order for Name, so the result does not depend on the server's order.
        /// </summary>
        protected override void GetItemListDone(string data, Action<ICatalogItem[]> callback)
        {
            var ja = JArray.Parse(data);
            var tiles = ja.Select(jt =>
                {
                    var o = JSONReader.ReadTileInfo(jt);
                    return (ICatalogItem) o;
                })
                .OrderBy(t => t.Name);
            callback(tiles.ToArray());
        }

        protected override void GetPreviewDone(Texture2D data, Action<ITexture> callback)
        {
            var o = new CoreTexture(data, true);
            callback(o);   
        }

        /// <summary>
        /// Path segments are, in order: texture, the provider prefix, then manufacturer id, object
        /// id and texture path, each passed through ToBase64String.
        /// </summary>
        public static string GetTextureDownloadURL(Priteza.WP.Shared.Geometry.TileTextureDescriptor descriptor)
        {
            return Url + "texture/" + Prefix + "/" + 
                descriptor.ManufacturerId.ToBase64String() + "/" +
                descriptor.ObjectId.ToBase64String() + "/" +
                descriptor.TexturePath.ToBase64String();
        }

        /// <summary>
        /// Only the object id is encoded. The variant index goes in as a plain decimal number after
        /// a fixed path segment.
        /// </summary>
        public static string GetMaterialDownloadURL(string objectId, int variantIndex)
        {
            return Url + "data/tiles/whocares/" + objectId.ToBase64String() + "/" + variantIndex;
        }
    }
}
