/*
 * Sidebrowser entry that adds a caller-supplied WeakEvent carrying a bool for toggle state
 * changes.
 */
using Alpha;
using System;

namespace Priteza.WP.Shared.WebProtocol
{
	public class ToggleSidebrowserItem : global::FrontEnd.UnityGL.UI.Containers.SidebrowserItem
	{
		public readonly WeakEvent<Action<bool>> ToggleStateChanged;

		public ToggleSidebrowserItem(ICatalogService service, ICatalogItem item, string itemLabel, Action workAreaCallback, WeakEvent<Action<bool>> toggleStateChanged)
			:base(service,item,itemLabel, workAreaCallback)
		{
			ToggleStateChanged = toggleStateChanged;
		}
	}
}
