/*
 * Maps wall-tab input onto wall commands that the owning UiProxy runs and logs through RunAndLog.
 * The input covers button clicks and edits of wall height, length and thickness. Each call creates
 * a new command, and the three Distance handlers put the edited value into it.
 */
using GalmeRel.Measurements;
using Priteza.WP.ViewModel.Commands.Walls;

namespace Priteza.WP.ViewModel.Actions
{
    public class WallTabActions
    {
        private readonly UiCommandContext _context;
        private readonly UiProxy _owner;

        public WallTabActions(UiProxy owner, UiCommandContext context)
        {
            _owner = owner;
            _context = context;
        }

        public void OnButtonDrawWallsClick()
        {
            _owner.RunAndLog(new UDrawWallButtonClick());
        }

        public void OnButtonOrthoModeClick()
        {
            _owner.RunAndLog(new UButtonOrthoModeClick());
        }

        /// <summary>
        /// Each change of a measurement field becomes its own logged command carrying the new
        /// Distance.
        /// </summary>
        public void WallHeightChanged(Distance height)
        {
            _owner.RunAndLog(new USetWallHeight(height));
        }

        public void WallLengthChanged(Distance length)
        {
            _owner.RunAndLog(new USetWallLength(length));
        }

        public void WallThicknessChanged(Distance thickness)
        {
            _owner.RunAndLog(new USetWallThickness(thickness));
        }

        public void OnCloseRoomButtonClick()
        {
            _owner.RunAndLog(new UCloseRoom());
        }

        public void OnWallInputSelected()
        {
            _owner.RunAndLog(new UEnableWallLengthInput());
        }
    }
}
