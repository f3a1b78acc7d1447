/*
 * Sets the distance-to-start of an aperture's binding child and restores it on Undo. The old value
 * is captured during Do, so Undo must follow a Do. After each change, the binding parent's
 * data-model owner is invalidated through InvalidateObject.
 */
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Bindings;
using GalmeRel.Measurements;

namespace Priteza.WP.Commands
{
	public class SetApertureDistanceToStartCommand : CommandBase
	{
		private readonly Binding _binding;

		private readonly Distance _newDistance;

		private Distance _oldDistance;

		public SetApertureDistanceToStartCommand(Binding binding, Distance newDistance)
		{
			_newDistance = newDistance;
			_binding = binding;
		}

		public override void Do(CommandContext context)
		{
			// The cast throws InvalidCastException if the binding's child is not an
			// ApertureBindingChild.
			var apertureBinding = (ApertureBindingChild)_binding.Child;

			_oldDistance = apertureBinding.DistanceToStart;
			apertureBinding.DistanceToStart = _newDistance;
			context.UpdatesManager.InvalidateObject(_binding.Parent.DataModelParent);
		}

		public override void Undo(CommandContext context)
		{
			var apertureBinding = (ApertureBindingChild)_binding.Child;
			apertureBinding.DistanceToStart = _oldDistance;
			context.UpdatesManager.InvalidateObject(_binding.Parent.DataModelParent);
		}
	}
}
