namespace Priteza.WP.Views.Input
{
    /// <summary>
    /// A key together with the modifiers that must be held with it.
    /// </summary>
    public class Shortcut
    {
        private readonly Key _key;
        private readonly Modifier _modifier;

        public Shortcut(Key key, Modifier modifier = Modifier.None)
        {
            _key = key;
            _modifier = modifier;
        }

        /// <summary>
        /// The modifiers must match exactly, so Ctrl+Shift+Z is not Ctrl+Z.
        /// </summary>
        public bool Matches(KeyboardEvent e)
        {
            return e.Key == _key && e.Modifier == _modifier;
        }

        /// <summary>
        /// For held keys (camera movement): the key is down and at least this shortcut's modifiers
        /// are held; extra modifiers do not matter.
        /// </summary>
        public bool IsPressed(IUiAdapter uiAdapter)
        {
            return uiAdapter.KeyPressed(_key) && (uiAdapter.GetKeyModifier() & _modifier) == _modifier;
        }
    }
}
