/*
 * Highlights free murals with a cuboid mesh instead of the inherited highlight. The cuboid is the
 * global-space box of the mural's oriented bounding box, grown by 50f.
 */
using Priteza.WP.Shared.Geometry.Triangulation;
using Priteza.WP.Utils;
using Priteza.WP.Views.ThreeD.Scene;
using Priteza.WP.Views.ThreeD.Scene.Components;
using GalmeRel;
using GalmeRel.Measurements;

namespace Priteza.WP.Views.ThreeD.Behaviors.Helpers
{
    public class FreeMuralHighlightHelper3D : OrientedBoundingBoxHighlightHelper3D
    {
        public FreeMuralHighlightHelper3D()
        {
        }

        /// <summary>
        /// Returns null when the scene object has no oriented-bounding-box collision component.
        /// Otherwise the box is moved into global space with the object's transform before growing.
        /// </summary>
        protected override TriangleMesh CreateHighlightMesh(SceneObject sceneObject)
        {
            var boundingBox = sceneObject.GetComponentOfType<OrientedBoundingBoxCollisionComponent>();
            if (boundingBox == null)
            {
                return null;
            }
            var transform = sceneObject.GetGlobalTransformForObject();
            var bb = boundingBox.OBB.GetGlobalLocationBoundingBox(transform).GrowBy(50f);
            return MeshBuilder.BuildCuboid(bb);
        }
    }
}
