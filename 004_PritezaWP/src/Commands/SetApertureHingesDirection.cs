/*
 * Sets an aperture's hinges direction, and Undo restores the previous one. The old value is read
 * inside Do, so a redo records whatever direction is current at that moment. The aperture is
 * invalidated after each change.
 */
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Apertures;

namespace Priteza.WP.Commands
{
	internal class SetApertureHingesDirection : CommandBase
	{
		private readonly Aperture _aperture;

		private readonly HingesDirections _newOpeningDirections;

		private HingesDirections _oldOpeningDirections;

		public SetApertureHingesDirection(Aperture aperture, HingesDirections newDirection)
		{
			_aperture = aperture;
			_newOpeningDirections = newDirection;
		}

		public override void Do(CommandContext context)
		{
			_oldOpeningDirections = _aperture.HingesDirection;
			_aperture.HingesDirection = _newOpeningDirections;
			context.UpdatesManager.Aperture.NotifyInvalidated(_aperture);
		}

		public override void Undo(CommandContext context)
		{
			_aperture.HingesDirection = _oldOpeningDirections;
			context.UpdatesManager.Aperture.NotifyInvalidated(_aperture);
		}
	}
}
