/*
 * Base root category node holding a name and a default flag. Its ToString throws on purpose, and
 * the extension methods below convert nodes to concrete types. Each conversion checks the runtime
 * type and throws a dedicated InvalidCastException subtype on a mismatch, instead of returning
 * null as a bare "as" cast would.
 */
using System;

namespace Priteza.WP.Shared.WebProtocol
{
	public class RootSidebrowserCategoryNode
	{
		public readonly string Name;
		public readonly bool Default;

		public RootSidebrowserCategoryNode(string name, bool defaultItem)
		{
			Name = name;
			Default = defaultItem;
		}

		public override string ToString()
		{
			throw new InvalidOperationException("Do not use base class ToString cast as it can cause undefined behavior in some case. Use extensions methods to cast to desired type!");
		}
	}

	public static class RootSidebrowserCategoryNodeExtensions
	{
		public static SidebrowserManufacturerItem ToManufacturerItem(this RootSidebrowserCategoryNode node)
		{
			// A null node fails the "is" test too, so it throws OKurwaCastException rather than
			// returning null.
			if (!(node is SidebrowserManufacturerItem))
				throw new OKurwaCastException();
			return node as SidebrowserManufacturerItem;
		}

		public static SidebrowserCategoryItem ToCategoryItem(this RootSidebrowserCategoryNode node)
		{
			// A SidebrowserManufacturerItem passed here throws, even though it is also a root
			// node.
			if (!(node is SidebrowserCategoryItem))
				throw new OKurwaCastException();
			return node as SidebrowserCategoryItem;
		}
	}

	public static class ChildSidebrowserCategoryNodeExtensions
	{
		public static SidebrowserSeriesItem ToSeriesItem(this ChildSidebrowserCategoryNode node)
		{
			// The same check for child nodes: anything that is not a series item, including null,
			// throws.
			if (!(node is SidebrowserSeriesItem))
				throw new OKurwaCastException();
			return node as SidebrowserSeriesItem;
		}
		public static SidebrowserCategoryManufacturerItem ToCategoryManufacturerItem(this ChildSidebrowserCategoryNode node)
		{
			// A series item passed here throws, even though it is also a child node.
			if (!(node is SidebrowserCategoryManufacturerItem))
				throw new OKurwaCastException();
			return node as SidebrowserCategoryManufacturerItem;
		}
	}


	/// <summary>
	/// Subclasses InvalidCastException, so existing handlers for that type also catch it. Its
	/// Message is overridden with a fixed text.
	/// </summary>
	public class OKurwaCastException : InvalidCastException
	{
		public override string Message => "Co tu kurwa robisz??";

		public OKurwaCastException() {}
	}
}
