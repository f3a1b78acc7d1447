/*
 * Interactive tag that only wraps an entity and adds nothing to InteractiveItemTag.
 */
namespace Priteza.WP.Drawing.Shapes
{
    public class HighlightTag<T> : InteractiveItemTag<T>
    {
        public HighlightTag(T entity) : base(entity) { }
    }
}
