/*
 * Holds the mural tab's position, rotation and scale values and the enabled state of their inputs.
 * Each assignment raises the matching event on the owner's mural-tab group. Every setter stores
 * first and then raises, so a handler that reads the property sees the new value. No setter
 * compares with the old value, so assigning the same value again raises the event again.
 */
using GalmeRel.Measurements;

namespace Priteza.WP.ViewModel.UiStates
{
    public class MuralTabStates
    {
        private readonly UiProxy _owner;
        
        private Distance3 _muralPosition;
        /// <summary>
        /// The position is forwarded exactly as given, with no range check.
        /// </summary>
        public Distance3 MuralPosition
        {
            get => _muralPosition;
            set
            {
                _muralPosition = value;
                _owner.WeakEvents.RightPanel.MuralTab.MuralPositionChangeEvent.Raise(t => t(value));
            }
        }

        private bool _muralPositionXInputEnabled;
        public bool MuralPositionInputEnabled
        {
            get => _muralPositionXInputEnabled;
            set
            {
                _muralPositionXInputEnabled = value;
                _owner.WeakEvents.RightPanel.MuralTab.MuralPositionInputStateChangedEvent.Raise(t => t(value));
            }
        }

        private Angle _muralRotation;
        public Angle MuralRotation
        {
            get => _muralRotation;
            set
            {
                _muralRotation = value;
                _owner.WeakEvents.RightPanel.MuralTab.MuralRotationChangeEvent.Raise(t => t(value));
            }
        }

        private bool _muralRotationInputEnabled;
        public bool MuralRotationInputEnabled
        {
            get => _muralRotationInputEnabled;
            set
            {
                _muralRotationInputEnabled = value;
                _owner.WeakEvents.RightPanel.MuralTab.MuralRotationInputStateChangedEvent.Raise(t => t(value));
            }
        }

        /// <summary>
        /// The scale is forwarded unchecked as well, so a zero or negative scale reaches handlers
        /// unchanged.
        /// </summary>
        private Distance3 _muralScale;
        public Distance3 MuralScale
        {
            get => _muralScale;
            set
            {
                _muralScale = value;
                _owner.WeakEvents.RightPanel.MuralTab.MuralScaleChangeEvent.Raise(t => t(value));
            }
        }

        private bool _muralScaleXInputEnabled;
        public bool MuralScaleInputEnabled
        {
            get => _muralScaleXInputEnabled;
            set
            {
                _muralScaleXInputEnabled = value;
                _owner.WeakEvents.RightPanel.MuralTab.MuralScaleInputStateChangedEvent.Raise(t => t(value));
            }
        }
        
        /// <summary>
        /// The constructor only stores the owner. Until a setter runs, the backing fields hold
        /// their default values, and no event is raised for them.
        /// </summary>
        public MuralTabStates(UiProxy owner)
        {
            _owner = owner;
        }
    }
}
