using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Priteza.Geom2D.Triangulation;

namespace Priteza.Geom2D.Shapes.Tools {
	
	/// <summary>
	/// Contains some useful algorithms for <see cref="Shape"/> objects 
	/// </summary>
	public static class ShapeTools {
			
		/// <summary>
		/// Mitre cap used by GetCornerFixingShape, as a multiple of the offset.
		/// </summary>
		internal const double cutCornersLength = 1.5;
		
		public static List<Shape> GetSeparatedShapes (Shape shape)
		{
			return GetSeparatedShapes (shape, false);
		}
		
		public static List<Shape> GetSeparatedShapes (Shape shape, bool removeEmptyShapes)
		{
			PathIterator iterator = shape.GetPathIterator (null);
			double[] coords = new double[6];
			List<Shape> shapes = new List<Shape>();
			Point2D moveToPoint = Point2D.NaN;
			Point2D oldPoint = Point2D.NaN;
			while (!iterator.IsDone()) {
				switch (iterator.CurrentSegment (coords))
				{
				
					case PathIteratorSeg.MoveTo:
						moveToPoint = new Point2D (coords[0], coords[1]);
						oldPoint = moveToPoint;
						break;
						
					case PathIteratorSeg.LineTo:
						// With removeEmptyShapes, pieces whose ends are within sqrt(0.1) of each
						// other are dropped. The current point still advances, so following pieces
						// stay joined.
						if (!removeEmptyShapes || oldPoint.DistanceSqr (new Point2D (coords[0], coords[1])) > 0.1)
						{
							shapes.Add (new Line2D (oldPoint, new Point2D (coords[0], coords[1])));
						}
						oldPoint = new Point2D (coords[0], coords[1]);
						break;
					
					case PathIteratorSeg.QuadTo:
						if (!removeEmptyShapes || oldPoint.DistanceSqr (new Point2D (coords[2], coords[3])) > 0.1)
						{
							shapes.Add (new QuadCurve2D (oldPoint.X, oldPoint.Y, coords[0], coords[1], coords[2], coords[3]));
						}
						oldPoint = new Point2D (coords[2], coords[3]);
						break;
					
					case PathIteratorSeg.CubicTo:
						if (!removeEmptyShapes || oldPoint.DistanceSqr (new Point2D (coords[4], coords[5])) > 0.1)
						{
							shapes.Add (new CubicCurve2D(oldPoint.X, oldPoint.Y, coords[0], coords[1], coords[2], coords[3], coords[4], coords[5]));
						}
						oldPoint = new Point2D (coords[4], coords[5]);
						break;
					
					case PathIteratorSeg.Close:
						if (!removeEmptyShapes || oldPoint.DistanceSqr (moveToPoint) > 0.1)
						{
							shapes.Add (new Line2D(oldPoint, moveToPoint));
						}
						break;
					
					default:
						throw new NotImplementedException ();
				}
				iterator.Next();
			}
			return shapes;
		}
		
		/// <summary>
		/// Calculates the distance between two given shapes
		/// </summary>
		/// <param name="shape1">
		/// A <see cref="Shape"/>
		/// </param>
		/// <param name="shape2">
		/// A <see cref="Shape"/>
		/// </param>
		/// <returns>
		/// A <see cref="System.Double"/>
		/// </returns>
		public static double GetDistanceBetweenShapes (Shape shape1, Shape shape2)
		{
			if (shape1 == null)
				throw new ArgumentNullException ("shape1");
			if (shape2 == null)
				throw new ArgumentNullException ("shape2");
			
			double result = double.MaxValue;
			
			// Only shape1's flattened vertices are measured against shape2. The result is the
			// vertex-to-outline minimum, not symmetric, and MaxValue for an empty shape.
			PathIterator iterator = shape1.GetPathIterator (null, 5);
			double[] coords = new double[2];
			while (!iterator.IsDone())
			{
				PathIteratorSeg iter = iterator.CurrentSegment (coords);
				double x;
				double y;
				if (iter == PathIteratorSeg.MoveTo)
				{
					x = coords[0];
					y = coords[1];
				}
				else if (iter == PathIteratorSeg.LineTo)
				{
					x = coords[0];
					y = coords[1];
				}
				else if (iter == PathIteratorSeg.Close)
				{
					x = double.NaN;
					y = double.NaN;
				}
				else
				{
					throw new NotImplementedException ();					
				}
				if (iter != PathIteratorSeg.Close)
				{
					double distance = GetDistanceFromPoint (shape2, new Point2D (x, y));
					if (distance < result)
					{
						result = distance;
					}
				}
				iterator.Next();
			}
			return result;
		}
		
		/// <summary>
		/// Calculates the distance between given <see cref="Shape"/> and <see cref="Point2D"/>
		/// </summary>
		/// <param name="shape">
		/// A <see cref="Shape"/>
		/// </param>
		/// <param name="point">
		/// A <see cref="Point2D"/>
		/// </param>
		/// <returns>
		/// A <see cref="System.Double"/>
		/// </returns>
		public static double GetDistanceFromPoint (Shape shape, Point2D point)
		{
			if (shape == null)
				throw new ArgumentNullException ("shape");
			
			double result = double.MaxValue;
			PathIterator iterator = shape.GetPathIterator (null, 5);
			double[] coords = new double[2];
			double lastX = double.NaN;
			double lastY = double.NaN;
			while (!iterator.IsDone())
			{
				PathIteratorSeg iter = iterator.CurrentSegment (coords);
				if (iter == PathIteratorSeg.MoveTo)
				{
					lastX = coords[0];
					lastY = coords[1];
				}
				else if (iter == PathIteratorSeg.LineTo)
				{
					Line2D line = new Line2D (lastX, lastY, coords[0], coords[1]);
					double distance = line.GetDistanceFromPoint (point);
					if (distance < result)
					{
						result = distance;
					}
					lastX = coords[0];
					lastY = coords[1];
				}
				else if (iter == PathIteratorSeg.Close)
				{
				}
				else
				{
					throw new NotImplementedException ();					
				}
				iterator.Next();
			}
			return result;
		}
		
		public static GeneralPath ConvertPointsToGeneralPath (Point2DCollection points, bool closePath)
		{
			if (points == null)
				throw new ArgumentNullException ("points");
			
			GeneralPath path = new GeneralPath();
			if (points.Count == 0)
				return path;
			bool firstPoint = false;
			foreach (Point2D point in points)
			{
				if (!firstPoint)
				{
					path.MoveTo (point);
					firstPoint = true;
				}
				else
					path.LineTo (point);
			}
			if (closePath)
				path.ClosePath();
			return path;
		}
		
		/// <summary>
		/// Searches a center of mass of the given area
		/// </summary>
		/// <param name="shape">
		/// A <see cref="Shape"/>
		/// </param>
		/// <returns>
		/// A <see cref="Point2D"/>
		/// </returns>
		public static Point2D FindCenterOfMass (Shape shape)
		{
			if (shape == null)
				throw new ArgumentNullException ("shape");
			Point2DCollection points = CreatePointsFromShape (shape, null, 5);
			if (points.Count == 0)
				return Point2D.NaN;
			double x = 0;
			double y = 0;
			// A closing duplicate of the first point would be counted twice in the average. The
			// result is the vertex mean, not the area centroid.
			if (points[0] == points[points.Count - 1])
				points.RemoveAt (points.Count - 1);
			foreach (Point2D point in points)
			{
				x += point.X;
				y += point.Y;
			}
			return new Point2D (x / points.Count, y / points.Count);
		}
		
		/// <summary>
		/// Searches the maximal inscribed radius for the area with the given center
		/// </summary>
		/// <param name="shape">
		/// A <see cref="Shape"/>
		/// </param>
		/// <param name="point">
		/// A <see cref="Point2D"/>
		/// </param>
		/// <returns>
		/// A <see cref="System.Double"/>
		/// </returns>
		public static double GetInscribedRadius (Shape shape, Point2D point)
		{
			if (shape == null)
				throw new ArgumentNullException ("shape");
			if (point.IsNaN())
				throw new ArgumentException ("Point can't be NaN", "point");
			
			Line2DCollection lines = CreateLinesFromShape (shape, null, 10);
			Point2D nearestPoint = SearchNearestPoint (lines, point);
			if (nearestPoint.IsNaN())
				return double.NaN;
			
			return nearestPoint.Distance (point);
		}
		
		/// <summary>
		/// Creates an area from given sequence of shapes
		/// </summary>
		/// <param name="shapes">
		/// A <see cref="List<Shape>"/>
		/// </param>
		/// <returns>
		/// A <see cref="Area"/>
		/// </returns>
		public static Area GetAreaFromFaces (List<Shape> shapes)
		{
			GeneralPath path = new GeneralPath();
			foreach (Shape shape in shapes)
			{
				path.Append (shape, true);
			}
			return new Area (path);
		}
		
		/// <summary>
		/// Creates a <see cref="GeneralPath"/> from the given sequence of shapes
		/// </summary>
		/// <param name="shapes">
		/// A <see cref="List<Shape>"/>
		/// </param>
		/// <returns>
		/// A <see cref="GeneralPath"/>
		/// </returns>
		public static GeneralPath GetGeneralPathFromShapes (List<Shape> shapes)
		{
			GeneralPath path = new GeneralPath();
			Point2D lastPoint = Point2D.NaN;
			foreach (Shape shape in shapes)
			{
				ShapePart shapePart = (ShapePart)shape;
				// Pieces are joined only when one's end exactly equals the next start; every
				// element must be a ShapePart or the cast throws.
				bool connect = !lastPoint.IsNaN () && lastPoint == shapePart.GetP1 ();
				path.Append (shape, connect);
				lastPoint = shapePart.GetP2 ();
			}
			return path;
		}
		
		/// <summary>
		/// Returns a <see cref="Point2DCollection"/> filled with the points from the given <see cref="Shape"/>
		/// </summary>
		/// <param name="shape">
		/// A <see cref="Shape"/>
		/// </param>
		/// <param name="matrix">
		/// An <see cref="AffineTransform"/>
		/// </param>
		/// <returns>
		/// A <see cref="Point2D"/>[]
		/// </returns>
		public static Point2DCollection CreatePointsFromShape (Shape shape, AffineTransform matrix, double flatness)
		{
			Point2DCollection points = new Point2DCollection();
			PathIterator iterator = double.IsNaN(flatness)
				? shape.GetPathIterator (matrix)
				: shape.GetPathIterator (matrix, flatness);
			double[] buf = new double[6];
			while (!iterator.IsDone())
			{
				PathIteratorSeg iter = iterator.CurrentSegment (buf);
				switch (iter)
				{
					
					case PathIteratorSeg.MoveTo:
					case PathIteratorSeg.LineTo:
						points.Add (buf [0], buf [1]);
						break;
					
					case PathIteratorSeg.QuadTo:
						points.Add (buf [0], buf [1]);
						points.Add (buf [2], buf [3]);
						break;
					
					case PathIteratorSeg.CubicTo:
						points.Add (buf [0], buf [1]);
						points.Add (buf [2], buf [3]);
						points.Add (buf [4], buf [5]);
						break;
				}
				
				iterator.Next ();
			}
			return points;
		}

		/// <summary>
		/// Returns a <see cref="Point2DCollection"/> filled with the points from the given <see cref="Shape"/>
		/// </summary>
		/// <param name="shape">
		/// A <see cref="Shape"/>
		/// </param>
		/// <returns>
		/// A <see cref="Point2D"/>[]
		/// </returns>
		public static Point2DCollection CreatePointsFromShape (Shape shape, bool skipControlPoints)
		{
			Point2DCollection points = new Point2DCollection();
			PathIterator iterator = shape.GetPathIterator (null);
			double[] buf = new double[6];
			while (!iterator.IsDone())
			{
				PathIteratorSeg coordsDescription = iterator.CurrentSegment (buf);
				switch (coordsDescription)
				{
					
					case PathIteratorSeg.MoveTo:
						points.Add (buf [0], buf [1]);
						break;
					
					case PathIteratorSeg.LineTo:
						points.Add (buf [0], buf [1]);
						break;
					
					case PathIteratorSeg.QuadTo:
						if (!skipControlPoints)
						{
							points.Add (buf [0], buf [1]);
						}
						points.Add (buf [2], buf [3]);
						break;
					
					case PathIteratorSeg.CubicTo:
						if (!skipControlPoints)
						{
							points.Add (buf [0], buf [1]);
							points.Add (buf [2], buf [3]);
						}
						points.Add (buf [4], buf [5]);
						break;
				}
				
				iterator.Next ();
			}
			return points;
		}
		
		/// <summary>
		/// Creates a lines from the given <see cref="Shape"/>
		/// </summary>
		/// <param name="shape">
		/// A <see cref="Shape"/> to create lines from
		/// </param>
		/// <param name="matrix">
		/// A <see cref="AffineTransform"/>
		/// </param>
		/// <param name="flatness">
		/// A <see cref="System.Double"/>
		/// </param>
		/// <returns>
		/// A <see cref="Line2D"/>[]
		/// </returns>
		public static Line2DCollection CreateLinesFromShape (Shape shape, AffineTransform matrix, double flatness)
		{
			Line2DCollection lines = new Line2DCollection();
			PathIterator iterator = double.IsNaN(flatness)
				? shape.GetPathIterator (matrix)
				: shape.GetPathIterator (matrix, flatness);
			Point2D firstPoint = Point2D.NaN;
			Point2D lastPoint = Point2D.NaN;
			double[] buf = new double[6];
			while (!iterator.IsDone())
			{
				PathIteratorSeg iter = iterator.CurrentSegment (buf);
				switch (iter)
				{
					case PathIteratorSeg.MoveTo:
						firstPoint = new Point2D (buf [0], buf [1]);
						lastPoint = firstPoint;
						break;
					
					// LineTo chains from firstPoint, which is used here as the running end point;
					// lastPoint keeps the subpath start for Close.
					case PathIteratorSeg.LineTo:
						Point2D point = new Point2D (buf [0], buf [1]);
						if (firstPoint.IsNaN ())
						{
							firstPoint = point;
						}
						lines.Add (firstPoint, point);
						firstPoint = point;
						break;
					
					// Curves are skipped and only move the running point, so with NaN flatness
					// they leave gaps in the lines.
					case PathIteratorSeg.QuadTo:
						point = new Point2D (buf [2], buf [3]);
						firstPoint = point;
						break;
					
					case PathIteratorSeg.CubicTo:
						point = new Point2D (buf [4], buf [5]);
						firstPoint = point;
						break;
					
					// Close joins the running end back to the subpath start.
					case PathIteratorSeg.Close:
						if (firstPoint.IsNaN ())
						{
							firstPoint = lastPoint;
						}
						if (!lastPoint.IsNaN())
						{
							lines.Add (firstPoint, lastPoint);
						}
						break;
				}
				
				iterator.Next ();
			}
			return lines;
		}
		
		/// <summary>
		/// Returns a <see cref="Segment2D"/>[] filled with the segments from the given <see cref="Shape"/>
		/// </summary>
		/// <param name="shape">
		/// A <see cref="Shape"/>
		/// </param>
		/// <param name="matrix">
		/// A <see cref="AffineTransform"/>
		/// </param>
		/// <returns>
		/// A <see cref="Segment2D"/>[]
		/// </returns>
		public static Segment2DCollection CreateSegmentsFromShape (Shape shape, AffineTransform matrix, double flatness)
		{
			return CreateSegmentsFromShape (shape, matrix, flatness, false);
		}
		
		/// <summary>
		/// Returns a <see cref="Segment2D"/>[] filled with the segments from the given <see cref="Shape"/>
		/// </summary>
		/// <param name="shape">
		/// A <see cref="Shape"/>
		/// </param>
		/// <param name="matrix">
		/// A <see cref="AffineTransform"/>
		/// </param>
		/// <returns>
		/// A <see cref="Segment2D"/>[]
		/// </returns>
		public static Segment2DCollection CreateSegmentsFromShape (Shape shape, AffineTransform matrix, double flatness, bool skipCurves)
		{
			Segment2DCollection segments = new Segment2DCollection();
			PathIterator iterator = double.IsNaN(flatness)
				? shape.GetPathIterator (matrix)
				: shape.GetPathIterator (matrix, flatness);
			Point2D firstPoint = Point2D.NaN;
			Point2D lastPoint = Point2D.NaN;
			double[] buf = new double [6];
			while (!iterator.IsDone())
			{
				PathIteratorSeg iter = iterator.CurrentSegment (buf);
				switch (iter)
				{
					case PathIteratorSeg.MoveTo:
						firstPoint = new Point2D (buf [0], buf [1]);
						lastPoint = firstPoint;
						break;

					case PathIteratorSeg.LineTo:
						Point2D point = new Point2D (buf [0], buf [1]);
						segments.Add (lastPoint, point);
						lastPoint = point;
						break;

					case PathIteratorSeg.QuadTo:
						point = new Point2D(buf[2],buf[3]);
						if (!skipCurves)
						{
							segments.Add (lastPoint, point);
						}
						lastPoint = point;
						break;

					case PathIteratorSeg.CubicTo:
						// Unflattened cubic segments are supported only when curves are skipped.
						if (!skipCurves) throw new NotImplementedException();
						point = new Point2D(buf[4],buf[5]);
						lastPoint = point;
						break;

					case PathIteratorSeg.Close:
						segments.Add (lastPoint, firstPoint);
						break;
				}
				iterator.Next();
			}
			return segments;
		}

		/// <summary>
		/// Searches the two most distant points from the given sequence
		/// </summary>
		/// <param name="points">
		/// A <see cref="Point2D"/>[]
		/// </param>
		/// <param name="p1">
		/// A <see cref="Point2D"/>
		/// </param>
		/// <param name="p2">
		/// A <see cref="Point2D"/>
		/// </param>
		public static void SearchMostDistantPoints (Point2DCollection points, out Point2D p1, out Point2D p2)
		{
			p1 = p2 = Point2D.NaN;
			double maxDistance = double.MinValue;
			// Compares every pair; fewer than two points leaves both outputs NaN.
			for (int i = 0; i < points.Count - 1; i++)
			{
				for (int j = i+1; j < points.Count; j++)
				{
					double distance = points[i].DistanceSqr (points[j]);
					if (distance > maxDistance)
					{
						maxDistance = distance;
						p1 = points [i];
						p2 = points [j];
					}
				}
			}
		}
		
		/// <summary>
		/// Searches the nearest point to the given point from the given sequence 
		/// of other points
		/// </summary>
		/// <param name="points">
		/// A <see cref="Point2D"/>[]
		/// </param>
		/// <param name="point">
		/// A <see cref="Point2D"/>
		/// </param>
		/// <returns>
		/// A <see cref="Point2D"/>
		/// </returns>
		public static Point2D SearchNearestPoint (Point2DCollection points, Point2D point)
		{
			if (points == null)
				throw new ArgumentNullException ("points");
			if (point.IsNaN ())
				throw new ArgumentException ("point can't be NaN", "point");
			
			double minDistance = double.MaxValue;
			Point2D nearestPoint = Point2D.NaN;
			foreach (Point2D pt in points)
			{
				double distance = pt.DistanceSqr (point);
				if (distance < minDistance)
				{
					minDistance = distance;
					nearestPoint = pt;
				}
			}
			return nearestPoint;
		}
		
		/// <summary>
		/// Searches the nearest point to the given one from the given <see cref="Line2D"/> sequence.
		/// If all the lines in the sequence are disjoint (i.e. they don't have common points) then
		/// nearest point will be nearest end of the nearest <see cref="Line2D"/> from the specified sequence
		/// </summary>
		/// <returns>
		/// A <see cref="Point2D"/>
		/// </returns>
		public static Point2D SearchNearestPoint (Line2DCollection lines, Point2D point)
		{
			double minDistance = double.MaxValue;
			Line2D nearestLine = null;
			foreach (Line2D line in lines)
			{
				double distance = line.PtSegDistSq (point);
				if (distance < minDistance)
				{
					minDistance = distance;
					nearestLine = line;
				}
			}
			if (nearestLine == null)
				return Point2D.NaN;
			// Only the nearest line is used, and the returned point is found on it.
			return RingTools.FindNearestPoint (nearestLine, point);
		}
		
		/// <summary>
		/// Searches the nearest segment to the given point from the given <see cref="Segment2D"/> sequence
		/// </summary>
		/// <param name="segments">
		/// A <see cref="Segment2D"/>[]
		/// </param>
		/// <param name="checkPoint">
		/// A <see cref="Point2D"/>
		/// </param>
		/// <returns>
		/// A <see cref="Segment2D"/>
		/// </returns>
		public static Segment2D SearchNearestSegment (Segment2DCollection segments, Point2D checkPoint)
		{
			double minDistance = double.MaxValue;
			Segment2D nearestSegment = null;
			foreach (Segment2D segment in segments)
			{
				double distance = segment.DistanceSegSqr (checkPoint);
				if (distance < minDistance)
				{
					minDistance = distance;
					nearestSegment = segment;
				}
			}
			return nearestSegment;
		}

		/// <summary>
		/// Полчение ближайшего к указанной точке контура области
		/// </summary>
		/// <param name="area">A <see cref="Area"/></param>
		/// <param name="checkPoint">A <see cref="Point2D"/></param>
		/// <param name="matrix">A <see cref="AffineTransform"/></param>
		/// <param name="nearestPoint">A <see cref="Point2D"/></param>
		/// <returns>A <see cref="Shape"/></returns>
		public static Shape FindNearestShape(Area area, Point2D checkPoint, AffineTransform matrix, out Point2D nearestPoint)
		{
			// The area is cleaned first, and segments are built in transformed coordinates when
			// matrix is given.
			area = AreaTools.CleanShape(area);
			PathIterator iterator = area.GetPathIterator(matrix);
			double[] coords = new double[6];

			Point2D oldPoint = Point2D.NaN;
			Point2D firstPoint = Point2D.NaN;
			double minDistance = double.MaxValue;
			Shape nearestShape = null;
			nearestPoint = Point2D.NaN;
			Point2D currentPoint;

			while (!iterator.IsDone())
			{
				switch (iterator.CurrentSegment(coords))
				{
					case PathIteratorSeg.MoveTo:
						oldPoint = new Point2D(coords[0], coords[1]);
						firstPoint = oldPoint;
						break;

					case PathIteratorSeg.LineTo:
						{
							Point2D pt = new Point2D(coords[0], coords[1]);
							Line2D line2D = new Line2D(oldPoint, pt);
							double tmpMinDistance = CalculateDistance(line2D, checkPoint, out currentPoint);
							if (!double.IsNaN(tmpMinDistance) && tmpMinDistance < minDistance)
							{
								minDistance = tmpMinDistance;
								nearestShape = line2D;
								nearestPoint = currentPoint;
							}
							oldPoint = pt;
							break;
						}
					case PathIteratorSeg.QuadTo:
						{
							QuadCurve2D quad = new QuadCurve2D(oldPoint.X, oldPoint.Y, coords[0],
																 coords[1], coords[2], coords[3]);
							double tempMinDistance = CalculateDistance(quad, checkPoint, out currentPoint);
							if (!double.IsNaN(tempMinDistance) && tempMinDistance < minDistance)
							{
								minDistance = tempMinDistance;
								nearestShape = quad;
								nearestPoint = currentPoint;
							}
							oldPoint = new Point2D(coords[2], coords[3]);
							break;
						}
					case PathIteratorSeg.CubicTo:
						{
							CubicCurve2D cubic = new CubicCurve2D(oldPoint.X, oldPoint.Y, coords[0], coords[1], coords[2],
																	coords[3], coords[4], coords[5]);
							double tempMinDistance = CalculateDistance(cubic, checkPoint, out currentPoint);
							if (!double.IsNaN(tempMinDistance) && tempMinDistance < minDistance)
							{
								minDistance = tempMinDistance;
								nearestShape = cubic;
								nearestPoint = currentPoint;
							}
							oldPoint = new Point2D(coords[4], coords[5]);
							break;
						}
					case PathIteratorSeg.Close:
						{
							Line2D lastLine = new Line2D(oldPoint, firstPoint);
							double tempMinDistance = CalculateDistance(lastLine, checkPoint, out currentPoint);
							if (!double.IsNaN(tempMinDistance) && tempMinDistance < minDistance)
							{
								minDistance = tempMinDistance;
								nearestShape = lastLine;
								nearestPoint = currentPoint;
							}
						}
						break;
					default:
						throw new NotImplementedException();
				}
				iterator.Next();
			}
			return nearestShape;
		}

		/// <summary>
		/// Вычисляет расстояние между формой <param name="shape">shape</param> и точкой 
		/// <param name="checkPoint">checkPoint</param> , и возвращает ближайшую точку к указанной 
		/// из всех точек формы <param name="nearestPoint">nearestPoint</param>
		/// </summary>
		/// <param name="shape">A <see cref="Shape"/></param>
		/// <param name="checkPoint">A <see cref="Point2D"/></param>
		/// <param name="nearestPoint">A <see cref="Point2D"/></param>
		/// <returns>A <see cref="Double"/></returns>
		public static double CalculateDistance(Shape shape, Point2D checkPoint, out Point2D nearestPoint)
		{
			// The returned value is a squared distance, measured on a flattening at tolerance 1.
			Line2DCollection lines = CreateLinesFromShape(shape, null, 1);
			double minDistance = double.MaxValue;
			nearestPoint = Point2D.NaN;

			foreach (Line2D line in lines)
			{
				Point2D point = RingTools.FindNearestPoint(line, checkPoint);

				double distance = checkPoint.DistanceSqr(point);
				if (distance < minDistance)
				{
					minDistance = distance;
					nearestPoint = point;
				}
			}
			return minDistance;
		}
		
		public static bool IsAreaContainsCubicCurves (Area area)
		{
			// Order3 curves held by the area are taken as cubic segments.
			return area.curves.OfType<Order3>().Any();
		}

		/// <summary>
		/// Поиск контура ближайшей к точке формы
		/// </summary>
		/// <param name="lines">A <see cref="Line2DCollection"/></param>
		/// <param name="checkPoint">A <see cref="Point2D"/></param>
		/// <returns>A <see cref="Line2D"/></returns>
		public static Line2D SearchNearestLine(Line2DCollection lines, Point2D checkPoint)
		{
			double minDistance = double.MaxValue;
			Line2D nearestLine = null;
			foreach (Line2D line in lines)
			{
				double distance = line.PtSegDistSq(checkPoint);
				if (distance < minDistance)
				{
					minDistance = distance;
					nearestLine = line;
				}
			}
			return nearestLine;
		}
		
		private static Shape GetCornerFixingShape (Point2D pt1, Point2D commonPt, Point2D pt2, double coefficient)
		{
			// The z of the cross product (commonPt - pt1) x (pt2 - commonPt) gives the turn
			// direction. It picks the side the patch goes on; collinear points need no patch and
			// give an empty path.
			double signum = (commonPt.X - pt1.X) * (pt2.Y - commonPt.Y) - (commonPt.Y - pt1.Y) * (pt2.X - commonPt.X);
			double koef;
			if (signum > 0)
				koef = -Math.Abs (coefficient);
			else if (signum < 0)
				koef = Math.Abs (coefficient);
			else return new GeneralPath();
			Vector2D nextVector = new Vector2D (commonPt, pt1);
			nextVector = nextVector.Normal ();
			nextVector.Normalize ();
			Point2D beginPoint = new Point2D (commonPt + koef * nextVector);
			nextVector = new Vector2D (pt2, commonPt);
			nextVector = nextVector.Normal ();
			nextVector.Normalize ();
			Point2D endPoint = new Point2D (commonPt + koef * nextVector);
			Line2D normal1 = ConvertToNormalizedLines (pt1, commonPt, -koef);
			Line2D normal2 = ConvertToNormalizedLines (pt2, commonPt, koef);
			Point2D crossPoint = RingTools.CalculateCrossPoint (normal1, normal2);
			if (Point2D.IsNaN (crossPoint))
				return new GeneralPath();
			// This caps the mitre tip at 1.5 times the offset, so a very sharp angle can't throw
			// the cross point far away. For example, offset 2 clamps the tip to 3 from the corner.
			double maxRadius = Math.Abs (coefficient * cutCornersLength);
			if (commonPt.Distance (crossPoint) > maxRadius)
			{
				Vector2D vector = new Vector2D (commonPt, crossPoint);
				vector.Normalize ();
				crossPoint = new Point2D (commonPt + vector * maxRadius);
			}
			// Quad begin -> mitre tip -> end -> corner fills the wedge left open between two
			// adjoining segment strips.
			GeneralPath path = new GeneralPath ();
			path.MoveTo (beginPoint.X, beginPoint.Y);
			path.LineTo (crossPoint.X, crossPoint.Y);
			path.LineTo (endPoint.X, endPoint.Y);
			path.LineTo (commonPt.X, commonPt.Y);
			path.LineTo (beginPoint.X, beginPoint.Y);
			path.ClosePath ();
			return path;
		}
		
		/// <summary>
		/// Splits a flattened path into one GeneralPath per subpath. An open subpath is flushed
		/// only when the next MoveTo arrives, so a trailing unclosed subpath is dropped.
		/// </summary>
		internal static List<GeneralPath> SeparateShape (Shape shape, double flatness)
		{
			PathIterator iterator = shape.GetPathIterator (null, flatness);
			GeneralPath path = new GeneralPath();
			List<GeneralPath> res = new List<GeneralPath>();
			double[] buf = new double[6];
			while (!iterator.IsDone())
			{
				PathIteratorSeg seg = iterator.CurrentSegment (buf);
				switch (seg)
				{
					case PathIteratorSeg.MoveTo:
						if (path.GetNumTypes() > 0)
						{
							res.Add (path);
						}
						path = new GeneralPath();
						path.MoveTo (buf [0], buf [1]);
						break;

					case PathIteratorSeg.LineTo:
						path.LineTo (buf [0], buf [1]);
						break;

					case PathIteratorSeg.Close:
						path.ClosePath ();
						res.Add (path);
						path = new GeneralPath();
						break;
						
					default: break;
				}
				iterator.Next ();
			}
			return res;
		}
		
		/// <summary>
		/// Tests only the flattened vertices of shape1 against shape2, not the edges between them.
		/// Close segments carry no coordinates and are skipped.
		/// </summary>
		private static bool IsShapeBelongToShape (Shape shape1, Shape shape2)
		{
			Area area = new Area (shape2);
			PathIterator iterator = shape1.GetPathIterator (null, BaseTool3D.DefaultFlatness);
			double[] coords = new double[6];
			while (!iterator.IsDone ())
			{
				PathIteratorSeg seg = iterator.CurrentSegment (coords);
				if (seg != PathIteratorSeg.Close && !area.Contains (coords [0], coords [1]))
					return false;
				iterator.Next ();
			}
			return true;
		}
		
		/// <summary>
		/// Peels nesting levels. Index 0 starts with all paths; any path contained in another moves
		/// to the next level, repeating until stable. The first element is the same List passed in,
		/// which is modified in place.
		/// </summary>
		public static System.Collections.ArrayList SortShapesByOrder (List<GeneralPath> shapes)
		{
			int curPosition = 0;
			System.Collections.ArrayList list = new System.Collections.ArrayList {shapes};
			while (curPosition != list.Count)
			{
				List<GeneralPath> paths = list [curPosition] as List<GeneralPath>;
				if (paths == null)
					return list;
				bool restart = true;
				// Restart after each removal because RemoveAt shifts indices, and a path moved
				// down may have been the container of others.
				while (restart)
				{
					restart = false;
					for (int i = 0; i < paths.Count && !restart; i++)
					{
						for (int j = 0; j < paths.Count; j++)
						{
							if (i == j)
								continue;
							if (IsShapeBelongToShape (paths [j], paths [i]))
							{
								if (list.Count < curPosition + 2)
								{
									list.Add (new List<GeneralPath>());
								}
								var l1 = list [curPosition + 1] as List<GeneralPath>;
								if (l1 != null) l1.Add (paths [j]);
								paths.RemoveAt (j);
								restart = true;
								break;
							}
						}
					}
				}
				curPosition++;
			}
			return list;
		}
		
		private static Shape OutlineByTwoPoints (Point2D pt1, Point2D pt2, double outlineKoef)
		{
			Line2D line1 = ConvertToNormalizedLines (pt1, pt2, outlineKoef);
			Line2D line2 = ConvertToNormalizedLines (pt1, pt2, -outlineKoef);
			GeneralPath result = new GeneralPath ();
			result.MoveTo (line1.X1, line1.Y1);
			result.LineTo (line1.X2, line1.Y2);
			result.LineTo (line2.X2, line2.Y2);
			result.LineTo (line2.X1, line2.Y1);
			result.LineTo (line1.X1, line1.Y1);
			result.ClosePath ();
			return result;
		}
		
		/// <summary>
		/// Only the first subpath is read; reading stops at its Close.
		/// </summary>
		internal static Ring ShapeToRing (Shape shape)
		{
			PathIterator iterator = shape.GetPathIterator (null, BaseTool3D.DefaultFlatness);
			Ring ring = new Ring ();
			double[] buf = new double [6];
			while (!iterator.IsDone ())
			{
				PathIteratorSeg seg = iterator.CurrentSegment (buf);
				switch (seg)
				{
					case PathIteratorSeg.MoveTo:
						ring.Add (new Point2D (buf [0], buf [1]));
						break;

					case PathIteratorSeg.LineTo:
						ring.Add (new Point2D (buf [0], buf [1]));
						break;

					case PathIteratorSeg.Close:
						return ring;
						
					default: break;
				}
				iterator.Next ();
			}
			return ring;
		}
		
		/// <summary>
		/// Shifts segment pt1-pt2 sideways along its unit normal by koef; the sign of koef picks
		/// the side.
		/// </summary>
		internal static Line2D ConvertToNormalizedLines (Point2D pt1, Point2D pt2, double koef)
		{
			Vector2D outlineVector = new Vector2D (pt1, pt2);
			outlineVector = outlineVector.Normal ();
			outlineVector.Normalize ();
			Point2D p1 = new Point2D (pt1 + outlineVector * koef);
			Point2D p2 = new Point2D (pt2 + outlineVector * koef);
			return new Line2D (p1, p2);
		}
		
		internal static bool IsFixingCornerNeeded (Point2D pt1, Point2D pt2, Point2D commonPoint, Point2D scaledCrossPoint, double scaleCoefficient, out bool isNeedToAddPoint)
		{
			isNeedToAddPoint = true;
			Point2D midPoint = new Point2D ((pt1.X + pt2.X) / 2, (pt1.Y + pt2.Y) / 2);
			Vector2D firstV = new Vector2D (commonPoint, midPoint);
			Vector2D secondV = new Vector2D (commonPoint, scaledCrossPoint);
			double res = firstV.X * secondV.X + firstV.Y * secondV.Y;
			// A negative dot product means the scaled cross point lies on the opposite side of the
			// corner from the neighbours' midpoint, so the offset corner flipped.
			if (res < 0) return true;
			// The cross point is accepted when it lies no farther from the corner than the
			// midpoint distance plus the offset. For example, a midpoint 3 away and offset 2 allow
			// up to 5.
			double checkD = firstV.Length () + Math.Abs (scaleCoefficient);
			isNeedToAddPoint = secondV.Length () <= checkD;
			return false;
		}
		
		/// <summary>
		/// Offsets every contour by coefficient. Each edge becomes a strip of width 2*|coefficient|
		/// and corners get wedge patches. Nesting depth decides whether the strips grow or cut the
		/// contour. The flatness argument is not used; DefaultFlatness is.
		/// </summary>
		public static Area ScaleShape_ (Shape shape, double flatness, double coefficient)
		{
			Area resultArea = new Area ();
			List<GeneralPath> shapes = SeparateShape (shape, BaseTool3D.DefaultFlatness);
			var arrayList = SortShapesByOrder (shapes);
			for (int j = 0; j < arrayList.Count; j++)
			{
				List<GeneralPath> shList = (List<GeneralPath>)arrayList [j];
				foreach (GeneralPath sh in shList)
				{
					var ring1 = ShapeToRing (sh);
					RingTools.RemoveRepeatingPoints (ring1, true);
					Area outlineArea = new Area ();
					// Strips for edges i->i+1, then the closing edge last->first, so every edge of
					// the closed ring is covered once.
					for (int i = 0; i < ring1.Points.Count - 1; i++)
					{
						Shape outlineShape = OutlineByTwoPoints (ring1.Points [i], ring1.Points [i + 1], coefficient);
						outlineArea.Add (new Area (outlineShape));
					}
					var shape1 = OutlineByTwoPoints (ring1.Points [ring1.Points.Count - 1], ring1.Points [0], coefficient);
					outlineArea.Add (new Area (shape1));
					for (int i = 0; i < ring1.Points.Count - 2; i++)
					{
						Shape cornerFixShape = GetCornerFixingShape (ring1.Points [i], ring1.Points [i + 1], ring1.Points [i + 2], coefficient);
						outlineArea.Add (new Area (cornerFixShape));
					}
					// Corner patches for the two wrap-around corners (last and first point) need
					// at least three points.
					if (ring1.Points.Count > 2)
					{
						Shape cornerFixShape = GetCornerFixingShape (ring1.Points [ring1.Points.Count - 2],
						                        ring1.Points [ring1.Points.Count - 1], ring1.Points [0], coefficient);
						outlineArea.Add (new Area (cornerFixShape));
						cornerFixShape = GetCornerFixingShape (ring1.Points [ring1.Points.Count - 1], ring1.Points [0],
						                                        ring1.Points [1], coefficient);
						outlineArea.Add (new Area (cornerFixShape));
					}
					Area shapeArea = new Area (sh);
					// Even nesting levels are solids and odd levels are holes. Growing a hole
					// means shrinking it, so the strip operation flips with parity.
					if (coefficient < 0)
					{
						if (j % 2 == 0) shapeArea.Subtract (outlineArea);
						else shapeArea.Add (outlineArea);
					}
					else
					{
						if (j % 2 == 0) shapeArea.Add (outlineArea);
						else shapeArea.Subtract (outlineArea);
					}
					// Holes (odd depth) are cut from the accumulated result, so levels must be
					// processed outermost first, which SortShapesByOrder's order gives.
					if (j % 2 == 0) resultArea.Add (shapeArea);
					else resultArea.Subtract (shapeArea);
				}
			}
			return resultArea;
		}

		/// <summary>
		/// Builds a polygon along the path offset by scaleCoefficient. The returned path is closed
		/// even though the input is open.
		/// </summary>
		public static GeneralPath ScaleNonClosedPath (GeneralPath path, double scaleCoefficient)
		{
			Point2DCollection points = new Point2DCollection();
			Line2DCollection lines = CreateLinesFromShape (path, null, double.NaN);
			if (lines.Count > 1)
			{
				// CreateLinesFromShape adds a closing line for a Close segment; dropping the last
				// line removes it. It also removes a real last edge when the path has no Close.
				lines.RemoveAt (lines.Count - 1);
			}

			Vector2D normal = new Vector2D (lines[0].GetP1(), lines[0].GetP2());
			normal = normal.Normal();
			normal.Normalize();
			Point2D p1 = lines [0].GetP1 () + normal * scaleCoefficient;
			points.Add (p1);
			for (int i = 0; i < lines.Count - 1; i++)
			{
				Line2D line1 = lines [i];
				Line2D line2 = lines [i + 1];
				Vector2D v1 = new Vector2D (line1.GetP1(), line1.GetP2());
				Vector2D v2 = new Vector2D (line2.GetP2(), line2.GetP1());
				(v1 + v2).Normalize();

				Vector2D normal1 = v1.Normal();
				normal1.Normalize();
				Point2D p11 = line1.GetP1() + normal1 * scaleCoefficient;

				Segment2D line21 = new Segment2D (p11, v1);

				Vector2D normal2 = -v2.Normal();
				normal2.Normalize();
				Point2D p22 = line2.GetP1() + normal2 * scaleCoefficient;
				Segment2D line22 = new Segment2D (p22, v2);
				// The joint point is where the two offset edges cross; parallel edges give NaN and
				// that joint is skipped.
				Point2D crossPoint = line21.AbsoluteCross (line22);
				if (!Point2D.IsNaN (crossPoint))
				{
					points.Add (crossPoint);
				}
			}

			Vector2D lastNormal = new Vector2D (lines[lines.Count - 1].GetP1(), lines[lines.Count - 1].GetP2());
			lastNormal = lastNormal.Normal();
			lastNormal.Normalize();
			Point2D p2 = lines [lines.Count - 1].GetP2 () + lastNormal * scaleCoefficient;
			points.Add (p2);

			GeneralPath result = new GeneralPath();
			result.MoveTo (points [0]);
			for (int i = 1; i < points.Count; i++)
			{
				result.LineTo (points [i]);
			}
			result.ClosePath();
			return result;
		}

		/// <summary>
		/// Аппроксимация кривых Безье дугами окружности
		/// </summary>
		/// <param name="shapes">A <see cref="List<Shape>"/>, содержащий коллекцию форм</param>
		/// <returns>A <see cref="List<Shape>"/></returns>
		public static List<Shape> ApproximateCubicCurvesWithArcs(List<Shape> shapes)
		{
			List<Shape> result = new List<Shape>();
			foreach (Shape t in shapes)
			{
				CubicCurve2D curve = t as CubicCurve2D;
				if (curve == null)
				{
					result.Add(t);
				}
				else
				{
					// Cubics that fail the arc test are kept in the result as cubics.
					if (IsCubicCurveCanBeApproximatedWithArc(curve))
					{
						Vector2D vector = curve.GetCtrlP1() - curve.GetP1();
						// The centre guess mirrors the first control point through P1. When the
						// arc can't be built the original curve is kept.
						Point2D arcCenter = curve.GetP1() - vector;
						Arc2D arc = Arc2D.ConstructArcBy2Points(curve.GetP1(), curve.GetP2(),
						                                                    arcCenter, false);
						result.Add(arc ?? t);
					}
					else
					{
						result.Add(t);
					}
				}
			}
			return CombineArcs (result);
		}
		
		/// <summary>
		/// Определиет возможность аппроксимировать кривую Безье дугой окружности
		/// </summary>
		/// <param name="cubic">A <see cref="CubicCurve2D"/></param>
		/// <returns>A <see cref="Boolean"/></returns>
		private static bool IsCubicCurveCanBeApproximatedWithArc(CubicCurve2D cubic)
		{
			Point2D p1 = cubic.GetP1();
			Point2D p2 = cubic.GetP2();
			Point2D cotrl1 = cubic.GetCtrlP1();
			Point2D cotrl2 = cubic.GetCtrlP2();

			// Both control points must sit on the same side of the chord, otherwise the curve is
			// S-shaped and no single arc fits.
			int sign1 = Line2D.RelativeCCW(p1, p2, cotrl1);
			int sign2 = Line2D.RelativeCCW(p1, p2, cotrl2);

			if (sign1 != sign2)
			{
				return false;
			}

			Line2D line1 = new Line2D(p1, cotrl1);
			Line2D line2 = new Line2D(p2, cotrl2);

			Point2D normaleCross = line1.CalculateCrossPoint(line2);

			if (normaleCross.IsNaN())
			{
				return false;
			}

			StreightLine2D line = new StreightLine2D(p1, p2);
			Point2D pr = line.Project(normaleCross);
			if (pr.IsNaN())
			{
				return false;
			}

			Point2D center = new Line2D (p1, p2).GetCenterPoint();
			// The tangent lines' crossing must project within 1 unit of the chord midpoint
			// (squared distance <= 1), the symmetry expected of a circular arc.
			double sqrDist = pr.DistanceSqr(center);
			if (sqrDist > 1)
			{
				return false;
			}

			return true;
		}
		
		/// <summary>
		/// Merges runs of neighbouring arcs that CanAdjoinArcs accepts. The inner loop advances i
		/// past every arc it absorbs.
		/// </summary>
		private static List<Shape> CombineArcs (IList<Shape> shapes)
		{
			List<Shape> result = new List<Shape>();
			for (int i = 0; i < shapes.Count; i++)
			{
				Arc2D arc = shapes[i] as Arc2D;
				if (arc == null || i == shapes.Count - 1)
				{
					result.Add (shapes[i]);
				}
				else
				{
					Arc2D current = (Arc2D)arc.Copy();
					for (int j = i + 1; j < shapes.Count; j++)
					{
						Arc2D next = shapes [j] as Arc2D;
						if (next == null || !CanAdjoinArcs (current, next))
						{
							result.Add (current);
							current = null;
							break;
						}
						current = CombineTwoArcs (current, next);
						i++;
					}
					if (current != null)
					{
						result.Add (current);
					}
				}
			}
			return result;
		}
		
		private static Arc2D CombineTwoArcs (Arc2D arc, Arc2D nextArc)
		{
			// The merged arc keeps the first arc's bounds and start and only adds extents, so it
			// assumes the same circle and a continuing direction.
			return new Arc2D (arc.GetBounds(), arc.Start, arc.Extent + nextArc.Extent, Arc2DType.Open);
		}
		
		private static bool CanAdjoinArcs (Arc2D arc, Arc2D nextArc)
		{
			Point2D center = arc.Center;
			Point2D nextCenter = nextArc.Center;
			// Centers must be within sqrt(10) of each other, and endpoints within 1 unit, in any
			// pairing.
			if (center.DistanceSqr (nextCenter) > 10) return false;
			Point2D start = arc.GetStartPointAbsolute ();
			Point2D end = arc.GetEndPointAbsolute ();
			Point2D startNext = nextArc.GetStartPointAbsolute ();
			Point2D endNext = nextArc.GetEndPointAbsolute ();
			return start.DistanceSqr (startNext) < 1 || start.DistanceSqr (endNext) < 1 ||
				end.DistanceSqr (startNext) < 1 || end.DistanceSqr (endNext) < 1;
		}
		
		/// <summary>
		/// Обход формы с целью нахождения в ней самопересечений
		/// </summary>
		/// <param name="shape">A <see cref="Shape"/></param>
		/// <returns>A <see cref="Point2DCollection"/></returns>
		public static Point2DCollection FindShapeSelfIntersections(Shape shape)
		{
			Point2DCollection points = new Point2DCollection();
			Line2DCollection lines = CreateLinesFromShape(shape, null, 1);
			for (int i = 0; i < lines.Count - 1; i++)
			{
				Line2D line1 = lines[i];
				// Degenerate zero-length pieces from flattening would give false crossings.
				if (Math.Abs (line1.Length) < 0.00001) continue;
				for (int j = i + 1; j < lines.Count; j++)
				{
					Line2D line2 = lines[j];
					//Если первая и вторая линии являются смежными, то они не имеют точек пересечения
					Point2D p11 = line1.GetP1();
					Point2D p12 = line1.GetP2();
					Point2D p21 = line2.GetP1();
					Point2D p22 = line2.GetP2();
					// Lines with endpoints within 1 unit of each other count as neighbours and are
					// skipped, so real crossings near a vertex are not reported.
					if (p11.DistanceSqr(p21) < 1.0 ||
					    p11.DistanceSqr(p22) < 1.0 ||
					    p12.DistanceSqr(p21) < 1.0 ||
					    p12.DistanceSqr(p22) < 1.0)
						continue;

					if (line1.IntersectsLine(line2))
					{
						Point2D crossPoint = line1.CalculateCrossPoint(line2);
						if (!crossPoint.IsNaN())
							points.Add(crossPoint);
					}
				}
			}
			return points;
		}

		/// <summary>
		/// Calculates a least distance from area sides to the given point
		/// </summary>
		/// <param name="area">
		/// A <see cref="Area"/>
		/// </param>
		/// <param name="point">
		/// A <see cref="Point2D"/>
		/// </param>
		/// <param name="linearCoeff">
		/// A <see cref="System.Double"/>
		/// </param>
		/// <returns>
		/// A <see cref="System.Double"/>
		/// </returns>
		public static double GetAreaPtDistSq (Area area, Point2D point, double linearCoeff)
		{
			Line2DCollection lines = CreateLinesFromShape (area, null, linearCoeff);
			double minDistance = double.MaxValue;
			foreach (Line2D line in lines)
			{
				double distance = line.PtSegDistSq (point);
				// A NaN distance is reported as 0, as though the point lay on the boundary.
				if (double.IsNaN(distance)) return 0;
				if (distance < minDistance) minDistance = distance;
			}
			return minDistance;
		}

		/// <summary>
		/// Возвращает коллекцию точек пересечения фигуры с линией
		/// </summary>
		/// <param name="shape">A <see cref="Shape"/></param>
		/// <param name="line">A <see cref="Line2D"/></param>
		/// <returns>A <see cref="Point2DCollection"/></returns>
		public static Point2DCollection GetIntersectionPoints(Shape shape, Line2D line)
		{

			if (shape == null)
				throw new ArgumentNullException("shape");
			if (line == null)
				throw new ArgumentNullException("line");
			Line2DCollection lines = CreateLinesFromShape(shape, null, 1);
			Point2DCollection res = new Point2DCollection();
			res.AddRange(lines.Where(shapeLine => 
			                         shapeLine.IntersectsLine(line))
			             .Select(shapeLine => 
			                     shapeLine.CalculateCrossPoint(line))
			             .Where(crossPoint => !crossPoint.IsNaN()));
			return res;
		}

		/// <summary>
		/// Приводит форму к заданному габаритному прямоугольнику
		/// </summary>
		/// <param name="shape">A <see cref="Shape"/></param>
		/// <param name="bounds">A <see cref="Rectangle2D"/></param>
		/// <returns>A <see cref="Area"/></returns>
		public static Area FitShapeToBounds(Shape shape, Rectangle2D bounds)
		{
			if (shape == null)
				throw new ArgumentNullException("shape");
			if (bounds == null)
				throw new ArgumentNullException("bounds");
			if (bounds.IsEmpty())
				throw new ArgumentException("wrong bounds specified", "bounds");
			
			Rectangle2D shapeBounds = shape.GetBounds();
			
			Area result = new Area(shape);
			// Normalize is expected to move the shape to the origin before scaling, so Translate
			// places it at bounds' min corner. A zero-width or zero-height shape divides by zero.
			result.Normalize();
			result = result.Scale(bounds.Width/shapeBounds.Width, bounds.Height/shapeBounds.Height);
			result = result.Translate(bounds.MinX, bounds.MinY);
			return result;
		}
		
		/// <summary>
		/// Продляет линию до крайних точек прямоугольника
		/// </summary>
		/// <param name="line">A <see cref="Line2D"/></param>
		/// <param name="fitBounds">A <see cref="Rectangle2D"/></param>
		/// <returns>A <see cref="Line2D"/></returns>
		public static Line2D ExtendLineToFitRectangle(Line2D line, Rectangle2D fitBounds)
		{
			Line2D newLine = (Line2D)line.Copy();
			// Stretches by the rectangle diagonal so the line spans the whole rectangle wherever
			// it sits inside before clipping.
			newLine.Enlarge(Math.Sqrt(fitBounds.Width * fitBounds.Width + fitBounds.Height * fitBounds.Height));
			Point2D pt1;
			Point2D pt2;
			fitBounds.IntersectWithLine(newLine, out pt1, out pt2);
			return new Line2D(pt1, pt2);
		}

		/// <summary>
		/// Проверяет угол на то, что он является прямым
		/// </summary>
		/// <param name="angle">A <see cref="Double"/></param>
		/// <returns>A <see cref="Boolean"/></returns>
		public static bool IsStraigthAngle(double angle)
		{
			// Angles are in degrees and the sign is ignored; for example, -89.97 matches 90.
			const double eps = 0.05;
			double a = Math.Abs(angle);
			return
				((a - eps < 0) && (a + eps > 0)) ||
				((a - eps < 90) && (a + eps > 90)) ||
				((a - eps < 180) && (a + eps > 180)) ||
				((a - eps < 270) && (a + eps > 270)) ||
				((a - eps < 360) && (a + eps > 360));
		}
		
		/// <summary>
		/// Проверяет, являются ли два числа близкими друг к другу и имеют ли они одинаковые знаки
		/// </summary>
		/// <param name="value1">first number</param>
		/// <param name="value2">second number</param>
		/// <param name="eps">on which value double must be consired to be close to each other</param>
		/// <returns>A <see cref="Boolean"/></returns>
		public static bool IsNumberCloseTo(double value1, double value2, double eps)
		{
			// Opposite signs never count as close, so 0.0001 and -0.0001 fail any eps.
			if (Math.Sign(value1) != Math.Sign(value2))
				return false;
			return Math.Abs(Math.Abs(value1) - Math.Abs(value2)) < eps;
		}
		
		/// <summary>
		/// Проверяет, лежат ли прямые на параллельных прямых линиях
		/// </summary>
		/// <param name="line1">A <see cref="Line2D"/></param>
		/// <param name="line2">A <see cref="Line2D"/></param>
		/// <returns>A <see cref="Boolean"/></returns>
		[Pure]
		public static bool AreLinesParallel(Line2D line1, Line2D line2)
		{
			const double eps = 0.00001;
			double angle = Math.Abs(line1.GetVector(false).GetAngle(line2.GetVector(false)));
		
			// Radians; both same and opposite directions count as parallel.
			return (angle + eps > 0 && angle - eps < 0) ||
				   (angle + eps > Math.PI && angle - eps < Math.PI);
		}

		/// <summary>
		/// Проверяет, являются ли прямые взаимно-перпендикулярными
		/// </summary>
		/// <param name="line1">A <see cref="Line2D"/></param>
		/// <param name="line2">A <see cref="Line2D"/></param>
		/// <returns>A <see cref="Boolean"/></returns>
		public static bool AreLinesOrthogonal(Line2D line1, Line2D line2)
		{
			const double eps = 0.00001;
			double angle = Math.Abs(line1.GetVector(false).GetAngle(line2.GetVector(false)));
			return (angle + eps > Math.PI / 2 && angle - eps < Math.PI / 2 ||
			       (angle + eps > 3 * Math.PI / 2 && angle - eps < 3 * Math.PI / 2));
		}

		/// <summary>
		/// Вычисляет расстояние между двумя параллельными линиями
		/// </summary>
		/// <param name="line1">A <see cref="Line2D"/></param>
		/// <param name="line2">A <see cref="Line2D"/></param>
		/// <returns>A <see cref="Double"/></returns>
		public static double GetDistanceBetweenParallelLines(Line2D line1, Line2D line2)
		{
			Line2D line = line1.GetPerpendicularLineAtPoint(line1.GetP1());
			Point2D point = line.CalculateCrossPoint(line2);
			if (point.IsNaN())
				return double.NaN;
			return (point - line1.GetP1()).Length();
		}

		/// <summary>
		/// Вычисляет расстояние между двумя линиями с привязкой к линии с более
		/// длинным отрезком
		/// </summary>
		/// <param name="line1">A <see cref="Line2D"/></param>
		/// <param name="line2">A <see cref="Line2D"/></param>
		/// <returns>A <see cref="Double"/></returns>
		public static double GetDistanceBetweenLinesWithBoundPoints(Line2D line1, Line2D line2)
		{
			double lineLength1 = line1.LengthSqr;
			double lineLength2 = line2.LengthSqr;

			Line2D normalLine = lineLength1 > lineLength2 ? line1 : line2;
			Line2D tarLine = normalLine == line1 ? line2 : line1;
			Point2D p1 = normalLine.GetProjection(tarLine.GetP1());
			Point2D p2 = normalLine.GetProjection(tarLine.GetP2());

			// If either end of the shorter line projects onto the longer one, the lines overlap
			// along their length and the perpendicular distance is used.
			if (normalLine.IsPointBelongToLine(p1, 0.00001) || normalLine.IsPointBelongToLine(p2, 0.00001))
			{
				return p1.Distance(tarLine.GetP1());
			}
			// Otherwise the nearest gap is measured from line2's endpoints to line1's segment
			// only.
			return Math.Min(line1.PtSegDist(line2.GetP1()), line1.PtSegDist(line2.GetP2()));
		}
		
		public static Point2D SearchNearestCornerPoint (Line2DCollection lines, Point2D point)
		{
			Line2D nearestLine = SearchNearestLine (lines, point);
			double d1 = nearestLine.GetP1 ().DistanceSqr (point);
			double d2 = nearestLine.GetP2 ().DistanceSqr (point);
			return d1 < d2 ? nearestLine.GetP1 () : nearestLine.GetP2 ();
		}

		/// <summary>
		/// Вычисляет точки пересечения дуги и прямой
		/// </summary>
		/// <param name="line">A <see cref="StreightLine2D"/></param>
		/// <param name="arc">A <see cref="Arc2D"/></param>
		/// <param name="p1">A <see cref="Point2D"/></param>
		/// <param name="p2">A <see cref="Point2D"/></param>
		public static void CalculateIntersectionPointsArcWithLine(StreightLine2D line, Arc2D arc, out Point2D p1, out Point2D p2)
		{
			double a = line.P2.X - line.P1.X;
			double b = line.P2.Y - line.P1.Y;
			double r = Math.Abs(arc.Radius);
			p1 = Point2D.NaN;
			p2 = Point2D.NaN;
			// A near-vertical line has no usable slope; for |dx| < 0.001 it is treated as the
			// vertical line x = P1.X. Both points lie on the full circle, with no check against
			// the arc's angular range.
			if (Math.Abs(a) < 0.001)
			{
				double x = line.P1.X;
				double t1 = Math.Abs(x - arc.CenterX);
				// A small tolerance lets a tangent line that misses by rounding still report a
				// touch point. The Abs inside Sqrt keeps that tolerance from producing NaN.
				if (r - t1 < -0.001) return;
				double t2 = Math.Sqrt(Math.Abs(r * r - t1 * t1));
				p1 = new Point2D(x, t2 + arc.CenterY);
				p2 = new Point2D(x, -t2 + arc.CenterY);
				return;
			}
			if (Math.Abs(b) < 0.001)
			{
				double y = line.P1.Y;
				double t1 = Math.Abs(y - arc.CenterY);
				if (r - t1 < -0.001) return;
				double t2 = Math.Sqrt(Math.Abs(r * r - t1 * t1));
				p1 = new Point2D(t2 + arc.CenterX, y);
				p2 = new Point2D(-t2 + arc.CenterX, y);
				return;
			}
			// Early exit for lines that miss the circle; dd below then only guards against
			// rounding.
			double dist = line.Distance(arc.Center);
			if (dist > r)
			{
				return;
			}
			// Slope-intercept form: substituting y = k*x + l into (x - cx)^2 + y^2 = r^2, with l
			// already shifted by -CenterY, gives aa*x^2 + bb*x + cc = 0.
			double k = b / a;
			double l = line.P1.Y - arc.CenterY - k * line.P1.X;
			double aa = 1 + k * k;
			double bb = 2 * (k * l - arc.CenterX);
			double cc = arc.CenterX * arc.CenterX + l * l - r * r;
			double dd = bb * bb - 4 * aa * cc;
			if (dd < 0)
			{
				return;
			}
			double x1 = (-bb + Math.Sqrt(dd)) / (2 * aa);
			double x2 = (-bb - Math.Sqrt(dd)) / (2 * aa);
			// The y values are taken from the original line equation, so they are absolute
			// coordinates and not shifted by CenterY like l.
			double y1 = (x1 - line.P1.X) * k + line.P1.Y;
			double y2 = (x2 - line.P1.X) * k + line.P1.Y;
			p1 = new Point2D(x1, y1);
			p2 = new Point2D(x2, y2);
		}

		public static void CalculateIntersectionPointsArc2D(Arc2D arc1, Arc2D arc2, out Point2D p1, out Point2D p2)
		{
			double x1 = arc1.CenterX;
			double y1 = arc1.CenterY;
			double r1 = arc1.Radius;
			double x2 = arc2.CenterX;
			double y2 = arc2.CenterY;
			double r2 = arc2.Radius;
			double dy = y2 - y1;
			double dx = x2 - x1;

			// With centers on one horizontal line the radical axis is vertical, x = xP. Equal
			// centers (dx also 0) divide by zero, and circles that don't meet give NaN from Sqrt.
			if (Math.Abs(dy) < 0.000001)
			{
				double xP = (r1*r1 - r2*r2 + x2*x2-x1*x1)/(2*(x2-x1));
				double m = xP - x1;
				double tmp = Math.Sqrt(r1*r1 - m*m);
				p1 = new Point2D(xP, y1 - tmp);
				p2 = new Point2D(xP, y1 + tmp);
				return;
			}

			// Centers on one vertical line make the radical axis horizontal, y = yP.
			if (Math.Abs(dx) < 0.000001)
			{
				double yP = (r1*r1 - r2*r2 - y1*y1 + y2*y2)/(2*(y2-y1));
				double m = yP - y1;
				double tmp = Math.Sqrt(r1*r1 - m * m);
				p1 = new Point2D(x1 - tmp, yP);
				p2 = new Point2D(x1 + tmp, yP);
				return;
			}

			// Subtracting the two circle equations gives the radical axis y = k*x + c. It is
			// substituted into the first circle to get a*x^2 + b*x + cc = 0. Disjoint circles give
			// a negative dTmp, so both points come out NaN.
			double c0 = r1*r1 - r2*r2 - x1*x1 + x2*x2 - y1*y1 + y2*y2;
			double c = c0/(2*dy);
			double k = -dx/dy;

			double tmpC = c - y1;
			double a = 1 + k*k;
			double b = -2*x1 + 2*k*tmpC;
			double cc = x1*x1 + tmpC*tmpC - r1*r1;

			double dTmp = b*b - 4*a*cc;
			double sqrtD = Math.Sqrt(dTmp);

			double x11 = (-b + sqrtD)/(2*a);
			double x22 = (-b - sqrtD)/(2*a);
			double y11 = k*x11 + c;
			double y22 = k*x22 + c;
			p1 = new Point2D(x11, y11);
			p2 = new Point2D(x22, y22);
		}

	}
}
