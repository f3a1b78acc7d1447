/*
 * Base MonoBehaviour for catalog services that fetch from an HTTP backend. Each public Get* method
 * starts a coroutine. The coroutine builds a URL from the shared Url, the subclass's provider
 * prefix, the ids passed through ToBase64String and, except for previews, Settings.Language. It
 * then waits on a WWW request and passes the decompressed text, or the loaded texture, to an
 * abstract *Done method, which parses it and invokes the callback. On a request error it logs and
 * gives the callback an empty array, or null for previews. Because it uses coroutines, the
 * component must be on an active GameObject.
 */
using Alpha;
using FrontEnd.UnityGL.Interaction.Core;
using Priteza.WP.Serialization.Readers;
using Priteza.WP.Shared;
using Priteza.WP.Shared.WebProtocol;
using Priteza.WP.Utils.Logging;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Text;
using UnityEngine;
using Priteza.WP;

namespace FrontEnd.UnityGL.Interaction.Web
{
	public abstract class WwwCatalogServiceBase : MonoBehaviour
	{
        /// <summary>
        /// Url is static, so it is shared by every subclass, and a SetBackendURL call on one
        /// instance changes it for all of them. It must end with "/" because path segments are
        /// appended directly.
        /// </summary>
        protected static string Url = "http://catalog-server.example:9999/backend2/";

		public void SetBackendURL(string URL)
		{
		    Debug.Log("Setting " + GetType() + " backend url to: " + URL);
		    Url = URL;
		}

		public void GetRootNodesList(Action<RootSidebrowserCategoryNode[]> onDone)
		{
			// The result arrives through onDone after the coroutine finishes, not before this
			// method returns.
			StartCoroutine(GetManufacturersListImpl(onDone));
		}

		public void GetChildNodesList(RootSidebrowserCategoryNode manufacturer, Action<ChildSidebrowserCategoryNode[]> onDone)
		{
			StartCoroutine(GetSeriesListImpl(manufacturer, onDone));
		}

		public void GetItemList(RootSidebrowserCategoryNode manufacturer, ChildSidebrowserCategoryNode series, Action<ICatalogItem[]> onDone)
		{
			StartCoroutine(GetItemListImpl(manufacturer, series, onDone));
		}

		public void GetPreview(IPrevievableItem item, int sideSize, Action<ITexture> onDone)
		{
			StartCoroutine(GetPreviewImpl(item, sideSize, onDone));
		}

		private IEnumerator GetManufacturersListImpl(Action<RootSidebrowserCategoryNode[]> onDone)
		{
			// With the prefix "tile" and the language "en", for example, this gives Url +
			// "vendors/tile/en".
			string url = Url + "vendors/" + GetProviderPrefix() + "/" + Settings.Language;
			ViLogger.Trace("Trying to connect to:" + url);
			ViLogger.Trace("Waiting for collection list to complete...");

			var www = new WWW(url);
			// Yielding the WWW makes Unity resume the coroutine when the download ends, and the
			// loop then rechecks isDone.
			while (!www.isDone)
			{
				yield return www;
			}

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

            // Runs only after a successful request; on an error onDone gets an empty array.
            GetManufacturersListDone(Priteza.WP.Shared.WebProtocol.StringCompressor.Decompress(www.bytes), onDone);
		}

		private IEnumerator GetSeriesListImpl(RootSidebrowserCategoryNode manufacturer, Action<ChildSidebrowserCategoryNode[]> onDone)
		{
			// The manufacturer id goes through ToBase64String before it becomes a path segment.
			string url = Url + "series/" + GetProviderPrefix() + "/" + manufacturer.ToManufacturerItem().ManufacturerId.ToBase64String() + "/" + Settings.Language;
			ViLogger.Trace("Trying to connect to:" + url);
			ViLogger.Trace("Waiting for collection list to complete...");

			var www = new WWW(url);
			while (!www.isDone)
			{
				yield return www;
			}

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

            // As with vendors, a failed request gives onDone an empty array.
            GetSeriesListDone(Priteza.WP.Shared.WebProtocol.StringCompressor.Decompress(www.bytes), onDone);
		}

		private IEnumerator GetItemListImpl(RootSidebrowserCategoryNode manufacturer, ChildSidebrowserCategoryNode series, Action<ICatalogItem[]> onDone)
		{
			// Both the manufacturer id and the series id are encoded, followed by the language.
			string url = Url + "objectlist/" + GetProviderPrefix() + "/" + manufacturer.ToManufacturerItem().ManufacturerId.ToBase64String() + "/" + series.ToSeriesItem().SeriesId.ToBase64String() + "/" + Settings.Language;
			ViLogger.Trace("Trying to connect to:" + url);
			ViLogger.Trace("Waiting for collection list to complete...");

			var www = new WWW(url);
			while (!www.isDone)
			{
				yield return www;
			}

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

            // As with vendors, a failed request gives onDone an empty array.
            GetItemListDone(Priteza.WP.Shared.WebProtocol.StringCompressor.Decompress(www.bytes), onDone);
		}

		private IEnumerator GetPreviewImpl(IPrevievableItem item, int sideSize, Action<ITexture> onDone)
		{
			var info = item.GetInfo();
			// The item id is Base64 of its ASCII bytes, so any non-ASCII character is encoded as
			// '?'. The URL ends with sideSize instead of a language.
			string url = Url + "preview/" + GetProviderPrefix() + "/" + info.ManufacturerId.ToBase64String() + "/" + Convert.ToBase64String(Encoding.ASCII.GetBytes(info.Id)) + "/" + sideSize;

			var www = new WWW(url);
			while (!www.isDone)
			{
				yield return www;
			}

			if (!string.IsNullOrEmpty(www.error))
			{
				ViLogger.Error(www.error);
				// The preview path reports failure by passing null; callers must accept a null
				// texture.
				onDone(null);
				yield break;
			}

			// The 1×1 size is only a placeholder, because LoadImageIntoTexture resizes the texture
			// to the downloaded image.
			var texture = new Texture2D(1, 1);
			www.LoadImageIntoTexture(texture);
            GetPreviewDone(texture, onDone);
		}

		/// <summary>
		/// Supplies the provider segment that is used in every request URL.
		/// </summary>
		protected abstract string GetProviderPrefix();
		/// <summary>
		/// The *Done methods are reached only after a successful request and receive the
		/// decompressed response text.
		/// </summary>
		protected abstract void GetManufacturersListDone(string data, Action<RootSidebrowserCategoryNode[]> callback);
		protected abstract void GetSeriesListDone(string data, Action<ChildSidebrowserCategoryNode[]> callback);
		protected abstract void GetItemListDone(string data, Action<ICatalogItem[]> callback);
		protected abstract void GetPreviewDone(Texture2D data, Action<ITexture> callback);
	}
}
