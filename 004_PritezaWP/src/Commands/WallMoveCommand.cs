/*
 * Moves a wall by setting its start and end knots to new locations and restores the locations read
 * at construction on undo. Consecutive moves of the same wall merge into one command. Do and Undo
 * report the same set of changes to the updates manager: both knots, the walls at either knot,
 * walls further along those walls, and the given floor and ceiling. The updates manager's next
 * pass then rebuilds the affected geometry.
 */
using System.Linq;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Shared.DataModel;
using GalmeRel.Measurements;
using Priteza.WP.Commands;

namespace Priteza.WP.Commands
{
    public class WallMoveCommand : CommandBase
    {
        #region Fields

        private Floor _floor;
        private Ceiling _ceiling;

        public readonly Distance2 OldEndLocation;

        public readonly Distance2 OldStartLocation;

        public readonly Wall Wall;

        public Distance2 NewEndLocation;

        public Distance2 NewStartLocation;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// The old locations are read from the knots here, so the command must be created before
        /// the knots are moved for Undo to restore the right positions.
        /// </summary>
        public WallMoveCommand(Wall wall, Floor floor, Ceiling ceiling, Distance2 newStartLocation,
            Distance2 newEndLocation)
        {
            _floor = floor;
            _ceiling = ceiling;
            Wall = wall;
            NewStartLocation = newStartLocation;
            NewEndLocation = newEndLocation;
            OldStartLocation = Wall.StartKnot.Location;
            OldEndLocation = Wall.EndKnot.Location;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Merging with another move of the same wall, by reference, keeps this command's old
        /// locations and takes the newer target locations. A whole drag then undoes back to where
        /// it started in one step. Any other command goes to the base class.
        /// </summary>
        public override CommandBase Combine(CommandBase combineWith)
        {
            var wallMoveCommand = combineWith as WallMoveCommand;
            if (wallMoveCommand != null && ReferenceEquals(Wall, wallMoveCommand.Wall))
            {
                NewStartLocation = wallMoveCommand.NewStartLocation;
                NewEndLocation = wallMoveCommand.NewEndLocation;
                return this;
            }

            return base.Combine(combineWith);
        }

        public override void Do(CommandContext context)
        {
            Wall.StartKnot.Location = NewStartLocation;
            Wall.EndKnot.Location = NewEndLocation;

            context.UpdatesManager.WallKnot.NotifyInvalidated(Wall.StartKnot);
            context.UpdatesManager.WallKnot.NotifyInvalidated(Wall.EndKnot);
            // A wall at both knots appears twice in this sequence and is notified twice.
            foreach (var wall in WallTools.GetWalls(Wall.StartKnot).Concat(WallTools.GetWalls(Wall.EndKnot)))
            {
                context.UpdatesManager.Wall.NotifyInvalidated(wall);
            }

            UpdateAttachedWalls(Wall, context);

            context.UpdatesManager.Ceiling.NotifyInvalidated(_ceiling);
            context.UpdatesManager.Floor.NotifyInvalidated(_floor);
        }

        public override void Undo(CommandContext context)
        {
            Wall.StartKnot.Location = OldStartLocation;
            Wall.EndKnot.Location = OldEndLocation;
            context.UpdatesManager.WallKnot.NotifyInvalidated(Wall.StartKnot);
            context.UpdatesManager.WallKnot.NotifyInvalidated(Wall.EndKnot);
            foreach (var wall in WallTools.GetWalls(Wall.StartKnot).Concat(WallTools.GetWalls(Wall.EndKnot)))
            {
                context.UpdatesManager.Wall.NotifyInvalidated(wall);
            }

            UpdateAttachedWalls(Wall, context);

            context.UpdatesManager.Ceiling.NotifyInvalidated(_ceiling);
            context.UpdatesManager.Floor.NotifyInvalidated(_floor);
        }

        /// <summary>
        /// Goes two steps out from the moved wall. For each wall at its start knot it notifies the
        /// walls at that wall's start knot, and the same through the end knot. It does not cross
        /// from a start knot to an end knot.
        /// </summary>
        private void UpdateAttachedWalls(Wall wall, CommandContext context)
        {
            foreach (var w in WallTools.GetWalls(wall.StartKnot))
            {
                foreach (var wallAtStartKnot in WallTools.GetWalls(w.StartKnot))
                {
                    context.UpdatesManager.Wall.NotifyInvalidated(wallAtStartKnot);
                }
            }

            foreach (var w in WallTools.GetWalls(wall.EndKnot))
            {
                foreach (var wallAtEndKnot in WallTools.GetWalls(w.EndKnot))
                {
                    context.UpdatesManager.Wall.NotifyInvalidated(wallAtEndKnot);
                }
            }
        }

        #endregion Methods
    }
}
