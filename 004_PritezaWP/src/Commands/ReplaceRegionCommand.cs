/*
 * Swaps one surface region on a face for another. The swap happens either as the face's background
 * region or in the layered region list at the same z-index, so stacking order is kept. Do copies
 * the old region's starting-point offset to the new region first, so tile alignment carries over.
 * Undo puts the old region back the same way but leaves the copied offset on the new region. Both
 * directions report one region removed and the other added.
 */
using Priteza.WP.Shared.DataModel;

namespace Priteza.WP.Commands
{
	internal class ReplaceRegionCommand : CommandBase
	{
		private readonly bool _background;

		private readonly ConstructionFace _face;

		private readonly SurfaceRegion _newRegion;

		private readonly SurfaceRegion _oldRegion;

		public ReplaceRegionCommand(SurfaceRegion oldRegion, SurfaceRegion newRegion, ConstructionFace face, bool background)
		{
			_oldRegion = oldRegion;
			_newRegion = newRegion;
			_face = face;
			_background = background;
		}

		public override void Do(CommandContext context)
		{
			_newRegion.StartingPointOffset = _oldRegion.StartingPointOffset;
			if (_background)
			{
				_face.BackgroundRegion = _newRegion;
			}
			else
			{
				// Read before RemoveRegion, while the old region is still on the face.
				long zIndex = _face.GetRegionZIndex(_oldRegion);
				_face.RemoveRegion(_oldRegion);
				_face.AddRegion(_newRegion, zIndex);
			}
			context.UpdatesManager.Region.NotifyRemoved(_oldRegion);
			context.UpdatesManager.Region.NotifyAdded(_newRegion);
		}

		public override void Undo(CommandContext context)
		{
			if (_background)
			{
				_face.BackgroundRegion = _oldRegion;
			}
			else
			{
				// The new region's current z-index is reused, so any reordering done since Do
				// carries back to the old region.
				long zIndex = _face.GetRegionZIndex(_newRegion);
				_face.RemoveRegion(_newRegion);
				_face.AddRegion(_oldRegion, zIndex);
			}
			context.UpdatesManager.Region.NotifyRemoved(_newRegion);
			context.UpdatesManager.Region.NotifyAdded(_oldRegion);
		}
	}
}
