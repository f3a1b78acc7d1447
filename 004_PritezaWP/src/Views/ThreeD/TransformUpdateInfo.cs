/*
 * Immutable record that pairs a geometry id with its position, scale and rotation angle; all four
 * fields are set once in the constructor.
 */
using GalmeRel;
using GalmeRel.Measurements;

namespace Priteza.WP.Views.ThreeD
{
    public class TransformUpdateInfo
    {
        public readonly Angle GeometryAngle;
        public readonly long GeometryId;
        public readonly Float3 GeometryPosition;
        public readonly Float3 GeometryScale;

        public TransformUpdateInfo(long id, Float3 position, Float3 scale, Angle angle)
        {
            GeometryId = id;
            GeometryPosition = position;
            GeometryScale = scale;
            GeometryAngle = angle;
        }
    }
}
