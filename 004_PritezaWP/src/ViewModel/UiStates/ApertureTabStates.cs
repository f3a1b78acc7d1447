/*
 * Holds the aperture tab's input values and the enabled flags of their inputs in the right panel.
 * Each setter stores the value and then raises its own event on the owner's
 * WeakEvents.RightPanel.ApertureTab, passing the new value. The setters make no equality check, so
 * setting the current value raises the event again. Until the first set, every value is the
 * default of its type.
 */
namespace Priteza.WP.ViewModel.UiStates {
	using GalmeRel.Measurements;
	using Priteza.WP.Shared.DataModel.Apertures;

	public class ApertureTabStates {
		private readonly UiProxy _owner;
		private Distance _apertureDistance;
		private bool _apertureDistanceInputEnabled;
		private OpeningDirections _apertureOpeningDirection;
		private HingesDirections _apertureHingesDirection;
		private bool _apertureOpeningDirectionInputEnabled;
		private bool _apertureHingesDirectionInputEnabled;
		private Distance _apertureMountingDepth;
		private bool _apertureMountingDepthInputEnabled;
		private Distance _apertureMountingHeight;
		private bool _apertureMountingHeightInputEnabled;
		private Distance2 _apertureWidthHeight;
		private bool _apertureWidthHeightInputEnabled;

		public ApertureTabStates(UiProxy owner) {
			this._owner = owner;
		}

		/// <summary>
		/// A value and its input's enabled flag are separate properties with separate events, so
		/// disabling an input does not clear or announce its value.
		/// </summary>
		public Distance ApertureDistance {
			get { return this._apertureDistance; }
			set {
				this._apertureDistance = value;
				this._owner.WeakEvents.RightPanel.ApertureTab.ApertureDistanceChangeEvent.Raise(t => t(value));
			}
		}

		public bool ApertureDistanceInputEnabled {
			get { return this._apertureDistanceInputEnabled; }
			set {
				this._apertureDistanceInputEnabled = value;
				this._owner.WeakEvents.RightPanel.ApertureTab.ApertureDistanceInputStateChangeEvent.Raise(t => t(value));
			}
		}

		/// <summary>
		/// The opening direction and the hinge direction are set and announced independently;
		/// neither setter changes the other.
		/// </summary>
		public OpeningDirections ApertureOpeningDirection {
			get { return this._apertureOpeningDirection; }
			set {
				this._apertureOpeningDirection = value;
				this._owner.WeakEvents.RightPanel.ApertureTab.ApertureOpeningDirectionChangeEvent.Raise(t => t(value));
			}
		}

		public HingesDirections ApertureHingesDirection {
			get { return this._apertureHingesDirection; }
			set {
				this._apertureHingesDirection = value;
				this._owner.WeakEvents.RightPanel.ApertureTab.ApertureHingesDirectionChangeEvent.Raise(t => t(value));
			}
		}

		public bool ApertureOpeningDirectionInputEnabled {
			get { return this._apertureOpeningDirectionInputEnabled; }
			set {
				this._apertureOpeningDirectionInputEnabled = value;
				this._owner.WeakEvents.RightPanel.ApertureTab.ApertureOpeningDirectionInputStateChangeEvent.Raise(t => t(value));
			}
		}

		public bool ApertureHingesDirectionInputEnabled {
			get { return this._apertureHingesDirectionInputEnabled; }
			set {
				this._apertureHingesDirectionInputEnabled = value;
				this._owner.WeakEvents.RightPanel.ApertureTab.ApertureHingesDirectionInputStateChangeEvent.Raise(t => t(value));
			}
		}

		/// <summary>
		/// The event names read MountinHeight; they are used as they stand.
		/// </summary>
		public Distance ApertureMountingHeight {
			get { return this._apertureMountingHeight; }
			set {
				this._apertureMountingHeight = value;
				this._owner.WeakEvents.RightPanel.ApertureTab.ApertureMountinHeightChangeEvent.Raise(t => t(value));
			}
		}

		public bool ApertureMountingHeightInputEnabled {
			get { return this._apertureMountingHeightInputEnabled; }
			set {
				this._apertureMountingHeightInputEnabled = value;
				this._owner.WeakEvents.RightPanel.ApertureTab.ApertureMountinHeightInputStateChangeEvent.Raise(t => t(value));
			}
		}

		/// <summary>
		/// Width and height share one Distance2, so one event carries both and a change to either
		/// re-raises both.
		/// </summary>
		public Distance2 ApertureWidthHeight {
			get { return this._apertureWidthHeight; }
			set {
				this._apertureWidthHeight = value;
				this._owner.WeakEvents.RightPanel.ApertureTab.ApertureWidthHeightChangeEvent.Raise(t => t(value));
			}
		}

		public bool ApertureWidthHeightInputEnabled {
			get { return this._apertureWidthHeightInputEnabled; }
			set {
				this._apertureWidthHeightInputEnabled = value;
				this._owner.WeakEvents.RightPanel.ApertureTab.ApertureWidthHeightInputStateChangeEvent.Raise(t => t(value));
			}
		}

		public bool ApertureMountingDepthInputEnabled {
			get { return this._apertureMountingDepthInputEnabled; }
			set {
				this._apertureMountingDepthInputEnabled = value;
				this._owner.WeakEvents.RightPanel.ApertureTab.ApertureMountingDepthInputStateChangeEvent.Raise(t => t(value));
			}
		}

		/// <summary>
		/// Like every setter here, this one raises the event even when the depth is unchanged.
		/// </summary>
		public Distance ApertureMountingDepth {
			get { return this._apertureMountingDepth; }
			set {
				this._apertureMountingDepth = value;
				this._owner.WeakEvents.RightPanel.ApertureTab.ApertureMountingDepthChangeEvent.Raise(t => t(value));
			}
		}
	}
}
