/*
 * Exposes the aperture tab's input-enabled flags as read-only properties. Each getter reads the
 * flag from the context's current UI state when it is called. Nothing is cached and nothing can be
 * set.
 */
namespace Priteza.WP.ViewModel.Properties;

public class ApertureTabProperties
{
    /// <summary>
    /// Every getter below goes from this context to the current aperture tab state. The constructor
    /// stores it without any check, so a problem with the context shows up only when a property is
    /// first read.
    /// </summary>
    private readonly UiCommandContext _context;

    public ApertureTabProperties(UiCommandContext context)
    {
        _context = context;
    }

    public bool ApertureWidthHeightInputState
    {
        get
        {
            return _context.UiState.RightPanel.ApertureTab.ApertureWidthHeightInputEnabled;
        }
    }

    public bool ApertureMountingHeightInputState
    {
        get
        {
            return _context.UiState.RightPanel.ApertureTab.ApertureMountingHeightInputEnabled;
        }
    }

    public bool ApertureDistanceInputEnabled
    {
        get
        {
            return _context.UiState.RightPanel.ApertureTab.ApertureDistanceInputEnabled;
        }
    }

    public bool ApertureOpeningDirectionInputEnabled
    {
        get
        {
            return _context.UiState.RightPanel.ApertureTab.ApertureOpeningDirectionInputEnabled;
        }
    }

    public bool ApertureHingesDirectionInputEnabled
    {
        get
        {
            return _context.UiState.RightPanel.ApertureTab.ApertureOpeningDirectionInputEnabled;
        }
    }

    public bool AperturMountingDepthInputState
    {
        get
        {
            return _context.UiState.RightPanel.ApertureTab.ApertureMountingDepthInputEnabled;
        }
    }
}
