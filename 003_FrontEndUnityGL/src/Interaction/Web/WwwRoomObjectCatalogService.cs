/*
 * Fetches room-object catalog data over the web and turns it into client types. The Done overrides
 * parse raw JSON text into sidebrowser manufacturer and series nodes or catalog items, or wrap a
 * downloaded Texture2D, and pass the result to the caller's callback. Static helpers build
 * download URLs from the shared Url plus a route segment and Base64-encoded ids. Sani muraling
 * data comes from a coroutine that decompresses the response bytes before parsing them.
 */
using System;
using System.Collections;
using Alpha;
using FrontEnd.UnityGL.Interaction.Core;
using JetBrains.Annotations;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Priteza.WP.Serialization.Readers;
using Priteza.WP.Shared;
using Priteza.WP.Shared.WebProtocol;
using Priteza.WP.Shared.WebProtocol.RoomObjects;

namespace FrontEnd.UnityGL.Interaction.Web
{
    public class WwwRoomObjectCatalogService : WwwCatalogServiceBase,
        IRoomObjectCatalogService
    {
        private const string Prefix = "roomobjects";

        public WwwRoomObjectCatalogService()
        {
        }

        /// <summary>
        /// Hard-coded to true, so this service never reports its databases as unavailable.
        /// </summary>
        public bool DatabasesAvailable { get { return true; } }

        public void GetSaniMuralingData(string manufacturerId, string objectId,
            Action<Priteza.WP.DataModel.Sani.SaniMuralingData> onDone)
        {
            // onDone runs asynchronously once the coroutine finishes, not before this method
            // returns.
            StartCoroutine(GetSaniMuralingDataImpl(manufacturerId, objectId, onDone));
        }

        [UsedImplicitly]
        public static string GetGeometryDownloadURL(string manufacturerId, string objectId)
        {
            // Manufacturer and object ids are encoded separately, each as its own path segment.
            return Url + "data/roomobjects/" + manufacturerId.ToBase64String() + "/" +
                   objectId.ToBase64String();
        }

        [UsedImplicitly]
        public static string GetTextureDownloadURL(string texturePath)
        {
            return Url + "texture/roomobjects/" + texturePath.ToBase64String();
        }

        [UsedImplicitly]
        public static string GetTopPreviewDownloadURL(string manufacturerId, string objectId)
        {
            return Url + "top/roomobjects/" + manufacturerId.ToBase64String() + "/" +
                   objectId.ToBase64String();
        }

        [UsedImplicitly]
        public static string GetPreviewDownloadURL(string manufacturerId, string objectId)
        {
            // Unlike the top-preview URL, this one ends with a fixed "/128" segment.
            return Url + "preview/roomobjects/" + manufacturerId.ToBase64String() + "/" +
                   objectId.ToBase64String() + "/128";
        }

        protected override string GetProviderPrefix()
        {
            return Prefix;
        }

        protected override void GetManufacturersListDone(string data,
            Action<RootSidebrowserCategoryNode[]> callback)
        {
            // JArray.Parse throws on malformed or non-array text; nothing here catches it, so the
            // callback is then never invoked.
            var items = JArray.Parse(data);
            callback(
                items.Select(JSONReader.ParseSidebrowserManufacturerItem)
                    .ToArray());
        }

        protected override void GetSeriesListDone(string data,
            Action<ChildSidebrowserCategoryNode[]> callback)
        {
            var items = JArray.Parse(data);
            callback(items.Select(JSONReader.ParseSidebrowserSeriesItem).ToArray());
        }

        protected override void GetItemListDone(string data, Action<ICatalogItem[]> callback)
        {
            var items = JArray.Parse(data);
            // Results are sorted by Name before being passed on, whatever order the server
            // returned them in.
            callback(
                items.Select(item => JSONReader.ReadRoomObjectInfo(item))
                    .OrderBy(t => t.Name)
                    .ToArray());
        }

        protected override void GetPreviewDone(Texture2D data, Action<ITexture> callback)
        {
            var result = new CoreTexture(data, true);
            callback(result);
        }

        private IEnumerator GetSaniMuralingDataImpl(string manufacturerId, string objectId,
            Action<Priteza.WP.DataModel.Sani.SaniMuralingData> onDone)
        {
            var url = Url + "muraling/roomobjects/" + manufacturerId.ToBase64String() + "/" +
                      objectId.ToBase64String();
            var www = new WWW(url);
            // Yielding the WWW object lets Unity resume the coroutine once the download
            // progresses.
            while (!www.isDone)
            {
                yield return www;
            }
            if (!string.IsNullOrEmpty(www.error))
            {
                Priteza.WP.Utils.Logging.ViLogger.Error(www.error);
                onDone(null);
                yield break;
            }

            // The response body is compressed and is decompressed before JSON parsing; a parse
            // failure throws here and onDone is not called.
            onDone(JSONReader.ReadSaniMuralingData(JObject.Parse(
                StringCompressor.Decompress(www.bytes))));
        }
    }
}
