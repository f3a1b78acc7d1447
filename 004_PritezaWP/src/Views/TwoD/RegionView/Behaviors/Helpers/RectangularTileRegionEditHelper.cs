/*
 * Edits a tiled region on a construction face with the full gizmo set, and takes its tiling key
 * points from the region's own tiling schema.
 */
using Priteza.WP.Commands;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Tiles;

namespace Priteza.WP.Views.TwoD.RegionView.Behaviors.Helpers
{
    public class RectangularTileRegionEditHelper : RegionEditHelperBase
    {
        public RectangularTileRegionEditHelper(ConstructionFace face, TiledSurfaceRegion tag, IZoomChangeNotifier context)
            : base(face, tag, context, RegionGizmoSet.Full)
        {
        }

        /// <summary>
        /// Hides the base Tag with a typed view, so tiling members can be reached without a cast at
        /// each use.
        /// </summary>
        private TiledSurfaceRegion Tag
        {
            get { return base.Tag as TiledSurfaceRegion; }
        }

        public override CommandBase GetRegionDeleteCommand()
        {
            return new DeleteRegionCommand(Face, Tag, false);
        }


        /// <summary>
        /// Reads the key point parameters from the region's tiling schema on each call.
        /// </summary>
        protected override TilingRegionKeyPointParameters[] GetTilingRegionKeyPointsParameters()
        {
            return Tag.TilingSchema.GetTilingKeyPointParameters();
        }
    }
}
