/*
 * Assigns a region to a construction face by replacing it with a fresh copy made by the region
 * factory and then optimizing that copy's tiling. It ends this behavior through a cross-behavior
 * event and queues the copy for selection.
 */
using System;
using Priteza.WP.Commands;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.Geometry;
using Priteza.WP.Views.ThreeD.Scene;

namespace Priteza.WP.Views.ThreeD.Behaviors
{
    public class RegionAssignBehavior3D : AssignToRegionBehaviorBase3D<SurfaceRegion>
    {
        private readonly RegionFactory _regionFactory;

        /// <summary>
        /// Static, so every instance shares one preview material. Each constructor sets the same
        /// two properties on it after the base constructor has already received it.
        /// </summary>
        private static readonly Material RegionPreviewMaterial = new Material();

        public RegionAssignBehavior3D(RegionFactory factory)
            : base(RegionPreviewMaterial)
        {
            RegionPreviewMaterial.Boolean["core_material"] = true;
            RegionPreviewMaterial.String["preset"] = "REGION_ASSIGN_PREVIEW";
            _regionFactory = factory;
        }

        protected override void PlaceToThisRegion( ConstructionFace face, SurfaceRegion region )
        {
            // Tells the replace command whether the region being replaced is the face's background
            // region, compared by reference.
            var changeBackgroundRegion = ReferenceEquals(region, face.BackgroundRegion);
            // The copy is built from clones of the area and the transform, so it does not share
            // them with the old region.
            var clone = _regionFactory.MakeRegion(region.OriginalArea.Clone(), region.Transform.Clone());
            var replaceCmd = new ReplaceRegionCommand(region, clone, face, changeBackgroundRegion);
            var oCmd = new OptimizeTilingCommand(clone, face, Context.Room);
            // The replace runs first and the tiling optimization, which targets the clone, runs
            // second; only the second call commits.
            Context.CommandsAcceptor.Do(replaceCmd);
            Context.CommandsAcceptor.DoAndCommit(oCmd);
            PushEvent(new CrossBehaviorInteractionEvents.RegionAssignBehaviorDeactivateEvent(clone));
            Context.SelectionManager.QueueForSelection(clone);
        }
    }
}
