/*
 * Ruler for the wall view that snaps to a grid and to the current wall. The wall snapping factory
 * is registered at construction, but it gets its room and wall only on activation, from the
 * current context.
 */
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views.TwoD.Snapping.Factories;
using Priteza.WP.Views.TwoD.Universal.WallFloor;

namespace Priteza.WP.Views.TwoD.WallView.Behaviors
{
    public class RulerBehavior : RulerBehavior<WallView>
    {
        readonly WallViewWallSnappingFactory _wallSnappingFactory;

        public RulerBehavior()
        {
            _wallSnappingFactory = new WallViewWallSnappingFactory();
            RegisterSnapping(new GridSnappingFactory());
            RegisterSnapping(_wallSnappingFactory);
        }

        protected override void OnActivate()
        {
            base.OnActivate();

            _wallSnappingFactory.Room = Context.Room;
            _wallSnappingFactory.Wall = Context.View.Wall;
        }
    }
}
