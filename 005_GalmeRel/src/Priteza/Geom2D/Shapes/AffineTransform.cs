using System;

namespace Priteza.Geom2D.Shapes
{
    /// <summary>
    /// A 2D affine map x' = m00*x + m01*y + m02, y' = m10*x + m11*y + m12.
    /// Besides the matrix view the planner reads a transform as "scale by Width and Height, turn by
    /// Angle, move by Offset" (see <see cref="CreateTransform"/>); Width, Height and Angle are
    /// read back from the matrix columns, so they are meaningful for transforms built that way.
    /// </summary>
    [Serializable]
    public class AffineTransform
    {
        private double _m00;
        private double _m10;
        private double _m01;
        private double _m11;
        private double _m02;
        private double _m12;

        #region Constructors

        /// <summary>
        /// The identity transform.
        /// </summary>
        public AffineTransform()
        {
            _m00 = 1;
            _m11 = 1;
        }

        /// <summary>
        /// The matrix given column by column: first column, second column, translation.
        /// </summary>
        public AffineTransform(double m00, double m10, double m01, double m11, double m02, double m12)
        {
            _m00 = m00;
            _m10 = m10;
            _m01 = m01;
            _m11 = m11;
            _m02 = m02;
            _m12 = m12;
        }

        /// <summary>
        /// The matrix in the order of <see cref="GetMatrix"/>: m00, m10, m01, m11 and, when the
        /// array has six values, m02, m12.
        /// </summary>
        public AffineTransform(double[] matrix)
        {
            _m00 = matrix[0];
            _m10 = matrix[1];
            _m01 = matrix[2];
            _m11 = matrix[3];
            if (matrix.Length > 5)
            {
                _m02 = matrix[4];
                _m12 = matrix[5];
            }
        }

        public static AffineTransform Identity
        {
            get { return new AffineTransform(); }
        }

        /// <summary>
        /// Scales by (width, height), then turns by angle radians counterclockwise around the
        /// origin, then moves by offset.
        /// </summary>
        public static AffineTransform CreateTransform(double width, double height, double angle, Vector2D offset)
        {
            double cos = Math.Cos(angle);
            double sin = Math.Sin(angle);
            return new AffineTransform(width * cos, width * sin, -height * sin, height * cos, offset.X, offset.Y);
        }

        /// <summary>
        /// Adds a change to a transform in its decomposed form: the sizes are multiplied, the
        /// angles and the offsets added. Applying (1/width, 1/height, -angle, -offset) afterwards
        /// gives the original transform back.
        /// </summary>
        public static AffineTransform MultiplyTransform(AffineTransform t, double width, double height, double angle, Vector2D offset)
        {
            return CreateTransform(t.Width * width, t.Height * height, t.Angle + angle, t.Offset + offset);
        }

        /// <summary>
        /// A turn by angle radians counterclockwise around the origin.
        /// </summary>
        public static AffineTransform GetRotateInstance(double angle)
        {
            return CreateTransform(1, 1, angle, new Vector2D(0, 0));
        }

        public static AffineTransform GetScaleInstance(double sx, double sy)
        {
            return new AffineTransform(sx, 0, 0, sy, 0, 0);
        }

        public static AffineTransform GetTranslateInstance(double tx, double ty)
        {
            return new AffineTransform(1, 0, 0, 1, tx, ty);
        }

        public static AffineTransform GetTranslateInstance(Vector2D v)
        {
            return GetTranslateInstance(v.X, v.Y);
        }

        #endregion

        #region Properties

        /// <summary>
        /// The turn in radians: the direction into which the X axis is mapped.
        /// </summary>
        public double Angle
        {
            get { return Math.Atan2(_m10, _m00); }
        }

        /// <summary>
        /// The length of the mapped X axis.
        /// </summary>
        public double Width
        {
            get { return Math.Sqrt(_m00 * _m00 + _m10 * _m10); }
        }

        /// <summary>
        /// The length of the mapped Y axis.
        /// </summary>
        public double Height
        {
            get { return Math.Sqrt(_m01 * _m01 + _m11 * _m11); }
        }

        public Vector2D Offset
        {
            get { return new Vector2D(_m02, _m12); }
        }

        public double OffsetX
        {
            get { return _m02; }
        }

        public double OffsetY
        {
            get { return _m12; }
        }

        /// <summary>
        /// The transform that undoes this one.
        /// </summary>
        /// <exception cref="NoninvertibleTransformException">The matrix is singular.</exception>
        public AffineTransform Inverse
        {
            get
            {
                double det = _m00 * _m11 - _m01 * _m10;
                if (det == 0 || double.IsNaN(det) || double.IsInfinity(det))
                {
                    throw new NoninvertibleTransformException("Determinant is " + det);
                }
                return new AffineTransform(
                    _m11 / det, -_m10 / det,
                    -_m01 / det, _m00 / det,
                    (_m01 * _m12 - _m11 * _m02) / det,
                    (_m10 * _m02 - _m00 * _m12) / det);
            }
        }

        #endregion

        #region Methods

        public AffineTransform Clone()
        {
            return new AffineTransform(_m00, _m10, _m01, _m11, _m02, _m12);
        }

        /// <summary>
        /// m00, m10, m01, m11, m02, m12: the order the array constructor reads.
        /// </summary>
        public double[] GetMatrix()
        {
            return new[] { _m00, _m10, _m01, _m11, _m02, _m12 };
        }

        public Area CreateTransformedArea(Area a)
        {
            return a.Transform(this);
        }

        /// <summary>
        /// Turns by angle radians counterclockwise around (x, y) before this transform is applied,
        /// i.e. this = this * T(x, y) * R(angle) * T(-x, -y).
        /// </summary>
        public void Rotate(double angle, double x, double y)
        {
            double cos = Math.Cos(angle);
            double sin = Math.Sin(angle);
            // The turn about (x, y) as a matrix: R and the translation (x, y) - R(x, y).
            double r02 = x - cos * x + sin * y;
            double r12 = y - sin * x - cos * y;

            double m00 = _m00 * cos + _m01 * sin;
            double m01 = -_m00 * sin + _m01 * cos;
            double m10 = _m10 * cos + _m11 * sin;
            double m11 = -_m10 * sin + _m11 * cos;
            _m02 += _m00 * r02 + _m01 * r12;
            _m12 += _m10 * r02 + _m11 * r12;
            _m00 = m00;
            _m01 = m01;
            _m10 = m10;
            _m11 = m11;
        }

        public Point2D Transform(Point2D p)
        {
            return new Point2D(_m00 * p.X + _m01 * p.Y + _m02, _m10 * p.X + _m11 * p.Y + _m12);
        }

        /// <summary>
        /// Maps numPts points stored as X,Y pairs from srcPts (starting at srcOff) into dstPts
        /// (starting at dstOff). Source and destination may be the same array at the same offset.
        /// </summary>
        public virtual void Transform(double[] srcPts, int srcOff, double[] dstPts, int dstOff, int numPts)
        {
            for (int i = 0; i < numPts; i++)
            {
                double x = srcPts[srcOff++];
                double y = srcPts[srcOff++];
                dstPts[dstOff++] = _m00 * x + _m01 * y + _m02;
                dstPts[dstOff++] = _m10 * x + _m11 * y + _m12;
            }
        }

        public override string ToString()
        {
            return "[[" + _m00 + ", " + _m01 + ", " + _m02 + "], [" + _m10 + ", " + _m11 + ", " + _m12 + "]]";
        }

        #endregion
    }
}
