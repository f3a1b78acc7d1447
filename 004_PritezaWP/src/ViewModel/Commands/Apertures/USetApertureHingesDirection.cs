/*
 * Commits a SetApertureHingesDirection with the stored value for the selected aperture, and throws
 * when none is selected. The value round-trips through JSON as its enum name under "od".
 */
using System;
using Newtonsoft.Json.Linq;
using Priteza.WP.Commands;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Apertures;

namespace Priteza.WP.ViewModel.Commands.Apertures
{
    class USetApertureHingesDirection : InteractionCommand
    {
        private HingesDirections _directions;

        public USetApertureHingesDirection(HingesDirections direction)
        {
            _directions = direction;
        }

        public USetApertureHingesDirection() { }

        public override void Run(UiCommandContext context)
        {
            var aperture = context.Framework.SelectionManager.GetSelection<Aperture>();

            if (aperture != null)
            {
                var sadc = new SetApertureHingesDirection(aperture, _directions);
                context.CommandsManager.DoAndCommit(sadc);
            }
            else
            {
                throw new InvalidOperationException("Aperture was not selected but was modified");
            }
        }

        protected override void Init(JObject dataObject)
        {
            // Reads back the enum name written by SerializeData. A missing "od" key makes the
            // indexer return null, and the ToObject call then fails.
            _directions = dataObject["od"].ToObject<HingesDirections>();
        }

        protected override JObject SerializeData()
        {
            // ToString writes the enum member's name rather than its number, and that name is what
            // Init parses.
            return new JObject {["od"] = _directions.ToString()};
        }
    }
}
