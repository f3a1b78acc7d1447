/*
 * Resolves the selection to a related object of a requested type within a room, using the
 * selection itself when it already is that type.
 */
namespace Priteza.WP.Views
{
    using Priteza.WP.DataModel;
    using Priteza.WP.Shared.DataModel;
    using Priteza.WP.Shared.DataModel.Bindings;
    using Priteza.WP.Shared.DataModel.Helpers;

    public static class SelectionManagerExtensions
    {
        public static T GetBoundSelectionDirect<T>(this ISelectionManager selectionManager, Room room) where T : class
        {
            var selection = selectionManager.GetSelection<T>();
            if (selection != null) return selection;

            Binding binding;
            // Looks only one binding up: the direct parent's DataModelParent is returned if it is
            // T, otherwise null.
            if (selectionManager.Selection.TryGetParentBinding(room, out binding))
            {
                if (binding.Parent.DataModelParent is T)
                    return binding.Parent.DataModelParent as T;
            }

            return null;
        }

        public static T GetBoundSelection<T>(this ISelectionManager selectionManager, Room room) where T : class
        {
            var selection = selectionManager.GetSelection<T>();
            if (selection != null) return selection;

            // Unlike the direct variant, the search for a parent is left to GetParentOfType.
            return selectionManager.Selection.GetParentOfType<T>(room);
        }
    }
}
