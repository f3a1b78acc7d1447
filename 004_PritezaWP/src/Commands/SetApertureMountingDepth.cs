/*
 * Sets an aperture's mounting depth, and Undo restores the previous one. The old depth is captured
 * inside Do, so Undo is valid only after a Do. The aperture is invalidated after each change.
 */
using Priteza.WP.Shared.DataModel;
using GalmeRel.Measurements;

namespace Priteza.WP.Commands
{
	internal class SetApertureMountingDepth : CommandBase
	{
		private Distance _depth;

		private Distance _oldDepth;

		private readonly Aperture _aperture;

		public SetApertureMountingDepth(Aperture aperture, Distance depth)
		{
			_aperture = aperture;
			_depth = depth;
		}

		public override void Do(CommandContext context)
		{
			_oldDepth = _aperture.MountingDepth;
			_aperture.MountingDepth = _depth;
			context.UpdatesManager.Aperture.NotifyInvalidated(_aperture);
		}

		public override void Undo(CommandContext context)
		{
			_aperture.MountingDepth = _oldDepth;
			context.UpdatesManager.Aperture.NotifyInvalidated(_aperture);
		}
	}
}
