/*
 * Forwards roof bevel edits (depth, mounting height and angle) to the owner, one command per
 * changed value.
 */
using Priteza.WP.ViewModel.Commands.RoofBevels;
using GalmeRel.Measurements;

namespace Priteza.WP.ViewModel.Actions {
  public class RoofBevelActions {
    private readonly UiCommandContext _context;
    private readonly UiProxy _owner;

    public RoofBevelActions(UiProxy owner, UiCommandContext context) {
      _owner = owner;
      _context = context;
    }

    /// <summary>
    /// Unlike the other action classes, these handlers have no On prefix, so bind them by these
    /// exact names.
    /// </summary>
    public void DepthChanged(Distance value) {
      _owner.RunAndLog(new USetRoofBevelDepth(value));
    }

    public void MountingHeightChanged(Distance value) {
      _owner.RunAndLog(new USetRoofBevelMountingHeight(value));
    }

    public void AngleChanged(Angle value) {
      _owner.RunAndLog(new USetRoofBevelAngle(value));
    }
  }
}
