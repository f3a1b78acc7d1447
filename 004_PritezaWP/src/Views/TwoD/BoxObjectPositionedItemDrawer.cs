/*
 * Turns a box's position info into outlines: the rotated top-view rectangle, an unrotated one in
 * millimetres, two rings of 3D corners and a wall-view outline. GetPoints3D lifts the top-view
 * rectangle to the box's bottom and top heights, and GetWallViewPolygon projects those corners
 * into a 2D space and wraps them in a convex hull.
 */
using System.Collections.Generic;
using System.Linq;
using Alpha;
using GalmeRel;
using GalmeRel._2d;
using GalmeRel.Measurements;
using Priteza.WP.Drawing;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Shared.DataModel;

namespace Priteza.WP.Views.TwoD
{
    public static class BoxObjectPositionedItemDrawer
    {
        /// <summary>
        /// The bottom ring comes first, then the top ring, so corner i and corner i plus the
        /// polygon's length sit one above the other. A location Z of 1000 with a scale Z of 200
        /// gives heights of 900 and 1100.
        /// </summary>
        public static List<Distance3> GetPoints3D(BoxObjectPositionInfo info)
        {
            var polygon = GetTopViewPolygon(info);
            var points = polygon.Select(distance2 =>
                new Distance3(distance2, Distance.Zero) +
                Distance3.FromNativeUnits((info.Location.Z - (info.Scale.Z * 0.5f)).ToNativeUnits() * Float3.UnitZ)).ToList();
            points.AddRange(polygon.Select(distance2 =>
                new Distance3(distance2, Distance.Zero) +
                Distance3.FromNativeUnits((info.Location.Z + (info.Scale.Z * 0.5f)).ToNativeUnits() * Float3.UnitZ)));
            return points;
        }

        public static Distance2[] GetTopViewPolygon(this BoxObjectPositionInfo position)
        {
            var pos = position.Location.XY().ToNativeUnits();
            var polygon = PolygonBuilder.MakeRectangle(pos, position.Scale.X.ToNativeUnits(), position.Scale.Y.ToNativeUnits(),
                position.Rotation);
            return Distance2.FromNativeArray(polygon);
        }

        /// <summary>
        /// Unlike GetTopViewPolygon, this ignores Rotation and returns raw millimetre values rather
        /// than Distance2.
        /// </summary>
        public static Float2[] GetUnrotatedPolygon(this BoxObjectPositionInfo position)
        {
            var polygon = PolygonBuilder.MakeRectangle(position.Location.XY().ToMM(), position.Scale.X.ToMM(),
                position.Scale.Y.ToMM());
            return polygon;
        }

        public static Distance2[] GetWallViewPolygon(this BoxObjectPositionInfo position, CoordinateSpace2d targetSpace)
        {
            var points = GetPoints3D(position);

            return ConvexHull.CalculateConvexHull(points.SelectToList(p => targetSpace.Project(p).ToNativeUnits())).
                Select(Distance2.FromNativeUnits).
                ToArray();
        }
    }
}
