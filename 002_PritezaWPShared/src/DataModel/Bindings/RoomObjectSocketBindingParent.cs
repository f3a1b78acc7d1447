/*
 * Binding parent that names both a RoomObject and a Punkt socket. DataModelParent returns only the
 * RoomObject, so the socket is read through Socket, and Accept dispatches to this type's visitor
 * overload.
 */
using GalmeRel;

namespace Priteza.WP.Shared.DataModel.Bindings
{
    public class RoomObjectSocketBindingParent : BindingParent
    {
        public RoomObjectSocketBindingParent(RoomObject roomObject, Punkt socket)
        {
            this.RoomObject = roomObject;
            this.Socket = socket;
        }

        public RoomObject RoomObject { get; private set; }

        public Punkt Socket { get; private set; }

        public override object DataModelParent { get { return RoomObject; } }

        public override void Accept(IBindingParentVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
