namespace Alpha
{
    /// <summary>
    /// Operations on weak events that do not depend on the delegate type.
    /// </summary>
    public static class WeakEvent
    {
        /// <summary>
        /// Ends every subscription made with the handle, on all events; the handle can be used
        /// for new subscriptions afterwards.
        /// </summary>
        public static void UnsubscribeAll(WeakEventHandle handle)
        {
            handle.UnsubscribeAll();
        }
    }
}
