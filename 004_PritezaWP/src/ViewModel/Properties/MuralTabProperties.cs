/*
 * Read-only view of the mural tab's enable flags for the position, scale and rotation inputs. Each
 * flag is taken from the context's current UI state on every read, and nothing is stored beyond
 * the context itself.
 */
namespace Priteza.WP.ViewModel.Properties;

public class MuralTabProperties
{
    private readonly UiCommandContext _context;
    public MuralTabProperties(UiCommandContext context)
    {
        _context = context;
    }

    public bool MuralPositionInputsState
    {
        get
        {
            return _context.UiState.RightPanel.MuralTab.MuralPositionInputEnabled;
        }
    }
    public bool MuralScaleInputsState
    {
        get
        {
            return _context.UiState.RightPanel.MuralTab.MuralScaleInputEnabled;
        }
    }
    public bool MuralRotationInputState
    {
        get
        {
            return _context.UiState.RightPanel.MuralTab.MuralRotationInputEnabled;
        }
    }
}
