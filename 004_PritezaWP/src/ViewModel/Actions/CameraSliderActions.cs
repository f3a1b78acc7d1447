/*
 * Sends camera height changes to the owner: an absolute value from the slider, or a relative
 * change of +1 or -1 from the step buttons.
 */
using Priteza.WP.ViewModel.Commands.HightSlider;

namespace Priteza.WP.ViewModel.Actions {
  public class CameraSliderActions {
    private readonly UiCommandContext _context;
    private readonly UiProxy _owner;

    public CameraSliderActions(UiProxy owner, UiCommandContext context) {
      _owner = owner;
      _context = context;
    }

    public void SetCameraHight(float value) {
      _owner.RunAndLog(new USetCameraHight(value));
    }

    /// <summary>
    /// Both step buttons use UChangeCameraHight; only the sign of the amount differs.
    /// </summary>
    public void IncreaseCameraHight() {
      _owner.RunAndLog(new UChangeCameraHight(1));
    }

    public void DecreaseCameraHight() {
      _owner.RunAndLog(new UChangeCameraHight(-1));
    }
  }
}
