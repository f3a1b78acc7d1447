/*
 * Keeps the wall tab's UI values and flags, and announces each change through the wall-tab weak
 * events reached via the owning UiProxy. Each setter stores the new value first and then raises
 * the matching event with that value, so a handler that reads the property back sees the update.
 * The two boolean input flags and the wall height skip both steps when the value is unchanged.
 * Every other setter raises its event even when the same value is set again. Initial field values
 * raise nothing, so a view must read the getters once to sync.
 */
using GalmeRel.Measurements;

namespace Priteza.WP.ViewModel.UiStates
{
    public class WallTabStates
    {
        /// <summary>
        /// Supplies the event hub. Every setter dereferences it on each call, so it must be
        /// non-null before any property is set.
        /// </summary>
        private readonly UiProxy _owner;

        private bool _wallDrawButtonChecked;

        private bool _wallDrawButtonEnabled = true;

        private Distance _wallHeight;

        private Distance _wallLength;

        private bool _wallLengthEnabled;

        /// <summary>
        /// Starts true without firing WallOrthogonalModeButtonHeldStateChangedEvent, so subscribers
        /// learn this initial state only from the getter or a later set.
        /// </summary>
        private bool _wallOrthogonalModeEnabled = true;

        private bool _wallOrthogonalModeButtonEnabled;

        private bool _closeRoomButtonEnabled;

        private Distance _wallThickness;

        private bool _wallThicknessEnabled;

        public WallTabStates(UiProxy owner)
        {
            _owner = owner;
        }

        public bool WallDrawButtonHeld
        {
            get
            {
                return _wallDrawButtonChecked;
            }

            set
            {
                // There is no change check here: setting false twice fires the held event twice.
                _wallDrawButtonChecked = value;

                _owner.WeakEvents.RightPanel.WallTab.WallDrawButtonHeldStateChangedEvent
                .Raise(t => t.Invoke(value));
            }
        }

        public Distance WallHeight
        {
            get
            {
                return _wallHeight;
            }

            set
            {
                // A value within Distance.NativeEpsilon of the stored height counts as equal. The
                // old value is kept and no event fires, so repeated near-identical edits stay
                // silent.
                if (_wallHeight.EpsilonEquals(value, Distance.NativeEpsilon))
                {
                    return;
                }

                _wallHeight = value;

                _owner.WeakEvents.RightPanel.WallTab.WallHeightChangedEvent.Raise(t => t.Invoke(value));
            }
        }

        public Distance WallLength
        {
            get
            {
                return _wallLength;
            }

            set
            {
                _wallLength = value;

                _owner.WeakEvents.RightPanel.WallTab.WallLengthChangedEvent.Raise(t => t.Invoke(value));
            }
        }

        public bool WallLengthInputEnabled
        {
            get
            {
                return _wallLengthEnabled;
            }

            set
            {
                // Only real transitions fire: true to false raises once, and setting false again
                // raises nothing.
                if (_wallLengthEnabled == value)
                {
                    return;
                }

                _wallLengthEnabled = value;

                _owner.WeakEvents.RightPanel.WallTab.WallLengthInputStateChangedEvent
                .Raise(t => t.Invoke(value));
            }
        }

        public bool WallOrthogonalModeEnabled
        {
            get
            {
                return _wallOrthogonalModeEnabled;
            }

            set
            {
                // Raises the held-state event, not WallOrthogonalModeButtonStateChangedEvent; that
                // one is raised by WallOrthogonalModeButtonEnabled.
                _wallOrthogonalModeEnabled = value;

                _owner.WeakEvents.RightPanel.WallTab.WallOrthogonalModeButtonHeldStateChangedEvent.Raise(t => t.Invoke(value));
            }
        }

        public Distance WallThickness
        {
            get
            {
                return _wallThickness;
            }

            set
            {
                // Raised on every set, including a repeat of the same value, unlike WallHeight.
                _wallThickness = value;

                _owner.WeakEvents.RightPanel.WallTab.WallThicknessChangedEvent.Raise(t => t.Invoke(value));
            }
        }

        public bool WallThicknessInputEnabled
        {
            get
            {
                return _wallThicknessEnabled;
            }

            set
            {
                if (_wallThicknessEnabled == value)
                {
                    return;
                }

                _wallThicknessEnabled = value;

                _owner.WeakEvents.RightPanel.WallTab.WallThicknessInputStateChangedEvent
                .Raise(t => t.Invoke(value));
            }
        }

        public bool WallOrthogonalModeButtonEnabled
        {
            get
            {
                return _wallOrthogonalModeButtonEnabled;
            }

            set
            {
                _wallOrthogonalModeButtonEnabled = value;

                _owner.WeakEvents.RightPanel.WallTab.WallOrthogonalModeButtonStateChangedEvent
                .Raise(t => t.Invoke(value));
            }
        }

        public bool CloseRoomButtonEnabled
        {
            get
            {
                return _closeRoomButtonEnabled;
            }

            set
            {
                _closeRoomButtonEnabled = value;

                _owner.WeakEvents.RightPanel.WallTab.CloseRoomButtonStateChangedEvent
                .Raise(t => t.Invoke(value));
            }
        }
    }
}
