using GalmeRel;

namespace Priteza.WP.Drawing.Shapes
{
    /// <summary>
    ///     Provides an external interface of a change notifier object.
    /// </summary>
    public interface IChangeNotifier
    {
        /// <summary>
        /// A settable delegate rather than an event, so assigning it replaces any previous
        /// listener.
        /// </summary>
        ChangeNotificationListener Changed
        {
            get; set;
        }
    }

    /// <summary>
    ///     A handler that can accept notifications from a change notifier object.
    /// </summary>
    /// <param name="sender">The sender of the notification.</param>
    public delegate void ChangeNotificationListener(IChangeNotifier sender);

    /// <summary>
    /// Kind of change reported for an item.
    /// </summary>
    public enum ChangeType
    {
        None,

        Added,

        Updated,

        Removed
    }
}
