using Priteza.WP.Drawing.Shapes;

namespace Priteza.WP.Views.TwoD.RegionView
{
	/// <summary>
	/// Interface for linings of a region.
	/// </summary>
	public interface IRegionLining
	{
		/// <summary>
		/// Gets the drawing layer.
		/// </summary>
		/// <value>The drawing layer.</value>
		IDrawingLayer<IUiAdapterShape> GetDrawingLayer();

		/// <summary>
		/// Updates the owner.
		/// </summary>
		/// <param name="liningObject">The lining object.</param>
		void UpdateOwner(object liningObject);

		/// <summary>
		/// Unhooks event handlers so that a lining no longer in use stops getting updates.
		/// </summary>
		void DisposeEvents();
	}
}
