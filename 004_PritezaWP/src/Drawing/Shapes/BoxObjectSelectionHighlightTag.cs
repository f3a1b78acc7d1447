/*
 * Tag carrying one item of any type T in a readonly field set at construction.
 */
namespace Priteza.WP.Drawing.Shapes
{
    public class BoxObjectSelectionHighlightTag<T> : IShapeTag
    {
        public BoxObjectSelectionHighlightTag(T item)
        {
            Item = item;
        }

        public readonly T Item;
    }
}
