/*
 * Immutable pair of one binding parent and one binding child, fixed at construction.
 */
namespace Priteza.WP.Shared.DataModel.Bindings
{
    public class Binding
    {
        public readonly BindingParent Parent;
        public readonly BindingChild Child;

        public Binding(BindingParent parent, BindingChild child)
        {
            Parent = parent;
            Child = child;
        }
    }
}
