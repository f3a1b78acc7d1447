/*
 * Helpers over the geometry tree of material objects and groups. GetObjects flattens the tree into
 * a list by visiting it, and the bounding box and dimension helpers work on the meshes of those
 * objects. Optimize collapses nested groups and drops children that lack a non-empty mesh. The
 * Transform and Translate overloads wrap a change to each mesh into the geometry's own per-object
 * Transform and keep each material.
 */
using System.Collections.Generic;
using System.Linq;
using Alpha;
using GalmeRel;

namespace Priteza.WP.Shared.Geometry
{
    public static class GeometryExtensions
    {
        public static BoundingBoxN<Float3> GetBoundingBox(this IGeometry geometry)
        {
            var meshes = geometry.GetObjects().Select((t) => t.Mesh);
            // Combines the bounds of every mesh into one box.
            var bounds = meshes.Aggregate((t) => t.Bounds(), (BoundingBoxN<Float3> n, TriangleMesh mesh) => n.Combine(mesh.Bounds()));
            return bounds;
        }

        public static Float3 GetDimensions(this IGeometry geometry)
        {
            // Builds one box from all mesh points and returns its size along each axis.
            return BoundingBoxN.FromPoints(geometry.GetObjects().SelectMany(t => t.Mesh.Points)).GetDimensions();
        }

        public static IEnumerable<MaterialObject> GetObjects(this IGeometry geometry)
        {
            var objects = new List<MaterialObject>();
            geometry.Visit(objects.Add);
            return objects;
        }

        public static IGeometry Optimize(this IGeometry geometry)
        {
            var asGroup = geometry as GeometryGroup;
            if(asGroup!=null)
            {
                var optimizedChildren = new List<IGeometry>();
                foreach(var child in asGroup.Children)
                {
                    // Children are optimized first, so any group returned here is already flat and
                    // its children can be lifted straight into this level.
                    var optimizedChild = child.Optimize();
                    var asOptimizedGroup = optimizedChild as GeometryGroup;
                    if(asOptimizedGroup!=null)
                    {
                        optimizedChildren.AddRange(asOptimizedGroup.Children);
                    }
                    else
                    {
                        var asMaterialObject = optimizedChild as MaterialObject;
                        // Any child that is neither a group nor a material object is dropped,
                        // along with material objects that have empty meshes.
                        var hasEmptyMesh = asMaterialObject == null || asMaterialObject.Mesh.IsEmpty;
                        if (!hasEmptyMesh)
                        {
                            optimizedChildren.Add(optimizedChild);
                        }
                    }
                }
                // Example: a group of A, an inner group of B and an empty mesh, and C becomes a
                // group of A, B and C, because the inner group reduces to B alone. A single
                // survivor is returned unwrapped, and none at all gives MaterialObject.Empty.
                if(optimizedChildren.Count>1)
                {
                    return new GeometryGroup(optimizedChildren);
                }
                if(optimizedChildren.Count==1)
                {
                    return optimizedChildren[0];
                }
                if(optimizedChildren.Count==0)
                {
                    return MaterialObject.Empty;
                }
                throw new FalseAssertException();
            }
            // Anything that is not a group is returned unchanged, even an empty material object.
            return geometry;
        }

        public static IGeometry Transform(this IGeometry geometry, Float4x4 transform)
        {
            return geometry.Transform(o => new MaterialObject(o.Mesh.Transform(transform), o.Material));
        }

        public static IGeometry Transform(this IGeometry geometry, System.Func<TriangleMesh, TriangleMesh> transform)
        {
            return geometry.Transform(o => new MaterialObject(transform(o.Mesh), o.Material));
        }

        public static IGeometry Translate(this IGeometry geometry, Float3 by)
        {
            return geometry.Transform(o => new MaterialObject(o.Mesh.Translate(by), o.Material));
        }
    }

    public class GeometryGroup : IGeometry
    {
        public readonly IEnumerable<IGeometry> Children;

        public GeometryGroup(IEnumerable<IGeometry> children)
        {
            Children = children;
        }

        #region IGeometry Members

        public IGeometry Transform(System.Func<MaterialObject, MaterialObject> action)
        {
            // Select is deferred, so the action runs again each time the new group's children are
            // enumerated.
            IEnumerable<IGeometry> transformedChildren = Children.Select(child => child.Transform(action));
            return new GeometryGroup(transformedChildren);
        }

        public void Visit(System.Action<MaterialObject> action)
        {
            foreach(IGeometry child in Children)
                child.Visit(action);
        }

        #endregion
    }
}
