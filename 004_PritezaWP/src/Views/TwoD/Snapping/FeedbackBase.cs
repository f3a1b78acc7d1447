/*
 * Base for snapping feedback that can only be drawn after a snap: OnSnapped sets a flag that never
 * resets, and the drawing layer is then filled by the overridable FillDrawingLayer. An override of
 * OnSnapped must call the base, or drawing throws.
 */
using System;
using Priteza.WP.Drawing;
using Priteza.WP.Drawing.Shapes;
using GalmeRel;

namespace Priteza.WP.Views.TwoD.Snapping
{
	public class FeedbackBase : ISnappingFeedback
	{
		private bool _snapped;

		public FeedbackBase()
		{
			
		}
		
		public IDrawingLayer<IUiAdapterShape> GetFeedbackDrawingLayer(float zoom)
		{
			if (!_snapped)
			{
				throw new InvalidOperationException("getting feedback for unsnapped primitive.");
			}

			var layer = new SimpleDrawingLayer2D();
			FillDrawingLayer(layer, zoom);
			return layer;
		}

		protected virtual void FillDrawingLayer(SimpleDrawingLayer2D layer, float zoom)
		{
			
		}

		public virtual void OnSnapped(Float2 at)
		{
			_snapped = true;
		}
	}
}
