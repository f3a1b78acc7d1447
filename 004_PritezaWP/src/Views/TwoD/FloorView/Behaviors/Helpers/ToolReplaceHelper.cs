/*
 * Each method yields one new tool behavior for its kind of floor-view edit. Because they are
 * iterators, every enumeration of the result creates a fresh instance.
 */
using System.Collections.Generic;
using Priteza.WP.Views.Helpers;
using Priteza.WP.Views.TwoD.Universal;

namespace Priteza.WP.Views.TwoD.FloorView.Behaviors.Helpers
{
	internal static class ToolReplaceHelper
	{
		public static IEnumerable<ToolBehaviorBase2D<FloorView>> GetWallEditBehaviors()
		{
			yield return new WallEditBehavior();
		}

		public static IEnumerable<ToolBehaviorBase2D<FloorView>> GetBlockEditBehaviors()
		{
			yield return new MuralMoveResizeBehavior();
		}

		public static IEnumerable<ToolBehaviorBase2D<FloorView>> GetApertureEditBehaviors()
		{
			yield return new ApertureMoveResizeBehavior();
		}

		public static IEnumerable<ToolBehaviorBase2D<FloorView>> GetRoomObjectEditBehaviors()
		{
			yield return new RoomObjectMoveResizeBehavior();
		}
	}
}
