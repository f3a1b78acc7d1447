/*
 * Floor-view ruler that snaps to the grid and to the current room's murals and walls, both read
 * through lambdas when used.
 */
using Priteza.WP.Views.TwoD.Snapping.Factories;
using Priteza.WP.Views.TwoD.Universal.WallFloor;

namespace Priteza.WP.Views.TwoD.FloorView.Behaviors {
    public class RulerBehavior : RulerBehavior<FloorView> {
        #region Constructor

        public RulerBehavior() {
            RegisterSnapping(new GridSnappingFactory());
            RegisterSnapping(new MuralSnappingFactory(() => Context.Room.Murals));
            RegisterSnapping(new WallSnappingFactory(() => Context.Room.Walls));
        }

        #endregion
    }
}
