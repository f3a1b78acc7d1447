/*
 * Holds the joint tab's input values for the right panel. Each property setter stores the value
 * and raises its event on WeakEvents.RightPanel.JointTab, even when the value is unchanged.
 */
namespace Priteza.WP.ViewModel.UiStates {
	using GalmeRel.Measurements;
	using Priteza.WP.Shared.DataModel;

	public class JointTabStates {
		private readonly UiProxy _owner;
		private bool _jointInputFieldsEnabled;
		private Distance _tilingInsideDistance;
		private Distance _tilingOutsideDistance;
		/// <summary>
		/// A plain field, so assigning it raises no event.
		/// </summary>
		public Grout LastAssignedGrout;

		public JointTabStates(UiProxy owner) {
			this._owner = owner;
		}

		public bool JointInputFieldsEnabled {
			get { return this._jointInputFieldsEnabled; }
			set {
				this._jointInputFieldsEnabled = value;
				this._owner.WeakEvents.RightPanel.JointTab.JointInputFieldStateChangedEvent.Raise(t => t(value));
			}
		}

		public Distance TilingInsideDistance {
			get { return this._tilingInsideDistance; }
			set {
				this._tilingInsideDistance = value;
				this._owner.WeakEvents.RightPanel.JointTab.TilingInsideDistanceInputValueChangedEvent.Raise(t => t(value));
			}
		}

		public Distance TilingOutsideDistance {
			get { return this._tilingOutsideDistance; }
			set {
				this._tilingOutsideDistance = value;
				this._owner.WeakEvents.RightPanel.JointTab.TilingOutsideDistanceInputValueChangedEvent.Raise(t => t(value));
			}
		}
	}
}
