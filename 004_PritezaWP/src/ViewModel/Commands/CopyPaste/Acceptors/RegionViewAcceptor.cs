/*
 * Copy-paste acceptor for the region view. Copying marks a face's background region as
 * content-only. Pasting picks a tool from the copied region's type and the left panel's active
 * tab: the Tile, Material and Joint tabs assign a tiling, texture or grout colour, while the
 * Region tab creates a new region shaped like the copied one. Tiled and textured regions that
 * match no tab above fall through to the SurfaceRegion branch, and anything still unhandled
 * throws.
 */
using System;
using System.Linq;
using Priteza.WP.DataModel.Apertures;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Serialization;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Tiles;
using Priteza.WP.Shared.WebProtocol.Grouts;
using GalmeRel;
using GalmeRel.Measurements;
using Priteza.WP.Views;
using Priteza.WP.Views.ThreeD;
using Priteza.WP.Views.TwoD.FloorView;
using Priteza.WP.Views.TwoD.RegionView;
using Priteza.WP.Views.TwoD.WallDrawingView;
using Priteza.WP.Views.TwoD.WallView;

namespace Priteza.WP.ViewModel.Commands.CopyPaste.Acceptors
{
    public class RegionViewAcceptor : ICopyPasteAcceptor
    {
        public RegionViewAcceptor()
        {
        }

        /// <summary>
        /// Matched by exact runtime type in CanAcceptCurrent; the UiState argument plays no part.
        /// </summary>
        private Type[] AcceptedTypes => new[]
        {
            typeof(EmptyRegion),
            typeof(TiledSurfaceRegion),
            typeof(TexturedSurfaceRegion),
        };

        public bool CanAcceptCurrent(object @object, UiState state) =>
            AcceptedTypes.Contains(@object.GetType());

        public void Paste(UiCommandContext activeContext, ClipboardData copiedObject)
        {
            var view = activeContext.CurrentView as ViewBase<RegionView>;
            if (view == null)
                throw new InvalidOperationException("Pasting an object to region view acceptor without region view!");

            if (copiedObject.ClipboardObject is TiledSurfaceRegion tiledRegion)
            {
                if (activeContext.UiState.LeftPanel.ActiveTab == UiState.Tab.Tile ||
                    activeContext.UiState.LeftPanel.ActiveTab == UiState.Tab.Material)
                {
                    // Only a clone of the tiling schema goes into the factory; the region's offset
                    // and grout are not passed.
                    UHelper.SetRegionAssignTool(activeContext,
                        new TiledRegionFactory(tiledRegion.TilingSchema.Clone()));
                    return;
                }

                if (activeContext.UiState.LeftPanel.ActiveTab == UiState.Tab.Joint)
                {
                    // In the Joint tab just the grout's metadata and colour are taken from the
                    // tiled region.
                    UHelper.SetJointColorAssignTool(activeContext,
                        new GroutInfo(tiledRegion.Grout.Metadata, tiledRegion.Grout.Color));
                    return;
                }
            }


            if (copiedObject.ClipboardObject is TexturedSurfaceRegion texturedRegion)
            {
                if (activeContext.UiState.LeftPanel.ActiveTab == UiState.Tab.Material)
                {
                    // The texture offset is passed as default(Distance2) instead of the region's
                    // StartingPointOffset, which the Region-tab visitor below keeps.
                    UHelper.SetRegionAssignTool(activeContext,
                        new TexturedRegionFactory(texturedRegion.MaterialInfo, texturedRegion.WorldTextureSize, default(Distance2), texturedRegion.TexturingAngle));
                    return;
                }
            }

            if (copiedObject.ClipboardObject is SurfaceRegion region)
            {
                if (activeContext.UiState.LeftPanel.ActiveTab == UiState.Tab.Region)
                {
                    // A content-only copy, that is a background region as marked by Copy, creates
                    // nothing and returns quietly.
                    if (copiedObject.IsContentCopy)
                        return;
                    // The visitor picks the factory for the concrete region type; together with
                    // the region's original area and transform, that factory sets up the
                    // predefined create tool.
                    var visitor = new RegionFactoryVisitor();
                    region.Accept(visitor);
                    UHelper.SetPredefinedRegionCreateTool(activeContext, visitor.Result, region.OriginalArea, region.Transform);
                    return;
                }

                if (activeContext.UiState.LeftPanel.ActiveTab == UiState.Tab.Tile ||
                    activeContext.UiState.LeftPanel.ActiveTab == UiState.Tab.Joint ||
                    activeContext.UiState.LeftPanel.ActiveTab == UiState.Tab.Material)
                {
                    // Should be already handeled above
                    return;
                }
            }

            // Reached when the object is not a SurfaceRegion, or when the tab is none of Region,
            // Tile, Joint or Material.
            throw new InvalidOperationException($"Unsupported pasted object!");
        }

        /// <summary>
        /// Marks a copy as content-only when the source region is the background region of the face
        /// that owns it.
        /// </summary>
        public ClipboardData Copy(IView view, Room room, UiState activeContext, object sourceObject, object copiedObject)
        {
            // The type test is on copiedObject but the owner lookup casts sourceObject, so
            // sourceObject must then also be a SurfaceRegion or the cast throws.
            if (copiedObject is SurfaceRegion)
            {
                // Searches the faces of all constructions in the room for the one holding the
                // source region.
                var owner = room.GetAllConstructions().GetAllFaces().GetRegionOwner((SurfaceRegion)sourceObject);
                if (sourceObject == owner.BackgroundRegion)
                {
                    return new ClipboardData(copiedObject, true);
                }
            }

            return new ClipboardData(copiedObject, false);
        }

        /// <summary>
        /// Accept calls the Visit overload for the region's concrete type, which stores in Result a
        /// factory carrying that region's StartingPointOffset; the tiled case also clones the
        /// schema and grout.
        /// </summary>
        private class RegionFactoryVisitor : ISurfaceRegionVisitor
        {
            public RegionFactory Result;

            public void Visit(EmptyRegion region)
            {
                Result = new EmptyRegionFactory(region.StartingPointOffset);
            }

            public void Visit(TiledSurfaceRegion region)
            {
                Result = new TiledRegionFactory(region.TilingSchema.Clone(), region.StartingPointOffset, region.Grout.Clone());
            }

            public void Visit(TexturedSurfaceRegion region)
            {
                Result = new TexturedRegionFactory(region.MaterialInfo, region.WorldTextureSize,  region.StartingPointOffset, region.TexturingAngle);
            }
        }
    }
}
