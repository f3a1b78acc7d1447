namespace Priteza.Geom2D.Shapes
{
    /// <summary>
    /// One piece of an outline (a line, a curve or an arc) that runs from GetP1() to GetP2().
    /// </summary>
    public abstract class ShapePart : Shape
    {
        public abstract Point2D GetP1();

        public abstract Point2D GetP2();

        /// <summary>
        /// The box around every point the path visits, control points included.
        /// </summary>
        public virtual Rectangle2D GetBounds()
        {
            double minX = double.PositiveInfinity;
            double minY = double.PositiveInfinity;
            double maxX = double.NegativeInfinity;
            double maxY = double.NegativeInfinity;
            double[] coords = new double[6];
            for (PathIterator it = GetPathIterator(null); !it.IsDone(); it.Next())
            {
                PathIteratorSeg type = it.CurrentSegment(coords);
                int count = type == PathIteratorSeg.CubicTo ? 3 : type == PathIteratorSeg.QuadTo ? 2 : type == PathIteratorSeg.Close ? 0 : 1;
                for (int i = 0; i < count * 2; i += 2)
                {
                    if (coords[i] < minX) minX = coords[i];
                    if (coords[i] > maxX) maxX = coords[i];
                    if (coords[i + 1] < minY) minY = coords[i + 1];
                    if (coords[i + 1] > maxY) maxY = coords[i + 1];
                }
            }
            if (minX > maxX)
            {
                return new Rectangle2D(0, 0, 0, 0);
            }
            return new Rectangle2D(minX, minY, maxX - minX, maxY - minY);
        }

        public abstract PathIterator GetPathIterator(AffineTransform at);

        public abstract PathIterator GetPathIterator(AffineTransform at, double flatness);

        public abstract bool Contains(Point2D p);
    }
}
