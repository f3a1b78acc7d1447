/*
 * A textured shape: a vertex path, matching UVs, a texture and a tint colour. The three-argument
 * constructor leaves Brush as default(Color), with all components zero.
 */
using UnityEngine;

namespace FrontEnd.UnityGL.CachedShapes.Shapes
{
    public class CachedImage : ICachedShape
    {
        public CachedImage(Vector3[] path, Vector3[] uv, Texture2D texture)
        {
            Path = path;
            UV = uv;
            Texture = texture;
        }

        public CachedImage(Vector3[] path, Vector3[] uv, Texture2D texture, Color brush)
        {
            Path = path;
            UV = uv;
            Texture = texture;
            Brush = brush;
        }

        public Texture2D Texture { get; private set; }
        public Vector3[] Path { get; private set; }
        public Color Brush { get; private set; }
        public Vector3[] UV { get; private set; }

        public void Visit(ICachedShapeVisitor visitor)
        {
            visitor.Accept(this);
        }
    }
}
