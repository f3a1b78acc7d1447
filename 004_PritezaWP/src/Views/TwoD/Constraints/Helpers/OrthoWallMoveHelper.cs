/*
 * Moves a wall knot by a delta while keeping each attached wall orthogonal: for every wall at the
 * knot, the knot's target is its location plus delta, and the wall's other knot gets the position
 * that wall.GetOrthogonalMove reports. GetOrthogonalMoveCommand wraps the per-wall moves in one
 * CompositeCommand for later execution. MoveOrthogonally applies them at once. It computes every
 * target before writing any location, so a wall that cannot move leaves all knots as they were.
 */
using System;
using System.Collections.Generic;
using GalmeRel.Measurements;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.DataModel;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Commands;

namespace Priteza.WP.Views.TwoD.Constraints.Helpers
{
    public static class OrthoWallMoveHelper
    {
        public static CommandBase GetOrthogonalMoveCommand(
            Room room, 
            WallKnot knot, 
            Distance2 delta)
        {
            Distance2 targetKnot1Location = knot.Location + delta;
            var compCmd = new CompositeCommand();
            // Each wall gets its own WallMoveCommand, so a knot joining three walls yields three
            // commands.
            foreach (var wall in WallTools.GetWalls(knot))
            {
                var wallKnot2 = WallTools.GetAnotherKnot(wall, knot);
                var knot2Location = wall.GetOrthogonalMove(wallKnot2, delta);
                if (knot2Location == null)
                {
                    throw new InvalidOperationException("This should not happen!");
                }
                // WallMoveCommand takes start then end, so the order depends on which end of the
                // wall is the far knot.
                if (ReferenceEquals(wallKnot2, wall.StartKnot))
                {
                    compCmd.Add(new WallMoveCommand(wall, room.Floor, room.Ceiling, knot2Location.Value, targetKnot1Location));
                }
                else
                {
                    compCmd.Add(new WallMoveCommand(wall, room.Floor, room.Ceiling, targetKnot1Location, knot2Location.Value));                    
                }
            }
            return compCmd;
        }

        public static bool MoveOrthogonally(
            this WallKnot knot,            
            Distance2 delta)
        {
            // Targets are gathered first and applied only after all walls succeed. Dictionary.Add
            // throws if the same wall is listed twice.
            var targetPositions = new Dictionary<Wall, TagetLocations>();
            // Example: knot at (2,3) with delta (1,0) targets (3,3) for every attached wall.
            Distance2 targetKnot1Location = knot.Location + delta;
            foreach (var wall in WallTools.GetWalls(knot))
            {
                var wallKnot2 = WallTools.GetAnotherKnot(wall, knot);
                var knot2Location = wall.GetOrthogonalMove(wallKnot2, delta);
                if (knot2Location == null)
                {
                    // Returning here, before the apply loop, leaves every knot location unchanged;
                    // true signals the move was refused.
                    return true;
                }
                if (ReferenceEquals(wallKnot2, wall.StartKnot))
                {
                    targetPositions.Add(wall, new TagetLocations(knot2Location.Value, targetKnot1Location));
                }
                else
                {
                    targetPositions.Add(wall, new TagetLocations(targetKnot1Location, knot2Location.Value));
                }
            }
            // The shared knot is written once per wall, each time with the same target, so the
            // order of walls does not matter.
            foreach (var tp in targetPositions)
            {
                tp.Key.StartKnot.Location = tp.Value.StartKnot;
                tp.Key.EndKnot.Location = tp.Value.EndKnot;
            }            
            return false;
        }

        /// <summary>
        /// Holds both endpoint targets for one wall; the constructor order is start then end,
        /// whatever order the fields are declared in.
        /// </summary>
        struct TagetLocations
        {
            public readonly Distance2 EndKnot;
            public readonly Distance2 StartKnot;

            public TagetLocations(Distance2 startKnot, Distance2 endKnot)
            {
                StartKnot = startKnot;
                EndKnot = endKnot;
            }
        }
    }
}
