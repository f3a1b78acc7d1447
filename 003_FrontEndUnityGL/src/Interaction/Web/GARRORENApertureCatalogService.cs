/*
 * Serves the aperture catalog and door-handle geometry from two archives bundled as Unity
 * TextAssets, "apertures" and "handles", which Awake wraps in Reader objects. Browsing goes from a
 * single vendor record to its series list, then to the visible items of a series, each item
 * carrying its geometry text. List and preview methods answer through callbacks, while GetItem and
 * GetHandle read synchronously and return. Awake must run first, because every lookup goes through
 * the two readers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FrontEnd.UnityGL.Interaction.Core;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Priteza.WP.DataModel;
using Priteza.WP.Serialization.Readers;
using Priteza.WP.Shared;
using Priteza.WP.Shared.WebProtocol;
using Priteza.WP.Shared.WebProtocol.Apertures;
using static Priteza.WP.Shared.WebProtocol.GARROREN;

namespace FrontEnd.UnityGL.Interaction.Web
{
    public class GARRORENApertureCatalogService : MonoBehaviour, IApertureCatalogService
    {
        private Reader _apertures;
        private Reader _handles;

        /// <summary>
        /// Parsed handle geometry keyed by handle id; entries are never removed, so each handle
        /// file is parsed at most once per component.
        /// </summary>
        private readonly Dictionary<int, HandleGeometry> _handleCache = new Dictionary<int, HandleGeometry>();
        /// <summary>
        /// Handle 7, for example, is read from "data/7.data" in the handles archive on its first
        /// request and served from the cache after that.
        /// </summary>
        public HandleItem GetHandle(int handleId)
        {
            return GetHandleFromZip(_handles, handleId, "data/" + handleId + ".data");
        }

        public void GetRootNodesList(Action<RootSidebrowserCategoryNode[]> onDone)
        {
            // vendor.data is a single JSON object rather than an array, so the root list always
            // has exactly one manufacturer, and its VendorId, Name and Default fields must all be
            // present.
            _apertures.ReadFile("vendor.data", result =>
            {
                var data = JObject.Parse(result);

                var manufacturers = new List<SidebrowserManufacturerItem>();

                manufacturers.Add(new SidebrowserManufacturerItem(data["VendorId"].ToObject<string>(), data["Name"].ToObject<string>(), data["Default"].ToObject<bool>()));

                onDone(manufacturers.ToArray());
            });
        }

        public void GetChildNodesList(RootSidebrowserCategoryNode manufacturer, Action<ChildSidebrowserCategoryNode[]> onDone)
        {
            _apertures.ReadFile("data/" + manufacturer.ToManufacturerItem().ManufacturerId + "/series.data", result =>
            {
                var data = JArray.Parse(result);

                var series = new List<SidebrowserSeriesItem>();
                foreach (var seriesData in data)
                {
                    // Series names are stored as serialized multilingual strings and shown through
                    // the container's ToString, while the id and default flag are copied as they
                    // are.
                    var item = new SidebrowserSeriesItem(seriesData["id"].ToObject<string>(), MultilingualStringContainer.Deserialize(seriesData["name"].ToObject<string>()).ToString(), seriesData["default"].ToObject<bool>());
                    series.Add(item);
                }

                onDone(series.ToArray());
            });
        }

        public void GetItemList(RootSidebrowserCategoryNode manufacturer, ChildSidebrowserCategoryNode series, Action<ICatalogItem[]> onDone)
        {
            _apertures.ReadFile("data/" + manufacturer.ToManufacturerItem().ManufacturerId + "/series/" + series.ToSeriesItem().SeriesId + "/items.data", result =>
            {
                var data = JArray.Parse(result);
                var outItems = new List<ICatalogItem>();
                foreach (var item in data)
                {
                    // Items flagged hidden are dropped before their geometry is read.
                    if (item["hidden"].ToObject<bool>())
                        continue;

                    // The geometry is read with the synchronous overload inside the callback, once
                    // per visible item, using the item's own fileName entry rather than a name
                    // built from its objectId.
                    var apertureContent = _apertures.ReadFile("data/" + manufacturer.ToManufacturerItem().ManufacturerId + "/objects/geometry/" + item["fileName"]);

                    outItems.Add(new ApertureInfo(manufacturer.ToManufacturerItem().ManufacturerId, MultilingualStringContainer.Deserialize(item["name"].ToObject<string>()).ToString(), item["objectId"].ToObject<string>(), apertureContent));
                }

                onDone(outItems.ToArray());
            });
        }

        public ApertureInfo GetItem(string manufacturerId, string objectId)
        {
            // Here the geometry file is assumed to be named after the objectId, and the objectId
            // also stands in for the display name, because no items list is consulted.
            var file = "data/" + manufacturerId + "/objects/geometry/" + objectId + ".data";
            if (!_apertures.FileExists(file))
            {
                throw new InvalidOperationException("Aperture " + file + " not found in database!");
            }
            var apertureContent = _apertures.ReadFile(file);
            return new ApertureInfo(manufacturerId, objectId, objectId, apertureContent);
        }

        public void GetPreview(IPrevievableItem item, int sideSize, Action<ITexture> onDone)
        {
            var file = "data/" + item.GetInfo().ManufacturerId + "/objects/previews/browser/" + item.GetInfo().Id + ".png";
            _apertures.ReadBinaryFile(file, zipBytes =>
            {
                // 100x100 is only a starting size: LoadImage resizes the texture to the decoded
                // PNG's dimensions.
                var texture = new Texture2D(100, 100);
                texture.LoadImage(zipBytes);
                texture.Apply(true);
                texture.wrapMode = TextureWrapMode.Repeat;
                onDone(new CoreTexture(texture, true));
            });
        }

        /// <summary>
        /// Handles load before apertures, so a missing handle database throws before the aperture
        /// reader exists; both readers start their coroutines on this component.
        /// </summary>
        public void Awake()
        {
            var asset = Resources.Load("handles") as TextAsset;
            if (asset != null)
            {
                MemoryStream stream = new MemoryStream(asset.bytes);
                _handles = new Reader(stream, t =>
                {
                    StartCoroutine(t);
                });
            }
            else
            {
                throw new InvalidOperationException("Failed to load handle database");
            }

            var apertures = Resources.Load<TextAsset>("apertures");
            if (apertures != null)
            {

                MemoryStream stream = new MemoryStream(apertures.bytes);
                _apertures = new Reader(stream, t =>
                {
                    StartCoroutine(t);
                });
            }
            else
            {
                throw new InvalidOperationException("Failed to load aperture database");
            }
        }

        private HandleItem GetHandleFromZip(Reader zip, int handleId, string handlePath)
        {
            // The cache is keyed by handle id alone, so handlePath only matters on the first
            // request, and each call wraps the shared cached geometry in a new HandleItem.
            if (_handleCache.ContainsKey(handleId))
            {
                return new HandleItem(handleId, _handleCache[handleId]);
            }
            else
            {

                var handle = JSONReader.ReadHandleGeometry(zip.ReadFile(handlePath), 1);
                _handleCache.Add(handleId, handle);
                return new HandleItem(handleId, handle);
            }
        }
    }
}
