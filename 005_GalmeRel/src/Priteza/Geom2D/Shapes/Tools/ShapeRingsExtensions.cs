using Priteza.Geom2D.Triangulation;

namespace Priteza.Geom2D.Shapes.Tools
{
    public static class ShapeRingsExtensions
    {
        /// <summary>
        /// The shape's outlines as rings, curves flattened to within flatness; see
        /// <see cref="RingTools.ShapeToRings(Shape, double)"/>.
        /// </summary>
        public static RingCollection ShapeToRings(this Shape shape, double flatness)
        {
            return RingTools.ShapeToRings(shape, flatness);
        }
    }
}
