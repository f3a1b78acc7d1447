/*
 * Forwards a key release to the target view's input listener after recording the modifiers still
 * held, and serializes its event through KeyboardEventSerializer. Unlike key down, it checks no
 * shortcuts.
 */
using Newtonsoft.Json.Linq;
using Priteza.WP.Views.Input;

namespace Priteza.WP.ViewModel.Commands.Input
{
    class UKeyboardKeyUpCommand : InteractionCommand
    {
        private KeyboardEvent _event;

        public UKeyboardKeyUpCommand(KeyboardEvent e)
        {
            _event = e;
        }

        public UKeyboardKeyUpCommand()
        {
        }

        public override void Run(UiCommandContext context)
        {
            // Set before forwarding, so the listener sees the modifier state after the release.
            context.UiState.HeldModifiers = _event.Modifier;
            context.GetInputEventsListener(_event.TargetView).OnKeyUp(_event);
        }

        protected override void Init(JObject dataObject)
        {
            _event = KeyboardEventSerializer.DeserializeKeyboardEvent(dataObject);
        }

        protected override JObject SerializeData()
        {
            return KeyboardEventSerializer.SerializeKeyboardEvent(_event);
        }
    }
}
