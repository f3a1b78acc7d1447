/*
 * Binding parent that wraps a RoomObject, which DataModelParent returns as object; Accept calls
 * the visitor's overload for this parent type.
 */
namespace Priteza.WP.Shared.DataModel.Bindings
{
    public class RoomObjectBindingParent : BindingParent
    {
        public RoomObjectBindingParent(RoomObject roomObject)
        {
            this.RoomObject = roomObject;
        }

        public RoomObject RoomObject { get; private set; }

        public override object DataModelParent { get { return RoomObject; } }

        public override void Accept(IBindingParentVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
