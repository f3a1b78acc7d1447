/*
 * Holds the bottom strip's button states. Each setter stores the value and raises the matching
 * event on the owner's WeakEvents.BottomStrip, passing the new value, with no equality check. All
 * flags start false.
 */
namespace Priteza.WP.ViewModel.UiStates {
	public class BottomStripStates {
		private readonly UiProxy _owner;
		private bool _freePositionButtonVisible;
		private bool _freePositionEnabled;

		private bool _navigationViewState;
		private bool _panButtonState;
		private bool _rulerButtonState;

		public BottomStripStates(UiProxy owner) {
			this._owner = owner;
		}

		public bool PanButtonState {
			get { return this._panButtonState; }
			set {
				this._panButtonState = value;
				this._owner.WeakEvents.BottomStrip.PanButtonHeldStateChangedEvent.Raise(t => t(value));
			}
		}

		public bool RulerButtonState {
			get { return this._rulerButtonState; }
			set {
				this._rulerButtonState = value;
				this._owner.WeakEvents.BottomStrip.RulerButtonHeldStateChangedEvent.Raise(t => t(value));
			}
		}

		public bool NavigationViewState {
			get { return this._navigationViewState; }
			set {
				this._navigationViewState = value;
				this._owner.WeakEvents.BottomStrip.NavigationViewStateChangeEvent.Raise(t => t(value));
			}
		}

		/// <summary>
		/// Whether free positioning is enabled and whether its button is visible are separate flags
		/// with separate events.
		/// </summary>
		public bool FreePositionEnabled {
			get { return this._freePositionEnabled; }
			set {
				this._freePositionEnabled = value;
				this._owner.WeakEvents.BottomStrip.FreePositionEnabledStateChangeEvent.Raise(t => t(value));
			}
		}

		public bool FreePositionButtonVisible {
			get { return this._freePositionButtonVisible; }
			set {
				this._freePositionButtonVisible = value;
				this._owner.WeakEvents.BottomStrip.FreePositionButtonVisibilityChangeEvent.Raise(t => t(value));
			}
		}
	}
}
