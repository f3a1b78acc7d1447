namespace Alpha
{
    /// <summary>
    /// An element paired with its zero-based position in the sequence it came from; made by
    /// WithIndices.
    /// </summary>
    public struct IndexedItem<T>
    {
        public int Index;
        public T Item;

        public IndexedItem(int index, T item)
        {
            Index = index;
            Item = item;
        }
    }
}
