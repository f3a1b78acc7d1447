/*
 * Five undoable commands edit one property of a textured or tiled surface region: texture size,
 * texturing angle, grout, tiling angle, or the tiling inside and outside distances. Each Do saves
 * the old value, writes the new one, and marks the region invalidated with the updates manager;
 * Undo writes the saved value back and sends the same notification. Grout saves its old value in
 * the constructor. The others save theirs inside Do, so Undo needs Do to have run first, and each
 * Do refreshes the saved value from the region's state at that moment.
 */
using Priteza.WP.Shared;
using Priteza.WP.Shared.DataModel;
using GalmeRel.Measurements;

namespace Priteza.WP.Commands
{
    public class SetTexturedRegionTextureSize : CommandBase
    {
        private readonly Distance2 _newTextureSize;
        private readonly TexturedSurfaceRegion _region;
        /// <summary>
        /// Not readonly because Do fills it in; it holds a default until Do runs.
        /// </summary>
        private Distance2 _oldTextureSize;

        public SetTexturedRegionTextureSize(TexturedSurfaceRegion region, Distance2 textureSize)
        {
            _region = region;
            _newTextureSize = textureSize;
        }

        public override void Do(CommandContext context)
        {
            // Captured here rather than in the constructor, so a redo after an undo saves whatever
            // size the region has at that point.
            _oldTextureSize = _region.WorldTextureSize;
            _region.WorldTextureSize = _newTextureSize;
            context.UpdatesManager.Region.NotifyInvalidated(_region);
        }

        public override void Undo(CommandContext context)
        {
            _region.WorldTextureSize = _oldTextureSize;
            context.UpdatesManager.Region.NotifyInvalidated(_region);
        }
    }

    public class SetTexturedRegionTexturingAngle : CommandBase
    {
        private readonly Angle _newTilingAngle;
        private readonly TexturedSurfaceRegion _region;
        /// <summary>
        /// Filled in by Do, just before the angle is overwritten.
        /// </summary>
        private Angle _oldTilingAngle;

        public SetTexturedRegionTexturingAngle(TexturedSurfaceRegion region, Angle newAngle)
        {
            _region = region;
            _newTilingAngle = newAngle;
        }

        public override void Do(CommandContext context)
        {
            _oldTilingAngle = _region.TexturingAngle;
            _region.TexturingAngle = _newTilingAngle;
            context.UpdatesManager.Region.NotifyInvalidated(_region);
        }

        public override void Undo(CommandContext context)
        {
            _region.TexturingAngle = _oldTilingAngle;
            context.UpdatesManager.Region.NotifyInvalidated(_region);
        }
    }

    public class SetTiledRegionGroutCommand : CommandBase
    {
        /// <summary>
        /// Despite the field names, these hold the whole Grout value given to and read from the
        /// region.
        /// </summary>
        private readonly Grout _newJointColor;
        private readonly Grout _oldJointColor;
        private readonly TiledSurfaceRegion _region;

        public SetTiledRegionGroutCommand(TiledSurfaceRegion region, Grout newGrout)
        {
            _region = region;
            _newJointColor = newGrout;
            // Captured at construction, unlike the other commands in this file, so the command
            // must be created while the region still shows the grout to restore.
            _oldJointColor = region.Grout;
        }

        public override void Do(CommandContext context)
        {
            _region.Grout = _newJointColor;
            context.UpdatesManager.Region.NotifyInvalidated(_region);
        }

        public override void Undo(CommandContext context)
        {
            _region.Grout = _oldJointColor;
            context.UpdatesManager.Region.NotifyInvalidated(_region);
        }
    }

    public class SetTilingRegionAngleCommand : CommandBase
    {
        private readonly Angle _newTilingAngle;
        private Angle _oldTilingAngle;
        private readonly TiledSurfaceRegion _region;

        public SetTilingRegionAngleCommand(TiledSurfaceRegion region, Angle newAngle)
        {
            _region = region;
            _newTilingAngle = newAngle;
        }

        public override void Do(CommandContext context)
        {
            // The angle lives on the region's TilingSchema object, which is changed in place
            // rather than replaced.
            _oldTilingAngle = _region.TilingSchema.Angle;
            _region.TilingSchema.Angle = _newTilingAngle;
            context.UpdatesManager.Region.NotifyInvalidated(_region);
        }

        public override void Undo(CommandContext context)
        {
            _region.TilingSchema.Angle = _oldTilingAngle;
            context.UpdatesManager.Region.NotifyInvalidated(_region);
        }
    }

    public class SetTilingRegionInsideOutsideDistanceCommand : CommandBase
    {
        private readonly Distance _insideDistance;
        private Distance _oldInsideDistance;
        private Distance _oldOutsideDistance;
        private readonly Distance _outsideDistance;
        private readonly TiledSurfaceRegion _region;

        public SetTilingRegionInsideOutsideDistanceCommand(TiledSurfaceRegion region, Distance insideDistance,
                                                           Distance outsideDistance)
        {
            _region = region;
            _insideDistance = insideDistance;
            _outsideDistance = outsideDistance;
        }

        public override void Do(CommandContext context)
        {
            // Both distances are saved and written together, so one Undo restores the pair as it
            // was before this Do.
            _oldInsideDistance = _region.TilingSchema.InsideDistance;
            _oldOutsideDistance = _region.TilingSchema.OutsideDistance;
            _region.TilingSchema.InsideDistance = _insideDistance;
            _region.TilingSchema.OutsideDistance = _outsideDistance;
            context.UpdatesManager.Region.NotifyInvalidated(_region);
        }

        public override void Undo(CommandContext context)
        {
            _region.TilingSchema.InsideDistance = _oldInsideDistance;
            _region.TilingSchema.OutsideDistance = _oldOutsideDistance;
            context.UpdatesManager.Region.NotifyInvalidated(_region);
        }
    }
}
