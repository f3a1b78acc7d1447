/*
 * Turns each cached shape into a draw call on the owner's TheRenderer. Quads and triangles pick
 * the outlined or plain overload by HasOutline. Text and images pass their path and UVs. Grids
 * draw themselves, and empty shapes draw nothing. Triangle groups become a single TriangleGroup
 * call. AdditionalViewFrontend builds one per frame in OnPostRender.
 */
using System;
using System.Collections.Generic;
using FrontEnd.UnityGL.CachedShapes;
using FrontEnd.UnityGL.CachedShapes.Shapes;
using UnityEngine;

namespace FrontEnd.UnityGL
{
    /// <summary>
    /// Performs the rendering of the cached shapes
    /// </summary>
    class CachedShapeRenderer : ICachedShapeVisitor
    {
        private readonly IFrontend _owner;

        public CachedShapeRenderer(IFrontend owner)
        {
            _owner = owner;
        }

        public void Accept(CachedQuad shape)
        {
            if(shape.HasOutline)
                _owner.TheRenderer.Quad(shape.Path, shape.Outlines, shape.Brush, shape.Pen);
            else
                _owner.TheRenderer.Quad(shape.Path, shape.Brush);
        }

        public void Accept(CachedTriangle shape)
        {
            if(shape.HasOutline)
                _owner.TheRenderer.Triangle(shape.Path, shape.Outlines, shape.Brush, shape.Pen);
            else
                _owner.TheRenderer.Triangle(shape.Path, shape.Brush);
        }

        public void Accept(CachedText shape)
        {
            _owner.TheRenderer.Text(shape.Path, shape.UV, shape.TextMaterial, shape.Brush, shape.TextBatchStatus);
        }

        public void Accept(CachedImage shape)
        {
            _owner.TheRenderer.Image(shape.Path, shape.UV, shape.Texture, shape.Brush);
        }

        public void Accept(CachedGrid shape)
        {
            shape.Draw();
        }

        public void Accept(EmptyCachedShape shape)
        {
        }

        public void Accept(CachedGroup shape)
        {
            // Only groups of triangles are drawn. A group of any other type produces no output.
            if(shape.CachedType == typeof(CachedTriangle))
            {
                // The first member supplies brush, pen and outline style for the whole group.
                // ShapeCache groups only triangles whose HasOutline, Brush and Pen match, and
                // every group it creates starts with one shape.
                CachedTriangle exampleTriangle = shape.Shapes[0] as CachedTriangle;
                if (exampleTriangle == null)
                    throw new InvalidOperationException("Grouping failed!");

                Vector3[][] paths = new Vector3[shape.Shapes.Count][];
                // Filled only for outlined groups, so it stays empty otherwise.
                List<Vector3[][]> outlines = new List<Vector3[][]>(shape.Shapes.Count);

                for (int i = 0; i < shape.Shapes.Count; i++)
                {
                    CachedTriangle triangle = shape.Shapes[i] as CachedTriangle;
                    paths[i] = triangle.Path;   
                    if(exampleTriangle.HasOutline)
                        outlines.Add(triangle.Outlines);
                }

                if(!exampleTriangle.HasOutline)
                    _owner.TheRenderer.TriangleGroup(paths, exampleTriangle.Brush);
                else
                    _owner.TheRenderer.TriangleGroup(paths, outlines, exampleTriangle.Brush, exampleTriangle.Pen);
            }
        }
    }
}
