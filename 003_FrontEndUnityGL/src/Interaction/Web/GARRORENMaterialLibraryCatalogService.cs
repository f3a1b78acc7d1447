/*
 * Backs the material library sidebrowser with local vendor packages, going from root categories to
 * manufacturers to material items to previews. Awake sets DataPath and loads the allowed-vendor
 * list from the compressed material_vendors.data, and IsAllowedResource filters
 * GetAvailableResources against that list. Awake must therefore run before manufacturer or item
 * lists are requested. Root categories come from the compressed categories.data and manufacturers
 * from each allowed package's vendor.data. Items for one manufacturer are read through a reader
 * callback, while the "-1" All Brands entry merges every allowed package inside a coroutine that
 * yields between steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FrontEnd.UnityGL.Interaction.Core;
using Priteza.WP.Serialization.Readers;
using Priteza.WP.Shared;
using Priteza.WP.Shared.WebProtocol;
using Priteza.WP.Shared.WebProtocol.Materials;
using static Priteza.WP.Shared.WebProtocol.GARROREN;
using Object = System.Object;

namespace FrontEnd.UnityGL.Interaction.Web
{
    public class GARRORENMaterialLibraryCatalogService : GARRORENCatalogServiceBase, IMaterialLibraryCatalogService
    {
        #region Private Fields

        /// <summary>
        /// Filled only by BuildAllowedResources during Awake and null before it, so
        /// IsAllowedResource throws if it is called earlier.
        /// </summary>
        private List<SidebrowserManufacturerItem> _allowedResources;

        #endregion

        #region Public Methods

        /// <summary>
        /// The result always starts with the "-1" All Brands entry, which GetItemListImpl treats as
        /// "merge all packages". One entry follows per allowed package whose vendor.data categoryId
        /// equals this category. Packages without a categoryId are skipped, and onDone runs before
        /// the method returns.
        /// </summary>
        public void GetChildNodesList(RootSidebrowserCategoryNode rootNode, System.Action<ChildSidebrowserCategoryNode[]> onDone)
        {
            var category = rootNode.ToCategoryItem();

            var items = new List<SidebrowserCategoryManufacturerItem>();
            items.Add(new SidebrowserCategoryManufacturerItem("-1", "All Brands", string.Empty, true));

            foreach (Reader resource in GetAvailableResources(IsAllowedResource))
            {
                string json = resource.ReadFile("vendor.data");
                Newtonsoft.Json.Linq.JObject vendor = Newtonsoft.Json.Linq.JObject.Parse(json);
                // For example, a vendor with categoryId "7" is listed only under the root category
                // whose CategoryId is "7"; the comparison is an exact string match.
                if (vendor["categoryId"] == null || vendor["categoryId"].ToObject<string>() != category.CategoryId)
                    continue;

                items.Add(new SidebrowserCategoryManufacturerItem(vendor["Id"].ToObject<string>(), vendor["Name"].ToObject<string>(), string.Empty, false));
            }

            onDone(items.ToArray());
        }

        public void GetItemList(RootSidebrowserCategoryNode rootNode, ChildSidebrowserCategoryNode childNode, Action<ICatalogItem[]> onDone)
        {
            // Runs as a coroutine so that the All Brands merge can spread its reads and parses
            // over several frames.
            StartCoroutine(GetItemListImpl(rootNode, childNode, onDone));
        }

        public void GetPreview(IPrevievableItem item, int sideSize, Action<ITexture> onDone)
        {
            PrevievableItemInfo data = item.GetInfo();
            string manufacturerId = data.ManufacturerId;
            Reader resource = GetGARRORENResource(manufacturerId);
            // Preview images live at binary_data/Previews/<Id>.png inside the package of the
            // item's manufacturer.
            resource.ReadBinaryFile("binary_data/Previews/" + data.Id + ".png", bytes =>{
                // The 1x1 size is only a starting point, because LoadImage resizes the texture to
                // the PNG's own dimensions.
                var tex = new UnityEngine.Texture2D(1,1);
                UnityEngine.ImageConversion.LoadImage(tex, bytes);
                tex.Apply();
                onDone(new CoreTexture(tex, true));
            });
        }   
        
        
        public void GetRootNodesList(System.Action<RootSidebrowserCategoryNode[]> onDone)
        {
            // Reads synchronously from DataPath, so it depends on Awake having set that path; a
            // missing or unreadable file throws to the caller.
            byte[] zippedMessage = System.IO.File.ReadAllBytes(DataPath + "categories.data");
            string message = StringCompressor.Decompress(zippedMessage);
            Newtonsoft.Json.Linq.JArray receivedArray = Newtonsoft.Json.Linq.JArray.Parse(message);
            onDone(receivedArray.Select(JSONReader.ParseSidebrowserCategoryItem).ToArray());
        }

        #endregion

        #region Non-Public Methods

        private System.Collections.IEnumerator GetItemListImpl(RootSidebrowserCategoryNode rootNode, ChildSidebrowserCategoryNode childNode, Action<ICatalogItem[]> onDone)
        {
            var category = rootNode.ToCategoryItem();
            var manufacturer = childNode.ToCategoryManufacturerItem();

            // Any id other than the "-1" sentinel reads a single manufacturer's package.
            if (manufacturer.ManufacturerId != "-1")
            {
                Reader manufacturerReader = GetGARRORENResource(manufacturer.ManufacturerId);
                // The file is per category inside the package; for example, category "12" reads
                // categories/12.data.
                manufacturerReader.ReadFile($"categories/{category.CategoryId}.data", s =>
                {
                    Newtonsoft.Json.Linq.JArray items = Newtonsoft.Json.Linq.JArray.Parse(s);

                    onDone(items.Select(JSONReader.ReadRegionMaterialData).ToArray());
                });
            }
            else
            {
                var materials = new List<RegionMaterialInfo>();

                foreach (Reader s in GetAvailableResources(IsAllowedResource))
                {
                    var curPath = $"categories/{category.CategoryId}.data";
                    // Packages without a file for this category contribute nothing, so if no
                    // package has one, onDone receives an empty array.
                    if (!s.FileExists(curPath))
                        continue;

                    var message = s.ReadFile(curPath);
                    // Each read, each parse and each item yields one frame. For example, two
                    // packages with three items each take 2×(2+3)=10 frames before onDone runs.
                    yield return null;
                    Newtonsoft.Json.Linq.JArray items = Newtonsoft.Json.Linq.JArray.Parse(message);
                    yield return null;
                    foreach (Newtonsoft.Json.Linq.JToken item in items)
                    {
                        materials.Add(JSONReader.ReadRegionMaterialData(item));
                        yield return null;
                    }
                }

                onDone(materials.ToArray());
            }
        }

        public void Awake()
        {
            // DataPath must be set before BuildAllowedResources, which reads from it.
            DataPath = UnityEngine.Application.persistentDataPath + "/Material/";
            this.BuildAllowedResources();
        }

        private bool IsAllowedResource(string manufacturerId)
        {
            // Linear scan over the allowed list, run once per package that GetAvailableResources
            // checks.
            return _allowedResources.Any(t => t.ManufacturerId == manufacturerId);
        }

        private void BuildAllowedResources()
        {
            // The file is compressed JSON whose top-level object holds a "vendors" array, with
            // each element parsed into one allowed manufacturer.
            byte[] materialsArray = System.IO.File.ReadAllBytes(DataPath + "material_vendors.data");
            string materialsJson = StringCompressor.Decompress(materialsArray);
            Newtonsoft.Json.Linq.JArray aJarray = Newtonsoft.Json.Linq.JObject.Parse(materialsJson)["vendors"].ToObject<Newtonsoft.Json.Linq.JArray>();
            _allowedResources = aJarray.Select(JSONReader.ParseSidebrowserManufacturerItem).ToList();
        }

        #endregion
    }
}
