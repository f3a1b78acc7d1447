/*
 * Extension helpers for lists: adding a Float2 from two coordinates, checking membership and
 * adding without duplicates using a type's EpsilonEquals instead of exact equality, and ordering
 * vector points by their parameter along a LineN.
 */
using System.Collections.Generic;
using System.Linq;
using GalmeRel.Shapes2;

namespace GalmeRel
{
    public static class ListExtensions
    {
        public static void Add(this IList<Float2> list, float x, float y)
        {
            list.Add(new Float2(x, y));
        }

        /// <summary>
        /// Contains scans the whole list, so each AddUnique call takes time proportional to the
        /// list length.
        /// </summary>
        public static bool AddUnique<TItem, TEpsilon>(this IList<TItem> list, TItem item, TEpsilon epsilon)
            where TItem : IEpsilonEquatable<TItem, TEpsilon>
        {
            if (list.Contains(item, epsilon))
            {
                return false; // item already exists, no need to add
            }

            list.Add(item);

            return true;
        }

        public static bool Contains<TItem, TEpsilon>(this IList<TItem> list, TItem item, TEpsilon epsilon)
            where TItem : IEpsilonEquatable<TItem, TEpsilon>
        {
            return list.Any(item1 => item1.EpsilonEquals(item, epsilon));
        }

        public static void SortAlongLine<T>(this List<T> points, LineN<T> line)
            where T : IVector<T>
        {
            points.Sort((point1, point2) =>
            {
                // TForPoint is called for both points on every comparison, so the sort recomputes
                // each point's parameter many times instead of computing it once.
                var point1T = line.TForPoint(point1, 0.00001f);
                var point2T = line.TForPoint(point2, 0.00001f);
                return point1T.CompareTo(point2T);
            });
        }
    }
}
