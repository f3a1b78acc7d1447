/*
 * Applies an incremental affine change (width and height scale, rotation angle, offset) to a
 * surface region, keeping OriginalArea in step with the region's Transform. Each step first maps
 * OriginalArea back through the current transform with InverseTransform. It then composes the new
 * transform and maps that untransformed area forward again. Combine folds later edits of the same
 * region on the same face into this command's delta, so one Undo reverts them together. Undo
 * composes the reciprocal scales, the negated angle and the negated offset.
 */
using Priteza.WP.Shared.DataModel;
using Priteza.Geom2D.Shapes;

namespace Priteza.WP.Commands
{
    public class RegionEditCommand : CommandBase
    {
        private AffineTransform _deltaTransform;

        private readonly ConstructionFace _face;

        private readonly SurfaceRegion _region;

        public RegionEditCommand(ConstructionFace face, SurfaceRegion region, AffineTransform deltaTransform)
        {
            _region = region;
            _deltaTransform = deltaTransform;
            _face = face;
        }

        public override CommandBase Combine(CommandBase combineWith)
        {
            var region = combineWith as RegionEditCommand;

            // Both the region and the face must be the same instances; any other command falls
            // back to the base combination.
            if (region != null  && ReferenceEquals(region._region, _region) && ReferenceEquals(_face, region._face))
            {
                _deltaTransform = AffineTransform.MultiplyTransform(_deltaTransform, region._deltaTransform.Width, 
                    region._deltaTransform.Height,
                    region._deltaTransform.Angle, region._deltaTransform.Offset);

                return this;
            }

            return base.Combine(combineWith);
        }

        public override void Do(CommandContext context)
        {
            // The area expressed in the region's untransformed space, before Transform changes.
            var area = _region.OriginalArea.InverseTransform(_region.Transform);

            _region.Transform = AffineTransform.MultiplyTransform(_region.Transform, _deltaTransform.Width, 
                _deltaTransform.Height, 
                _deltaTransform.Angle, _deltaTransform.Offset);
            var a = area.Transform(_region.Transform);
            _region.OriginalArea = a;

            context.UpdatesManager.ConstructionFace.NotifyInvalidated(_face);
        }

        public override void Undo(CommandContext context)
        {
            var area = _region.OriginalArea.InverseTransform(_region.Transform);
            // Example: a delta of width 2 and angle 30 is undone with width 0.5 and angle -30,
            // together with the negated offset.
            _region.Transform = AffineTransform.MultiplyTransform(_region.Transform,
                1.0 / _deltaTransform.Width, 1.0 / _deltaTransform.Height, -_deltaTransform.Angle, -_deltaTransform.Offset);

            _region.OriginalArea = area.Transform(_region.Transform);

            context.UpdatesManager.ConstructionFace.NotifyInvalidated(_face);
        }
    }
}
