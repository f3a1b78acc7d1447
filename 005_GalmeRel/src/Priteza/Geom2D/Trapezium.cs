/*
 * Describes a horizontal trapezium by its top and bottom y values and the x range reached at each.
 * FromShape flattens a shape and collects its vertices. FromPoints takes the smallest and largest
 * x among the vertices lying within 0.001 of each given height, and returns null when either
 * height has no vertex.
 */
using System;
using Priteza.Geom2D.Shapes;

namespace Priteza.Geom2D
{
	public class Trapezium
	{
		private const double tol = 0.001;

		private Trapezium()
		{ /*Nothing*/}

		/// <summary>
		/// top and bottom are taken as given, not measured from the shape; vertices at other
		/// heights are ignored.
		/// </summary>
		public static Trapezium FromShape(Shape shape, double top, double bottom)
		{
			Point2DCollection points = new Point2DCollection();

			double[] segment = new double[2];
			for (PathIterator pathIterator = shape.GetPathIterator(null, 1); !pathIterator.IsDone(); pathIterator.Next())
			{
				PathIteratorSeg pathType = pathIterator.CurrentSegment(segment);
				if (pathType == PathIteratorSeg.Close)
				{
					continue;
				}

				points.Add(segment[0], segment[1]);
			}

			return FromPoints(top, bottom, points);
		}

		private static Trapezium FromPoints(double top, double bottom, Point2DCollection points)
		{
			Trapezium trapezium = new Trapezium();
			trapezium.Top = top;
			trapezium.Bottom = bottom;

			// The extremes start at opposite limits so that the first matching vertex sets both
			// ends. A height with a single vertex gives equal left and right.
			trapezium.TopLeft = double.MaxValue;
			trapezium.TopRight = double.MinValue;
			trapezium.BottomLeft = double.MaxValue;
			trapezium.BottomRight = double.MinValue;
			bool hasTop = false;
			bool hasBottom = false;
			foreach (Point2D p in points)
			{
				if (Math.Abs(p.Y - top) < tol)
				{
					if (p.X < trapezium.TopLeft)
					{
						trapezium.TopLeft = p.X;
					}

					if (p.X > trapezium.TopRight)
					{
						trapezium.TopRight = p.X;
					}

					hasTop = true;
				}
				else if (Math.Abs(p.Y - bottom) < tol)
				{
					if (p.X < trapezium.BottomLeft)
					{
						trapezium.BottomLeft = p.X;
					}

					if (p.X > trapezium.BottomRight)
					{
						trapezium.BottomRight = p.X;
					}

					hasBottom = true;
				}
			}

			// Example: vertices (0,0), (10,0), (2,5), (8,5) with top 0 and bottom 5 give a top
			// from 0 to 10 and a bottom from 2 to 8.
			if (hasTop && hasBottom)
			{
				return trapezium;
			}

			return null;
		}

		public double Top
		{
			get
			{
				return m_top;
			}

			set
			{
				m_top = value;
			}
		}

		public Point2D TopLeftPt { get { return new Point2D(TopLeft, Top); } }
		public double TopLeft
		{
			get
			{
				return m_topLeft;
			}

			set
			{
				m_topLeft = value;
			}
		}

		public Point2D TopRightPt { get { return new Point2D(TopRight, Top); } }
		public double TopRight
		{
			get
			{
				return m_topRight;
			}
			set
			{
				m_topRight = value;
			}
		}

		public double Bottom
		{
			get
			{
				return m_bottom;
			}

			set
			{
				m_bottom = value;
			}
		}

		public Point2D BottomLeftPt { get { return new Point2D(BottomLeft, Bottom); } }
		public double BottomLeft
		{
			get
			{
				return m_bottomLeft;
			}

			set
			{
				m_bottomLeft = value;
			}
		}

		public Point2D BottomRightPt { get { return new Point2D(BottomRight, Bottom); } }
		public double BottomRight
		{
			get
			{
				return m_bottomRight;
			}

			set
			{
				m_bottomRight = value;
			}
		}

		private double m_top;
		private double m_topLeft;
		private double m_topRight;

		private double m_bottom;
		private double m_bottomLeft;
		private double m_bottomRight;
	}
}
