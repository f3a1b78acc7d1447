/*
 * Forwards tiling edits for a tiled region to the owner: the tiling angle, the chosen key point,
 * and stepping the key point by a given distance.
 */
using Priteza.WP.ViewModel.Commands.Tiles;
using Priteza.WP.Shared;
using GalmeRel.Measurements;

namespace Priteza.WP.ViewModel.Actions {
  public class TileTabActions {
    private readonly UiCommandContext _context;
    private readonly UiProxy _owner;

    public TileTabActions(UiProxy owner, UiCommandContext context) {
      _owner = owner;
      _context = context;
    }

    public void OnTiledRegionAngleChanged(Angle angle) {
      _owner.RunAndLog(new USetTilingAngle(angle));
    }

    public void OnTiledRegionKeyPointClick(KeyPoint point) {
      _owner.RunAndLog(new USetTilingKeyPoint(point));
    }

    /// <summary>
    /// Each direction has its own command, and step is passed as given, so the caller chooses the
    /// amount.
    /// </summary>
    public void OnTiledRegionUpStepButtonClick(Distance step) {
      _owner.RunAndLog(new UStepTilingKeyPointUp(step));
    }

    public void OnTiledRegionDownStepButtonClick(Distance step) {
      _owner.RunAndLog(new UStepTilingKeyPointDown(step));
    }

    public void OnTiledRegionLeftStepButtonClick(Distance step) {
      _owner.RunAndLog(new UStepTilingKeyPointLeft(step));
    }

    public void OnTiledRegionRightStepButtonClick(Distance step) {
      _owner.RunAndLog(new UStepTilingKeyPointRight(step));
    }
  }
}
