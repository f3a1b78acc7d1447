/*
 * Forwards the joint tab's inside and outside distance edits to the owner as one command, so both
 * values are sent together in a single call.
 */
using Priteza.WP.ViewModel.Commands.Joints;
using GalmeRel.Measurements;

namespace Priteza.WP.ViewModel.Actions {
  public class JointTabActions {
    private readonly UiCommandContext _context;
    private readonly UiProxy _owner;

    public JointTabActions(UiProxy owner, UiCommandContext context) {
      _owner = owner;
      _context = context;
    }

    public void OnTiledRegionInsideOutsideDistanceChanged(Distance insideDistance, Distance outsideDistance) {
      _owner.RunAndLog(new USetTilingInsideOutsideDistance(insideDistance, outsideDistance));
    }
  }
}
