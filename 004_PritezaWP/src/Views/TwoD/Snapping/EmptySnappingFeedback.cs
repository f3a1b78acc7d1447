/*
 * A shared do-nothing snapping feedback: it returns the empty drawing layer whatever the zoom, and
 * a zero snapping delta.
 */
using Priteza.WP.Drawing.Shapes;
using GalmeRel;

namespace Priteza.WP.Views.TwoD.Snapping
{
	public class EmptySnappingFeedback : ISnappingFeedback
	{
		/// <summary>
		/// Callers outside the class obtain it through Instance.
		/// </summary>
		private EmptySnappingFeedback() { }

		public IDrawingLayer<IUiAdapterShape> GetFeedbackDrawingLayer(float zoom)
			=> EmptyDrawingLayer<IUiAdapterShape>.Instance;

		public Float2 SnappingDelta
			=> new(0f);

		public static EmptySnappingFeedback Instance = new();
	}
}
