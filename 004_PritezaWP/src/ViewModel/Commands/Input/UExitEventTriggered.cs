/*
 * Handles an exit request: with an empty room it exits at once, and otherwise it asks in a
 * Yes/No/Cancel dialog whether to save first.
 */
using Priteza.WP.DataModel;
using Priteza.WP.DataModel.Helpers;

namespace Priteza.WP.ViewModel.Commands.Input
{
    class UExitEventTriggered : InteractionCommand
    {
        public UExitEventTriggered(){}

        public override void Run(UiCommandContext context)
        {
             // Yes opens the save UI and exits only from its first callback, while the second
             // callback just hides the save UI and leaves the app running. No exits without
             // saving, and Cancel only closes the dialog.
             if(!context.Framework.Room.IsEmpty())
             {
                DialogParameters dialogParameters = new DialogParameters();
                dialogParameters.Type = DialogParameters.DialogType.YesNoCancel;
                dialogParameters.DialogText = Localization.Get("CORE_MESSAGEBOX_SAVE_ROOM_TEXT");
                dialogParameters.DialogTitle = Localization.Get("CORE_MESSAGEBOX_SAVE_ROOM_TITLE");
                dialogParameters.DialogConfirmButtonText = Localization.Get("UI_MESSAGEBOX_BUTTON_YES");
                dialogParameters.DialogNoButtonText = Localization.Get("UI_MESSAGEBOX_BUTTON_NO");
                dialogParameters.DialogCancelButtonText = Localization.Get("UI_MESSAGEBOX_BUTTON_CANCEL");
                dialogParameters.DialogConfirmAction = 
                    () =>
                    {
                        // The dialog is hidden before the save UI opens, so only the save UI stays
                        // on screen.
                        context.UiState.HideDialog();
                        context.UiState.Misc.ShowSaveUI(
                            new SaveRoomUICallbacks(
                                () =>
                                {
                                    context.UiState.Misc.HideSaveUI();
                                    context.UiState.Events.Misc.ExitApplication.Raise(t=>t());
                                },
                                ()=>
                                {
                                    context.UiState.Misc.HideSaveUI();
                                })
                           );
                    };
                dialogParameters.DialogNoAction = 
                    () =>
                    {
                        context.UiState.HideDialog();
                        context.UiState.Misc.HideSaveUI();
                        context.UiState.Events.Misc.ExitApplication.Raise(t=>t());
                    };
                dialogParameters.DialogCancelAction = 
                    () =>
                    {
                        context.UiState.HideDialog();
                    };
                
                context.UiState.DisplayDialog(dialogParameters);
            }
            else
            {
                // Hides the save UI in case it is open, then raises the exit event without showing
                // any dialog.
                context.UiState.Misc.HideSaveUI();
                context.UiState.Events.Misc.ExitApplication.Raise(t => t());
            }
        }
    }
}
