namespace Priteza.WP.ViewModel.Commands.Region
{
	internal class UDrawEllipseRegionButtonClick : InteractionCommand
	{
		public override void Run(UiCommandContext context)
		{
			// if it's pressed again, switch back to the region edit tool
			if (context.UiState.RightPanel.RegionTab.DrawEllipseRegionButtonHeld)
			{
				UHelper.SetRegionEditModeTool(context);
			}
			else
			{
				UHelper.SetEllipseRegionCreateTool(context);
			}
		}
	}
}
