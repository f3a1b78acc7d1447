/*
 * Serves room templates that are bundled as Unity text-asset resources, each one a zip archive.
 * Awake reads an index resource to collect the template file names. Listing opens every archive
 * and reads its room.data JSON for a localized name and a sort order. Preview reloads the archive
 * by item id and decodes preview.png into a texture. Template data picks the metric or imperial
 * entry from the current output units and decompresses it to a string. The category tree is flat,
 * so root and child node queries return empty arrays.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FrontEnd.UnityGL.Interaction.Core;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Priteza.WP;
using Priteza.WP.DataModel;
using Priteza.WP.Shared;
using Priteza.WP.Shared.WebProtocol;
using Priteza.WP.Shared.WebProtocol.RoomTemplates;

namespace FrontEnd.UnityGL.Interaction.Web
{
    public class BuiltInRoomTemplateCatalogService: MonoBehaviour, IRoomTemplateCatalogService, ICatalogService
    {         
        /// <summary>
        /// Holds the file names from the index in index order; it is filled once in Awake and read
        /// by GetItemList, which returns an empty list if Awake has not run.
        /// </summary>
        private readonly List<string> _roomList = new List<string>();

        public void Awake()
        {
            // The index must be JSON with a data array of objects that each have a fileName, for
            // example {"data":[{"fileName":"a"}]} adds "a"; a missing key makes this throw.
            var indexFileContents = JObject.Parse(Resources.Load<TextAsset>("RoomTemplates/template_list").text);
            var index = indexFileContents["data"].ToObject<JArray>();
            foreach (var json in index)
            {
                _roomList.Add(json["fileName"].ToObject<string>());
            }
        }

        public void GetChildNodesList(RootSidebrowserCategoryNode rootNode, Action<ChildSidebrowserCategoryNode[]> onDone)
        {
            onDone(new ChildSidebrowserCategoryNode[0]);
        }

        public void GetItemList(RootSidebrowserCategoryNode rootNode, ChildSidebrowserCategoryNode childNode, Action<ICatalogItem[]> onDone)
        {
            var result = new List<PredefinedCatalogItem>();
            foreach (var i in _roomList)
            {
                // IsStreamOwner is false because the outer using already disposes the memory
                // stream.
                using(var someMemStream = new MemoryStream(Resources.Load<TextAsset>("RoomTemplates/" + i).bytes))             
                using (var zipFile = new ZipFile(someMemStream)           
                {
                    IsStreamOwner = false
                })                
                {
                    var metadataEntry = zipFile.GetEntry("room.data");
                    var zipStream = zipFile.GetInputStream(metadataEntry);
                    // The buffer is sized from the entry's uncompressed Size, and ReadFully fills
                    // all of it from the entry stream.
                    var metadataBytes = new byte[metadataEntry.Size];
                    StreamUtils.ReadFully(zipStream, metadataBytes);

                    var metadataJson = JObject.Parse(System.Text.Encoding.UTF8.GetString(metadataBytes));
                    // The localization field holds a serialized multilingual container as a
                    // string, which ToString turns into the display name.
                    var localizationString = MultilingualStringContainer.Deserialize(metadataJson["localization"].ToObject<string>());

                    var record = new PredefinedCatalogItem();
                    // The id is the index file name without its extension; GetPreview and
                    // GetTemplateData use it to reload the same resource.
                    record.Id = Path.GetFileNameWithoutExtension(i);
                    record.Name = localizationString.ToString();
                    record.SortingOrder = metadataJson["order"].ToObject<int>();
                    result.Add(record);
                }
            }

            // Items are sorted by the archive's order value, so orders 3, 1, 2 come out as 1, 2,
            // 3; OrderBy is stable, so equal orders keep index order.
            onDone(result.OrderBy(t => t.SortingOrder).ToArray());
        }

        public void GetPreview(IPrevievableItem item, int sideSize, Action<ITexture> onDone)
        {
            // The archive is looked up by the item's info Id, which matches the ids built by
            // GetItemList.
            var ms = new MemoryStream(Resources.Load<TextAsset>("RoomTemplates/" + item.GetInfo().Id).bytes);
            try
            {
                using (var zipFile = new ZipFile(ms)
                {
                    IsStreamOwner = false
                })
                {
                    var previewEntry = zipFile.GetEntry("preview.png");
                    var zipStream = zipFile.GetInputStream(previewEntry);

                    var previewBytes = new byte[previewEntry.Size];
                    StreamUtils.ReadFully(zipStream, previewBytes);

                    // The 1x1 size is only a starting point, because LoadImage resizes the texture
                    // to the PNG's own size; sideSize is not used.
                    var texture = new Texture2D(1, 1);
                    texture.LoadImage(previewBytes);
                    texture.Apply(true);

                    var result = new CoreTexture(texture, true);

                    onDone(result);      
                }
            }
            finally
            {
                if (ms != null)
                {
                    ms.Dispose();
                }
            }
        }

        public void GetRootNodesList(Action<RootSidebrowserCategoryNode[]> onDone)
        {
            onDone(new RootSidebrowserCategoryNode[0]);
        }

        public void GetTemplateData(ICatalogItem item, Action<string> onDone)
        {           
            // The zip file owns the stream and closes it on dispose, and the outer using's second
            // Dispose on the memory stream has no further effect.
            using (var someMemStream = new MemoryStream(Resources.Load<TextAsset>("RoomTemplates/" + item.Id).bytes))     
            using (var zipFile = new ZipFile(someMemStream)    
            {
                IsStreamOwner = true
            })            
            {
                ZipEntry dataEntry;
                // The entry depends on the global output units at call time: Metric reads
                // room.metric, Imperial reads room.imperial, and any other value throws before
                // anything is read.
                if (Settings.OutputUnits == Settings.Units.Metric)
                {
                    dataEntry = zipFile.GetEntry("room.metric");
                }
                else if (Settings.OutputUnits == Settings.Units.Imperial)
                {
                    dataEntry = zipFile.GetEntry("room.imperial");
                }
                else
                {
                    throw new InvalidOperationException("Output units not supported!");
                }

                var zipStream = zipFile.GetInputStream(dataEntry);

                var dataBytes = new byte[dataEntry.Size];
                StreamUtils.ReadFully(zipStream, dataBytes);

                // The entry holds a compressed payload, which StringCompressor turns back into the
                // template string passed to onDone.
                var decompressedDataString = StringCompressor.Decompress(dataBytes);

                onDone(decompressedDataString);
            }
        }
    }
}
