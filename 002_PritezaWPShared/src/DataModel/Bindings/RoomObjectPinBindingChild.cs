/*
 * Room object binding child that also records a Punkt pin, fixed at construction; Accept
 * dispatches to the visitor overload for this type.
 */
using GalmeRel.Measurements;

namespace Priteza.WP.Shared.DataModel.Bindings
{
    public class RoomObjectPinBindingChild : RectangularObjectBindingChildBase<RoomObject>
    {
        public RoomObjectPinBindingChild(RoomObject block, Punkt pin) : base(block)
        {
            Pin = pin;
        }

        public Punkt Pin { get; private set; }

        public override void Accept(IBindingChildVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
