/*
 * Forwards region-tab actions to the owner: starting rectangle or ellipse drawing, setting region
 * dimensions, bringing a region to the front, and centering it horizontally or vertically.
 */
using Priteza.WP.ViewModel.Commands.Region;
using GalmeRel.Measurements;

namespace Priteza.WP.ViewModel.Actions {
  public class RegionTabActions {
    private readonly UiCommandContext _context;
    private readonly UiProxy _owner;

    public RegionTabActions(UiProxy owner, UiCommandContext context) {
      _owner = owner;
      _context = context;
    }

    public void OnDrawRectangularRegionClick() {
      _owner.RunAndLog(new UDrawRectangularRegionButtonClick());
    }

    public void OnDrawEllipseRegionClick() {
      _owner.RunAndLog(new UDrawEllipseRegionButtonClick());
    }

    /// <summary>
    /// Width and height arrive as one Distance2, so both dimensions are set by one command.
    /// </summary>
    public void OnRegionWidthHeightChanged(Distance2 distance) {
      _owner.RunAndLog(new USetRegionDimensions(distance));
    }

    public void OnBringToFrontClick() {
      _owner.RunAndLog(new UBringRegionToFrontButtonClick());
    }

    /// <summary>
    /// Horizontal and vertical centering are separate commands, so centering on both axes takes two
    /// calls.
    /// </summary>
    public void OnCenterHorizontallyButtonClick() {
      _owner.RunAndLog(new UCenterRegionHorizontally());
    }

    public void OnCenterVerticallyButtonClick() {
      _owner.RunAndLog(new UCenterRegionVertically());
    }
  }
}
