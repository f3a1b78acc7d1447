/*
 * An undoable command that joins two free wall ends into one shared knot at a given location,
 * through JoinKnotsHelper. Each old knot's start or end role is fixed in the constructor, before
 * anything changes. Do reports both old knots as removed and the new one as added, then
 * invalidates every wall on the new knot. Undo restores the old knots, reverses the notifications
 * and clears _newWallKnot, so a repeated Undo does nothing.
 */
using System;
using Priteza.WP.Commands.Helpers;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Shared.DataModel;
using GalmeRel.Measurements;

namespace Priteza.WP.Commands
{
	public class JoinKnotsCommand : CommandBase
	{
        private readonly Distance2 _location;
		private WallKnot2 _newWallKnot;
        private readonly WallKnot1 _oldKnot1, _oldKnot2;
        private readonly JoinKnotsHelper.WallKnotType _oldKnot1Type, _oldKnot2Type;
		
		public JoinKnotsCommand(WallKnot1 wallKnot1, WallKnot1 wallKnot2, Distance2 location)
		{
			_oldKnot1 = wallKnot1;
			_oldKnot2 = wallKnot2;
			_location = location;

			// These must be computed before joining. Afterwards each wall's StartKnot may be the
			// new knot at _location, and GetWallKnotType compares against that.
			_oldKnot1Type = JoinKnotsHelper.GetWallKnotType(_oldKnot1);
			_oldKnot2Type = JoinKnotsHelper.GetWallKnotType(_oldKnot2);
		}

		public override void Do(CommandContext context)
		{
			if (_oldKnot1 != null && _oldKnot2 != null)
			{
				_newWallKnot = JoinKnotsHelper.JoinKnots(_oldKnot1, _oldKnot1Type, _oldKnot2, _location);

				context.UpdatesManager.WallKnot.NotifyRemoved(_oldKnot1);
				context.UpdatesManager.WallKnot.NotifyRemoved(_oldKnot2);
				context.UpdatesManager.WallKnot.NotifyAdded(_newWallKnot);
				foreach (var wall in WallTools.GetWalls(_newWallKnot))
				{
					context.UpdatesManager.Wall.NotifyInvalidated(wall);
				}
			}
			else
			{
				// Reached when either knot passed to the constructor was null.
				throw new InvalidOperationException("This operation requires free knots!");
			}
		}

		public override void Undo(CommandContext context)
		{
			if (_newWallKnot != null)
			{
				JoinKnotsHelper.UnjoinKnots(_oldKnot1, _oldKnot1Type, _oldKnot2, _oldKnot2Type);

				context.UpdatesManager.WallKnot.NotifyRemoved(_newWallKnot);
				context.UpdatesManager.WallKnot.NotifyAdded(_oldKnot1);
				context.UpdatesManager.WallKnot.NotifyAdded(_oldKnot2);
				context.UpdatesManager.Wall.NotifyInvalidated(_oldKnot1.Wall);
				context.UpdatesManager.Wall.NotifyInvalidated(_oldKnot2.Wall);

				_newWallKnot = null;
			}
		}
	}
}
