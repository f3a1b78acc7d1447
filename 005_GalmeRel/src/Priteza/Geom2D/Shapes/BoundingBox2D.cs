using System;

namespace Priteza.Geom2D.Shapes
{
    /// <summary>
    /// An axis-aligned box that grows to take in each added point. Empty until the first point.
    /// </summary>
    public class BoundingBox2D
    {
        private double _minX = double.PositiveInfinity;
        private double _minY = double.PositiveInfinity;
        private double _maxX = double.NegativeInfinity;
        private double _maxY = double.NegativeInfinity;

        public void Add(Point2D p)
        {
            _minX = Math.Min(_minX, p.X);
            _minY = Math.Min(_minY, p.Y);
            _maxX = Math.Max(_maxX, p.X);
            _maxY = Math.Max(_maxY, p.Y);
        }

        /// <summary>
        /// Width times height; 0 while the box is empty.
        /// </summary>
        public double Area
        {
            get
            {
                if (_minX > _maxX)
                {
                    return 0;
                }
                return (_maxX - _minX) * (_maxY - _minY);
            }
        }
    }
}
