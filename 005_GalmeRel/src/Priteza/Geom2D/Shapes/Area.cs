using System;
using System.Collections.Generic;
using System.Linq;
using Clipper2Lib;
using Priteza.Geom2D.Shapes.Tools;
using Priteza.Geom2D.Triangulation;

namespace Priteza.Geom2D.Shapes
{
    /// <summary>
    /// A region of the plane bounded by closed rings, filled by the non-zero rule. Outer rings
    /// turn one way (clockwise with y up, as AWT areas do) and holes the other way.
    /// Outlines made of straight lines are cleaned at once (self-crossings and overlaps resolved
    /// by Clipper2); outlines with curves keep their curves, only turned the right way, until a
    /// boolean operation flattens them. Transform, Translate, Scale and the like return a new
    /// area and leave this one unchanged.
    /// </summary>
    public class Area : Shape
    {
        /// <summary>
        /// The rings, each an <see cref="Order0"/> start point followed by its pieces.
        /// </summary>
        public List<Curve> curves;

        public Area()
        {
            curves = new List<Curve>();
        }

        public Area(Shape s)
        {
            Area area = s as Area;
            curves = area != null ? new List<Curve>(area.curves) : Build(Read(s.GetPathIterator(null)));
        }

        public Area(double x, double y, double w, double h)
        {
            curves = new List<Curve>();
            if (w > 0 && h > 0)
            {
                curves.Add(new Order0(x, y));
                curves.Add(new Order1(x, y + h));
                curves.Add(new Order1(x + w, y + h));
                curves.Add(new Order1(x + w, y));
            }
        }

        /// <summary>
        /// A new empty area on each call, so that no caller can change a shared one.
        /// </summary>
        public static Area Empty
        {
            get { return new Area(); }
        }

        #region Boolean operations

        public void Add(Shape a)
        {
            Area area = a as Area ?? new Area(a);
            curves = new AreaOp.AddOp().Calculate(curves, area.curves);
        }

        public void Subtract(Area a)
        {
            curves = new AreaOp.SubOp().Calculate(curves, a.curves);
        }

        public void Intersect(Area a)
        {
            curves = new AreaOp.IntOp().Calculate(curves, a.curves);
        }

        #endregion

        #region Transforms

        /// <summary>
        /// Returns a transformed copy. The points go through t.Transform(double[], int, double[],
        /// int, int), so a subclass that overrides it maps the area its own way.
        /// </summary>
        public Area Transform(AffineTransform t)
        {
            var result = new Area();
            result.curves = Build(TransformCurves(curves, t));
            return result;
        }

        /// <summary>
        /// Same as <see cref="Transform"/>.
        /// </summary>
        public Area TransformSingle(AffineTransform t)
        {
            return Transform(t);
        }

        public Area InverseTransform(AffineTransform t)
        {
            return Transform(t.Inverse);
        }

        public Area Translate(double x, double y)
        {
            return Transform(AffineTransform.GetTranslateInstance(x, y));
        }

        public Area Scale(double sx, double sy)
        {
            return Transform(AffineTransform.GetScaleInstance(sx, sy));
        }

        #endregion

        #region Queries

        public bool IsEmpty()
        {
            return curves.Count == 0;
        }

        /// <summary>
        /// The enclosed area, holes taken off; always positive for an area built here.
        /// </summary>
        public double CalculateArea()
        {
            return RingTools.CalculateShapeArea(GetPathIterator(null));
        }

        /// <summary>
        /// Bounds of all points, control points included; an empty area gives (0, 0, 0, 0).
        /// </summary>
        public Rectangle2D GetBounds()
        {
            if (IsEmpty())
            {
                return new Rectangle2D(0, 0, 0, 0);
            }
            double[] b = AreaOp.GetBounds(curves);
            return new Rectangle2D(b[0], b[1], b[2] - b[0], b[3] - b[1]);
        }

        public bool Contains(double x, double y)
        {
            if (IsEmpty())
            {
                return false;
            }
            double[] bounds = AreaOp.GetBounds(curves);
            return Winding(AreaOp.Flatten(curves, AreaOp.GetFlatness(bounds)), x, y) != 0;
        }

        public bool Contains(Point2D p)
        {
            return Contains(p.X, p.Y);
        }

        /// <summary>
        /// True when the rectangle lies wholly inside: intersecting it with this area leaves all of
        /// it (up to a millionth of its area).
        /// </summary>
        public bool Contains(Rectangle2D r)
        {
            var rect = new Area(r.X, r.Y, r.Width, r.Height);
            if (rect.IsEmpty())
            {
                return false;
            }
            double full = rect.CalculateArea();
            rect.Intersect(this);
            return Math.Abs(full - rect.CalculateArea()) <= full * 1e-6;
        }

        /// <summary>
        /// Contains the point, or the point lies on the outline up to a millionth of the area's
        /// size.
        /// </summary>
        public bool ApproximateContains(Point2D p)
        {
            if (Contains(p))
            {
                return true;
            }
            if (IsEmpty())
            {
                return false;
            }
            double[] bounds = AreaOp.GetBounds(curves);
            double eps = Math.Max(Math.Max(bounds[2] - bounds[0], bounds[3] - bounds[1]) * 1e-6, 1e-9);
            foreach (PathD path in AreaOp.Flatten(curves, AreaOp.GetFlatness(bounds)))
            {
                for (int i = 0; i < path.Count; i++)
                {
                    PointD a = path[i];
                    PointD b = path[(i + 1) % path.Count];
                    if (Line2D.PtSegDistSq(a.x, a.y, b.x, b.y, p.X, p.Y) <= eps * eps)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Same region: the exclusive or of the two is empty.
        /// </summary>
        public bool Equals(Area a)
        {
            if (ReferenceEquals(a, this))
            {
                return true;
            }
            if (a == null)
            {
                return false;
            }
            return new AreaOp.XorOp().Calculate(curves, a.curves).Count == 0;
        }

        #endregion

        public Area Clone()
        {
            var clone = new Area();
            clone.curves = new List<Curve>(curves);
            return clone;
        }

        public Area Copy()
        {
            return Clone();
        }

        /// <summary>
        /// Cleans the outline again, for curves that were assigned from outside.
        /// </summary>
        public void Normalize()
        {
            curves = Build(curves);
        }

        /// <summary>
        /// One area per separate part: each outer ring with its holes. Islands inside holes are
        /// parts of their own. Curves are flattened.
        /// </summary>
        public List<Area> GetSplitCopy()
        {
            var result = new List<Area>();
            if (IsEmpty())
            {
                return result;
            }
            double[] bounds = AreaOp.GetBounds(curves);
            var tree = new PolyTreeD();
            AreaOp.Run(ClipType.Union, AreaOp.Flatten(curves, AreaOp.GetFlatness(bounds)), new PathsD(), bounds, tree);
            AddParts(tree, result);
            return result;
        }

        private static void AddParts(PolyPathD node, List<Area> result)
        {
            for (int i = 0; i < node.Count; i++)
            {
                PolyPathD outer = node[i];
                var paths = new PathsD { outer.Polygon };
                for (int j = 0; j < outer.Count; j++)
                {
                    paths.Add(outer[j].Polygon);
                    AddParts(outer[j], result);
                }
                var part = new Area();
                part.curves = AreaOp.ToCurves(paths);
                result.Add(part);
            }
        }

        public RingCollection ShapeToRings(double flatness)
        {
            return RingTools.ShapeToRings(this, flatness);
        }

        public PathIterator GetPathIterator(AffineTransform at)
        {
            return new AreaIterator(at == null ? curves : TransformCurves(curves, at), double.NaN);
        }

        public PathIterator GetPathIterator(AffineTransform at, double flatness)
        {
            return new AreaIterator(at == null ? curves : TransformCurves(curves, at), flatness);
        }

        #region Building curves

        /// <summary>
        /// Reads a path into rings. A ring left open is closed; pieces that follow a close without
        /// a move start a new ring at the closed ring's start, as in AWT paths.
        /// </summary>
        private static List<Curve> Read(PathIterator pi)
        {
            var result = new List<Curve>();
            var coords = new double[6];
            bool open = false;
            double startX = 0, startY = 0;
            while (!pi.IsDone())
            {
                PathIteratorSeg type = pi.CurrentSegment(coords);
                switch (type)
                {
                    case PathIteratorSeg.MoveTo:
                        startX = coords[0];
                        startY = coords[1];
                        result.Add(new Order0(startX, startY));
                        open = true;
                        break;
                    case PathIteratorSeg.Close:
                        open = false;
                        break;
                    default:
                        if (!open)
                        {
                            result.Add(new Order0(startX, startY));
                            open = true;
                        }
                        result.Add(Curve.Create(type, coords));
                        break;
                }
                pi.Next();
            }
            return result;
        }

        private static List<Curve> TransformCurves(List<Curve> curves, AffineTransform t)
        {
            var result = new List<Curve>(curves.Count);
            var src = new double[6];
            foreach (Curve c in curves)
            {
                PathIteratorSeg type = c.CopyCoords(src);
                var dst = new double[6];
                t.Transform(src, 0, dst, 0, c.PointCount);
                result.Add(Curve.Create(type, dst));
            }
            return result;
        }

        /// <summary>
        /// Straight outlines go through Clipper (union by the non-zero rule). Curved ones are
        /// kept: empty rings are dropped and each ring is turned the way its nesting depth asks
        /// (even depth outer, odd depth hole).
        /// </summary>
        private static List<Curve> Build(List<Curve> raw)
        {
            if (raw.Count == 0)
            {
                return new List<Curve>();
            }
            double[] bounds = AreaOp.GetBounds(raw);
            double flatness = AreaOp.GetFlatness(bounds);
            if (!raw.Any(c => c is Order2 || c is Order3))
            {
                return AreaOp.ToCurves(AreaOp.Run(ClipType.Union, AreaOp.Flatten(raw, flatness), new PathsD(), bounds));
            }

            List<List<Curve>> rings = SplitRings(raw);
            var polygons = rings.Select(r => AreaOp.Flatten(r, flatness)[0]).ToList();
            var result = new List<Curve>();
            for (int i = 0; i < rings.Count; i++)
            {
                double area = Clipper.Area(polygons[i]);
                if (polygons[i].Count < 3 || area == 0)
                {
                    continue;
                }
                int depth = 0;
                for (int j = 0; j < rings.Count; j++)
                {
                    if (j != i && Winding(new PathsD { polygons[j] }, polygons[i][0].x, polygons[i][0].y) != 0)
                    {
                        depth++;
                    }
                }
                // Clipper's area is positive counter-clockwise (y up); outer rings must be negative.
                bool outer = depth % 2 == 0;
                result.AddRange(outer == (area < 0) ? rings[i] : Reverse(rings[i]));
            }
            return result;
        }

        private static List<List<Curve>> SplitRings(List<Curve> curves)
        {
            var rings = new List<List<Curve>>();
            foreach (Curve c in curves)
            {
                if (c is Order0 || rings.Count == 0)
                {
                    rings.Add(new List<Curve>());
                }
                rings[rings.Count - 1].Add(c);
            }
            return rings;
        }

        /// <summary>
        /// The same ring walked backwards: it starts at the old end point and each piece runs
        /// back to the previous piece's end with its control points in reverse order.
        /// </summary>
        private static List<Curve> Reverse(List<Curve> ring)
        {
            Curve last = ring[ring.Count - 1];
            var result = new List<Curve> { new Order0(last.EndX, last.EndY) };
            for (int k = ring.Count - 1; k >= 1; k--)
            {
                Curve c = ring[k];
                Curve prev = ring[k - 1];
                var coords = new double[6];
                int n = 0;
                for (int p = c.PointCount - 2; p >= 0; p--)
                {
                    coords[n++] = c.GetX(p);
                    coords[n++] = c.GetY(p);
                }
                coords[n++] = prev.EndX;
                coords[n] = prev.EndY;
                result.Add(Curve.Create(c.SegmentType, coords));
            }
            return result;
        }

        /// <summary>
        /// Sum of the winding numbers of the closed polygons around (x, y).
        /// </summary>
        private static int Winding(PathsD paths, double x, double y)
        {
            int winding = 0;
            foreach (PathD path in paths)
            {
                for (int i = 0; i < path.Count; i++)
                {
                    PointD a = path[i];
                    PointD b = path[(i + 1) % path.Count];
                    double cross = (b.x - a.x) * (y - a.y) - (x - a.x) * (b.y - a.y);
                    if (a.y <= y)
                    {
                        if (b.y > y && cross > 0)
                        {
                            winding++;
                        }
                    }
                    else if (b.y <= y && cross < 0)
                    {
                        winding--;
                    }
                }
            }
            return winding;
        }

        #endregion

        /// <summary>
        /// Walks the rings, each closed by a Close segment. With a flatness the pieces are given
        /// as lines only.
        /// </summary>
        private class AreaIterator : PathIterator
        {
            private readonly List<PathIteratorSeg> _types = new List<PathIteratorSeg>();
            private readonly List<double[]> _coords = new List<double[]>();
            private int _index;

            public AreaIterator(List<Curve> curves, double flatness)
            {
                bool flatten = !double.IsNaN(flatness);
                foreach (List<Curve> ring in SplitRings(curves))
                {
                    if (flatten)
                    {
                        PathD path = AreaOp.Flatten(ring, flatness)[0];
                        for (int i = 0; i < path.Count; i++)
                        {
                            Add(i == 0 ? PathIteratorSeg.MoveTo : PathIteratorSeg.LineTo, new[] { path[i].x, path[i].y });
                        }
                    }
                    else
                    {
                        foreach (Curve c in ring)
                        {
                            var coords = new double[c.PointCount * 2];
                            for (int p = 0; p < c.PointCount; p++)
                            {
                                coords[p * 2] = c.GetX(p);
                                coords[p * 2 + 1] = c.GetY(p);
                            }
                            Add(c.SegmentType, coords);
                        }
                    }
                    Add(PathIteratorSeg.Close, new double[0]);
                }
            }

            private void Add(PathIteratorSeg type, double[] coords)
            {
                _types.Add(type);
                _coords.Add(coords);
            }

            public bool IsDone()
            {
                return _index >= _types.Count;
            }

            public void Next()
            {
                _index++;
            }

            public PathIteratorSeg CurrentSegment(double[] coords)
            {
                Array.Copy(_coords[_index], coords, _coords[_index].Length);
                return _types[_index];
            }
        }
    }
}
