/*
 * Base for sidebrowser entries, holding the catalog service, the catalog item, a display label and
 * a work-area callback. All four are set once by the constructor; subclasses add click or toggle
 * behaviour.
 */
using System;
using Priteza.WP.Shared.WebProtocol;

namespace FrontEnd.UnityGL.UI.Containers
{
	public abstract class SidebrowserItem
	{
		public readonly ICatalogItem Item;
		public readonly string ItemLabel;
		public readonly ICatalogService Service;
		public readonly Action WorkAreaCallback;

		public SidebrowserItem(ICatalogService service, ICatalogItem item, string itemLabel, Action workAreaCallback)
		{
			Service = service;
			Item = item;
			WorkAreaCallback = workAreaCallback;
			ItemLabel = itemLabel;
		}
	}
}
