namespace Alpha
{
    /// <summary>
    /// Key and value with writable fields, unlike System.Collections.Generic.KeyValuePair; files
    /// importing both namespaces must qualify the name.
    /// </summary>
    public struct KeyValuePair<TKey, TValue>
    {
        public TKey Key;
        public TValue Value;

        public KeyValuePair(TKey key, TValue value)
        {
            Key = key;
            Value = value;
        }

        public override string ToString()
        {
            return $"[{Key}, {Value}]";
        }
    }
}
