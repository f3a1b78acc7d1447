/*
 * Exposes one flag from the right panel's SaniTab state, whether its input fields are enabled. It
 * is read fresh on each access.
 */
namespace Priteza.WP.ViewModel.Properties;

public class RoomObjectTabProperties
{
    private readonly UiCommandContext _context;

    public RoomObjectTabProperties(UiCommandContext context)
    {
        _context = context;
    }

    public bool SaniInputsEnabled
    {
        get
        {
            return _context.UiState.RightPanel.SaniTab.SaniInputFieldsState;
        }
    }
}
