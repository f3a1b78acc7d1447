/*
 * Switches the interaction tool on whichever floor, wall, region, wall-drawing or 3D view the
 * UiCommandContext currently holds, and keeps the right-panel, bottom-strip and help-tip state in
 * line with that tool. Most Set...Tool methods follow one sequence: hide the help tip, cast the
 * current view to the concrete view types, install behaviors with ReplaceBehaviors, push mode
 * events onto that view's tool event bus, set IsCreateModeToolActive, optionally show a help tip,
 * and end with ResetGenericStates. All shared state lives in context.UiState and
 * context.Framework, mainly the selection manager and the command acceptor. The remaining helpers
 * delete the selected object through a committed command, map the active left tab to pickable
 * types, and route back from region or wall-drawing views to the wall or floor view.
 */
using System;
using System.Linq;
using Alpha;
using GalmeRel.Measurements;
using Priteza.WP.Commands;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Apertures;
using Priteza.WP.Shared.WebProtocol.Grouts;
using Priteza.WP.Utils.Logging;
using Priteza.WP.ViewModel.Commands.CopyPaste.Acceptors;
using Priteza.WP.ViewModel.Commands.TopStrip;
using Priteza.WP.ViewModel.UiStates;
using Priteza.WP.Views;
using Priteza.WP.Views.Helpers;
using Priteza.WP.Views.ThreeD;
using Priteza.WP.Views.ThreeD.Behaviors;
using Priteza.WP.Views.TwoD;
using Priteza.WP.Views.TwoD.FloorView;
using Priteza.WP.Views.TwoD.FloorView.Behaviors;
using Priteza.WP.Views.TwoD.Helpers;
using Priteza.WP.Views.TwoD.RegionView;
using Priteza.WP.Views.TwoD.RegionView.Behaviors;
using Priteza.WP.Views.TwoD.Universal.WallFloor;
using Priteza.WP.Views.TwoD.WallDrawingView;
using Priteza.WP.Views.TwoD.WallDrawingView.Behaviors;
using Priteza.WP.Views.TwoD.WallView;

namespace Priteza.WP.ViewModel
{
    // Universal Helper with commonly used methods and sequences
    public static class UHelper
    {
        /// <summary>
        /// Each tab keeps its own input fields as they are and disables those of every other tab.
        /// Wall leaves the wall fields untouched and disables the rest. Any tab value outside these
        /// branches disables nothing, but still shows the loading state and clears Pan and Ruler.
        /// </summary>
        public static void ResetTabPageState(UiState.TabPage newActiveTab, UiCommandContext context)
        {
            // The eight blocks are separate ifs, but they compare one value, so at most one runs,
            // and each disables the seven other field groups. A new tab needs its own Disable call
            // added to every existing block, or its fields stay enabled after another tab becomes
            // active.
            if (newActiveTab == UiState.TabPage.Wall)
            {
                DisableMuralFields(context);
                DisableApertureFields(context);
                DisableSaniFields(context);
                DisableTilingFields(context);
                DisableRegionFields(context);
                DisableJointFields(context);
                DisableMaterialFields(context);
            }
            if (newActiveTab == UiState.TabPage.Mural)
            {
                DisableWallFields(context);
                DisableApertureFields(context);
                DisableSaniFields(context);
                DisableTilingFields(context);
                DisableRegionFields(context);
                DisableJointFields(context);
                DisableMaterialFields(context);
            }
            if (newActiveTab == UiState.TabPage.Aperture)
            {
                DisableWallFields(context);
                DisableMuralFields(context);
                DisableSaniFields(context);
                DisableTilingFields(context);
                DisableRegionFields(context);
                DisableJointFields(context);
                DisableMaterialFields(context);
            }

            if (newActiveTab == UiState.TabPage.Sani)
            {
                DisableWallFields(context);
                DisableMuralFields(context);
                DisableApertureFields(context);
                DisableTilingFields(context);
                DisableRegionFields(context);
                DisableJointFields(context);
                DisableMaterialFields(context);
            }
            if (newActiveTab == UiState.TabPage.Region)
            {
                DisableWallFields(context);
                DisableSaniFields(context);
                DisableMuralFields(context);
                DisableApertureFields(context);
                DisableTilingFields(context);
                DisableJointFields(context);
                DisableMaterialFields(context);
            }
            if (newActiveTab == UiState.TabPage.Tile)
            {
                DisableWallFields(context);
                DisableMuralFields(context);
                DisableSaniFields(context);
                DisableApertureFields(context);
                DisableRegionFields(context);
                DisableJointFields(context);
                DisableMaterialFields(context);
            }
            if (newActiveTab == UiState.TabPage.Joint)
            {
                DisableWallFields(context);
                DisableSaniFields(context);
                DisableMuralFields(context);
                DisableApertureFields(context);
                DisableRegionFields(context);
                DisableTilingFields(context);
                DisableMaterialFields(context);
            }
            if (newActiveTab == UiState.TabPage.Material)
            {
                DisableWallFields(context);
                DisableSaniFields(context);
                DisableMuralFields(context);
                DisableApertureFields(context);
                DisableRegionFields(context);
                DisableTilingFields(context);
                DisableJointFields(context);
            }
            // These two run for every tab value, after the per-tab disabling.
            context.UiState.Sidebrowser.ShowSidebrowserLoading();
            ResetGenericStates(context);
        }

        /// <summary>
        /// Builds a fresh RegionView for the given lining on every call, points it at the face and
        /// its owner, and makes it the active view of type regionType. It also notifies the
        /// navigation view and redirects clipboard pastes to a RegionViewAcceptor.
        /// </summary>
        public static void SetRegionView(UiCommandContext context, ConstructionFace face, object faceOwner, IRegionLining lining,
                                         UiState.ViewType regionType)
        {
            // Only a SurfaceRegion selection survives the switch; any other selection, such as a
            // wall, is queued for deselect.
            if (!(context.Framework.SelectionManager.Selection is SurfaceRegion))
            {
                context.Framework.SelectionManager.QueueForDeselect();
            }
            var regionView = new RegionView(context.Framework, context.UiState.UiAdapter, lining);
            regionView.SetFace(face, faceOwner);
            // The chained assignment gives both draw buttons the same value. With a null face both
            // are disabled, which matches the create tools below, since they refuse to start when
            // regionView.Face is null.
            context.UiState.RightPanel.RegionTab.DrawEllipseRegionButtonEnabled =
                context.UiState.RightPanel.RegionTab.DrawRectangularRegionButtonEnabled = (face != null);
            // The final false differs from SetWallCreateModeTool, which passes true for the same
            // parameter.
            context.UiState.SetViewAndTryFrameAll(regionType, regionView, context.Framework.Animator, false);
            // faceOwner as Wall gives null when the owner is not a Wall, so for non-wall owners
            // the event carries null.
            context.CurrentNavigationView.ToolManager2D.EventBus.PushEvent(new NavigationViewWallChangedNotificationEvent(faceOwner as Wall));
            // From here on, paste operations go to a region-view acceptor until another view
            // replaces it.
            context.Clipboard.Acceptor = new RegionViewAcceptor();
        }
        /// <summary>
        /// Installs the aperture move/resize behavior on the current view: the floor view is
        /// checked first, then the wall view, then 3D. If none matches, no behaviors change, but
        /// the flags below are still reset.
        /// </summary>
        public static void SetApertureEditModeTool(UiCommandContext context)
        {
            // Pushed before the behaviors are replaced; the aperture, mural, roof-bevel and wall
            // edit tools all pass false here, while the room-object edit tool passes true.
            context.CurrentView.ToolManager.EventBus.PushEvent(new DrawTilesInFloorOrWallView(false));
            context.UiState.Misc.HideHelpTip();
            var floorView = context.CurrentView2D as FloorView;
            var wallView = context.CurrentView2D as WallView;
            // The 2D views are read from CurrentView2D, but the 3D view here is read from
            // CurrentView, unlike the create tools, which use CurrentView3D.
            var view3D = context.CurrentView as View3D;
            if (floorView != null)
            {
                floorView.ReplaceBehaviors(new ApertureMoveResizeBehavior());
            }
            else if (wallView != null)
            {
                // Fully qualified to pick the wall-view variant of a behavior that has the same
                // name in another imported namespace.
                wallView.ReplaceBehaviors(new Priteza.WP.Views.TwoD.WallView.Behaviors.ApertureMoveResizeBehavior());
            }
            else if (view3D != null)
            {
                view3D.ReplaceBehaviors(new ApertureMoveBehavior());
            }
            // An edit tool is not a create tool, so the create flag is cleared, whatever was
            // active before.
            context.UiState.IsCreateModeToolActive = false;

            ResetGenericStates(context);
        }
        /// <summary>
        /// Same dispatch as the aperture edit tool, but with room-object behaviors and a true flag
        /// for tile drawing. Afterwards the current FreePositionEnabled value is re-sent so that
        /// the new behaviors start in the bottom strip's free-movement mode.
        /// </summary>
        public static void SetRoomObjectEditModeTool(UiCommandContext context)
        {
            context.UiState.Misc.HideHelpTip();
            context.CurrentView.ToolManager.EventBus.PushEvent(new DrawTilesInFloorOrWallView(true));
            var floorView = context.CurrentView2D as FloorView;
            var wallView = context.CurrentView2D as WallView;
            var view3D = context.CurrentView as View3D;
            if (floorView != null)
            {
                floorView.ReplaceBehaviors(new RoomObjectMoveResizeBehavior());
            }
            else if (wallView != null)
            {
                wallView.ReplaceBehaviors(new Priteza.WP.Views.TwoD.WallView.Behaviors.RoomObjectMoveResizeBehavior());
            }
            else if (view3D != null)
            {
                view3D.ReplaceBehaviors(new RoomObjectMoveBehavior3D());
            }
            // Sent after ReplaceBehaviors so that the newly installed behaviors receive the
            // current free-position setting.
            context.CurrentView.ToolManager.EventBus.PushEvent(
                new FreeMovementModeChangeEvent(context.UiState.BottomStrip.FreePositionEnabled));

            context.UiState.IsCreateModeToolActive = false;
            ResetGenericStates(context);
        }
        /// <summary>
        /// Removes all tool behaviors from the current views. It uses independent ifs rather than
        /// else-if, so a floor or wall view and a 3D view are all cleared when they are present
        /// together.
        /// </summary>
        public static void SetEmptyTool(UiCommandContext context)
        {
            context.UiState.Misc.HideHelpTip();
            var floorView = context.CurrentView2D as FloorView;
            var wallView = context.CurrentView2D as WallView;
            var view3D = context.CurrentView as View3D;
            if (floorView != null)
            {
                // Calling ReplaceBehaviors with no argument passes no behaviors, so nothing
                // replaces the ones being removed.
                floorView.ReplaceBehaviors();
            }
            if (wallView != null)
            {
                wallView.ReplaceBehaviors();
            }
            if (view3D != null)
            {
                view3D.ReplaceBehaviors();
            }
            context.UiState.IsCreateModeToolActive = false;

            ResetGenericStates(context);
        }
        
        /// <summary>
        /// Edit tool for murals: each view type gets its own mural move/resize behavior, then the
        /// free-movement mode is re-sent and the create flag is cleared.
        /// </summary>
        public static void SetBlockEditModeTool(UiCommandContext context)
        {
            context.CurrentView.ToolManager.EventBus.PushEvent(new DrawTilesInFloorOrWallView(false));
            context.UiState.Misc.HideHelpTip();
            var floorView = context.CurrentView2D as FloorView;
            var wallView = context.CurrentView2D as WallView;
            var view3D = context.CurrentView as View3D;
            if (floorView != null)
            {
                floorView.ReplaceBehaviors(new MuralMoveResizeBehavior());
            }
            if (wallView != null)
            {
                wallView.ReplaceBehaviors(new Priteza.WP.Views.TwoD.WallView.Behaviors.MuralMoveResizeBehavior());
            }
            if (view3D != null)
            {
                view3D.ReplaceBehaviors(new MuralMoveBehavior3D());
            }

            context.CurrentView.ToolManager.EventBus.PushEvent(
                new FreeMovementModeChangeEvent(context.UiState.BottomStrip.FreePositionEnabled));
            context.UiState.IsCreateModeToolActive = false;
            ResetGenericStates(context);
        }
        /// <summary>
        /// No roof-bevel behavior is installed here: every matching view gets an empty behavior
        /// set. The free-movement event is still pushed and the generic states are still reset.
        /// </summary>
        public static void SetRoofBevelEditModeTool(UiCommandContext context)
        {
            context.CurrentView.ToolManager.EventBus.PushEvent(new DrawTilesInFloorOrWallView(false));
            context.UiState.Misc.HideHelpTip();
            var floorView = context.CurrentView2D as FloorView;
            var wallView = context.CurrentView2D as WallView;
            var view3D = context.CurrentView as View3D;
            if (floorView != null)
            {
                floorView.ReplaceBehaviors();
            }
            if (wallView != null)
            {
                wallView.ReplaceBehaviors();
            }
            if (view3D != null)
            {
                view3D.ReplaceBehaviors();
            }

            context.CurrentView.ToolManager.EventBus.PushEvent(
                new FreeMovementModeChangeEvent(context.UiState.BottomStrip.FreePositionEnabled));
            context.UiState.IsCreateModeToolActive = false;
            ResetGenericStates(context);
        }

        /// <summary>
        /// The floor view gets WallEditBehavior; the wall view and the 3D view get no behaviors,
        /// and 3D also logs a warning. The orthogonal-mode event replaces the free-movement event
        /// the other edit tools send.
        /// </summary>
        public static void SetWallEditModeTool(UiCommandContext context)
        {
            context.CurrentView.ToolManager.EventBus.PushEvent(new DrawTilesInFloorOrWallView(false));
            context.UiState.Misc.HideHelpTip();
            var floorView = context.CurrentView2D as FloorView;
            var wallView = context.CurrentView2D as WallView;
            var view3D = context.CurrentView as View3D;
            if (floorView != null)
            {
                floorView.ReplaceBehaviors(new WallEditBehavior());
            }
            if (wallView != null)
            {
                wallView.ReplaceBehaviors();
            }
            if (view3D != null)
            {
                ViLogger.Warn("Edit mode tools for 3D are not implemented.");
                view3D.ReplaceBehaviors();
            }

            // Re-sends the wall tab's orthogonal setting so that WallEditBehavior starts in the
            // mode the checkbox shows.
            context.CurrentView.ToolManager.EventBus.PushEvent(
                new OrthogonalModeChangeEvent(context.UiState.RightPanel.WallTab.WallOrthogonalModeEnabled));
            context.UiState.IsCreateModeToolActive = false;
            // Releases the draw-walls button that SetWallCreateModeTool sets as held.
            context.UiState.RightPanel.WallTab.WallDrawButtonHeld = false;
            ResetGenericStates(context);
        }

        /// <summary>
        /// Create tool for blocks built by the given factory. Each matching view branch sets the
        /// create flag, queues a deselect, installs its own BlockCreateBehavior and pushes the
        /// free-movement mode. The help tip and the reset run even when no view matched, and in
        /// that case IsCreateModeToolActive keeps its previous value.
        /// </summary>
        public static void SetBlockCreateTool(UiCommandContext context, MuralFactory factory)
        {
            context.UiState.Misc.HideHelpTip();
            var floorView = context.CurrentView2D as FloorView;
            var wallView = context.CurrentView2D as WallView;
            // Create tools read the 3D view from CurrentView3D, so a 3D view can be found here
            // even when CurrentView is something else.
            var view3D = context.CurrentView3D as View3D;
            if (floorView != null)
            {
                context.UiState.IsCreateModeToolActive = true;
                // Deselection is queued before the create behavior is installed, so the new object
                // is not created alongside an existing selection.
                context.Framework.SelectionManager.QueueForDeselect();
                floorView.ReplaceBehaviors(new BlockCreateBehavior(factory));
                // The free-position button is made visible only in the 2D branches; the 3D branch
                // only sends the current mode.
                context.UiState.BottomStrip.FreePositionButtonVisible = true;
                context.CurrentView2D.ToolManager2D.EventBus.PushEvent(
                    new FreeMovementModeChangeEvent(context.UiState.BottomStrip.FreePositionEnabled));
            }
            else if (wallView != null)
            {
                context.UiState.IsCreateModeToolActive = true;
                context.Framework.SelectionManager.QueueForDeselect();
                wallView.ReplaceBehaviors(new Priteza.WP.Views.TwoD.WallView.Behaviors.BlockCreateBehavior(factory));
                context.UiState.BottomStrip.FreePositionButtonVisible = true;
                context.CurrentView2D.ToolManager2D.EventBus.PushEvent(
                    new FreeMovementModeChangeEvent(context.UiState.BottomStrip.FreePositionEnabled));
            }
            else if (view3D != null)
            {
                // The 3D branch sends its event through CurrentView3D.ToolManager rather than
                // ToolManager2D.
                context.UiState.IsCreateModeToolActive = true;
                context.Framework.SelectionManager.QueueForDeselect(); 
                view3D.ReplaceBehaviors(new BlockCreateBehavior3D(factory));
                context.CurrentView3D.ToolManager.EventBus.PushEvent(
                    new FreeMovementModeChangeEvent(context.UiState.BottomStrip.FreePositionEnabled));
            }
            // For example, on a handheld device with help tips on, this shows
            // UI_HELPTIP_CREATE_BLOCK_MOBILE; with ShowHelpTips off it does nothing.
            DisplayHelpTip(context, "UI_HELPTIP_CREATE_BLOCK_DESKTOP", "UI_HELPTIP_CREATE_BLOCK_MOBILE");

            ResetGenericStates(context);
        }

        /// <summary>
        /// Same pattern as the block create tool, using the FreeMuralCreateBehavior variants built
        /// from metadata. A 3D view gets no behavior change and no create flag, and this tool shows
        /// no help tip.
        /// </summary>
        public static void SetFreeMuralCreateTool(UiCommandContext context, MuralMetadata metadata)
        {
            context.UiState.Misc.HideHelpTip();
            var floorView = context.CurrentView2D as FloorView;
            var wallView = context.CurrentView2D as WallView;
            var view3D = context.CurrentView3D as View3D;
            if (floorView != null)
            {
                context.UiState.IsCreateModeToolActive = true;
                context.Framework.SelectionManager.QueueForDeselect();
                floorView.ReplaceBehaviors(new FreeMuralCreateBehavior(metadata));
                context.UiState.BottomStrip.FreePositionButtonVisible = true;
                context.CurrentView2D.ToolManager2D.EventBus.PushEvent(
                    new FreeMovementModeChangeEvent(context.UiState.BottomStrip.FreePositionEnabled));
            }
            else if (wallView != null)
            {
                context.UiState.IsCreateModeToolActive = true;
                context.Framework.SelectionManager.QueueForDeselect();
                wallView.ReplaceBehaviors(new Priteza.WP.Views.TwoD.WallView.Behaviors.FreeMuralCreateBehavior(metadata));
                context.UiState.BottomStrip.FreePositionButtonVisible = true;
                context.CurrentView2D.ToolManager2D.EventBus.PushEvent(
                    new FreeMovementModeChangeEvent(context.UiState.BottomStrip.FreePositionEnabled));
            }
            else if (view3D != null)
            {

            }

            ResetGenericStates(context);
        }

        /// <summary>
        /// Only the floor view gets a real create behavior. The wall and 3D views log a warning and
        /// are left with no behaviors, and in those cases IsCreateModeToolActive is not set.
        /// </summary>
        public static void SetRoofBevelCreateTool(UiCommandContext context)
        {
            context.UiState.Misc.HideHelpTip();

            var floorView = context.CurrentView2D as FloorView;
            var wallView = context.CurrentView2D as WallView;
            var view3D = context.CurrentView3D as View3D;
            if (floorView != null)
            {
                context.UiState.IsCreateModeToolActive = true;
                context.Framework.SelectionManager.QueueForDeselect();
                floorView.ReplaceBehaviors(new RoofBevelCreateBehavior());
                // Unlike the other create tools, the free-position button is hidden for roof
                // bevels, yet the current FreePositionEnabled value is still pushed to the
                // behavior.
                context.UiState.BottomStrip.FreePositionButtonVisible = false;
                context.CurrentView2D.ToolManager2D.EventBus.PushEvent(
                    new FreeMovementModeChangeEvent(context.UiState.BottomStrip.FreePositionEnabled));
                // The help tip is shown only in the floor branch, so the wall and 3D fallbacks
                // show none.
                DisplayHelpTip(context, "UI_HELPTIP_CREATE_ROOF_BEVEL_DESKTOP", "UI_HELPTIP_CREATE_ROOF_BEVEL_MOBILE");
            }
            else if (wallView != null)
            {
                ViLogger.Warn("Create mode tools for Wall View are not implemented.");
                wallView.ReplaceBehaviors();
            }
            else if (view3D != null)
            {
                ViLogger.Warn("Create mode tools for 3D are not implemented.");
                view3D.ReplaceBehaviors();
            }

            ResetGenericStates(context);
        }

        /// <summary>
        /// Creates room objects from the given data with the floor, wall or 3D variant of the
        /// create behavior, then shows the sani help tip whatever view matched.
        /// </summary>
        public static void SetRoomObjectCreateTool(UiCommandContext context, RoomObjectData data)
        {
            context.UiState.Misc.HideHelpTip();
            var floorView = context.CurrentView2D as FloorView;
            var wallView = context.CurrentView2D as WallView;
            var view3D = context.CurrentView3D as View3D;
            if (floorView != null)
            {
                context.UiState.IsCreateModeToolActive = true;
                context.Framework.SelectionManager.QueueForDeselect();
                floorView.ReplaceBehaviors(new RoomObjectCreateBehavior(data));
                context.UiState.BottomStrip.FreePositionButtonVisible = true;
                context.CurrentView2D.ToolManager2D.EventBus.PushEvent(
                    new FreeMovementModeChangeEvent(context.UiState.BottomStrip.FreePositionEnabled));
            }
            else if (wallView != null)
            {
                context.UiState.IsCreateModeToolActive = true;
                context.Framework.SelectionManager.QueueForDeselect();
                wallView.ReplaceBehaviors(new Priteza.WP.Views.TwoD.WallView.Behaviors.RoomObjectCreateBehavior(data));
                context.UiState.BottomStrip.FreePositionButtonVisible = true;
                context.CurrentView2D.ToolManager2D.EventBus.PushEvent(
                    new FreeMovementModeChangeEvent(context.UiState.BottomStrip.FreePositionEnabled));
            }
            else if (view3D != null)
            {
                context.UiState.IsCreateModeToolActive = true;
                context.Framework.SelectionManager.QueueForDeselect();
                view3D.ReplaceBehaviors(new RoomObjectCreateBehavior3D(data));
                context.CurrentView3D.ToolManager.EventBus.PushEvent(
                    new FreeMovementModeChangeEvent(context.UiState.BottomStrip.FreePositionEnabled));
            }
            DisplayHelpTip(context, "UI_HELPTIP_CREATE_SANI_DESKTOP", "UI_HELPTIP_CREATE_SANI_MOBILE");

            ResetGenericStates(context);
        }
        /// <summary>
        /// Starts rectangle-region drawing only on a RegionView that has a face; SetRegionView
        /// leaves Face null when it is given no face. Otherwise a 3D view is just cleared of
        /// behaviors, and any other view is left unchanged.
        /// </summary>
        public static void SetRectangularRegionCreateTool(UiCommandContext context)
        {
            var regionView = context.CurrentView2D as RegionView;
            var view3D = context.CurrentView as View3D;
            if (regionView != null && (regionView.Face != null))
            {
                // The two held flags act as a pair: turning on the rectangle button turns off the
                // ellipse button, and the ellipse tool does the reverse.
                context.UiState.RightPanel.RegionTab.DrawRectangularRegionButtonHeld = true;
                context.UiState.RightPanel.RegionTab.DrawEllipseRegionButtonHeld = false;
                context.UiState.IsCreateModeToolActive = true;
                context.Framework.SelectionManager.QueueForDeselect();

                // Each activation gets a new EmptyRegionFactory, so no factory state carries over
                // between drawing sessions.
                regionView.ReplaceBehaviors(new RectangularRegionCreateBehavior(new EmptyRegionFactory()));
                DisplayHelpTip(context, "UI_HELPTIP_CREATE_REGION_DESKTOP", "UI_HELPTIP_CREATE_REGION_MOBILE");
            }

            else if (view3D != null)
            {
                view3D.ReplaceBehaviors();
            }
            ResetGenericStates(context);
        }

        /// <summary>
        /// Mirror of the rectangular tool: the same face precondition and the same 3D fallback,
        /// with the held flags swapped and an ellipse create behavior.
        /// </summary>
        public static void SetEllipseRegionCreateTool(UiCommandContext context)
        {
            var regionView = context.CurrentView2D as RegionView;
            var view3D = context.CurrentView as View3D;
            if (regionView != null && (regionView.Face != null))
            {
                context.UiState.RightPanel.RegionTab.DrawEllipseRegionButtonHeld = true;
                context.UiState.RightPanel.RegionTab.DrawRectangularRegionButtonHeld = false;
                context.UiState.IsCreateModeToolActive = true;
                context.Framework.SelectionManager.QueueForDeselect();
                regionView.ReplaceBehaviors(new EllipseRegionCreateBehavior(new EmptyRegionFactory()));
                DisplayHelpTip(context, "UI_HELPTIP_CREATE_REGION_DESKTOP", "UI_HELPTIP_CREATE_REGION_MOBILE");
            }
            else if (view3D != null)
            {
                view3D.ReplaceBehaviors();
            }
            ResetGenericStates(context);
        }

        /// <summary>
        /// Places a region of a predefined shape: area and transform are passed unchanged to
        /// PredefinedRegionCreateBehavior together with the factory. The face precondition and the
        /// 3D fallback are the same as for the other region create tools, and the held flags are
        /// set just as the ellipse tool sets them.
        /// </summary>
        public static void SetPredefinedRegionCreateTool(UiCommandContext context, RegionFactory factory, Priteza.Geom2D.Shapes.Area area,
                                                         Priteza.Geom2D.Shapes.AffineTransform transform)
        {
            var regionView = context.CurrentView2D as RegionView;
            var view3D = context.CurrentView as View3D;
            if (regionView != null && (regionView.Face != null))
            {
                context.UiState.RightPanel.RegionTab.DrawEllipseRegionButtonHeld = true;
                context.UiState.RightPanel.RegionTab.DrawRectangularRegionButtonHeld = false;
                context.UiState.IsCreateModeToolActive = true;
                context.Framework.SelectionManager.QueueForDeselect();
                regionView.ReplaceBehaviors(new PredefinedRegionCreateBehavior(factory, area, transform));
                DisplayHelpTip(context, "UI_HELPTIP_CREATE_REGION_DESKTOP", "UI_HELPTIP_CREATE_REGION_MOBILE");
            }
            else if (view3D != null)
            {
                view3D.ReplaceBehaviors();
            }

            ResetGenericStates(context);
        }

        /// <summary>
        /// Releases both region draw buttons before the view dispatch, so they are cleared even
        /// when neither a region view nor a 3D view is current. It does not call
        /// ResetGenericStates, so the Pan and Ruler button states keep their values.
        /// </summary>
        public static void SetRegionEditModeTool(UiCommandContext context)
        {

            context.UiState.Misc.HideHelpTip();

            var regionView = context.CurrentView2D as RegionView;
            var view3D = context.CurrentView as View3D;
            context.UiState.RightPanel.RegionTab.DrawRectangularRegionButtonHeld = false;
            context.UiState.RightPanel.RegionTab.DrawEllipseRegionButtonHeld = false;            
            
            if (regionView != null)
            {
                // Unlike the region create tools, editing does not require the region view to have
                // a face.
                regionView.ReplaceBehaviors(new RegionEditBehavior());
            }
            else if (view3D != null)
            {
                view3D.ReplaceBehaviors(new RegionEditBehavior3D());
            }
            context.UiState.IsCreateModeToolActive = false;
        }

        /// <summary>
        /// Installs the aperture create behavior for the given aperture, passing its BaseScale as a
        /// separate argument. Only the 3D branch pushes the free-movement mode, and the 2D branches
        /// neither show the free-position button nor change it.
        /// </summary>
        public static void SetApertureCreateModeTool(UiCommandContext context, ConstructiveAperture data)
        {
            context.UiState.Misc.HideHelpTip();

            var floorView = context.CurrentView2D as FloorView;
            var wallView = context.CurrentView2D as WallView;
            var view3D = context.CurrentView3D as View3D;
            if (floorView != null)
            {
                context.UiState.IsCreateModeToolActive = true;
                context.Framework.SelectionManager.QueueForDeselect();
                floorView.ReplaceBehaviors(new ApertureCreateBehavior(data, data.BaseScale));
            }
            else if (wallView != null)
            {
                context.UiState.IsCreateModeToolActive = true;
                context.Framework.SelectionManager.QueueForDeselect();
                wallView.ReplaceBehaviors(new Priteza.WP.Views.TwoD.WallView.Behaviors.ApertureCreateBehavior(data, data.BaseScale));
            }
            else if (view3D != null)
            {
                context.UiState.IsCreateModeToolActive = true;
                context.Framework.SelectionManager.QueueForDeselect();
                view3D.ReplaceBehaviors(new ApertureCreateBehavior3D(data, data.BaseScale));
                context.CurrentView3D.ToolManager.EventBus.PushEvent(
                    new FreeMovementModeChangeEvent(context.UiState.BottomStrip.FreePositionEnabled));
            }
            DisplayHelpTip(context, "UI_HELPTIP_CREATE_APERTURE_DESKTOP", "UI_HELPTIP_CREATE_APERTURE_MOBILE");

            ResetGenericStates(context);
        }
        /// <summary>
        /// Precondition: the current view must not be a WallView or a View3D, or this throws
        /// InvalidOperationException. Any other view, including none at all, is replaced by a new
        /// WallDrawingView flagged as both WallDrawingView and View2D.
        /// </summary>
        public static void SetWallCreateModeTool(UiCommandContext context)
        {
            if (context.CurrentView is WallView || context.CurrentView is View3D)
                throw new InvalidOperationException("You can't create walls in wall view");
            context.UiState.Misc.HideHelpTip();
            context.UiState.IsCreateModeToolActive = true;
            context.Framework.SelectionManager.QueueForDeselect();
            context.UiState.RightPanel.WallTab.WallDrawButtonHeld = true;
            var wallDrawingView = new WallDrawingView(context.Framework, context.UiState.UiAdapter); 
            // The view is made current and framed before its behavior is installed, so
            // WallDrawingBehavior is attached to the view that is already active.
            context.UiState.SetViewAndTryFrameAll(UiState.ViewType.WallDrawingView | UiState.ViewType.View2D, wallDrawingView,
                                                  context.Framework.Animator, true); 
            wallDrawingView.ReplaceBehaviors(new WallDrawingBehavior());
            context.Framework.UpdatesManager.InvalidateRoom();
            // The typed wall-length input is enabled only on non-handheld devices; on a handheld
            // device its enabled state is left as it is.
            if (!Settings.IsHandHeldDevice)
            {
                context.UiState.RightPanel.WallTab.WallLengthInputEnabled = true;
            }
            // Starts each drawing session with a length of zero, so no value from an earlier
            // session is shown.
            context.UiState.RightPanel.WallTab.WallLength = Distance.Zero;
            DisplayHelpTip(context, "UI_HELPTIP_DRAW_WALLS_DESKTOP", "UI_HELPTIP_DRAW_WALLS_MOBILE");

            ResetGenericStates(context);
        }

        /// <summary>
        /// Desktop views get an OffsetBehavior typed to the view class. Handheld devices get no
        /// behavior at all. Any view other than a floor, wall or region view only logs a warning
        /// and keeps its behaviors. The PanButtonState flag is not changed here.
        /// </summary>
        public static void SetPanTool(UiCommandContext context)
        {
            context.UiState.Misc.HideHelpTip();

            var floorView = context.CurrentView2D as FloorView;
            var wallView = context.CurrentView2D as WallView;
            var regionView = context.CurrentView2D as RegionView;
            if (floorView != null)
            {
                if (Settings.IsHandHeldDevice)
                {
                    floorView.ReplaceBehaviors();
                }
                else
                {
                    floorView.ReplaceBehaviors(new OffsetBehavior<FloorView>());
                }
            }
            else if (wallView != null)
            {
                if (Settings.IsHandHeldDevice)
                {
                    wallView.ReplaceBehaviors();
                }
                else
                {
                    wallView.ReplaceBehaviors(new OffsetBehavior<WallView>());
                }
            }
            else if (regionView != null)
            {
                if (Settings.IsHandHeldDevice)
                {
                    regionView.ReplaceBehaviors();
                }
                else
                {
                    regionView.ReplaceBehaviors(new OffsetBehavior<RegionView>());
                }
            }
            else
            {
                ViLogger.Warn("Pan tool for 3D is not implemented.");
            }
            context.UiState.IsCreateModeToolActive = false;
        }

        /// <summary>
        /// Each 2D view type has its own RulerBehavior class, hence the three fully qualified
        /// names. Any view other than these three logs a warning and keeps its current behaviors.
        /// </summary>
        public static void SetRulerTool(UiCommandContext context)
        {
            context.UiState.Misc.HideHelpTip();
            var floorView = context.CurrentView2D as FloorView;
            var wallView = context.CurrentView2D as WallView;
            var regionView = context.CurrentView2D as RegionView;
            if (floorView != null)
            {
                floorView.ReplaceBehaviors(new Priteza.WP.Views.TwoD.FloorView.Behaviors.RulerBehavior());
            }
            else if (wallView != null)
            {
                wallView.ReplaceBehaviors(new Priteza.WP.Views.TwoD.WallView.Behaviors.RulerBehavior());
            }
            else if (regionView != null)
            {
                regionView.ReplaceBehaviors(new Priteza.WP.Views.TwoD.RegionView.Behaviors.RulerBehavior());
            }
            else
            {
                ViLogger.Warn("Ruler tool for 3D is not implemented.");
            }
            context.UiState.IsCreateModeToolActive = false;
        }

        /// <summary>
        /// Deletes the current selection only when GetSelection&lt;T&gt; returns a non-null object.
        /// The caller's factory builds the command, which is run and committed in one step, and
        /// then the selection is queued for deselect. Returns false without building a command when
        /// nothing of type T comes back.
        /// </summary>
        public static bool TryDeleteSelectedObject<T>(UiCommandContext context, Func<T, CommandBase> createCommand) where T : class
        {
            var selection = context.Framework.SelectionManager.GetSelection<T>();

            if (selection != null)
            {
                CommandBase cb = createCommand(selection);
                context.Framework.CommandsAcceptor.DoAndCommit(cb);
                context.Framework.SelectionManager.QueueForDeselect();
                return true;
            }

            return false;
        }
        /// <summary>
        /// Deletes the selected wall through a composite command built from the wall and the room.
        /// It then moves the selection to the first remaining wall, or clears it when the room has
        /// none, and points any open wall view or wall-region view at the wall read back from the
        /// selection.
        /// </summary>
        public static bool TryDeleteSelectedWall(UiCommandContext context)
        {
            var selectedWall = context.Framework.SelectionManager.GetSelection<Wall>();

            if (selectedWall != null)
            {
                CompositeCommand cp = WallDeleteCommandMaker.CreateWallDeleteCommand(selectedWall, context.Framework.Room);

                context.Framework.CommandsAcceptor.DoAndCommit(cp);

                // Room.Walls is read after the commit, so the count already excludes the deleted
                // wall; for example, deleting the only wall leaves 0 and queues a deselect.
                if (context.Framework.Room.Walls.Count == 0)
                { context.Framework.SelectionManager.QueueForDeselect(); }
                else
                {
                    context.Framework.SelectionManager.QueueForSelection(context.Framework.Room.Walls.First());
                }

                // The wall is read back from the selection manager after the queued change rather
                // than from Room.Walls, so the views below follow whatever GetSelection<Wall>
                // reports, which may be null.
                var wall = context.Framework.SelectionManager.GetSelection<Wall>();

                var wallView = (context.CurrentView2D as WallView);
                if (wallView != null)
                {
                    // ChangeWall is also called when wall is null, which happens when no walls are
                    // left.
                    wallView.ChangeWall(wall);
                }
                var regionView = context.CurrentView2D as RegionView;
                // Only a region view showing a wall face is retargeted; a region view over a floor
                // keeps its face.
                if (regionView != null && context.UiState.ActiveViewType.Has(UiState.ViewType.WallView 
                    | UiState.ViewType.RegionView))
                {
                    if (wall != null)
                    {
                        regionView.SetFace(wall.FrontFace, wall);
                    }
                    else
                    {
                        // Clearing the face makes the region create tools refuse to start, because
                        // they check that regionView.Face is not null.
                        regionView.SetFace(null, null);
                    }
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Leaves a region view or the wall-drawing view. A wall region returns to the wall view of
        /// its owning wall, a floor region returns to the floor view, and wall drawing is shut down
        /// before returning to the floor view. Any other active view type does nothing.
        /// </summary>
        public static void SwitchFromRegionOrWallDrawingView(UiCommandContext context)
        {
            // The wall-region check comes first. If the current 2D view is not a RegionView, or
            // its FaceOwner is not a Wall, the method returns without switching.
            if (context.UiState.ActiveViewType.Has(UiState.ViewType.WallView | 
                UiState.ViewType.RegionView))
            {
                var regionView = context.CurrentView2D as RegionView;
                if (regionView == null)
                    return;
                var parentWall = regionView.FaceOwner as Wall;
                if (parentWall == null)
                    return;
                UWallViewButtonClick.SetWallView(context, parentWall); 
            }
            else if (context.UiState.ActiveViewType.Has(UiState.ViewType.FloorView | 
                UiState.ViewType.RegionView))
            {
                UFloorViewButtonClick.SetFloorView(context);
            }
            else if (context.UiState.ActiveViewType.Has(UiState.ViewType.WallDrawingView))
            {
                // Only a ToolManager2D typed for WallDrawingView is searched; with another tool
                // manager type the loop is skipped, but the view still switches to the floor view.
                var view = context.CurrentView2D.ToolManager as ToolManager2D<WallDrawingView> ;
                if (view != null)
                {
                    foreach (var behavior in view.GetAllBehaviors())
                    {
                        var b = behavior as WallDrawingBehavior;
                        if (b != null)
                        {
                            // OnPreDeactivate runs on the first WallDrawingBehavior found, and the
                            // break stops there, before SetFloorView replaces the drawing view.
                            b.OnPreDeactivate();
                            break;
                        }
                    }
                }
                UFloorViewButtonClick.SetFloorView(context);
                // Undo/redo and copy/paste are unlocked only on this path, after the floor view
                // has been restored.
                context.UiState.TopStrip.UndoRedoLocked = false;
                context.UiState.TopStrip.CopyPasteLocked = false;
            }    
        }

        /// <summary>
        /// Maps the left panel's active tab, a UiState.Tab value and not the TabPage used by
        /// ResetTabPageState, to the object types picking may hit. For example, the Tile tab yields
        /// EmptyRegion, TiledSurfaceRegion and TexturedSurfaceRegion. A new array is returned on
        /// each call.
        /// </summary>
        public static Type[] GetCurrentTabPickFilteringTypes(UiCommandContext context)
        {
            switch (context.UiState.LeftPanel.ActiveTab)
            {
                case UiState.Tab.WallMural:
                case UiState.Tab.Sani:
                    return new Type[] { typeof(Wall), typeof(Block), typeof(FreeMural), typeof(RoomObject), typeof(RoofBevel) };
                case UiState.Tab.Aperture:
                    return new Type[] { typeof(Aperture) };
                case UiState.Tab.Region:
                case UiState.Tab.Tile:
                case UiState.Tab.Joint:
                case UiState.Tab.Material:
                    return new Type[] { typeof(EmptyRegion), typeof(TiledSurfaceRegion), typeof(TexturedSurfaceRegion) };
                default:
                    // Any tab without a case, including new enum values, throws here rather than
                    // returning an empty filter.
                    throw new NotImplementedException("Tab not implemented");

            }
        }
        private static void DisableApertureFields(UiCommandContext context)
        {
            context.UiState.RightPanel.ApertureTab.ApertureDistanceInputEnabled = false;
            context.UiState.RightPanel.ApertureTab.ApertureOpeningDirectionInputEnabled = false;
            context.UiState.RightPanel.ApertureTab.ApertureHingesDirectionInputEnabled = false;
            context.UiState.RightPanel.ApertureTab.ApertureWidthHeightInputEnabled = false;
            context.UiState.RightPanel.ApertureTab.ApertureMountingDepthInputEnabled = false;
        }
        private static void DisableMuralFields(UiCommandContext context)
        {
            context.UiState.RightPanel.MuralTab.MuralPositionInputEnabled = false;
            context.UiState.RightPanel.MuralTab.MuralRotationInputEnabled = false;
            context.UiState.RightPanel.MuralTab.MuralScaleInputEnabled = false;
        }
        /// <summary>
        /// For the wall tab, disabling means only releasing the draw-walls button; no input field
        /// is touched.
        /// </summary>
        private static void DisableWallFields(UiCommandContext context)
        {
            context.UiState.RightPanel.WallTab.WallDrawButtonHeld = false;
        }

        private static void DisableSaniFields(UiCommandContext context)
        {
            context.UiState.RightPanel.SaniTab.SaniInputFieldsState = false;
        }
        private static void DisableTilingFields(UiCommandContext context)
        {
            context.UiState.RightPanel.TileTab.TilingInputFieldsEnabled = false;
        }
        /// <summary>
        /// For the region tab, disabling releases both draw-shape buttons.
        /// </summary>
        private static void DisableRegionFields(UiCommandContext context)
        {
            context.UiState.RightPanel.RegionTab.DrawRectangularRegionButtonHeld = false;
            context.UiState.RightPanel.RegionTab.DrawEllipseRegionButtonHeld = false;
        }
        private static void DisableJointFields(UiCommandContext context)
        {
            context.UiState.RightPanel.JointTab.JointInputFieldsEnabled = false;
        }
        private static void DisableMaterialFields(UiCommandContext context)
        {
            context.UiState.RightPanel.MaterialTab.MaterialInputFieldsEnabled = false;
        }
        /// <summary>
        /// Clears only the Pan and Ruler button flags. The Pan and Ruler tool methods do not call
        /// this, and it does not change any view's behaviors.
        /// </summary>
        private static void ResetGenericStates(UiCommandContext context)
        {
            context.UiState.BottomStrip.PanButtonState = false;
            context.UiState.BottomStrip.RulerButtonState = false;
        }

        /// <summary>
        /// Does nothing when the user has turned help tips off. Otherwise the device type picks
        /// which of the two text ids is shown.
        /// </summary>
        public static void DisplayHelpTip(UiCommandContext context, string desktopTooltipTextId, string mobileTooltipTextId)
        {
            if (context.UiState.Misc.ShowHelpTips)
            {
                if (Settings.IsHandHeldDevice)
                {
                    context.UiState.Misc.ShowHelpTip(mobileTooltipTextId);
                }
                else
                {
                    context.UiState.Misc.ShowHelpTip(desktopTooltipTextId);
                }
            }
        }
        /// <summary>
        /// True for any region view, whether it shows a wall face or a floor face, because only the
        /// RegionView flag is tested.
        /// </summary>
        internal static bool RegionViewActive(UiCommandContext context)
        {
            return context.UiState.ActiveViewType.Has(UiState.ViewType.RegionView);
        }
        /// <summary>
        /// Installs the region-assign behavior for the factory on a region view, with no face
        /// check, or else on the 3D view from CurrentView3D. The generic reset runs before the
        /// create flag is set to true, and the flag is set even when no view matched; nothing is
        /// deselected.
        /// </summary>
        public static void SetRegionAssignTool(UiCommandContext context, RegionFactory factory)
        {

            context.UiState.Misc.HideHelpTip();

            var regionView = context.CurrentView2D as RegionView;
            var view3D = context.CurrentView3D as View3D;

            if (regionView != null)
            {
                regionView.ReplaceBehaviors(new RegionAssignBehavior(factory));
            }
            else if (view3D != null)
            {
                view3D.ReplaceBehaviors(new RegionAssignBehavior3D(factory));
            }
            ResetGenericStates(context);
            context.UiState.IsCreateModeToolActive = true;
            DisplayHelpTip(context, "UI_HELPTIP_ASSIGN_REGION_DESKTOP", "UI_HELPTIP_ASSIGN_REGION_MOBILE");
        }

        /// <summary>
        /// Queues a deselect first, then uses independent ifs, so both a region view and a 3D view
        /// get a grout-assign behavior when both are present. Each behavior gets its own Grout
        /// built from groutInfo's Metadata and Color. ResetGenericStates is not called, while the
        /// create flag is set to true on every path.
        /// </summary>
        public static void SetJointColorAssignTool(UiCommandContext context, GroutInfo groutInfo)
        {
            context.UiState.Misc.HideHelpTip();
            context.Framework.SelectionManager.QueueForDeselect();

            var regionView = context.CurrentView2D as RegionView;
            if (regionView != null)
            {
                regionView.ReplaceBehaviors(new GroutColorAssignBehavior(new Grout(groutInfo.Metadata, groutInfo.Color)));
            }

            var view3d = context.CurrentView3D as View3D;
            if (view3d != null)
            {
                view3d.ReplaceBehaviors(new GroutColorAssignBehavior3D(new Grout(groutInfo.Metadata, groutInfo.Color)));
            }

            context.UiState.IsCreateModeToolActive = true;
            DisplayHelpTip(context, "UI_HELPTIP_ASSIGN_GROUT_DESKTOP", "UI_HELPTIP_ASSIGN_GROUT_MOBILE");
        }


    }
}
