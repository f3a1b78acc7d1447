/*
 * Resizes the selected aperture to a new X and Z scale taken from a two-component value, keeping
 * its Y scale and its bottom edge in place. The result is committed as an
 * ApertureMoveResizeCommand, and the pair is serialized under "wh".
 */
using System;
using Newtonsoft.Json.Linq;
using GalmeRel.Measurements;
using Priteza.WP.Commands;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Serialization;
using Priteza.WP.Shared.DataModel;

namespace Priteza.WP.ViewModel.Commands.Apertures
{
    class USetApertureWidthHeight : InteractionCommand
    {
        private Distance2 _widthHeight;

        public USetApertureWidthHeight(Distance2 widthHeight)
        {
            _widthHeight = widthHeight;
        }

        public USetApertureWidthHeight() { }

        public override void Run(UiCommandContext context)
        {
            var aperture = context.Framework.SelectionManager.GetSelection<Aperture>();

            if (aperture != null)
            {  
                var info = aperture.Position.Clone();
                // Scale.Z is the height, so the centre moves up by half the growth to keep the
                // bottom fixed. Old height 200 with centre 110 (bottom 10) and new height 240 give
                // addHeight 40, centre 130, bottom 130 − 120 = 10. A smaller height gives a
                // negative addHeight and lowers the centre the same way.
                var addHeight = _widthHeight.Y - info.Scale.Z;
                info.Location = new Distance3(aperture.Position.Location.XY(), aperture.Position.Location.Z + addHeight / 2);
                info.Scale = new Distance3(_widthHeight.X, aperture.Position.Scale.Y, _widthHeight.Y);

                var amrc = new ApertureMoveResizeCommand(context.Framework.Room, aperture, info);
                context.CommandsManager.DoAndCommit(amrc);
            }
            else
            {
                throw new InvalidOperationException("Aperture was not selected but was modified");
            }
        }

        protected override JObject SerializeData()
        {
            var result = new JObject();
            result.WriteLength2("wh", _widthHeight);
            return result;
        }

        protected override void Init(JObject dataObject)
        {
            _widthHeight = dataObject.ReadLength2("wh");
        }
    }
}
