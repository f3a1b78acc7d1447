/*
 * Determines and reverses the winding direction of a closed 2D ring of points.
 * GetRingBypassDirection classifies a ring by the sign of an accumulated edge sum, and Flip
 * inverts such a result; the two share no state.
 */
using System;
using System.Collections.Generic;

using Priteza.Geom2D;

namespace GalmeRel
{
    public class DirectionCalculator
    {

        public DirectionCalculator()
        {
        }

        /// <summary>
        /// Unknown maps to itself, and any value outside the three named members throws
        /// ArgumentException.
        /// </summary>
        public static Directions Flip(Directions dir)
        {
            switch (dir)
            {
                case Directions.Clockwise:
                    {
                        return Directions.Counterclockwise;
                    }
                case Directions.Counterclockwise:
                    {
                        return Directions.Clockwise;
                    }
                case Directions.Unknown:
                    {
                        return Directions.Unknown;
                    }
                default:
                    {
                        throw new System.ArgumentException("Unexpected value", "dir");
                    }
            }
        }

        public static Directions GetRingBypassDirection(List<Float2> points)
        {
            int count = points.Count;
            if (count < 3)
            {
                return Directions.Unknown;
            }

            float accumulator = 0.0f;
            // Starting from the last point makes the first pair the closing edge, so the ring
            // counts as closed without repeating its first point.
            Float2 point1 = points[count - 1];
            for (int i = 0; i < count; i++)
            {
                Float2 point2 = points[i];
                // Each edge adds (x2+x1)(y2-y1), and the total equals twice the signed area; for
                // the square (0,0),(1,0),(1,1),(0,1) only the edge (1,0)->(1,1) is nonzero, adding
                // 2.
                accumulator += (point2.X + point1.X) * (point2.Y - point1.Y);
                point1 = point2;
            }

            // A positive sum means counterclockwise with Y pointing up, so that square is
            // Counterclockwise; a zero sum, as for collinear points, gives Unknown.
            if (accumulator > 0)
            {
                return Directions.Counterclockwise;
            }
            else if (accumulator < 0)
            {
                return Directions.Clockwise;
            }
            else
            {
                return Directions.Unknown;
            }
        }
    }
}
