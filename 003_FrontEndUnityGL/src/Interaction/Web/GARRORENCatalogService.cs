/*
 * Serves the grout catalog from manufacturer archives stored in the persistent data folder instead
 * of bundled resources. The base class turns a manufacturer id into a cached Reader over an open
 * file stream. The grout service answers vendor, series, item and preview requests from those
 * readers with the same in-archive layout as the built-in catalog. Only vendors listed in the
 * compressed grout_vendors.data that also have an archive in the folder are shown. Awake sets
 * DataPath, which must happen before any lookup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FrontEnd.UnityGL.Interaction.Core;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Priteza.WP.Serialization;
using Priteza.WP.Serialization.Readers;
using static Priteza.WP.Shared.DataModel.Grout;
using Priteza.WP.Shared.WebProtocol;
using static Priteza.WP.Shared.WebProtocol.GARROREN;
using Priteza.WP.DataModel;
using Priteza.WP.Shared;
using Priteza.WP.Shared.WebProtocol.Apertures;
using Priteza.WP.Shared.WebProtocol.Grouts;

namespace FrontEnd.UnityGL.Interaction.Web
{
    /// <summary>
    /// Shared base that opens manufacturer archives named "&lt;id&gt;.garroren" under DataPath and keeps
    /// one reader per id for the component's lifetime.
    /// </summary>
    public class GARRORENCatalogServiceBase : MonoBehaviour
    {
        /// <summary>
        /// Folder holding the archives; subclasses set it, and it must end with a separator because
        /// file names are appended to it directly.
        /// </summary>
        protected string DataPath;

        /// <summary>
        /// Readers keep their file streams open and are never removed, so each archive is opened at
        /// most once per component.
        /// </summary>
        private readonly Dictionary<string, Reader> _garrorenCache = new Dictionary<string, Reader>();

        public Reader GetGARRORENResource(string manufacturerId)
        {
            if (_garrorenCache.ContainsKey(manufacturerId))
            {
                return _garrorenCache[manufacturerId];
            }

            // With DataPath ".../Grout/" and id "M1" this opens ".../Grout/M1.garroren";
            // File.OpenRead throws if it is missing, nothing is cached then, and a later call
            // tries again.
            var stream = File.OpenRead(DataPath + manufacturerId + ".garroren");

            Reader reader = new Reader(stream, t =>
            {
                StartCoroutine(t);
            });
            _garrorenCache.Add(manufacturerId, reader);
            return reader;
        }

        protected IEnumerable<Reader> GetAvailableResources(System.Func<string, bool> isAllowedResource)
        {
            // The query is lazy: the folder is listed and readers are opened only when the result
            // is enumerated, and again on each enumeration; the filter sees names without
            // extension, so only allowed ids get a reader.
            return Directory.GetFiles(DataPath, "*.garroren").Where(t => isAllowedResource(Path.GetFileNameWithoutExtension(t))).Select(t => GetGARRORENResource(Path.GetFileNameWithoutExtension(t)));
        }
    }

    public class GARRORENFileBasedGroutCatalogService : GARRORENCatalogServiceBase, IGroutCatalogService
    {
        public void GetItemList(RootSidebrowserCategoryNode manufacturer, ChildSidebrowserCategoryNode series, Action<ICatalogItem[]> onDone)
        {
            var file = GetGARRORENResource(manufacturer.ToManufacturerItem().ManufacturerId);

            var items = new List<ICatalogItem>();

            var seriesData = JArray.Parse(file.ReadFile("series/" + series.ToSeriesItem().SeriesId + ".data"));
            foreach (var itemID in seriesData)
            {
                var id = itemID["id"].ToObject<string>();

                var itemData = JObject.Parse(file.ReadFile("data/" + id + ".data"));
                var info = new GroutMetadata(itemData["manufacturerId"].ToObject<string>(), itemData["id"].ToObject<string>(), MultilingualStringContainer.Deserialize(itemData["name"].ToObject<string>()),
                    itemData["manufacturerName"].ToObject<string>(), itemData["orderNumber"].ToObject<string>());
                // Same scaling as the built-in catalog: four stored 0–255 channel values become
                // 0–1.
                var result = new GroutInfo(info, itemData.ReadFloat4("color") / 255.0f);
                items.Add(result);
            }

            onDone(items.ToArray());
        }

        public void GetRootNodesList(Action<RootSidebrowserCategoryNode[]> onDone)
        {
            onDone(GetManufacturers());
        }

        public void GetPreview(IPrevievableItem item, int sideSize, Action<ITexture> onDone)
        {
            var info = item.GetInfo();
            var file = GetGARRORENResource(info.ManufacturerId);
            var textData = file.ReadBinaryFile("binary_data/Previews/" + info.Id + ".png");
            Texture2D texture = new Texture2D(sideSize, sideSize);
            texture.LoadImage(textData);
            onDone(new CoreTexture(texture, true));
        }

        public void GetChildNodesList(RootSidebrowserCategoryNode manufacturer, Action<ChildSidebrowserCategoryNode[]> onDone)
        {
            var file = GetGARRORENResource(manufacturer.ToManufacturerItem().ManufacturerId);

            var definition = file.ReadFile("series.data");

            var data = JArray.Parse(definition);

            var series = new List<SidebrowserSeriesItem>();
            foreach (var seriesData in data)
            {
                // Series names are used as stored, and none is flagged as default.
                series.Add(new SidebrowserSeriesItem(seriesData["id"].ToObject<string>(), seriesData["name"].ToObject<string>(), false));
            }
            onDone(series.ToArray());
        }

        public void Awake()
        {
            // Trailing slash is required because GetGARRORENResource appends "<id>.garroren" directly.
            DataPath = Application.persistentDataPath + "/Grout/";
        }

        private SidebrowserManufacturerItem[] GetManufacturers()
        {
            // grout_vendors.data must be present in DataPath, since File.ReadAllBytes throws
            // otherwise.
            var manufacturerDefinitionZipFile = File.ReadAllBytes(DataPath + "grout_vendors.data");
            var manufacturerDefinition = StringCompressor.Decompress(manufacturerDefinitionZipFile);
            var manufacturerData = JObject.Parse(manufacturerDefinition);
            var vendors = manufacturerData["vendors"].ToObject<JArray>();

            var manufacturers = vendors.Select(JSONReader.ParseSidebrowserManufacturerItem).ToList();

            var availableGroutCategories = new List<SidebrowserManufacturerItem>();
            // The result follows the directory listing, whose order Directory.GetFiles does not
            // guarantee; archives without a vendor entry and vendors without an archive are both
            // left out.
            foreach (string file in Directory.GetFiles(DataPath, "*.garroren", SearchOption.TopDirectoryOnly))
            {
                // Ids are compared with ordinary string equality, so the vendor id must match the
                // archive's file name exactly, including case.
                var manufacturer = manufacturers.FirstOrDefault(item => item.ManufacturerId == Path.GetFileNameWithoutExtension(file));
                if (manufacturer != null)
                {
                    availableGroutCategories.Add(manufacturer);
                }
            }
            return availableGroutCategories.ToArray();
        }
    }
}
