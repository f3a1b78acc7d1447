/*
 * Two lookups for the first tag in a sequence, one by generic type and one by runtime type.
 */
using System.Collections.Generic;
using System.Linq;

namespace Priteza.WP.Drawing.Shapes
{
    public static class ShapeTagExtensions
    {
        public static T FindTagOfType<T>(this IEnumerable<IShapeTag> tags) where T : class
        {
            // OfType also matches subclasses and implemented interfaces; the result is null when
            // nothing matches.
            return tags.OfType<T>().FirstOrDefault();
        }

        public static object FindTagOfType(this IEnumerable<IShapeTag> tags, System.Type shapeType)
        {
            // Compares exact runtime types, so a derived tag does not match; the result is null
            // when none is found.
            return tags.FirstOrDefault(shapeTag => shapeTag.GetType() == shapeType);
        }
    }
}
