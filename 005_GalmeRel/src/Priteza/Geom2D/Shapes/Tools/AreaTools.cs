using System;
using System.Collections.Generic;
using Clipper2Lib;
using GalmeRel;

namespace Priteza.Geom2D.Shapes.Tools
{
    /// <summary>
    /// Area helpers for the planner: building areas from float polygons, moving them between 2D
    /// coordinate spaces, cleaning and simple hit tests.
    /// </summary>
    public static class AreaTools
    {
        /// <summary>
        /// A corner is dropped when it lies closer than this to the line joining its neighbours.
        /// </summary>
        private const double CleanDistance = 0.01;

        /// <summary>
        /// Rings enclosing less than this are dropped.
        /// </summary>
        private const double CleanArea = 1.0;

        public static Area FromPolygonPoints(this Float2[] points)
        {
            var area = new Area();
            if (points.Length > 0)
            {
                area.curves.Add(new Order0(points[0].X, points[0].Y));
                for (int i = 1; i < points.Length; i++)
                {
                    area.curves.Add(new Order1(points[i].X, points[i].Y));
                }
                area.Normalize();
            }
            return area;
        }

        /// <summary>
        /// Removes what boolean operations tend to leave behind: corners on a straight run (or
        /// nearly so), repeated points and slivers. Curves are flattened at tolerance 1.
        /// </summary>
        public static Area CleanShape(this Area a)
        {
            var result = new Area();
            foreach (List<Point2D> ring in GetRings(a, 1.0))
            {
                bool removed = true;
                while (removed && ring.Count > 2)
                {
                    removed = false;
                    for (int i = 0; i < ring.Count && ring.Count > 2; i++)
                    {
                        Point2D prev = ring[(i + ring.Count - 1) % ring.Count];
                        Point2D next = ring[(i + 1) % ring.Count];
                        if (Line2D.PtSegDistSq(prev.X, prev.Y, next.X, next.Y, ring[i].X, ring[i].Y) < CleanDistance * CleanDistance)
                        {
                            ring.RemoveAt(i);
                            removed = true;
                            i--;
                        }
                    }
                }
                if (ring.Count < 3 || Math.Abs(SignedArea(ring)) < CleanArea)
                {
                    continue;
                }
                result.curves.Add(new Order0(ring[0].X, ring[0].Y));
                for (int i = 1; i < ring.Count; i++)
                {
                    result.curves.Add(new Order1(ring[i].X, ring[i].Y));
                }
            }
            result.Normalize();
            return result;
        }

        /// <summary>
        /// Moves the area from one plane to another by orthogonal projection onto the target.
        /// </summary>
        public static Area ReprojectAreaOnTarget(this Area a, CoordinateSpace2d from, CoordinateSpace2d to)
        {
            return a.Transform(new PointMapper(p => to.Project(from.ToGlobalSpace(p))));
        }

        /// <summary>
        /// Moves the area from one plane to another along the source plane's normal: each point
        /// goes straight out of its own plane until it meets the target plane. Planes parallel to
        /// that normal are met by orthogonal projection instead.
        /// </summary>
        public static Area ReprojectAreaFromSource(this Area a, CoordinateSpace2d from, CoordinateSpace2d to)
        {
            return a.Transform(new PointMapper(p =>
            {
                Float3 global = from.ToGlobalSpace(p);
                float along = Float3.Dot(from.Normal, to.Normal);
                if (Math.Abs(along) > 1e-6f)
                {
                    float t = Float3.Dot(to.OriginNative - global, to.Normal) / along;
                    global = global + from.Normal * t;
                }
                return to.Project(global);
            }));
        }

        public static bool IntersectsArea(this Area a, Area b)
        {
            Area intersection = a.Clone();
            intersection.Intersect(b);
            return !intersection.IsEmpty();
        }

        /// <summary>
        /// Distance from the point to the area's outline, inside or out.
        /// </summary>
        public static double GetDistanceFromPoint(this Area a, Point2D p)
        {
            return ShapeTools.GetDistanceFromPoint(a, p);
        }

        /// <summary>
        /// The segment has an end inside the area or crosses its outline.
        /// </summary>
        public static bool Intersects(this Area a, LineSegment l)
        {
            if (a.Contains(l.Start.X, l.Start.Y) || a.Contains(l.End.X, l.End.Y))
            {
                return true;
            }
            foreach (List<Point2D> ring in GetRings(a, double.NaN))
            {
                for (int i = 0; i < ring.Count; i++)
                {
                    Point2D c = ring[i];
                    Point2D d = ring[(i + 1) % ring.Count];
                    double d1 = Cross(l.Start.X, l.Start.Y, l.End.X, l.End.Y, c.X, c.Y);
                    double d2 = Cross(l.Start.X, l.Start.Y, l.End.X, l.End.Y, d.X, d.Y);
                    double d3 = Cross(c.X, c.Y, d.X, d.Y, l.Start.X, l.Start.Y);
                    double d4 = Cross(c.X, c.Y, d.X, d.Y, l.End.X, l.End.Y);
                    if (d1 * d2 <= 0 && d3 * d4 <= 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The infinite line passes through the area: its outline has points on both sides of the
        /// line, or on it.
        /// </summary>
        public static bool Intersects(this Area a, LineN<Float2> l)
        {
            bool left = false, right = false;
            foreach (List<Point2D> ring in GetRings(a, double.NaN))
            {
                foreach (Point2D p in ring)
                {
                    double side = Cross(l.Start.X, l.Start.Y, l.SecondPoint.X, l.SecondPoint.Y, p.X, p.Y);
                    if (side == 0)
                    {
                        return true;
                    }
                    left |= side > 0;
                    right |= side < 0;
                }
            }
            return left && right;
        }

        private static double Cross(double ax, double ay, double bx, double by, double px, double py)
        {
            return (bx - ax) * (py - ay) - (by - ay) * (px - ax);
        }

        private static double SignedArea(List<Point2D> ring)
        {
            double area = 0;
            for (int i = 0; i < ring.Count; i++)
            {
                Point2D p = ring[i];
                Point2D q = ring[(i + 1) % ring.Count];
                area += p.X * q.Y - q.X * p.Y;
            }
            return area / 2;
        }

        /// <summary>
        /// The area's rings as points, curves flattened to the given tolerance (NaN: the area's
        /// own, a ten-thousandth of its size).
        /// </summary>
        private static List<List<Point2D>> GetRings(Area a, double flatness)
        {
            var rings = new List<List<Point2D>>();
            if (a.IsEmpty())
            {
                return rings;
            }
            if (double.IsNaN(flatness))
            {
                flatness = AreaOp.GetFlatness(AreaOp.GetBounds(a.curves));
            }
            foreach (PathD path in AreaOp.Flatten(a.curves, flatness))
            {
                var ring = new List<Point2D>();
                foreach (PointD p in path)
                {
                    if (ring.Count == 0 || ring[ring.Count - 1].X != p.x || ring[ring.Count - 1].Y != p.y)
                    {
                        ring.Add(new Point2D(p.x, p.y));
                    }
                }
                rings.Add(ring);
            }
            return rings;
        }

        /// <summary>
        /// Maps each point through a function of float points; used to move areas between
        /// coordinate spaces, where the mapping is affine.
        /// </summary>
        private class PointMapper : AffineTransform
        {
            private readonly Func<Float2, Float2> _map;

            public PointMapper(Func<Float2, Float2> map)
            {
                _map = map;
            }

            public override void Transform(double[] srcPts, int srcOff, double[] dstPts, int dstOff, int numPts)
            {
                for (int i = 0; i < numPts; i++)
                {
                    Float2 result = _map(new Float2((float)srcPts[srcOff + i * 2], (float)srcPts[srcOff + i * 2 + 1]));
                    dstPts[dstOff + i * 2] = result.X;
                    dstPts[dstOff + i * 2 + 1] = result.Y;
                }
            }
        }
    }
}
