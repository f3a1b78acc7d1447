/*
 * Read-only view of the region tab: whether the operation buttons and the area, height and width
 * inputs are enabled, and the current width, height and area values. Every getter reads the
 * context's UI state afresh, so callers see whatever the state holds at the moment of the read.
 */
using GalmeRel.Measurements;

namespace Priteza.WP.ViewModel.Properties;

public class RegionTabProperties
{
    private readonly UiCommandContext _context;
    public RegionTabProperties(UiCommandContext context)
    {
        _context = context;
    }
    public bool RegionOperationsButtonsState
    {
        get
        {
            return _context.UiState.RightPanel.RegionTab.RegionOperationsButtonsEnabled;
        }
    }
    public bool AreaInputState
    {
        get
        {
            return _context.UiState.RightPanel.RegionTab.AreaInputEnabled;
        }
    }
    public bool HeightInputState
    {
        get
        {
            return _context.UiState.RightPanel.RegionTab.HeightInputEnabled;
        }
    }
    public bool WidthInputState
    {
        get
        {
            return _context.UiState.RightPanel.RegionTab.WidthInputEnabled;
        }
    }
    /// <summary>
    /// Width, height and area are passed through unchanged as the Distance values stored in the
    /// region tab.
    /// </summary>
    public Distance WidthValue
    {
        get
        {
            return _context.UiState.RightPanel.RegionTab.WidthValue;
        }
    }
    public Distance HeightValue
    {
        get
        {
            return _context.UiState.RightPanel.RegionTab.HeightValue;
        }
    }
    public Distance AreaValue
    {
        get
        {
            return _context.UiState.RightPanel.RegionTab.AreaValue;
        }
    }

}
