using System;
using System.Collections.Generic;

namespace Alpha
{
    /// <summary>
    /// An IComparer whose order is given by a function, for Sort and sorted collections.
    /// </summary>
    public class LambdaComparer<T> : IComparer<T>
    {
        private readonly Func<T, T, int> _compare;

        public LambdaComparer(Func<T, T, int> compare)
        {
            _compare = compare;
        }

        public int Compare(T x, T y)
        {
            return _compare(x, y);
        }
    }
}
