namespace Alpha {
    /// <summary>
    /// The sender is typed as the tracked class itself, so listeners need no cast.
    /// </summary>
    public delegate void ChangeNotificationListener<T>( T sender ) where T : ITrackable<T>;

    /**
     * A generic interface for objects that need to support change tracking. This does not dictate what changes to track (or how)!
     **/
    public interface ITrackable<T> where T : ITrackable<T> {
        long Id {
            get;
        }

        event ChangeNotificationListener<T> Changed;
    }
}
