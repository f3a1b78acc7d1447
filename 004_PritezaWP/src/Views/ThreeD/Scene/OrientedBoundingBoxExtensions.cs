using GalmeRel;

namespace Priteza.WP.Views.ThreeD.Scene
{
    public static class OrientedBoundingBoxExtensions
    {
        /// <summary>
        /// The box as it stands in the space the transform maps into (for a global transform, the
        /// world).
        /// </summary>
        public static OrientedBoundingBox GetGlobalLocationBoundingBox(this OrientedBoundingBox box, GeometryTransform transform)
        {
            var result = new OrientedBoundingBox(transform.Apply(box.Center), box.Scale * transform.Scale, box.RotationZ + transform.RotationZ);
            result.RotationX = box.RotationX + transform.RotationX;
            result.RotationY = box.RotationY + transform.RotationY;
            return result;
        }

        /// <summary>
        /// Moves every face outwards by sizeDelta, so each extent grows by twice that.
        /// </summary>
        public static OrientedBoundingBox GrowBy(this OrientedBoundingBox box, float sizeDelta)
        {
            var result = new OrientedBoundingBox(box.Center, box.Scale + new Float3(2 * sizeDelta, 2 * sizeDelta, 2 * sizeDelta), box.RotationZ);
            result.RotationX = box.RotationX;
            result.RotationY = box.RotationY;
            return result;
        }
    }
}
