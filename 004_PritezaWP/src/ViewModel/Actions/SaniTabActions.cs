/*
 * Forwards sanitary-object tab actions to the owner: resetting size, moving, rotating and scaling
 * the room object, and adding a sanitary mural.
 */
using Priteza.WP.ViewModel.Commands.RightPanel.Sani;
using Priteza.WP.ViewModel.Commands.Sani;
using GalmeRel.Measurements;

namespace Priteza.WP.ViewModel.Actions {
  public class SaniTabActions {
    private readonly UiCommandContext _context;
    private readonly UiProxy _owner;

    public SaniTabActions(UiProxy owner, UiCommandContext context) {
      _owner = owner;
      _context = context;
    }

    /// <summary>
    /// The reset sends no size value, unlike the scale handler, which passes an explicit Distance3.
    /// </summary>
    public void OnResetSaniSizeButtonClick() {
      _owner.RunAndLog(new UResetSaniSizeButtonClick());
    }

    public void OnRoomObjectPositionChanged(Distance3 value) {
      _owner.RunAndLog(new USetRoomObjectLocation(value));
    }

    /// <summary>
    /// Rotation is a single Angle, while position and scale are Distance3 values.
    /// </summary>
    public void OnRoomObjectRotationChanged(Angle value) {
      _owner.RunAndLog(new USetRoomObjectRotation(value));
    }

    public void OnRoomObjectScaleChanged(Distance3 value) {
      _owner.RunAndLog(new USetRoomObjectScale(value));
    }

    public void OnAddSanitaryMuralButtonClick() {
      _owner.RunAndLog(new UAddSanitaryMuralButtonClick());
    }
  }
}
