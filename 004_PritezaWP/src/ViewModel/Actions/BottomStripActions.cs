/*
 * Forwards bottom-strip buttons and the field-of-view control to the owner, one new command per
 * call. These cover framing, zoom, the ruler, pan and free-movement tools, and six fixed
 * viewpoints.
 */
using Priteza.WP.ViewModel.Commands.BottomStrip;
using GalmeRel.Measurements;

namespace Priteza.WP.ViewModel.Actions {
  public class BottomStripActions {
    private readonly UiCommandContext _context;
    private readonly UiProxy _owner;

    public BottomStripActions(UiProxy owner, UiCommandContext context) {
      _owner = owner;
      _context = context;
    }

    /// <summary>
    /// animate defaults to true, so callers that omit it request the animated frame-all. The flag
    /// is passed unchanged into UFrameAllCommand.
    /// </summary>
    public void OnFrameAllButtonClick(bool animate = true) {
      _owner.RunAndLog(new UFrameAllCommand(animate));
    }

    /// <summary>
    /// The zoom commands take no arguments, so no step amount is chosen here.
    /// </summary>
    public void OnZoomInButtonClick() {
      _owner.RunAndLog(new UZoomInCommand());
    }

    public void OnZoomOutButtonClick() {
      _owner.RunAndLog(new UZoomOutCommand());
    }

    public void OnRulerButtonClick() {
      _owner.RunAndLog(new USetRulerTool());
    }

    public void OnFieldOfViewChanged(Angle angle) {
      _owner.RunAndLog(new USetFieldOfView(angle));
    }

    /// <summary>
    /// Each viewpoint button maps to its own parameterless command, not to one command with a
    /// direction value.
    /// </summary>
    public void OnTopViewpointButtonClick() {
      _owner.RunAndLog(new USetTopViewpoint());
    }

    public void OnFrontViewpointButtonClick() {
      _owner.RunAndLog(new USetFrontViewpoint());
    }

    public void OnCenterViewpointButtonClick() {
      _owner.RunAndLog(new USetCenterViewpoint());
    }

    public void OnRightViewpointButtonClick() {
      _owner.RunAndLog(new USetRightViewpoint());
    }

    public void OnLeftViewpointButtonClick() {
      _owner.RunAndLog(new USetLeftViewpoint());
    }

    public void OnBackViewpointButtonClick() {
      _owner.RunAndLog(new USetBackViewpoint());
    }

    public void OnNavigationViewButtonClick() {
      _owner.RunAndLog(new UNavigationViewButtonClick());
    }

    public void OnPanButtonClick() {
      _owner.RunAndLog(new USetPanTool());
    }

    public void OnFreeMovementButtonClick() {
      _owner.RunAndLog(new USetFreeMovement());
    }
  }
}
