/*
 * Undoable wall commands: setting the room's wall height, moving a wall's end knot and thickness,
 * and removing a binding from a room. The geometry commands mark every wall of the room, the
 * ceiling and the floor invalidated, because any of them can change shape. Wall height saves its
 * old value in Do; the wall-parameter command saves its old values at construction and can absorb
 * later edits of the same wall.
 */
using System;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Bindings;
using GalmeRel.Measurements;

namespace Priteza.WP.Commands
{
    internal class SetWallHeightCommand : CommandBase
    {
        private Distance _oldWallHeight;
        private readonly Distance _newWallHeight;
        private readonly Room _room;

        public SetWallHeightCommand(Room room, Distance wallHeight)
        {
            _room = room;
            _newWallHeight = wallHeight;
        }

        public override void Do(CommandContext context)
        {
            // Saved in Do, so Undo restores the height the room had when this Do last ran.
            _oldWallHeight = _room.WallHeight;
            _room.WallHeight = _newWallHeight;
            foreach (var wall in _room.Walls)
            {
                context.UpdatesManager.Wall.NotifyInvalidated(wall);
            }
            context.UpdatesManager.Ceiling.NotifyInvalidated(_room.Ceiling);
            // The floor is invalidated as well as the ceiling, since it takes its shape from the
            // walls.
            context.UpdatesManager.Floor.NotifyInvalidated(_room.Floor);
        }

        public override void Undo(CommandContext context)
        {
            _room.WallHeight = _oldWallHeight;
            foreach (var wall in _room.Walls)
            {
                context.UpdatesManager.Wall.NotifyInvalidated(wall);
            }
            context.UpdatesManager.Ceiling.NotifyInvalidated(_room.Ceiling);
            context.UpdatesManager.Floor.NotifyInvalidated(_room.Floor);
        }
    }

    /// <summary>
    /// Moves a wall's end knot and sets its thickness. The public fields let Combine change the
    /// target values after construction.
    /// </summary>
    public class SetWallParametersCommand : CommandBase
    {
        public readonly Distance2 OldEndLocation;
        public readonly Room Room;

        public readonly Wall Wall;
        public Distance2 NewEndLocation;
        public Distance NewWallThickness;
        public Distance OldWallThickness;

        public SetWallParametersCommand(Wall wall, Distance2 newEndLocation, Distance thickness, Room room)
        {
            Room = room;
            Wall = wall;
            NewEndLocation = newEndLocation;
            NewWallThickness = thickness;
            OldEndLocation = Wall.EndKnot.Location;
            OldWallThickness = wall.Thickness;
        }

        /// <summary>
        /// When the next command edits the same wall object, this command takes that command's end
        /// location and thickness and keeps its own old values. One Undo then returns to the state
        /// before the first edit. For example, dragging an end from A through B to C leaves one
        /// command going from A to C.
        /// </summary>
        public override CommandBase Combine(CommandBase combineWith)
        {
            if (combineWith is SetWallParametersCommand && ReferenceEquals(Wall, ((SetWallParametersCommand) combineWith).Wall))
            {
                NewWallThickness = ((SetWallParametersCommand) combineWith).NewWallThickness;
                NewEndLocation = ((SetWallParametersCommand) combineWith).NewEndLocation;
                return this;
            }
            // Commands for other walls or of other types go to the base class's Combine.
            return base.Combine(combineWith);
        }

        public override void Do(CommandContext context)
        {
            Wall.EndKnot.Location = NewEndLocation;
            Wall.Thickness = NewWallThickness;
            // The knot is invalidated before the walls, and then every wall of the room, because
            // moving a shared knot can change the neighbouring walls too.
            context.UpdatesManager.WallKnot.NotifyInvalidated(Wall.EndKnot);
            
            foreach (var wall in Room.Walls)
            {
                context.UpdatesManager.Wall.NotifyInvalidated(wall);
            }
            context.UpdatesManager.Ceiling.NotifyInvalidated(Room.Ceiling);
            context.UpdatesManager.Floor.NotifyInvalidated(Room.Floor);
        }

        public override void Undo(CommandContext context)
        {
            Wall.EndKnot.Location = OldEndLocation;
            Wall.Thickness = OldWallThickness;
            foreach (var wall in Room.Walls)
            {
                context.UpdatesManager.Wall.NotifyInvalidated(wall);
            }
            context.UpdatesManager.WallKnot.NotifyInvalidated(Wall.EndKnot);
            context.UpdatesManager.Ceiling.NotifyInvalidated(Room.Ceiling);
            context.UpdatesManager.Floor.NotifyInvalidated(Room.Floor);
        }
    }


    public class UnbindCommand : CommandBase
    { 
        private Binding _binding;
        private Room _room;

        public UnbindCommand(Room room, Binding binding)
        {
            _room = room;
            _binding = binding;
        }

        public override void Do(CommandContext context)
        {
            // Remove returns false when the binding is not in the room, so removing a missing
            // binding fails loudly and does not log an empty step.
            if (!_room.Bindings.Remove(_binding))
            {
                throw new InvalidOperationException("Binding does not exist!");
            }
        }

        public override void Undo(CommandContext context)
        {
            // Adds the binding back through AddBinding.
            _room.AddBinding(_binding);
        }
    }
}
