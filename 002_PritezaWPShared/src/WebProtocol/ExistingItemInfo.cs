/*
 * Defines the concrete sidebrowser category nodes: two root kinds, for manufacturer and category,
 * and two child kinds, for series and category-manufacturer. Each adds an id string to the
 * inherited name and default flag. The extensions pick the default node from an array of either
 * family.
 */
using System;

namespace Priteza.WP.Shared.WebProtocol
{
	public static class SidebrowserItemExtensions
	{
		public static T GetDefaultRootItem<T>(this T[] items) where T : RootSidebrowserCategoryNode
		{
			// Array.Find returns the first node whose Default is true. For flags {false, true,
			// true}, index 1 is chosen even though two nodes are flagged.
			T defaultItem = Array.Find(items, (t) => { return t.Default; });
			// With no flagged node, the first element is used. An empty array returns null,
			// because T is constrained to a class.
			if (defaultItem == null && items.Length > 0)
				defaultItem = items[0];
			return defaultItem;
		}

		public static T GetDefaultChildItem<T>(this T[] items) where T : ChildSidebrowserCategoryNode
		{
			// Same choice as GetDefaultRootItem, for child nodes: the first flagged node, else the
			// first element, else null.
			T defaultItem = Array.Find(items, (t) => { return t.Default; });
			if (defaultItem == null && items.Length > 0)
				defaultItem = items[0];
			return defaultItem;
		}
	}

	public class SidebrowserManufacturerItem : RootSidebrowserCategoryNode
	{
		public readonly string ManufacturerId;

		public SidebrowserManufacturerItem(string id, string name, bool defaultItem)
			: base(name, defaultItem)
		{
			ManufacturerId = id;
		}
	}


	public class SidebrowserCategoryItem : RootSidebrowserCategoryNode
	{
		public readonly string CategoryId;

		public SidebrowserCategoryItem(string id, string name, bool defaultItem)
			: base(name, defaultItem)
		{
			CategoryId = id;
		}
	}

	public class SidebrowserSeriesItem : ChildSidebrowserCategoryNode
	{
		public readonly string SeriesId;

		public SidebrowserSeriesItem(string seriesId, string name, bool defaultItem)
			:base(name, defaultItem)
		{
			SeriesId = seriesId;
		}
	}

	public class SidebrowserCategoryManufacturerItem : ChildSidebrowserCategoryNode
	{
		public readonly string ManufacturerId;

		public SidebrowserCategoryManufacturerItem(string manufacturerId, string name, string description, bool defaultItem)
			:base(name, defaultItem)
		{
			ManufacturerId = manufacturerId;
		}
	}
}
