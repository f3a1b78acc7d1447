/*
 * Binding parent that wraps a Wall, which DataModelParent returns as object; Accept calls the
 * visitor overload for this type.
 */
namespace Priteza.WP.Shared.DataModel.Bindings
{
    public class WallBindingParent : BindingParent
    {
        public WallBindingParent(Wall wall)
        {
            this.Wall = wall;
        }

        public Wall Wall { get; private set; }

        public override object DataModelParent { get { return Wall; } }

        public override void Accept(IBindingParentVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
