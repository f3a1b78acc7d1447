/*
 * Holds the Sani tab's input-enabled flags and the object position, size and rotation. Each value
 * is stored and then its event is raised on the owner's Sani-tab group. There are two separate
 * flags, one for all inputs and one for rotation alone. Setting one does not change the other, so
 * rotation can stay disabled while the rest are enabled. No setter checks for an unchanged value.
 */
using GalmeRel.Measurements;

namespace Priteza.WP.ViewModel.UiStates
{
    public class SaniTabStates
    {
        private readonly UiProxy _owner;

        private bool _allInputFieldsState;

        private bool _rotationInputFieldState;

        private Distance3 _saniObjectPosition;

        private Angle _saniObjectRotation;

        private Distance3 _saniObjectSize;

        public SaniTabStates(UiProxy owner)
        {
            // Only the owner is stored; the values keep their defaults and raise nothing until
            // assigned.
            _owner = owner;
        }

        public bool SaniInputFieldsState
        {
            get => _allInputFieldsState;
            set
            {
                _allInputFieldsState = value;
                _owner.WeakEvents.RightPanel.SaniTab.SaniAllInputsStateChangeEvent.Raise(t => t(value));
            }
        }

        public bool SaniObjectRotationInputFieldState
        {
            get => _rotationInputFieldState;
            set
            {
                _rotationInputFieldState = value;
                _owner.WeakEvents.RightPanel.SaniTab.SaniRotationInputStateChangeEvent.Raise(t => t(value));
            }
        }

        /// <summary>
        /// Position and size go to handlers unchecked, so zero or negative components pass through.
        /// </summary>
        public Distance3 SaniObjectPosition
        {
            get => _saniObjectPosition;
            set
            {
                _saniObjectPosition = value;
                _owner.WeakEvents.RightPanel.SaniTab.SaniObjectPositionChangeEvent.Raise(t => t(value));
            }
        }

        public Distance3 SaniObjectSize
        {
            get => _saniObjectSize;
            set
            {
                _saniObjectSize = value;
                _owner.WeakEvents.RightPanel.SaniTab.SaniObjectSizeChangeEvent.Raise(t => t(value));
            }
        }

        public Angle SaniObjectRotation
        {
            get => _saniObjectRotation;
            set
            {
                _saniObjectRotation = value;
                _owner.WeakEvents.RightPanel.SaniTab.SaniObjectRotationChangeEvent.Raise(t => t(value));
            }
        }
    }
}
