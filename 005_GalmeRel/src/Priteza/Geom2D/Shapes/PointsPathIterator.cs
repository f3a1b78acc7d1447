namespace Priteza.Geom2D.Shapes
{
    /// <summary>
    /// Iterates a fixed list of segments whose points are stored as X,Y pairs, mapping each point
    /// through an optional transform as it is read. Serves the simple shapes (lines, rectangles).
    /// </summary>
    internal class PointsPathIterator : PathIterator
    {
        private readonly PathIteratorSeg[] _types;
        private readonly double[] _coords;
        private readonly AffineTransform _transform;
        private int _index;
        private int _coordIndex;

        public PointsPathIterator(PathIteratorSeg[] types, double[] coords, AffineTransform transform)
        {
            _types = types;
            _coords = coords;
            _transform = transform;
        }

        public bool IsDone()
        {
            return _index >= _types.Length;
        }

        public void Next()
        {
            _coordIndex += 2 * PointCount(_types[_index]);
            _index++;
        }

        public PathIteratorSeg CurrentSegment(double[] coords)
        {
            PathIteratorSeg type = _types[_index];
            int count = PointCount(type);
            if (_transform != null)
            {
                _transform.Transform(_coords, _coordIndex, coords, 0, count);
            }
            else
            {
                System.Array.Copy(_coords, _coordIndex, coords, 0, 2 * count);
            }
            return type;
        }

        private static int PointCount(PathIteratorSeg type)
        {
            switch (type)
            {
                case PathIteratorSeg.MoveTo:
                case PathIteratorSeg.LineTo:
                    return 1;
                case PathIteratorSeg.QuadTo:
                    return 2;
                case PathIteratorSeg.CubicTo:
                    return 3;
                default:
                    return 0;
            }
        }
    }
}
