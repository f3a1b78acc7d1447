/*
 * Commits a SetApertureOpeningDirection with the stored OpeningDirections value for the selected
 * aperture, and throws when none is selected. The value is saved as its enum name under "od" and
 * parsed back by Init.
 */
using System;
using Newtonsoft.Json.Linq;
using Priteza.WP.Commands;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Apertures;

namespace Priteza.WP.ViewModel.Commands.Apertures
{
    class USetApertureOpeningDirection : InteractionCommand
    {
        private OpeningDirections _directions;

        public USetApertureOpeningDirection(OpeningDirections direction)
        {
            _directions = direction;
        }

        public USetApertureOpeningDirection() { }

        public override void Run(UiCommandContext context)
        {
            var aperture = context.Framework.SelectionManager.GetSelection<Aperture>();

            if (aperture != null)
            {
                var saodc = new SetApertureOpeningDirection(aperture, _directions);
                context.CommandsManager.DoAndCommit(saodc);
            }
            else
            {
                throw new InvalidOperationException("Aperture was not selected but was modified");
            }
        }

        protected override void Init(JObject dataObject)
        {
            // ToObject turns the stored name back into the enum. An absent "od" key yields a null
            // token here and the call fails.
            _directions = dataObject["od"].ToObject<OpeningDirections>();
        }

        protected override JObject SerializeData()
        {
            return new JObject {["od"] = _directions.ToString()};
        }
    }
}
