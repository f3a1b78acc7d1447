using System.Collections.Generic;

namespace Alpha
{
    /// <summary>
    /// A comparer that can also compare with a tolerance: values closer than epsilon in its
    /// order compare as equal. WithEpsilon turns it into a plain IComparer with a fixed epsilon.
    /// </summary>
    public interface IEpsilonComparer<T> : IComparer<T>
    {
        int Compare(T x, T y, float epsilon);
    }
}
