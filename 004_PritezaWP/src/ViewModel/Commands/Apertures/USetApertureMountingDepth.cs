/*
 * Commits a SetApertureMountingDepth for the selected aperture, then mirrors the same depth into
 * the right panel's aperture tab. It throws if no aperture is selected. Init and SerializeData
 * keep the depth under "depth".
 */
using System;
using Newtonsoft.Json.Linq;
using GalmeRel.Measurements;
using Priteza.WP.Commands;
using Priteza.WP.Serialization;
using Priteza.WP.Shared.DataModel;

namespace Priteza.WP.ViewModel.Commands.Apertures
{
    class USetApertureMountingDepth : InteractionCommand
    {
        private Distance _depth;

        public USetApertureMountingDepth(Distance depth)
        {
            _depth = depth;
        }

        public USetApertureMountingDepth() { }

        public override void Run(UiCommandContext context)
        {
            var aperture = context.Framework.SelectionManager.GetSelection<Aperture>();

            if (aperture != null)
            {
                var sadc = new SetApertureMountingDepth(aperture, _depth);
                context.CommandsManager.DoAndCommit(sadc);
                // Set after the commit so that the panel field matches the depth just applied to
                // the model.
                context.UiState.RightPanel.ApertureTab.ApertureMountingDepth = _depth;
            }
            else
            {
                throw new InvalidOperationException("Aperture was not selected but was modified");
            }
        }

        protected override void Init(JObject dataObject)
        {
            _depth = dataObject.ReadLength("depth");
        }

        protected override JObject SerializeData()
        {
            var result = new JObject();
            result.WriteLength("depth", _depth);
            return result;
        }
    }
}
