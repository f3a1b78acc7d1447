/*
 * A drawing layer for 2D UI shapes that is also an internal node of a hierarchical container, so
 * it groups child layers. Its constructors only forward to the base: with no arguments, with a
 * name, or with initial child layers.
 */
using System.Collections.Generic;
using Alpha.HierarchicalContainer;
using Priteza.WP.Drawing.Shapes;

namespace Priteza.WP.Views.TwoD
{
	public class CompositeDrawingLayer2D : HierarchicalContainerInternalNode<IUiAdapterShape, IDrawingLayer<IUiAdapterShape>>, IDrawingLayer<IUiAdapterShape>
	{
		public CompositeDrawingLayer2D()
		{
		}

		public CompositeDrawingLayer2D(string name)
			: base(name)
		{
		}

		public CompositeDrawingLayer2D(IEnumerable<IDrawingLayer<IUiAdapterShape>> childNodes)
			: base(childNodes)
		{
		}
	}
}
