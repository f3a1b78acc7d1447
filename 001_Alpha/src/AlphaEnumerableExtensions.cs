using System;
using System.Collections.Generic;
using System.Linq;

namespace Alpha
{
    /// <summary>
    /// Sequence helpers that System.Linq lacks.
    /// </summary>
    public static class AlphaEnumerableExtensions
    {
        public static TResult[] SelectArray<T, TResult>(this T[] source, Func<T, TResult> selector)
        {
            var result = new TResult[source.Length];
            for (var i = 0; i < source.Length; i++)
            {
                result[i] = selector(source[i]);
            }

            return result;
        }

        /// <summary>
        /// Maps a list into an array of the same length.
        /// </summary>
        public static TResult[] SelectList<T, TResult>(this List<T> source, Func<T, TResult> selector)
        {
            var result = new TResult[source.Count];
            for (var i = 0; i < source.Count; i++)
            {
                result[i] = selector(source[i]);
            }

            return result;
        }

        public static List<TResult> SelectToList<T, TResult>(this IEnumerable<T> source, Func<T, TResult> selector)
        {
            var result = new List<TResult>();
            foreach (var item in source)
            {
                result.Add(selector(item));
            }

            return result;
        }

        /// <summary>
        /// The element whose key is smallest (not the key itself); on a tie the first one.
        /// Throws InvalidOperationException on an empty sequence.
        /// </summary>
        public static T Min2<T, TKey>(this IEnumerable<T> source, Func<T, TKey> selector)
        {
            return Extreme(source, selector, -1);
        }

        /// <summary>
        /// The element whose key is largest; on a tie the first one. Throws
        /// InvalidOperationException on an empty sequence.
        /// </summary>
        public static T Max2<T, TKey>(this IEnumerable<T> source, Func<T, TKey> selector)
        {
            return Extreme(source, selector, 1);
        }

        /// <summary>
        /// All elements whose key lies within epsilon of the smallest key, in their order.
        /// </summary>
        public static IEnumerable<T> MultiMin<T>(this IEnumerable<T> source, Func<T, float> selector, float epsilon)
        {
            var keyed = source.Select(t => new { Item = t, Key = selector(t) }).ToList();
            if (keyed.Count == 0)
            {
                return Enumerable.Empty<T>();
            }

            var min = keyed.Min(t => t.Key);
            return keyed.Where(t => t.Key - min <= epsilon).Select(t => t.Item).ToList();
        }

        /// <summary>
        /// All elements whose key lies within epsilon of the largest key, in their order.
        /// </summary>
        public static IEnumerable<T> MultiMax<T>(this IEnumerable<T> source, Func<T, float> selector, float epsilon)
        {
            var keyed = source.Select(t => new { Item = t, Key = selector(t) }).ToList();
            if (keyed.Count == 0)
            {
                return Enumerable.Empty<T>();
            }

            var max = keyed.Max(t => t.Key);
            return keyed.Where(t => max - t.Key <= epsilon).Select(t => t.Item).ToList();
        }

        public static IEnumerable<IndexedItem<T>> WithIndices<T>(this IEnumerable<T> source)
        {
            var index = 0;
            foreach (var item in source)
            {
                yield return new IndexedItem<T>(index++, item);
            }
        }

        /// <summary>
        /// Calls first for the first element and others for every later one.
        /// </summary>
        public static void ForFirstAndOthers<T>(this IEnumerable<T> source, Action<T> first, Action<T> others)
        {
            var isFirst = true;
            foreach (var item in source)
            {
                if (isFirst)
                {
                    isFirst = false;
                    first(item);
                }
                else
                {
                    others(item);
                }
            }
        }

        /// <summary>
        /// True when no two elements are equal by their default equality.
        /// </summary>
        public static bool AreUnique<T>(this IEnumerable<T> source)
        {
            var seen = new HashSet<T>();
            foreach (var item in source)
            {
                if (!seen.Add(item))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Reads the enumerator from where it stands to its end.
        /// </summary>
        public static IEnumerable<T> Enumerate<T>(this IEnumerator<T> source)
        {
            while (source.MoveNext())
            {
                yield return source.Current;
            }
        }

        /// <summary>
        /// Hides the array behind a plain sequence, so it cannot be cast back and changed.
        /// </summary>
        public static IEnumerable<T> Enumerate<T>(this T[] source)
        {
            foreach (var item in source)
            {
                yield return item;
            }
        }

        /// <summary>
        /// A sequence of the one item.
        /// </summary>
        public static IEnumerable<T> Yield<T>(this T item)
        {
            yield return item;
        }

        /// <summary>
        /// The sequence without the items equal to item.
        /// </summary>
        public static IEnumerable<T> Except<T>(this IEnumerable<T> source, T item)
        {
            var comparer = EqualityComparer<T>.Default;
            return source.Where(t => !comparer.Equals(t, item));
        }

        /// <summary>
        /// With ignoreDuplicates false, an item that is already in the set throws
        /// ArgumentException; with true it is kept once.
        /// </summary>
        public static HashSet<T> ToHashSet<T>(this IEnumerable<T> source, IEqualityComparer<T> comparer, bool ignoreDuplicates)
        {
            var set = new HashSet<T>(comparer);
            foreach (var item in source)
            {
                if (!set.Add(item) && !ignoreDuplicates)
                {
                    throw new ArgumentException("The sequence holds the item twice: " + item);
                }
            }
            return set;
        }

        public static CircularLinkedList<T> ToCircularList<T>(this IEnumerable<T> source)
        {
            return new CircularLinkedList<T>(source);
        }

        /// <summary>
        /// A new array in reverse order; the source is left as it is.
        /// </summary>
        public static T[] ReverseArray<T>(this T[] source)
        {
            var result = new T[source.Length];
            for (var i = 0; i < source.Length; i++)
            {
                result[i] = source[source.Length - 1 - i];
            }

            return result;
        }

        /// <summary>
        /// Pairs the items of both sequences in order, up to the end of the shorter one.
        /// </summary>
        public static IEnumerable<TResult> Zip2<T1, T2, TResult>(this IEnumerable<T1> first, IEnumerable<T2> second, Func<T1, T2, TResult> selector)
        {
            return first.Zip(second, selector);
        }

        /// <summary>
        /// Like Aggregate with a seed, but the seed is made from the first element, which is then
        /// not folded again. Throws InvalidOperationException on an empty sequence.
        /// </summary>
        public static TAcc Aggregate<T, TAcc>(this IEnumerable<T> source, Func<T, TAcc> seed, Func<TAcc, T, TAcc> func)
        {
            using (var enumerator = source.GetEnumerator())
            {
                if (!enumerator.MoveNext())
                {
                    throw new InvalidOperationException("Sequence contains no elements.");
                }

                var result = seed(enumerator.Current);
                while (enumerator.MoveNext())
                {
                    result = func(result, enumerator.Current);
                }

                return result;
            }
        }

        /// <summary>
        /// A comparer that calls values within epsilon of each other equal.
        /// </summary>
        public static IComparer<T> WithEpsilon<T>(this IEpsilonComparer<T> comparer, float epsilon)
        {
            return Comparer<T>.Create((x, y) => comparer.Compare(x, y, epsilon));
        }

        private static T Extreme<T, TKey>(IEnumerable<T> source, Func<T, TKey> selector, int sign)
        {
            var comparer = Comparer<TKey>.Default;
            using (var enumerator = source.GetEnumerator())
            {
                if (!enumerator.MoveNext())
                {
                    throw new InvalidOperationException("Sequence contains no elements.");
                }

                var best = enumerator.Current;
                var bestKey = selector(best);
                while (enumerator.MoveNext())
                {
                    var key = selector(enumerator.Current);
                    if (comparer.Compare(key, bestKey) * sign > 0)
                    {
                        best = enumerator.Current;
                        bestKey = key;
                    }
                }

                return best;
            }
        }
    }
}
