/*
 * Supplies the centring base with a RoomObjectMoveResizeCommand. The item is cast to RoomObject,
 * so any other item type throws InvalidCastException.
 */
using Priteza.WP.Commands;
using Priteza.WP.Shared.DataModel;

namespace Priteza.WP.ViewModel.Commands.Shared
{
    internal class UCenterSelectedRoomObjectCommand : UCenterSelectionCommandBase
    {
        protected override CommandBase GetMoveResizeCommand(IBoxPositionedItem item, BoxObjectPositionInfo positionInfo)
        {
            return new RoomObjectMoveResizeCommand((RoomObject)item, positionInfo);
        }
    }
}
