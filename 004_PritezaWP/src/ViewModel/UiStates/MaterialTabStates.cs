/*
 * Holds the material tab's texture size, offset, angle and the enabled flag of its input fields.
 * Each property setter stores the value and raises its event on WeakEvents.RightPanel.MaterialTab,
 * even when the value is unchanged.
 */
namespace Priteza.WP.ViewModel.UiStates {
	using Shared.DataModel;
	using GalmeRel.Measurements;

	public class MaterialTabStates {
		private readonly UiProxy _owner;
		/// <summary>
		/// A plain field, so assigning it raises no event, unlike the properties below.
		/// </summary>
		public SurfaceRegion LastPlacedRegion;
		private bool _materialInputFieldsEnabled;
		private Distance2 _textureSize;
		private Distance2 _textureOffset;
		private Angle _textureAngle;

		public MaterialTabStates(UiProxy owner) {
			this._owner = owner;
		}

		public bool MaterialInputFieldsEnabled {
			get { return this._materialInputFieldsEnabled; }
			set {
				this._materialInputFieldsEnabled = value;
				this._owner.WeakEvents.RightPanel.MaterialTab.MaterialInputFieldStateChangedEvent.Raise(t => t(value));
			}
		}

		public Distance2 TextureSize {
			get { return this._textureSize; }
			set {
				this._textureSize = value;
				this._owner.WeakEvents.RightPanel.MaterialTab.MaterialSizeDistanceInputValueChangedEvent.Raise(t => t(value));
			}
		}

		public Distance2 TextureOffset {
			get { return this._textureOffset; }
			set {
				this._textureOffset = value;
				this._owner.WeakEvents.RightPanel.MaterialTab.MaterialOffsetInputValueChangedEvent.Raise(t => t(value));
			}
		}

		public Angle TextureAngle {
			get { return this._textureAngle; }
			set {
				this._textureAngle = value;
				this._owner.WeakEvents.RightPanel.MaterialTab.MaterialAngleInputValueChangedEvent.Raise(t => t(value));
			}
		}
	}
}
