/*
 * Translates between Unity's KeyCode and EventModifiers and the core input Key and Modifier types.
 * A hand-written table maps KeyCode to Key, and the static constructor derives the reverse table
 * from it, so editing the table changes both directions. Lookups of unknown keys log a warning and
 * fall back to F15 instead of failing. Modifier flags are combined bit by bit in GetModifier, and
 * IsModifierKey lets callers tell bare modifier presses apart from other keys.
 */
using Priteza.WP.Utils.Logging;
using System;
using UnityEngine;
using Priteza.WP.Views.Input;

namespace FrontEnd.UnityGL.Interaction.Core
{
    public static class UKeyboardShortcuts
    {
        /// <summary>
        /// Reverse of Keys, filled once by the static constructor; it holds one KeyCode per Key.
        /// </summary>
        private static readonly System.Collections.Generic.Dictionary<Key, KeyCode> KeyCodes = new System.Collections.Generic.Dictionary<Key, KeyCode>();

        /// <summary>
        /// KeyCode to core Key; a code absent here makes GetCoreKey warn and return F15. Exclaim
        /// and Alpha1 both map to Number1, so the reverse table keeps only one of them.
        /// </summary>
        private static readonly System.Collections.Generic.Dictionary<KeyCode, Key> Keys = new System.Collections.Generic.Dictionary<KeyCode, Key>
        {
            { KeyCode.None, Key.Unknown },
            { KeyCode.Backspace, Key.BackSpace },
            { KeyCode.Tab, Key.Tab },
            { KeyCode.Clear, Key.Clear },
            { KeyCode.Return, Key.Return },
            { KeyCode.Pause, Key.Pause },
            { KeyCode.Escape, Key.Escape },
            { KeyCode.Space, Key.Space },
            { KeyCode.Exclaim, Key.Number1 },
            { KeyCode.A, Key.A },
            { KeyCode.B, Key.B },
            { KeyCode.C, Key.C },
            { KeyCode.D, Key.D },
            { KeyCode.E, Key.E },
            { KeyCode.F, Key.F },
            { KeyCode.G, Key.G },
            { KeyCode.H, Key.H },
            { KeyCode.I, Key.I },
            { KeyCode.J, Key.J },
            { KeyCode.K, Key.K },
            { KeyCode.L, Key.L },
            { KeyCode.M, Key.M },
            { KeyCode.N, Key.N },
            { KeyCode.O, Key.O },
            { KeyCode.P, Key.P },
            { KeyCode.Q, Key.Q },
            { KeyCode.R, Key.R },
            { KeyCode.S, Key.S },
            { KeyCode.T, Key.T },
            { KeyCode.U, Key.U },
            { KeyCode.V, Key.V },
            { KeyCode.W, Key.W },
            { KeyCode.X, Key.X },
            { KeyCode.Y, Key.Y },
            { KeyCode.Z, Key.Z },
            { KeyCode.Delete, Key.Delete },
            { KeyCode.Keypad0, Key.NumPad0 },
            { KeyCode.Keypad1, Key.NumPad1 },
            { KeyCode.Keypad2, Key.NumPad2 },
            { KeyCode.Keypad3, Key.NumPad3 },
            { KeyCode.Keypad4, Key.NumPad4 },
            { KeyCode.Keypad5, Key.NumPad5 },
            { KeyCode.Keypad6, Key.NumPad6 },
            { KeyCode.Keypad7, Key.NumPad7 },
            { KeyCode.Keypad8, Key.NumPad8 },
            { KeyCode.Keypad9, Key.NumPad9 },
            { KeyCode.KeypadPeriod, Key.NumPad_Decimal },
            { KeyCode.UpArrow, Key.Up },
            { KeyCode.RightArrow, Key.Right },
            { KeyCode.DownArrow, Key.Down },
            { KeyCode.LeftArrow, Key.Left },
            { KeyCode.Insert, Key.Insert },
            { KeyCode.Home, Key.Home },
            { KeyCode.End, Key.End },
            { KeyCode.PageUp, Key.PageUp },
            { KeyCode.PageDown, Key.PageDown },
            { KeyCode.F1, Key.F1 },
            { KeyCode.F2, Key.F2 },
            { KeyCode.F3, Key.F3 },
            { KeyCode.F4, Key.F4 },
            { KeyCode.F5, Key.F5 },
            { KeyCode.F6, Key.F6 },
            { KeyCode.F7, Key.F7 },
            { KeyCode.F8, Key.F8 },
            { KeyCode.F9, Key.F9 },
            { KeyCode.F10, Key.F10 },
            { KeyCode.F11, Key.F11 },
            { KeyCode.F12, Key.F12 },
            { KeyCode.F13, Key.F13 },
            { KeyCode.F14, Key.F14 },
            { KeyCode.F15, Key.F15 },
            { KeyCode.Numlock, Key.NumLock },
            { KeyCode.CapsLock, Key.CapsLock },
            { KeyCode.RightShift, Key.RightShift },
            { KeyCode.LeftShift, Key.LeftShift },
            { KeyCode.RightControl, Key.RightCtrl },
            { KeyCode.LeftControl, Key.LeftCtrl },
            { KeyCode.RightAlt, Key.RightAlt },
            { KeyCode.LeftAlt, Key.LeftAlt },
            { KeyCode.LeftWindows, Key.LeftSuper },
            { KeyCode.RightWindows, Key.RightWindows },
            { KeyCode.Comma, Key.Comma },
            { KeyCode.Period, Key.Period },
            { KeyCode.Alpha0, Key.Number0 },
            { KeyCode.Alpha1, Key.Number1 },
            { KeyCode.Alpha2, Key.Number2 },
            { KeyCode.Alpha3, Key.Number3 },
            { KeyCode.Alpha4, Key.Number4 },
            { KeyCode.Alpha5, Key.Number5 },
            { KeyCode.Alpha6, Key.Number6 },
            { KeyCode.Alpha7, Key.Number7 },
            { KeyCode.Alpha8, Key.Number8 },
            { KeyCode.Alpha9, Key.Number9 },
        };

        /// <summary>
        /// Single-flag lookup table: a combined value such as Shift|Control is not a key here, so
        /// combinations have to go through GetModifier.
        /// </summary>
        public static readonly System.Collections.Generic.Dictionary<EventModifiers, Modifier> Modifiers = new System.Collections.Generic.Dictionary<EventModifiers, Modifier>
        {
            { EventModifiers.None, Modifier.None },
            { EventModifiers.Shift, Modifier.Shift },
            { EventModifiers.Control, Modifier.Control },
            { EventModifiers.Alt, Modifier.Alt },
            { EventModifiers.Command, Modifier.Windows },
            { EventModifiers.FunctionKey, Modifier.Control },
        };

        static UKeyboardShortcuts()
        {
            foreach (System.Collections.Generic.KeyValuePair<KeyCode, Key> pair in Keys)
            {
                // When several KeyCodes share a Key, the first pair met during enumeration wins
                // and later ones are skipped rather than throwing on a duplicate Add.
                if (!KeyCodes.ContainsKey(pair.Value))
                {
                    KeyCodes.Add(pair.Value, pair.Key);
                }
            }
        }

        public static Key GetCoreKey(KeyCode code)
        {
            if (Keys.ContainsKey(code))
            {
                return Keys[code];
            }

            ViLogger.Warn("Key code " + code + " was not found in binding list!");
            // F15 is also the real mapping of KeyCode.F15, so callers cannot tell a missing
            // binding from that key by the result alone.
            return Key.F15;
        }

        public static KeyCode GetFrontendKey(Key code)
        {
            if (KeyCodes.ContainsKey(code))
            {
                return KeyCodes[code];
            }

            ViLogger.Warn("Key code " + code + " was not found in reverse binding list!");
            // Reached by any Key that appears nowhere in the Keys table; a Key shared by several
            // KeyCodes returns only the kept one, e.g. Number1 gives back just one of Alpha1 and
            // Exclaim.
            return KeyCode.F15;
        }

        /// <summary>
        /// Combines every set Unity modifier flag into one Modifier; FunctionKey, which marks the
        /// key itself, and flags without a case are ignored.
        /// </summary>
        public static Modifier GetModifier(EventModifiers unityModifiers)
        {
            Modifier modifier = Modifier.None;
            // Walks every defined flag instead of switching on the whole value, so all held
            // modifiers are picked up; for Shift|Control|FunctionKey, as with Ctrl+Shift+F5, the
            // result is Shift|Control.
            Array modifiers = Enum.GetValues(typeof(EventModifiers));
            foreach (EventModifiers unityModifier in modifiers)
            {
                // EventModifiers.None is zero, so this test passes for it on every call, but no
                // case handles it and it adds nothing.
                if ((unityModifiers & unityModifier) == unityModifier)
                {
                    switch (unityModifier)
                    {
                        case EventModifiers.Control:
                            modifier &= ~Modifier.None;
                            modifier |= Modifier.Control;
                            break;
                        case EventModifiers.Shift:
                            modifier &= ~Modifier.None;
                            modifier |= Modifier.Shift;
                            break;
                        case EventModifiers.Alt:
                            modifier &= ~Modifier.None;
                            modifier |= Modifier.Alt;
                            break;
                        case EventModifiers.Command:
                            modifier &= ~Modifier.None;
                            modifier |= Modifier.Windows;
                            break;
                        case EventModifiers.FunctionKey:
                            // Unity sets it for arrows and F-keys; no modifier is held.
                            break;
                    }
                }
            }

            return modifier;
        }

        /// <summary>
        /// True only for the eight left and right Shift, Control, Alt and Windows codes; every
        /// other key, CapsLock included, returns false.
        /// </summary>
        public static bool IsModifierKey(KeyCode k)
        {
            switch (k)
            {
                case KeyCode.RightShift:
                case KeyCode.LeftShift:
                case KeyCode.RightControl:
                case KeyCode.LeftControl:
                case KeyCode.RightAlt:
                case KeyCode.LeftAlt:
                case KeyCode.LeftWindows:
                case KeyCode.RightWindows:
                    return true;
                default:
                    return false;
            }
        }
    }
}
