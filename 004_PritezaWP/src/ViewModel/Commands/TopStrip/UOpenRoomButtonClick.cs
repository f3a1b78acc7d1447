/*
 * Loads a saved room, first offering to save a non-empty one with a Yes/No/Cancel dialog. No goes
 * straight to the open UI. Yes goes through the save UI and reaches the open UI only from its
 * first callback. Cancel just closes the dialog. When the open UI supplies bytes, the callback
 * stores the context, queues a deselect and calls Deserialize, which builds the room from the
 * deserialized document.
 */
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Serialization;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.ViewModel.Commands.RoomOperations;
using Priteza.WP.ViewModel.Commands.LeftPanel;

namespace Priteza.WP.ViewModel.Commands.TopStrip
{
	class UOpenRoomButtonClick : InteractionCommand
	{
		/// <summary>
		/// Set only inside the open UI callback. Deserialize reads it, so calling the public
		/// Deserialize before that callback has run finds it null.
		/// </summary>
		private UiCommandContext _context;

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

				dialogParameters.DialogCancelAction = () =>
				{
					context.UiState.HideDialog();
				};
				dialogParameters.DialogNoAction = () =>
				{
					context.UiState.HideDialog();
					ShowOpenUI(context);
				};
				dialogParameters.DialogConfirmAction = () =>
				{
					context.UiState.HideDialog();
					context.UiState.Misc.ShowSaveUI(new SaveRoomUICallbacks(() =>
					{
						context.UiState.Misc.HideSaveUI();
						ShowOpenUI(context);
					}, () =>
					{
						context.UiState.Misc.HideSaveUI();
					}));
				};

				context.UiState.DisplayDialog(dialogParameters);
			}
			else
			{
				ShowOpenUI(context);
			}
		}

		private void ShowOpenUI(UiCommandContext context)
		{
			context.UiState.Misc.ShowOpenUI(new OpenRoomUICallbacks(array =>
			{
				_context = context;
				context.Framework.SelectionManager.QueueForDeselect();
				Deserialize(array);
				context.UiState.Misc.HideOpenUI();
			}, () =>
			{
				context.UiState.Misc.HideOpenUI();
			}));
		}

		public void Deserialize(byte[] input)
		{
			_context.UiState.DisplayLoadingWindow("UI_LOADING_LOADING_SAVED_ROOM");
			// extract and deserialize content
			var d = new DocumentDeserializer();
			// The loading window shown above stays up until CreateRoom returns.
			var d2 = d.DeserializeDocument(input);

			RoomCreationHelper.CreateRoom(_context, d2.Room);

			_context.UiState.HideLoadingWindow();

			// hide open UI
			_context.UiState.Misc.HideOpenUI();
		}
	}
}
