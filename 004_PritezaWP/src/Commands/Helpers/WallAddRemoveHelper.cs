/*
 * Adds a wall to a room or removes it, and reports the change to the command context's updates
 * manager. Both add paths go through the private CreateAttachedWall. For each end point it looks
 * for an existing room knot within WallKnotAttachEpsilon, attaches through WallTools.AddWall when
 * one is found, and otherwise creates a free WallKnot1; it then appends the wall to room.Walls.
 * The public AddWall follows that with notifications, while CreateAttachedWall(room, start, end)
 * builds a default-thickness wall and sends none. RemoveWall detaches the wall from both knots and
 * drops the room bindings whose parent belongs to the wall. It then invalidates the neighbours,
 * ceiling and floor.
 */
using Priteza.WP.Annotations;
using System;
using System.Linq;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Bindings;
using Priteza.WP.Shared.DataModel.Helpers;
using GalmeRel.Measurements;

namespace Priteza.WP.Commands.Helpers
{
	public static class WallAddRemoveHelper
	{
		public static void AddWall([NotNull] CommandContext context, [NotNull] Room room, Distance2 start, Distance2 end, [NotNull] Wall wall)
		{
			if (context == null) throw new ArgumentNullException("context");
			if (room == null) throw new ArgumentNullException("room");
			if (wall == null) throw new ArgumentNullException("wall");

			WallKnot startOldKnot;
			WallKnot endOldKnot;
			WallKnot newStartKnot;
			WallKnot newEndKnot;
            CreateAttachedWall(room, start, end, wall, out startOldKnot, out endOldKnot, out newStartKnot, out newEndKnot);

            context.UpdatesManager.Wall.NotifyAdded(wall);

			// A knot swap is reported only for an end that attached to an existing knot. A free
			// end leaves its old and new knot references null, so it produces no knot
			// notification.
			if (startOldKnot != null)
			{
				context.UpdatesManager.WallKnot.NotifyRemoved(startOldKnot);
				context.UpdatesManager.WallKnot.NotifyAdded(newStartKnot);
			}

			if (endOldKnot != null)
			{
				context.UpdatesManager.WallKnot.NotifyRemoved(endOldKnot);
				context.UpdatesManager.WallKnot.NotifyAdded(newEndKnot);
			}

			// Read after linking, so this list includes the neighbours that now share the wall's
			// knots.
			var connectedWalls = wall.GetAttachedWalls();
            foreach (var changedWall in connectedWalls)
            {
				context.UpdatesManager.Wall.NotifyInvalidated(changedWall);
			}

			context.UpdatesManager.Ceiling.NotifyInvalidated(room.Ceiling);
			context.UpdatesManager.Floor.NotifyInvalidated(room.Floor);
		}

		/// <summary>
		/// Sends no update notifications; the wall is already in room.Walls on return.
		/// </summary>
		public static Wall CreateAttachedWall(Room room, Distance2 start, Distance2 end)
		{
			Wall wall = new Wall {Thickness = Settings.DefaultWallThickness };

			WallKnot startOldKnot;
			WallKnot endOldKnot;
			WallKnot newStartKnot;
			WallKnot newEndKnot;
			CreateAttachedWall(room, start, end, wall, out startOldKnot, out endOldKnot, out newStartKnot, out newEndKnot);
			return wall;
		}

        public static void RemoveWall(CommandContext context, Wall wall, Room room)
        {
			// Captured before the knots are detached, so the list holds the walls that were
			// connected when removal started.
			var attachedWalls = wall.GetAttachedWalls();

			//удалить стену из комнаты 
			room.Walls.Remove(wall);

			//удалить узлы
			WallTools.RemoveWall(wall.StartKnot, wall);
			WallTools.RemoveWall(wall.EndKnot, wall);

			//удалить привязки
			var bindings = room.Bindings.Where(binding => ReferenceEquals(binding.Parent.DataModelParent, wall)).ToList();
			foreach (var binding in bindings)
			{
				room.Bindings.Remove(binding);
			}

			context.UpdatesManager.Wall.NotifyRemoved(wall);
			context.UpdatesManager.WallKnot.NotifyRemoved(wall.StartKnot);
			context.UpdatesManager.WallKnot.NotifyRemoved(wall.EndKnot);
			foreach (var attachedWall in attachedWalls)
			{
				context.UpdatesManager.WallKnot.NotifyInvalidated(attachedWall.StartKnot);
				context.UpdatesManager.WallKnot.NotifyInvalidated(attachedWall.EndKnot);
				context.UpdatesManager.Wall.NotifyInvalidated(attachedWall);
			}

			context.UpdatesManager.Ceiling.NotifyInvalidated(room.Ceiling);
			context.UpdatesManager.Floor.NotifyInvalidated(room.Floor);
		}

		private static void CreateAttachedWall(Room room, Distance2 start, Distance2 end, Wall wall,
			out WallKnot startAttachKnot,
			out WallKnot endAttachKnot,
			out WallKnot newStartKnot,
			out WallKnot newEndKnot)
		{
			// When several knots lie within the epsilon, the first one enumerated is used.
			startAttachKnot = room.EnumerateKnots().FirstOrDefault(t => t.Location.EpsilonEquals(start, Settings.WallKnotAttachEpsilon));
			endAttachKnot = room.EnumerateKnots().FirstOrDefault(t => t.Location.EpsilonEquals(end, Settings.WallKnotAttachEpsilon));

			newStartKnot = null;
            if (startAttachKnot != null)
			{
                WallTools.AddWall(startAttachKnot, wall);
				// The knot reported as added is whatever wall.StartKnot holds after
				// WallTools.AddWall has run.
				newStartKnot = wall.StartKnot;
            }
			else
			{
				// A free end gets its own single-wall knot, and newStartKnot stays null.
				wall.StartKnot = new WallKnot1 { Location = start, Wall = wall };
			}

			newEndKnot = null;
			if (endAttachKnot != null)
			{
				WallTools.AddWall(endAttachKnot, wall);
				newEndKnot = wall.EndKnot;
			}
			else
			{
				wall.EndKnot = new WallKnot1 { Location = end, Wall = wall };
			}

			room.Walls.Add(wall);
		}
	}
}
