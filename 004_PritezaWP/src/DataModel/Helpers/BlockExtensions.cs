/*
 * Computes the eight corners of a rotated box from its position info and derives a 2D coordinate
 * space for each of its six faces. GetCorners converts location and half the scale to millimetres,
 * places each corner around the centre, then rotates all of them in place through
 * BlockCornerPoints.Transform. GetSpaces and GetSpacesInverted both start from GetCorners and pass
 * three corners per face to CoordinateSpace2d.FromPoints. They differ only in which corners they
 * pass and in what order.
 */
using System;

namespace Priteza.WP.DataModel.Helpers
{
    using GalmeRel;
    using Priteza.WP.Drawing.Measurements;
    using Priteza.WP.Shared.DataModel;

    public static class BlockExtensions
    {
        #region BlockCornerPoints

        /// <summary>
        /// Corner names map to axes: left is -X and right +X, front is +Y and back -Y, bottom is -Z
        /// and top +Z, all relative to the centre.
        /// </summary>
        public class BlockCornerPoints
        {
            public Float3 LeftBottomBack;
            public Float3 LeftBottomFront;
            public Float3 LeftTopBack;
            public Float3 LeftTopFront;
            public Float3 RightBottomBack;
            public Float3 RightBottomFront;
            public Float3 RightTopBack;
            public Float3 RightTopFront;

            /// <summary>
            /// Overwrites each corner with the transform of its own value, so the transform must
            /// map one point without depending on the others.
            /// </summary>
            public void Transform(Func<Float3, Float3> transform)
            {
                this.LeftBottomFront = transform(this.LeftBottomFront);
                this.RightBottomFront = transform(this.RightBottomFront);
                this.RightBottomBack = transform(this.RightBottomBack);
                this.LeftBottomBack = transform(this.LeftBottomBack);
                this.LeftTopFront = transform(this.LeftTopFront);
                this.RightTopFront = transform(this.RightTopFront);
                this.RightTopBack = transform(this.RightTopBack);
                this.LeftTopBack = transform(this.LeftTopBack);
            }
        }

        /// <summary>
        /// Holds one 2D coordinate space per box face, filled by GetSpaces or GetSpacesInverted.
        /// </summary>
        public class BlockCoordinateSpaces
        {
            public CoordinateSpace2d Back;
            public CoordinateSpace2d Bottom;
            public CoordinateSpace2d Front;
            public CoordinateSpace2d Left;
            public CoordinateSpace2d Right;
            public CoordinateSpace2d Top;
        }
        #endregion

        #region Methods

        public static BlockCornerPoints GetCorners(this BoxObjectPositionInfo position)
        {
            var result = new BlockCornerPoints();
            // Scale is halved so each corner lies half the box size from the centre. For example,
            // centre (0,0,0) and scale (200,100,50) mm give a half-size of (100,50,25), which puts
            // LeftBottomFront at (-100,50,-25).
            Float3 center = position.Location.ToMM();
            Float3 scale = position.Scale.ToMM().Scale(0.5f);
            result.LeftBottomFront = new Float3(center.X - scale.X, center.Y + scale.Y, center.Z - scale.Z);
            result.RightBottomFront = new Float3(center.X + scale.X, center.Y + scale.Y, center.Z - scale.Z);
            result.RightBottomBack = new Float3(center.X + scale.X, center.Y - scale.Y, center.Z - scale.Z);
            result.LeftBottomBack = new Float3(center.X - scale.X, center.Y - scale.Y, center.Z - scale.Z);
            result.LeftTopFront = new Float3(center.X - scale.X, center.Y + scale.Y, center.Z + scale.Z);
            result.RightTopFront = new Float3(center.X + scale.X, center.Y + scale.Y, center.Z + scale.Z);
            result.RightTopBack = new Float3(center.X + scale.X, center.Y - scale.Y, center.Z + scale.Z);
            result.LeftTopBack = new Float3(center.X - scale.X, center.Y - scale.Y, center.Z + scale.Z);
            // The rotation axis is Z through the centre, so only the XY footprint turns and every
            // corner keeps its height.
            result.Transform(t => t.RotateAround(center, new Float3(0, 0, 1), position.Rotation));
            return result;
        }

        public static BlockCoordinateSpaces GetSpaces(this BoxObjectPositionInfo position)
        {
            // Each face passes three corners in a fixed pattern, for example Front passes
            // LeftTopFront, then RightTopFront along its top edge, then LeftBottomFront below the
            // first. FromPoints decides how these become the origin and axes.
            BlockCornerPoints c = position.GetCorners();
            return new BlockCoordinateSpaces()
            {
                Front = CoordinateSpace2d.FromPoints(c.LeftTopFront, c.RightTopFront, c.LeftBottomFront),
                Right = CoordinateSpace2d.FromPoints(c.RightTopFront, c.RightTopBack, c.RightBottomFront),
                Back = CoordinateSpace2d.FromPoints(c.RightTopBack, c.LeftTopBack, c.RightBottomBack),
                Left = CoordinateSpace2d.FromPoints(c.LeftTopBack, c.LeftTopFront, c.LeftBottomBack),
                Top = CoordinateSpace2d.FromPoints(c.LeftTopBack, c.RightTopBack, c.LeftTopFront),
                Bottom = CoordinateSpace2d.FromPoints(c.LeftBottomFront, c.RightBottomFront, c.LeftBottomBack)
            };
        }
        
        public static BlockCoordinateSpaces GetSpacesInverted(this BoxObjectPositionInfo position)
        {
            // Uses the same corners as GetSpaces in a different order. Front swaps the second and
            // third points. Right, Left, Top and Bottom also start from a different corner, so
            // those spaces differ from GetSpaces in origin as well as axis order.
            BlockCornerPoints c = position.GetCorners();
            return new BlockCoordinateSpaces()
            {
                Front = CoordinateSpace2d.FromPoints(c.LeftTopFront, c.LeftBottomFront, c.RightTopFront),
                Right = CoordinateSpace2d.FromPoints(c.RightTopBack, c.RightTopFront, c.RightBottomBack),
                Back = CoordinateSpace2d.FromPoints(c.RightTopBack, c.RightBottomBack, c.LeftTopBack),
                Left = CoordinateSpace2d.FromPoints(c.LeftTopFront, c.LeftTopBack, c.LeftBottomFront),
                Top = CoordinateSpace2d.FromPoints(c.LeftTopFront, c.RightTopFront, c.LeftTopBack),
                Bottom = CoordinateSpace2d.FromPoints(c.LeftBottomBack, c.RightBottomBack, c.LeftBottomFront)
            };
        }
        #endregion
    }
}
