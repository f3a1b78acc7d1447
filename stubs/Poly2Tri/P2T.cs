// Stand-in for Poly2Tri's P2T entry point. Instead of Poly2Tri's sweep-line constrained
// Delaunay triangulation it clips ears: each hole is joined to the outline by a bridge to the
// nearest outline point it can see, then convex corners holding no other point are cut off.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Poly2Tri
{
    public static class P2T
    {
        /// <summary>
        /// Nothing to set up in the stand-in.
        /// </summary>
        public static void Warmup()
        {
        }

        public static void Triangulate(Polygon polygon)
        {
            List<TriangulationPoint> outline = Orient(polygon.Points, true);
            var holes = polygon.Holes
                .Where(h => h.Points.Count > 2)
                .Select(h => Orient(h.Points, false))
                .OrderByDescending(h => h.Max(p => p.X))
                .ToList();
            for (int i = 0; i < holes.Count; i++)
            {
                outline = JoinHole(outline, holes[i], holes.Skip(i + 1));
            }
            polygon.Triangles = ClipEars(outline);
        }

        private static List<TriangulationPoint> Orient(IEnumerable<TriangulationPoint> points, bool counterClockwise)
        {
            var list = points.ToList();
            double area = 0;
            for (int i = 0; i < list.Count; i++)
            {
                TriangulationPoint a = list[i];
                TriangulationPoint b = list[(i + 1) % list.Count];
                area += a.X * b.Y - b.X * a.Y;
            }
            if (area > 0 != counterClockwise)
            {
                list.Reverse();
            }
            return list;
        }

        private static List<TriangulationPoint> JoinHole(List<TriangulationPoint> outline, List<TriangulationPoint> hole,
            IEnumerable<List<TriangulationPoint>> otherHoles)
        {
            int m = 0;
            for (int i = 1; i < hole.Count; i++)
            {
                if (hole[i].X > hole[m].X)
                {
                    m = i;
                }
            }
            TriangulationPoint pm = hole[m];
            int n = outline.Count;
            int best = -1;
            foreach (int i in Enumerable.Range(0, n).OrderBy(i => Dist2(outline[i], pm)))
            {
                TriangulationPoint v = outline[i];
                if (best < 0)
                {
                    best = i;
                }
                if (!Sees(outline[(i + n - 1) % n], v, outline[(i + 1) % n], pm))
                {
                    continue;
                }
                if (Crosses(v, pm, outline) || Crosses(v, pm, hole) || otherHoles.Any(o => Crosses(v, pm, o)))
                {
                    continue;
                }
                best = i;
                break;
            }

            var joined = new List<TriangulationPoint>(n + hole.Count + 2);
            joined.AddRange(outline.Take(best + 1));
            for (int k = 0; k <= hole.Count; k++)
            {
                joined.Add(hole[(m + k) % hole.Count]);
            }
            joined.Add(outline[best]);
            joined.AddRange(outline.Skip(best + 1));
            return joined;
        }

        /// <summary>
        /// Whether p lies within the inner angle prev-v-next of a counter-clockwise outline.
        /// </summary>
        private static bool Sees(TriangulationPoint prev, TriangulationPoint v, TriangulationPoint next, TriangulationPoint p)
        {
            if (Area2(prev, v, next) >= 0)
            {
                return Area2(v, next, p) > 0 && Area2(prev, v, p) > 0;
            }
            return Area2(v, next, p) > 0 || Area2(prev, v, p) > 0;
        }

        private static bool Crosses(TriangulationPoint a, TriangulationPoint b, List<TriangulationPoint> ring)
        {
            for (int i = 0; i < ring.Count; i++)
            {
                TriangulationPoint c = ring[i];
                TriangulationPoint d = ring[(i + 1) % ring.Count];
                if (Same(c, a) || Same(c, b) || Same(d, a) || Same(d, b))
                {
                    continue;
                }
                if (Math.Sign(Area2(a, b, c)) * Math.Sign(Area2(a, b, d)) < 0
                    && Math.Sign(Area2(c, d, a)) * Math.Sign(Area2(c, d, b)) < 0)
                {
                    return true;
                }
            }
            return false;
        }

        private static List<DelaunayTriangle> ClipEars(List<TriangulationPoint> outline)
        {
            var triangles = new List<DelaunayTriangle>();
            var poly = new List<TriangulationPoint>(outline);
            while (poly.Count >= 3)
            {
                int n = poly.Count;
                int ear = -1;
                for (int i = 0; i < n && ear < 0; i++)
                {
                    if (IsEar(poly, i))
                    {
                        ear = i;
                    }
                }
                if (ear < 0)
                {
                    // Only degenerate outlines get here: drop the flattest corner.
                    ear = Enumerable.Range(0, n)
                        .OrderBy(i => Math.Abs(Area2(poly[(i + n - 1) % n], poly[i], poly[(i + 1) % n])))
                        .First();
                }
                TriangulationPoint a = poly[(ear + n - 1) % n];
                TriangulationPoint b = poly[ear];
                TriangulationPoint c = poly[(ear + 1) % n];
                double area = Area2(a, b, c);
                if (area > 0)
                {
                    triangles.Add(new DelaunayTriangle(a, b, c));
                }
                else if (area < 0)
                {
                    triangles.Add(new DelaunayTriangle(a, c, b));
                }
                poly.RemoveAt(ear);
                if (n == 3)
                {
                    break;
                }
            }
            return triangles;
        }

        private static bool IsEar(List<TriangulationPoint> poly, int i)
        {
            int n = poly.Count;
            TriangulationPoint a = poly[(i + n - 1) % n];
            TriangulationPoint b = poly[i];
            TriangulationPoint c = poly[(i + 1) % n];
            if (Area2(a, b, c) <= 0)
            {
                return false;
            }
            foreach (TriangulationPoint p in poly)
            {
                if (Same(p, a) || Same(p, b) || Same(p, c))
                {
                    continue;
                }
                if (Area2(a, b, p) >= 0 && Area2(b, c, p) >= 0 && Area2(c, a, p) >= 0)
                {
                    return false;
                }
            }
            return true;
        }

        private static bool Same(TriangulationPoint a, TriangulationPoint b)
        {
            return a.X == b.X && a.Y == b.Y;
        }

        private static double Dist2(TriangulationPoint a, TriangulationPoint b)
        {
            return (a.X - b.X) * (a.X - b.X) + (a.Y - b.Y) * (a.Y - b.Y);
        }

        /// <summary>
        /// Twice the signed area of a-b-c, positive when c lies left of a-b.
        /// </summary>
        private static double Area2(TriangulationPoint a, TriangulationPoint b, TriangulationPoint c)
        {
            return (b.X - a.X) * (c.Y - a.Y) - (b.Y - a.Y) * (c.X - a.X);
        }
    }
}
