/*
 * Switches the UI to the sani tab, where room objects from the room object catalog are placed and
 * edited. On a fresh switch the sidebrowser is filled from that catalog, and a double click arms
 * the create tool with a copy of the item's data, but only once the room has walls. If no room
 * object is selected, the last selected object is queued, or failing that the room's first object.
 * The tool is then chosen from the selection. The view leaves any region or wall-drawing view,
 * tiles are drawn, and the 3D pick filter is updated.
 */
using System;
using System.Linq;
using Alpha;
using Priteza.WP.Resources;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.WebProtocol;
using Priteza.WP.Shared.WebProtocol.RoomObjects;
using Priteza.WP.Views;
using Priteza.WP.Views.ThreeD.Helpers;
using Priteza.WP.Views.TwoD.Helpers;

using RoomObject = Priteza.WP.Shared.DataModel.RoomObject;

namespace Priteza.WP.ViewModel.Commands.LeftPanel
{
	/// <summary>
	/// Command, which is executed when user clicks on san tab.
	/// </summary>
	public class USaniTabClick : InteractionCommand
	{
		internal static CatalogServiceSidebrowserPopulationHelper.SidebrowserItemInteractionData GetSidebrowserItemIterationData(
			UiCommandContext context)
		{
			return new CatalogServiceSidebrowserPopulationHelper.SidebrowserItemInteractionData((item) =>
			{
				var objectInfo = item as RoomObjectInfo;
				// With no walls, the double click does nothing.
				if (context.Framework.Room.Walls.Count > 0)
				{
					// The tool gets a clone, so the object it creates does not share the catalog
					// item's data instance.
					UHelper.SetRoomObjectCreateTool(context, objectInfo.Data.Clone());
				}
			}, StandardSidebrowserItem.ClickInteractionMode.DoubleClick, null);
		}

		public override void Run(UiCommandContext context)
		{
			if (context.UiState.RightPanel.ActiveTabPage != UiState.TabPage.Sani)
			{
				UHelper.ResetTabPageState(UiState.TabPage.Sani, context);
				context.UiState.LeftPanel.ActiveTab = UiState.Tab.Sani;
				context.UiState.RightPanel.ActiveTabPage = UiState.TabPage.Sani;
				context.UiState.RightPanel.ClearSelectedObjectInfo();

				if (context.UiState.RoomObjectCatalogService.DatabasesAvailable)
				{
					CatalogServiceSidebrowserPopulationHelper.GetDefaultSidebrowserItems(
					context,
					context.UiState.RoomObjectCatalogService,
					UiState.Tab.Sani,
					GetSidebrowserItemIterationData(context),
					Localization.Get("UI_SIDEBROWSER_SELECTOR_VENDORS_TITLE"),
					Localization.Get("UI_SIDEBROWSER_SELECTOR_SERIES_TITLE"));
				}
				else
				{
					// The tab state has already been switched when this throws for a missing
					// database.
					throw new NotImplementedException("No database warning message");
				}
			}

			// Selecting item if selection is empty and lastSelected or first available object
			if (context.Framework.SelectionManager.GetSelection<RoomObject>() == null)
			{
				// The last selected object is reused only if it is still in the room. Otherwise
				// the first object is queued, which is null when the room has none.
				if (context.UiState.Misc.LastSelectedRoomObject != null
					&& context.Framework.Room.Objects.Contains(context.UiState.Misc.LastSelectedRoomObject))
				{
					context.Framework.SelectionManager.QueueForSelection(context.UiState.Misc.LastSelectedRoomObject);
				}
				else
				{
					context.Framework.SelectionManager.QueueForSelection(context.Framework.Room.Objects.FirstOrDefault());
				}
			}

			// Select tool
			if (context.Framework.SelectionManager.Selection == null)
			{
				// An empty selection gets the empty tool, and any selection gets the room-object
				// edit tool.
				UHelper.SetEmptyTool(context);
			}
			else
			{
				UHelper.SetRoomObjectEditModeTool(context);
			}

			// Leaves region or wall-drawing views before the tile drawing and pick filter events
			// are pushed to the current view's tool manager.
			UHelper.SwitchFromRegionOrWallDrawingView(context);
			context.CurrentView.ToolManager.EventBus.PushEvent(new DrawTilesInFloorOrWallView(true));
			context.CurrentView.ToolManager.EventBus.PushEvent(new ThreeDViewPickFilterChangeEvent(new PickFilter(UHelper.GetCurrentTabPickFilteringTypes(context))));
			context.Clipboard.UpdateAcceptance();
		}
	}
}
