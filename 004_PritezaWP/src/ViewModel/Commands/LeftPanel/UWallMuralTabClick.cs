/*
 * Handles a click on the left panel's wall and mural tab. Run lets SelectionTypeHelper adjust the
 * selection, then opens the right-panel page and edit tool matching a selected Wall, Mural or
 * RoofBevel, else falls back to the wall page and queues a wall. Only when arriving from another
 * tab does it reset the three pages, switch views and refill the sidebrowser through
 * GetSidebrowserItems. Those items start creation tools or load a room template via
 * RoomDropCallback, which first offers to save a non-empty room. Every run ends by refreshing the
 * 3D pick filter and clipboard acceptance.
 */
using System;
using System.Linq;
using Alpha;
using FrontEnd.UnityGL.UI.Containers;
using Priteza.WP.DataModel;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Serialization;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.WebProtocol;
using Priteza.WP.ViewModel.Commands.TopStrip;
using Priteza.WP.ViewModel.Commands.Walls;
using Priteza.WP.Views;
using Priteza.WP.Views.ThreeD;
using Priteza.WP.Views.ThreeD.Helpers;
using Settings = Priteza.WP.Settings;

namespace Priteza.WP.ViewModel.Commands.LeftPanel
{
    class UWallMuralTabClick : InteractionCommand
    {
        public override void Run(UiCommandContext context)
        {
            // Runs before the type checks below, so they see whatever selection this helper
            // leaves.
            SelectionTypeHelper.SelectRegionOwnerIfApplicable(context.Framework.SelectionManager, context.Framework.Room);

            // Checked in the order Wall, Mural, RoofBevel. The first non-null selection decides
            // both the active page and the edit tool.
            if (context.Framework.SelectionManager.GetSelection<Wall>() != null)
            {
                context.UiState.RightPanel.ActiveTabPage = UiState.TabPage.Wall;
                UHelper.SetWallEditModeTool(context);
            }
            else if (context.Framework.SelectionManager.GetSelection<Mural>() != null)
            {
                context.UiState.RightPanel.ActiveTabPage = UiState.TabPage.Mural;
                UHelper.SetBlockEditModeTool(context);
            }
            else if (context.Framework.SelectionManager.GetSelection<RoofBevel>() != null)
            {
                context.UiState.RightPanel.ActiveTabPage = UiState.TabPage.RoofBevel;
                UHelper.SetRoofBevelEditModeTool(context);
            }
            else
            {
                // With nothing suitable selected, the wall page is shown with its object info
                // cleared and a wall is queued for selection instead.
                context.UiState.RightPanel.ActiveTabPage = UiState.TabPage.Wall;
                context.UiState.RightPanel.ClearSelectedObjectInfo();
                // The last selected wall is reused only while it is still in the room's wall list.
                if (context.UiState.Misc.LastSelectedWall != null && context.Framework.Room.Walls.Contains(context.UiState.Misc.LastSelectedWall))
                    context.Framework.SelectionManager.QueueForSelection(context.UiState.Misc.LastSelectedWall);
                else
                {
                    context.Framework.SelectionManager.QueueForSelection(context.Framework.Room.Walls.FirstOrDefault());
                    // With no walls FirstOrDefault yields null, and the tool is switched with
                    // SetEmptyTool.
                    if (context.Framework.Room.Walls.Count == 0)
                        UHelper.SetEmptyTool(context);
                }
            }
            // Clicking the already active tab skips this block, so page state and the sidebrowser
            // are rebuilt only on a switch from another tab.
            if (context.UiState.LeftPanel.ActiveTab != UiState.Tab.WallMural)
            {
                // All three pages are reset, not just the one chosen above, before ActiveTab
                // changes.
                UHelper.ResetTabPageState(UiState.TabPage.Wall, context);
                UHelper.ResetTabPageState(UiState.TabPage.Mural, context);
                UHelper.ResetTabPageState(UiState.TabPage.RoofBevel, context);
                context.UiState.LeftPanel.ActiveTab = UiState.Tab.WallMural;
                UHelper.SwitchFromRegionOrWallDrawingView(context);
                // Each series' items go to FillSidebrowserItems whenever they are reported.
                GetSidebrowserItems(context, (series, items) => context.UiState.Sidebrowser.FillSidebrowserItems(series, items));
            }
            // Pushed after the tab and page are set, so the filter is built from the types of the
            // newly current tab.
            context.CurrentView.ToolManager.EventBus.PushEvent(new ThreeDViewPickFilterChangeEvent(new PickFilter(
                UHelper.GetCurrentTabPickFilteringTypes(context))));
            // Re-evaluated because the selection and tab may have changed above.
            context.Clipboard.UpdateAcceptance();
        }

        /// <summary>
        /// Sets one vendor and four series, then reports each series' items through onDone.
        /// Predefined rooms are reported when the room template catalog calls back; murals, wall
        /// drawing and roof are reported in that order during this call.
        /// </summary>
        public static void GetSidebrowserItems(UiCommandContext context, Action<SidebrowserSeriesItem, SidebrowserItem[]> onDone)
        {
            // A single fixed vendor entry, selected right away.
            var vendorItem = new SidebrowserManufacturerItem("0", Localization.Get("UI_TAB_WALL_SIDEBROWSER_MANUFACTURER_NAME"), true);
            context.UiState.Sidebrowser.FillVendorList(new RootSidebrowserCategoryNode[] { vendorItem},
                Localization.Get("UI_SIDEBROWSER_SELECTOR_VENDORS_TITLE"));
            context.UiState.Sidebrowser.SetSelectedVendor(vendorItem);

            var wallDrawing = new SidebrowserSeriesItem("0", Localization.Get("UI_TAB_WALL_SIDEBROWSER_DRAW_WALLS_SERIES"), true);
            var predefinedRoomsSeries = new SidebrowserSeriesItem("1", Localization.Get("UI_TAB_WALL_SIDEBROWSER_PREDEFINED_ROOMS_SERIES"), false);
            var muralsSeries = new SidebrowserSeriesItem("2", Localization.Get("UI_TAB_WALL_SIDEBROWSER_MURALS_SERIES"), false);
            var roofSeries = new SidebrowserSeriesItem("3", Localization.Get("UI_TAB_WALL_SIDEBROWSER_ROOF_SERIES"), false);
            context.UiState.Sidebrowser.FillDisplayedSeriesList(new ChildSidebrowserCategoryNode[] { wallDrawing, predefinedRoomsSeries, muralsSeries, roofSeries});

            // Both leading arguments are null. The callback builds one double-click item per
            // returned template.
            context.UiState.RoomTemplatesCatalogService.GetItemList(null, null, items =>
            {
                var sidebrowserItems = new SidebrowserItem[items.Length];
                for (var i = 0; i < items.Length; i++)
                {
                    // Copies the loop counter because a C# for loop shares one variable across
                    // iterations. Closures capturing i would all see its final value,
                    // items.Length, and index past the array.
                    var index = i;
                    sidebrowserItems[i] = new StandardSidebrowserItem(context.UiState.RoomTemplatesCatalogService, items[i], items[i].Name, () =>
                    {
                        context.Framework.SelectionManager.QueueForDeselect();
                        RoomDropCallback(context, () =>
                        {
                            // Template data is fetched only after RoomDropCallback confirms. It is
                            // then deserialized and its room passed to
                            // RoomCreationHelper.CreateRoom.
                            context.UiState.RoomTemplatesCatalogService.GetTemplateData(items[index], s =>
                            {
                                var deserializer = new DocumentDeserializer();
                                var doc = deserializer.ReadDocument(s);
                                Commands.RoomOperations.RoomCreationHelper.CreateRoom(context, doc.Room);
                            });
                        });
                    }, StandardSidebrowserItem.ClickInteractionMode.DoubleClick, true, null);
                }
                onDone(predefinedRoomsSeries, sidebrowserItems);
            });

            var muralBlock = new PredefinedCatalogItem() { Id = "3", Name = Localization.Get("UI_TAB_MURAL_BLOCK")};
            var muralDivider = new PredefinedCatalogItem() { Id = "4", Name = Localization.Get("UI_TAB_MURAL_DIVIDER")};

            var muralCreate = new StandardSidebrowserItem(context.UiState.ProjectFilesCatalogService, muralBlock, muralBlock.Name,
                () =>
                {
                    // The block tool starts only when the room has at least one wall; otherwise
                    // the double-click does nothing.
                    if (context.Framework.Room.Walls.Count > 0)
                    {
                        context.Framework.SelectionManager.QueueForDeselect();
                        UHelper.SetBlockCreateTool(context, new DefaultBlockFactory(new MuralMetadata("Block", "3"), Settings.DefaultBlockSize));
                    }
                }, StandardSidebrowserItem.ClickInteractionMode.DoubleClick, false, null);
            // Same as the block item, but with divider metadata and Settings.DefaultDividerSize.
            var muralCreateDivider = new StandardSidebrowserItem(context.UiState.ProjectFilesCatalogService, muralDivider, muralDivider.Name,
                () =>
                {
                    if (context.Framework.Room.Walls.Count > 0)
                    {
                        context.Framework.SelectionManager.QueueForDeselect();
                        UHelper.SetBlockCreateTool(context, new DefaultBlockFactory(new MuralMetadata("Divider", "4"), Settings.DefaultDividerSize));
                    }
                }, StandardSidebrowserItem.ClickInteractionMode.DoubleClick, false, null);
            onDone(muralsSeries, new SidebrowserItem[] { muralCreate, muralCreateDivider});

            var wallCreate = new PredefinedCatalogItem() { Id = "5", Name = Localization.Get("UI_TAB_WALL_DRAW_WALLS") };
            // A toggle item that runs UDrawWallButtonClick and is tied to the wall draw button's
            // held-state event.
            var wallCreateItem = new ToggleSidebrowserItem(context.UiState.ProjectFilesCatalogService, wallCreate, wallCreate.Name, () =>
            {
                new UDrawWallButtonClick().Run(context);
            }, context.UiState.Events.RightPanel.WallTab.WallDrawButtonHeldStateChangedEvent);
            onDone(wallDrawing, new SidebrowserItem[] { wallCreateItem});

            var roofCreate = new PredefinedCatalogItem() { Id = "9", Name = Localization.Get("UI_TAB_ROOF_ROOF") };
            var roofCreateItem = new StandardSidebrowserItem(context.UiState.ProjectFilesCatalogService, roofCreate, roofCreate.Name,
                () =>
                {
                    // Switches to floor view if it is not active, even when there are no walls.
                    // The roof bevel tool then starts only if walls exist.
                    if (context.UiState.ActiveViewType.Has(UiState.ViewType.FloorView) == false)
                        new UFloorViewButtonClick().Run(context);
                    if (context.Framework.Room.Walls.Count > 0)
                    {
                        context.Framework.SelectionManager.QueueForDeselect();
                        UHelper.SetRoofBevelCreateTool(context);
                    }
                }, StandardSidebrowserItem.ClickInteractionMode.DoubleClick, false, null);
            onDone(roofSeries, new SidebrowserItem[] { roofCreateItem});
            // Called once the built-in series are filled; it does not wait for the room template
            // callback.
            context.UiState.Sidebrowser.HideSidebrowserLoading();
        }

        /// <summary>
        /// Runs confirmCallback directly for an empty room. Otherwise it shows a Yes/No/Cancel save
        /// prompt and runs confirmCallback only from the chosen branch.
        /// </summary>
        private static void RoomDropCallback(UiCommandContext context, Action confirmCallback)
        {
            if (context.Framework.Room.IsEmpty())
            {
                confirmCallback();
                return;
            }

            var parameters = new DialogParameters()
            {
                Type = DialogParameters.DialogType.YesNoCancel,
                DialogText = Localization.Get("CORE_MESSAGEBOX_SAVE_ROOM_TEXT"),
                DialogTitle = Localization.Get("CORE_MESSAGEBOX_SAVE_ROOM_TITLE"),
                DialogConfirmButtonText = Localization.Get("UI_MESSAGEBOX_BUTTON_YES"),
                DialogNoButtonText = Localization.Get("UI_MESSAGEBOX_BUTTON_NO"),
                DialogCancelButtonText = Localization.Get("UI_MESSAGEBOX_BUTTON_CANCEL"),
                DialogConfirmAction = () =>
                {
                    context.UiState.HideDialog();
                    // Yes closes the prompt and opens the save UI. confirmCallback runs only from
                    // the first SaveRoomUICallbacks action; the second just closes the save UI and
                    // loads nothing.
                    context.UiState.Misc.ShowSaveUI(new SaveRoomUICallbacks(
                        () =>
                        {
                            confirmCallback();
                            context.UiState.Misc.HideSaveUI();
                        },
                        () =>
                        {
                            context.UiState.Misc.HideSaveUI();
                        })
                    );
                },
                DialogNoAction = () =>
                {
                    // No loads the template without saving, then closes the prompt.
                    confirmCallback();
                    context.UiState.HideDialog();
                },
                DialogCancelAction = () =>
                {
                    // Cancel only closes the prompt, so confirmCallback never runs.
                    context.UiState.HideDialog();
                }
            };
            context.UiState.DisplayDialog(parameters);
        }
    }
}
