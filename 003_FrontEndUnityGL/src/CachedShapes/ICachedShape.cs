/*
 * Cached shapes expose a single Visit entry point that takes a visitor.
 */
namespace FrontEnd.UnityGL.CachedShapes
{
    public interface ICachedShape
    {
        void Visit(ICachedShapeVisitor visitor);
    }
}
