/*
 * Fetches the material library's categories, vendor lists, item lists and previews from an HTTP
 * backend, and builds the download URLs for its textures and materials. Each public Get method
 * starts a coroutine on this MonoBehaviour and returns at once, so the result arrives later
 * through onDone. Every URL starts with the static Url, so SetBackendURL has to run before any
 * request or URL helper, and the value is shared by every instance. List responses are
 * decompressed and parsed as a JSON array. On a request error onDone gets an empty array, or null
 * for a preview.
 */
using System;
using System.Collections;
using System.Linq;
using System.Text;
using Alpha;
using FrontEnd.UnityGL.Interaction.Core;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Priteza.WP;
using Priteza.WP.Shared;
using Priteza.WP.Shared.WebProtocol;
using Priteza.WP.Shared.WebProtocol.Materials;
using Priteza.WP.Utils.Logging;
using Priteza.WP.Serialization.Readers;

namespace FrontEnd.UnityGL.Interaction.Web
{
	public class WwwMaterialLibraryCatalogService : MonoBehaviour, IMaterialLibraryCatalogService
	{
		private const string Prefix = "materials";
		/// <summary>
		/// Path segments are appended straight after this value with no separator. A base ending in
		/// '/' therefore gives base/texture/materials/&lt;encoded path&gt;.
		/// </summary>
		private static string Url;

		public void GetChildNodesList(RootSidebrowserCategoryNode rootNode, Action<ChildSidebrowserCategoryNode[]> onDone)
		{
			this.StartCoroutine(this.GetChildNodesListImpl(rootNode, onDone));
		}

		public void GetItemList(RootSidebrowserCategoryNode rootNode, ChildSidebrowserCategoryNode childNode, Action<ICatalogItem[]> onDone)
		{
			this.StartCoroutine(this.GetItemListImpl(rootNode, childNode, onDone));
		}

		public void GetPreview(IPrevievableItem item, int sideSize, Action<ITexture> onDone)
		{
			this.StartCoroutine(this.GetPreviewImpl(item, sideSize, onDone));
		}

		public void GetRootNodesList(Action<RootSidebrowserCategoryNode[]> onDone)
		{
			this.StartCoroutine(this.GetRootNodeListImpl(onDone));
		}

		public void SetBackendURL(string URL)
		{
			Debug.Log("Setting " + GetType() + " backend url to: " + URL);
			Url = URL;
		}

		/// <summary>
		/// Static so that downloaders can build URLs without an instance. The path becomes one
		/// Base64 segment through the ToBase64String extension.
		/// </summary>
		public static string GetTextureDownloadURL(string texturePath)
		{
			return Url + "texture/materials/" + texturePath.ToBase64String();
		}

		public static string GetMaterialDownloadURL(string manufacturerId, string objectId)
		{
			return Url + "data/materials/" + manufacturerId.ToBase64String() + "/" + objectId.ToBase64String();
		}

		private IEnumerator GetRootNodeListImpl(Action<RootSidebrowserCategoryNode[]> onDone)
		{
			string url = Url + "categories/materials/" + Settings.Language;
			ViLogger.Trace("Trying to connect to:" + url);
			ViLogger.Trace("Waiting for collection list to complete...");
			var www = new WWW(url);
			// Yielding the WWW makes Unity resume the coroutine once the request finishes, so the
			// loop body rarely runs more than once.
			while (!www.isDone)
				yield return www;

			// A failed request is logged and onDone gets an empty array, so parsing only runs
			// on a successful response.
			if (!string.IsNullOrEmpty(www.error))
			{
				ViLogger.Error(www.error);
				onDone(new RootSidebrowserCategoryNode[0]);
				yield break;
			}
			else
			{
				ViLogger.Trace("Operation done!");
			}
			// The response body is compressed, so it must go through StringCompressor before
			// JArray can parse it.
			var items = JArray.Parse(StringCompressor.Decompress(www.bytes));
			onDone(items.Select(JSONReader.ParseSidebrowserCategoryItem).ToArray());
		}

		private IEnumerator GetChildNodesListImpl(RootSidebrowserCategoryNode rootNode, Action<ChildSidebrowserCategoryNode[]> onDone)
		{
			string url = Url + "vendors/materials/" + rootNode.ToCategoryItem().CategoryId.ToBase64String() + "/" + Settings.Language;
			ViLogger.Trace("Trying to connect to:" + url);
			ViLogger.Trace("Waiting for collection list to complete...");
			var www = new WWW(url);
			while (!www.isDone)
				yield return www;

			if (!string.IsNullOrEmpty(www.error))
			{
				ViLogger.Error(www.error);
				onDone(new ChildSidebrowserCategoryNode[0]);
				yield break;
			}
			else
			{
				ViLogger.Trace("Operation done!");
			}
			var items = JArray.Parse(StringCompressor.Decompress(www.bytes));
			onDone(items.Select(JSONReader.ParseSidebrowserCategoryManufacturerItem).ToArray());
		}

		private IEnumerator GetItemListImpl(RootSidebrowserCategoryNode rootNode, ChildSidebrowserCategoryNode childNode, Action<ICatalogItem[]> onDone)
		{
			// The root category and the vendor each become their own encoded segment, followed by
			// the current language.
			string url = Url + "objectlist/materials/" + rootNode.ToCategoryItem().CategoryId.ToBase64String() + "/" + childNode.ToCategoryManufacturerItem().ManufacturerId.ToBase64String() + "/" + Settings.Language;
			ViLogger.Trace("Trying to connect to:" + url);
			ViLogger.Trace("Waiting for collection list to complete...");
			var www = new WWW(url);
			while (!www.isDone)
				yield return www;

			if (!string.IsNullOrEmpty(www.error))
			{
				ViLogger.Error(www.error);
				onDone(new ICatalogItem[0]);
				yield break;
			}
			else
			{
				ViLogger.Trace("Operation done!");
			}
			var items = JArray.Parse(StringCompressor.Decompress(www.bytes));
			onDone(items.Select(JSONReader.ReadRegionMaterialData).ToArray());
		}

		private IEnumerator GetPreviewImpl(IPrevievableItem item, int sideSize, Action<ITexture> onDone)
		{
			PrevievableItemInfo info = item.GetInfo();
			// The item id is encoded as Base64 of its ASCII bytes, while the manufacturer uses the
			// extension. sideSize is appended as a decimal, e.g. 128 gives ".../128".
			string url = Url + "preview/materials/" + info.ManufacturerId.ToBase64String() + "/" + Convert.ToBase64String(Encoding.ASCII.GetBytes(info.Id)) + "/" + sideSize;
			var www = new WWW(url);
			while (!www.isDone)
				yield return www;

			if (!string.IsNullOrEmpty(www.error))
			{
				ViLogger.Error(www.error);
				onDone(null);
				yield break;
			}
			// A 1x1 placeholder is enough because LoadImageIntoTexture resizes the texture to the
			// downloaded image.
			Texture2D texture = new Texture2D(1, 1);
			www.LoadImageIntoTexture(texture);
			onDone(new CoreTexture(texture, true));
		}
	}
}
