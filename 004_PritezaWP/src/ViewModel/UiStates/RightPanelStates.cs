/*
 * Groups the right panel's per-tab state objects and holds panel-wide state: the active tab,
 * button enables, and copy/paste availability. Every tab object is built in the constructor with
 * the same owner, so all of them raise through one shared set of weak events. ActiveTabPage,
 * CanCopy and CanPaste skip the event when the value is unchanged. The center-selection and delete
 * flags raise on every set and report through the Misc event group, not the right-panel one.
 */
using Priteza.WP.Shared;
using Priteza.WP.Shared.DataModel;

namespace Priteza.WP.ViewModel.UiStates
{
    public class RightPanelStates
    {
        private readonly UiProxy _owner;

        /// <summary>
        /// These readonly references are set once in the constructor; the tab objects themselves
        /// stay mutable through their properties.
        /// </summary>
        public readonly ApertureTabStates ApertureTab;
        public readonly JointTabStates JointTab;
        public readonly MaterialTabStates MaterialTab;
        public readonly MuralTabStates MuralTab;
        public readonly RegionTabStates RegionTab;
        public readonly SaniTabStates SaniTab;
        public readonly TileTabStates TileTab;
        public readonly WallTabStates WallTab;
        public readonly RoofBevelTabStates RoofBevelTab;

        private UiState.TabPage _activeTabPage;
        private bool _centerSelectionButtonEnabled;
        private bool _deleteButtonEnabled;
        private bool _canCopy;
        private bool _canPaste;

        public RightPanelStates(UiProxy owner)
        {
            _owner = owner;

            RoofBevelTab = new RoofBevelTabStates(owner);
            ApertureTab = new ApertureTabStates(owner);
            MuralTab = new MuralTabStates(owner);
            SaniTab = new SaniTabStates(owner);
            WallTab = new WallTabStates(owner);
            RegionTab = new RegionTabStates(owner);
            TileTab = new TileTabStates(owner);
            JointTab = new JointTabStates(owner);
            MaterialTab = new MaterialTabStates(owner);
        }

        public UiState.TabPage ActiveTabPage
        {
            get => _activeTabPage;
            set
            {
                // Assigning the current page returns before the event. For example, setting the
                // page that is already active raises nothing, while switching to another page
                // raises once with the new page.
                if (_activeTabPage == value) return;
                _activeTabPage = value;
                _owner.WeakEvents.RightPanel.TabPageChangedEvent.Raise(t => t(value));
            }
        }

        public bool CenterSelectionButtonEnabled
        {
            get => _centerSelectionButtonEnabled;
            set
            {
                _centerSelectionButtonEnabled = value;
                _owner.WeakEvents.Misc.CenterSelectedObjectButtonStateChanged.Raise(t => t(value));
            }
        }

        public bool DeleteButtonEnabled
        {
            get => _deleteButtonEnabled;
            set
            {
                _deleteButtonEnabled = value;
                _owner.WeakEvents.Misc.DeleteButtonStateChangedEvent.Raise(t => t(value));
            }
        }

        public void ShowObjectPreview(ITexture texture)
        {
            // Nothing is stored: the texture or metadata reaches only the current handlers and
            // cannot be queried later from this object.
            _owner.WeakEvents.RightPanel.ShowSelectedObjectPreviewEvent.Raise(t => t(texture));
        }

        public void ShowSelectedObjectInfo(IPreviewableMetadata data)
        {
            _owner.WeakEvents.RightPanel.ShowSelectedObjectInfoEvent.Raise(t => t(data));
        }

        public void ClearSelectedObjectInfo()
        {
            _owner.WeakEvents.RightPanel.ClearSelectedObjectInfoEvent.Raise(t => t());
        }

        public bool CanCopy
        {
            get => _canCopy;
            set
            {
                // This uses the same guard as ActiveTabPage: false to false raises nothing, and
                // false to true raises once with true.
                if (_canCopy == value) return;
                _canCopy = value;
                _owner.WeakEvents.RightPanel.CopyButtonStateChangedEvent.Raise(t => t(value));
            }
        }

        public bool CanPaste
        {
            get => _canPaste;
            set
            {
                if (_canPaste == value) return;
                _canPaste = value;
                _owner.WeakEvents.RightPanel.PasteButtonStateChangedEvent.Raise(t => t(value));
            }
        }
    }
}
