namespace Priteza.WP.Views.Input
{
    /// <summary>
    /// Keyboard keys as the core sees them; the front end maps its own key codes onto these.
    /// Names that mean the same key (Back and BackSpace, Enter and Return, D1 and Number1, ...) are
    /// aliases with the same value.
    /// </summary>
    public enum Key
    {
        Unknown = 0,

        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,

        /// <summary>The digit keys of the top row.</summary>
        D0, D1, D2, D3, D4, D5, D6, D7, D8, D9,

        NumPad0, NumPad1, NumPad2, NumPad3, NumPad4, NumPad5, NumPad6, NumPad7, NumPad8, NumPad9,

        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,

        BackSpace,
        Tab,
        Clear,
        Return,
        Pause,
        Escape,
        Space,
        Comma,
        Period,

        /// <summary>The '/' key of the main block.</summary>
        Oem2,

        /// <summary>The numeric pad's decimal separator.</summary>
        NumPad_Decimal,

        /// <summary>The numeric pad's '/'.</summary>
        Divide,

        Up,
        Down,
        Left,
        Right,
        Insert,
        Delete,
        Home,
        End,
        PageUp,
        PageDown,
        NumLock,
        CapsLock,

        LeftShift,
        RightShift,
        LeftCtrl,
        RightCtrl,
        LeftAlt,
        RightAlt,
        LeftSuper,
        RightWindows,

        Number0 = D0,
        Number1 = D1,
        Number2 = D2,
        Number3 = D3,
        Number4 = D4,
        Number5 = D5,
        Number6 = D6,
        Number7 = D7,
        Number8 = D8,
        Number9 = D9,
        Back = BackSpace,
        Enter = Return,
        OemComma = Comma,
        OemPeriod = Period,
        Decimal = NumPad_Decimal
    }
}
