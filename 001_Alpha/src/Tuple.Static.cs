namespace Alpha
{
    /// <summary>
    /// Factory for Tuple&lt;T1, T2&gt; that lets the type arguments be inferred.
    /// </summary>
    public static class Tuple
    {
        public static Tuple<T1, T2> Create<T1, T2>(T1 item1, T2 item2)
        {
            return new Tuple<T1, T2>(item1, item2);
        }
    }
}
