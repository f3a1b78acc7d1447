/*
 * Immutable record of one key press: the key, the active modifiers and the view the event was
 * aimed at.
 */
namespace Priteza.WP.Views.Input
{
    public sealed class KeyboardEvent
    {
        public readonly Key Key;
        public readonly Modifier Modifier;
        public readonly IView TargetView;

        public KeyboardEvent(Key key, Modifier modifier, IView targetView)
        {
            this.Key = key;
            this.Modifier = modifier;
            this.TargetView = targetView;
        }
    }
}
