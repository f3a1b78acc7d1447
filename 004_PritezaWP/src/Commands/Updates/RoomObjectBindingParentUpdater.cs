/*
 * Describes a room object as a binding parent: its current location and rotation with a
 * default-constructed scale, and its own location as the origin that children are placed around.
 */
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Bindings;
using GalmeRel.Measurements;

namespace Priteza.WP.Commands.Updates {
    internal class RoomObjectBindingParentUpdater : IBindingParentUpdater {
        private readonly RoomObjectBindingParent _bindingParent;

        public RoomObjectBindingParentUpdater(RoomObjectBindingParent bindingParent) {
            _bindingParent = bindingParent;
        }

        public BindingUpdateInfo GetUpdateInfo() => new BindingUpdateInfo(new BoxObjectPositionInfo {
            Location = _bindingParent.RoomObject.Position.Location,
            Rotation = _bindingParent.RoomObject.Position.Rotation,
            Scale = new Distance3()
        }, _bindingParent.RoomObject.Position.Location);

        public object Target => _bindingParent.RoomObject;
    }
}
