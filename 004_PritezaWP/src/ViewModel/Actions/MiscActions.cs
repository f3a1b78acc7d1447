/*
 * Forwards app-wide actions to the owner as commands: room setup, deletion, centering the
 * selection, resetting help tips, loading settings, confirming apply-to-all-walls, stepping
 * through items, and exit.
 */
using Priteza.WP.ViewModel.Commands.Input;
using Priteza.WP.ViewModel.Commands.RoomOperations;
using Priteza.WP.ViewModel.Commands.Shared;

namespace Priteza.WP.ViewModel.Actions {
  /// <summary>
  /// These actions are not associated to any particular tab or place in the UI.
  /// </summary>
  public class MiscActions {
    private readonly UiCommandContext _context;
    private readonly UiProxy _owner;

    public MiscActions(UiProxy owner, UiCommandContext context) {
      _owner = owner;
      _context = context;
    }

    public void CreateDefaultRoom() {
      _owner.RunAndLog(new USetDefaultRoom());
    }

    public void OnDeleteButtonClick() {
      _owner.RunAndLog(new UDeleteButtonClick());
    }

    public void OnCenterSelectionButtonClick() {
      _owner.RunAndLog(new UCenterSelectionCommand());
    }

    public void OnResetInToolTipsButtonClick() {
      _owner.RunAndLog(new Commands.HelpUI.UResetInToolHelpTips());
    }

    /// <summary>
    /// countryCode and defaultLanguage are passed through unchecked into ULoadSettings.
    /// </summary>
    public void LoadSettings(string countryCode, string defaultLanguage) {
      _owner.RunAndLog(new Commands.CoreSettings.ULoadSettings(countryCode, defaultLanguage));
    }

    /// <summary>
    /// Bound to the Yes answer of the apply-to-all-walls prompt; it sends UApplyToAllWalls from the
    /// TopStrip commands.
    /// </summary>
    public void ApplyToAllWallsYesButtonClick() {
      _owner.RunAndLog(new Commands.TopStrip.UApplyToAllWalls());
    }

    /// <summary>
    /// Next and previous send separate parameterless commands; which list they step through is not
    /// chosen here.
    /// </summary>
    public void OnNextItemButtonClick() {
      _owner.RunAndLog(new UNextItemButtonClick());
    }

    public void OnPreviousItemButtonClick() {
      _owner.RunAndLog(new UPreviousItemButtonClick());
    }

    public void OnExitEventTriggered() {
      _owner.RunAndLog(new UExitEventTriggered());
    }
  }
}
