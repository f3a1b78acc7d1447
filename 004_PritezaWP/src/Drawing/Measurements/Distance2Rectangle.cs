using System;
using System.Collections.Generic;
using System.Linq;
using GalmeRel;
using GalmeRel.Measurements;

namespace Priteza.WP.Drawing.Measurements
{
    /// <summary>
    /// An axis-aligned rectangle in world distances. The constructor orders the corners, so
    /// Minimum is never greater than Maximum on either axis.
    /// </summary>
    public class Distance2Rectangle
    {
        public readonly Distance2 Minimum;
        public readonly Distance2 Maximum;

        public Distance2Rectangle(Distance2 corner1, Distance2 corner2)
        {
            Minimum = new Distance2(Min(corner1.X, corner2.X), Min(corner1.Y, corner2.Y));
            Maximum = new Distance2(Max(corner1.X, corner2.X), Max(corner1.Y, corner2.Y));
        }

        /// <summary>
        /// Needs at least one point.
        /// </summary>
        public static Distance2Rectangle FromPoints(params Distance2[] points)
        {
            var min = points[0];
            var max = points[0];
            foreach (var point in points)
            {
                min = new Distance2(Min(min.X, point.X), Min(min.Y, point.Y));
                max = new Distance2(Max(max.X, point.X), Max(max.Y, point.Y));
            }
            return new Distance2Rectangle(min, max);
        }

        /// <summary>
        /// Points in native units. With no points the corners stay at +/- infinity, which callers
        /// test for.
        /// </summary>
        public static Distance2Rectangle FromNativePoints(Float2[] points)
        {
            float minX = float.PositiveInfinity, minY = float.PositiveInfinity;
            float maxX = float.NegativeInfinity, maxY = float.NegativeInfinity;
            foreach (var point in points)
            {
                minX = Math.Min(minX, point.X);
                minY = Math.Min(minY, point.Y);
                maxX = Math.Max(maxX, point.X);
                maxY = Math.Max(maxY, point.Y);
            }
            return new Distance2Rectangle(Distance2.FromNativeUnits(minX, minY), Distance2.FromNativeUnits(maxX, maxY));
        }

        /// <summary>
        /// A rectangle of the given full size around center.
        /// </summary>
        public static Distance2Rectangle Inflate(Distance2 center, Distance2 dimensions)
        {
            var half = dimensions / 2f;
            return new Distance2Rectangle(center - half, center + half);
        }

        public Distance Width()
        {
            return Maximum.X - Minimum.X;
        }

        public Distance Height()
        {
            return Maximum.Y - Minimum.Y;
        }

        /// <summary>
        /// Width times height; the result is an area carried in a Distance.
        /// </summary>
        public Distance Area()
        {
            return Width() * Height();
        }

        public Distance2 GetDimensions()
        {
            return Maximum - Minimum;
        }

        public Distance2 GetCenter()
        {
            return Minimum + GetDimensions() / 2f;
        }

        public Distance GetMaxExtent()
        {
            return Max(Width(), Height());
        }

        public Distance GetMinExtent()
        {
            return Min(Width(), Height());
        }

        /// <summary>
        /// The same center with both sides multiplied by factor.
        /// </summary>
        public Distance2Rectangle Scale(float factor)
        {
            return Inflate(GetCenter(), GetDimensions() * new Float2(factor, factor));
        }

        /// <summary>
        /// The largest factor by which this rectangle can be scaled and still fit into size.
        /// </summary>
        public float CalculateScaleToFit(Distance2 size)
        {
            return Math.Min(size.X / Width(), size.Y / Height());
        }

        /// <summary>
        /// The four corners, counter-clockwise from Minimum.
        /// </summary>
        public Distance2[] GetPolygon()
        {
            return new[]
            {
                Minimum,
                new Distance2(Maximum.X, Minimum.Y),
                Maximum,
                new Distance2(Minimum.X, Maximum.Y)
            };
        }

        public BoundingBoxN<Float2> ToNative()
        {
            return new BoundingBoxN<Float2>(Minimum.ToNativeUnits(), Maximum.ToNativeUnits());
        }

        private static Distance Min(Distance a, Distance b)
        {
            return a < b ? a : b;
        }

        private static Distance Max(Distance a, Distance b)
        {
            return a > b ? a : b;
        }
    }
}
