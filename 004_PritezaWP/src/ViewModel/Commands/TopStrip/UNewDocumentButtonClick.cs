/*
 * Starts a new empty room, first offering to save a room that has content. An empty room is
 * cleared at once. Otherwise a Yes/No/Cancel dialog decides: Yes opens the save UI and clears only
 * from its first callback, No clears at once, and Cancel just closes the dialog.
 */
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.ViewModel.Commands.LeftPanel;

namespace Priteza.WP.ViewModel.Commands.TopStrip
{
	class UNewDocumentButtonClick : InteractionCommand
	{
		public override void Run(UiCommandContext context)
		{
			if (!context.Framework.Room.IsEmpty())
			{
				var dialogParameters = new DialogParameters();
				dialogParameters.Type = DialogParameters.DialogType.YesNoCancel;

				dialogParameters.DialogText = Localization.Get("CORE_MESSAGEBOX_SAVE_ROOM_TEXT");
				dialogParameters.DialogTitle = Localization.Get("CORE_MESSAGEBOX_SAVE_ROOM_TITLE");

				dialogParameters.DialogConfirmButtonText = Localization.Get("UI_MESSAGEBOX_BUTTON_YES");
				dialogParameters.DialogNoButtonText = Localization.Get("UI_MESSAGEBOX_BUTTON_NO");
				dialogParameters.DialogCancelButtonText = Localization.Get("UI_MESSAGEBOX_BUTTON_CANCEL");

				dialogParameters.DialogConfirmAction = () =>
				{
					context.UiState.HideDialog();
					context.UiState.Misc.ShowSaveUI(new SaveRoomUICallbacks(() =>
					{
						new UDeleteAllCommand().Run(context);
						context.UiState.Misc.HideSaveUI();
					}, () =>
					{
						// The save UI's second callback only closes it and leaves the room as it
						// was.
						context.UiState.Misc.HideSaveUI();
					}));
				};
				dialogParameters.DialogNoAction = () =>
				{
					// This action does not hide the dialog itself; UDeleteAllCommand.Run calls
					// HideDialog.
					new UDeleteAllCommand().Run(context);
					context.UiState.Misc.HideSaveUI();
				};
				dialogParameters.DialogCancelAction = () =>
				{
					context.UiState.HideDialog();
				};

				context.UiState.DisplayDialog(dialogParameters);
			}
			else
			{
				new UDeleteAllCommand().Run(context);
				context.UiState.Misc.HideSaveUI();
			}
		}
	}
}
