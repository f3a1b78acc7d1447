/*
 * Offers extension methods that find drawn shapes linked to a data-model object through their
 * tags. Each one walks every shape and every tag in order and compares the tag's item with the
 * given object by reference identity, not by Equals. FindShape matches interactive item tags and
 * returns the first shape of the requested type. The tag-typed variants match only tags whose
 * runtime type is exactly TType; one collects all hits, and the other returns the first. When
 * nothing matches, the single lookups return null and the collecting one returns an empty list.
 */
using System.Collections.Generic;
using Priteza.WP.Drawing.Shapes;

namespace Priteza.WP.Views.TwoD.Universal.WallFloor.HighlightHelpers
{
    public static class IUIAdapterShapeExtensions
    {
        public static T FindShape<T>(
            this IEnumerable<IUiAdapterShape> shapes,
            object datamodelObject) where T : class, IUiAdapterShape
        {
            foreach (var shape in shapes)
            {
                foreach (var tag in shape.Tags)
                {
                    var tagPickable = tag as IInteractiveItemTag;

                    if (tagPickable == null)
                    {
                        continue;
                    }

                    // Because identity is compared, an equal but different instance does not
                    // match; a null object matches tags whose item is null.
                    if (!ReferenceEquals(tagPickable.Item, datamodelObject))
                    {
                        continue;
                    }

                    // A shape whose tag matches but which is not of type T is skipped, and the
                    // search goes on with its remaining tags and then the next shapes.
                    var t = shape as T;
                    if (t != null)
                    {
                        return t;
                    }
                }
            }

            return null;
        }

        public static IEnumerable<T> FindShapesWithTag<T, TType>(
            this IEnumerable<IUiAdapterShape> shapes,
            object dataModelObject) where T : class, IUiAdapterShape where TType : class, Alpha.IItemCarrier<object>
        {
            var ret = new List<T>();
            var tagType = typeof(TType);

            foreach (var shape in shapes)
            {
                foreach (var tag in shape.Tags)
                {
                    // An exact type comparison, so tags of a subclass of TType are not matched.
                    if (tag.GetType() != tagType)
                        continue;

                    var tagCast = tag as Alpha.IItemCarrier<object>;
                    if (tagCast == null)
                        throw new System.InvalidOperationException("Woot??");

                    var s = shape as T;
                    if (s == null || !ReferenceEquals(tagCast.Item, dataModelObject))
                        continue;

                    // A shape carrying two matching tags is added twice.
                    ret.Add(s);
                }
            }

            return ret;
        }
         
        public static T FindShapeWithTag<T, TType>(
            this IEnumerable<IUiAdapterShape> shapes,
            object dataModelObject) where T : class, IUiAdapterShape where TType : class, Alpha.IItemCarrier<object>
        {
            var tagType = typeof(TType);

            foreach (var shape in shapes)
            {
                foreach (var tag in shape.Tags)
                {
                    if (tag.GetType() != tagType)
                        continue;

                    var tagCast = tag as Alpha.IItemCarrier<object>;
                    if (tagCast == null)
                        throw new System.InvalidOperationException("Woot??");

                    var s = shape as T;
                    if (s == null || !ReferenceEquals(tagCast.Item, dataModelObject))
                        continue;

                    // Returns on the first matching shape and tag, in the order the sequence and
                    // each shape's tags are enumerated.
                    return s;
                }
            }

            return null;
        }
    }
}
