using Alpha;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.ViewModel.Commands.LeftPanel;

namespace Priteza.WP.ViewModel.Commands
{
	public class UDeleteAllCommand : InteractionCommand
	{
		public override void Run(UiCommandContext context)
		{
			// The tool is cleared and connectors updated before the room is swapped, so they act
			// on the old room.
			UHelper.SetEmptyTool(context);
			context.Framework.UpdatesManager.UpdateConnectorsAndRaiseEvents(context.Framework.Room);
			context.Framework.SelectionManager.QueueForDeselect();
			context.Framework.Room = new Room(Settings.DefaultWallHeight);
			// need to manually call cloning and ready flag set in case scene is empty because in that case room isn't replaced
			context.Framework.UpdatesManager.InvalidateRoom();
			// Undo history is cleared because its commands point at the discarded room.
			context.CommandsManager.Clear();

			// Last selections are reset so no view reopens an object from the old room.
			context.UiState.Misc.LastSelectedAperture = null;
			context.UiState.Misc.LastSelectedMural = null;
			context.UiState.Misc.LastSelectedRoomObject = null;
			context.UiState.Misc.LastSelectedWall = null;

			context.UiState.RightPanel.WallTab.WallDrawButtonHeld = false;

			context.UiState.HideDialog();

			// After a reset the editor always returns to floor view.
			TopStrip.UFloorViewButtonClick.SetFloorView(context);

			new UWallMuralTabClick().Run(context);
		}
	}
}
