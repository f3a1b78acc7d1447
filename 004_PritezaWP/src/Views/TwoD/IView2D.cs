using System.Collections.Generic;
using Alpha;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Views.Input;
using Priteza.WP.Views.TwoD.Dimensions.Helpers;
using GalmeRel;
using GalmeRel.Measurements;

namespace Priteza.WP.Views.TwoD
{
	/// <summary>
	/// Interface for a 2d view.
	/// </summary>
	public interface IView2D : IZoomChangeNotifier, IView, IInputEventsListener
	{
		/// <summary>
		/// Get or set the offset of the scene.
		/// </summary>
		Distance2 ViewOffset { get; set; }

		/// <summary>
		/// Get or set the ruler spacing.
		/// </summary>
		Distance GridStep { get; set; }

		/// <summary>
		/// Gets or sets a boolean indicating if the grid should be shown.
		/// </summary>
		bool ShowGrid { get; set; }

		/// <summary>
		/// Get the tool manager.
		/// </summary>
		IToolManager2D ToolManager2D { get; }

		/// <summary>
		/// Get or set the scalable offset class.
		/// </summary>
		AnimatableScaleOffset AnimatableScaleOffset { get; set; }
		/// <summary>
		/// Shapes added since the last render pass; read together with the changed and removed
		/// sets.
		/// </summary>
		ICollection<IUiAdapterShape> AllNewShapes { get; }
		ICollection<IUiAdapterShape> AllChangedShapes { get; }
		ICollection<IUiAdapterShape> AllShapesRemoved { get; }
		ICollection<IUiAdapterShape> VisibleShapes { get; }
		/// <summary>
		/// Counts render passes, so callers can tell whether the shape sets above have been
		/// refreshed.
		/// </summary>
		long RenderIteration { get; }

		/// <summary>
		/// The mapping between scene and screen for the current offset and zoom.
		/// </summary>
		CoordinateSpace2d GetCoordinateSpace();
		/// <summary>
		/// Applies the current offset and zoom to the shapes.
		/// </summary>
		void TransformShapes();
		ShapeEditSubscriptionManager ShapeEditSubscriptionManager { get; }
		/// <summary>
		/// Switches the view to a reduced drawing path.
		/// </summary>
		bool SimpleDrawingMode { get; set; }
	}

	/// <summary>
	/// Interface for Views that can emit zoom change events.
	/// </summary>
	public interface IZoomChangeNotifier
	{
		/// <summary>
		/// The name is kept as it is because the member is looked up by name.
		/// </summary>
		[System.Reflection.Obfuscation(Exclude = true)]
		float Zoom { get; set; }

		/// <summary>
		/// Subscribers are held weakly, so a listener does not keep the view alive.
		/// </summary>
		WeakEvent<System.Action<float>> ZoomChanged { get; }
	}
}
