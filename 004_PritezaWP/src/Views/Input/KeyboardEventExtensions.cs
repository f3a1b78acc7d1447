/*
 * Helpers for reading keyboard events: shortcut matching is handed to the Shortcut itself, and
 * TryGetNumber maps digit keys to their character.
 */
namespace Priteza.WP.Views.Input
{
    public static class KeyboardEventExtensions
    {
        public static bool MatchesShortcut(this KeyboardEvent e, Shortcut shortcut)
        {
            return shortcut.Matches(e);
        }

        public static bool TryGetNumber(this KeyboardEvent e, out char number)
        {
            // Top-row and numeric-keypad digits map to the same character, so D7 and NumPad7 both
            // yield '7'.
            switch (e.Key)
            {
                case Key.D0:
                case Key.NumPad0:
                    number = '0';
                    return true;
                case Key.D1:
                case Key.NumPad1:
                    number = '1';
                    return true;
                case Key.D2:
                case Key.NumPad2:
                    number = '2';
                    return true;
                case Key.D3:
                case Key.NumPad3:
                    number = '3';
                    return true;
                case Key.D4:
                case Key.NumPad4:
                    number = '4';
                    return true;
                case Key.D5:
                case Key.NumPad5:
                    number = '5';
                    return true;
                case Key.D6:
                case Key.NumPad6:
                    number = '6';
                    return true;
                case Key.D7:
                case Key.NumPad7:
                    number = '7';
                    return true;
                case Key.D8:
                case Key.NumPad8:
                    number = '8';
                    return true;
                case Key.D9:
                case Key.NumPad9:
                    number = '9';
                    return true;
            }

            // A non-digit key also sets number to '0', the same value the 0 keys produce, so
            // callers must test the return value rather than the character.
            number = '0';
            return false;
        }
    }
}
