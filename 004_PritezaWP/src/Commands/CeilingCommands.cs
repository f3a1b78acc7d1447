/*
 * Three undoable commands change a room's roof bevel: one sets its angle, one derives the angle
 * from a horizontal depth, and one derives its distance from the wall top from a mounting height.
 * Each Do writes the new value, then tells the updates manager that the bevel, every wall of the
 * room and the ceiling are invalidated. Undo writes the old value back and sends the same
 * notifications. The old values are read in the constructors, so each command must be built from
 * the current state right before Do runs.
 */
using System;
using Priteza.WP.Commands.Updates;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Bindings;
using GalmeRel;
using GalmeRel.Measurements;

namespace Priteza.WP.Commands
{
    /// <summary>
    /// Sets the bevel angle directly. The previous angle is saved at construction so Undo can
    /// restore it.
    /// </summary>
    public class SetRoofBevelAngleCommand : CommandBase
    {
        private readonly Room _room;
        private readonly Angle _angle;
        private readonly Angle _oldAngle;
        private readonly RoofBevel _roofBevel;

        public SetRoofBevelAngleCommand(Room room, RoofBevel roofBevel, Angle angle)
        {
            _room = room;
            _oldAngle = roofBevel.Angle;
            _angle = angle;
            _roofBevel = roofBevel;
        }

        public override void Do(CommandContext context)
        {
            _roofBevel.Angle = _angle;
            // The walls and the ceiling are invalidated along with the bevel, because the bevel's
            // change reaches both.
            context.UpdatesManager.RoofBevel.NotifyInvalidated(_roofBevel);
            foreach (var wall in _room.Walls)
            {
                context.UpdatesManager.Wall.NotifyInvalidated(wall);
            }
            context.UpdatesManager.Ceiling.NotifyInvalidated(_room.Ceiling);
        }

        public override void Undo(CommandContext context)
        {
            _roofBevel.Angle = _oldAngle;
            context.UpdatesManager.RoofBevel.NotifyInvalidated(_roofBevel);
            foreach (var wall in _room.Walls)
            {
                context.UpdatesManager.Wall.NotifyInvalidated(wall);
            }
            context.UpdatesManager.Ceiling.NotifyInvalidated(_room.Ceiling);
        }
    }

    /// <summary>
    /// Sets how far the bevel reaches horizontally by changing only its angle, while
    /// DistanceFromWallTop stays fixed.
    /// </summary>
    public class SetRoofBevelDepthCommand : CommandBase
    {
        private readonly Distance _depth;
        private readonly Distance _oldDepth;
        private readonly RoofBevel _roofBevel;
        private readonly Room _room;

        public SetRoofBevelDepthCommand(Room room, RoofBevel roofBevel, Distance depth)
        {
            _room = room;
            _roofBevel = roofBevel;
            _depth = depth;
            // The depth is the adjacent side of a right triangle whose opposite side is
            // DistanceFromWallTop. For example, a distance of 1 at 45° gives 1 / tan(45°) = 1.
            _oldDepth = _roofBevel.DistanceFromWallTop / MathF.Tan(_roofBevel.Angle.ToRadians());
        }

        public override void Do(CommandContext context)
        {
            // The angle comes back from the triangle as atan(distance / depth). For example,
            // distance 1 and depth 2 give about 26.6°.
            _roofBevel.Angle = Angle.FromRadians(
                MathF.Atan(_roofBevel.DistanceFromWallTop / _depth));
            context.UpdatesManager.RoofBevel.NotifyInvalidated(_roofBevel);
            foreach (var wall in _room.Walls)
            {
                context.UpdatesManager.Wall.NotifyInvalidated(wall);
            }
            context.UpdatesManager.Ceiling.NotifyInvalidated(_room.Ceiling);
        }

        public override void Undo(CommandContext context)
        {
            // The old angle is recomputed from the current DistanceFromWallTop, so Undo gives back
            // the earlier angle only while that distance is the same as when the command was
            // built.
            _roofBevel.Angle = Angle.FromRadians(
                MathF.Atan(_roofBevel.DistanceFromWallTop / _oldDepth));
            context.UpdatesManager.RoofBevel.NotifyInvalidated(_roofBevel);
            foreach (var wall in _room.Walls)
            {
                context.UpdatesManager.Wall.NotifyInvalidated(wall);
            }
            context.UpdatesManager.Ceiling.NotifyInvalidated(_room.Ceiling);
        }
    }

    /// <summary>
    /// Sets the height above the floor where the bevel starts. The bevel stores this as
    /// DistanceFromWallTop = wall height − mounting height.
    /// </summary>
    public class SetRoofBevelMountingHeightCommand : CommandBase
    {
        private readonly Distance _mountingHeight;
        private readonly Distance _oldMountingHeight;
        private readonly RoofBevel _roofBevel;
        private readonly Room _room;
        private readonly Distance _wallHeight;

        public SetRoofBevelMountingHeightCommand(Room room, RoofBevel roofBevel, Distance mountingHeight)
        {
            _room = room;
            // Reads the old mounting height back from the stored distance. For example, wall 2.5
            // and distance 0.5 give 2.0.
            _oldMountingHeight = room.WallHeight - roofBevel.DistanceFromWallTop;
            // The wall height is captured once, so Do and Undo both convert with the same value.
            // Undo then gives back exactly the original distance, because wallHeight − (wallHeight
            // − d) = d.
            _wallHeight = room.WallHeight;
            _mountingHeight = mountingHeight;
            _roofBevel = roofBevel;
        }

        public override void Do(CommandContext context)
        {
            // For example, a wall of 2.5 with a mounting height of 2.0 stores a distance of 0.5
            // from the wall top.
            _roofBevel.DistanceFromWallTop = _wallHeight - _mountingHeight;
            context.UpdatesManager.RoofBevel.NotifyInvalidated(_roofBevel);
            foreach (var wall in _room.Walls)
            {
                context.UpdatesManager.Wall.NotifyInvalidated(wall);
            }
            context.UpdatesManager.Ceiling.NotifyInvalidated(_room.Ceiling);
        }

        public override void Undo(CommandContext context)
        {
            _roofBevel.DistanceFromWallTop = _wallHeight - _oldMountingHeight;
            context.UpdatesManager.RoofBevel.NotifyInvalidated(_roofBevel);
            foreach (var wall in _room.Walls)
            {
                context.UpdatesManager.Wall.NotifyInvalidated(wall);
            }
            context.UpdatesManager.Ceiling.NotifyInvalidated(_room.Ceiling);
        }
    }
}
