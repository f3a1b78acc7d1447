/*
 * Seven Accept overloads, one for each cached shape kind including the empty and group shapes, let
 * a visitor handle each concrete kind separately.
 */
using FrontEnd.UnityGL.CachedShapes.Shapes;

namespace FrontEnd.UnityGL.CachedShapes
{
    public interface ICachedShapeVisitor
    {
        void Accept(CachedQuad shape);
        void Accept(CachedTriangle shape);
        void Accept(CachedText shape);
        void Accept(CachedImage shape);
        void Accept(CachedGrid shape);
        void Accept(EmptyCachedShape shape);
        void Accept(CachedGroup shape);
    }
}
