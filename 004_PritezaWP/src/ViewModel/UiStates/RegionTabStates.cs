/*
 * Tracks the region tab's button and input states and its height, width and area values. Each
 * setter stores its value and then raises its own event on the owner's region-tab group. The held
 * flags and the enabled flags for the two draw buttons are separate fields with separate events,
 * so setting one never changes another. No setter checks for an unchanged value, so a repeated
 * assignment raises again. LastPlacedRegion is a plain field and raises no event.
 */
using Priteza.WP.Shared.DataModel;
using GalmeRel.Measurements;

namespace Priteza.WP.ViewModel.UiStates
{
    public class RegionTabStates
    {
        private bool _areaInputEnabled;
        private bool _drawRectangularRegionButtonEnabled;
        private bool _drawEllipseRegionButtonEnabled;
        private bool _drawRectangularRegionButtonHeld;
        private bool _drawEllipseRegionButtonHeld;
        private bool _heightInputEnabled;
        private bool _widthInputEnabled;
        private bool _regionOperationsButtonsEnabled;

        private Distance _heightValue;
        private Distance _widthValue;
        private Distance _areaValue;

        private readonly UiProxy _owner;

        /// <summary>
        /// Only the owner is stored here. All flags start false and no event is raised for these
        /// initial values, so views must read the getters to learn the first state.
        /// </summary>
        public RegionTabStates(UiProxy owner)
        {
            _owner = owner;
        }
        /// <summary>
        /// A plain public field that other code writes and reads directly; assigning it notifies
        /// nothing, and null is accepted.
        /// </summary>
        public SurfaceRegion LastPlacedRegion;

        /// <summary>
        /// Setting this does not clear DrawEllipseRegionButtonHeld, so both can read true at once
        /// unless callers reset one of them.
        /// </summary>
        public bool DrawRectangularRegionButtonHeld
        {
            get => _drawRectangularRegionButtonHeld;
            set
            {
                _drawRectangularRegionButtonHeld = value;
                _owner.WeakEvents.RightPanel.RegionTab.DrawRectangularRegionButtonHeldStateChangedEvent.Raise(t => t(value));
            }
        }

        public bool DrawEllipseRegionButtonHeld
        {
            get => _drawEllipseRegionButtonHeld;
            set
            {
                _drawEllipseRegionButtonHeld = value;
                _owner.WeakEvents.RightPanel.RegionTab.DrawEllipseRegionButtonHeldStateChangedEvent.Raise(t => t(value));
            }
        }

        public bool DrawRectangularRegionButtonEnabled
        {
            get => _drawRectangularRegionButtonEnabled;
            set
            {
                _drawRectangularRegionButtonEnabled = value;
                _owner.WeakEvents.RightPanel.RegionTab.DrawRectangularRegionButtonStateChangedEvent.Raise(t => t(value));
            }
        }

        public bool DrawEllipseRegionButtonEnabled
        {
            get => _drawEllipseRegionButtonEnabled;
            set
            {
                _drawEllipseRegionButtonEnabled = value;
                _owner.WeakEvents.RightPanel.RegionTab.DrawEllipseRegionButtonStateChangedEvent.Raise(t => t(value));
            }
        }

        public bool WidthInputEnabled
        {
            get => _widthInputEnabled;
            set
            {
                _widthInputEnabled = value;
                _owner.WeakEvents.RightPanel.RegionTab.WidthInputStateChangedEvent.Raise(t => t(value));
            }
        }

        public bool RegionOperationsButtonsEnabled
        {
            get => _regionOperationsButtonsEnabled;
            set
            {
                _regionOperationsButtonsEnabled = value;
                _owner.WeakEvents.RightPanel.RegionTab.RegionOperationsButtonsStateChangedEvent.Raise(t => t(value));
            }
        }

        public bool AreaInputEnabled
        {
            get => _areaInputEnabled;
            set
            {
                _areaInputEnabled = value;
                _owner.WeakEvents.RightPanel.RegionTab.AreaInputStateChangedEvent.Raise(t => t(value));
            }
        }

        public bool HeightInputEnabled
        {
            get => _heightInputEnabled;
            set
            {
                _heightInputEnabled = value;
                _owner.WeakEvents.RightPanel.RegionTab.HeightInputStateChangedEvent.Raise(t => t(value));
            }
        }

        /// <summary>
        /// Height, width and area are independent. Setting width or height does not recompute area,
        /// so a caller who needs area to match must also assign AreaValue.
        /// </summary>
        public Distance HeightValue
        {
            get => _heightValue;
            set
            {
                _heightValue = value;
                _owner.WeakEvents.RightPanel.RegionTab.HeightInputValueChangedEvent.Raise(t => t(value));
            }
        }

        public Distance WidthValue
        {
            get => _widthValue;
            set
            {
                _widthValue = value;
                _owner.WeakEvents.RightPanel.RegionTab.WidthInputValueChangedEvent.Raise(t => t(value));
            }
        }

        public Distance AreaValue
        {
            get => _areaValue;
            set
            {
                _areaValue = value;
                _owner.WeakEvents.RightPanel.RegionTab.AreaInputValueChangedEvent.Raise(t => t(value));
            }
        }
    }
}
