/*
 * Opens a room from serialized document bytes held by the command. It deselects, deserializes the
 * bytes into a document and hands the document's room to the shared room-creation helper, all
 * between showing and hiding a loading window.
 */
using Priteza.WP.Commands;
using Priteza.WP.Serialization;
using Priteza.WP.Shared.DataModel;

namespace Priteza.WP.ViewModel.Commands.RoomOperations
{
    class UOpenPredefinedRoom : InteractionCommand
    {
        /// <summary>
        /// Document bytes given to the one-argument constructor; null on an instance built through
        /// the parameterless constructor.
        /// </summary>
        private readonly byte[] _savedRoom;
        private UiCommandContext _context;

        public UOpenPredefinedRoom(byte[] inputData)
        {
            _savedRoom = inputData;
        }

        public UOpenPredefinedRoom()
        {
            //required for inflation
        }

        public override void Run(UiCommandContext context)
        {
            context.UiState.DisplayLoadingWindow("UI_LOADING_LOADING_PREDEFINED_ROOM");

            _context = context;
            context.Framework.SelectionManager.QueueForDeselect();

            var deserializer = new DocumentDeserializer();
            var document = deserializer.DeserializeDocument(_savedRoom);
            RoomCreationHelper.CreateRoom(_context, document.Room);

            _context.UiState.HideLoadingWindow();
        }
    }
}
