/*
 * Describes a room object's socket as a binding parent: the reported location is the socket's
 * world position, converted from native units, with the object's rotation and a
 * default-constructed scale.
 */
using GalmeRel.Measurements;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Bindings;
using Priteza.WP.Shared.DataModel.Helpers;

namespace Priteza.WP.Commands.Updates
{
    internal class RoomObjectSocketBindingParentUpdater : IBindingParentUpdater
    {
        private readonly RoomObjectSocketBindingParent _bindingParent;

        public RoomObjectSocketBindingParentUpdater(RoomObjectSocketBindingParent bindingParent)
        {
            _bindingParent = bindingParent;
        }
        
        public BindingUpdateInfo GetUpdateInfo() {
            BoxObjectPositionInfo finalAttachmentPosition = new BoxObjectPositionInfo {
                Location = Distance3.FromNativeUnits(_bindingParent.Socket.GetWorldSocketPosition(_bindingParent.RoomObject)),
                Rotation = _bindingParent.RoomObject.Position.Rotation,
                Scale = new Distance3()
            };
            // The origin is a default-constructed Distance3 rather than the socket position, so
            // children that use CurrentOrigin measure from it, while pin children read the socket
            // location.
            return new BindingUpdateInfo(finalAttachmentPosition, new Distance3());
        }
        
        public object Target => _bindingParent.RoomObject;
    }
}
