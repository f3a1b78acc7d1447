/*
 * Read-only view of the joint tab: whether its input fields are enabled, and the inside and
 * outside joint distances. Each value is fetched from the context's current UI state on every
 * read.
 */
using GalmeRel.Measurements;

namespace Priteza.WP.ViewModel.Properties;

public class JointTabProperties
{
    private readonly UiCommandContext _context;
    public JointTabProperties(UiCommandContext context)
    {
        _context = context;
    }

    public bool JointInputFieldsState
    {
        get
        {
            return _context.UiState.RightPanel.JointTab.JointInputFieldsEnabled;
        }
    }

    /// <summary>
    /// The distances are returned as the joint tab stores them, with no unit conversion here.
    /// </summary>
    public Distance JointInsideDistance
    {
        get
        {
            return _context.UiState.RightPanel.JointTab.TilingInsideDistance;
        }
    }

    public Distance JointOutsideDistance
    {
        get
        {
            return _context.UiState.RightPanel.JointTab.TilingOutsideDistance;
        }
    }
}
