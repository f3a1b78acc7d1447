/*
 * Zooms the 2D view out one step about the centre of its viewport. The centre of the screen size
 * is the zoom position, and its WorldToPixel mapping is the anchor passed with the framework's
 * animator.
 */
using GalmeRel;
using Priteza.WP.Views.TwoD;
using Priteza.WP.Views.TwoD.Universal.WallFloor;


namespace Priteza.WP.ViewModel.Commands.BottomStrip
{
    /// <summary>
    /// Zoom out from the center of the view.
    /// </summary>
    internal class UZoomOutCommand : InteractionCommand
    {
        public UZoomOutCommand()
        {
        }

        public override void Run(UiCommandContext context)
        {
            var screenSize = context.CurrentView2D.GetViewPortInfo().ScreenSize;
            var centerPos = screenSize.GetCenter();
            var horAnchorPx = context.CurrentView2D.WorldToPixel(centerPos);
            ZoomOffsetHelper.ZoomOut(context.CurrentView2D, context.Framework.Animator, centerPos, horAnchorPx);
        }
    }
}
