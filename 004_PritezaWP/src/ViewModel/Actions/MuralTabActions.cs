/*
 * Sends mural transform edits to the owner: position and scale as Distance3 and rotation as a
 * single Angle, each in its own command.
 */
using Priteza.WP.ViewModel.Commands.Murals;
using GalmeRel.Measurements;

namespace Priteza.WP.ViewModel.Actions {
  public class MuralTabActions {
    private readonly UiCommandContext _context;
    private readonly UiProxy _owner;

    public MuralTabActions(UiProxy owner, UiCommandContext context) {
      _owner = owner;
      _context = context;
    }

    public void OnMuralPositionChanged(Distance3 value) {
      _owner.RunAndLog(new USetMuralLocation(value));
    }

    /// <summary>
    /// Rotation is one Angle, not per-axis values as for position and scale.
    /// </summary>
    public void OnMuralRotationChanged(Angle value) {
      _owner.RunAndLog(new USetMuralRotation(value));
    }

    public void OnMuralScaleChanged(Distance3 value) {
      _owner.RunAndLog(new USetMuralScale(value));
    }
  }
}
