/*
 * Sets the selected roof bevel's angle through SetRoofBevelAngleCommand after clamping it, and
 * round-trips the angle through JSON under "roofBevelAngle".
 */
using System;
using GalmeRel.Measurements;
using Priteza.WP.Commands;
using Priteza.WP.Serialization;
using Priteza.WP.Shared.DataModel;
using Newtonsoft.Json.Linq;

namespace Priteza.WP.ViewModel.Commands.RoofBevels
{
    internal class USetRoofBevelAngle : InteractionCommand
	{
		private Angle _angle;

		public USetRoofBevelAngle()
		{
		}

        public USetRoofBevelAngle(Angle angle)
		{
			_angle = angle;
		}

        protected override JObject SerializeData()
		{
			var result = new JObject();
			result.WriteAngle("roofBevelAngle", _angle);
			return result;
		}

		protected override void Init(JObject dataObject)
		{
			_angle = dataObject.ReadAngle("roofBevelAngle");
		}

		public override void Run(UiCommandContext context)
		{
			// The clamp to 10–70 degrees overwrites the field, so 85 becomes 70 and 5 becomes 10.
			// It runs before the selection check, so the stored value changes even when Run then
			// throws.
			if (_angle > Angle.FromDegrees(70))
			{
				_angle = Angle.FromDegrees(70); ;
			}
			if (_angle < Angle.FromDegrees(10))
			{
				_angle = Angle.FromDegrees(10);
			}

			RoofBevel bevel = context.Framework.SelectionManager.GetSelection<RoofBevel>();
            if (bevel == null)
			{
                throw new InvalidOperationException("Trying to change parameter for an unselected roof bevel");
			}

            SetRoofBevelAngleCommand command = new SetRoofBevelAngleCommand(
                context.Framework.Room, bevel, _angle);
            context.CommandsManager.DoAndCommit(command);
        }
    }
}
