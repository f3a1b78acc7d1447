/*
 * Zooms the 2D view in one step about the centre of its viewport. The centre of the screen size is
 * the zoom position, and its WorldToPixel mapping is the anchor passed with the framework's
 * animator.
 */
using GalmeRel;
using Priteza.WP.Views.TwoD;
using Priteza.WP.Views.TwoD.Universal.WallFloor;

namespace Priteza.WP.ViewModel.Commands.BottomStrip
{
    /// <summary>
    /// Zoom into the center of the view.
    /// </summary>
    internal class UZoomInCommand : InteractionCommand
    {
        public UZoomInCommand()
        {
        }

        public override void Run(UiCommandContext context)
        {
            var screenSize = context.CurrentView2D.GetViewPortInfo().ScreenSize;
            var centerPos = screenSize.GetCenter();
            var horAnchorPx = context.CurrentView2D.WorldToPixel(centerPos);
            ZoomOffsetHelper.ZoomIn(context.CurrentView2D, context.Framework.Animator, centerPos, horAnchorPx);
        }
    }
}
