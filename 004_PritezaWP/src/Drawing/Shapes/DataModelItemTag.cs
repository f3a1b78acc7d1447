/*
 * Wraps a data-model object of any type in a tag and finds it again among a shape's tags. AddTag
 * or Create builds a DataModelItemTag<T> around the object, and GetDataModelObject returns the
 * Item of the first tag WeakMatcher accepts, or null.
 */
using System.Collections.Generic;
using System.Linq;
using Alpha;

namespace Priteza.WP.Drawing.Shapes
{
    public static class DataModelItemTag
    {
        public static readonly ItemCarrierMatcher<IShapeTag, IItemCarrierTag, object> WeakMatcher = new ItemCarrierMatcher<IShapeTag, IItemCarrierTag, object>(null);

        public static void AddTag<T>(ShapeTags tags, T item)
        {
            tags.Add(Create(item));
        }

        public static DataModelItemTag<T> Create<T>(T item)
        {
            return new DataModelItemTag<T>(item);
        }

        public static object GetDataModelObject(IEnumerable<IShapeTag> tags)
        {
            // The as-cast also yields null for a matched tag that is not an IItemCarrierTag, so
            // both a missing and an unsuitable tag end in null.
            var entityHolderTag = tags.FirstOrDefault(t => WeakMatcher.Matches(t)) as IItemCarrierTag;
            return entityHolderTag?.Item;
        }
    }

    public class DataModelItemTag<T> : IItemCarrierTag
    {
        public DataModelItemTag(T entity)
        {
            Entity = entity;
        }

        public T Entity { get; private set; }

        /// <summary>
        /// For a value-type T, Entity is boxed on each read of Item.
        /// </summary>
        object IItemCarrier<object>.Item => Entity;
    }
}
