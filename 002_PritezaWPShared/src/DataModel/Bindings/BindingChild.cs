/*
 * Base for binding children: visitor dispatch plus the wrapped model object.
 */
namespace Priteza.WP.Shared.DataModel.Bindings
{
    public abstract class BindingChild
    {
        public abstract void Accept(IBindingChildVisitor visitor);
        public abstract object DataModelChild { get; }
    }
}
