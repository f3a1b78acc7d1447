/*
 * Builds a triangle mesh for the surface swept by an area's outline. Each Bezier segment is
 * flattened into straight pieces. Each piece becomes a quad whose corners sit where lines through
 * its endpoints, running along the extrusion direction, meet the bottom and top planes. All quads
 * are combined into one mesh, with normals taken from the curve rather than from the flat quads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Priteza.WP.Shared.Geometry;
using GalmeRel;
using GalmeRel.Measurements;
using GalmeRel.Shapes2;

namespace Priteza.WP.Shared.Geometry.Triangulation
{
    public static class BezierExtruder
    {
        /// <summary>
        /// Quad corners are ordered bottom-start, top-start, top-end, bottom-end, giving triangles
        /// (0,1,2) and (0,2,3); ReverseIndices holds the same two triangles with opposite winding.
        /// </summary>
        private static readonly int[] Indices = new[] { 0, 1, 2, 0, 2, 3 };
        private static readonly int[] ReverseIndices = new[] { 0, 2, 1, 0, 3, 2 };

        public static TriangleMesh Extrude(Area<Float2> area, CoordinateSpace2d baseSpace,
            float bezierLinearizationEpsilon, float bottomClipPlane, float topClipPlane)
        {
            // Both clip planes are the base space shifted by the given offsets, and the extrusion
            // runs along the base space normal.
            Plane bottom = baseSpace.Shift(bottomClipPlane).ToPlane();
            Plane top = baseSpace.Shift(topClipPlane).ToPlane();

            return Extrude(area, baseSpace, bezierLinearizationEpsilon, baseSpace.Normal, bottom, top);
        }

        public static TriangleMesh Extrude(Area<Float2> area, CoordinateSpace2d baseSpace,
            float bezierLinearizationEpsilon,
            Float3 extrudeDirection, Plane bottomClipPlane, Plane topClipPlane)
        {
            TriangleMesh result = new TriangleMesh();
            foreach (IBezier<Float2> cx in area.GetSegments())
            {
                // The epsilon is the bound passed to LinearizeMaxWidth. Each resulting piece keeps
                // its source Bezier and parameter range, which ExtrudeSmooth uses for normals.
                BezierTools.BezierLinearizedSegment<Float2>[] linearizedSegments =
                    BezierTools.LinearizeMaxWidth(cx, bezierLinearizationEpsilon).ToArray();

                TriangleMesh extrudedCurve = ExtrudeSmooth(linearizedSegments, baseSpace, extrudeDirection, bottomClipPlane, topClipPlane);

                result = result.Combine(extrudedCurve);
            }

            return result;
        }

        private static TriangleMesh ExtrudeSmooth(IEnumerable<BezierTools.BezierLinearizedSegment<Float2>> segments,
            CoordinateSpace2d baseSpace, Float3 extrudeDirection, Plane bottomClipPlane, Plane topClipPlane)
        {
            TriangleMesh result = new TriangleMesh();
            foreach (BezierTools.BezierLinearizedSegment<Float2> segment in segments)
            {
                Float3 firstTop, firstBottom, secondTop, secondBottom;
                IntersectWithPlanes(baseSpace, extrudeDirection, bottomClipPlane, topClipPlane, segment.Start,
                    out firstBottom,
                    out firstTop);
                IntersectWithPlanes(baseSpace, extrudeDirection, bottomClipPlane, topClipPlane, segment.End, out secondBottom,
                    out secondTop);

                Float3[] vertices = new[] { firstBottom, firstTop, secondTop, secondBottom };

                // Normals come from the Bezier at the piece's start and end parameters, mapped to
                // world space. The top and bottom corners at each end both get that end's normal.
                Float2 startNormal = BezierTools.CalculateNormal(segment.Bezier, segment.StartT);
                Float2 endNormal = BezierTools.CalculateNormal(segment.Bezier, segment.EndT);
                Float3 startNormalWorld = baseSpace.ToGlobalSpaceNormal(startNormal);
                Float3 endNormalWorld = baseSpace.ToGlobalSpaceNormal(endNormal);
                Float3[] normals = new[] { startNormalWorld, startNormalWorld, endNormalWorld, endNormalWorld };

                Float3 dir1 = firstBottom.DirectionTo(firstTop);
                Float3 dir2 = firstBottom.DirectionTo(secondBottom);
                Float3 crossDir = Float3.Cross(dir1, dir2);
                // The quad's face normal, built from its two edges at the first bottom corner, is
                // compared with the start curve normal. When the angle between them is not acute,
                // the winding is flipped so the triangles face the same way as the supplied
                // normals.
                Angle sign = crossDir.AngleToUnsigned(startNormalWorld);
                bool isCross = !sign.IsAcute();
                int[] indices = Indices;
                if (isCross)
                {
                    indices = ReverseIndices;
                }
                result = result.Combine(new TriangleMesh(vertices, normals, (Float2[]) null, indices, false));
            }
            return result;
        }

        private static void IntersectWithPlanes(CoordinateSpace2d baseSpace, Float3 extrudeDirection,
            Plane bottomClipPlane, Plane topClipPlane,
            Float2 start,
            out Float3 bottomIntersection, out Float3 topIntersection)
        {
            // The 2D point is placed in world space, and a line is run through it and the point
            // one extrude direction further. A false return from Intersect.s for either plane
            // throws ArgumentException; otherwise its out value becomes the bottom or top corner.
            Float3 point = baseSpace.ToGlobalSpace(start);
            Float3 projected = point + extrudeDirection;
            LineN<Float3> line = LineN.FromPoints(point, projected);
            if (!Intersect.s(bottomClipPlane, line, out bottomIntersection))
            {
                throw new ArgumentException("No intersection with clipping plane.");
            }
            if (!Intersect.s(topClipPlane, line, out topIntersection))
            {
                throw new ArgumentException("No intersection with clipping plane.");
            }
        }
    }
}
