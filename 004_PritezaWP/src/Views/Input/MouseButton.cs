using System;
using GalmeRel;

namespace Priteza.WP.Views.Input
{
	/// <summary>
	/// An enum that specifies a button on the mouse.
	/// </summary>
	[Flags]
	public enum MouseButton
	{
		/// <summary>No mouse button.</summary>
		None = 1,

		/// <summary>The left mouse button.</summary>
		Left = 2,

		/// <summary>The middle mouse button.</summary>
		Middle = 4,

		/// <summary>The right mouse button.</summary>
		Right = 8
	}

	/// <summary>
	/// An enum that describes the current state of a touch phase on a touch.
	/// </summary>
	public enum TouchPhase2
	{
		/// <summary>The finger making contact.</summary>
		Start,

		/// <summary>The finger moving on the screen surface.</summary>
		Move,

		/// <summary>The finger leaving the screen surface.</summary>
		End,

		/// <summary>The finger touching the surface without moving.</summary>
		Stationary,

		/// <summary>The system cancelled tracking for the touch.</summary>
		Canceled
	}
}
