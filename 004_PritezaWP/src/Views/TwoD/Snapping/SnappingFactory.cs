namespace Priteza.WP.Views.TwoD.Snapping
{
	/// <summary>
	/// Interface for storing snapping enabled switches.
	/// </summary>
	public interface ISnappingSwitch
	{
		/// <summary>
		/// Get the name of the snapping switch.
		/// </summary>
		/// <value>The name.</value>
		string Name { get; }

		/// <summary>
		/// Gets or sets a value indicating whether the snapping is enabled.
		/// </summary>
		/// <value><c>true</c> if enabled; otherwise, <c>false</c>.</value>
		bool Enabled { get; set; }
	}

	/// <summary>
	/// Interface describing a snapping switch which can be added on demand.
	/// </summary>
	public interface ISnappingFactory : ISnappingSwitch
	{
		/// <summary>
		/// Creates the snapping this factory adds when it is switched on.
		/// </summary>
		ISnappingInformation GetSnapping();
		/// <summary>
		/// Whether this snapping can be offered in the current context.
		/// </summary>
		bool Applicable { get; }
	}

	/// <summary>
	/// Feedback which is displayed when a snap occured.
	/// </summary>
	public interface ISnappingFeedback
	{
		/// <summary>
		/// Returns the feedback. Is called every time we have a new zoom.
		/// </summary>
		/// <param name="zoom">The zoom of the view.</param>
		IDrawingLayer<Priteza.WP.Drawing.Shapes.IUiAdapterShape> GetFeedbackDrawingLayer(float zoom);
	}
}
