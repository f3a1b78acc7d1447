using System;
using System.Collections.Generic;

namespace Priteza.Geom2D.Shapes
{
	/// <summary>
	/// A path built from subpaths of line, quadratic and cubic segments. Each segment kind is kept
	/// in one list and its end and control coordinates in another, in the order they were added.
	/// </summary>
	public class GeneralPath : Shape
	{
		private readonly List<PathIteratorSeg> _types = new List<PathIteratorSeg>();
		private readonly List<double> _coords = new List<double>();

		// Start of the current subpath, where ClosePath returns to.
		private double _moveX;
		private double _moveY;

		public GeneralPath()
		{
		}

		/// <summary>
		/// A closed polygon through the points in their order.
		/// </summary>
		public GeneralPath(Point2DCollection points)
		{
			for (int i = 0; i < points.Count; i++)
			{
				if (i == 0)
					MoveTo(points[i]);
				else
					LineTo(points[i]);
			}
			if (points.Count > 0)
				ClosePath();
		}

		#region Building

		public void MoveTo(double x, double y)
		{
			// Two MoveTo in a row: the later one replaces the earlier, which drew nothing.
			if (_types.Count > 0 && _types[_types.Count - 1] == PathIteratorSeg.MoveTo)
			{
				_coords[_coords.Count - 2] = x;
				_coords[_coords.Count - 1] = y;
			}
			else
			{
				_types.Add(PathIteratorSeg.MoveTo);
				_coords.Add(x);
				_coords.Add(y);
			}
			_moveX = x;
			_moveY = y;
		}

		public void MoveTo(Point2D p)
		{
			MoveTo(p.X, p.Y);
		}

		/// <summary>
		/// On an empty path the point starts the first subpath instead.
		/// </summary>
		public void LineTo(double x, double y)
		{
			if (StartIfEmpty(x, y))
				return;
			_types.Add(PathIteratorSeg.LineTo);
			_coords.Add(x);
			_coords.Add(y);
		}

		public void LineTo(Point2D p)
		{
			LineTo(p.X, p.Y);
		}

		public void QuadTo(double x1, double y1, double x2, double y2)
		{
			if (StartIfEmpty(x2, y2))
				return;
			_types.Add(PathIteratorSeg.QuadTo);
			_coords.Add(x1);
			_coords.Add(y1);
			_coords.Add(x2);
			_coords.Add(y2);
		}

		public void CurveTo(double x1, double y1, double x2, double y2, double x3, double y3)
		{
			if (StartIfEmpty(x3, y3))
				return;
			_types.Add(PathIteratorSeg.CubicTo);
			_coords.Add(x1);
			_coords.Add(y1);
			_coords.Add(x2);
			_coords.Add(y2);
			_coords.Add(x3);
			_coords.Add(y3);
		}

		/// <summary>
		/// Closes the current subpath back to its start; a second close in a row adds nothing.
		/// </summary>
		public void ClosePath()
		{
			if (_types.Count == 0 || _types[_types.Count - 1] == PathIteratorSeg.Close)
				return;
			_types.Add(PathIteratorSeg.Close);
		}

		/// <summary>
		/// Adds the segments of the shape. With connect set, the shape's first MoveTo becomes a
		/// LineTo from the current point (or is dropped when it lands on the current point), so the
		/// shape continues the current subpath.
		/// </summary>
		public void Append(Shape s, bool connect)
		{
			Append(s.GetPathIterator(null), connect);
		}

		public void Append(PathIterator pi, bool connect)
		{
			double[] c = new double[6];
			bool first = true;
			while (!pi.IsDone())
			{
				PathIteratorSeg seg = pi.CurrentSegment(c);
				switch (seg)
				{
					case PathIteratorSeg.MoveTo:
						if (first && connect && _types.Count > 0 && !IsClosed())
						{
							double lastX = _coords[_coords.Count - 2];
							double lastY = _coords[_coords.Count - 1];
							if (lastX != c[0] || lastY != c[1])
								LineTo(c[0], c[1]);
						}
						else
						{
							MoveTo(c[0], c[1]);
						}
						break;
					case PathIteratorSeg.LineTo:
						LineTo(c[0], c[1]);
						break;
					case PathIteratorSeg.QuadTo:
						QuadTo(c[0], c[1], c[2], c[3]);
						break;
					case PathIteratorSeg.CubicTo:
						CurveTo(c[0], c[1], c[2], c[3], c[4], c[5]);
						break;
					case PathIteratorSeg.Close:
						ClosePath();
						break;
				}
				first = false;
				pi.Next();
			}
		}

		private bool StartIfEmpty(double x, double y)
		{
			if (_types.Count > 0)
			{
				// After a close the next segment starts where the closed subpath began.
				if (_types[_types.Count - 1] == PathIteratorSeg.Close)
				{
					_types.Add(PathIteratorSeg.MoveTo);
					_coords.Add(_moveX);
					_coords.Add(_moveY);
				}
				return false;
			}
			MoveTo(x, y);
			return true;
		}

		#endregion

		#region State

		public int GetNumTypes()
		{
			return _types.Count;
		}

		public bool IsEmpty()
		{
			return _types.Count == 0;
		}

		/// <summary>
		/// True when the last segment closes its subpath.
		/// </summary>
		public bool IsClosed()
		{
			return _types.Count > 0 && _types[_types.Count - 1] == PathIteratorSeg.Close;
		}

		#endregion

		#region Transforms

		/// <summary>
		/// Moves the path so that the minimum corner of its bounds lies at the origin.
		/// </summary>
		public void Normalize()
		{
			if (_types.Count == 0)
				return;
			Rectangle2D bounds = GetBounds2D();
			double dx = bounds.X;
			double dy = bounds.Y;
			for (int i = 0; i < _coords.Count; i += 2)
			{
				_coords[i] -= dx;
				_coords[i + 1] -= dy;
			}
			_moveX -= dx;
			_moveY -= dy;
		}

		public GeneralPath CreateTransformedPath(AffineTransform t)
		{
			GeneralPath result = new GeneralPath();
			result.Append(GetPathIterator(t), false);
			return result;
		}

		#endregion

		#region Shape

		public Rectangle2D GetBounds()
		{
			return GetBounds2D();
		}

		/// <summary>
		/// The tight bounds of the path: curve segments add their extreme points, not their
		/// control points. An empty path has empty bounds at the origin.
		/// </summary>
		public Rectangle2D GetBounds2D()
		{
			if (_types.Count == 0)
				return new Rectangle2D(0, 0, 0, 0);

			double[] b = { double.MaxValue, double.MaxValue, double.MinValue, double.MinValue };
			double lastX = 0;
			double lastY = 0;
			int ci = 0;
			foreach (PathIteratorSeg seg in _types)
			{
				switch (seg)
				{
					case PathIteratorSeg.MoveTo:
					case PathIteratorSeg.LineTo:
						lastX = _coords[ci];
						lastY = _coords[ci + 1];
						AddToBounds(b, lastX, lastY);
						ci += 2;
						break;
					case PathIteratorSeg.QuadTo:
						QuadCurve2D.AddToBounds(b, lastX, lastY, _coords[ci], _coords[ci + 1],
							_coords[ci + 2], _coords[ci + 3]);
						lastX = _coords[ci + 2];
						lastY = _coords[ci + 3];
						ci += 4;
						break;
					case PathIteratorSeg.CubicTo:
						CubicCurve2D.AddToBounds(b, lastX, lastY, _coords[ci], _coords[ci + 1],
							_coords[ci + 2], _coords[ci + 3], _coords[ci + 4], _coords[ci + 5]);
						lastX = _coords[ci + 4];
						lastY = _coords[ci + 5];
						ci += 6;
						break;
				}
			}
			return new Rectangle2D(b[0], b[1], b[2] - b[0], b[3] - b[1]);
		}

		public PathIterator GetPathIterator(AffineTransform at)
		{
			return new PointsPathIterator(_types.ToArray(), _coords.ToArray(), at);
		}

		public PathIterator GetPathIterator(AffineTransform at, double flatness)
		{
			return new FlatteningPathIterator(GetPathIterator(at), flatness);
		}

		/// <summary>
		/// Inside by the non-zero winding rule; open subpaths count as closed.
		/// </summary>
		public bool Contains(Point2D p)
		{
			return ContainsPoint(GetPathIterator(null), p.X, p.Y);
		}

		#endregion

		#region Helpers

		/// <summary>
		/// Widens the bounds {minX, minY, maxX, maxY} to take in the point.
		/// </summary>
		internal static void AddToBounds(double[] b, double x, double y)
		{
			if (x < b[0]) b[0] = x;
			if (y < b[1]) b[1] = y;
			if (x > b[2]) b[2] = x;
			if (y > b[3]) b[3] = y;
		}

		/// <summary>
		/// Non-zero winding test of the point against the path, its curves flattened finely
		/// enough for the size of the path. Every subpath is taken as closed.
		/// </summary>
		internal static bool ContainsPoint(PathIterator pi, double x, double y)
		{
			GeneralPath path = new GeneralPath();
			path.Append(pi, false);
			if (path._types.Count == 0)
				return false;
			Rectangle2D bounds = path.GetBounds2D();
			if (x < bounds.X || y < bounds.Y || x > bounds.X + bounds.Width || y > bounds.Y + bounds.Height)
				return false;
			double flatness = Math.Max(bounds.Width, bounds.Height) * 1e-4;

			PathIterator flat = new FlatteningPathIterator(path.GetPathIterator(null), flatness, 16);
			double[] c = new double[6];
			double startX = 0, startY = 0, lastX = 0, lastY = 0;
			int winding = 0;
			bool open = false;
			while (!flat.IsDone())
			{
				switch (flat.CurrentSegment(c))
				{
					case PathIteratorSeg.MoveTo:
						if (open)
							winding += Crossing(lastX, lastY, startX, startY, x, y);
						startX = lastX = c[0];
						startY = lastY = c[1];
						open = true;
						break;
					case PathIteratorSeg.LineTo:
						winding += Crossing(lastX, lastY, c[0], c[1], x, y);
						lastX = c[0];
						lastY = c[1];
						break;
					case PathIteratorSeg.Close:
						winding += Crossing(lastX, lastY, startX, startY, x, y);
						lastX = startX;
						lastY = startY;
						open = false;
						break;
				}
				flat.Next();
			}
			if (open)
				winding += Crossing(lastX, lastY, startX, startY, x, y);
			return winding != 0;
		}

		/// <summary>
		/// +1 or -1 when the edge crosses the horizontal ray from (x, y) towards +x, by the edge's
		/// direction; 0 otherwise. An edge covers y from its lower end up to, not including, its
		/// upper end, so a vertex shared by two edges counts once.
		/// </summary>
		private static int Crossing(double x0, double y0, double x1, double y1, double x, double y)
		{
			if (y0 <= y && y1 > y)
			{
				double cx = x0 + (y - y0) * (x1 - x0) / (y1 - y0);
				return cx > x ? 1 : 0;
			}
			if (y1 <= y && y0 > y)
			{
				double cx = x0 + (y - y0) * (x1 - x0) / (y1 - y0);
				return cx > x ? -1 : 0;
			}
			return 0;
		}

		#endregion
	}
}
