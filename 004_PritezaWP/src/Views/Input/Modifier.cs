using System;
using GalmeRel;

namespace Priteza.WP.Views.Input
{
	/// <summary>
	/// Keyboard modifiers.
	/// </summary>
	[Flags]
	public enum Modifier
	{
		/// <summary>None.</summary>
		None = 0,

		/// <summary>The ALT key.</summary>
		Alt = 1,

		/// <summary>The CONTROL key.</summary>
		Control = 2,

		/// <summary>The SHIFT key.</summary>
		Shift = 4,

		/// <summary>The WINDOWS key.</summary>
		Windows = 8
	}
}
