/*
 * Binding child that wraps a RoofBevel; Accept calls the visitor overload for this type.
 */
namespace Priteza.WP.Shared.DataModel.Bindings
{
    public class RoofBevelBindingChild : ItemBindingChild<RoofBevel>
    {
        public RoofBevelBindingChild(RoofBevel item) : base(item)
        {
        }

        public override void Accept(IBindingChildVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
