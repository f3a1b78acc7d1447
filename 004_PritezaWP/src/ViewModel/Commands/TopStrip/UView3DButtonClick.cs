/*
 * Switches to the 3D view unless it is already active or the room is empty, in which case it shows
 * a message dialog instead. It first leaves any region or wall drawing view, then creates the
 * View3D, disables the wall-closing and region-drawing buttons and sets the 3D clipboard acceptor.
 * Finally it picks an edit tool from the right panel's active page and sends the 3D tool manager a
 * pick filter for the current tab.
 */
using Alpha;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Views.ThreeD;
using Priteza.WP.Views.ThreeD.Helpers;

namespace Priteza.WP.ViewModel.Commands.TopStrip
{
	/// <summary>
	/// Changes current view type to 3D if button is clicked and in case regions can be created appropriate buttons are disabled.
	/// Also sets correct pick-filter depending on the current active tab.
	/// </summary>
	class UView3DButtonClick : InteractionCommand
	{
		public override void Run(UiCommandContext context)
		{
			if (context.UiState.ActiveViewType.Has(UiState.ViewType.View3D)) { return; }
			// An empty room gets only a message dialog whose confirm button hides it, and the view
			// stays as it was.
			if (context.Framework.Room.IsEmpty())
			{
				context.UiState.DisplayDialog(new DialogParameters
				{
					DialogConfirmAction = () => { context.UiState.HideDialog(); },
					Type = DialogParameters.DialogType.Message,
					DialogText = Localization.Get("CORE_MESSAGEBOX_NO_3D_TEXT"),
					DialogTitle = Localization.Get("CORE_MESSAGEBOX_NO_3D_TITLE"),
				});
				return;
			}

			UHelper.SwitchFromRegionOrWallDrawingView(context);

			var view = new View3D(context.Framework, context.UiState.UiAdapter);
			context.UiState.RightPanel.WallTab.CloseRoomButtonEnabled = false;
			context.UiState.RightPanel.WallTab.WallDrawButtonHeld = false;

			context.UiState.RightPanel.RegionTab.DrawRectangularRegionButtonEnabled = false;
			context.UiState.RightPanel.RegionTab.DrawEllipseRegionButtonEnabled = false;

			context.UiState.SetView3D(view);
			context.Clipboard.Acceptor = new CopyPaste.Acceptors.View3DAcceptor();

			// Unlike the 2D views, there is no pan, ruler or throwing fallback; the Wall page, or
			// any page not listed, sets no tool here.
			if (context.UiState.RightPanel.ActiveTabPage == UiState.TabPage.Mural) { UHelper.SetBlockEditModeTool(context); }
			else if (context.UiState.RightPanel.ActiveTabPage == UiState.TabPage.Sani) { UHelper.SetRoomObjectEditModeTool(context); }
			else if (context.UiState.RightPanel.ActiveTabPage == UiState.TabPage.RoofBevel) { UHelper.SetRoofBevelEditModeTool(context); }
			// region tool can be entered no-matter the active tab
			else if (context.UiState.RightPanel.ActiveTabPage == UiState.TabPage.Region ||
			         context.UiState.RightPanel.ActiveTabPage == UiState.TabPage.Tile ||
					 context.UiState.RightPanel.ActiveTabPage == UiState.TabPage.Joint ||
					 context.UiState.RightPanel.ActiveTabPage == UiState.TabPage.Material) { UHelper.SetRegionEditModeTool(context); }
			// apertures as well
			else if (context.UiState.RightPanel.ActiveTabPage == UiState.TabPage.Aperture) { UHelper.SetApertureEditModeTool(context); }

			context.CurrentView.ToolManager.EventBus.PushEvent(new ThreeDViewPickFilterChangeEvent(new PickFilter(UHelper.GetCurrentTabPickFilteringTypes(context))));
		}
	}
}
