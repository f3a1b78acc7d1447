/*
 * Serves a grout catalog built into the application: the compressed "grout_vendors" resource lists
 * vendors, and each vendor's items live in a separate TextAsset archive at "Grout/<manufacturer
 * id>". Every read is synchronous, so each callback runs before its method returns. Each request
 * opens a fresh Reader over a new MemoryStream of the asset bytes instead of keeping one, so no
 * state is shared between calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FrontEnd.UnityGL.Interaction.Core;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Priteza.WP.DataModel;
using Priteza.WP.Serialization;
using Priteza.WP.Shared;
using static Priteza.WP.Shared.DataModel.Grout;
using Priteza.WP.Shared.WebProtocol;
using Priteza.WP.Shared.WebProtocol.Grouts;
using static Priteza.WP.Shared.WebProtocol.GARROREN;

namespace FrontEnd.UnityGL.Interaction.Web
{
    public class GARRORENBuiltInGroutCatalogService : MonoBehaviour, IGroutCatalogService
    {
        public void GetItemList(RootSidebrowserCategoryNode manufacturer, ChildSidebrowserCategoryNode series, Action<ICatalogItem[]> onDone)
        {
            var file = OpenGARRORENFile(manufacturer.ToManufacturerItem().ManufacturerId);

            var items = new List<ICatalogItem>();

            // The series file is a JSON array of objects whose id fields name per-item files under
            // "data/", and items are returned in that order.
            var seriesData = JArray.Parse(file.ReadFile("series/" + series.ToSeriesItem().SeriesId + ".data"));
            foreach (var itemID in seriesData)
            {
                var id = itemID["id"].ToObject<string>();

                var itemData = JObject.Parse(file.ReadFile("data/" + id + ".data"));
                var info = new GroutMetadata(itemData["manufacturerId"].ToObject<string>(), itemData["id"].ToObject<string>(), MultilingualStringContainer.Deserialize(itemData["name"].ToObject<string>()),
                    itemData["manufacturerName"].ToObject<string>(), itemData["orderNumber"].ToObject<string>());
                // Colors are stored as four 0–255 channel values and scaled to 0–1, so 255, 128,
                // 0, 255 becomes 1, about 0.502, 0, 1.
                var result = new GroutInfo(info, itemData.ReadFloat4("color") / 255.0f);
                items.Add(result);
            }

            onDone(items.ToArray());
        }

        public void GetRootNodesList(Action<RootSidebrowserCategoryNode[]> onDone)
        {
            var manufacturerDefinition = Resources.Load("grout_vendors") as TextAsset;
            // The vendor list is stored compressed; the resource must exist, since a missing asset
            // makes the bytes access fail.
            var manufacturerData = JObject.Parse(StringCompressor.Decompress(manufacturerDefinition.bytes));
            var vendors = manufacturerData["vendors"].ToObject<JArray>();

            var manufacturers = new List<SidebrowserManufacturerItem>();
            foreach (var vendor in vendors)
            {
                // Vendors listed in grout_vendors but without a bundled archive are left out, so
                // every listed manufacturer can later be opened by OpenGARRORENFile.
                var asset = Resources.Load("Grout/" + vendor["id"]);
                if (asset != null)
                {
                    manufacturers.Add(new SidebrowserManufacturerItem(vendor["id"].ToObject<string>(), MultilingualStringContainer.Deserialize(vendor["name"].ToObject<string>()).ToString(), vendor["default"].ToObject<bool>()));
                }
            }

            onDone(manufacturers.ToArray());
        }

        public void GetPreview(IPrevievableItem item, int sideSize, Action<ITexture> onDone)
        {
            var info = item.GetInfo();
            var file = OpenGARRORENFile(info.ManufacturerId);
            var textData = file.ReadBinaryFile("binary_data/Previews/" + info.Id + ".png");
            // The sideSize dimensions only last until LoadImage resizes the texture to the PNG's
            // own size.
            Texture2D texture = new Texture2D(sideSize, sideSize);
            texture.LoadImage(textData);
            onDone(new CoreTexture(texture, true));
        }

        public void GetChildNodesList(RootSidebrowserCategoryNode manufacturer, Action<ChildSidebrowserCategoryNode[]> onDone)
        {
            var file = OpenGARRORENFile(manufacturer.ToManufacturerItem().ManufacturerId);

            var definition = file.ReadFile("series.data");

            var data = JArray.Parse(definition);

            var series = new List<SidebrowserSeriesItem>();
            foreach (var seriesData in data)
            {
                // Series names are used as plain strings here, unlike vendor names, and no series
                // is marked as the default.
                series.Add(new SidebrowserSeriesItem(seriesData["id"].ToObject<string>(), seriesData["name"].ToObject<string>(), false));
            }
            onDone(series.ToArray());
        }

        private Priteza.WP.Shared.WebProtocol.GARROREN.Reader OpenGARRORENFile(string manufacturerId)
        {
            // The asset must exist, or asset.bytes fails; GetRootNodesList only offers vendors
            // whose archive loads, so ids it produced always resolve here.
            var asset = Resources.Load("Grout/"+manufacturerId) as TextAsset;
            MemoryStream stream = new MemoryStream(asset.bytes);
            return new Priteza.WP.Shared.WebProtocol.GARROREN.Reader(stream);
        }
    }
}
