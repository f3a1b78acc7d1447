using Priteza.WP.Commands;
using Priteza.WP.Shared.DataModel;

namespace Priteza.WP.ViewModel.Commands.RoomOperations
{
    /// <summary>
    /// Starts an empty room with the default wall height.
    /// </summary>
    class USetDefaultRoom : InteractionCommand
    {
        public USetDefaultRoom()
        {
        }

        public override void Run(UiCommandContext context)
        {
            // An empty room selects no wall, so the old room's selection is dropped first.
            context.Framework.SelectionManager.QueueForDeselect();
            RoomCreationHelper.CreateRoom(context, new Room(Settings.DefaultWallHeight));
        }
    }
}
