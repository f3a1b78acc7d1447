/*
 * Holds miscellaneous UI state and turns changes and show/hide requests into events on the owner's
 * weak-event groups. Of the properties, only MainUiVisible raises an event. The grid, snapping,
 * environment and help-tip flags and the last-selected fields are stored silently, so they must be
 * read when needed. The Save, Open and help-tip methods keep no state and only forward their
 * arguments.
 */
using Priteza.WP.Shared;
using Priteza.WP.Shared.DataModel;

namespace Priteza.WP.ViewModel.UiStates
{
    public class MiscStates
    {
        private bool _mainUiVisible;
        private readonly UiProxy _owner;

        /// <summary>
        /// Starts as the settings' default environment name until a caller assigns another;
        /// assignment does no validation.
        /// </summary>
        private string _activeEnvironment = Settings.DefaultEnvironmentIdentificationName;
        private bool _showGrid                   = true;
        private bool _showHelpTips               = true;
        private bool _snappingState              = true;

        public MiscStates(UiProxy owner)
        {
            // Every event-raising member dereferences the owner, so a null owner shows up as an
            // exception only on the first setter or method call, not here.
            _owner = owner;
        }

        public bool MainUiVisible
        {
            get => _mainUiVisible;
            set
            {
                // The value is stored before raising, so a handler that reads MainUiVisible sees
                // the new value. The event fires on every set, even when the value is unchanged.
                _mainUiVisible = value;
                _owner.WeakEvents.Misc.MainUiVisibilityChangedEvent.Raise(t => t(value));
            }
        }

        public bool GridState
        {
            get => _showGrid;
            set => _showGrid = value;
        }
        
        public bool SnappingState
        {
            get => _snappingState;
            set => _snappingState = value;
        }

        public string Active3DEnvironment
        {
            get => _activeEnvironment;
            set => _activeEnvironment = value;
        }

        public bool ShowHelpTips
        {
            get => _showHelpTips;
            set => _showHelpTips = value;
        }

        /// <summary>
        /// These are plain public fields: assigning them raises no event, and null is accepted.
        /// </summary>
        public Aperture LastSelectedAperture;
        public RoofBevel LastSelectedRoofBevel;
        public Mural LastSelectedMural;
        public SurfaceRegion LastSelectedRegion;
        public RoomObject LastSelectedRoomObject;
        public Wall LastSelectedWall;

        public void ShowSaveUI(SaveRoomUICallbacks parameters)
        {
            _owner.WeakEvents.SaveUI.ShowSaveUIEvent.Raise(t => t(parameters));
        }

        public void ShowOpenUI(OpenRoomUICallbacks parameters)
        {
            _owner.WeakEvents.SaveUI.ShowOpenUIEvent.Raise(t => t(parameters));
        }

        public void HideSaveUI()
        {
            _owner.WeakEvents.SaveUI.HideSaveUIEvent.Raise(t => t());
        }

        public void HideOpenUI()
        {
            _owner.WeakEvents.SaveUI.HideOpenUIEvent.Raise(t => t());
        }

        public void SaveData(byte[] data, ITexture preview)
        {
            // Arrays are reference types, so handlers get the caller's array rather than a copy,
            // and later changes by the caller are visible to them.
            _owner.WeakEvents.SaveUI.SaveDataToFileEvent.Raise(t => t(data, preview));
        }

        public void ShowHelpTip(string localizationKey)
        {
            _owner.WeakEvents.Misc.ShowHelpTip.Raise(t => t(localizationKey));
        }

        public void HideHelpTip()
        {
            _owner.WeakEvents.Misc.HideHelpTip.Raise(t => t());
        }
    }
}
