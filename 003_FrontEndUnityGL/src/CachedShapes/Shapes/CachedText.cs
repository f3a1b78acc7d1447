/*
 * Prepared text geometry: a vertex path, per-vertex UVs into the text material, a colour and a
 * batch status. All are fixed at construction and passed unchanged to the renderer's Text call.
 */
using UnityEngine;
using Priteza.WP.Drawing.Shapes;

namespace FrontEnd.UnityGL.CachedShapes.Shapes
{
    public class CachedText : ICachedShape
    {
        public CachedText(Vector3[] path, Vector3[] uvs, Material material, Color color, BatchStatus status)
        {
            Path = path;
            UV = uvs;
            TextMaterial = material;
            Brush = color;
            TextBatchStatus = status;
        }

        public BatchStatus TextBatchStatus { get; private set; }
        public Material TextMaterial { get; private set; }
        public Vector3[] UV { get; private set; }

        public void Visit(ICachedShapeVisitor visitor)
        {
            visitor.Accept(this);
        }

        public Vector3[] Path { get; private set; }
        public Color Brush { get; private set; }
    }
}
