/*
 * Read-only view of the material tab: the input-enabled flag plus the texture angle, size and
 * offset. Each is read from the context's current UI state whenever it is accessed, with no
 * caching or setters.
 */
using GalmeRel.Measurements;

namespace Priteza.WP.ViewModel.Properties;

public class MaterialTabProperties
{
    private readonly UiCommandContext _context;

    public MaterialTabProperties(UiCommandContext context)
    {
        _context = context;
    }

    public bool MaterialInputFieldsState
    {
        get
        {
            return _context.UiState.RightPanel.MaterialTab.MaterialInputFieldsEnabled;
        }
    }

    public Angle TexturingAngleValue
    {
        get
        {
            return _context.UiState.RightPanel.MaterialTab.TextureAngle;
        }
    }

    /// <summary>
    /// Size and offset are passed through from the material tab state as Distance2 values, with no
    /// conversion.
    /// </summary>
    public Distance2 TextureSize
    {
        get 
        {
            return _context.UiState.RightPanel.MaterialTab.TextureSize;
        }
    }

    public Distance2 TextureOffset
    {
        get
        {
            return _context.UiState.RightPanel.MaterialTab.TextureOffset;
        }
    }
}
