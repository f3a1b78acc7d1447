/*
 * Centres the selected aperture on the wall it is bound to by setting its distance from the wall
 * start. An aperture that is unbound, bound without an ApertureBindingChild, or bound to anything
 * but a Wall raises an exception instead.
 */
using System;
using GalmeRel.Measurements;
using Priteza.WP.Commands;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Bindings;
using Priteza.WP.Shared.DataModel.Helpers;

namespace Priteza.WP.ViewModel.Commands.RightPanel.Shared
{
	internal class UCenterSelectedApertureCommand : InteractionCommand
	{
		public override void Run(UiCommandContext context)
		{
			Aperture selectedAperture = context.Framework.SelectionManager.GetSelection<Aperture>();
			if (selectedAperture == null)
			{
				throw new InvalidOperationException("No aperture selected");
			}

			if (selectedAperture.TryGetParentBinding(context.Framework.Room, out Binding binding))
			{
				var apertureBinding = binding.Child as ApertureBindingChild;
				if (apertureBinding == null)
				{
					throw new InvalidOperationException("Aperture is not bound using ApertureBindingChild");
				}

				Wall wall = binding.Parent.DataModelParent as Wall;
				if (wall != null)
				{
					// This is half the wall length minus half the aperture width: a 4000 mm wall
					// and a 1000 mm aperture give 1500, so the aperture spans 1500 to 2500.
					Distance distanceToWallCenter = (wall.Length() / 2.0f) - (apertureBinding.Item.Position.Scale.X / 2.0f);

					var command = new SetApertureDistanceToStartCommand(binding, distanceToWallCenter);
					context.CommandsManager.DoAndCommit(command);
				}
				else
				{
					throw new NotImplementedException("This parent is not supported!");
				}
			}
			else
			{
				throw new InvalidOperationException("Aperture is not bound!");
			}
		}
	}
}
