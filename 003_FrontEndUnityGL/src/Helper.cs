/*
 * Snapping helpers that move 2D polygon points and pairs of 3D points onto half-integer
 * coordinates, plus an element-wise equality comparer for Float2 arrays.
 */
using GalmeRel;
using MathF = System.MathF;
using System.Collections.Generic;
using System.Linq;
using Alpha;

namespace FrontEnd.UnityGL
{
    public static class Helper
    {
        /// <summary>
        /// Returns the same array untouched unless width is 1 (compared within float.Epsilon, so in
        /// effect exactly 1); otherwise builds a new array with each point floored to its cell and
        /// moved to the cell centre, e.g. (3.7, -0.2) becomes (3.5, -0.5).
        /// </summary>
        public static Float2[] TrySnapToPixel(this Float2[] polygon, float width)
        {
            if (!MathHelper.EpsilonEquals(width, 1, float.Epsilon))
            {
                return polygon;
            }

            var result = new Float2[polygon.Length];

            for (int i = 0; i < polygon.Length; i++)
            {
                float x = MathF.Floor(polygon[i].X) + 0.5f;
                float y = MathF.Floor(polygon[i].Y) + 0.5f;

                result[i] = new Float2(x, y);
            }

            return result;
        }

        public static Tuple<UnityEngine.Vector3, UnityEngine.Vector3> SnapGridToPixel(UnityEngine.Vector3 point1, UnityEngine.Vector3 point2)
        {
            // Rounds each coordinate to the nearest integer, with halves going to the even
            // neighbour, then steps back by a half: 3.6 gives 3.5 and 2.5 gives 1.5.
            float x1 = MathF.Round(point1.x, 0) - .5f;
            float y1 = MathF.Round(point1.y, 0) - .5f;
            float z1 = MathF.Round(point1.z, 0) - .5f;

            float x2 = MathF.Round(point2.x, 0) - .5f;
            float y2 = MathF.Round(point2.y, 0) - .5f;
            float z2 = MathF.Round(point2.z, 0) - .5f;

            return new Tuple<UnityEngine.Vector3, UnityEngine.Vector3>(new UnityEngine.Vector3(x1, y1, z1), new UnityEngine.Vector3(x2, y2, z2));
        }

        private class Float2ArrayEqualityComparer : IEqualityComparer<Float2[]>
        {
            public bool Equals(Float2[] x, Float2[] y)
            {
                return x.SequenceEqual(y);
            }

            public int GetHashCode(Float2[] obj)
            {
                int h = 0;
                int hLeft = 0;
                
                for (int i = 0; i < obj.Length; i++)
                {
                    // The shift cycles through 11, 1, 12, 2, 13, 3 and so on, so neighbouring
                    // elements land on different bits; each element contributes X+Y+1024 truncated
                    // to int.
                    hLeft = (hLeft + 11) % 21;
                    h ^= (int)(obj[i].X + obj[i].Y + 1024) << hLeft;
                }

                return h;
            }
        }
    }
}
