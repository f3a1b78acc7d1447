/*
 * Keyboard shortcuts are mapped to the command manager's undo and redo. The two checks are
 * independent, and each runs only when the manager reports it can.
 */
using Priteza.WP.Commands;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views.Input;
using Priteza.WP.Views.TwoD.FloorView.Behaviors.Helpers;

namespace Priteza.WP.Views.TwoD.FloorView.Behaviors.Helpers
{
	public static class UndoRedoHelper
	{
		public static void ProcessUndoRedoKeyboardEvent(CommandsManager manager, KeyboardEvent e)
		{
			if (e.MatchesShortcut(KeyboardShortcuts.Undo) && manager.CanUndo)
			{
				manager.Undo();
			}
			if (e.MatchesShortcut(KeyboardShortcuts.Redo) && manager.CanRedo)
			{
				manager.Redo();
			}
		}
	}
}
