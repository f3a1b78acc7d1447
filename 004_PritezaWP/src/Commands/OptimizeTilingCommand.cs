/*
 * Aligns the tile joints of a tiled region with those of the floor's background tiled region. It
 * does this by replacing the region's StartingPointOffset with the result of
 * FollowingOfJointsAlgorithm. Do and Undo repeat the same guards: the region must be tiled, the
 * floor background must be tiled, and the region must not be that background itself; otherwise
 * they return silently. Do saves the previous offset in _startingPoint before overwriting it, and
 * Undo writes it back. No update notification is sent here.
 */
using Priteza.WP.Commands.Helpers;
using Priteza.WP.Shared.DataModel;
using GalmeRel.Measurements;
using Priteza.WP.DataModel.Helpers;

namespace Priteza.WP.Commands
{
	public class OptimizeTilingCommand : CommandBase
	{
		private readonly Room _room;

		private readonly ConstructionFace _sourceFace;

		private readonly SurfaceRegion _sourceRegion;

		private Distance2 _startingPoint;

		/// <summary>
		/// targetRegion and targetFace are stored as _sourceRegion and _sourceFace; they are the
		/// region being adjusted and its face.
		/// </summary>
		public OptimizeTilingCommand(SurfaceRegion targetRegion, ConstructionFace targetFace, Room room)
		{
			_sourceRegion = targetRegion;
			_sourceFace = targetFace;
			_room = room;
		}

        public override void Do(CommandContext context)
        {
            TiledSurfaceRegion targetRegion = _sourceRegion as TiledSurfaceRegion;

            if (targetRegion == null)
            {
                return;
            }

            TiledSurfaceRegion sourceAdjointRegion = _room.Floor.Face.BackgroundRegion as TiledSurfaceRegion;

            if (sourceAdjointRegion == null)
            {
                return;
            }

            if (ReferenceEquals(_sourceRegion, sourceAdjointRegion))
            {
                return;
            }

            FollowingOfJointsAlgorithm alg = new FollowingOfJointsAlgorithm();

			_startingPoint = targetRegion.StartingPointOffset;

            targetRegion.StartingPointOffset = alg.SimpleFollowingOfJoints(targetRegion, _sourceFace, 
																		 sourceAdjointRegion, _room.Floor.Face);
        }

        public override void Undo(CommandContext context)
        {
            TiledSurfaceRegion targetRegion = _sourceRegion as TiledSurfaceRegion;

            if (targetRegion == null)
            {
                return;
            }

            TiledSurfaceRegion sourceAdjointRegion = _room.Floor.Face.BackgroundRegion as TiledSurfaceRegion;

            if (sourceAdjointRegion == null)
            {
                return;
            }

            if (ReferenceEquals(_sourceRegion, sourceAdjointRegion))
            {
                return;
            }

	        // If the floor background was changed between Do and Undo so that a guard fails, Undo
	        // returns without restoring.
	        targetRegion.StartingPointOffset = _startingPoint;
        }
	}
}
