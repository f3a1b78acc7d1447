/*
 * Moves the selected aperture vertically so its bottom edge sits at the requested mounting height,
 * keeping X, Y and size. The move is committed as an ApertureMoveResizeCommand. An out-of-range
 * height leaves the model alone and puts the current bottom height back into the right panel.
 */
using System;
using Newtonsoft.Json.Linq;
using GalmeRel.Measurements;
using Priteza.WP.Commands;
using Priteza.WP.Serialization;
using Priteza.WP.Shared.DataModel;

namespace Priteza.WP.ViewModel.Commands.Apertures
{
    class USetApertureMountingHeight : InteractionCommand
    {
        private Distance _mHeight;

        public USetApertureMountingHeight(Distance mHeight)
        {
            _mHeight = mHeight;
        }

        public USetApertureMountingHeight() { }

        public override void Run(UiCommandContext context)
        {
            var aperture = context.Framework.SelectionManager.GetSelection<Aperture>();

            if (aperture != null)
            {
                // The valid range is 0 up to WallHeight minus the aperture's Z scale. With a wall
                // height of 250 and a Z scale of 200, 50 passes, but 60 is rejected because 60 +
                // 200 > 250.
                if (_mHeight < Distance.FromNativeUnits(0f) || _mHeight + aperture.Position.Scale.Z >
                    context.Framework.Room.WallHeight)
                {
                    // Location.Z is the centre, so centre minus half the Z scale is the current
                    // bottom, e.g. 110 − 100 = 10.
                    context.UiState.RightPanel.ApertureTab.ApertureMountingHeight =
                        aperture.Position.Location.Z - (aperture.Position.Scale.Z / 2f);
                    return;
                }

                var info = aperture.Position.Clone();
                // Converts the bottom height to a centre: a height of 10 with a Z scale of 200
                // gives a centre Z of 110.
                info.Location = new Distance3(aperture.Position.Location.XY(),
                    _mHeight + (aperture.Position.Scale.Z / 2f));

                var amrc = new ApertureMoveResizeCommand(context.Framework.Room, aperture, info);
                context.CommandsManager.DoAndCommit(amrc);
            }
            else
            {
                throw new InvalidOperationException("Aperture was not selected but was modified");
            }
        }

        protected override void Init(JObject dataObject)
        {
            _mHeight = dataObject.ReadLength("mH");
        }

        protected override JObject SerializeData()
        {
            var result = new JObject();
            result.WriteLength("mH", _mHeight);
            return result;
        }
    }
}
