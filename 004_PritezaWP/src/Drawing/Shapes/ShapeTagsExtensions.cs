/*
 * Returns the first tag in a ShapeTags that is of type T, derived types included, scanning in
 * insertion order.
 */
namespace Priteza.WP.Drawing.Shapes
{
    public static class ShapeTagsExtensions
    {
        public static T GetTagOfType<T>(this ShapeTags tags) where T : IShapeTag
        {
            foreach (IShapeTag tag in tags)
            {
                if (tag is T tagOfType)
                {
                    return tagOfType;
                }
            }

            // With no match the result is default(T), which is null for reference types.
            return default;
        }
    }
}
