/*
 * Drives the right-panel region, tile, joint and material tabs from the selected surface region.
 * SelectionChanged remembers the region, sets tile and joint availability by region type, shows a
 * preview from the catalog that matches the active left tab, then calls RegionInvalidated.
 * RegionInvalidated finds the face that owns the region, sets which inputs are enabled and copies
 * area, size, tiling and texturing values. Region and construction-face invalidations both re-run
 * it, but only for the selected region. The event bus handler records the last placed or assigned
 * region, switches to the region edit-mode tool and can raise an assign-to-all-walls hint.
 */
using System;
using Alpha;
using GalmeRel.Measurements;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Shared.DataModel;
using static Priteza.WP.Views.CrossBehaviorInteractionEvents;

namespace Priteza.WP.ViewModel.EventHandlers
{
    internal class RegionEventHandlers : UiProxyEventHandlerBase
    {
        private readonly UiCommandContext _context;

        public RegionEventHandlers(UiCommandContext context)
        {
            _context = context;

            _context.Framework.UpdatesManager.Region.Removed.SubscribeTo(this, RegionRemoved);
            _context.Framework.UpdatesManager.Region.Invalidated.SubscribeTo(this, SelectedRegionInvalidated);
            _context.Framework.UpdatesManager.ConstructionFace.Invalidated.SubscribeTo(this, ConstructionFaceInvalidated);
            _context.Framework.SelectionManager.SelectionChanged.SubscribeTo(this, SelectionChanged);
        }

        internal void SelectionChanged()
        {
            var selection = _context.Framework.SelectionManager.GetSelection<SurfaceRegion>();
            if (selection != null)
            {
                // Recorded before any type check, so any kind of surface region is remembered.
                _context.UiState.Misc.LastSelectedRegion = selection;
                // A tiled region enables tile and joint inputs. The preview follows the active
                // left tab: the Joint tab shows the grout and the Tile tab shows the first tile of
                // the tiling schema.
                if (selection is TiledSurfaceRegion tiledRegion)
                {
                    _context.UiState.RightPanel.TileTab.TilingInputFieldsEnabled = true;
                    _context.UiState.RightPanel.JointTab.JointInputFieldsEnabled = true;

                    if (_context.UiState.LeftPanel.ActiveTab == UiState.Tab.Joint)
                        UiProxyEventHandlers.ShowItemPreview(_context, _context.UiState.GroutCatalogService, tiledRegion.Grout.Metadata);
                    else if (_context.UiState.LeftPanel.ActiveTab == UiState.Tab.Tile)
                        UiProxyEventHandlers.ShowItemPreview(_context, _context.UiState.TileCatalogService,
                            tiledRegion.TilingSchema.Tiles[0].Metadata);
                }
                else
                {
                    // For every non-tiled region the tile and joint inputs are turned off.
                    _context.UiState.RightPanel.TileTab.TilingInputFieldsEnabled = false;
                    _context.UiState.RightPanel.JointTab.JointInputFieldsEnabled = false;
                }

                // Textured regions get a preview only while the Material tab is active; their
                // material inputs are enabled later by RegionInvalidated.
                if (selection is TexturedSurfaceRegion texturedRegion)
                {
                    if (_context.UiState.LeftPanel.ActiveTab == UiState.Tab.Material)
                        UiProxyEventHandlers.ShowItemPreview(_context, _context.UiState.MaterialLibraryCatalogService,
                            texturedRegion.MaterialInfo.Metadata);
                }

                // Called with no reference check; it throws if no face owns the region.
                RegionInvalidated(selection);
            }
            else
            {
                // With no region selected, every region-related input and the operations buttons
                // are disabled.
                _context.UiState.RightPanel.RegionTab.HeightInputEnabled = false;
                _context.UiState.RightPanel.RegionTab.WidthInputEnabled = false;
                _context.UiState.RightPanel.RegionTab.AreaInputEnabled = false;
                _context.UiState.RightPanel.TileTab.TilingInputFieldsEnabled = false;
                _context.UiState.RightPanel.JointTab.JointInputFieldsEnabled = false;
                _context.UiState.RightPanel.MaterialTab.MaterialInputFieldsEnabled = false;
                _context.UiState.RightPanel.RegionTab.RegionOperationsButtonsEnabled = false;
            }

            // Hides the button only when nothing of any type is selected and no create tool is
            // active.
            if (_context.Framework.SelectionManager.Selection == null && !_context.UiState.IsCreateModeToolActive)
                _context.UiState.BottomStrip.FreePositionButtonVisible = false;
        }

        /// <summary>
        /// Recognises the end of region creation and yields the created region.
        /// </summary>
        private static readonly ItemCarrierMatcher<IEvent, RegionCreateBehaviorDeactivateEvent, SurfaceRegion>
            RegionPlaceCarrierMatcher = new();

        /// <summary>
        /// Recognises the end of a region assignment and yields the assigned region.
        /// </summary>
        private static readonly ItemCarrierMatcher<IEvent, RegionAssignBehaviorDeactivateEvent, SurfaceRegion>
            RegionAssignCarrierMatcher = new();

        /// <summary>
        /// Recognises the end of a grout colour assignment and yields the tiled region it applied
        /// to.
        /// </summary>
        private static readonly ItemCarrierMatcher<IEvent, GroutColorAssignBehaviorDeactivateEvent,
                TiledSurfaceRegion>
            GroutAssignCarrierMatcher = new();

        public override void EventBusOnEventPushed(IEvent @event)
        {
            // Creation is handled on its own; assignment and grout events are checked only when it
            // does not match.
            if (RegionPlaceCarrierMatcher.TryMatch(@event, out var region))
            {
                UHelper.SetRegionEditModeTool(_context);
                // A null region leaves the previous LastPlacedRegion in place.
                if (region != null)
                    _context.UiState.RightPanel.RegionTab.LastPlacedRegion = region;
            }
            else
            {
                // Holds the region changed by an assign or grout event. If both matched, the grout
                // region would win because it is assigned last.
                SurfaceRegion operatedRegion = null;
                if (RegionAssignCarrierMatcher.TryMatch(@event, out region))
                {
                    UHelper.SetRegionEditModeTool(_context);

                    // The visitor stores the region in the tab that matches its type: tiled goes
                    // to the tile tab, textured to the material tab, and empty changes nothing.
                    var lastRegionAssigner = new LastOperatedRegionAssigner(_context);
                    region.Accept(lastRegionAssigner);
                    operatedRegion = region;
                }

                if (GroutAssignCarrierMatcher.TryMatch(@event, out var groutRegion))
                {
                    UHelper.SetRegionEditModeTool(_context);
                    // The joint tab remembers the grout itself, not the region.
                    if (groutRegion != null) _context.UiState.RightPanel.JointTab.LastAssignedGrout = groutRegion.Grout;
                    operatedRegion = groutRegion;
                }

                if (operatedRegion != null)
                {
                    // Finds the face whose region set contains the operated region.
                    var operatedFace = _context.Framework.Room.GetAllConstructions().GetAllFaces().GetRegionOwner(operatedRegion);
                    // The hint appears only when the region is the background region of a face
                    // that belongs to a wall.
                    if (operatedFace.Parent is Wall wall && ReferenceEquals(operatedFace.BackgroundRegion, operatedRegion))
                        _context.UiState.Events.Misc.ShowAssignToAllWallsHint.Raise(t => t());
                }
            }
        }

        internal void RegionInvalidated(SurfaceRegion region)
        {
            // Every shown region must belong to a face, so a missing owner stops here with an
            // exception.
            var face = _context.Framework.Room.GetAllConstructions().GetAllFaces().GetRegionOwner(region);
            if (face == null)
                throw new InvalidOperationException("Region not assigned to any face!");

            _context.UiState.RightPanel.RegionTab.AreaInputEnabled = true;
            // The computed area is cast to float and stored through Distance.FromMM.
            _context.UiState.RightPanel.RegionTab.AreaValue = Distance.FromMM((float)region.FinalArea.CalculateArea());
            // A face's background region cannot be resized or operated on, but its area input
            // stays enabled like any other region.
            if (ReferenceEquals(face.BackgroundRegion, region))
            {
                _context.UiState.RightPanel.RegionTab.HeightInputEnabled = false;
                _context.UiState.RightPanel.RegionTab.WidthInputEnabled = false;
                _context.UiState.RightPanel.RegionTab.RegionOperationsButtonsEnabled = false;
            }
            else
            {
                _context.UiState.RightPanel.RegionTab.HeightInputEnabled = true;
                _context.UiState.RightPanel.RegionTab.WidthInputEnabled = true;
                _context.UiState.RightPanel.RegionTab.RegionOperationsButtonsEnabled = true;
            }

            // Tiled regions copy the tiling angle and the inside and outside joint distances. For
            // other regions only tiling input is turned off here, and the joint flag is left as it
            // was.
            if (region is TiledSurfaceRegion tiledRegion)
            {
                _context.UiState.RightPanel.TileTab.TilingInputFieldsEnabled = true;
                _context.UiState.RightPanel.JointTab.JointInputFieldsEnabled = true;
                _context.UiState.RightPanel.TileTab.TilingAngle = tiledRegion.TilingSchema.Angle;
                _context.UiState.RightPanel.JointTab.TilingInsideDistance = tiledRegion.TilingSchema.InsideDistance;
                _context.UiState.RightPanel.JointTab.TilingOutsideDistance = tiledRegion.TilingSchema.OutsideDistance;
            }
            else
            {
                _context.UiState.RightPanel.TileTab.TilingInputFieldsEnabled = false;
            }

            // Textured regions copy the texture angle, the starting-point offset and the world
            // texture size.
            if (region is TexturedSurfaceRegion texturedRegion)
            {
                _context.UiState.RightPanel.MaterialTab.MaterialInputFieldsEnabled = true;
                _context.UiState.RightPanel.MaterialTab.TextureAngle = texturedRegion.TexturingAngle;
                _context.UiState.RightPanel.MaterialTab.TextureOffset = region.StartingPointOffset;
                _context.UiState.RightPanel.MaterialTab.TextureSize = texturedRegion.WorldTextureSize;
            }
            else
            {
                _context.UiState.RightPanel.MaterialTab.MaterialInputFieldsEnabled = false;
            }

            // Height and width come from the region transform and are read as native units, not
            // millimetres.
            _context.UiState.RightPanel.RegionTab.HeightValue = Distance.FromNativeUnits((float)region.Transform.Height);
            _context.UiState.RightPanel.RegionTab.WidthValue = Distance.FromNativeUnits((float)region.Transform.Width);
        }

        /// <summary>
        /// A face change can alter the selected region's values, so the refresh runs when that face
        /// contains the selection.
        /// </summary>
        internal void ConstructionFaceInvalidated(ConstructionFace face)
        {
            var selection = _context.Framework.SelectionManager.GetSelection<SurfaceRegion>();
            if (selection != null && face.ContainsRegion(selection))
                RegionInvalidated(selection);
        }

        /// <summary>
        /// Invalidations of regions other than the selected one are ignored.
        /// </summary>
        private void SelectedRegionInvalidated(SurfaceRegion region)
        {
            if (ReferenceEquals(_context.Framework.SelectionManager.GetSelection<SurfaceRegion>(), region))
                RegionInvalidated(region);
        }

        private void RegionRemoved(SurfaceRegion region)
        {
            // Clears the remembered region only if it is the removed object.
            if (ReferenceEquals(_context.UiState.Misc.LastSelectedRegion, region))
                _context.UiState.Misc.LastSelectedRegion = null;
        }

        /// <summary>
        /// Visitor that routes a region to the last-placed slot of the tab for its type; it holds
        /// only the shared context.
        /// </summary>
        private class LastOperatedRegionAssigner : ISurfaceRegionVisitor
        {
            private UiCommandContext _context;

            public LastOperatedRegionAssigner(UiCommandContext context)
            {
                _context = context;
            }

            /// <summary>
            /// An empty region has no tab to record it in, so nothing happens.
            /// </summary>
            public void Visit(EmptyRegion region)
            {
            }

            public void Visit(TiledSurfaceRegion region)
            {
                _context.UiState.RightPanel.TileTab.LastPlacedRegion = region;
            }

            public void Visit(TexturedSurfaceRegion region)
            {
                _context.UiState.RightPanel.MaterialTab.LastPlacedRegion = region;
            }
        }
    }
}
