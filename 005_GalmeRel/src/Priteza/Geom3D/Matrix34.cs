/*
 * A 3x3 array of doubles holding rows ortX, ortY and basePoint. The indexer reports an implicit
 * fourth column (1 in the base-point row, 0 elsewhere), so the matrix acts as a 3x4 homogeneous
 * matrix. Multiplying by a Matrix4D yields another Matrix34: the axis rows pass through the linear
 * part only, while the base-point row also picks up the translation. Multiplying by a Matrix43
 * collapses the result into a 2D AffineTransform.
 */
using GalmeRel;
using Priteza.Geom2D.Shapes;

namespace Priteza.Geom3D
{
    public class Matrix34
    {

        private readonly double[,] m_values;

        public Matrix34(Float3 basePoint, Float3 ortX, Float3 ortY)
        {
            m_values = new double[,]
                           {
                               {ortX.X, ortX.Y, ortX.Z},
                               {ortY.X, ortY.Y, ortY.Z},
                               {basePoint.X, basePoint.Y, basePoint.Z}
                           };
        }

        /// <summary>
        /// Zero-filled storage that the multiplication operators then write into.
        /// </summary>
        private Matrix34()
        {
            m_values = new double[3, 3];
        }

        /// <summary>
        /// Column 3 exists only for reading: the setter indexes the 3-column array directly.
        /// </summary>
        public double this[int row, int col]
        {
            get
            {
                if (col == 3)
                    return row == 2 ? 1 : 0;
                return m_values[row, col];
            }
            set { m_values[row, col] = value; }
        }


        /// <summary>
        /// Rows 0 and 1 are directions, so they use only the upper 3x3 of m2. Row 2 is a point and
        /// also adds m2 row 3, matching its implicit fourth-column 1.
        /// </summary>
        public static Matrix34 operator *(Matrix34 m1, Matrix4D m2)
        {
            Matrix34 res = new Matrix34();
            for (int i = 0; i < 2; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    double value = 0;
                    for (int k = 0; k < 3; k++)
                    {
                        value += m1[i, k] * m2[k, j];
                    }
                    res[i, j] = value;
                }
            }

            for (int j = 0; j < 3; j++)
            {
                double value = 0;
                for (int k = 0; k < 3; k++)
                {
                    value += m1[2, k] * m2[k, j];
                }
                res[2, j] = value + m2[3, j];
            }

            return res;
        }

        /// <summary>
        /// The 3x4 by 4x3 product. The 2x2 block from the axis rows is the linear part, and the
        /// base-point row plus m2 row 3 is the offset. They reach AffineTransform in the order
        /// res[0,0], res[1,0], res[0,1], res[1,1], then the offset.
        /// </summary>
        public static AffineTransform operator *(Matrix34 m1, Matrix43 m2)
        {
            double[,] res = new double[2,2];
            for (int i = 0; i < 2; i++)
            {
                for (int j = 0; j < 2; j++)
                {
                    double value = 0;
                    for (int k = 0; k < 3; k++)
                    {
                        value += m1[i, k] * m2[k, j];
                    }
                    res[i, j] = value;
                }
            }

            double[] last = new double[2];
            for (int j = 0; j < 2; j++)
            {
                double value = 0;
                for (int k = 0; k < 3; k++)
                {
                    value += m1[2, k] * m2[k, j];
                }
                last[j] =  value + m2[3, j];
            }
            return new AffineTransform(res[0, 0], res[1, 0], res[0, 1], res[1, 1], last[0], last[1]);
        }
    }
}
