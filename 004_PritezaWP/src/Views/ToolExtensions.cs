/*
 * Extension methods that set every snapping switch of a 2D tool manager and then the global
 * snapping flag to the same value. The Disable and Enable methods are SetAllSnappingStates with
 * false and true written out.
 */
using Priteza.WP.Views.TwoD;

namespace Priteza.WP.Views
{
	public static class ToolExtensions
	{
		public static void DisableAllSnappings(this IToolManager2D tool)
		{
			foreach (var snappingSwitch in tool.GetSnappingSwitches())
			{
				snappingSwitch.Enabled = false;
			}

			tool.GlobalSnappingState = false;
		}

		public static void EnableAllSnappings(this IToolManager2D tool)
		{
			foreach (var snappingSwitch in tool.GetSnappingSwitches())
			{
				snappingSwitch.Enabled = true;
			}

			tool.GlobalSnappingState = true;
		}

		public static void SetAllSnappingStates(this IToolManager2D tool, bool state)
		{
			foreach (var snappingSwitch in tool.GetSnappingSwitches())
			{
				snappingSwitch.Enabled = state;
			}

			tool.GlobalSnappingState = state;
		}
	}
}
