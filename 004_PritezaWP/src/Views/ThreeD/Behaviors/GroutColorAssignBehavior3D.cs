/*
 * Assigns a chosen grout to the tiled surface region the user picks. The base class handles
 * picking and preview with a shared material, and this class commits the grout change.
 */
using System;
using Priteza.WP.Commands;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.Geometry;
using Priteza.WP.Utils;
using Priteza.WP.Views.ThreeD.Scene;
using Priteza.WP.Views.ThreeD.Scene.Components;
using GalmeRel;

namespace Priteza.WP.Views.ThreeD.Behaviors
{
	public class GroutColorAssignBehavior3D : AssignToRegionBehaviorBase3D<TiledSurfaceRegion>
    {
        /// <summary>
        /// Static, so all instances share one material. Every constructor call writes the same two
        /// settings to it again.
        /// </summary>
        private static readonly Material RegionPreviewMaterial = new Material();
        private readonly Grout _newGrout;

        public GroutColorAssignBehavior3D(Grout newGrout)
            : base(RegionPreviewMaterial)
        {
            RegionPreviewMaterial.Boolean["core_material"] = true;
            RegionPreviewMaterial.String["preset"] = "REGION_ASSIGN_PREVIEW";
            
            _newGrout = newGrout;
        }

        /// <summary>
        /// The command is committed first. The behaviour then announces its deactivation with the
        /// region, and the region is queued for selection so it is highlighted after the change.
        /// </summary>
        protected override void PlaceToThisRegion(ConstructionFace face, TiledSurfaceRegion region)
        {
            var command = new SetTiledRegionGroutCommand(region, _newGrout);

            Context.Framework.CommandsAcceptor.DoAndCommit(command);

            PushEvent(new CrossBehaviorInteractionEvents.GroutColorAssignBehaviorDeactivateEvent(region));
            Context.SelectionManager.QueueForSelection(region);
        }
    }

}
