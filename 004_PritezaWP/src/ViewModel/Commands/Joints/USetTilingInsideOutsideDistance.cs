/*
 * Sets both the inside and outside distance of the selected tiled surface region in one
 * SetTilingRegionInsideOutsideDistanceCommand. It commits through the framework's CommandsAcceptor
 * rather than context.CommandsManager. Init and SerializeData store the two values under "inside"
 * and "outside".
 */
using System;
using Newtonsoft.Json.Linq;
using GalmeRel.Measurements;
using Priteza.WP.Commands;
using Priteza.WP.Serialization;
using Priteza.WP.Shared.DataModel;

namespace Priteza.WP.ViewModel.Commands.Joints
{
    class USetTilingInsideOutsideDistance : InteractionCommand
    {
        private Distance _insideDistance;
        private Distance _outsideDistance;

        public USetTilingInsideOutsideDistance(Distance insideDistance, Distance outsideDistance)
        {
            _insideDistance = insideDistance;
            _outsideDistance = outsideDistance;
        }

        public USetTilingInsideOutsideDistance() { }

        public override void Run(UiCommandContext context)
        {
            // A null selection throws before any command is built. Both distances are passed on as
            // stored, with no range check here.
            var region = context.Framework.SelectionManager.GetSelection<TiledSurfaceRegion>();

            if (region == null)
            {
                throw new InvalidOperationException("Trying to set distance for a non-tiled region");
            }

            var command = new SetTilingRegionInsideOutsideDistanceCommand(region, _insideDistance, _outsideDistance);
            context.Framework.CommandsAcceptor.DoAndCommit(command);
        }

        protected override void Init(JObject dataObject)
        {
            _insideDistance = dataObject.ReadLength("inside");
            _outsideDistance = dataObject.ReadLength("outside");            
        }

        protected override JObject SerializeData()
        {
           var obj = new JObject();
            obj.WriteLength("inside", _insideDistance);
            obj.WriteLength("outside", _outsideDistance);
            return obj;
        }
    }
}
