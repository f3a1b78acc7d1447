/*
 * A command that changes no data; Do and Undo both run the same refresh. It asks the updates
 * manager to rebuild the wall owning the roof bevel, its next and previous walls, every roof bevel
 * bound to those two neighbours, and the room ceiling. Because nothing is modified, running it in
 * either direction gives the same result.
 */
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Helpers;
using Priteza.WP.DataModel;
using Priteza.WP.DataModel.Helpers;

namespace Priteza.WP.Commands
{
    public class InvalidateRoofBevelNeighborsCommand : CommandBase
    {
        private readonly RoofBevel _roofBevel;

        private readonly Room _room;

        public InvalidateRoofBevelNeighborsCommand(RoofBevel roofBevel, Room room)
        {
            _room = room;
            _roofBevel = roofBevel;
        }

        public override void Do(CommandContext context)
        {
            Invalidate(context);
        }

        public override void Undo(CommandContext context)
        {
            Invalidate(context);
        }

        private void Invalidate(CommandContext context)
        {
            // Looked up in _room on each call, so the neighbours reflect the room's current wall
            // links.
            var wall = _roofBevel.GetParentOfType<Wall>(_room);
            context.UpdatesManager.Wall.NotifyInvalidated(wall);
            var next = wall.NextWall();
            var previous = wall.PreviousWall();

            if (next != null)
            {
                context.UpdatesManager.Wall.NotifyInvalidated(next);
                var roofBevels = next.GetBoundChildren<RoofBevel>(_room);
                // A null result is treated as having no bound bevels.
                if (roofBevels != null)
                {
                    foreach (var roofBevel in roofBevels)
                    {
                        context.UpdatesManager.RoofBevel.NotifyInvalidated(roofBevel);
                    }
                }
            }

            if (previous != null)
            {
                context.UpdatesManager.Wall.NotifyInvalidated(previous);
                var roofBevels = previous.GetBoundChildren<RoofBevel>(_room);
                if (roofBevels != null)
                {
                    foreach (var roofBevel in roofBevels)
                    {
                        context.UpdatesManager.RoofBevel.NotifyInvalidated(roofBevel);
                    }
                }
            }
            context.UpdatesManager.Ceiling.NotifyInvalidated(_room.Ceiling);
        }

    }
}
