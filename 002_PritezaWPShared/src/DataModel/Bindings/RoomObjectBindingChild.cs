/*
 * Binding child that wraps a RoomObject with a relative angle and location; Accept dispatches to
 * the matching visitor overload.
 */
namespace Priteza.WP.Shared.DataModel.Bindings
{
    public class RoomObjectBindingChild : RectangularObjectBindingChildBase<RoomObject>
    {
        public RoomObjectBindingChild(RoomObject block) : base(block)
        {
        }

        public override void Accept(IBindingChildVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
