using System.Collections.Generic;
using Priteza.WP.Views.TwoD.Snapping;

namespace Priteza.WP.Views.TwoD
{
	/// <summary>
	/// Interface for managing ui adapter tools for manipulating the UI within the scene.
	/// </summary>
	public interface IToolManager2D : IToolManager
	{
		/// <summary>
		/// Write-only switch for all snappings together; read single switches through
		/// GetCurrentSnappingStates.
		/// </summary>
		bool GlobalSnappingState { set; }
		/// <summary>
		/// Snapshot of every switch by name, meant to be handed back to RestoreSnappingStates
		/// later.
		/// </summary>
		Dictionary<string, bool> GetCurrentSnappingStates();

		void WriteSnappingState(string name, bool state);

		void RestoreSnappingStates(Dictionary<string, bool> states);

		IEnumerable<ISnappingSwitch> GetSnappingSwitches();
	}
}
