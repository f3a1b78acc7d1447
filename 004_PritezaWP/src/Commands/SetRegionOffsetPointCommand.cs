/*
 * Sets a surface region's StartingPointOffset with undo support, invalidating the region after
 * each change. Combine absorbs a later command for the same region and face by keeping only its
 * offset.
 */
using Priteza.WP.Shared.DataModel;
using GalmeRel.Measurements;

namespace Priteza.WP.Commands
{
	public class SetRegionOffsetPointCommand : CommandBase
	{
		private readonly ConstructionFace _face;

		private readonly SurfaceRegion _region;

		private Distance2 _tileOffset;

		private Distance2 _oldTileOffset;

		public SetRegionOffsetPointCommand(ConstructionFace face, SurfaceRegion region, Distance2 offset)
		{
			_region = region;
			_tileOffset = offset;
			_face = face;
		}

		public override CommandBase Combine(CommandBase combineWith)
		{
			SetRegionOffsetPointCommand reg = combineWith as SetRegionOffsetPointCommand;
			if (reg != null && ReferenceEquals(reg._region, _region) && ReferenceEquals(_face, reg._face))
			{
				// The merged command's own saved offset is dropped. Undo uses _oldTileOffset,
				// which was recorded when this command's Do ran.
				_tileOffset = reg._tileOffset;

				return this;
			}

			return base.Combine(combineWith);
		}

		public override void Do(CommandContext context)
		{
			_oldTileOffset = _region.StartingPointOffset;
			_region.StartingPointOffset = _tileOffset;
			context.UpdatesManager.Region.NotifyInvalidated(_region);
		}

		public override void Undo(CommandContext context)
		{
			_region.StartingPointOffset = _oldTileOffset;
			context.UpdatesManager.Region.NotifyInvalidated(_region);
		}
	}
}
