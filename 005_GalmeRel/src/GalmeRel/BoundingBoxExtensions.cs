/*
 * Extension methods over BoundingBoxN of Float2 and Float3. They derive sizes, corner points, a
 * polygon outline and box-to-box distance directly from each box's Minimum and Maximum. Width and
 * Height feed Area and GetPolygon, and DistanceTo wraps its result as a Measurements.Distance in
 * native units.
 */
using System;

namespace GalmeRel
{
    public static class BoundingBoxExtensions
    {
        public static float Width(this BoundingBoxN<Float2> box)
        {
            return box.Maximum.X - box.Minimum.X;
        }

        public static float Height(this BoundingBoxN<Float2> box)
        {
            return box.Maximum.Y - box.Minimum.Y;
        }

        public static Float2 MaxXMinY(this BoundingBoxN<Float2> box)
        {
            return new Float2(box.Maximum.X, box.Minimum.Y);
        }

        public static Float2 MinXMaxY(this BoundingBoxN<Float2> box)
        {
            return new Float2(box.Minimum.X, box.Maximum.Y);
        }

        public static float Area(this BoundingBoxN<Float2> box)
        {
            return box.Width() * box.Height();
        }

        /// <summary>
        /// Corners in the order minimum, (maxX, minY), maximum, (minX, maxY); a box from (0,0) to
        /// (2,1) yields (0,0), (2,0), (2,1), (0,1).
        /// </summary>
        public static Float2[] GetPolygon(this BoundingBoxN<Float2> box)
        {
            return new[]
                       {
                           box.Minimum,
                           new Float2(box.Minimum.X + box.Width(), box.Minimum.Y),
                           box.Maximum, 
                           new Float2(box.Minimum.X, box.Minimum.Y + box.Height())
                       };
        }

        /// <summary>
        /// Adds the squared gap on an axis only when the boxes are separated on that axis, so
        /// overlapping or touching boxes give 0. Boxes (0,0)-(1,1) and (4,5)-(6,6) give gaps 3 and
        /// 4, so the distance is sqrt(9 + 16) = 5.
        /// </summary>
        public static GalmeRel.Measurements.Distance DistanceTo(this BoundingBoxN<Float2> box, BoundingBoxN<Float2> other)
        {
            float distance2 = 0;
            for (int axis = 0; axis < 2; axis++)
            {
                if (other.Maximum[axis] < box.Minimum[axis])
                {
                    float d = other.Maximum[axis] - box.Minimum[axis];
                    distance2 += d * d;
                }
                else if (other.Minimum[axis] > box.Maximum[axis])
                {
                    float d = other.Minimum[axis] - box.Maximum[axis];
                    distance2 += d * d;
                }
            }
            return GalmeRel.Measurements.Distance.FromNativeUnits(MathF.Sqrt(distance2));
        }

        /// <summary>
        /// Indices 0 to 3 are the max-Z face and 4 to 7 the min-Z face. Each face runs (minX,maxY),
        /// (maxX,maxY), (maxX,minY), (minX,minY).
        /// </summary>
        public static Float3[] GetCorners(this BoundingBoxN<Float3> box)
        {
            var result = new Float3[8];

            Float3 min = box.Minimum;
            Float3 max = box.Maximum;

            result[0] = new Float3(min.X, max.Y, max.Z);
            result[1] = new Float3(max.X, max.Y, max.Z);
            result[2] = new Float3(max.X, min.Y, max.Z);
            result[3] = new Float3(min.X, min.Y, max.Z);
            result[4] = new Float3(min.X, max.Y, min.Z);
            result[5] = new Float3(max.X, max.Y, min.Z);
            result[6] = new Float3(max.X, min.Y, min.Z);
            result[7] = new Float3(min.X, min.Y, min.Z);

            return result;
        }

        /// <summary>
        /// Only the two stored corners pass through TransformCoordinate, and they become the new
        /// Minimum and Maximum exactly as computed, with no reordering.
        /// </summary>
        public static BoundingBoxN<Float3> Transform(this BoundingBoxN<Float3> boundingBox, Float4x4 transform)
        {
            var newMinimum = Float3.TransformCoordinate(boundingBox.Minimum, transform);
            var newMaximum = Float3.TransformCoordinate(boundingBox.Maximum, transform);
            return new BoundingBoxN<Float3>(newMinimum, newMaximum);
        }
    }
}
