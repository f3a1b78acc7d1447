/*
 * Read-only view of the tile tab: whether the tiling input fields are enabled, and the tiling
 * angle. Both are read from the context's current UI state on each access, without caching.
 */
using GalmeRel.Measurements;

namespace Priteza.WP.ViewModel.Properties;

public class TileTabProperties
{
    private readonly UiCommandContext _context;

    public TileTabProperties(UiCommandContext context)
    {
        _context = context;
    }

    public bool TileInputFieldsState
    {
        get
        {
            return _context.UiState.RightPanel.TileTab.TilingInputFieldsEnabled;
        }
    }
    public Angle TilingAngleValue
    {
        get
        {
            return _context.UiState.RightPanel.TileTab.TilingAngle;
        }
    }
}
