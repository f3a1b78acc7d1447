/*
 * Holds the roof-bevel tab's input-enabled flag and its depth, mounting height and angle. Each
 * assignment stores the value and then raises the matching roof-bevel event. One flag covers all
 * inputs, and no setter skips an unchanged value.
 */
using GalmeRel.Measurements;

namespace Priteza.WP.ViewModel.UiStates
{
    public class RoofBevelTabStates
    {
        private readonly UiProxy _owner;

        private bool _allInputFiledState;

        private Angle _angle;

        private Distance _depth;

        private Distance _mountingHeight;

        public RoofBevelTabStates(UiProxy owner)
        {
            // Only the owner is stored; the values keep their defaults and raise nothing until
            // first assigned.
            _owner = owner;
        }

        public bool RoofBevelInputFieldsState
        {
            get => _allInputFiledState;
            set
            {
                _allInputFiledState = value;
                _owner.WeakEvents.RightPanel.RoofBevelTab.RoofBevelInputStateChangedEvent.Raise(t => t(value));
            }
        }

        /// <summary>
        /// Depth and mounting height are forwarded unchecked, so zero or negative distances reach
        /// handlers as given.
        /// </summary>
        public Distance RoofBevelDepth
        {
            get => _depth;
            set
            {
                _depth = value;
                _owner.WeakEvents.RightPanel.RoofBevelTab.RoofBevelDepthChangedEvent.Raise(t => t(value));
            }
        }

        public Distance RoofBevelMountingheight
        {
            get => _mountingHeight;
            set
            {
                _mountingHeight = value;
                _owner.WeakEvents.RightPanel.RoofBevelTab.RoofBevelMountingHeightChangedEvent.Raise(t => t(value));
            }
        }

        public Angle RoofBevelAngle
        {
            get => _angle;
            set
            {
                _angle = value;
                _owner.WeakEvents.RightPanel.RoofBevelTab.RoofBevelAngleChangedEvent.Raise(t => t(value));
            }
        }
    }
}
