/*
 * Orders and queries arrays of 2D hit results. Two comparers sort hits by the shape's ZIndex or by
 * the pick height in its HitTestableShapeTag. The extension methods pull out the first or all
 * results of a datamodel type, locate the hit or shape for a given object, or drop hits without
 * items. Every lookup that returns a first match depends on the order the array is already in.
 */
namespace Priteza.WP.Views
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Priteza.WP.Drawing.Shapes;
    using Priteza.WP.Shared.DataModel;

    public class HitTestResultZIndexComparer : IComparer<HitTestResult2D>
    {
        public int Compare(HitTestResult2D x, HitTestResult2D y)
        {
            // Ascending: sorting with this comparer puts the lowest ZIndex first.
            return x.Shape.ZIndex.CompareTo(y.Shape.ZIndex);
        }
    }

    public class HitTestResultZHeightComparer : IComparer<HitTestResult2D>
    {
        public int Compare(HitTestResult2D x, HitTestResult2D y)
        {
            // Also ascending; both shapes are expected to carry a HitTestableShapeTag.
            return x.Shape.Tags.FindTagOfType<HitTestableShapeTag>().PickHeight.CompareTo(
                y.Shape.Tags.FindTagOfType<HitTestableShapeTag>().PickHeight);
        }
    }

    public static class HitTestResultExtensions
    {
        public static StronglyTypedHitTestResult2D<T> GetSingle<T>(this HitTestResult2D[] results)
            where T : class, IPickableItem
        {
            // Takes the first match in array order; later results of type T are ignored, and null
            // comes back when none match.
            var foundResult = results.FirstOrDefault(t => t.DatamodelItem is T);
            if (foundResult != null)
            {
                return new StronglyTypedHitTestResult2D<T>(foundResult.DatamodelItem as T, foundResult.Shape);
            }

            return null;
        }

        public static IEnumerable<StronglyTypedHitTestResult2D<T>> GetObjects<T>(this HitTestResult2D[] results)
            where T : class, IPickableItem
        {
            List<StronglyTypedHitTestResult2D<T>> list = new List<StronglyTypedHitTestResult2D<T>>();

            // Unlike GetSingle, this keeps every match in array order; an empty list, not null,
            // means none were found.
            foreach (var hitTestResult in results)
            {
                var item = hitTestResult.DatamodelItem as T;
                if (item != null)
                {
                    list.Add(new StronglyTypedHitTestResult2D<T>(item, hitTestResult.Shape));
                }
            }

            return list;
        }

        // finds the first hit test result that contains the given datamodel object
        public static HitTestResult2D FindHitTest<T>(this IEnumerable<HitTestResult2D> results, T item)
            where T : class
        {
            foreach (var hit in results)
            {
                // Identity test: a distinct but equal object does not match, and a null item
                // matches the first hit that has no datamodel item.
                if (ReferenceEquals(hit.DatamodelItem, item))
                {
                    return hit;
                }
            }

            return null;
        }

        // finds the first shape that contains the given datamodel object
        public static IUiAdapterShape FindShape(this IEnumerable<HitTestResult2D> results, object item)
        {
            foreach (var hit in results)
            {
                if (ReferenceEquals(hit.DatamodelItem, item))
                {
                    return hit.Shape;
                }
            }

            return null;
        }

        // finds the first shape that contains a tag of the given type
        public static IUiAdapterShape FindShapeWithTag(this IEnumerable<HitTestResult2D> results, Type tagType)
        {
            foreach (var hit in results)
            {
                // Exact runtime type comparison, so a tag whose type derives from tagType is not
                // found.
                if (hit.Shape.Tags.Any(t => t.GetType() == tagType))
                {
                    return hit.Shape;
                }
            }

            return null;
        }

        public static bool ContainsObject<T>(this IEnumerable<HitTestResult2D> results, T item)
        {
            // T is unconstrained; a value-type item is boxed and so never matches by reference.
            return results.Any(hitTestResult => ReferenceEquals(hitTestResult.DatamodelItem, item));
        }

        public static HitTestResult2D[] FindResultsWithDatamodelItems(this HitTestResult2D[] results)
        {
            return results.Where(r => r.HasItem).ToArray();
        }
    }
}
