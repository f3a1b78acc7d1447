/*
 * Ordered, growable list of shape tags that can be enumerated, appended to, replaced wholesale, or
 * edited one tag at a time by type. Duplicates are kept and order follows insertion, except that
 * ReplaceTag puts the new tag at the end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Priteza.WP.Drawing.Shapes
{
    public class ShapeTags : IEnumerable<IShapeTag>
    {
        private readonly List<IShapeTag> _tags;

        public ShapeTags()
        {
            // Starts with room for one tag and grows on demand.
            _tags = new List<IShapeTag>(1);
        }

        public IEnumerator<IShapeTag> GetEnumerator()
        {
            return _tags.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Add(IShapeTag tag)
        {
            _tags.Add(tag);
        }

        public void Add(IEnumerable<IShapeTag> tags)
        {
            foreach (IShapeTag tag in tags)
            {
                _tags.Add(tag);
            }   
        }

        public void Replace(IEnumerable<IShapeTag> newTags)
        {
            // Clears first, so afterwards the list holds exactly newTags in their order.
            _tags.Clear();
            foreach (var shapeTag in newTags)
            {
                _tags.Add(shapeTag);
            }
        }

        /// <summary>Replaces the first tag with the given type with a new tag.</summary>
        /// <param name="tagType">Type of the current tag.</param>
        /// <param name="newTag" >The new tag.</param>
        /// <exception cref="InvalidOperationException">No tag with the given type is registered.</exception>
        public void ReplaceTag(Type tagType, IShapeTag newTag)
        {
            // Matches by exact runtime type, so a tag of a derived type is not found and the call
            // throws.
            var tagToReplace = _tags.FindTagOfType(tagType) as IShapeTag;

            if (tagToReplace == null)
                throw new InvalidOperationException("No shape of this tag to replace");

            _tags.Remove(tagToReplace);
            // The new tag goes to the end: [A, B, C] with A replaced by A2 becomes [B, C, A2].
            _tags.Add(newTag);
        }

        public override string ToString()
        {
            // Example output: "GridTag, HighlightTag`1"; generic types show their arity suffix.
            return string.Join(", ", _tags.Select(t => t.GetType().Name).ToArray());
        }
    }
}
