/*
 * Turns aperture-tab edits into UI commands. Each handler wraps its argument, or a fixed enum
 * value for the direction buttons, in a new command and passes it to the owner's RunAndLog.
 */
using Priteza.WP.Shared.DataModel.Apertures;
using Priteza.WP.ViewModel.Commands.Apertures;
using GalmeRel.Measurements;

namespace Priteza.WP.ViewModel.Actions {
  public class ApertureTabActions {
    private readonly UiCommandContext _context;
    private readonly UiProxy _owner;

    public ApertureTabActions(UiProxy owner, UiCommandContext context) {
      _owner = owner;
      _context = context;
    }

    public void OnApertureDistanceChanged(Distance distance) {
      _owner.RunAndLog(new USetApertureDistance(distance));
    }

    /// <summary>
    /// The Inside and Outside buttons share one command type and differ only in the
    /// OpeningDirections value. The hinge buttons follow the same pattern with
    /// HingesDirections.Left and Right.
    /// </summary>
    public void OnApertureOpeningDirectionInsideButtonClick() {
      _owner.RunAndLog(new USetApertureOpeningDirection(OpeningDirections.Inside));
    }

    public void OnApertureOpeningDirectionOutsideButtonClick() {
      _owner.RunAndLog(new USetApertureOpeningDirection(OpeningDirections.Outside));
    }

    public void OnApertureHingesDirectionLeftButtonClick() {
      _owner.RunAndLog(new USetApertureHingesDirection(HingesDirections.Left));
    }

    public void OnApertureHingesDirectionRightButtonClick() {
      _owner.RunAndLog(new USetApertureHingesDirection(HingesDirections.Right));
    }

    public void OnApertureMountingHeightChanged(Distance mHeight) {
      _owner.RunAndLog(new USetApertureMountingHeight(mHeight));
    }

    public void OnApertureMountingDepthChanged(Distance mDepth) {
      _owner.RunAndLog(new USetApertureMountingDepth(mDepth));
    }

    /// <summary>
    /// Width and height arrive together as one Distance2, so both are set by a single command.
    /// </summary>
    public void OnApertureWidthHeightChanged(Distance2 widthHeight) {
      _owner.RunAndLog(new USetApertureWidthHeight(widthHeight));
    }
  }
}
