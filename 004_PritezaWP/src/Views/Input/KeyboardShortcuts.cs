namespace Priteza.WP.Views.Input
{
    /// <summary>
    /// The application's key bindings.
    /// </summary>
    public static class KeyboardShortcuts
    {
        public static readonly Shortcut Undo = new Shortcut(Key.Z, Modifier.Control);
        public static readonly Shortcut Redo = new Shortcut(Key.Y, Modifier.Control);
        public static readonly Shortcut Copy = new Shortcut(Key.C, Modifier.Control);
        public static readonly Shortcut Paste = new Shortcut(Key.V, Modifier.Control);
        public static readonly Shortcut DeleteSelection = new Shortcut(Key.Delete);
        public static readonly Shortcut FrameAll = new Shortcut(Key.F);

        // 3D camera movement, polled while the keys are held.
        public static readonly Shortcut Forward = new Shortcut(Key.W);
        public static readonly Shortcut Backward = new Shortcut(Key.S);
        public static readonly Shortcut StrafeLeft = new Shortcut(Key.A);
        public static readonly Shortcut StrafeRight = new Shortcut(Key.D);
        public static readonly Shortcut FlyUp = new Shortcut(Key.E);
        public static readonly Shortcut FlyDown = new Shortcut(Key.Q);
        public static readonly Shortcut UpArrow = new Shortcut(Key.Up);
        public static readonly Shortcut DownArrow = new Shortcut(Key.Down);
        public static readonly Shortcut LeftArrow = new Shortcut(Key.Left);
        public static readonly Shortcut RightArrow = new Shortcut(Key.Right);
    }
}
