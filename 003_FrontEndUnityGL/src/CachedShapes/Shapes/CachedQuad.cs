/*
 * A filled quad's vertices and fill colour, with optional outline paths and a pen colour.
 * HasOutline is true only when Outlines is non-null, and CachedShapeRenderer uses it to choose the
 * plain or outlined Quad call.
 */
using UnityEngine;

namespace FrontEnd.UnityGL.CachedShapes.Shapes
{
    public class CachedQuad : ICachedShape
    {
        public CachedQuad(Vector3[] path, Color brush)
        {
            Path = path;
            Brush = brush;
        }

        public CachedQuad(Vector3[] path, Vector3[][] outlines, Color brush, Color pen)
        {
            Path = path;
            Brush = brush;
            Outlines = outlines;
            Pen = pen;
        }

        public bool HasOutline { get { return Outlines != null; } }
        public Vector3[][] Outlines { get; private set; }
        public Color Pen { get; private set; }

        public void Visit(ICachedShapeVisitor visitor)
        {
            visitor.Accept(this);
        }

        public Vector3[] Path { get; private set; }
        public Color Brush { get; private set; }
    }
}
