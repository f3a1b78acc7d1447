using Alpha;
using FrontEnd.UnityGL.Interaction.Core;
using System.Linq;
using Priteza.WP.Serialization.Readers;
using Priteza.WP.Shared;
using Priteza.WP.Shared.WebProtocol;
using Priteza.WP.Shared.WebProtocol.Tiles;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace FrontEnd.UnityGL.Interaction.Web
{
	/// <summary>
	/// Tile catalog read from .garroren packages in the device's persistent data folder, using the same
	/// layout as the sanitary-object catalog.
	/// </summary>
	public class GARRORENTileCatalogService : GARRORENCatalogServiceBase, ITileCatalogService 
	{
		public bool DatabasesAvailable
		{
			get { return GetManufacturers().Length > 0; }
		}

		/// <summary>
		/// Items are sorted by name, so the list order does not depend on the package.
		/// </summary>
		public void GetItemList(RootSidebrowserCategoryNode manufacturer, ChildSidebrowserCategoryNode series, Action<ICatalogItem[]> onDone)
		{
            var reader = GetGARRORENResource(manufacturer.ToManufacturerItem().ManufacturerId);

            reader.ReadFile("series/" + series.ToSeriesItem().SeriesId + ".data", (items) =>
			{
				var itemsContent = JArray.Parse(items);
				var itemsArray = itemsContent.Select(t => JSONReader.ReadTileInfo(t)).OrderBy(t => t.Name)
											 .ToArray<ICatalogItem>();

				onDone(itemsArray);
			});
		}

		public void GetRootNodesList(Action<RootSidebrowserCategoryNode[]> onDone)
		{
			onDone(GetManufacturers());
		}

		/// <summary>
		/// LoadImage replaces the sideSize x sideSize texture with the PNG's own size.
		/// </summary>
		public void GetPreview(IPrevievableItem item, int sideSize, Action<ITexture> onDone)
		{
			var info = item.GetInfo();
            var reader = GetGARRORENResource(info.ManufacturerId);

			reader.ReadBinaryFile("binary_data/Previews/" + info.Id + ".png", (previewItem) =>
			{
				var texture = new Texture2D(sideSize, sideSize);
				texture.LoadImage(previewItem);
				texture.Apply();

				onDone(new CoreTexture(texture, true));
			});
		}

		public void GetChildNodesList(RootSidebrowserCategoryNode manufacturer, Action<ChildSidebrowserCategoryNode[]> onDone)
		{
            var reader = GetGARRORENResource(manufacturer.ToManufacturerItem().ManufacturerId);

			reader.ReadFile("series.data", (series) =>
			{
				var content = JArray.Parse(series);
				var items = content.Select(JSONReader.ParseSidebrowserSeriesItem).ToArray();

				onDone(items);
			});
		}

		/// <summary>
		/// Lists only vendors from tile_vendors.data whose id matches a .garroren file name in DataPath.
		/// Each read hits the disk, and a missing vendor file throws.
		/// </summary>
		private SidebrowserManufacturerItem[] GetManufacturers()
		{
            var manufacturerData = File.ReadAllBytes(DataPath + "tile_vendors.data");
            string manufacturers = StringCompressor.Decompress(manufacturerData);

            var json = JObject.Parse(manufacturers);
            var itemsArray = json["vendors"].ToObject<JArray>();

			var content = itemsArray.Select(JSONReader.ParseSidebrowserManufacturerItem).ToList();

            var actualContent = new List<SidebrowserManufacturerItem>();
            var files = Directory.GetFiles(DataPath, "*.garroren");

            foreach (var file in files)
            {
                var item = content.FirstOrDefault(_ => _.ManufacturerId == Path.GetFileNameWithoutExtension(file));
                if (item != null) actualContent.Add(item);
            }

		    return actualContent.ToArray();
		}

	    /// <summary>
	    /// Tile packages sit in a separate folder from sanitary ones, so the two services never see
	    /// each other's .garroren files.
	    /// </summary>
	    public void Awake()
	    {
	        DataPath = Application.persistentDataPath + "/Tile/";
	    }
	}
}
