/*
 * A plain leaf of a hierarchical shape container that also serves as a drawing layer, with an
 * optional name and no behavior of its own.
 */
using Alpha.HierarchicalContainer;
using Priteza.WP.Drawing.Shapes;

namespace Priteza.WP.Views.TwoD
{
	public class SimpleDrawingLayer2D : HierarchicalContainerLeaf<IUiAdapterShape>, IDrawingLayer<IUiAdapterShape>
	{
		public SimpleDrawingLayer2D(string name)
			: base(name)
		{
		}

		public SimpleDrawingLayer2D()
		{
		}
	}
}
