/*
 * Renders the current room as a square plan image of a caller-chosen pixel size and passes the
 * texture to a callback. It sets the DPI to 96, mounts a temporary plan view as the additional
 * view and requests its screenshot. In the screenshot callback the consumer runs first, and only
 * then are the DPI restored and the view destroyed.
 */
using Priteza.WP.Commands;
using Priteza.WP.Shared;
using Priteza.WP.Views.TwoD.Output;
using Priteza.WP.Views.TwoD.NavigationView;
using GalmeRel;
using Priteza.WP.Views.TwoD;
using System;

namespace Priteza.WP.ViewModel.Commands.SaveUI
{
    class UGetFloorPlan : InteractionCommand
    {
        private readonly int _sizeSize;
        private readonly Action<ITexture> _onDone;

        public UGetFloorPlan()
        {
        }

        public UGetFloorPlan(int sizeSize, Action<ITexture> onDone)
        {
            _sizeSize = sizeSize;
            _onDone = onDone;
        }

        public override void Run(UiCommandContext context)
        {
            float previousDpi = Settings.ScreenPixelsPerInch;
            Settings.SetDpi(96);

            var previewView = new Views.TwoD.Output.PlanView(context.Framework, context.UiState.UiAdapter);
            // Both sides use the same size, so a size of 512 gives a 512 × 512 view whose work
            // area spans (0,0) to (512,512).
            previewView.PixelSize = new Float2(_sizeSize, _sizeSize);
            previewView.WorkArea = GalmeRel.BoundingBoxN.FromPoints(new Float2(0, 0), previewView.PixelSize);

            context.UiState.SetAdditionalView(
                previewView,
                context.Framework.Animator,
                1.05f);

            context.UiState.UiAdapter.GetAdditinalViewScreenshot(new Float2(_sizeSize, _sizeSize), texture =>
            {
                _onDone(texture);
                //cleanup
                Settings.SetDpi(previousDpi);
                context.UiState.DestroyAdditionalView(previewView);
            });
        }
    }
}
