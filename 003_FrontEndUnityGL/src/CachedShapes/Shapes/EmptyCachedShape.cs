/*
 * A cached shape with no data, so rendering it draws nothing.
 */
namespace FrontEnd.UnityGL.CachedShapes.Shapes
{
    public class EmptyCachedShape : ICachedShape
    {
        public void Visit(ICachedShapeVisitor visitor)
        {
            visitor.Accept(this);
        }
    }
}
