using GalmeRel;
using GalmeRel.Measurements;

namespace Priteza.WP.Views.ThreeD.Scene
{
    /// <summary>
    /// Placement of a scene object relative to its parent: scaled first, then turned about X, Y
    /// and Z in that order, then moved to Position.
    /// </summary>
    public class GeometryTransform
    {
        public GeometryTransform()
            : this(Angle.Zero, Angle.Zero, Angle.Zero, new Float3(0, 0, 0), new Float3(1, 1, 1))
        {
        }

        public GeometryTransform(Angle rotationX, Angle rotationY, Angle rotationZ, Float3 position, Float3 scale)
        {
            RotationX = rotationX;
            RotationY = rotationY;
            RotationZ = rotationZ;
            Position = position;
            Scale = scale;
        }

        public Float3 Position { get; set; }
        public Angle RotationX { get; set; }
        public Angle RotationY { get; set; }
        public Angle RotationZ { get; set; }
        public Float3 Scale { get; set; }

        /// <summary>
        /// Maps a point given in the transformed object's space into the parent's space.
        /// </summary>
        public Float3 Apply(Float3 point)
        {
            var result = point * Scale;
            result = result.RotateAround(Float3.UnitX, RotationX);
            result = result.RotateAround(Float3.UnitY, RotationY);
            result = result.RotateAround(Float3.UnitZ, RotationZ);
            return result + Position;
        }

        /// <summary>
        /// Puts a local transform into the space of its parent's transform: the position is mapped
        /// through the parent, the angles add up and the scales multiply. Adding the angles is exact
        /// while both turn about the same axis, which is the case for the room's objects.
        /// </summary>
        public static GeometryTransform operator +(GeometryTransform local, GeometryTransform parent)
        {
            return new GeometryTransform(
                local.RotationX + parent.RotationX,
                local.RotationY + parent.RotationY,
                local.RotationZ + parent.RotationZ,
                parent.Apply(local.Position),
                local.Scale * parent.Scale);
        }
    }
}
