/*
 * Computes squared Euclidean distances for a k-d tree, both between two points and from a point to
 * an axis-aligned box given by its min and max corners. Both return squared values, which order
 * points the same way as true distances.
 */
namespace KDTree
{
    /// <summary>
    /// Square Euclidean distance functions that defines a distance
    /// in the form of d(x, y)^2 = (x1-y1)^2 + (x2-y2)^2 + ... + (xn-yn)^2 
    /// </summary>
    public class SquareEuclideanDistanceFunction : DistanceFunctions
    {
        public SquareEuclideanDistanceFunction()
        {
        }

        public float Distance(float[] p1, float[] p2)
        {
            float dist = 0f;
            // The loop runs over p1's length, so p2 must have at least as many coordinates.
            for (int i = 0; i < p1.Length; i++)
            {
                float d = (p1[i] - p2[i]);
                dist += d * d;
            }
            return dist;
        }

        public float DistanceToRectangle(float[] point, float[] min, float[] max)
        {
            float dist = 0f;
            float d = 0f;

            for (int i = 0; i < point.Length; i++)
            {
                d = 0f;
                // A coordinate inside [min, max] adds nothing. For example, the point (5,1) with
                // box min (0,0) and max (3,4) gives 2*2+0 = 4.
                if (point[i] > max[i])
                {
                    d = point[i] - max[i];
                }
                else if (point[i] < min[i])
                {
                    d = point[i] - min[i];
                }

                dist += d * d;
            }
            return dist;
        }
    }
}
