/*
 * Handles left-panel tab clicks. Each method reads the active tab from the UI state in the context
 * and sends its tab command only when that tab is not already active. Clicking the current tab
 * therefore does nothing.
 */
using Priteza.WP.ViewModel.Commands.LeftPanel;

namespace Priteza.WP.ViewModel.Actions {
  public class LeftPanelActions {
    private readonly UiCommandContext _context;
    private readonly UiProxy _owner;

    public LeftPanelActions(UiProxy owner, UiCommandContext context) {
      _owner = owner;
      _context = context;
    }

    /// <summary>
    /// Because of this guard, repeat clicks on the active tab never reach RunAndLog.
    /// </summary>
    public void OnApertureTabClick() {
      if (_context.UiState.LeftPanel.ActiveTab != UiState.Tab.Aperture) {
        _owner.RunAndLog(new UApertureTabClick());
      }
    }

    public void OnSaniTabClick() {
      if (_context.UiState.LeftPanel.ActiveTab != UiState.Tab.Sani) {
        _owner.RunAndLog(new USaniTabClick());
      }
    }

    public void OnWallMuralTabClick() {
      if (_context.UiState.LeftPanel.ActiveTab != UiState.Tab.WallMural) {
        _owner.RunAndLog(new UWallMuralTabClick());
      }
    }

    public void OnRegionTabClick() {
      if (_context.UiState.LeftPanel.ActiveTab != UiState.Tab.Region) {
        _owner.RunAndLog(new URegionTabClick());
      }
    }

    public void OnTileTabClick() {
      if (_context.UiState.LeftPanel.ActiveTab != UiState.Tab.Tile) {
        _owner.RunAndLog(new UTileTabClick());
      }
    }

    /// <summary>
    /// Each guard compares against its own UiState.Tab value. A new tab needs both a Tab value and
    /// a check like these.
    /// </summary>
    public void OnJointTabClick() {
      if (_context.UiState.LeftPanel.ActiveTab != UiState.Tab.Joint) {
        _owner.RunAndLog(new UJointsTabClick());
      }
    }

    public void OnMaterialTabClick() {
      if (_context.UiState.LeftPanel.ActiveTab != UiState.Tab.Material) {
        _owner.RunAndLog(new UMaterialTabClick());
      }
    }
  }
}
