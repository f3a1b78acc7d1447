/*
 * Converts keyboard events to and from JSON objects with "key" and "modifiers" fields.
 */
using Newtonsoft.Json.Linq;
using Priteza.WP.Views.Input;

namespace Priteza.WP.ViewModel.Commands.Input
{
    static class KeyboardEventSerializer
    {
        public static KeyboardEvent DeserializeKeyboardEvent(JObject keyboardEvent)
        {
            // The target view is not stored, so a deserialized event always has a null target
            // view.
            return new KeyboardEvent(keyboardEvent["key"].ToObject<Key>(),
                                     keyboardEvent["modifiers"].ToObject<Modifier>(), null);
        }

        public static JObject SerializeKeyboardEvent(KeyboardEvent e)
        {
            return new JObject {["key"] = new JValue(e.Key), ["modifiers"] = new JValue(e.Modifier)};
        }
    }
}
