/*
 * Read-only view of the wall tab: the wall height, the enable flags for the length and thickness
 * inputs, and the orthogonal-mode flag. Each is read from the context's current UI state on every
 * access.
 */
using GalmeRel.Measurements;

namespace Priteza.WP.ViewModel.Properties;

public class WallTabProperties
{
    private readonly UiCommandContext _context;

    public WallTabProperties(UiCommandContext context)
    {
        _context = context;
    }

    public Distance WallHeight
    {
        get
        {
            return _context.UiState.RightPanel.WallTab.WallHeight;
        }
    }
    /// <summary>
    /// This property and WallOrthogonalModeState both return the wall tab's
    /// WallOrthogonalModeEnabled flag, so they always agree.
    /// </summary>
    public bool OrthoModeButtonState
    {
        get
        {
            return _context.UiState.RightPanel.WallTab.WallOrthogonalModeEnabled;
        }
    }
    public bool WallLengthInputState
    {
        get
        {
            return _context.UiState.RightPanel.WallTab.WallLengthInputEnabled;
        }
    }
    public bool WallThicknessInputState
    {
        get
        {
            return _context.UiState.RightPanel.WallTab.WallThicknessInputEnabled;
        }
    }
    public bool WallOrthogonalModeState
    {
        get
        {
            return _context.UiState.RightPanel.WallTab.WallOrthogonalModeEnabled;
        }
    }
}
