using System.Collections.Generic;

namespace Priteza.Geom2D.Shapes
{
	/// <summary>
	/// Wraps a path iterator and hands out its curves as runs of LineTo segments. A curve is halved
	/// again and again until every piece's control points lie within the flatness of the piece's
	/// chord, or until the pieces have been halved limit times.
	/// </summary>
	public class FlatteningPathIterator : PathIterator
	{
		private const int DefaultLimit = 10;

		private readonly PathIterator _src;
		private readonly double _flatnessSq;
		private readonly int _limit;
		private readonly double[] _srcCoords = new double[6];

		// End points of the lines that stand for the current source segment, as x, y pairs.
		private readonly List<double> _points = new List<double>();
		private int _index;
		private PathIteratorSeg _type;
		private bool _done;

		private double _curX;
		private double _curY;
		private double _moveX;
		private double _moveY;

		public FlatteningPathIterator(PathIterator src, double flatness)
			: this(src, flatness, DefaultLimit)
		{
		}

		public FlatteningPathIterator(PathIterator src, double flatness, int limit)
		{
			_src = src;
			_flatnessSq = flatness * flatness;
			_limit = limit;
			Fetch();
		}

		public bool IsDone()
		{
			return _done;
		}

		public void Next()
		{
			_index += 2;
			if (_index >= _points.Count)
			{
				_src.Next();
				Fetch();
			}
		}

		/// <summary>
		/// Writes only the point of the segment (two values): MoveTo and LineTo carry one point,
		/// Close none.
		/// </summary>
		public PathIteratorSeg CurrentSegment(double[] coords)
		{
			if (_type != PathIteratorSeg.Close)
			{
				coords[0] = _points[_index];
				coords[1] = _points[_index + 1];
			}
			return _type;
		}

		private void Fetch()
		{
			_points.Clear();
			_index = 0;
			if (_src.IsDone())
			{
				_done = true;
				return;
			}
			double[] c = _srcCoords;
			switch (_src.CurrentSegment(c))
			{
				case PathIteratorSeg.MoveTo:
					_type = PathIteratorSeg.MoveTo;
					_moveX = _curX = c[0];
					_moveY = _curY = c[1];
					_points.Add(c[0]);
					_points.Add(c[1]);
					break;
				case PathIteratorSeg.LineTo:
					_type = PathIteratorSeg.LineTo;
					_curX = c[0];
					_curY = c[1];
					_points.Add(c[0]);
					_points.Add(c[1]);
					break;
				case PathIteratorSeg.QuadTo:
					_type = PathIteratorSeg.LineTo;
					AddQuad(_curX, _curY, c[0], c[1], c[2], c[3], 0);
					_curX = c[2];
					_curY = c[3];
					break;
				case PathIteratorSeg.CubicTo:
					_type = PathIteratorSeg.LineTo;
					AddCubic(_curX, _curY, c[0], c[1], c[2], c[3], c[4], c[5], 0);
					_curX = c[4];
					_curY = c[5];
					break;
				default:
					_type = PathIteratorSeg.Close;
					_curX = _moveX;
					_curY = _moveY;
					// Close carries no point but still takes one step of the iteration.
					_points.Add(_moveX);
					_points.Add(_moveY);
					break;
			}
		}

		private void AddQuad(double x0, double y0, double cx, double cy, double x1, double y1, int level)
		{
			if (level >= _limit || SegDistSq(x0, y0, x1, y1, cx, cy) <= _flatnessSq)
			{
				_points.Add(x1);
				_points.Add(y1);
				return;
			}
			// Halving: the midpoints of the control polygon, then the midpoint of those.
			double ax = (x0 + cx) / 2, ay = (y0 + cy) / 2;
			double bx = (cx + x1) / 2, by = (cy + y1) / 2;
			double mx = (ax + bx) / 2, my = (ay + by) / 2;
			AddQuad(x0, y0, ax, ay, mx, my, level + 1);
			AddQuad(mx, my, bx, by, x1, y1, level + 1);
		}

		private void AddCubic(double x0, double y0, double c1x, double c1y, double c2x, double c2y,
			double x1, double y1, int level)
		{
			if (level >= _limit ||
				(SegDistSq(x0, y0, x1, y1, c1x, c1y) <= _flatnessSq &&
				 SegDistSq(x0, y0, x1, y1, c2x, c2y) <= _flatnessSq))
			{
				_points.Add(x1);
				_points.Add(y1);
				return;
			}
			double ax = (x0 + c1x) / 2, ay = (y0 + c1y) / 2;
			double bx = (c1x + c2x) / 2, by = (c1y + c2y) / 2;
			double cx = (c2x + x1) / 2, cy = (c2y + y1) / 2;
			double abx = (ax + bx) / 2, aby = (ay + by) / 2;
			double bcx = (bx + cx) / 2, bcy = (by + cy) / 2;
			double mx = (abx + bcx) / 2, my = (aby + bcy) / 2;
			AddCubic(x0, y0, ax, ay, abx, aby, mx, my, level + 1);
			AddCubic(mx, my, bcx, bcy, cx, cy, x1, y1, level + 1);
		}

		/// <summary>
		/// Squared distance from (px, py) to the segment (x0, y0)-(x1, y1).
		/// </summary>
		private static double SegDistSq(double x0, double y0, double x1, double y1, double px, double py)
		{
			double dx = x1 - x0;
			double dy = y1 - y0;
			double lenSq = dx * dx + dy * dy;
			double t = lenSq > 0 ? ((px - x0) * dx + (py - y0) * dy) / lenSq : 0;
			if (t < 0) t = 0;
			else if (t > 1) t = 1;
			double ex = px - (x0 + t * dx);
			double ey = py - (y0 + t * dy);
			return ex * ex + ey * ey;
		}
	}
}
