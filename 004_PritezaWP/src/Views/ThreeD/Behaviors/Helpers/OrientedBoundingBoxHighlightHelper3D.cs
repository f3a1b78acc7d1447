/*
 * Builds a selection highlight as a cuboid around a scene object's oriented bounding box collision
 * component, placed with the object's global transform and grown by 50 so it encloses that box.
 */
using GalmeRel;
using Priteza.WP.Shared.Geometry.Triangulation;
using Priteza.WP.Utils;
using Priteza.WP.Views.ThreeD.Scene;
using Priteza.WP.Views.ThreeD.Scene.Components;

namespace Priteza.WP.Views.ThreeD.Behaviors.Helpers
{
    public class OrientedBoundingBoxHighlightHelper3D : SceneObjectHighlightHelper3D
    {
        protected override TriangleMesh CreateHighlightMesh(SceneObject sceneObject)
        {
            var component =sceneObject.GetComponentOfType<OrientedBoundingBoxCollisionComponent>();
            // Objects without that component get null, which the base class turns into an empty
            // mesh.
            if (component == null)
                return null;
            
            GeometryTransform transform = sceneObject.GetGlobalTransformForObject();

            OrientedBoundingBox boundingBox = component.OBB.GetGlobalLocationBoundingBox(transform).GrowBy(50);

            TriangleMesh mesh = MeshBuilder.BuildCuboid(boundingBox);

            return mesh;
        }
    }
}
