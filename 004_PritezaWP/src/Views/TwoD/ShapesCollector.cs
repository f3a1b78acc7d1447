/*
 * Acts as a visitor that appends each shape passed to an Accept overload to the public Shapes
 * list, in call order, and rejects only line shapes.
 */
using System.Collections.Generic;
using Priteza.WP.Drawing.Shapes;

namespace Priteza.WP.Views.TwoD
{
	public class ShapesCollector : IUiAdapterShapesVisitor
	{
		/// <summary>
		/// Nothing here clears the list, so a reused collector keeps the shapes from earlier
		/// visits.
		/// </summary>
		public readonly List<IUiAdapterShape> Shapes = new List<IUiAdapterShape>();

		public void Accept(IUiAdapterShape<AreaShape> polygon)
			=> Shapes.Add(polygon);

		public void Accept(IUiAdapterShape<PolygonShape> polygon)
			=> Shapes.Add(polygon);

		public void Accept(IUiAdapterShape<Pie> ellipse)
			=> Shapes.Add(ellipse);

		public void Accept(IUiAdapterShape<Path> path)
			=> Shapes.Add(path);

		public void Accept(IUiAdapterShape<Image> image)
			=> Shapes.Add(image);

		/// <summary>
		/// Line shapes throw InvalidOperationException instead of being collected; shapes already
		/// added stay in the list.
		/// </summary>
		public void Accept(IUiAdapterShape<LineShape> line)
			=> throw new System.InvalidOperationException();

		public void Accept(IUiAdapterShape<Text> text)
			=> Shapes.Add(text);

		public void Accept(IUiAdapterShape<TheGridShape> grid)
			=> Shapes.Add(grid);

		public void Accept(EmptyShape emptyShape)
			=> Shapes.Add(emptyShape);
	}
}
