using Priteza.WP.Views.Input;
using Priteza.WP.Views.ThreeD.Scene;

namespace Priteza.WP.Views.ThreeD
{
	/// <summary>
	/// Interface for 3D views.
	/// </summary>
	public interface IView3D : IView, IInputEventsListener
	{
		/// <summary>
		/// Get the camera of the view.
		/// </summary>
		Camera Camera { get; }

		/// <summary>
		/// Get or set the listener for scene updates.
		/// </summary>
		Scene.SceneUpdatesListener Listener { get; set; }
	}
}
