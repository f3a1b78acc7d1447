/*
 * Groups the right panel's action handlers. The constructor builds one handler object per tab, all
 * sharing the same owner and context, and exposes them as readonly fields; copy and paste are
 * handled directly here.
 */
using Priteza.WP.ViewModel.Commands.TopStrip;

namespace Priteza.WP.ViewModel.Actions {
  public class RightPanelActions {
    private readonly UiCommandContext _context;
    private readonly UiProxy _owner;
    /// <summary>
    /// These fields are set once in the constructor and are readonly, so callers may keep the
    /// references.
    /// </summary>
    public readonly ApertureTabActions ApertureTab;
    public readonly MuralTabActions MuralTab;
    public readonly SaniTabActions SaniTab;
    public readonly TileTabActions TileTab;
    public readonly WallTabActions WallTab;
    public readonly RoofBevelActions RoofBevelTab;

    public readonly RegionTabActions RegionTab;
    public readonly JointTabActions JointTab;
    public readonly MaterialTabActions MaterialTab;

    /// <summary>
    /// Construction order does not matter, because each tab handler's constructor only stores owner
    /// and context.
    /// </summary>
    public RightPanelActions(UiProxy owner, UiCommandContext context) {
      _owner = owner;
      _context = context;

      ApertureTab = new ApertureTabActions(owner, context);
      MuralTab = new MuralTabActions(owner, context);
      WallTab = new WallTabActions(owner, context);
      SaniTab = new SaniTabActions(owner, context);
      TileTab = new TileTabActions(owner, context);

      RegionTab = new RegionTabActions(owner, context);
      JointTab = new JointTabActions(owner, context);
      MaterialTab = new MaterialTabActions(owner, context);
      RoofBevelTab = new RoofBevelActions(owner, context);
    }

    /// <summary>
    /// Copy and paste send parameterless commands through the same owner as the tab handlers.
    /// </summary>
    public void OnCopyButtonClick() {
      _owner.RunAndLog(new UCopyButtonClick());
    }

    public void OnPasteButtonClick() {
      _owner.RunAndLog(new UPasteButtonClick());
    }
  }
}
