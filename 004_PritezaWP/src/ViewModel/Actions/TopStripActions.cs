/*
 * Turns each top-strip button press into a new command object and hands it to the owning UiProxy's
 * RunAndLog. Every view switch, settings load or save, document action, room file action, and undo
 * or redo therefore goes through the same run-and-log path. Each handler builds a fresh command
 * per click, and only the settings save carries data in from the caller.
 */
using Priteza.WP.ViewModel.Commands.CoreSettings;
using Priteza.WP.ViewModel.Commands.TopStrip;

namespace Priteza.WP.ViewModel.Actions
{
    public class TopStripActions
    {
        private readonly UiCommandContext _context;
        /// <summary>
        /// Proxy through which every handler here runs its command; set once by the constructor.
        /// </summary>
        private readonly UiProxy _owner;

        public TopStripActions(UiProxy owner, UiCommandContext context)
        {
            _owner = owner;
            _context = context;
        }

        public void OnButtonFloorViewClick()
        {
            _owner.RunAndLog(new UFloorViewButtonClick());
        }

        public void OnButtonWallViewClick()
        {
            _owner.RunAndLog(new UWallViewButtonClick());
        }

        public void OnView3DButtonClick()
        {
            _owner.RunAndLog(new UView3DButtonClick());
        }

        public void OnLoadSettingsButtonClick()
        {
            _owner.RunAndLog(new ULoadSettings());
        }

        public void OnNewDocumentButtonClick()
        {
            _owner.RunAndLog(new UNewDocumentButtonClick());
        }

        public void OnSaveRoomButtonClick()
        {
            _owner.RunAndLog(new USaveRoomButtonClick());
        }

        public void OnOpenRoomButtonClick()
        {
            _owner.RunAndLog(new UOpenRoomButtonClick());
        }

        public void OnButtonRedoClicked()
        {
            _owner.RunAndLog(new URedoCommand());
        }

        public void OnButtonUndoClick()
        {
            _owner.RunAndLog(new UUndoCommand());
        }

        /// <summary>
        /// The settings object is handed to the command as given, at the moment of the click.
        /// </summary>
        public void OnSaveSettingsButtonClick(ChangableSettings settings)
        {
            _owner.RunAndLog(new USaveSettingsButtonClick(settings));
        }
    }
}
