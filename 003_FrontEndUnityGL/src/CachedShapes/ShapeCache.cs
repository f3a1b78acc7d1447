/*
 * Maps each UI shape to the cached drawables made for it, and keeps Shapes as a flattened,
 * Z-ordered list for renderers to iterate. Add, remove and update calls only change the map and
 * mark the order dirty. RebuildOrder, called after a batch of changes, sorts by ZIndex and
 * regroups the entries. Through a grouping visitor, consecutive triangles of the same style merge
 * into one CachedGroup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FrontEnd.UnityGL.CachedShapes.Shapes;
using Priteza.WP.Drawing.Shapes;

namespace FrontEnd.UnityGL.CachedShapes
{
    public class ShapeCache
    {
        /// <summary>
        /// The values are enumerated again on every rebuild.
        /// </summary>
        private readonly Dictionary<IUiAdapterShape, IEnumerable<ICachedShape>> _shapeCollection = new Dictionary<IUiAdapterShape, IEnumerable<ICachedShape>>();
        
        public ShapeCache()
        {
            Shapes = new List<ICachedShape>();    
        }

        public List<ICachedShape> Shapes { get; private set; }
        private bool _requiresOrderRebuild;

        public void ShapeAdded(IUiAdapterShape shape, IEnumerable<ICachedShape> cachedShape)
        {
            // Dictionary.Add throws ArgumentException if the shape is already present, so
            // replacements must go through ShapeUpdated.
            _shapeCollection.Add(shape, cachedShape);
            _requiresOrderRebuild = true;
        }

        public void ShapeRemoved(IUiAdapterShape shape)
        {
            // Removing an absent shape is a no-op, but it still forces a rebuild.
            _shapeCollection.Remove(shape);
            _requiresOrderRebuild = true;
        }

        public void Clear()
        {
            _shapeCollection.Clear();
            // Clear does not set the rebuild flag. Shapes stays empty until a later change flags a
            // rebuild.
            Shapes = new List<ICachedShape>();  
        }

        public void ShapeUpdated(IUiAdapterShape shape, IEnumerable<ICachedShape> cachedShape)
        {
            // Remove then Add lets this work whether or not the shape was cached before.
            _shapeCollection.Remove(shape);
            _shapeCollection.Add(shape, cachedShape);
            _requiresOrderRebuild = true;
        }

        public IEnumerable<ICachedShape> GetCachedShapes(IUiAdapterShape shape)
        {
            // Throws KeyNotFoundException for a shape that was never added.
            return _shapeCollection[shape];
        }

        public void RebuildOrder()
        {
            if(_requiresOrderRebuild)
            {
                Shapes.Clear();
                ShapeGroupingVisitor visitor = new ShapeGroupingVisitor();
                // OrderBy is a stable sort, so shapes with equal ZIndex keep the dictionary's
                // enumeration order.
                foreach (var kvp in _shapeCollection.OrderBy(t=>t.Key.ZIndex))
                {
                    foreach (var shape in kvp.Value)
                        shape.Visit(visitor);
                }
                Shapes = visitor.Result;
            }
            _requiresOrderRebuild = false;
        }

        /// <summary>
        /// Groups runs of compatible triangles. For example, red triangle A, red triangle B, a
        /// quad, then red triangle C yields [group(A,B), quad, group(C)], because the quad breaks
        /// the run.
        /// </summary>
        private class ShapeGroupingVisitor : ICachedShapeVisitor
        {
            public readonly List<ICachedShape> Result;

            public ShapeGroupingVisitor()
            {
                Result = new List<ICachedShape>();
            }

            public void Accept(CachedQuad shape)
            {
                _lastAddedType = typeof(CachedQuad);
                Result.Add(shape);
            }

            public void Accept(CachedTriangle shape)
            {
                Type shapeType = typeof (CachedTriangle);
                // A triangle joins the open group only if the previous shape was a triangle and it
                // matches the group's first member.
                if (_lastAddedType == shapeType && _currentGroup != null 
                    && ValidateTriangleCacheEquality((CachedTriangle)_currentGroup.Shapes[0], shape)) //If we can, we group the triangle, otherwise a new group is created
                {
                    _currentGroup.AddShape(shape);
                    return;
                }

                _currentGroup = new CachedGroup(shapeType);
                _currentGroup.AddShape(shape);
                Result.Add(_currentGroup);
                _lastAddedType = shapeType;
            }

            private bool ValidateTriangleCacheEquality(CachedTriangle triangle1, CachedTriangle triangle2)
            {
                return triangle1.HasOutline == triangle2.HasOutline
                    && triangle1.Brush == triangle2.Brush
                    && triangle1.Pen == triangle2.Pen;
            }

            public void Accept(CachedText shape)
            {
                _lastAddedType = typeof (CachedText);
                Result.Add(shape);
            }

            public void Accept(CachedImage shape)
            {
                _lastAddedType = typeof (CachedImage);
                Result.Add(shape);
            }

            public void Accept(CachedGrid shape)
            {
                _lastAddedType = typeof (CachedGrid);
                Result.Add(shape);
            }

            public void Accept(EmptyCachedShape shape)
            {
                _lastAddedType = typeof(EmptyCachedShape);
                Result.Add(shape);
            }

            /// <summary>
            /// Input entries are expected to hold no groups, so any group reaching here throws.
            /// </summary>
            public void Accept(CachedGroup shape)
            {
                throw new InvalidOperationException("This should not happen!");
            }

            /// <summary>
            /// Stays set after non-triangle shapes. That is why the type check above is also
            /// needed.
            /// </summary>
            private CachedGroup _currentGroup;

            private Type _lastAddedType;
        }
    }
}
