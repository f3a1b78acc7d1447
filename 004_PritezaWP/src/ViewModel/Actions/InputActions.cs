/*
 * Relays raw keyboard, mouse and touch events from the view layer to the owner. It wraps each
 * event in a command named for its kind, so every input goes through the same RunAndLog path as
 * button actions.
 */
using Priteza.WP.ViewModel.Commands.Input;
using Priteza.WP.Views.Input;

namespace Priteza.WP.ViewModel.Actions {
  public class InputActions {
    private readonly UiCommandContext _context;
    private readonly UiProxy _owner;

    public InputActions(UiProxy owner, UiCommandContext context) {
      _owner = owner;
      _context = context;
    }

    /// <summary>
    /// The event object is passed on unchanged. Key down and key up are separate commands, so
    /// presses and releases reach the owner as distinct calls.
    /// </summary>
    public void OnKeyDown(KeyboardEvent e) {
      _owner.RunAndLog(new UKeyboardKeyDownCommand(e));
    }

    public void OnKeyUp(KeyboardEvent e) {
      _owner.RunAndLog(new UKeyboardKeyUpCommand(e));
    }

    public void OnMouseDown(FrontendMouseEvent e) {
      _owner.RunAndLog(new UMouseDownCommand(e));
    }

    public void OnMouseMove(FrontendMouseEvent e) {
      _owner.RunAndLog(new UMouseMoveCommand(e));
    }

    public void OnMouseScroll(FrontendMouseEvent e) {
      _owner.RunAndLog(new UMouseScrollCommand(e));
    }

    public void OnMouseUp(FrontendMouseEvent e) {
      _owner.RunAndLog(new UMouseUpCommand(e));
    }

    /// <summary>
    /// Touch gestures arrive already classified as tap, double tap, one-, two- or three-finger
    /// drag, or pinch. This class only picks the matching command type.
    /// </summary>
    public void OnTap(TouchEvent e) {
      _owner.RunAndLog(new UTapCommand(e));
    }

    public void OnDrag(TouchEvent e) {
      _owner.RunAndLog(new UDragCommand(e));
    }

    public void OnDrag2Fingers(TouchEvent e) {
      _owner.RunAndLog(new UDrag2FingersCommand(e));
    }

    public void OnDrag3Fingers(TouchEvent e) {
      _owner.RunAndLog(new UDrag3FingersCommand(e));
    }

    public void OnDoubleTap(TouchEvent e) {
      _owner.RunAndLog(new UDoubleTapCommand(e));
    }

    public void OnPinch(TouchEvent e) {
      _owner.RunAndLog(new UPinchCommand(e));
    }
  }
}
