/*
 * Base child category node holding a name and a default flag. Its ToString throws, so code must
 * cast to a concrete subtype through the extension methods.
 */
using System;

namespace Priteza.WP.Shared.WebProtocol
{
	public class ChildSidebrowserCategoryNode
	{
		public readonly string Name;
		public readonly bool Default;

		public ChildSidebrowserCategoryNode(string name, bool defaultItem)
		{
			Name = name;
			Default = defaultItem;
		}

		public override string ToString()
		{
			throw new InvalidOperationException("Do not use base class ToString cast as it can cause undefined behavior in some case. Use extensions methods to cast to desired type!");
		}
	}
}
