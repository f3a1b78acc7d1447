/*
 * Run clamps a requested aperture distance against the parent wall and commits a
 * SetApertureDistanceToStartCommand on the barrier the selected aperture is bound to.
 * SerializeData and Init keep the distance under the key "dist".
 */
using System;
using Newtonsoft.Json.Linq;
using GalmeRel.Measurements;
using Priteza.WP.Commands;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Serialization;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Helpers;

namespace Priteza.WP.ViewModel.Commands.Apertures
{
    class USetApertureDistance : InteractionCommand
    {
        /// <summary>
        /// Set by the constructor or Init. Run may lower it in place, so a later SerializeData
        /// writes the clamped value.
        /// </summary>
        private Distance _distance;
        public USetApertureDistance() { }

        public USetApertureDistance(Distance distance)
        {
            _distance = distance;
        }

        public override void Run(UiCommandContext context)
        {
            var aperture = context.Framework.SelectionManager.GetSelection<Aperture>();

            // The barrier from TryGetParentBinding is both the commit target and the route to the
            // wall. A missing selection or a failed binding throws.
            if (aperture != null && aperture.TryGetParentBinding(context.Framework.Room, out var barrier))
            {
                var parentWall = barrier.Parent.DataModelParent as Wall;
                if (parentWall != null)
                {
                    // The clamp is upper only. With a wall length of 400 and an aperture X scale
                    // of 90 the limit is 310, so 350 becomes 310 while 120 passes unchanged. If
                    // the barrier's parent is not a Wall, no clamp applies.
                    var maxWallDistance = parentWall.Length() - aperture.Position.Scale.X;

                    if (_distance > maxWallDistance)
                        _distance = maxWallDistance;
                }

                var stc = new SetApertureDistanceToStartCommand(barrier, _distance);
                context.CommandsManager.DoAndCommit(stc);
            }
            else
            {
                throw new InvalidOperationException("Aperture was not selected or incorrectly bound!");
            }
        }

        protected override JObject SerializeData()
        {
            var result = new JObject();
            result.WriteLength("dist", _distance);
            return result;
        }

        protected override void Init(JObject dataObject)
        {
            _distance = dataObject.ReadLength("dist");
        }
    }
}
