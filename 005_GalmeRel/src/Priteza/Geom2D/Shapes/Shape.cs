namespace Priteza.Geom2D.Shapes
{
    public interface Shape
    {
        Rectangle2D GetBounds();

        /// <summary>
        /// The outline with each point mapped through at; a null at leaves the points as they are.
        /// </summary>
        PathIterator GetPathIterator(AffineTransform at);

        /// <summary>
        /// As <see cref="GetPathIterator(AffineTransform)"/>, with curves replaced by straight
        /// lines that stay within flatness of them.
        /// </summary>
        PathIterator GetPathIterator(AffineTransform at, double flatness);

        bool Contains(Point2D p);
    }
}
