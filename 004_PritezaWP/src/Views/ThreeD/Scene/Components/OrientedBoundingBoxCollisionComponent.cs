using GalmeRel;

namespace Priteza.WP.Views.ThreeD.Scene.Components
{
    /// <summary>
    /// Collision against a turned box, in the object's own space.
    /// </summary>
    public class OrientedBoundingBoxCollisionComponent : CollisionComponent
    {
        public OrientedBoundingBoxCollisionComponent(OrientedBoundingBox obb)
        {
            OBB = obb;
        }

        public OrientedBoundingBox OBB { get; private set; }
    }
}
