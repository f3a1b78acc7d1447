/*
 * Base for binding parents: visitor dispatch plus the wrapped model object.
 */
namespace Priteza.WP.Shared.DataModel.Bindings
{
    public abstract class BindingParent
    {
        public abstract void Accept(IBindingParentVisitor visitor);
        public abstract object DataModelParent { get; }
    }
}
