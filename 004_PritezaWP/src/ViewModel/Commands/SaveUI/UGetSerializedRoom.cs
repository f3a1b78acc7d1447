/*
 * Serializes the current room to compact JSON (Formatting.None, so no indentation) and compresses
 * the text with StringCompressor. The compressed data then goes to the subscribers of the save
 * UI's room-data event.
 */
using Newtonsoft.Json;
using Priteza.WP.Shared.WebProtocol;
using Priteza.WP.Commands;

namespace Priteza.WP.ViewModel.Commands.SaveUI
{
    public class UGetSerializedRoom : InteractionCommand
    {
        public UGetSerializedRoom()
        {
        }

        public override void Run(UiCommandContext context)
        {
            var serializer = Serialization.DocumentSerializer.SerializeRoom(context.Framework.Room);
            var serializedRoomText = serializer.ToString(Formatting.None);
            var serializedRoomCompressed = StringCompressor.Compress(serializedRoomText);

            context.UiState.Events.SaveUI.RecieveRoomDataEvent.Raise(x =>
            {
                x(serializedRoomCompressed);
            });
        }
    }

}
