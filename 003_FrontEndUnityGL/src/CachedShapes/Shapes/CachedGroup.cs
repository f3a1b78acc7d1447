/*
 * A run of cached shapes of one type, built by ShapeCache so that CachedShapeRenderer can draw
 * same-style triangles in one call.
 */
using System;
using System.Collections.Generic;

namespace FrontEnd.UnityGL.CachedShapes.Shapes
{
    public class CachedGroup : ICachedShape
    {
        public readonly Type CachedType;
        public readonly List<ICachedShape> Shapes;

        public CachedGroup(Type type)
        {
            CachedType = type;
            Shapes = new List<ICachedShape>();
        }

        public void AddShape(ICachedShape shape)
        {
            Shapes.Add(shape);
        }

        public void Visit(ICachedShapeVisitor visitor)
        {
            visitor.Accept(this);
        }
    }
}
