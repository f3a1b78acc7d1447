/*
 * Gathers UI values that sit outside the right-panel tabs. Grid, snapping, help tips and the
 * active environment name come from the misc state, and free-movement button visibility comes from
 * the bottom strip. Each value is read live on every get.
 */
namespace Priteza.WP.ViewModel.Properties;

public class MiscProperties
{
    private readonly UiCommandContext _context;

    public MiscProperties(UiCommandContext context)
    {
        _context = context;
    }

    public bool GridState
    {
        get
        {
            return _context.UiState.Misc.GridState;
        }
    }
    public bool SnappingState
    {
        get
        {
            return _context.UiState.Misc.SnappingState;
        }
    }
    public bool FreeMovementButtonVisible
    {
        get
        {
            return _context.UiState.BottomStrip.FreePositionButtonVisible;
        }
    }

    /// <summary>
    /// This is the Z coordinate of the camera location in the active 3D view, so it reflects
    /// whichever view is active when it is read.
    /// </summary>
    public float CameraHight
    {
        get
        {
            return _context.UiState.ActiveView3D.Camera.Location.Z;
        }

    }

    public string ActiveEnvironment
    {
        get
        {
            return _context.UiState.Misc.Active3DEnvironment;
        }
    }

    public bool ShowHelpTips
    {
        get
        {
            return _context.UiState.Misc.ShowHelpTips;
        }
    }
}
