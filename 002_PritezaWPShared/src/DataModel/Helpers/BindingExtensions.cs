/*
 * Queries a room's bindings by reference identity: the children bound to an item, or the binding
 * in which an item is the child.
 */
using System.Collections.Generic;
using System.Linq;
using Alpha;
using Priteza.WP.Shared.DataModel.Bindings;

namespace Priteza.WP.Shared.DataModel.Helpers
{
	public static class BindingExtensions
	{
		public static IEnumerable<TChild> GetBoundChildren<TChild>(this object item, Room room) where TChild : class
		{
			// A sequence of objects counts as many parents; any other item counts as one.
			var candidates = item as IEnumerable<object> ?? item.Yield();

			return candidates.SelectMany(ta => ta.GetChildBindings(room))
				.Select(childBinding => childBinding.Child.DataModelChild).OfType<TChild>();
		}

		public static IEnumerable<Binding> GetChildBindings(this object item, Room room)
		{
			return room.Bindings.Where(t => ReferenceEquals(t.Parent.DataModelParent, item));
		}

		public static bool TryGetParentBinding(this object item, Room room, out Binding binding)
		{
			// The first matching binding in room order wins.
			foreach (var binding1 in room.Bindings.Where(binding1 => ReferenceEquals(item, binding1.Child.DataModelChild)))
			{
				binding = binding1;
				return true;
			}
			binding = null;
			return false;
		}
	}
}
