namespace Alpha
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// Reads as a condition on a call chain, for example a selection lookup.
        /// </summary>
        public static bool IsNotNull(this object value)
        {
            return value != null;
        }
    }
}
