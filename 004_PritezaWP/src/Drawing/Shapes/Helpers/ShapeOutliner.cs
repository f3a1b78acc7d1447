/*
 * Builds quadrilaterals that draw an outline of a given width around a segment or a polygon. A
 * single segment gets a rectangle centred on it. A polygon that passes the rectangle check is
 * split into its four edges, each outlined the same way. Any other polygon is outlined by joining
 * matching vertices of an outward and an inward scaled copy, giving one quad per edge.
 */
using System.Collections.Generic;
using System.Linq;
using GalmeRel;

namespace Priteza.WP.Drawing.Shapes.Helpers
{
    public static class ShapeOutliner
    {
        public static Float2[] OutlineLine(Float2 start, Float2 end, float outlineWidth)
        {
            // The offset is half the width along a perpendicular of the direction, so the corners
            // lie width/2 either side of the segment; for example, width 2 puts them 1 unit away.
            var offset = start.DirectionTo(end).CcwOrt().Scale(outlineWidth*0.5f);

            return new[]
            {
                start - offset,
                end - offset,
                end + offset,
                start + offset
            };
        }
        private static void OutlineLine(ref Float2 start, ref Float2 end, ref float outlineWidth, out Float2[] result)
        {
            var offset = start.DirectionTo(end).CcwOrt().Scale(outlineWidth * 0.5f);

            result = new[]
            {
                start - offset,
                end - offset,
                end + offset,
                start + offset
            };
        }
        private static Float2[][] OutlineLines(ref Float2[] startEndArray, ref float outlineWidth)
        {
            // Entries are read in consecutive start/end pairs, and each pair produces one
            // four-corner quad in the same corner order as OutlineLine.
            var outlines = new Float2[startEndArray.Length/2][];

            var j = 0;
            for (var i = 0; i < startEndArray.Length; i += 2)
            {
                var outlineOffset = startEndArray[i].DirectionTo(startEndArray[i + 1]).CcwOrt().Scale(outlineWidth * 0.5f);

                outlines[j] = new Float2[4];

                outlines[j][0] = startEndArray[i] - outlineOffset;
                outlines[j][1] = startEndArray[i + 1] - outlineOffset;
                outlines[j][2] = startEndArray[i + 1] + outlineOffset;
                outlines[j][3] = startEndArray[i] + outlineOffset;
                j++;
            }
            return outlines;
        }
        public static Float2[][] OutlinePolygon(IEnumerable<Float2> polygon, float multiplier, float outlineWidth)
        {
            var polygonPoints = polygon as Float2[] ?? polygon.ToArray();

            //Attempt to make outline around rectangles appear without beveling
            if (IsRectangle(polygonPoints))
            {
                // Consecutive corners form the edges, and the last edge closes back to corner 0;
                // multiplier is not used on this path.
                Float2[] generatedLines =
                {
                    polygonPoints[0], polygonPoints[1],
                    polygonPoints[1], polygonPoints[2],
                    polygonPoints[2], polygonPoints[3],
                    polygonPoints[3], polygonPoints[0]
                };
                var outlined = OutlineLines(ref generatedLines, ref outlineWidth);
                return outlined;
            }
            else
            {
                // If ScalePolygon returns null, the original points are used instead, so that side
                // of the outline lies on the polygon itself.
                var scaledOutside = polygonPoints.ScalePolygon(outlineWidth*multiplier) ?? polygonPoints.ToArray();
                var scaledInside = polygonPoints.ScalePolygon(-outlineWidth*multiplier) ?? polygonPoints.ToArray();

                var toReturn = new List<Float2[]>();
                for (var i = 0; i < polygonPoints.Length; i++)
                {
                    var outlinePoints = new Float2[4];

                    outlinePoints[0] = scaledOutside[i];
                    outlinePoints[1] = scaledInside[i];

                    // The last edge wraps to vertex 0 to close the polygon, so an n-vertex polygon
                    // gives n quads, each ordered outside, inside, next inside, next outside.
                    if (i + 1 >= polygonPoints.Length)
                    {
                        outlinePoints[2] = scaledInside[0];
                        outlinePoints[3] = scaledOutside[0];
                    }
                    else
                    {
                        outlinePoints[2] = scaledInside[i + 1];
                        outlinePoints[3] = scaledOutside[i + 1];
                    }

                    toReturn.Add(outlinePoints);
                }

                return toReturn.ToArray();
            }
        }

        private static bool IsOrthogonal(Float2 a, Float2 b, Float2 c)
        {
            // The expression is the dot product of a−b and c−b, so it tests for a right angle at
            // b, with float.Epsilon as the tolerance.
            return MathHelper.EpsilonEquals((b.X - a.X)*(b.X - c.X) + (b.Y - a.Y)*(b.Y - c.Y), 0,
                float.Epsilon);
        }

        private static bool IsRectangle(Float2[] points)
        {
            if (points.Length != 4)
                return false;

            var a = points[0];
            var b = points[1];
            var c = points[2];
            var d = points[3];

            // Only the corners at b, c and d are tested; the angle at a is not checked.
            return IsOrthogonal(a, b, c) && IsOrthogonal(b, c, d) && IsOrthogonal(c, d, a);
        }
    }
}
