/*
 * Serves manufacturers, series, items, previews and muraling data for sanitary objects from
 * packages stored on the device. The vendor list is read from sani_vendors.data under DataPath and
 * kept only for vendors that have a .garroren file there. Every other lookup gets a reader from
 * GetGARRORENResource for a manufacturer id and parses a JSON file inside it with JSONReader.
 * DataPath is set in Awake, so the query methods rely on Awake having run first.
 */
using Alpha;
using FrontEnd.UnityGL.Interaction.Core;
using System.Linq;
using Priteza.WP.DataModel.Sani;
using Priteza.WP.Serialization.Readers;
using Priteza.WP.Shared;
using Priteza.WP.Shared.WebProtocol;
using Priteza.WP.Shared.WebProtocol.RoomObjects;
using Priteza.WP.Utils.Logging;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace FrontEnd.UnityGL.Interaction.Web
{
	/// <summary>
	/// Sanitary-object catalog read from .garroren packages installed under the device's persistent data
	/// folder.
	/// </summary>
	public class GARRORENRoomObjectCatalogService : GARRORENCatalogServiceBase, IRoomObjectCatalogService 
	{
		public void GetRootNodesList(Action<RootSidebrowserCategoryNode[]> onDone)
		{
			// The root nodes are the filtered vendor list, and onDone is called directly, so it
			// runs before this method returns.
			onDone(GetManufacturers());
		}

		public void GetChildNodesList(RootSidebrowserCategoryNode manufacturerId, Action<ChildSidebrowserCategoryNode[]> onDone)
		{
            // The manufacturer id from the node selects which package to read. Its series.data
            // holds a JSON array of series.
            var reader = GetGARRORENResource(manufacturerId.ToManufacturerItem().ManufacturerId);

			reader.ReadFile("series.data", (series) =>
			{
				var content = JArray.Parse(series);
				var items = content.Select(JSONReader.ParseSidebrowserSeriesItem).ToArray();

				onDone(items);
			});
		}

		public void GetItemList(RootSidebrowserCategoryNode manufacturer, ChildSidebrowserCategoryNode series, Action<ICatalogItem[]> onDone)
		{
            var reader = GetGARRORENResource(manufacturer.ToManufacturerItem().ManufacturerId);
			
            // For a series id "S1" this reads "series/S1.data". The items are sorted by Name
            // before they are delivered.
            reader.ReadFile(string.Format("series/{0}.data", series.ToSeriesItem().SeriesId), (items) =>
			{
				var itemsContent = JArray.Parse(items);

				var itemsArray = itemsContent.Select(t => JSONReader.ReadRoomObjectInfo(t))
											 .OrderBy(t => t.Name)
											 .ToArray<ICatalogItem>();

				onDone(itemsArray);
			});
		}

		public void GetPreview(IPrevievableItem item, int sideSize, Action<ITexture> onDone)
		{
			var info = item.GetInfo();
            var reader = GetGARRORENResource(info.ManufacturerId);

			reader.ReadBinaryFile("binary_data/Previews/" + info.Id + ".png", (previewItem) =>
			{
				// The sideSize square is only the starting size, because LoadImage resizes the
				// texture to the PNG's own dimensions. Apply then uploads the pixels.
				var texture = new Texture2D(sideSize, sideSize);
				texture.LoadImage(previewItem);
				texture.Apply();

				onDone(new CoreTexture(texture, true));
			});	
		}

		public bool DatabasesAvailable
		{
			// Each get reruns GetManufacturers, which re-reads and decompresses the vendor file
			// and rescans the folder. It throws if the vendor file is missing.
			get { return GetManufacturers().Length > 0; }
		}

		/// <summary>
		/// Returns only vendors that have a matching &lt;ManufacturerId&gt;.garroren file in DataPath;
		/// vendors without a package, and packages with no vendor entry, are dropped. Throws if the
		/// vendor list file is missing.
		/// </summary>
		private SidebrowserManufacturerItem[] GetManufacturers()
		{
            var manufacturerData = File.ReadAllBytes(DataPath + "sani_vendors.data");
            string manufacturers = StringCompressor.Decompress(manufacturerData);

            // The decompressed text must be a JSON object whose "vendors" member is an array.
            var json = JObject.Parse(manufacturers);
		    var itemsArray = json["vendors"].ToObject<JArray>();

            var content = itemsArray.Select(JSONReader.ParseSidebrowserManufacturerItem).ToList();

            var actualContent = new List<SidebrowserManufacturerItem>();
            // The loop walks the files, not the vendors, so the result follows Directory.GetFiles
            // order. If two vendor entries share an id, only the first one is used.
            var files = Directory.GetFiles(DataPath, "*.garroren");

            foreach (var file in files)
            {
                // The file name without extension must equal the ManufacturerId exactly, so
                // "abc.garroren" matches only id "abc".
                var item = content.FirstOrDefault(_ => _.ManufacturerId == Path.GetFileNameWithoutExtension(file));
                if (item != null) actualContent.Add(item);
            }

		    return actualContent.ToArray();
		}

	    public void Awake()
	    {
	        // The trailing slash is needed because file names are appended directly, as in
	        // DataPath + "sani_vendors.data".
	        DataPath = Application.persistentDataPath + "/Sani/";
	    }

        public void GetSaniMuralingData(string manufacturerId, string objectId, Action<SaniMuralingData> onDone)
        {
            var reader = GetGARRORENResource(manufacturerId);

            // The path is "data/muraling/<objectId>.data" inside the manufacturer's package, and
            // its content is parsed as a JSON object.
            reader.ReadFile("data/muraling/" + objectId + ".data", s => onDone(JSONReader.ReadSaniMuralingData(JObject.Parse(s))));
        }
	}
}
