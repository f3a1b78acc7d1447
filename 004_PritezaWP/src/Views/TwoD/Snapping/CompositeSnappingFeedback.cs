/*
 * Groups several snapping feedbacks so they are drawn as one: each call builds a new composite
 * layer holding every child's layer, all produced at the same zoom.
 */
using System.Collections.Generic;
using System.Linq;
using Priteza.WP.Drawing;
using Priteza.WP.Drawing.Shapes;

namespace Priteza.WP.Views.TwoD.Snapping
{
	public class CompositeSnappingFeedback : ISnappingFeedback
	{
		private readonly List<ISnappingFeedback> _children = new List<ISnappingFeedback>();

		public CompositeSnappingFeedback( IEnumerable<ISnappingFeedback> children )
		{
			// The children are copied, so later changes to the passed sequence are not seen.
			_children = new List<ISnappingFeedback>( children );
		}

		public IEnumerable<ISnappingFeedback> Children { get { return _children; } } 

		public IDrawingLayer<IUiAdapterShape> GetFeedbackDrawingLayer( float zoom )
		{
			return new CompositeDrawingLayer2D( _children.Select( t => t.GetFeedbackDrawingLayer( zoom ) ) ) { Name = "CompositeSnappingFeedback layer" };
		}
	}
}
