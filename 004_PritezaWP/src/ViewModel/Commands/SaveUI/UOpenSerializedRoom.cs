/*
 * Opens a room from compressed data of the kind UGetSerializedRoom produces. It decompresses the
 * data to a JSON string, parses that into a JObject, builds the room from it and hands the room to
 * the room-creation helper.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Priteza.WP.Commands;
using Priteza.WP.Serialization;
using Priteza.WP.Shared.WebProtocol;
using Priteza.WP.ViewModel.Commands.RoomOperations;

namespace Priteza.WP.ViewModel.Commands.SaveUI
{
    public class UOpenSerializedRoom : InteractionCommand
    {
        private byte[] _roomData;

        public UOpenSerializedRoom(byte[] data)
        {
            _roomData = data;
        }

        public UOpenSerializedRoom() { }

        public override void Run(UiCommandContext context)
        {
            // An instance built without data does nothing.
            if (_roomData == null)
                return;

            var deserializedString = StringCompressor.Decompress(_roomData);

            JObject jsonRoom = JObject.Parse(deserializedString);
            var deserializer = new DocumentDeserializer();
            var room = deserializer.ParseRoom(jsonRoom);
            RoomCreationHelper.CreateRoom(context, room);
        }

    }

}
