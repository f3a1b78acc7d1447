/*
 * An affine 3D transform in row-vector form, stored as a 4x3 array of doubles. Rows 0 to 2 are the
 * linear part and row 3 the translation; the indexer adds an implicit fourth column of 0, 0, 0, 1
 * on read. Points map as p times rows 0 to 2 plus row 3, while vectors skip row 3. Build* methods
 * return standalone matrices. Translate, Scale and Rotate build the same matrix and fold it into
 * this one through Transform, which swaps in a new array. Inverse combines Determinant with signed
 * minors from AlgebrjichneDopovnennia.
 */
using System;
using System.Diagnostics;
using GalmeRel;

namespace Priteza.Geom3D
{
    [DebuggerDisplay("([{m_values[0,0].ToString(\"F2\")},{m_values[0,1].ToString(\"F2\")},{m_values[0,2].ToString(\"F2\")}]"
        + "[{m_values[1,0].ToString(\"F2\")},{m_values[1,1].ToString(\"F2\")},{m_values[1,2].ToString(\"F2\")}]"
        + "[{m_values[2,0].ToString(\"F2\")},{m_values[2,1].ToString(\"F2\")},{m_values[2,2].ToString(\"F2\")}]"
        + "[{m_values[3,0].ToString(\"F2\")},{m_values[3,1].ToString(\"F2\")},{m_values[3,2].ToString(\"F2\")}])")]
    [Serializable]
    public class Matrix4D 
    {
        /// <summary>
        /// Row-major 4x3 storage. Transform replaces the array rather than writing into it, while
        /// the indexer setter does write in place.
        /// </summary>
        private double[,] m_values;

        //---------------------------------------------------------------------
        // Constructors

        /// <summary>
        /// identity matrix
        /// </summary>
        public Matrix4D()
        {
            m_values = new double[4, 3] { { 1.0f, 0.0f, 0.0f },
                            { 0.0f, 1.0f, 0.0f },
                            { 0.0f, 0.0f, 1.0f },
                            { 0.0f, 0.0f, 0.0f } };

        }

        /// <summary>
        /// Uniform scale: identity with scale on the diagonal and zero translation.
        /// </summary>
        public Matrix4D(Double scale)
        {
            m_values = new double[4, 3] { { 1.0f, 0.0f, 0.0f },
                            { 0.0f, 1.0f, 0.0f },
                            { 0.0f, 0.0f, 1.0f },
                            { 0.0f, 0.0f, 0.0f } };

            m_values[0, 0] = scale;
            m_values[1, 1] = scale;
            m_values[2, 2] = scale;
        }

        /// <summary>
        /// translation matrix
        /// </summary>
        public Matrix4D(Double dx, Double dy, Double dz)
        {
            m_values = new double[4, 3] { { 1.0f, 0.0f, 0.0f },
                            { 0.0f, 1.0f, 0.0f },
                            { 0.0f, 0.0f, 1.0f },
                            { dx, dy, dz	} };

        }

        /// <summary>
        /// Fills the array row by row, with the fourth row as the translation.
        /// </summary>
        public Matrix4D(Double a11, Double a12, Double a13,
            Double a21, Double a22, Double a23,
            Double a31, Double a32, Double a33,
            Double a41, Double a42, Double a43)
        {
            m_values = new double[4, 3] { { a11, a12, a13 },
                            { a21, a22, a23 },
                            { a31, a32, a33 },
                            { a41, a42, a43 }, };
        }

        /// <summary>
        /// Linear part only; the translation row is zero.
        /// </summary>
        public Matrix4D(Double a11, Double a12, Double a13,
            Double a21, Double a22, Double a23,
            Double a31, Double a32, Double a33)
        {
            m_values = new double[4, 3] { { a11, a12, a13 },
                            { a21, a22, a23 },
                            { a31, a32, a33 },
                            { 0, 0, 0 }, };
        }

        /// <summary>
        /// Reading column 3 gives 1 only in row 3, so callers can treat the matrix as 4x4. The
        /// setter has no such case, and column 3 indexes past the array.
        /// </summary>
        public double this[int row, int col]
        {
            get
            {
                if (col == 3)
                    return row == 3 ? 1 : 0;
                return m_values[row, col];
            }
            set { m_values[row, col] = value; }
        }

        internal void Lock()
        {
        }

        /// <summary>
        /// Row-vector product plus row 3, accumulated in double and cast to float per component;
        /// under the translation matrix (1, 2, 3), the origin maps to (1, 2, 3).
        /// </summary>
        public Float3 TransformPoint(Float3 p)
        {
            float[] a = new float[3];

            for (var i = 0; i < 3; i++)
            {
                double v = 0.0f;

                for (var j = 0; j < 3; j++)
                    v += p[j] * this[j, i];

                a[i] = (float)(v + this[3, i]);
            }

            return new Float3(a[0], a[1], a[2]);
        }

        /// <summary>
        /// Same as TransformPoint without row 3, so translation has no effect on directions.
        /// </summary>
        public Float3 TransformVector(Float3 v)
        {

            float[] a = new float[3];


            for (var i = 0; i < 3; i++)
            {
                double f = 0.0f;

                for (var j = 0; j < 3; j++)
                    f += v[j] * this[j, i];

                a[i] = (float)f;
            }

            return new Float3(a[0], a[1], a[2]);
        }

        /// <summary>
        /// Returns this same instance, not a copy.
        /// </summary>
        public Matrix4D BuildMatrix()
        {
            return this;
        }
        #region Matrix Operations

        /// <summary>
        /// Sets res[i,j] to the sum over k of m2[i,k] * m1[k,j], which is the row-vector product m2
        /// times m1. Row 3 is m2's translation passed through m1's linear part, plus m1's
        /// translation. TransformPoint on the result therefore applies m2 first and then m1.
        /// </summary>
        public static Matrix4D operator *(Matrix4D m1, Matrix4D m2)
        {
            Matrix4D res = new Matrix4D();

            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    double value = 0.0f;
                    for (int k = 0; k < 3; k++)
                    {
                        value += m1[k, j] * m2[i, k];
                    }
                    res[i, j] = value;
                }
            }

            for (int j = 0; j < 3; j++)
            {
                double value = 0.0f;
                for (int k = 0; k < 3; k++)
                {
                    value += m1[k, j] * m2[3, k];
                }
                res[3, j] = value + m1[3, j];
            }

            return res;

        }

        /// <summary>
        /// Same arithmetic as operator* with this as m1 and m as m2, so afterwards a point passes
        /// through m first and then the old transform. Example: Scale(2) followed by Translate(1,
        /// 0, 0) maps the origin to (2, 0, 0).
        /// </summary>
        public void Transform(Matrix4D m)
        {
            double[,] a = m_values;
            double[,] b = m.m_values;

            // build new data
            double[,] c = new double[4, 3];

            int i, j, k;

            // [3][3]*[4][3] -- ok
            for (i = 0; i < 3; i++)
            {
                for (j = 0; j < 3; j++)
                {
                    double v = 0.0f;

                    for (k = 0; k < 3; k++)
                        v += a[k, j] * b[i, k];

                    c[i, j] = v;
                }
            }

            // m2 row 3
            for (j = 0; j < 3; j++)
            {
                double v = 0.0f;

                for (k = 0; k < 3; k++)
                    v += a[k, j] * b[3, k];

                c[3, j] = v + a[3, j];
            }

            // The result goes into a new array only after all twelve entries are computed, because
            // the loops keep reading a and b; writing into a in place would feed partial results
            // into later entries.
            m_values = c;
        }
        #endregion Matrix Operations

        /// <summary>
        /// Prepends a translation; see Transform for the resulting order.
        /// </summary>
        public void Translate(Double dx, Double dy, Double dz)
        {
            Matrix4D m = BuildTranslation(dx, dy, dz);
            Transform(m);
        }

        public static Matrix4D BuildTranslation(Double dx, Double dy, Double dz)
        {
            return new Matrix4D(dx, dy, dz);
        }

        public void Scale(Double scaleX, Double scaleY, Double scaleZ)
        {
            Matrix4D m = BuildScale(scaleX, scaleY, scaleZ);
            Transform(m);
        }

        public static Matrix4D BuildScale(Double scaleX, Double scaleY, Double scaleZ)
        {
            Matrix4D m = new Matrix4D();

            m[0, 0] = scaleX; m[1, 1] = scaleY; m[2, 2] = scaleZ;
            return m;
        }

        public void Scale(Double value)
        {
            Matrix4D m = BuildScale(value);
            Transform(m);
        }

        public static Matrix4D BuildScale(Double scale)
        {
            return new Matrix4D(scale);
        }

        public void Rotate(Double rotX, Double rotY, Double rotZ, Double rotAngle)
        {
            Matrix4D m = BuildRotation(rotX, rotY, rotZ, rotAngle);
            Transform(m);
        }

        /// <summary>
        /// Each call prepends its rotation, so a point ends up rotated about Z first, then Y, then
        /// X, then by the previous transform.
        /// </summary>
        public void Rotate(Double ortXAngle, Double ortYAngle, Double ortZAngle)
        {
            RotateX(ortXAngle);
            RotateY(ortYAngle);
            RotateZ(ortZAngle);
        }
        public void RotateX(Double angle)
        {
            Rotate(1, 0, 0, angle);
        }

        public static Matrix4D BuildRotationX(Double angle)
        {
            return BuildRotation(1, 0, 0, angle);
        }

        public void RotateY(Double angle)
        {
            Rotate(0, 1, 0, angle);
        }

        public static Matrix4D BuildRotationY(Double angle)
        {
            return BuildRotation(0, 1, 0, angle);
        }

        public void RotateZ(Double angle)
        {
            Rotate(0, 0, 1, angle);
        }

        public static Matrix4D BuildRotationZ(Double angle)
        {
            return BuildRotation(0, 0, 1, angle);
        }

        /// <summary>
        /// Rotation by rotAngle radians (Math.Cos and Math.Sin) about the axis (rotX, rotY, rotZ),
        /// taken as given without normalizing. Only the 3x3 part is set, and translation stays
        /// zero. For axis (0,0,1) at 90 degrees, entry [0,1] is 0 - 1 * 1 = -1, so TransformPoint
        /// turns (1,0,0) into (0,-1,0).
        /// </summary>
        public static Matrix4D BuildRotation(Double rotX, Double rotY, Double rotZ, Double rotAngle)
        {
            double cosA = Math.Cos(rotAngle);
            double sinA = Math.Sin(rotAngle);

            return new Matrix4D(rotX * rotX + (1.0f - rotX * rotX) * cosA, rotX * rotY * (1.0f - cosA) - rotZ * sinA, rotX * rotZ * (1.0f - cosA) + rotY * sinA,
                rotX * rotY * (1.0f - cosA) + rotZ * sinA, rotY * rotY + (1.0f - rotY * rotY) * cosA, rotY * rotZ * (1.0f - cosA) - rotX * sinA,
                rotX * rotZ * (1.0f - cosA) - rotY * sinA, rotY * rotZ * (1.0f - cosA) + rotX * sinA, rotZ * rotZ + (1.0f - rotZ * rotZ) * cosA);

        }

        /// <summary>
        /// Normalizes first, so any nonzero axis length yields a proper rotation.
        /// </summary>
        public static Matrix4D BuildRotation(Float3 v, Double rotAngle)
        {
            v.Normalize();
            return BuildRotation(v.X, v.Y, v.Z, rotAngle);
        }


        /// <summary>
        /// inverse matrix 
        /// </summary>
        /// <returns>inverse 4x3 matrix if success (the matrix determinant is not too small, else NULL)</returns>
        public Matrix4D Inverse
        {
            // A new matrix is computed on every read.
            get
            {
                double det = Determinant;
                if (Math.Abs(det) < 1e-10)
                    return null;
                {
                    double k = 1.0f / det;

                    Matrix4D res = new Matrix4D();
                    // Entry [i,j] is the value at (j,i) from AlgebrjichneDopovnennia times 1/det.
                    // The swapped indices transpose the signed minors, and i = 3 takes its
                    // column-3 branch, a 3x3 determinant that includes the translation row.
                    for (int i = 0; i < 4; i++)
                        for (int j = 0; j < 3; j++)
                            res[i, j] = k * AlgebrjichneDopovnennia(j, i);
                    return res;
                }
            }
        }

        /// <summary>
        /// Expansion along the first row of [[a,b,c],[d,e,f],[g,h,j]]; for the identity this gives
        /// 1 * (1 * 1 - 0 * 0) = 1.
        /// </summary>
        public static double Det(double a, double b, double c, double d, double e, double f, double g, double h, double j)
        {
            return a * (e * j - h * f) - b * (d * j - g * f) + c * (d * h - e * g);
        }

        /// <summary>
        /// Uses only the upper 3x3, so translation does not affect it.
        /// </summary>
        public double Determinant
        {
            get
            {
                return Det(this[0, 0], this[0, 1], this[0, 2], this[1, 0], this[1, 1], this[1, 2], this[2, 0], this[2, 1], this[2, 2]);
            }
        }

        /// <summary>
        /// row must be 0 to 2; it selects the other two rows b and c with signs +, -, +. A column
        /// of 0 to 2 selects the other two columns and flips the sign for column 1, giving the 2x2
        /// minor signed (-1)^(row+col); for the identity at (0,0) this is 1. Column 3 negates the
        /// sign again and takes a 3x3 determinant over rows b, c and 3. Any other row, or a
        /// negative column, throws ArgumentException.
        /// </summary>
        private double AlgebrjichneDopovnennia(int row, int col)
        {
            int b, c;

            double k;

            switch (row)
            {
                case 0: b = 1; c = 2; k = 1; break;
                case 1: b = 0; c = 2; k = -1; break;
                case 2: b = 0; c = 1; k = 1; break;
                default: throw new ArgumentException("row = " + row);
            }

            if (col < 3)
            {
                int i, j;

                switch (col)
                {
                    case 0: i = 1; j = 2; break;
                    case 1: i = 0; j = 2; k = -k; break;
                    case 2: i = 0; j = 1; break;
                    default: throw new ArgumentException("col = " + col);
                }

                return k * (m_values[b, i] * m_values[c, j] - m_values[b, j] * m_values[c, i]);
            }
            else
            {
                k *= -1;
                return k * Det(this[b, 0], this[c, 0], this[3, 0], this[b, 1], this[c, 1], this[3, 1], this[b, 2], this[c, 2], this[3, 2]);
            }
        }
        /// <summary>
        /// Transforming a fresh identity by this reproduces all twelve entries in a new array, so
        /// the copy shares no storage with this matrix.
        /// </summary>
        public Matrix4D Clone()
        {
            Matrix4D res = new Matrix4D();
            res.Transform(this);
            return res;
        }

        /// <summary>
        /// Builds a rotation whose third row is d = -direction. The first two rows complete the
        /// frame: x is world Z minus its component along d, normalized, and y is d cross x. When d
        /// is nearly parallel to Z, x becomes (d.Z, 0, -d.X) and y becomes world Y. direction is
        /// used unnormalized, so the rows have unit length only if it does.
        /// </summary>
        public static Matrix4D BuildRotationFromDirection(Float3 direction)
        {
            Float3 d = -direction;

            Matrix4D matrix = new Matrix4D();
            Float3 x = new Float3(0, 0, 1);
            Float3 y;

            float znew = d.Z;

            // Bounds just inside ±1 catch directions along Z, where removing the d component would
            // leave x near zero.
            if (znew > -0.999999999 && znew < 0.999999999)
            {
                x = x - d * znew;
                x.Normalize();
                y = Float3.Cross(d, x);
            }
            else
            {
                x = new Float3(d.Z, 0, -d.X);
                y = new Float3(0, 1, 0);
            }


            matrix[0, 0] = x.X;
            matrix[0, 1] = x.Y;
            matrix[0, 2] = x.Z;

            matrix[1, 0] = y.X;
            matrix[1, 1] = y.Y;
            matrix[1, 2] = y.Z;

            matrix[2, 0] = d.X;
            matrix[2, 1] = d.Y;
            matrix[2, 2] = d.Z;

            matrix[3, 0] = 0;
            matrix[3, 1] = 0;
            matrix[3, 2] = 0;

            return matrix;
        }

        /// <summary>
        /// Compares all twelve stored entries with tolerance 1e-5; a null argument gives false.
        /// </summary>
        public bool EqualMatrix(Matrix4D m)
        {
            if (m == null)
                return false;
            double[,] vals = m.m_values;
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 3; j++)
                    if (Math.Abs(m_values[i, j] - vals[i, j]) > 1e-5)
                        return false;
            return true;
        }

    }
}
