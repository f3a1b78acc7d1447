// BindingExtensions
using System.Diagnostics.CodeAnalysis;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Bindings;
using Priteza.WP.Shared.DataModel.Helpers;

namespace Priteza.WP.DataModel
{
    public static class BindingExtensions
    {
        /// <summary>
        /// Unlike IsBoundTo, this matches only a single binding between the two items, not a chain.
        /// </summary>
        [SuppressMessage("ReSharper", "RedundantTypeArgumentsOfMethod")]
        public static bool IsBoundToDirect<T, TOther>(this T item, TOther other, Room room) 
        {
            // Each binding is checked in both directions, so the result does not depend on which
            // of the two items is the parent.
            foreach (Binding b in room.Bindings)
            {
                if (ReferenceEquals(b.Parent.DataModelParent, item) && ReferenceEquals(b.Child.DataModelChild, other))
                    return true;
                if (ReferenceEquals(b.Parent.DataModelParent, other) && ReferenceEquals(b.Child.DataModelChild, item))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the parent of the binding sequence of the requested type (if one exists).
        /// </summary>
        public static T GetParentOfType<T>(this object item, Room room) where T : class
        {
            object obj = item;
            while (true)
            {
                // A null item or a parent with no further binding ends the walk with null instead
                // of throwing.
                if (obj == null) return null;
                Binding binding;
                if (!obj.TryGetParentBinding(room, out binding))
                    return null;
                // Returns the nearest ancestor that is a T; intermediate parents of other types
                // are stepped over, not returned.
                T t = binding.Parent.DataModelParent as T;
                if (t != null) return t;
                obj = binding.Parent.DataModelParent;
            }
        }

        /// <summary>
        /// Returns whether the given item is bound (directly or indirectly) to the provided 'other'.
        /// </summary>
        public static bool IsBoundTo<T, TOther>(this T item, TOther other, Room room) where TOther : class
        {
            // Only the upward direction is searched: true when 'other' is an ancestor of item,
            // false when it is only a descendant.
            return HasParent(item, other, room);
        }

        /// <summary>
        /// Recursively checks the binding tree (via getParent) and returns true if the parent is found.
        /// </summary>
        private static bool HasParent<T>(object item, T other, Room room) where T : class
        {
            object obj = item;
            while (true)
            {
                // Each step jumps to the next ancestor of type T, so an 'other' reached only
                // through parents of other types is still found.
                T parent = GetParentOfType<T>(obj, room);
                if (parent == null)
                    return false;
                if (ReferenceEquals(parent, other))
                    return true;
                obj = parent;
            }
        }
    }
}
