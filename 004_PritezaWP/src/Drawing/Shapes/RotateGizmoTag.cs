/*
 * Interactive tag that only wraps an entity of type T.
 */
namespace Priteza.WP.Drawing.Shapes
{
    public class RotateGizmoTag<T> : InteractiveItemTag<T>
    {
        public RotateGizmoTag(T tag) : base(tag) { }
    }
}
