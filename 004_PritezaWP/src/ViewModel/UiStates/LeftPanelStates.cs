/*
 * Holds the left panel's active tab; the setter returns early on an unchanged value, so
 * TabChangedEvent fires only on a real change.
 */
namespace Priteza.WP.ViewModel.UiStates {
	public class LeftPanelStates {
		private readonly UiProxy _owner;
		private UiState.Tab _activeTab;

		public LeftPanelStates(UiProxy owner) {
			this._owner = owner;
		}

		public UiState.Tab ActiveTab {
			get { return this._activeTab; }
			set {
				if (this._activeTab == value) {
					return;
				}
				this._activeTab = value;
				this._owner.WeakEvents.LeftPanel.TabChangedEvent.Raise(t => t(value));
			}
		}
	}
}
