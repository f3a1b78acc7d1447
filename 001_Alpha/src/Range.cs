namespace Alpha
{
    /// <summary>
    /// A pair of bounds. Nothing keeps Min below Max: callers may build a reversed range on
    /// purpose.
    /// </summary>
    public struct Range<T>
    {
        public T Min;
        public T Max;

        public Range(T min, T max)
        {
            Min = min;
            Max = max;
        }

        public override string ToString()
        {
            return $"[{Min}; {Max}]";
        }
    }
}
