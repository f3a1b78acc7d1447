/*
 * Visitor over the three binding parent kinds: wall, room object socket and room object parents.
 */
namespace Priteza.WP.Shared.DataModel.Bindings
{
    public interface IBindingParentVisitor
    {
        void Visit(WallBindingParent wallBindingParent);

        void Visit(RoomObjectSocketBindingParent roomObjectBindingParent);

        void Visit(RoomObjectBindingParent roomObjectBindingParent);
    }
}
