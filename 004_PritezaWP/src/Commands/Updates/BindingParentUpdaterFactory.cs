/*
 * Picks the updater that fits each kind of binding parent. Make passes a new factory to the
 * parent's Accept, whose Visit overload stores the matching updater. Make then returns that
 * updater, or null if no Visit was called.
 */
using Priteza.WP.Shared.DataModel.Bindings;

namespace Priteza.WP.Commands.Updates
{
    public class BindingParentUpdaterFactory : IBindingParentVisitor
    {
        private IBindingParentUpdater _result;

        public void Visit(WallBindingParent wallBindingParent)
        {
            _result = new WallBindingParentUpdater(wallBindingParent);
        }

        public void Visit(RoomObjectSocketBindingParent roomObjectBindingParent)
        {
            _result = new RoomObjectSocketBindingParentUpdater(roomObjectBindingParent);
        }

        public void Visit(RoomObjectBindingParent roomObjectBindingParent)
        {
            _result = new RoomObjectBindingParentUpdater(roomObjectBindingParent);
        }

        public static IBindingParentUpdater Make(BindingParent parent)
        {
            var updaterFactory = new BindingParentUpdaterFactory();
            parent.Accept(updaterFactory);

            return updaterFactory._result;
        }
    }
}
