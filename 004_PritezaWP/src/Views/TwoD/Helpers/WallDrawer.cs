/*
 * Computes the geometry used to draw and hit-test walls in the 2D views: the top-view outline with
 * mitered corners where a wall meets its neighbours, front and back faces as 3D quads, wall-view
 * edges, and the square handles at wall knots. The Wall overloads gather knots, thickness and
 * neighbouring walls, then call the coordinate-based GetTopWallPolygon. That method shifts the
 * knot line by the thickness and trims it against the neighbours' shifted lines. Hit tests use the
 * same outline, so the highlighted area matches the clickable area.
 */
using Alpha;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Drawing;
using Priteza.WP.Shared.DataModel;
using GalmeRel;
using GalmeRel.Measurements;
using GalmeRel._2d.Priteza.Geom2D;
using Priteza.WP.Shared.DataModel.Helpers;

namespace Priteza.WP.Views.TwoD.Helpers
{
    public static class WallDrawer
    {
        /// <summary>
        /// Top-view outline of one wall plus its named edges. Walking Front, LeftSide, Back and
        /// RightSide visits the corners in one loop, since each segment ends where the next one
        /// starts.
        /// </summary>
        public class WallTopPolygon
        {
            public Segment Back;
            public Segment Front;
            public Segment LeftCap;
            public Segment LeftSide;
            public Segment RightCap;
            public Segment RightSide;

            public WallTopPolygon(Distance2 frontLeft, Distance2 backLeft, Distance2 backRight, Distance2 frontRight, Distance2 leftBackOrtho, Distance2 rightBackOrtho)
            {
                // Points are ordered front-left, back-left, back-right, front-right, and callers
                // that only need a polygon read this array.
                Points = new[] { frontLeft, backLeft, backRight, frontRight };

                Front = new Segment(frontRight, frontLeft);
                Back = new Segment(backLeft, backRight);
                LeftSide = new Segment(frontLeft, backLeft);
                RightSide = new Segment(backRight, frontRight);
                // Caps run from a front corner to the back point before mitering, so they stay
                // perpendicular to the wall even when Back was trimmed or extended to meet a
                // neighbour.
                LeftCap = new Segment(frontLeft, leftBackOrtho);
                RightCap = new Segment(frontRight, rightBackOrtho);
            }

            public Distance2[] Points { get; private set; }
        }

        /// <summary>
        /// Turns the on-screen knot size setting into a world distance at the given zoom, so the
        /// knot hit area keeps the same screen size while zooming.
        /// </summary>
        public static Distance GetWallKnotSideSize(float zoom)
        {
            return CoordinateSpaceConverter.ScreenToWorld(Settings.WallKnotSideSize, zoom);
        }

        /// <summary>
        /// Square centred on the knot with half-side wallKnotSize; e.g. location (3, 3) and size 1
        /// give (2, 2), (4, 2), (4, 4), (2, 4).
        /// </summary>
        public static Float2[] CreateWallKnotShapePath(Float2 wallKnotLocation, float wallKnotSize)
        {
            return new[] {
                new Float2(wallKnotLocation.X - wallKnotSize, (wallKnotLocation.Y - wallKnotSize)),
                new Float2(wallKnotLocation.X + wallKnotSize, (wallKnotLocation.Y - wallKnotSize)),
                new Float2(wallKnotLocation.X + wallKnotSize, wallKnotLocation.Y + wallKnotSize),
                new Float2(wallKnotLocation.X - wallKnotSize, wallKnotLocation.Y + wallKnotSize)
            };
        }

        public static Distance2[] GetTopViewWallPolygon(Distance2 wallStart1,
            Distance2 wallEnd1, Distance wallThickness,
            bool hasPreviousWall, Distance2 previousWallStart1, Distance previousWallThickness,
            bool hasNextWall, Distance2 nextWallEnd1, Distance nextWallThickness)
        {
            return GetTopWallPolygon(wallStart1, wallEnd1, wallThickness, hasPreviousWall, previousWallStart1, previousWallThickness, hasNextWall, nextWallEnd1, nextWallThickness).Points;
        }

        public static WallTopPolygon GetTopWallPolygon(Distance2 wallStart1,
            Distance2 wallEnd1, Distance wallThickness,
            bool hasPreviousWall, Distance2 previousWallStart1, Distance previousWallThickness,
            bool hasNextWall, Distance2 nextWallEnd1, Distance nextWallThickness)
        {
            var wallStart = wallStart1.ToNativeUnits();
            var wallEnd = wallEnd1.ToNativeUnits();
            var previousWallStart = previousWallStart1.ToNativeUnits();
            var nextWallEnd = nextWallEnd1.ToNativeUnits();

            // The knot points become the front corners unchanged, and only the back corners are
            // moved by mitering.
            var originalStart = wallStart;
            var originalEnd = wallEnd;

            // The back face is the knot line shifted along the counterclockwise normal by the
            // full thickness, so the knot line is one face of the wall, not its middle.
            var frontPoints = GetExternalWallFacePoints(wallStart, wallEnd, wallThickness.ToNativeUnits());
            var externalStart = frontPoints.Item1;
            var externalEnd = frontPoints.Item2;

            var originalFrontPoints = frontPoints;
            LineN<Float2> wallFrontLine;
            float epsilon = 0.0001f;
            // If no line can be built through the shifted points, the unmitered rectangle is
            // returned and the neighbours are ignored.
            if (!LineN.TryMakeFromPoints(frontPoints.Item1, frontPoints.Item2, out wallFrontLine, epsilon))
                return new WallTopPolygon(Distance2.FromNativeUnits(originalStart), Distance2.FromNativeUnits(externalStart), Distance2.FromNativeUnits(externalEnd), Distance2.FromNativeUnits(originalEnd), Distance2.FromNativeUnits(originalFrontPoints.Item1), Distance2.FromNativeUnits(originalFrontPoints.Item2));

            // The previous wall runs from its own start to this wall's start, so both shifted
            // lines are offset from the shared knot and their intersection is the outer corner.
            // E.g. for two perpendicular walls of thickness 1, the back corner moves from 1 off
            // the knot along this wall's normal to the point 1 from both lines, about 1.41 from
            // the knot.
            if (hasPreviousWall)
            {
                var prevFacePoints = GetExternalWallFacePoints(previousWallStart, wallStart, previousWallThickness.ToNativeUnits());
                LineN<Float2> previousWallFrontLine;
                Float2 intersection = default(Float2);
                // Parallel or non-intersecting lines leave the plain offset point; for collinear
                // walls of equal thickness, the two walls' offset points coincide anyway.
                if (LineN.TryMakeFromPoints(prevFacePoints.Item1, prevFacePoints.Item2, out previousWallFrontLine, epsilon) &&
                    !previousWallFrontLine.IsParallelTo(wallFrontLine, epsilon) &&
                    previousWallFrontLine.TryGetIntersection(wallFrontLine, out intersection, epsilon))
                {
                    externalStart = intersection;
                }
            }

            if (hasNextWall)
            {
                // The same trim is applied at the end knot, using the next wall's line from this
                // wall's end to its own end.
                var nextFacePoints = GetExternalWallFacePoints(wallEnd, nextWallEnd, nextWallThickness.ToNativeUnits());
                LineN<Float2> nextWallFrontLine;
                Float2 endIntersection = default(Float2);
                if (LineN.TryMakeFromPoints(nextFacePoints.Item1, nextFacePoints.Item2, out nextWallFrontLine, epsilon) &&
                   !nextWallFrontLine.IsParallelTo(wallFrontLine, epsilon) &&
                   nextWallFrontLine.TryGetIntersection(wallFrontLine, out endIntersection, epsilon))
                {
                    externalEnd = endIntersection;
                }
            }

            return new WallTopPolygon(Distance2.FromNativeUnits(originalStart), Distance2.FromNativeUnits(externalStart), Distance2.FromNativeUnits(externalEnd), Distance2.FromNativeUnits(originalEnd), Distance2.FromNativeUnits(originalFrontPoints.Item1), Distance2.FromNativeUnits(originalFrontPoints.Item2));
        }

        /// <summary>
        /// Knot-line face from the floor (zero) to the room's wall height, in the corner order
        /// start-floor, start-top, end-top, end-floor.
        /// </summary>
        public static Distance3[] GetFrontFacePolygon(Wall wall, Room room)
        {
            return new[]
                {
                    new Distance3(wall.StartKnot.Location, Distance.Zero),
                    new Distance3(wall.StartKnot.Location, room.WallHeight),
                    new Distance3(wall.EndKnot.Location, room.WallHeight),
                    new Distance3(wall.EndKnot.Location, Distance.Zero)
                };
        }

        public static Distance3[] GetBackFacePolygon(Wall wall, Room room)
        {
            // Uses the mitered Back segment, so this face can be longer or shorter than the knot
            // line at corners.
            var wallOuterFace = GetTopWallPolygon(wall);
            var outerWallSegment = wallOuterFace.Back;

            return new[]
                {
                    new Distance3(outerWallSegment.Start, Distance.Zero),
                    new Distance3(outerWallSegment.Start, room.WallHeight),
                    new Distance3(outerWallSegment.End, room.WallHeight),
                    new Distance3(outerWallSegment.End, Distance.Zero)
                };
        }

        public static Distance2[] GetWallViewWallPolygon(this Wall wall)
        {
            // Only the first ring of the front face area is returned, and a face that yields no
            // rings gives an empty array.
            var rings = Geom2D.Shapes.Tools.RingTools.ShapeToRings(wall.FrontFace.Area, 5d);
            if (rings.Count < 1)
                return new Distance2[0];
            var front = rings[0].Points.ToWebPlannerPointCollection();
            return Distance2.FromNativeArray(front);
        }

        /// <summary>
        /// Projects the wall's top edge, at room wall height, into the 2D space of the wall's front
        /// face.
        /// </summary>
        public static Range<Distance2> GetWallViewTopWallSegment(Wall wall, Room room)
        {
            var wallCoordinateSpace = wall.GetWallFrontFaceCoordinateSpace(room);
            var start = wallCoordinateSpace.Project(new Distance3(wall.StartKnot.Location, room.WallHeight));
            var end = wallCoordinateSpace.Project(new Distance3(wall.EndKnot.Location, room.WallHeight));
            return new Range<Distance2>(start, end);
        }

        /// <summary>
        /// Vertical edge at the start knot, from floor to wall height, projected into the
        /// front-face space.
        /// </summary>
        public static Range<Distance2> GetWallViewLeftWallSegment(Wall wall, Room room)
        {
            var wallCoordinateSpace = wall.GetWallFrontFaceCoordinateSpace(room);
            var start = wallCoordinateSpace.Project(new Distance3(wall.StartKnot.Location, Distance.Zero));
            var end = wallCoordinateSpace.Project(new Distance3(wall.StartKnot.Location, room.WallHeight));
            return new Range<Distance2>(start, end);
        }

        public static WallTopPolygon GetTopWallPolygon(Wall wall)
        {
            // Neighbour values stay zero when a neighbour is missing, and the matching has-flag is
            // false, so they do not affect the result.
            var next = wall.NextWall();
            var prev = wall.PreviousWall();

            Distance2 prevStart = Distance2.Zero;
            Distance prevThickness = Distance.Zero;
            Distance2 nextEnd = Distance2.Zero;
            Distance nextThickness = Distance.Zero;

            if (prev != null)
            {
                prevStart = prev.StartKnot.Location;
                prevThickness = prev.Thickness;
            }

            if (next != null)
            {
                nextEnd = next.EndKnot.Location;
                nextThickness = next.Thickness;
            }

            return GetTopWallPolygon(wall.StartKnot.Location, 
                wall.EndKnot.Location, 
                wall.Thickness, 
                prev != null, prevStart, prevThickness, next != null, nextEnd, nextThickness);
        }

        public static Distance2[] GetTopViewWallPolygon(this Wall wall)
        {
            return GetTopWallPolygon(wall).Points;
        }

        public static bool IsOverWallKnot(WallKnot knot, Distance2 point, float scale)
        {
            // The hit area is a circle whose radius equals the knot side size at this zoom, and
            // the distance is compared inclusively.
            var wallKnotSize = GetWallKnotSideSize(scale);
            return knot.Location.DistanceTo(point) <= wallKnotSize;
        }

        public static bool IsOverWallKnot(Wall wall, Distance2 point, float scale, out WallKnot knot)
        {
            // The start knot is tested first, so on a short wall where the point is near both
            // knots, the start knot wins.
            if (IsOverWallKnot(wall.StartKnot, point, scale))
            {
                knot = wall.StartKnot;
                return true;
            }
            else if (IsOverWallKnot(wall.EndKnot, point, scale))
            {
                knot = wall.EndKnot;
                return true;
            }
            else
            {
                knot = null;
                return false;
            }
        }

        public static bool IsOverWall(Wall wall, Distance2 point)
        {
            // Point-in-polygon test against the mitered top outline, with both the polygon and the
            // point in native units.
            var points = Distance2.ToNativeArray(GetTopViewWallPolygon(wall));
            return PolygonTools.ContainsPoint(points, point.ToNativeUnits());
        }

        public static bool IsOverWallEdge(Wall wall, Float2 point, float distance)
        {
            // True only when the point is strictly closer than distance to the wall's external
            // segment, measured in native units.
            var line = wall.GetExternalSegmentInNativeUnits();
            return line.DistanceTo(point) < distance;
        }

        private static Tuple<Float2, Float2> GetExternalWallFacePoints(Float2 wallStart, Float2 wallEnd, float thickness)
        {
            // The unit direction is turned counterclockwise by CcwOrt, and both ends are moved
            // thickness along it, giving a parallel line on one side of the knot line.
            var dir = (wallEnd - wallStart).Normalize();
            var ortho = dir.CcwOrt();
            var externalStart = wallStart + ortho * thickness;
            var externalEnd = wallEnd + ortho * thickness;
            return new Tuple<Float2, Float2>(externalStart, externalEnd);
        }
    }
}
