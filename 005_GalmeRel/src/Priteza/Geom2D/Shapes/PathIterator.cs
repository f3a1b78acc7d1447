namespace Priteza.Geom2D.Shapes
{
    /// <summary>
    /// Walks the outline of a shape one segment at a time:
    /// <c>for (var it = shape.GetPathIterator(null); !it.IsDone(); it.Next()) { ... }</c>
    /// </summary>
    public interface PathIterator
    {
        bool IsDone();

        void Next();

        /// <summary>
        /// Writes the points of the current segment into coords as X,Y pairs (one pair for MoveTo
        /// and LineTo, two for QuadTo, three for CubicTo, none for Close), so coords needs room for
        /// six values.
        /// </summary>
        PathIteratorSeg CurrentSegment(double[] coords);
    }
}
