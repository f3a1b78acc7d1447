using System;
using System.Collections.Generic;
using Clipper2Lib;

namespace Priteza.Geom2D.Shapes
{
    /// <summary>
    /// A boolean operation on the curve lists of two areas. The curves are flattened into
    /// polygons (to a ten-thousandth of the operands' size) and handed to Clipper2; the result
    /// comes back as rings of straight pieces, outer rings turning the way the area's own rings
    /// do and holes the other way.
    /// </summary>
    public abstract class AreaOp
    {
        private const double RelativeFlatness = 1e-4;

        internal abstract ClipType ClipType { get; }

        public List<Curve> Calculate(List<Curve> left, List<Curve> right)
        {
            double[] bounds = GetBounds(left, right);
            double flatness = GetFlatness(bounds);
            PathsD result = Run(ClipType, Flatten(left, flatness), Flatten(right, flatness), bounds);
            return ToCurves(result);
        }

        public class AddOp : AreaOp
        {
            internal override ClipType ClipType
            {
                get { return ClipType.Union; }
            }
        }

        public class SubOp : AreaOp
        {
            internal override ClipType ClipType
            {
                get { return ClipType.Difference; }
            }
        }

        public class IntOp : AreaOp
        {
            internal override ClipType ClipType
            {
                get { return ClipType.Intersection; }
            }
        }

        public class XorOp : AreaOp
        {
            internal override ClipType ClipType
            {
                get { return ClipType.Xor; }
            }
        }

        /// <summary>
        /// Runs Clipper with the non-zero rule: the operands are either areas (holes turn the other
        /// way) or outlines read from shapes, which Java-style areas fill by that rule.
        /// </summary>
        internal static PathsD Run(ClipType type, PathsD subject, PathsD clip, double[] bounds)
        {
            return Clipper.BooleanOp(type, subject, clip, FillRule.NonZero, GetPrecision(bounds));
        }

        internal static void Run(ClipType type, PathsD subject, PathsD clip, double[] bounds, PolyTreeD tree)
        {
            Clipper.BooleanOp(type, subject, clip, tree, FillRule.NonZero, GetPrecision(bounds));
        }

        /// <summary>
        /// Decimal places kept by Clipper: as many as the coordinates' size leaves within about 15
        /// significant digits, at most 8.
        /// </summary>
        private static int GetPrecision(double[] bounds)
        {
            double max = 1;
            foreach (double b in bounds)
            {
                if (!double.IsInfinity(b))
                {
                    max = Math.Max(max, Math.Abs(b));
                }
            }
            return Math.Max(0, Math.Min(8, (int)Math.Floor(15 - Math.Log10(max))));
        }

        internal static double GetFlatness(double[] bounds)
        {
            double size = Math.Max(bounds[2] - bounds[0], bounds[3] - bounds[1]);
            return size > 0 ? size * RelativeFlatness : 1e-9;
        }

        /// <summary>
        /// Min x, min y, max x, max y of all points (control points included) of the lists;
        /// infinities when there are none.
        /// </summary>
        internal static double[] GetBounds(params List<Curve>[] lists)
        {
            var bounds = new[] { double.PositiveInfinity, double.PositiveInfinity, double.NegativeInfinity, double.NegativeInfinity };
            foreach (List<Curve> curves in lists)
            {
                foreach (Curve c in curves)
                {
                    for (int i = 0; i < c.PointCount; i++)
                    {
                        bounds[0] = Math.Min(bounds[0], c.GetX(i));
                        bounds[1] = Math.Min(bounds[1], c.GetY(i));
                        bounds[2] = Math.Max(bounds[2], c.GetX(i));
                        bounds[3] = Math.Max(bounds[3], c.GetY(i));
                    }
                }
            }
            return bounds;
        }

        /// <summary>
        /// One polygon per ring.
        /// </summary>
        internal static PathsD Flatten(List<Curve> curves, double flatness)
        {
            var paths = new PathsD();
            PathD path = null;
            double x = 0, y = 0;
            foreach (Curve c in curves)
            {
                if (c is Order0 || path == null)
                {
                    path = new PathD();
                    paths.Add(path);
                }
                c.Flatten(x, y, flatness, path);
                x = c.EndX;
                y = c.EndY;
            }
            return paths;
        }

        /// <summary>
        /// Clipper gives outer polygons counter-clockwise (positive area); the area's outer rings
        /// turn the other way, so every polygon is reversed.
        /// </summary>
        internal static List<Curve> ToCurves(PathsD paths)
        {
            var curves = new List<Curve>();
            foreach (PathD path in paths)
            {
                if (path.Count < 3)
                {
                    continue;
                }
                curves.Add(new Order0(path[path.Count - 1].x, path[path.Count - 1].y));
                for (int i = path.Count - 2; i >= 0; i--)
                {
                    curves.Add(new Order1(path[i].x, path[i].y));
                }
            }
            return curves;
        }
    }
}
