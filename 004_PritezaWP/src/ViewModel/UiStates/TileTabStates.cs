/*
 * Holds the tile tab's input-enabled flag and tiling angle. Each assignment stores the value and
 * then raises the matching tile-tab event, and neither setter skips an unchanged value.
 */
using Priteza.WP.Shared.DataModel;
using GalmeRel.Measurements;

namespace Priteza.WP.ViewModel.UiStates
{
    public class TileTabStates
    {
        private bool _tilingInputFieldsEnabled;
        private Angle _tilingAngle;

        private readonly UiProxy _owner;

        public TileTabStates(UiProxy owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// This plain public field is separate from RegionTabStates.LastPlacedRegion, so writing
        /// one does not update the other.
        /// </summary>
        public SurfaceRegion LastPlacedRegion;

        public bool TilingInputFieldsEnabled
        {
            get => _tilingInputFieldsEnabled;
            set
            {
                _tilingInputFieldsEnabled = value;
                _owner.WeakEvents.RightPanel.TileTab.TilingInputFieldStateChangedEvent.Raise(t => t(value));
            }
        }

        public Angle TilingAngle
        {
            get => _tilingAngle;
            set
            {
                _tilingAngle = value;
                _owner.WeakEvents.RightPanel.TileTab.TilingAngleInputValueChangedEvent.Raise(t => t(value));
            }
        }
    }
}
