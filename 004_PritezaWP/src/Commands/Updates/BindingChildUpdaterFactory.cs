/*
 * Picks the updater that fits each kind of binding child by double dispatch. Make hands a new
 * factory to the child's Accept, which calls the Visit overload for its own type. That overload
 * stores the matching updater, and Make returns it.
 */
using Priteza.WP.Shared.DataModel.Bindings;

namespace Priteza.WP.Commands.Updates
{
    public class BindingChildUpdaterFactory : IBindingChildVisitor
    {
        /// <summary>
        /// Set by whichever Visit ran; it stays null if Accept calls none of them.
        /// </summary>
        private IBindingChildUpdater _result;

        public void Visit(SanitaryMuralBindingChild child)
        {
            _result = new SanitaryMuralBindingChildUpdater(child);
        }

        public void Visit(ApertureBindingChild child)
        {
            _result = new ApertureBindingChildUpdater(child);
        }

        public void Visit(RoomObjectBindingChild child)
        {
            _result = new RoomObjectBindingChildUpdater(child);
        }

        public void Visit(RoomObjectPinBindingChild child)
        {
            _result = new RoomObjectPinBindingChildUpdater(child);
        }

        public void Visit(RoofBevelBindingChild child)
        {
            _result = new RoofBevelBindingChildUpdater(child);
        }

        /// <summary>
        /// A new factory is built for each call, so no result is left over from an earlier child.
        /// </summary>
        public static IBindingChildUpdater Make(BindingChild connector)
        {
            var updaterFactory = new BindingChildUpdaterFactory();
            connector.Accept(updaterFactory);
            return updaterFactory._result;
        }
    }
}
