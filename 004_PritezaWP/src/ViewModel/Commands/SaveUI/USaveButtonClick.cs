/*
 * Saves the current room together with a 384 × 384 thumbnail. A temporary plan view is rendered at
 * 96 DPI as the additional view. Once its screenshot arrives, the room is serialized into a byte
 * array, the DPI and the view are restored, and both the bytes and the texture go to the save UI's
 * SaveData.
 */
using System.IO;
using Priteza.WP.Commands;
using Priteza.WP.Views.TwoD.Output;
using Priteza.WP.Views.TwoD.NavigationView;
using GalmeRel;
using Priteza.WP.Serialization;

namespace Priteza.WP.ViewModel.Commands.SaveUI
{
    class USaveButtonClick : InteractionCommand
    {
        public USaveButtonClick()
        {
        }

        public override void Run(UiCommandContext context)
        {
            float previousDpi = Settings.ScreenPixelsPerInch;
            Settings.SetDpi(96);

            var previewView = new Views.TwoD.Output.PlanView(context.Framework, context.UiState.UiAdapter);
            previewView.PixelSize = new Float2(384, 384);
            previewView.WorkArea = GalmeRel.BoundingBoxN.FromPoints(new Float2(0, 0), new Float2(384, 384));

            context.UiState.SetAdditionalView(
                previewView,
                context.Framework.Animator,
                Settings.NavigationViewAdditionalScale);

            context.UiState.UiAdapter.GetAdditinalViewScreenshot(new Float2(384, 384), texture =>
            {
                var savedRoom = new Document();
                savedRoom.Room = context.Framework.Room;
                MemoryStream documentStream = new MemoryStream();
                DocumentSerializer.SerializeDocument(savedRoom, documentStream);
                // Serializing leaves the stream positioned at its end, so it is rewound to the
                // start before its whole length is copied into the array.
                documentStream.Position = 0;
                byte[] savedRoomData = new byte[documentStream.Length];
                documentStream.Read(savedRoomData, 0, savedRoomData.Length);

                //cleanup
                Settings.SetDpi(previousDpi);
                context.UiState.DestroyAdditionalView(previewView);

                context.UiState.Misc.SaveData(savedRoomData, texture);
            });
        }
    }

}
