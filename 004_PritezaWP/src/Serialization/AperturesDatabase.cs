/*
 * Wraps an IApertureCatalogService and passes each catalog call straight to it, with no caching or
 * changes. The same object serves as both the aperture catalog and the general catalog service.
 * Each construction also publishes the new instance through a static property, so code without a
 * reference can reach the current catalog.
 */
using System;
using Priteza.WP.Shared.WebProtocol;
using Priteza.WP.Shared.WebProtocol.Apertures;

namespace Priteza.WP.Serialization
{
	public class AperturesDatabase : IApertureCatalogService, ICatalogService
	{
		private readonly IApertureCatalogService _catalogService;
		public AperturesDatabase(IApertureCatalogService service)
		{
			_catalogService = service;
			// Each new construction replaces the previous Instance, so the most recently created
			// database is the one returned.
			Instance = this;
		}
		/// <summary>
		/// Null until the first AperturesDatabase has been constructed.
		/// </summary>
		public static AperturesDatabase Instance { get; private set; }

		public HandleItem GetHandle(int handleId)
		{
			return _catalogService.GetHandle(handleId);
		}
		public void GetItemList(RootSidebrowserCategoryNode rootNode, ChildSidebrowserCategoryNode childNode, Action<ICatalogItem[]> onDone)
		{
			_catalogService.GetItemList(rootNode, childNode, onDone);
		}
		
		public ApertureInfo GetItem(string manufacturerId, string objectId)
		{
			return _catalogService.GetItem(manufacturerId, objectId);
		}

		public void GetRootNodesList(Action<RootSidebrowserCategoryNode[]> onDone)
		{
			_catalogService.GetRootNodesList(onDone);
		}

		public void GetPreview(IPrevievableItem item, int sideSize, Action<Shared.ITexture> onDone)
		{
			_catalogService.GetPreview(item, sideSize, onDone);
		}

		public void GetChildNodesList(RootSidebrowserCategoryNode rootNode, Action<ChildSidebrowserCategoryNode[]> onDone)
		{
			_catalogService.GetChildNodesList(rootNode, onDone);
		}
	}
}
