// Stands in for PDFjet.NET's Point class: a point of a path, in page points.
namespace PDFjet.NET
{
	/// <summary>
	/// A path point; two control points in a row between two plain points make a cubic curve.
	/// </summary>
	public class Point
	{
		public Point(double x, double y) : this(x, y, false)
		{
		}

		public Point(double x, double y, bool isControlPoint)
		{
			X = x;
			Y = y;
			IsControlPoint = isControlPoint;
		}

		internal double X { get; }

		internal double Y { get; }

		internal bool IsControlPoint { get; }
	}
}
