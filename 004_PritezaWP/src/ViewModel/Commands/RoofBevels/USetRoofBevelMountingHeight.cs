/*
 * Sets the selected roof bevel's mounting height through SetRoofBevelMountingHeightCommand and
 * round-trips it through JSON under "roofBevelMountingHeight". The parameterless constructor
 * starts from zero, which Run raises to the 1 cm minimum.
 */
using System;
using GalmeRel.Measurements;
using Priteza.WP.Commands;
using Priteza.WP.Serialization;
using Priteza.WP.Shared.DataModel;
using Newtonsoft.Json.Linq;

namespace Priteza.WP.ViewModel.Commands.RoofBevels
{
    internal class USetRoofBevelMountingHeight : InteractionCommand
	{
		private Distance _height;

		public USetRoofBevelMountingHeight()
		{
            _height = Distance.Zero;
        }

        public USetRoofBevelMountingHeight(Distance height)
		{
			_height = height;
		}

        protected override JObject SerializeData()
		{
			var result = new JObject();
			result.WriteLength("roofBevelMountingHeight", _height);
			return result;
		}

		protected override void Init(JObject dataObject)
		{
			_height = dataObject.ReadLength("roofBevelMountingHeight");
		}

		public override void Run(UiCommandContext context)
		{
            // The upper limit follows the room's wall height less 1 cm, so 300 cm on a 250 cm wall
            // becomes 249 cm. The lower check runs second, so on walls under 2 cm the 1 cm minimum
            // wins.
            if (_height > (context.Framework.Room.WallHeight - Distance.FromCM(1)))
			{
				_height = context.Framework.Room.WallHeight - Distance.FromCM(1);
			}
			if (_height < Distance.FromCM(1))
			{
				_height = Distance.FromCM(1);
			}

			RoofBevel wall = context.Framework.SelectionManager.GetSelection<RoofBevel>();
            if (wall == null)
			{
                throw new InvalidOperationException("Trying to change parameter for an unselected roof bevel");
			}

            SetRoofBevelMountingHeightCommand command = new SetRoofBevelMountingHeightCommand(
                context.Framework.Room, wall, _height);
            context.CommandsManager.DoAndCommit(command);
        }
    }
}
