/*
 * Opens the save UI with two callbacks that just hide it, unlike the new and open commands, whose
 * first callback continues.
 */
using Priteza.WP.ViewModel.Commands.LeftPanel;

namespace Priteza.WP.ViewModel.Commands.TopStrip
{
	class USaveRoomButtonClick : InteractionCommand
	{
		public override void Run(UiCommandContext context)
		{
			context.UiState.Misc.ShowSaveUI(new SaveRoomUICallbacks(() =>
			{
				context.UiState.Misc.HideSaveUI();
			}, () =>
			{
				context.UiState.Misc.HideSaveUI();
			}));
		}
	}
}
