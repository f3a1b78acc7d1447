/*
 * Starts a room from a quick-selection choice: either the fixed T-shaped room, or a predefined
 * room whose raw bytes are handed to the command.
 */
using Priteza.WP.ViewModel.Commands.RoomOperations;

namespace Priteza.WP.ViewModel.Actions {
  public class QuickRoomSelectionActions {
    private readonly UiCommandContext _context;
    private readonly UiProxy _owner;

    public QuickRoomSelectionActions(UiProxy owner, UiCommandContext context) {
      _owner = owner;
      _context = context;
    }

    public void OnTShapeRoomButtonClick() {
      _owner.RunAndLog(new USetTShapeRoom());
    }

    /// <summary>
    /// roomData is not inspected here, so an empty or malformed array reaches UOpenPredefinedRoom
    /// as is.
    /// </summary>
    public void OnLoadSavedRoomButtonClick(byte[] roomData) {
      _owner.RunAndLog(new UOpenPredefinedRoom(roomData));
    }
  }
}
