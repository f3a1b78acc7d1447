/*
 * Binds the shared navigation wall-highlight logic to a wall view. The base class subscribes and
 * unsubscribes through these overrides to the view's WallChanged event. It reads the wall to
 * highlight from the view's current Wall.
 */
#region Usings

using Alpha;
using Priteza.Geom2D.Shapes;
using Priteza.Geom2D.Shapes.Tools;
using Priteza.WP.DataModel;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Shared;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views.Input;
using Priteza.WP.Views.TwoD.Universal.WallFloor;
using Priteza.WP.Utils.Logging;
using Shape = Priteza.Geom2D.Shapes.Shape;

#endregion

namespace Priteza.WP.Views.TwoD.WallView.Behaviors
{
    public class NavigationViewWallHighlightBehavior : NavigationViewWallHighlightBehaviorBase<WallView>
    {
        public NavigationViewWallHighlightBehavior() {}

        /// <summary>
        /// The same OnWallChanged handler must be removed in the unsubscribe override; otherwise
        /// the view keeps invoking it.
        /// </summary>
        protected override void SubscribeToWallChangedEvent() {
            Context.View.WallChanged += OnWallChanged;
        }

        protected override void UnsubscribeFromWallChangedEvent() {
            Context.View.WallChanged -= OnWallChanged;
        }

        protected override Wall GetCurrentWall() {
            return Context.View.Wall;
        }
    }
}
