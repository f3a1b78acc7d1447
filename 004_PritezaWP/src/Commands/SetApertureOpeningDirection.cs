/*
 * Sets an aperture's opening direction, and Undo restores the previous one. The old value is read
 * inside Do, so a redo records whatever direction is current at that moment. The aperture is
 * invalidated after each change.
 */
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Apertures;

namespace Priteza.WP.Commands
{
	public class SetApertureOpeningDirection : CommandBase
	{
		private readonly Aperture _aperture;

		private readonly OpeningDirections _newOpeningDirections;

		private OpeningDirections _oldOpeningDirections;

		public SetApertureOpeningDirection(Aperture aperture, OpeningDirections newDirection)
		{
			_aperture = aperture;
			_newOpeningDirections = newDirection;
		}

		public override void Do(CommandContext context)
		{
			_oldOpeningDirections = _aperture.OpeningDirection;
			_aperture.OpeningDirection = _newOpeningDirections;
			context.UpdatesManager.Aperture.NotifyInvalidated(_aperture);
		}

		public override void Undo(CommandContext context)
		{
			_aperture.OpeningDirection = _oldOpeningDirections;
			context.UpdatesManager.Aperture.NotifyInvalidated(_aperture);
		}
	}
}
