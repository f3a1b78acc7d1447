// Stand-in for Poly2Tri's FixedArray3<T>: three values reached by index.
namespace Poly2Tri
{
    public struct FixedArray3<T> where T : class
    {
        private T _item0;
        private T _item1;
        private T _item2;

        public FixedArray3(T item0, T item1, T item2)
        {
            _item0 = item0;
            _item1 = item1;
            _item2 = item2;
        }

        public T this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return _item0;
                    case 1: return _item1;
                    case 2: return _item2;
                    default: throw new System.IndexOutOfRangeException();
                }
            }
        }
    }
}
