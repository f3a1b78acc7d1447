namespace Alpha
{
    /// <summary>
    /// Matches values of TBase that are of type T (derived types included) and hands them out
    /// already cast.
    /// </summary>
    public class TypeMatcher<TBase, T>
    {
        public TypeMatcher()
        {
        }

        /// <summary>
        /// A null value never matches.
        /// </summary>
        public bool TryMatch(TBase value, out T item)
        {
            if (value is T matched)
            {
                item = matched;
                return true;
            }

            item = default(T);
            return false;
        }
    }
}
