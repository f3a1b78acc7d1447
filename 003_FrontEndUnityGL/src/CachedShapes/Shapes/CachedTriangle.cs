/*
 * A filled triangle's vertices and fill colour, optionally with outline paths and a pen colour.
 * HasOutline, Brush and Pen decide whether ShapeCache can merge it with neighbouring triangles
 * into one CachedGroup.
 */
using UnityEngine;

namespace FrontEnd.UnityGL.CachedShapes.Shapes
{
    public class CachedTriangle : ICachedShape
    {
        public CachedTriangle(Vector3[] path, Color brush)
        {
            Path = path;
            Brush = brush;
        }

        public CachedTriangle(Vector3[] path, Vector3[][] outlines, Color brush, Color pen)
        {
            Path = path;
            Brush = brush;
            Outlines = outlines;
            Pen = pen;
        }

        public bool HasOutline { get { return Outlines != null; } }
        public Color Pen { get; private set; }
        public Vector3[][] Outlines { get; private set; }

        public void Visit(ICachedShapeVisitor visitor)
        {
            visitor.Accept(this);
        }

        public Vector3[] Path { get; private set; }
        public Color Brush { get; private set; }

    }
}
