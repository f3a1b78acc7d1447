/*
 * Interactive tag that only wraps an entity of type T.
 */
namespace Priteza.WP.Drawing.Shapes
{
    public class WallViewSizeGizmoTag<T> : InteractiveItemTag<T>
    {
        public WallViewSizeGizmoTag(T tag) : base(tag) { }
    }
}
