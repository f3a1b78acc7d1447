/*
 * Sidebrowser entry that adds a click interaction mode, a flag for whether dropping the item
 * raises a callback, and an optional single-click callback.
 */
using System;

namespace Priteza.WP.Shared.WebProtocol
{
	public class StandardSidebrowserItem : global::FrontEnd.UnityGL.UI.Containers.SidebrowserItem
	{
		public readonly ClickInteractionMode ClickMode;
		public readonly bool IsDropableCallback;
		public readonly Action SingleClickCallback;

		public StandardSidebrowserItem(ICatalogService service, ICatalogItem item, string itemLabel, Action workAreaCallback, 
			ClickInteractionMode clickReaction, bool dropRaisesCallback, Action singleClickCallback = null)
			:base(service, item, itemLabel, workAreaCallback)
		{
			// OneClick is the only mode that requires a callback; None and DoubleClick accept
			// null.
			if (clickReaction == ClickInteractionMode.OneClick && singleClickCallback == null)
				throw new InvalidOperationException("Please provide a single click callback!");

			IsDropableCallback = dropRaisesCallback;
			ClickMode = clickReaction;
			SingleClickCallback = singleClickCallback;
		}

		public enum ClickInteractionMode
		{
			/// <summary>
			/// Backing values follow declaration order: None 0, DoubleClick 1, OneClick 2.
			/// </summary>
			None,DoubleClick,	OneClick	}
	}
}
