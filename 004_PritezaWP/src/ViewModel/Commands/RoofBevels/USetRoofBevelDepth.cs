/*
 * Sets the selected roof bevel's depth through SetRoofBevelDepthCommand and round-trips it through
 * JSON under "roofBevelDepth". The parameterless constructor starts from 100 mm.
 */
using System;
using GalmeRel.Measurements;
using Priteza.WP.Commands;
using Priteza.WP.Serialization;
using Priteza.WP.Shared.DataModel;
using Newtonsoft.Json.Linq;

namespace Priteza.WP.ViewModel.Commands.RoofBevels
{
    internal class USetRoofBevelDepth : InteractionCommand
	{
		private Distance _depth;

		public USetRoofBevelDepth()
		{
            _depth = Distance.FromMM(100);
        }

        public USetRoofBevelDepth(Distance depth)
		{
			_depth = depth;
		}

        protected override JObject SerializeData()
		{
			var result = new JObject();
			result.WriteLength("roofBevelDepth", _depth);
			return result;
		}

		protected override void Init(JObject dataObject)
		{
			_depth = dataObject.ReadLength("roofBevelDepth");
		}

		public override void Run(UiCommandContext context)
		{
			// Depth is clamped to 1–1000 cm and the field keeps the clamped value, so 1500 cm
			// becomes 1000 cm and 5 mm becomes 1 cm. This happens before the selection check.
			if (_depth > Distance.FromCM(1000))
			{
				_depth = Distance.FromCM(1000);
			}
			if (_depth < Distance.FromCM(1))
			{
				_depth = Distance.FromCM(1);
			}

			RoofBevel wall = context.Framework.SelectionManager.GetSelection<RoofBevel>();
            if (wall == null)
			{
                throw new InvalidOperationException("Trying to change parameter for an unselected roof bevel");
			}

            SetRoofBevelDepthCommand command = new SetRoofBevelDepthCommand(
                context.Framework.Room, wall, _depth);
            context.CommandsManager.DoAndCommit(command);
        }
    }
}
