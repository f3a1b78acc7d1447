/*
 * Binding child that wraps a Mural with a relative angle and location; Accept calls the visitor
 * overload for this type.
 */
namespace Priteza.WP.Shared.DataModel.Bindings
{
    public class SanitaryMuralBindingChild : RectangularObjectBindingChildBase<Mural>
    {
        public SanitaryMuralBindingChild(Mural mural) : base(mural)
        {
        }

        public override void Accept(IBindingChildVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
