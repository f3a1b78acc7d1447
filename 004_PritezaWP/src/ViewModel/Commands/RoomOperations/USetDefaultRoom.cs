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
            RoomCreationHelper.CreateRoom(context, new Room(Settings.DefaultWallHeight));
        }
    }
}
