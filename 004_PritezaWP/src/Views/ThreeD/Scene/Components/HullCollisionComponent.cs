using GalmeRel;

namespace Priteza.WP.Views.ThreeD.Scene.Components
{
    /// <summary>
    /// Collision against the triangles of a mesh, in the object's own space.
    /// </summary>
    public class HullCollisionComponent : CollisionComponent
    {
        public HullCollisionComponent(TriangleMesh hull)
        {
            Hull = hull;
        }

        public TriangleMesh Hull { get; private set; }
    }
}
