/*
 * Pairs a triangle mesh with its material as one geometry item, rejecting null for either. Callers
 * can run a callback on it: Transform returns whatever the callback builds from this object, while
 * Visit only invokes it.
 */
using System;
using GalmeRel;

namespace Priteza.WP.Shared.Geometry
{
    public class MaterialObject : IGeometry
    {
        public static MaterialObject Empty = new MaterialObject(TriangleMesh.Empty, Material.Empty);
        public readonly Material Material;
        public readonly TriangleMesh Mesh;

        public MaterialObject(TriangleMesh mesh, Material material)
        {
            if (mesh == null)
                throw new ArgumentNullException("mesh");
            if (material == null)
                throw new ArgumentNullException("material");

            Mesh = mesh;
            Material = material;
        }

        public IGeometry Transform(Func<MaterialObject, MaterialObject> action)
        {
            return action(this);
        }

        public void Visit(Action<MaterialObject> action)
        {
            action(this);
        }
    }
}
