/*
 * Projects 3D points into a 2D frame given by basePoint and axes ortX and ortY. Rows 0 to 2 hold
 * the axes as columns, and row 3 holds minus the dot product of basePoint with each axis, so
 * Transform yields dot(p - basePoint, ortX) and dot(p - basePoint, ortY). With basePoint (1,0,0),
 * ortX (1,0,0) and ortY (0,1,0), point (3,2,5) maps to (2,2).
 */
using GalmeRel;

namespace Priteza.Geom3D
{
    public class Matrix43
    {
        private readonly double[,] m_values;
        public Matrix43(Float3 basePoint, Float3 ortX, Float3 ortY)
        {
            m_values = new[,]
                           {
                               {ortX.X, ortY.X},
                               {ortX.Y, ortY.Y},
                               {ortX.Z, ortY.Z},
                               {-MultiplyVectorsResult(basePoint, ortX), -MultiplyVectorsResult(basePoint, ortY)}
                           };
        }

        private Matrix43()
        {
            m_values = new double[4, 2];
        }

        /// <summary>
        /// Reads report an implicit third column, 1 in row 3 and 0 elsewhere; the setter has no
        /// such case and indexes the 2-column array directly.
        /// </summary>
        public double this[int row, int col]
        {
            get
            {
                if (col == 2)
                    return row == 3 ? 1 : 0;
                return m_values[row, col];
            }
            set { m_values[row, col] = value; }
        }

        /// <summary>
        /// Folds m1 ahead of this projection. Rows 0 to 2 take m1's linear part times the axes, and
        /// row 3 takes m1's translation row times the axes plus the existing offset. Transform on
        /// the result therefore equals projecting m1.TransformPoint(p), apart from float rounding.
        /// </summary>
        public static Matrix43 operator *(Matrix4D m1, Matrix43 m2)
        {
            Matrix43 res = new Matrix43();
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 2; j++)
                {
                    double value = 0;
                    for (int k = 0; k < 3; k++)
                    {
                        value += m1[i,k] * m2[k,j];
                    }
                    res[i, j] = value;
                }
            }

            for (int j = 0; j < 2; j++)
            {
                double value = 0;
                for (int k = 0; k < 3; k++)
                {
                    value += m1[3, k] *m2[k, j];
                }
                res[3, j] = value + m2[3, j];
            }
            return res;
        }

        public Float2 Transform(Float3 p)
        {
            return new Float2((float)(p.X * m_values[0, 0] + p.Y * m_values[1, 0] + p.Z * m_values[2, 0] + m_values[3, 0]), (float)(p.X * m_values[0, 1] + p.Y * m_values[1, 1] + p.Z * m_values[2, 1] + m_values[3, 1]));
        }

        private static double MultiplyVectorsResult(Float3 v1, Float3 v2)
        {
            return v1.X * v2.X + v1.Y * v2.Y + v1.Z * v2.Z;
        }

    }
}
